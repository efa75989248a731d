using System.Collections.Generic;

namespace SeltaTro.Components
{
    /// <summary>
    /// A template command registered with StringFormatter.RegisterExtension; it is asked before
    /// the built-in commands.
    /// </summary>
    public interface IPrintExtension
    {
        bool ImplementsCommand(string cmd);

        string ProcessCommand(string cmd, Dictionary<string, object> variables, string[] parameters);
    }
}

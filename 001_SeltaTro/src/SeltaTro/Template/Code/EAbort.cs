using System;

namespace SeltaTro.Template.Code
{
    /// <summary>
    /// Ends the running sequence quietly: Abort steps throw it, and callers catch it as a cancel.
    /// </summary>
    public class EAbort : Exception
    {
    }
}

using System;

namespace SeltaTro.Serial
{
    /// <summary>
    /// Pattern definition plus per-pattern parse state. Buffer and Started change as characters
    /// arrive.
    /// </summary>
    public class InterpreterString
    {
        public string Buffer { get; set; }
        public string EndsWith { get; set; }
        public string Format { get; set; }
        public Guid Macro { get; set; } // the macro to execute when the string is identified
        public bool Started { get; set; }
        public string StartsWith { get; set; }
    }
}

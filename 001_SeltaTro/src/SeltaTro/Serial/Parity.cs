namespace SeltaTro.Serial
{
    /// <summary>
    /// Parity of a COM port; UniPort maps each value to System.IO.Ports.Parity.
    /// </summary>
    public enum Parity
    {
        none,
        odd,
        even,
        mark,
        space
    }
}

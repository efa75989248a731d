namespace SeltaTro.Serial
{
    /// <summary>
    /// How CardReader decodes a frame: Chinese (settings name "ZENDALIA") is a decimal number, HID
    /// a 14-digit hexadecimal frame with site and card number, TRES a 24-character tag.
    /// </summary>
    public enum CardReaderModel
    {
        Chinese,
        HID,
        TRES
    }
}

/*
 * Two enums set on a Label3D: Flat or Shadow text, and nine text positions.
 */
namespace SeltaTro.Controls
{
    public enum TextStyle
    {
        Flat,
        Shadow
    }

    public enum TextAlignment
    {
        TopLeft,
        TopCenter,
        TopRight,
        CenterLeft,
        Center,
        CenterRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }
}

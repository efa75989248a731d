using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace SeltaTro.Tests.Controls
{
    // A finger tap: the control's own mouse-down and mouse-up handlers at one point.
    static class Touch
    {
        public static void Tap(Control control, Point p)
        {
            Press(control, "OnMouseDown", p);
            Press(control, "OnMouseUp", p);
        }

        public static void Press(Control control, string handler, Point p)
        {
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0) });
        }
    }
}

/*
 * Drives a one-row on-screen keyboard with simulated taps and checks three things: its keystrokes
 * land in the focused Integer edit box, ENTER's carriage return is also seen by the form, and a
 * preview handler can veto keys. Every tap first passes through OnKeyPreview, which records the
 * key's KeyStrokes and copies the shared ignore flag into args.Ignore.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SeltaTro.Controls;
using Xunit;

namespace SeltaTro.Tests.Controls
{
    public class CustomKeyboardTests
    {
        [Fact]
        public void KeysReachTheFocusedEditBoxUnlessPreviewIgnoresThem()
        {
            using (var form = new Form { KeyPreview = true, ClientSize = new Size(400, 150) })
            {
                var edit = new EditBox { Dock = DockStyle.Top, DataType = EditBox.EditValueType.Integer };
                // One row of four 97-pixel keys: "5", "a", BACKSPACE, ENTER.
                var keyboard = new CustomKeyboard { Rows = 1, Columns = 4, Bounds = new Rectangle(0, 50, 400, 100) };
                keyboard.AddKey(new KeyboardKey { KeyStrokes = "5", Column = 0 });
                keyboard.AddKey(new KeyboardKey { KeyStrokes = "a", Column = 1 });
                keyboard.AddKey(new KeyboardKey { SpecialKey = KeyboardKey.SpecialKeyCode.BACKSPACE, Column = 2 });
                keyboard.AddKey(new KeyboardKey { SpecialKey = KeyboardKey.SpecialKeyCode.ENTER, Column = 3 });
                form.Controls.Add(keyboard);
                form.Controls.Add(edit);
                var formKeys = new List<char>();
                form.KeyPress += (s, e) => formKeys.Add(e.KeyChar);
                var previewed = new List<string>();
                bool ignore = false;
                // Special keys carry no KeyStrokes, so BACKSPACE and ENTER are recorded as null.
                keyboard.OnKeyPreview += args => { previewed.Add(args.key.KeyStrokes); args.Ignore = ignore; };
                form.Show();
                edit.Focus();
                // Pumps messages so the form is shown and the edit box holds focus before the
                // first tap.
                Application.DoEvents();

                Point five = new Point(50, 50), a = new Point(150, 50), back = new Point(250, 50), enter = new Point(350, 50);
                Touch.Tap(keyboard, five);
                Touch.Tap(keyboard, five);
                Touch.Tap(keyboard, a);         // an Integer box takes digits only
                Touch.Tap(keyboard, back);
                Touch.Tap(keyboard, enter);
                // Trace: "5", "5" gives "55", "a" is refused, and BACKSPACE leaves "5". ENTER
                // shows up only as '\r' in the form's KeyPress, which KeyPreview lets the form
                // see.
                Assert.Equal("5", edit.Text);
                Assert.Contains('\r', formKeys);

                // From here on the tap is still previewed, as the final "5" in the list shows, but
                // the text stays unchanged.
                ignore = true;
                Touch.Tap(keyboard, five);
                Assert.Equal("5", edit.Text);
                Assert.Equal(new[] { "5", "5", "a", null, null, "5" }, previewed.ToArray());
            }
        }
    }
}

/*
 * Builds a touch keypad for numeric entry. Twelve character keys fill a three-column grid, left to
 * right and top to bottom. CLEAR, BACKSPACE, CANCEL and ENTER then take rows 0 to 3 of a fourth
 * column, and the base class finishes setup once these keys are in Keys.
 */
using System.Drawing;
using SeltaTro.Controls;

namespace SeltaTro.Controls
{
    public class NumberKeypad : CustomKeyboard
    {
        /// <summary>
        /// The order of this array sets the layout, because keys are placed row by row. The last
        /// three, "-", "0" and ".", become the bottom row, row 3.
        /// </summary>
        private string[] keys = new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "-", "0", "." };

        public NumberKeypad()
        {
            InitializeComponent();
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        protected override void InitializeKeyboard()
        {
            // Four columns: three for the character keys and the fourth for the command keys.
            this.Columns = 4;

            int x = 0; ;
            int y = 0;

            // Now add the buttons.
            KeyboardKey k = null;
            for (int i = 0; i < keys.Length; i++)
            {
                k = new KeyboardKey();
                k.KeyStrokes = keys[i];
                k.Row = y;
                k.Column = x++;
                // Wrapping at 3 rather than at Columns keeps column 3 free. For example, after "3"
                // is placed at column 2, x becomes 3 and resets to 0, and y becomes 1, so "4"
                // lands at row 1, column 0.
                if (x == 3)
                {
                    x = 0;
                    y++;
                }
                this.Keys.Add(k);
            }

            // Add the right side of the keypad.
            k = new KeyboardKey();
            k.Caption = "CLEAR";
            k.SpecialKey = KeyboardKey.SpecialKeyCode.CLEAR;
            k.Row = 0;
            k.Column = 3;
            this.Keys.Add(k);

            k = new KeyboardKey();
            k.Caption = "BACKSPACE";
            k.SpecialKey = KeyboardKey.SpecialKeyCode.BACKSPACE;
            k.Row = 1;
            k.Column = 3;
            this.Keys.Add(k);

            k = new KeyboardKey();
            k.Caption = "CANCEL";
            // The CANCEL caption is sent as the ESCAPE special key.
            k.SpecialKey = KeyboardKey.SpecialKeyCode.ESCAPE;
            k.Row = 2;
            k.Column = 3;
            k.ButtonColor = Color.DarkRed;
            k.ButtonColorPressed = Color.Red;
            k.BorderColor = Color.White;
            k.TextColor = Color.White;
            this.Keys.Add(k);

            k = new KeyboardKey();
            k.Caption = "ENTER";
            k.SpecialKey = KeyboardKey.SpecialKeyCode.ENTER;
            k.Row = 3;
            k.Column = 3;
            k.ButtonColor = Color.DarkGreen;
            k.ButtonColorPressed = Color.Lime;
            k.BorderColor = Color.White;
            k.TextColor = Color.White;
            this.Keys.Add(k);

            // Called last, after this method has added all sixteen of its keys.
            base.InitializeKeyboard();
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is only disposed on an explicit dispose, not during finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion
    }
}

/*
 * Shows a full-screen numeric password prompt made of a masked edit box and a custom on-screen
 * keyboard, and returns what was typed. GetPassword creates the dialog, applies the keyboard
 * timeout from local settings, clears the text and shows the dialog modally. When the dialog is
 * shown, a one-shot timer is started, and its tick moves focus to the edit box. KeyPreview lets
 * the form's key handlers see Enter, Escape and Clear before the focused control does.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SeltaTro.Forms
{
    public class PasswordDialog : BaseDialog
    {
        private System.ComponentModel.IContainer components;
        private Timer timer1;
        private SeltaTro.Controls.HeaderControl headerControl1;
        private SeltaTro.Controls.EditBox textBox1;
        private SeltaTro.Controls.CustomKeyboard customKeyboard1;
        /// <summary>
        /// Digits in keypad order, laid out three to a row; the empty entries take up a grid cell
        /// but get no key, so "0" lands in the middle of the bottom row.
        /// </summary>
        private string[] keys = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "", "0", "" };
        public PasswordDialog()
        {
            InitializeComponent();
            InitializeKeyboard();
        }
        public string Password
        {
            get { return textBox1.Text; }
            set { textBox1.Text = value; }
        }
        /// <summary>
        /// Puts the digit keys in columns 1 to 3 and the four command keys in column 4, rows 0 to
        /// 3; the six-column width set here replaces the 3 columns set by the designer.
        /// </summary>
        protected void InitializeKeyboard()
        {
            customKeyboard1.Columns = 6;

            int col = 1;
            int row = 0;
            for (int i = 0; i < keys.Length; i++)
            {
                if (!String.IsNullOrEmpty(keys[i]))
                {
                    var key = new SeltaTro.Controls.KeyboardKey();
                    key.KeyStrokes = keys[i];
                    key.Row = row;
                    key.Column = col;
                    customKeyboard1.Keys.Add(key);
                }
                // The position advances even for skipped entries: index 9 (empty) takes row 3
                // column 1, so index 10 ("0") lands at row 3 column 2.
                col++;
                if (col == 4)
                {
                    col = 1;
                    row++;
                }
            }
            var specialKey = new SeltaTro.Controls.KeyboardKey();
            specialKey.Caption = "CLEAR";
            specialKey.SpecialKey = SeltaTro.Controls.KeyboardKey.SpecialKeyCode.CLEAR;
            specialKey.Row = 0;
            specialKey.Column = 4;
            customKeyboard1.Keys.Add(specialKey);
            specialKey = new SeltaTro.Controls.KeyboardKey();
            specialKey.Caption = "BACKSPACE";
            specialKey.SpecialKey = SeltaTro.Controls.KeyboardKey.SpecialKeyCode.BACKSPACE;
            specialKey.Row = 1;
            specialKey.Column = 4;
            customKeyboard1.Keys.Add(specialKey);
            specialKey = new SeltaTro.Controls.KeyboardKey();
            specialKey.Caption = "CANCEL";
            specialKey.SpecialKey = SeltaTro.Controls.KeyboardKey.SpecialKeyCode.ESCAPE;
            specialKey.Row = 2;
            specialKey.Column = 4;
            specialKey.ButtonColor = Color.DarkRed;
            specialKey.ButtonColorPressed = Color.Red;
            specialKey.BorderColor = Color.White;
            specialKey.TextColor = Color.White;
            customKeyboard1.Keys.Add(specialKey);
            specialKey = new SeltaTro.Controls.KeyboardKey();
            specialKey.Caption = "ENTER";
            specialKey.SpecialKey = SeltaTro.Controls.KeyboardKey.SpecialKeyCode.ENTER;
            specialKey.Row = 3;
            specialKey.Column = 4;
            specialKey.ButtonColor = Color.DarkGreen;
            specialKey.ButtonColorPressed = Color.Lime;
            specialKey.BorderColor = Color.White;
            specialKey.TextColor = Color.White;
            customKeyboard1.Keys.Add(specialKey);
            customKeyboard1.Refresh();
        }
        /// <summary>
        /// Returns the typed text only when the dialog ends with OK, so a cancel and an empty entry
        /// both give an empty string. The finally block disposes the dialog on every path,
        /// including when reading the setting or showing the dialog throws.
        /// </summary>
        public static string GetPassword()
        {
            PasswordDialog popup = new PasswordDialog();
            try
            {
                // 30 is passed as the default when reading the "Keyboard"/"TimeOut" setting.
                popup.customKeyboard1.Timer = SeltaTro.Utility.LocalSettings.ReadInt("Keyboard", "TimeOut", 30);
                popup.Password = string.Empty;
                if (popup.ShowDialog() == DialogResult.OK)
                {
                    return popup.Password;
                }
                return string.Empty;
            }
            finally
            {
                popup.Dispose();
            }
        }
        private void PasswordDialog_OnShown(object sender)
        {
            timer1.Enabled = true;
        }
        /// <summary>
        /// The timer turns itself off on its first tick, so focus is set only once, after the
        /// dialog is shown rather than inside the Shown handler.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Enabled = false;
            textBox1.Focus();
        }
        private void PasswordDialog_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Clear)
            {
                textBox1.Text = String.Empty;
            }
        }
        /// <summary>
        /// Enter arrives as '\r', and Escape is matched through its key code cast to a char.
        /// Assigning DialogResult on a modal form closes it and becomes the value ShowDialog
        /// returns.
        /// </summary>
        private void PasswordDialog_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                this.DialogResult = DialogResult.OK;
            }
            if (e.KeyChar == (char)(Keys.Escape))
            {
                this.DialogResult = DialogResult.Cancel;
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.timer1 = new System.Windows.Forms.Timer();
            this.headerControl1 = new SeltaTro.Controls.HeaderControl();
            this.textBox1 = new SeltaTro.Controls.EditBox();
            this.customKeyboard1 = new SeltaTro.Controls.CustomKeyboard();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // headerControl1
            // 
            this.headerControl1.ArrowColor = System.Drawing.Color.Black;
            this.headerControl1.ArrowColorDisabled = System.Drawing.Color.DarkGray;
            this.headerControl1.ArrowColorPressed = System.Drawing.Color.Green;
            this.headerControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
            this.headerControl1.BorderColor = System.Drawing.Color.Black;
            this.headerControl1.BorderWidth = ((byte)(0));
            this.headerControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerControl1.Font = new System.Drawing.Font("Arial", 26F, System.Drawing.FontStyle.Bold);
            this.headerControl1.ForeColor = System.Drawing.Color.White;
            this.headerControl1.HighlightColor = System.Drawing.Color.White;
            this.headerControl1.Icon = null;
            this.headerControl1.Location = new System.Drawing.Point(0, 0);
            this.headerControl1.Name = "headerControl1";
            this.headerControl1.Offset = 2;
            this.headerControl1.Orientation = SeltaTro.Controls.HeaderControl.ButtonBarOrientation.Horizontal;
            this.headerControl1.SelectedItemIndex = 0;
            this.headerControl1.ShadowColor = System.Drawing.Color.DarkGray;
            this.headerControl1.ShowCloseButton = false;
            this.headerControl1.Size = new System.Drawing.Size(640, 50);
            this.headerControl1.TabIndex = 1;
            this.headerControl1.Text = "Password";
            this.headerControl1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.Color.White;
            this.textBox1.BorderColor = System.Drawing.Color.Black;
            this.textBox1.BorderWidth = ((byte)(0));
            this.textBox1.Caption = null;
            this.textBox1.CursorStyle = SeltaTro.Controls.CursorStyle.Vertical;
            this.textBox1.DataType = SeltaTro.Controls.EditBox.EditValueType.Integer;
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.textBox1.Font = new System.Drawing.Font("Arial", 20F);
            this.textBox1.Keyboard = SeltaTro.Controls.EditBox.KeypoardType.None;
            this.textBox1.Location = new System.Drawing.Point(0, 50);
            this.textBox1.Name = "textBox1";
            this.textBox1.PasswordChar = '*';
            this.textBox1.SelectionLength = 0;
            this.textBox1.SelectionStart = 0;
            this.textBox1.Size = new System.Drawing.Size(640, 53);
            this.textBox1.TabIndex = 2;
            // 
            // customKeyboard1
            // 
            this.customKeyboard1.BackColor = System.Drawing.Color.Gainsboro;
            this.customKeyboard1.Columns = 3;
            this.customKeyboard1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.customKeyboard1.Location = new System.Drawing.Point(0, 103);
            this.customKeyboard1.Name = "customKeyboard1";
            this.customKeyboard1.Radius = 8;
            this.customKeyboard1.Rows = 4;
            this.customKeyboard1.Size = new System.Drawing.Size(640, 377);
            this.customKeyboard1.Spacing = 2;
            this.customKeyboard1.TabIndex = 3;
            this.customKeyboard1.TechPassword = null;
            this.customKeyboard1.Text = "customKeyboard1";
            this.customKeyboard1.Timer = 0;
            this.customKeyboard1.UserPassword = null;
            // 
            // PasswordDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Gainsboro;
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.Controls.Add(this.customKeyboard1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.headerControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "PasswordDialog";
            this.Text = "PasswordDialog";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.OnShown += new SeltaTro.Forms.BaseDialog.OnShownEventHandler(this.PasswordDialog_OnShown);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.PasswordDialog_KeyPress);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PasswordDialog_KeyDown);
            this.ResumeLayout(false);
        }

        #endregion
    }
}

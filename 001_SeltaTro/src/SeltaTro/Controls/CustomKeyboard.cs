using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace SeltaTro.Controls
{
    /// <summary>
    /// On-screen keyboard. Keys sit in a grid of Rows by Columns cells. A tapped key is first
    /// shown to OnKeyPreview; unless a handler sets Ignore, it is then typed into the focused
    /// control of the form, as if it came from a real keyboard (so a form with KeyPreview sees it
    /// too).
    /// </summary>
    public class CustomKeyboard : TransparentControl
    {
        public delegate void KeyPreviewHandler(KeyPreviewArgs args);

        #region Private Variables

        const int WM_KEYDOWN = 0x100;
        const int WM_KEYUP = 0x101;
        const int WM_CHAR = 0x102;

        static readonly MethodInfo WndProcMethod = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);

        System.ComponentModel.IContainer components;

        int _Columns = 3;

        List<KeyboardKey> _Keys = new List<KeyboardKey>();

        int _Radius = 8;

        int _Rows = 4;

        int _Spacing = 2;

        int _Timer;

        KeyboardKey pressed;

        System.Windows.Forms.Timer idleTimer;

        int updating;

        #endregion Private Variables

        #region Public Events

        public event KeyPreviewHandler OnKeyPreview;

        #endregion Public Events

        #region Public Properties

        public int Columns
        {
            get { return _Columns; }
            set { _Columns = value; Refresh(); }
        }

        public List<KeyboardKey> Keys
        {
            get { return _Keys; }
        }

        public int Radius
        {
            get { return _Radius; }
            set { _Radius = value; Refresh(); }
        }

        public int Rows
        {
            get { return _Rows; }
            set { _Rows = value; Refresh(); }
        }

        public int Spacing
        {
            get { return _Spacing; }
            set { _Spacing = value; Refresh(); }
        }

        public string TechPassword { get; set; }

        /// <summary>
        /// Seconds without a key press after which the keyboard presses ESCAPE; 0 never does.
        /// </summary>
        public int Timer
        {
            get { return _Timer; }
            set
            {
                _Timer = value;
                RestartTimer();
            }
        }

        public string UserPassword { get; set; }

        #endregion Public Properties

        public CustomKeyboard()
        {
            InitializeComponent();
            // Taps must leave the focus on the control the keys are typed into.
            SetStyle(ControlStyles.Selectable, false);
            InitializeKeyboard();
        }

        /// <summary>
        /// Subclasses add their keys and then call this. The grid grows to hold every key.
        /// </summary>
        protected virtual void InitializeKeyboard()
        {
            foreach (KeyboardKey key in Keys)
            {
                _Rows = Math.Max(_Rows, key.Row + 1);
                _Columns = Math.Max(_Columns, key.Column + key.Width);
            }
            Refresh();
        }

        #region Public Methods

        public void AddKey(KeyboardKey key)
        {
            Keys.Add(key);
            Refresh();
        }

        /// <summary>
        /// Stops repainting until the matching EndUpdate, while many keys are changed.
        /// </summary>
        public void BeginUpdate()
        {
            updating++;
        }

        public void EndUpdate()
        {
            if (updating > 0)
                updating--;
            Refresh();
        }

        /// <summary>
        /// Replaces the keys with those of a text file, one key a line, fields separated by tabs:
        /// Row, Column, Width, SpecialKey name, KeyStrokes, Caption (the last ones may be left
        /// off). Empty lines and lines starting with # are skipped. Example: the line
        /// "3 TAB 0 TAB 2 TAB SPACE" is a SPACE key two cells wide at the start of row 3.
        /// </summary>
        public void LoadFromFile(string FileName)
        {
            List<KeyboardKey> keys = new List<KeyboardKey>();
            foreach (string line in File.ReadAllLines(FileName))
            {
                if (line.Trim().Length == 0 || line.StartsWith("#"))
                    continue;

                string[] fields = line.Split('\t');
                KeyboardKey key = new KeyboardKey();
                key.Row = int.Parse(fields[0]);
                key.Column = int.Parse(fields[1]);
                if (fields.Length > 2 && fields[2].Length > 0)
                    key.Width = int.Parse(fields[2]);
                if (fields.Length > 3 && fields[3].Length > 0)
                    key.SpecialKey = (KeyboardKey.SpecialKeyCode)Enum.Parse(typeof(KeyboardKey.SpecialKeyCode), fields[3], true);
                if (fields.Length > 4)
                    key.KeyStrokes = fields[4];
                if (fields.Length > 5)
                    key.Caption = fields[5];
                keys.Add(key);
            }

            BeginUpdate();
            try
            {
                Keys.Clear();
                Keys.AddRange(keys);
                InitializeKeyboard();
            }
            finally
            {
                EndUpdate();
            }
        }

        public override void Refresh()
        {
            if (updating == 0)
                base.Refresh();
        }

        #endregion Public Methods

        #region Paint

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Leave Empty
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            using (Bitmap Buffer = new Bitmap(Math.Max(Width, 1), Math.Max(Height, 1)))
            {
                using (Graphics g = Graphics.FromImage(Buffer))
                {
                    if (BackColor == Color.Transparent)
                        DrawBackground(g);
                    else
                        g.Clear(BackColor);

                    foreach (KeyboardKey key in Keys)
                    {
                        DrawKey(g, key, GetKeyRectangle(key));
                    }
                }
                pe.Graphics.DrawImage(Buffer, 0, 0);
            }
        }

        private void DrawKey(Graphics g, KeyboardKey key, Rectangle rect)
        {
            if (rect.Width < 1 || rect.Height < 1)
                return;

            bool down = key == pressed;
            using (Pen pen = new Pen(key.BorderColor))
            {
                g.FillRoundedRectangle(pen, down ? key.ButtonColorPressed : key.ButtonColor, rect, new Size(Radius * 2, Radius * 2));
            }

            Image image = down ? key.ImageDown : key.ImageUp;
            if (image != null)
            {
                // Scaled down to fit the key when it is larger, never up.
                double scale = Math.Min(1.0, Math.Min((double)(rect.Width - 4) / image.Width, (double)(rect.Height - 4) / image.Height));
                int w = (int)(image.Width * scale);
                int h = (int)(image.Height * scale);
                g.DrawImage(image, new Rectangle(rect.X + (rect.Width - w) / 2, rect.Y + (rect.Height - h) / 2, w, h));
            }

            using (SolidBrush brush = new SolidBrush(key.TextColor))
            {
                g.Draw3DText(key.Caption ?? key.KeyStrokes, Font, brush, rect, TextAlignment.Center, TextStyle.Flat, 1, Color.White, Color.DarkGray);
            }
        }

        #endregion Paint

        #region Layout

        /// <summary>
        /// Example: 640 wide, 6 columns, spacing 2: each cell is (640 - 14) / 6 = 104 wide, so a
        /// key at column 4 starts at x = 2 + 4 * 106 = 426; a key of width 2 spans two cells and
        /// the gap between them.
        /// </summary>
        private Rectangle GetKeyRectangle(KeyboardKey key)
        {
            if (Columns < 1 || Rows < 1)
                return Rectangle.Empty;

            int w = (Width - Spacing * (Columns + 1)) / Columns;
            int h = (Height - Spacing * (Rows + 1)) / Rows;
            return new Rectangle(Spacing + key.Column * (w + Spacing), Spacing + key.Row * (h + Spacing), key.Width * w + (key.Width - 1) * Spacing, h);
        }

        private KeyboardKey GetKeyAt(int x, int y)
        {
            foreach (KeyboardKey key in Keys)
            {
                if (GetKeyRectangle(key).Contains(x, y))
                    return key;
            }
            return null;
        }

        #endregion Layout

        #region Overrides

        protected override void OnMouseDown(MouseEventArgs e)
        {
            pressed = GetKeyAt(e.X, e.Y);
            Refresh();
            base.OnMouseDown(e);
        }

        /// <summary>
        /// A key counts as pressed when the release is on the key that was pressed down.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            KeyboardKey key = pressed;
            pressed = null;
            Refresh();
            base.OnMouseUp(e);

            if (key != null && key == GetKeyAt(e.X, e.Y))
                PressKey(key);
        }

        #endregion Overrides

        #region Key Delivery

        private void PressKey(KeyboardKey key)
        {
            RestartTimer();

            KeyPreviewArgs args = new KeyPreviewArgs(key);
            if (OnKeyPreview != null)
                OnKeyPreview(args);

            if (!args.Ignore)
                SendKey(key);
        }

        /// <summary>
        /// Types the key into the focused control of the form (the form itself when nothing in
        /// it has the focus). Plain keys send their KeyStrokes as characters; special keys send
        /// their key code, and ENTER, BACKSPACE, ESCAPE and SPACE their character too.
        /// </summary>
        private void SendKey(KeyboardKey key)
        {
            Control target = FindForm();
            while (target is ContainerControl && ((ContainerControl)target).ActiveControl != null)
                target = ((ContainerControl)target).ActiveControl;
            if (target == null || target == this)
                return;

            switch (key.SpecialKey)
            {
                case KeyboardKey.SpecialKeyCode.NOT_SET:
                    foreach (char c in key.KeyStrokes ?? string.Empty)
                        SendMessage(target, WM_CHAR, c);
                    break;
                case KeyboardKey.SpecialKeyCode.ENTER:
                    SendKeyCode(target, System.Windows.Forms.Keys.Return, '\r');
                    break;
                case KeyboardKey.SpecialKeyCode.BACKSPACE:
                    SendKeyCode(target, System.Windows.Forms.Keys.Back, '\b');
                    break;
                case KeyboardKey.SpecialKeyCode.ESCAPE:
                    SendKeyCode(target, System.Windows.Forms.Keys.Escape, (char)27);
                    break;
                case KeyboardKey.SpecialKeyCode.SPACE:
                    SendKeyCode(target, System.Windows.Forms.Keys.Space, ' ');
                    break;
                case KeyboardKey.SpecialKeyCode.CLEAR:
                    SendKeyCode(target, System.Windows.Forms.Keys.Clear, '\0');
                    break;
                case KeyboardKey.SpecialKeyCode.DELETE:
                    SendKeyCode(target, System.Windows.Forms.Keys.Delete, '\0');
                    break;
                case KeyboardKey.SpecialKeyCode.F1:
                    SendKeyCode(target, System.Windows.Forms.Keys.F1, '\0');
                    break;
                case KeyboardKey.SpecialKeyCode.F2:
                    SendKeyCode(target, System.Windows.Forms.Keys.F2, '\0');
                    break;
            }
        }

        private static void SendKeyCode(Control target, System.Windows.Forms.Keys code, char c)
        {
            SendMessage(target, WM_KEYDOWN, (int)code);
            if (c != '\0')
                SendMessage(target, WM_CHAR, c);
            SendMessage(target, WM_KEYUP, (int)code);
        }

        /// <summary>
        /// Hands a key message to the control the way the message loop does: pre-processing
        /// first (dialog keys, the form's KeyPreview), then the control's own window procedure.
        /// </summary>
        private static void SendMessage(Control target, int msg, int wParam)
        {
            if (target.IsDisposed)
                return;

            Message m = Message.Create(target.Handle, msg, (IntPtr)wParam, IntPtr.Zero);
            if (target.PreProcessMessage(ref m))
                return;
            WndProcMethod.Invoke(target, new object[] { m });
        }

        private void RestartTimer()
        {
            idleTimer.Enabled = false;
            if (_Timer > 0)
            {
                idleTimer.Interval = _Timer * 1000;
                idleTimer.Enabled = true;
            }
        }

        private void idleTimer_Tick(object sender, EventArgs e)
        {
            idleTimer.Enabled = false;
            KeyboardKey key = new KeyboardKey();
            key.SpecialKey = KeyboardKey.SpecialKeyCode.ESCAPE;
            PressKey(key);
        }

        #endregion Key Delivery

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion Dispose

        #region Designer generated code

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            idleTimer = new System.Windows.Forms.Timer(components);
            idleTimer.Tick += new EventHandler(idleTimer_Tick);
        }

        #endregion Designer generated code
    }

    public class KeyboardKey
    {
        public enum SpecialKeyCode
        {
            NOT_SET,
            BACKSPACE,
            CLEAR,
            DELETE,
            ENTER,
            ESCAPE,
            F1,
            F2,
            SPACE
        }

        public KeyboardKey()
        {
            Width = 1;
            ButtonColor = Color.White;
            ButtonColorPressed = Color.DarkGray;
            BorderColor = Color.Black;
            TextColor = Color.Black;
        }

        #region Public Properties

        public Color BorderColor { get; set; }

        public Color ButtonColor { get; set; }

        public Color ButtonColorPressed { get; set; }

        public string Caption { get; set; }

        public int Column { get; set; }

        public Image ImageDown { get; set; }

        public Image ImageUp { get; set; }

        /// <summary>
        /// The characters a plain key types.
        /// </summary>
        public string KeyStrokes { get; set; }

        public int Row { get; set; }

        public SpecialKeyCode SpecialKey { get; set; }

        public Color TextColor { get; set; }

        /// <summary>
        /// The number of columns the key spans.
        /// </summary>
        public int Width { get; set; }

        #endregion Public Properties
    }

    public class KeyPreviewArgs
    {
        public KeyPreviewArgs(KeyboardKey key)
        {
            this.key = key;
        }

        public KeyboardKey key;

        /// <summary>
        /// Set by a handler that has dealt with the key itself, so it is not typed.
        /// </summary>
        public bool Ignore;
    }
}

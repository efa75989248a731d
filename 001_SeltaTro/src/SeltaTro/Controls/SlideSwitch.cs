/*
 * A two-state switch: each click flips State between OFF and ON. The State setter copies OffColor
 * or OnColor into ButtonColor and repaints. Painting draws a knob rectangle three quarters of the
 * inner width wide, at the left when OFF and at the right when ON, labeled with OnText or OffText,
 * or with the enum name.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SeltaTro.Controls
{
    public class SlideSwitch : Control
    {
        #region Fields

        private Color _ButtonColor;
        private SwitchState _State;
        private string _OffText;
        private string _OnText;
        private IContainer components = null;

        #endregion Fields

        #region Constructors

        public SlideSwitch()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Event Handlers

        /// <summary>
        /// Left empty because OnPaint clears the whole area with BackColor.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Purposefully not calling the base class...
        }

        protected override void OnClick(System.EventArgs e)
        {
            // The state flips before base.OnClick, so Click handlers see the new State.
            if (this.State == SwitchState.OFF)
            {
                this.State = SwitchState.ON;
            }
            else
            {
                this.State = SwitchState.OFF;
            }
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            Bitmap aBitmap = new Bitmap(Width, Height);
            try
            {
                using (Graphics g = Graphics.FromImage(aBitmap))
                {
                    g.Clear(this.BackColor);
                    g.Draw3DBorder(this.ClientRectangle, 1, Color.Black);
                    using (SolidBrush aBrush = new SolidBrush(ButtonColor))
                    {
                        using (SolidBrush fBrush = new SolidBrush(ForeColor))
                        {
                            Rectangle aRect = new Rectangle();
                            // For a 100x30 switch, the knob is 70 wide ((100-6)*0.75 = 70.5,
                            // truncated) and 22 high at y 4. OFF puts it at x 4 and ON at x 26,
                            // leaving 4 pixels to the nearer edge.
                            aRect.Y = 4;
                            aRect.Width = (int)((Width - 6) * 0.75);
                            aRect.Height = Height - 8;
                            if (this.State == SwitchState.ON)
                            {
                                aRect.X = Width - aRect.Width - 4;
                            }
                            else
                            {
                                aRect.X = 4;
                            }
                            g.FillRectangle(aBrush, aRect);
                            // The label is centered in the knob, so it moves with it.
                            g.Draw3DText(GetText(), this.Font, fBrush, aRect, TextAlignment.Center, TextStyle.Flat, 2, Color.White, Color.DarkGray);
                        }
                    }
                }
                pe.Graphics.DrawImage(aBitmap, 0, 0);
            }
            finally
            {
                aBitmap.Dispose();
            }
        }

        private string GetText()
        {
            // Null or empty text falls back to the enum name, "ON" or "OFF".
            if (this.State == SwitchState.ON)
            {
                if (!string.IsNullOrEmpty(this.OnText))
                    return this.OnText;
                else
                    return this.State.ToString();
            }
            else
            {
                if (!string.IsNullOrEmpty(this.OffText))
                    return this.OffText;
                else
                    return this.State.ToString();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        #endregion Event Handlers

        #region Properties

        public Color ButtonColor
        {
            get => _ButtonColor;
            set { _ButtonColor = value; Refresh(); }
        }

        public SwitchState State
        {
            get => _State;
            set
            {
                // Every assignment repaints and overwrites ButtonColor, even for the same state,
                // so a ButtonColor set directly lasts only until State is next set.
                _State = value;
                switch (_State)
                {
                    case SwitchState.OFF:
                        this.ButtonColor = this.OffColor;
                        break;

                    case SwitchState.ON:
                        this.ButtonColor = this.OnColor;
                        break;
                }
                this.Refresh();
            }
        }

        public string OffText
        {
            get => _OffText;
            set { _OffText = value; this.Refresh(); }
        }

        public string OnText
        {
            get => _OnText;
            set { _OnText = value; this.Refresh(); }
        }

        /// <summary>
        /// OnColor and OffColor have no Refresh; a change shows only after State is next assigned.
        /// </summary>
        public Color OnColor { get; set; }

        public Color OffColor { get; set; }

        #endregion Properties

        #region Nested Types

        public enum SwitchState
        {
            /// <summary>
            /// OFF is the zero value, so it is the initial state of _State.
            /// </summary>
            OFF,
            ON
        }

        #endregion Nested Types

        #region Windows Forms Designer generated code

        private void InitializeComponent()
        {
            //
            // SlideSwitch
            //
            components = new System.ComponentModel.Container();
        }

        #endregion Windows Forms Designer generated code
    }
}

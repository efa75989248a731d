/*
 * Draws a lamp-style button: the whole area is filled with OnColor when energized or OffColor when
 * not, and a 3D border is drawn over it. In momentary mode, the default, the lamp is lit only
 * while the mouse is held down. Otherwise each press toggles it. OnStateChanged is raised only for
 * real changes, and only when the button is not momentary.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SeltaTro.Controls
{
    public class LEDButton : Control
    {
        #region Fields

        private IContainer components = null;
        private bool _Energized;
        private Color _BorderColor = Color.Black;
        private int _BorderWidth = 5;
        private Color _OffColor = Color.Maroon;
        private Color _OnColor = Color.Red;

        #endregion Fields

        #region Constructors

        public LEDButton()
        {
            Momentary = true;
            Width = 120;
            Height = 50;

            InitializeComponent();
        }

        #endregion Constructors

        #region Events

        public event OnStateChangedHandler OnStateChanged;

        #endregion Events

        #region Methods

        /// <summary>
        /// Momentary mode lights the lamp on press, and latching mode flips it; the Refresh after
        /// this repaints even when Energized was already at that value.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (Momentary)
                Energized = true;
            else
                Energized = !Energized;

            this.Refresh();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // Latching mode keeps its state when the mouse is released.
            if (Momentary)
                Energized = false;

            this.Refresh();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // Painting goes into a bitmap of the client size that is copied to the screen once,
            // and the bitmap is disposed in finally.
            Bitmap aBitmap = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
            try
            {
                using (Graphics g = Graphics.FromImage(aBitmap))
                {
                    if (Energized)
                    {
                        g.Clear(this.OnColor);
                    }
                    else
                    {
                        g.Clear(this.OffColor);
                    }
                    // The border is drawn over the fill, BorderWidth wide, around the client
                    // rectangle.
                    g.Draw3DBorder(ClientRectangle, BorderWidth, BorderColor);
                }
                pe.Graphics.DrawImage(aBitmap, 0, 0);
            }
            finally
            {
                aBitmap.Dispose();
            }
            base.OnPaint(pe);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Methods

        #region Properties

        public Color BorderColor
        {
            get { return _BorderColor; }
            set { _BorderColor = value; Refresh(); }
        }

        public int BorderWidth
        {
            get => _BorderWidth;
            set { _BorderWidth = value; this.Refresh(); }
        }

        public bool Energized
        {
            get => _Energized;
            set
            {
                // Assigning the current value returns early, with no repaint and no event.
                if (value != _Energized)
                {
                    this._Energized = value;
                    this.Refresh();
                    // Momentary buttons never raise the event, so press and release stay silent.
                    if ((this.OnStateChanged != null) && !Momentary)
                        this.OnStateChanged(this, value);
                }
            }
        }

        public bool Momentary { get; set; }

        public Color OffColor
        {
            get => _OffColor;
            set { _OffColor = value; this.Refresh(); }
        }

        public Color OnColor
        {
            get => _OnColor;
            set { _OnColor = value; this.Refresh(); }
        }

        #endregion Properties

        #region Nested Types

        /// <summary>
        /// State carries the new Energized value.
        /// </summary>
        public delegate void OnStateChangedHandler(object sender, bool State);

        #endregion Nested Types

        #region Windows Forms Designer generated code

        private void InitializeComponent()
        {
            //
            // LEDButton
            //
            components = new System.ComponentModel.Container();
        }

        #endregion Windows Forms Designer generated code
    }
}

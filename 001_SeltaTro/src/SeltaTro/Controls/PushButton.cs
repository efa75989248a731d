/*
 * Paints a round push button: a bezel disk with a smaller colored disk inset inside it, centered
 * in the largest square that fits the control. Two rings in shades of ButtonColor decorate the
 * disk, and a black outline gets thicker while the button is pressed. Drawing goes into a bitmap,
 * which is copied with Color.Transparent keyed out. Mouse down and mouse up set Pressed, and the
 * control repaints.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace SeltaTro.Controls
{
    public class PushButton : TransparentControl
    {
        #region Fields

        private IContainer components = null;
        private Color _BezelColor = Color.Silver;
        private int _BezelWidth = 20;
        private Color _ButtonColor = Color.DarkRed;
        private bool _Pressed;

        #endregion Fields

        #region Constructors

        public PushButton()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Left empty because OnPaint fills the whole area itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Purposefully not calling the base class.
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            Bitmap aBitmap = new Bitmap(Width, Height);
            try
            {
                int aSize = 0;
                // The square side is the smaller dimension, centered on the other axis; for
                // 200x120, aSize is 120, aLeft is 40 and aTop is 0.
                if (this.Height > this.Width)
                {
                    aSize = this.Width;
                }
                else
                {
                    aSize = this.Height;
                }
                int aLeft = this.Width / 2 - aSize / 2;
                int aTop = this.Height / 2 - aSize / 2;

                // Width aSize-1 keeps the outline's right and bottom pixels inside the bitmap.
                Rectangle BezelRect = new Rectangle(aLeft, aTop, aSize - 1, aSize - 1);
                // The button is inset by BezelWidth on every side; with aSize 120 and the default
                // width of 20, it is (60,20,80,80).
                Rectangle ButtonRect = new Rectangle(BezelWidth + aLeft, BezelWidth + aTop, aSize - BezelWidth * 2, aSize - BezelWidth * 2);
                using (Graphics aGraph = Graphics.FromImage(aBitmap))
                {
                    if (this.BackColor == Color.Transparent)
                    {
                        DrawBackground(aGraph);
                    }
                    else
                    {
                        aGraph.Clear(this.BackColor);
                    }
                    using (SolidBrush aBrush = new SolidBrush(BezelColor))
                    {
                        using (SolidBrush BtnBrush = new SolidBrush(ButtonColor))
                        {
                            aGraph.FillEllipse(aBrush, BezelRect);
                            aGraph.FillEllipse(BtnBrush, ButtonRect);
                            using (Pen aPen = new Pen(Color.DimGray))
                            {
                                aGraph.DrawEllipse(aPen, BezelRect);
                            }
                            // The two rings sit 8 and 10 pixels inside the button edge, in
                            // ButtonColor passed through Lighten with -0.2 and 0.2; for an
                            // 80-pixel button they are 64 and 60 wide.
                            using (Pen aPen = new Pen(GraphicsExtension.Lighten(ButtonColor, -0.2)))
                            {
                                aGraph.DrawEllipse(aPen, new Rectangle(ButtonRect.X + 8, ButtonRect.Y + 8, ButtonRect.Width - 16, ButtonRect.Height - 16));
                            }
                            using (Pen aPen = new Pen(GraphicsExtension.Lighten(ButtonColor, 0.2)))
                            {
                                aGraph.DrawEllipse(aPen, new Rectangle(ButtonRect.X + 10, ButtonRect.Y + 10, ButtonRect.Width - 20, ButtonRect.Height - 20));
                            }
                            // Pressed draws the button outline with a 4-pixel pen instead of 1
                            // pixel.
                            if (Pressed)
                            {
                                using (Pen aPen = new Pen(Color.Black, 4))
                                {
                                    aGraph.DrawEllipse(aPen, ButtonRect);
                                }
                            }
                            else
                            {
                                using (Pen aPen = new Pen(Color.Black))
                                {
                                    aGraph.DrawEllipse(aPen, ButtonRect);
                                }
                            }
                        }
                    }
                }
                using (ImageAttributes aAttr = new ImageAttributes())
                {
                    // Pixels exactly equal to Color.Transparent are drawn fully transparent in the
                    // copy.
                    aAttr.SetColorKey(Color.Transparent, Color.Transparent);

                    // The bitmap is drawn into ClientRectangle; because it was created at Width by
                    // Height, this is normally a 1:1 copy.
                    pe.Graphics.DrawImage(aBitmap, ClientRectangle, 0, 0, aBitmap.Width, aBitmap.Height,
                        GraphicsUnit.Pixel, aAttr);
                }
            }
            finally
            {
                aBitmap.Dispose();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The Pressed setter already refreshes, so this makes a second synchronous repaint.
            Pressed = true;
            Refresh();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Pressed = false;
            Refresh();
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

        public Color BezelColor
        {
            get { return _BezelColor; }
            set { _BezelColor = value; Refresh(); }
        }

        public int BezelWidth
        {
            get => _BezelWidth;
            set { _BezelWidth = value; Refresh(); }
        }

        public Color ButtonColor
        {
            get { return _ButtonColor; }
            set { _ButtonColor = value; Refresh(); }
        }

        public bool Pressed
        {
            get => _Pressed;
            set { _Pressed = value; Refresh(); }
        }

        #endregion Properties

        #region Windows Forms Designer generated code

        private void InitializeComponent()
        {
            //
            // PushButton
            //
            components = new System.ComponentModel.Container();
        }

        #endregion Windows Forms Designer generated code
    }
}

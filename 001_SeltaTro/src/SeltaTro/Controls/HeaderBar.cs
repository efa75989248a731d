/*
 * Paints a header strip with a horizontal gradient from StartColor to EndColor across the whole
 * control. Text is drawn at one of nine positions chosen by Alignment, keeping a 4-pixel margin
 * from the edges it is aligned to. The color setters call Invalidate, so the strip repaints on the
 * next paint cycle rather than at once.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SeltaTro.Controls
{
    public class HeaderBar : Control
    {
        /// <summary>
        /// Center has no case of its own in OnPaint; like any value without a case, it falls to the
        /// default branch, which centers the text both ways.
        /// </summary>
        public enum TextAlignment
        {
            TopLeft,
            TopCenter,
            TopRight,
            LeftCenter,
            Center,
            RightCenter,
            BottomLeft,
            BottomCenter,
            BottomRight
        }

        private System.ComponentModel.IContainer components;

        Color _EndColor = Color.DarkBlue;
        Color _StartColor = Color.RoyalBlue;

        public HeaderBar()
        {
            InitializeComponent();
        }

        public Color EndColor
        {
            get { return _EndColor; }
            set
            {
                _EndColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// This auto-property does not call Invalidate, so a change shows only at the next repaint.
        /// Its default is TopLeft, the enum's first value, not Center.
        /// </summary>
        public TextAlignment Alignment { get; set; }

        public Color StartColor
        {
            get { return _StartColor; }
            set
            {
                _StartColor = value;
                Invalidate();
            }
        }

        #region Paint

        /// <summary>
        /// With no parent a Transparent BackColor clears to Transparent; otherwise the parent color
        /// is used so the header blends in; the StartColor to EndColor gradient is then painted over it,
        /// left to right.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            if (BackColor == Color.Transparent && Parent != null)
            {
                // Use Parent if Transparent and Has a Parent
                pe.Graphics.Clear(Parent.BackColor);
            }
            else
            {
                // Use Transparent or Parent
                pe.Graphics.Clear(BackColor);
            }

            // The gradient is skipped at zero width or height, since a LinearGradientBrush cannot
            // be built from an empty rectangle.
            if (ClientRectangle.Width > 0 && ClientRectangle.Height > 0)
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, _StartColor, _EndColor, LinearGradientMode.Horizontal))
                {
                    pe.Graphics.FillRectangle(brush, ClientRectangle);
                }
            }

            // size drives every placement. Example: Width 200, Height 40 and a text 80 by 16 give
            // BottomCenter x = 100 - 40 = 60 and y = 40 - 16 - 4 = 20. The width is halved by
            // integer division before the float subtraction, so a width of 201 also halves to 100.
            SizeF size = pe.Graphics.MeasureString(Text, Font);

            float x;
            float y;

            switch (Alignment)
            {
                case TextAlignment.BottomCenter:
                    x = ClientRectangle.Width / 2 - size.Width / 2;
                    y = ClientRectangle.Height - size.Height - 4;
                    break;

                case TextAlignment.BottomLeft:
                    x = 4;
                    y = ClientRectangle.Height - size.Height - 4;
                    break;

                case TextAlignment.BottomRight:
                    x = ClientRectangle.Width - size.Width - 4;
                    y = ClientRectangle.Height - size.Height - 4;
                    break;

                case TextAlignment.LeftCenter:
                    x = 4;
                    y = ClientRectangle.Height / 2 - size.Height / 2;
                    break;

                case TextAlignment.RightCenter:
                    x = ClientRectangle.Width - size.Width - 4;
                    y = ClientRectangle.Height / 2 - size.Height / 2;
                    break;

                case TextAlignment.TopCenter:
                    x = ClientRectangle.Width / 2 - size.Width / 2;
                    y = 4;
                    break;

                case TextAlignment.TopLeft:
                    x = 4;
                    y = 4;
                    break;

                case TextAlignment.TopRight:
                    x = ClientRectangle.Width - size.Width - 4;
                    y = 4;
                    break;

                default:
                    x = ClientRectangle.Width / 2 - size.Width / 2;
                    y = ClientRectangle.Height / 2 - size.Height / 2;
                    break;
            }

            // The text is drawn once at the computed point, after the background and gradient, so it
            // is never covered by them.
            using (SolidBrush brush = new SolidBrush(ForeColor))
                pe.Graphics.DrawString(Text, Font, brush, x, y);

            // base.OnPaint comes last, so Paint subscribers draw on top of the gradient and the
            // text.
            base.OnPaint(pe);
        }

        #endregion Paint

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
        }

        #endregion Designer generated code
    }

    public class HeaderItem
    {
        public string Caption { get; set; }
    }
}

/*
 * Captures freehand mouse strokes into an off-screen bitmap and copies that bitmap onto the
 * control after every segment. Mouse down records a start point and turns drawing on. Each move
 * while the button is held adds a segment from the last point. Mouse up adds a final segment and
 * turns drawing off. The bitmap is exposed as Signature, IsSigned turns true once any segment is
 * drawn, and Clear blanks both the bitmap and the screen; every handler catches its exceptions and
 * writes them to Trace.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace zendalia.Panels
{
    public partial class DrawingPanel : UserControl
    {
        #region Local Variables

        /// <summary>
        /// Read each time drawLine builds a pen, so changing the colour or width affects only
        /// segments drawn afterwards.
        /// </summary>
        private Color _LineColor = Color.Black;
        private int _LineWidth = 1;
        /// <summary>
        /// Set by mouse down and cleared by mouse up; mouse moves draw only while it is true.
        /// </summary>
        private bool mousePressed = false;
        /// <summary>
        /// End of the last drawn segment and start of the next, so successive segments join into
        /// one continuous stroke.
        /// </summary>
        private Point previousPoint;
        /// <summary>
        /// Owned by this control: OnResize disposes it and replaces it with a new blank bitmap.
        /// </summary>
        private Bitmap _Signature;

        #endregion

        #region Public Properties

        /// <summary>
        /// Set by drawLine and reset only by Clear.
        /// </summary>
        public bool IsSigned { get; protected set; }
        public DrawingPanel()
        {
            InitializeComponent();

            _Signature = new Bitmap(this.Width, this.Height);
        }
        protected override void OnResize(EventArgs e)
        {
            try
            {
                // Zero sizes are skipped because the Bitmap constructor rejects a zero width or
                // height, so a collapsed control keeps its previous bitmap.
                if (this.Width > 0 && this.Height > 0)
                {
                    if (_Signature != null)
                    {
                        _Signature.Dispose();
                    }

                    // The new bitmap is filled with BackColor, so strokes drawn before a resize
                    // are not carried over.
                    _Signature = new Bitmap(this.Width, this.Height);

                    using (Graphics g = Graphics.FromImage(_Signature))
                    {
                        g.Clear(this.BackColor);
                    }
                }
            }
            catch(Exception exc)
            {
                Trace.WriteLine(exc.ToString());
            }

            base.OnResize(e);
        }
        [Browsable(true), Category("Appearance")]
        public Color LineColor
        {
            get { return _LineColor; }
            set { _LineColor = value; }
        }
        [Browsable(true), Category("Appearance")]
        public int LineWidth
        {
            get { return _LineWidth; }
            set { _LineWidth = value; }
        }
        [Browsable(false)]
        public Bitmap Signature
        {
            get { return _Signature; }
        }
        #endregion

        #region Event Handlers

        private void DrawingPanel_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                mousePressed = true;
                // previousPoint is set to the press point first, so this draws a segment from that
                // point to itself.
                previousPoint = new Point(e.X, e.Y);
                drawLine(previousPoint);
            }
            catch (Exception exc)
            {
                Trace.WriteLine(exc.ToString());
            }
        }

        private void DrawingPanel_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                mousePressed = false;
                // drawLine does not check mousePressed, so clearing it first still lets this last
                // segment to the release point be drawn.
                drawLine(new Point(e.X, e.Y));
            }
            catch (Exception exc)
            {
                Trace.WriteLine(exc.ToString());
            }
        }

        private void DrawingPanel_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (mousePressed)
                {
                    drawLine(new Point(e.X, e.Y));
                }
            }
            catch(Exception exc)
            {
                Trace.WriteLine(exc.ToString());
            }
        }
        #endregion

        #region Local Functions

        private void drawLine(Point EndPoint)
        {
            try
            {
                // Set before drawing, so it stays true even if the drawing below throws.
                IsSigned = true;

                using (Graphics g = Graphics.FromImage(_Signature))
                {
                    using (Pen myPen = new Pen(this.LineColor, this.LineWidth))
                    {
                        g.DrawLine(myPen, previousPoint.X, previousPoint.Y, EndPoint.X, EndPoint.Y);
                    }
                }

                // Advancing the start point here makes the next move continue from this end point.
                previousPoint = EndPoint;

                // The whole bitmap is copied to the control at (0, 0) after each segment.
                using (Graphics g = this.CreateGraphics())
                {
                    g.DrawImage(this.Signature, 0, 0);
                }
            }
            catch(Exception exc)
            {
                Trace.WriteLine(exc.ToString());
            }
        }

        #endregion

        #region Public Functions

        public void Clear()
        {
            try
            {
                // Both the stored bitmap and the visible surface are filled with BackColor.
                IsSigned = false;

                using (Graphics g = Graphics.FromImage(_Signature))
                {
                    g.Clear(this.BackColor);
                }

                using (Graphics g = this.CreateGraphics())
                {
                    g.Clear(this.BackColor);
                }
            }
            catch(Exception exc)
            {
                Trace.WriteLine(exc.ToString());
            }
        }

        #endregion
    }
}

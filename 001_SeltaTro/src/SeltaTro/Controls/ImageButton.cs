/*
 * Draws a rounded button with text and an optional embedded image into an off-screen bitmap, then
 * copies that bitmap to the screen in one step. Each appearance setter stores its value and calls
 * Refresh, so any change repaints at once. Mouse down and mouse up set or clear IsPressed and
 * invalidate the control. A click first copies a DialogResult other than None to the owning form,
 * then raises the normal Click event, with a flag that drops any nested click. The image is looked
 * up on every paint as a manifest resource in the assembly of the form that hosts the button.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace SeltaTro.Controls
{
    public class ImageButton : TransparentControl
    {
        #region Fields

        /// <summary>
        /// The shadow depth in pixels
        /// </summary>
        private int _ShadowDepth = 4;
        private Color _BorderColor;
        private short _Radius;
        private Color _ShadowColor = Color.DimGray;

        /// <summary>
        /// Protected, so derived controls can see it; set on mouse down and cleared on mouse up,
        /// each time followed by Invalidate.
        /// </summary>
        protected bool IsPressed;
        /// <summary>
        /// Re-entrancy guard for OnClick, true only while a click is being handled.
        /// </summary>
        private bool IsClicked;
        /// <summary>
        /// Resource file name, appended to the module name without its extension plus "Images." to
        /// find the embedded image.
        /// </summary>
        private string _ImageName;
        private TextAlignment _TextPosition;
        private TextStyle _TextStyle;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Each of these setters calls Refresh, so assigning the defaults repaints during
        /// construction; a Radius of 16 gives 16 by 16 corners.
        /// </summary>
        public ImageButton()
        {
            BorderColor = Color.Black;
            ForeColor = Color.White;
            Radius = 16;
            TextPosition = TextAlignment.Center;
            TextStyle = TextStyle.Flat;
            DialogResult = DialogResult.None;
        }

        #endregion Constructors

        #region Event Handlers

        protected override void OnClick(EventArgs e)
        {
            // A nested click that arrives while base.OnClick is still running for an earlier one
            // returns without doing anything.
            if (!IsClicked)
            {
                IsClicked = true;
                try
                {
                    // The result is written to the form before base.OnClick, so Click handlers
                    // already see it there; on a modal form a result other than None closes it.
                    if (DialogResult != DialogResult.None)
                        this.FindForm().DialogResult = this.DialogResult;
                    base.OnClick(e);
                }
                finally
                {
                    // The guard is reset even when a Click handler throws, so later clicks still
                    // work.
                    IsClicked = false;
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            this.IsPressed = true;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            this.IsPressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Left empty because OnPaint covers the whole client area itself, through DrawBackground
        /// or Clear.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Purposefully not calling the base class.
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Bitmap aBitmap = new Bitmap(this.Width, this.Height);

            Pen ShadowPen = new Pen(ShadowColor);
            Pen BorderPen = new Pen(BorderColor);
            Brush ForeBrush = new SolidBrush(ForeColor);
            Brush ShadowBrush = new SolidBrush(ShadowColor);
            try
            {
                // The face is shrunk by ShadowDepth, and the shadow is the same size shifted down
                // and right. For a 100x40 button with depth 4, the face is (0,0,96,36) and the
                // shadow is (4,4,96,36), which shows as a 4-pixel strip on the right and bottom.
                Rectangle aRect = new Rectangle(ClientRectangle.X, ClientRectangle.Y,
                    ClientRectangle.Width - ShadowDepth, ClientRectangle.Height - ShadowDepth);

                Rectangle aShadowRect = new Rectangle(ClientRectangle.X + ShadowDepth, ClientRectangle.Y + ShadowDepth,
                    ClientRectangle.Width - ShadowDepth, ClientRectangle.Height - ShadowDepth);

                Size aRadius = new Size(Radius, Radius);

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

                    // A docked button gets no shadow, but its face stays shrunk, so the strip
                    // shows only background.
                    if ((this.Dock == DockStyle.None) && (ShadowDepth > 0))
                    {
                        aGraph.FillRoundedRectangle(ShadowPen, ShadowColor, aShadowRect, aRadius);
                    }

                    aGraph.FillRoundedRectangle(BorderPen, BackColor, aRect, aRadius);

                    // Text is laid out in the face rectangle, so centering ignores the shadow
                    // strip.
                    aGraph.Draw3DText(Text, Font, ForeBrush, aRect,
                        TextPosition, TextStyle, 2, Color.White, Color.DarkGray);

                    if (!this.IsDesignMode() && !string.IsNullOrEmpty(ImageName))
                    {
                        Assembly a = this.FindForm().GetType().Assembly;
                        // For a module "App.exe" and ImageName "logo.png", ChangeExtension with ""
                        // gives "App.", so the name becomes "App.Images.logo.png".
                        string aName = string.Format("{0}Images.{1}",
                            Path.ChangeExtension(a.ManifestModule.Name, ""), ImageName);

                        // Stream String Resource
                        Stream aStream = a.GetManifestResourceStream(aName);
                        // A missing resource gives a null stream, and the image is then skipped.
                        if (aStream != null)
                        {
                            Image aImage = Image.FromStream(aStream);
                            try
                            {
                                // The image is drawn at native size from the top-left corner, on
                                // top of the face and the text.
                                aGraph.DrawImage(aImage, 0, 0);
                            }
                            finally
                            {
                                aImage.Dispose();
                            }
                        }
                    }
                }
                e.Graphics.DrawImage(aBitmap, 0, 0);
            }
            finally
            {
                // The finally block releases every pen, brush and the bitmap even if drawing
                // throws.
                ForeBrush.Dispose();
                ShadowBrush.Dispose();
                BorderPen.Dispose();
                ShadowPen.Dispose();
                aBitmap.Dispose();
            }
        }

        #endregion Event Handlers

        #region Properties

        public Color BorderColor
        {
            get => _BorderColor;
            set { _BorderColor = value; Refresh(); }
        }

        public DialogResult DialogResult { get; set; }

        public short Radius
        {
            get => _Radius;
            set { _Radius = value; Refresh(); }
        }

        public Image Image { get; set; }

        public Color ShadowColor
        {
            get => this._ShadowColor;
            set { _ShadowColor = value; Refresh(); }
        }

        /// <summary>
        /// Gets or sets the depth of the button's shadow in pixels
        /// </summary>
        public int ShadowDepth
        {
            get => this._ShadowDepth;
            set { _ShadowDepth = value; Refresh(); }
        }

        public string ImageName
        {
            get => _ImageName;
            set
            {
                // The control repaints only when the name actually changes.
                if (value != _ImageName)
                {
                    _ImageName = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Hides Control.Text so that setting it through an ImageButton reference repaints; setting
        /// it through a plain Control reference skips this Refresh.
        /// </summary>
        public new string Text
        {
            get => base.Text;
            set { base.Text = value; Refresh(); }
        }

        public TextAlignment TextPosition
        {
            get => _TextPosition;
            set { _TextPosition = value; Refresh(); }
        }

        public TextStyle TextStyle
        {
            get => _TextStyle;
            set { _TextStyle = value; Refresh(); }
        }

        #endregion Properties
    }
}

/*
 * Paints a picture into an off-screen bitmap over the background, then a one-pixel frame. When no
 * Image is set but ImageName is, the picture is loaded on the first paint at run time once the
 * control sits on a form, and kept in _Image for later paints. Each property setter repaints.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SeltaTro.Controls
{
    /// <summary>
    /// A picture, centred at its own size or stretched to fill the control, framed in
    /// BorderColor. The editors use it as a tap-able icon button through its Click event.
    /// </summary>
    public class ImageBox : TransparentControl
    {
        public enum ImageMode
        {
            Center,
            Stretch
        }

        #region Private Variables

        /// <summary>
        /// Transparent by default, which means no frame is drawn.
        /// </summary>
        Color _BorderColor = Color.Transparent;

        Image _Image;

        string _ImageName;

        /// <summary>
        /// Defaults to Center, the first value of ImageMode.
        /// </summary>
        ImageMode _StretchMode;

        #endregion Private Variables

        #region Public Properties

        public Color BorderColor
        {
            get { return _BorderColor; }
            set { _BorderColor = value; Refresh(); }
        }

        public Image Image
        {
            get { return _Image; }
            set { _Image = value; Refresh(); }
        }

        /// <summary>
        /// Name of an embedded picture in the Images folder of the form's assembly, loaded when
        /// no Image is set.
        /// </summary>
        public string ImageName
        {
            get { return _ImageName; }
            set { _ImageName = value; Refresh(); }
        }

        public ImageMode StretchMode
        {
            get { return _StretchMode; }
            set { _StretchMode = value; Refresh(); }
        }

        #endregion Public Properties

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

                    // Stored in the field, not the property, so no further Refresh is triggered;
                    // once loaded, a new ImageName has no effect unless Image is set to null.
                    if (_Image == null && !string.IsNullOrEmpty(ImageName) && !this.IsDesignMode() && FindForm() != null)
                        _Image = Image.FromStream(new MemoryStream(LoadPngFromResource(ImageName)));

                    if (_Image != null)
                    {
                        // Stretch ignores the picture's proportions; Center crops evenly, e.g. a
                        // 140-wide picture in a 100-wide box starts at x = -20.
                        if (StretchMode == ImageMode.Stretch)
                            g.DrawImage(_Image, ClientRectangle);
                        else
                            g.DrawImage(_Image, (Width - _Image.Width) / 2, (Height - _Image.Height) / 2, _Image.Width, _Image.Height);
                    }

                    if (BorderColor != Color.Transparent && !BorderColor.IsEmpty)
                    {
                        using (Pen pen = new Pen(BorderColor))
                        {
                            // Width - 1 and Height - 1 keep the right and bottom lines inside the
                            // control.
                            g.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
                        }
                    }
                }
                pe.Graphics.DrawImage(Buffer, 0, 0);
            }
        }

        #endregion Paint
    }
}

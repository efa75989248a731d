using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SeltaTro.Controls
{
    /// <summary>
    /// Drawing helpers shared by the controls: raised borders, rounded faces and text with a
    /// shadow.
    /// </summary>
    public static class GraphicsExtension
    {
        /// <summary>
        /// Draws a frame of the given width in color, with a white inner edge at the top and left
        /// and a dim gray one at the bottom and right. A width below 1 or a transparent color
        /// draws nothing.
        /// </summary>
        public static void Draw3DBorder(this Graphics g, Rectangle rect, int width, Color color)
        {
            if (width < 1 || color == Color.Transparent || color.IsEmpty)
                return;

            using (Pen pen = new Pen(color, width))
            {
                pen.Alignment = PenAlignment.Inset;
                g.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
            }

            int left = rect.X + width;
            int top = rect.Y + width;
            int right = rect.Right - width - 1;
            int bottom = rect.Bottom - width - 1;
            using (Pen pen = new Pen(Color.White))
            {
                g.DrawLine(pen, left, top, right, top);
                g.DrawLine(pen, left, top, left, bottom);
            }
            using (Pen pen = new Pen(Color.DimGray))
            {
                g.DrawLine(pen, left, bottom, right, bottom);
                g.DrawLine(pen, right, top, right, bottom);
            }
        }

        /// <summary>
        /// Fills rect with fill and outlines it with pen; radius is the size of the corner
        /// ellipses. A transparent fill only draws the outline.
        /// </summary>
        public static void FillRoundedRectangle(this Graphics g, Pen pen, Color fill, Rectangle rect, Size radius)
        {
            if (rect.Width < 1 || rect.Height < 1)
                return;

            SmoothingMode mode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            try
            {
                using (GraphicsPath path = RoundedRectangle(new Rectangle(rect.X, rect.Y, rect.Width - 1, rect.Height - 1), radius))
                {
                    if (fill != Color.Transparent && !fill.IsEmpty)
                    {
                        using (SolidBrush brush = new SolidBrush(fill))
                        {
                            g.FillPath(brush, path);
                        }
                    }
                    if (pen != null && pen.Color != Color.Transparent && !pen.Color.IsEmpty)
                        g.DrawPath(pen, path);
                }
            }
            finally
            {
                g.SmoothingMode = mode;
            }
        }

        /// <summary>
        /// Writes text in rect at the given alignment. Shadow first writes the text in shadow
        /// color offset pixels right and down, and in highlight color one pixel up and left. A
        /// rotation of 90 writes bottom to top.
        /// </summary>
        public static void Draw3DText(this Graphics g, string text, Font font, Brush brush, Rectangle rect, TextAlignment alignment, TextStyle style, int offset, Color highlight, Color shadow, int rotation = 0)
        {
            if (string.IsNullOrEmpty(text))
                return;

            GraphicsState state = g.Save();
            try
            {
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                RectangleF area = rect;
                if (rotation != 0)
                {
                    // Turn about the centre of rect and write into a rect of the turned size.
                    g.TranslateTransform(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
                    g.RotateTransform(-rotation);
                    bool sideways = (Math.Abs(rotation) % 180) == 90;
                    float w = sideways ? rect.Height : rect.Width;
                    float h = sideways ? rect.Width : rect.Height;
                    area = new RectangleF(-w / 2, -h / 2, w, h);
                }

                using (StringFormat format = GetFormat(alignment))
                {
                    if (style == TextStyle.Shadow)
                    {
                        if (!highlight.IsEmpty && highlight != Color.Transparent)
                        {
                            using (SolidBrush hb = new SolidBrush(highlight))
                            {
                                g.DrawString(text, font, hb, new RectangleF(area.X - 1, area.Y - 1, area.Width, area.Height), format);
                            }
                        }
                        if (!shadow.IsEmpty && shadow != Color.Transparent)
                        {
                            using (SolidBrush sb = new SolidBrush(shadow))
                            {
                                g.DrawString(text, font, sb, new RectangleF(area.X + offset, area.Y + offset, area.Width, area.Height), format);
                            }
                        }
                    }
                    g.DrawString(text, font, brush, area, format);
                }
            }
            finally
            {
                g.Restore(state);
            }
        }

        /// <summary>
        /// Draws the image scaled into rect, keeping the transparent parts of the image.
        /// </summary>
        public static void DrawImageWithTransparency(this Graphics g, Bitmap image, Rectangle rect)
        {
            if (image == null || rect.Width < 1 || rect.Height < 1)
                return;

            g.DrawImage(image, rect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// A positive amount moves each channel that fraction of the way to white, a negative one
        /// that fraction of the way to black. Example: 0.2 turns 100 into 131, -0.2 turns it into
        /// 80.
        /// </summary>
        public static Color Lighten(Color color, double amount)
        {
            Func<int, int> shift = c => amount >= 0
                ? (int)(c + (255 - c) * Math.Min(amount, 1.0))
                : (int)(c * (1.0 + Math.Max(amount, -1.0)));
            return Color.FromArgb(color.A, shift(color.R), shift(color.G), shift(color.B));
        }

        private static StringFormat GetFormat(TextAlignment alignment)
        {
            StringFormat format = new StringFormat();
            switch (alignment)
            {
                case TextAlignment.TopLeft:
                case TextAlignment.CenterLeft:
                case TextAlignment.BottomLeft:
                    format.Alignment = StringAlignment.Near;
                    break;
                case TextAlignment.TopRight:
                case TextAlignment.CenterRight:
                case TextAlignment.BottomRight:
                    format.Alignment = StringAlignment.Far;
                    break;
                default:
                    format.Alignment = StringAlignment.Center;
                    break;
            }
            switch (alignment)
            {
                case TextAlignment.TopLeft:
                case TextAlignment.TopCenter:
                case TextAlignment.TopRight:
                    format.LineAlignment = StringAlignment.Near;
                    break;
                case TextAlignment.BottomLeft:
                case TextAlignment.BottomCenter:
                case TextAlignment.BottomRight:
                    format.LineAlignment = StringAlignment.Far;
                    break;
                default:
                    format.LineAlignment = StringAlignment.Center;
                    break;
            }
            return format;
        }

        private static GraphicsPath RoundedRectangle(Rectangle rect, Size radius)
        {
            GraphicsPath path = new GraphicsPath();
            int rw = Math.Min(radius.Width, rect.Width);
            int rh = Math.Min(radius.Height, rect.Height);
            if (rw < 1 || rh < 1)
            {
                path.AddRectangle(rect);
                return path;
            }
            path.AddArc(rect.X, rect.Y, rw, rh, 180, 90);
            path.AddArc(rect.Right - rw, rect.Y, rw, rh, 270, 90);
            path.AddArc(rect.Right - rw, rect.Bottom - rh, rw, rh, 0, 90);
            path.AddArc(rect.X, rect.Bottom - rh, rw, rh, 90, 90);
            path.CloseFigure();
            return path;
        }
    }
}

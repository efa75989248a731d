/*
 * Draws printed output into an in-memory bitmap instead of sending it to a device, giving a
 * preview image. The image starts at 300 by 300 pixels and only ever grows. CheckResize asks
 * Resize for a larger bitmap, which is cleared white with the old content copied across. A cursor
 * tracks where the next item goes. Text moves it right, a carriage return moves it to the left
 * margin of the next line, and images stack downward. BeginPrint clears the drawing and resets the
 * cursor but keeps the current size.
 */
using System;
using System.Drawing;
using System.Diagnostics;

namespace SeltaTro.Serial
{
    public class PreviewDriver : PrinterDriver
    {
        /// <summary>
        /// Gets the ticket image of what ever had been printed.
        /// </summary>
        public System.Drawing.Image Ticket { get; protected set; }

        /// <summary>
        /// Always draws on the current Ticket. Resize replaces the two together so they stay
        /// paired.
        /// </summary>
        private Graphics canvas;
        private Font font;
        private int cursor_X;
        private int cursor_Y;
        private const int margin = 4;
        public PreviewDriver(Printer printer)
            : base(printer)
        {
            Ticket = new Bitmap(300, 300);
            canvas = Graphics.FromImage(Ticket);
            font = new Font("Courier New", 10, FontStyle.Regular);
        }

        public override void Dispose()
        {
            try
            {
                font.Dispose();
                canvas.Dispose();
                Ticket.Dispose();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
            base.Dispose();
        }

        /// <summary>
        /// The Ticket property holds a new Bitmap object after this runs, so callers must read it
        /// again after any drawing that can grow the image.
        /// </summary>
        private void Resize(int width, int height)
        {
            Trace.WriteLine(string.Format("Resize to {0}, {1}", width, height));
            Bitmap b = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(b);
            g.Clear(Color.White);
            //preserve the image
            g.DrawImage(Ticket, 0, 0);

            Ticket.Dispose();
            canvas.Dispose();

            Ticket = b;
            canvas = g;
        }


        #region Add in ( To Match other drivers )
        public override void BeginPrint()
        {
            Trace.WriteLine("BeginPrint");
            base.BeginPrint();
            canvas.Clear(Color.White);
            cursor_X = margin;
            cursor_Y = margin;
        }

        public override void EndPrint()
        {
            base.EndPrint();
            Trace.WriteLine("EndPrint");
        }
        #endregion

        private void CheckResize(int Width, int Height)
        {
            // The needed size is the cursor position plus the item plus both margins, and each
            // dimension can only grow. For example, cursor_X 4 with a width of 400 needs 412,
            // which exceeds 300, so the image widens to 412 while its height stays at least the
            // current height.
            int w = cursor_X + Width + (margin * 2);
            int h = cursor_Y + Height + (margin * 2);

            if (Ticket.Width > w)
                w = Ticket.Width;
            if (Ticket.Height > h)
                h = Ticket.Height;
            if ((w > Ticket.Width) || (h > Ticket.Height))
                Resize(w, h);
        }

        private void SetCursor(int X, int Y)
        {
            this.cursor_X = X;
            this.cursor_Y = Y;
        }

        public override void PrintImage(Bitmap Image)
        {
            CheckResize(cursor_X + Image.Width + 2, cursor_Y + Image.Height + 2);
            canvas.DrawImage(Image, cursor_X, cursor_Y);
            // The next item goes 2 pixels below the image, at the same X.
            this.SetCursor(cursor_X, cursor_Y + Image.Height + 2);
        }

        public void DrawText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            SizeF sz = canvas.MeasureString(text, font);
            CheckResize((int)sz.Width, (int)sz.Height);
            canvas.DrawString(text, font,
                new SolidBrush(Color.Black), cursor_X, cursor_Y);
            // Text only advances horizontally. Line breaks come from DrawChar with char 13.
            SetCursor(cursor_X + (int)sz.Width, cursor_Y);
        }

        public void DrawChar(char c)
        {
            // Char 13 draws nothing. It moves the cursor to the margin, one "_" height plus 2
            // pixels lower.
            if (c == ((char)13))
            {
                SizeF sz1 = canvas.MeasureString("_", font);
                CheckResize(margin, (int)sz1.Height);
                SetCursor(margin, cursor_Y + (int)sz1.Height + 2);
                return;
            }
            string text = string.Format("{0}", c);
            SizeF sz = canvas.MeasureString(text, font);
            CheckResize((int)sz.Width, (int)sz.Height);
            canvas.DrawString(text, font,
                new SolidBrush(Color.Black), cursor_X, cursor_Y);
            SetCursor(cursor_X + (int)sz.Width, cursor_Y);
        }
    }
}

/*
 * Draws a label's text through the Draw3DText extension with a chosen alignment, style, offset,
 * highlight, shadow and rotation, and word-wraps it over several lines when it is wider than the
 * control. OnPaint builds everything in an off-screen bitmap, in this order: background, then
 * text, then a border from Draw3DBorder. It then copies the bitmap to the screen in one call,
 * while OnPaintBackground does nothing. GetTextSize gives the size of the wrapped text block,
 * which OnPaint uses to choose between single-line and wrapped drawing and to place the block
 * vertically. Every property setter stores its value and calls Refresh, so each change repaints at
 * once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SeltaTro.Controls
{
  public class Label3D : TransparentControl
  {
    /// <summary>
    /// Border thickness in pixels; OnPaint also uses it to inset the text rectangle on every side.
    /// </summary>
    private int _BorderWidth;
    private Color _BorderColor = Color.Black;
    private Color _HighlightColor = Color.White;
    private int _Offset = 2;
    private int _Rotation = 0;
    private Color _ShadowColor = Color.DarkGray;
    private TextAlignment _TextPosition;
    private TextStyle _TextStyle;

    /// <summary>
    /// Each assignment below goes through a property setter, so each one triggers a Refresh.
    /// </summary>
    public Label3D()
    {
      BorderWidth = 0;
      ForeColor = Color.Black;
      TextPosition = TextAlignment.Center;
      TextStyle = TextStyle.Flat;

      this.Size = new Size(150, 30);
    }

    /// <summary>
    /// Returns the measured text size: the single-line size when the whole string fits the client
    /// width. Otherwise the width stays the client width and the height is 4 plus the summed
    /// heights of the word-wrapped lines.
    /// </summary>
    private Size GetTextSize()
    {
      Size s = new Size(ClientRectangle.Width, ClientRectangle.Height);
      using (Bitmap image = new Bitmap(s.Width, s.Height))
      {
        using (Graphics g = Graphics.FromImage(image))
        {
          SizeF measured = g.MeasureString(Text, Font);
          if (measured.Width < s.Width)
          {
            s.Width = (int)measured.Width;
            s.Height = (int)measured.Height;
          }
          else
          {
            // Wraps on spaces only: a word is appended while line plus word stays narrower than
            // the client width, otherwise the current line's height is counted and the word starts
            // a new line; a single word wider than the control still gets its own line.
            string[] words = Text.Split(' ');
            float height = 4;
            string line = string.Empty;
            for (int index = 0; index < words.Length; index++)
            {
              SizeF lineSize = g.MeasureString(line, Font);
              SizeF wordSize = g.MeasureString(words[index] + " ", Font);
              if (ClientRectangle.Width > (lineSize.Width + wordSize.Width))
              {
                if (string.IsNullOrEmpty(line))
                  line = words[index];
                else
                  line = string.Format("{0} {1}", line, words[index]);
              }
              else
              {
                height = height + (int)lineSize.Height;
                line = words[index];
              }
            }
            // The loop only counts a line when a later word overflows it, so the last pending line
            // is added here.
            if (!string.IsNullOrEmpty(line))
            {
              SizeF lastLineSize = g.MeasureString(line, Font);
              height = height + lastLineSize.Height;
            }
            s.Height = (int)height;
          }
        }
      }
      return s;
    }

    /// <summary>
    /// Left empty so no separate background pass runs; OnPaint paints the background into its own
    /// bitmap instead.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      Font f = Font;
      // Inset of 2 pixels plus the border width on each side; a 150x30 control with BorderWidth 0
      // gives rect (2, 2, 146, 26).
      int extra = 2 + BorderWidth;
      Rectangle rect = new Rectangle(ClientRectangle.X + extra, ClientRectangle.Y + extra, ClientRectangle.Width - extra * 2, ClientRectangle.Height - extra * 2);
      using (Bitmap image = new Bitmap(this.Width, this.Height))
      {
        using (Graphics g = Graphics.FromImage(image))
        {
          // A transparent BackColor hands the background to DrawBackground; any other color simply
          // clears the bitmap with it.
          if (BackColor == Color.Transparent)
            DrawBackground(g);
          else
            g.Clear(BackColor);
          Size textSize = GetTextSize();
          // If the text block fits inside the inset width, one Draw3DText call lays it out within
          // rect; otherwise the branch below wraps and draws it line by line.
          if ((ClientRectangle.Width - extra * 2) > textSize.Width)
          {
            using (SolidBrush brush = new SolidBrush(ForeColor))
            {
              g.Draw3DText(Text, f, brush, rect, TextPosition, TextStyle, Offset, HighlightColor, ShadowColor, Rotation);
            }
          }
          else
          {
            // Centers the wrapped block vertically by its measured height: a 30-pixel control with
            // a 40-pixel block gives rect.Y = 15 - 20 = -5, so it overflows evenly at top and
            // bottom. Top alignments keep rect.Y at the inset.
            if (TextPosition == TextAlignment.Center || TextPosition == TextAlignment.CenterLeft || TextPosition == TextAlignment.CenterRight)
              rect.Y = ((ClientRectangle.Height / 2) - (textSize.Height / 2));
            if (TextPosition == TextAlignment.BottomCenter || TextPosition == TextAlignment.BottomLeft || TextPosition == TextAlignment.BottomRight)
              rect.Y = ClientRectangle.Height - textSize.Height - extra;
            string[] words = Text.Split(' ');
            string line = string.Empty;
            for (int index = 0; index < words.Length; index++)
            {
              SizeF lineSize = g.MeasureString(line, Font);
              SizeF wordSize = g.MeasureString(words[index] + " ", Font);
              // Wraps against the client width minus 7, a tighter limit than GetTextSize uses.
              // Each full line is drawn with rect height set to that line, then rect moves down by
              // it.
              if ((ClientRectangle.Width - 7) > (lineSize.Width + wordSize.Width))
              {
                if (string.IsNullOrEmpty(line))
                  line = words[index];
                else
                  line = string.Format("{0} {1}", line, words[index]);
              }
              else
              {
                rect.Height = (int)lineSize.Height;
                using (SolidBrush brush = new SolidBrush(ForeColor))
                {
                  g.Draw3DText(line, f, brush, rect, TextPosition, TextStyle, Offset, HighlightColor, ShadowColor, Rotation);
                }
                rect.Y = rect.Y + rect.Height;
                line = words[index];
              }
            }
            if (!string.IsNullOrEmpty(line))
            {
              rect.Height = (int)g.MeasureString(line, Font).Height;
              using (SolidBrush brush = new SolidBrush(ForeColor))
              {
                g.Draw3DText(line, f, brush, rect, TextPosition, TextStyle, Offset, HighlightColor, ShadowColor, Rotation);
              }
            }
          }
          g.Draw3DBorder(ClientRectangle, BorderWidth, BorderColor);
        }
        // The finished bitmap reaches the screen in a single DrawImage.
        e.Graphics.DrawImage(image, 0, 0);
      }
    }

    public Color BorderColor
    {
      get { return this._BorderColor; }
      set
      {
        this._BorderColor = value;
        Refresh();
      }
    }
    public int BorderWidth
    {
      get { return this._BorderWidth; }
      set
      {
        this._BorderWidth = value;
        Refresh();
      }
    }
    public Color HighlightColor
    {
      get { return this._HighlightColor; }
      set
      {
        this._HighlightColor = value;
        Refresh();
      }
    }
    public int Offset
    {
      get { return this._Offset; }
      set
      {
        this._Offset = value;
        Refresh();
      }
    }
    public int Rotation
    {
      get { return this._Rotation; }
      set
      {
        this._Rotation = value;
        Refresh();
      }
    }
    public Color ShadowColor
    {
      get { return this._ShadowColor; }
      set
      {
        this._ShadowColor = value;
        Refresh();
      }
    }
    /// <summary>
    /// The getter turns the two-character sequences backslash-r and backslash-n held in the text
    /// into real carriage return and line feed characters before the text is measured or drawn.
    /// </summary>
    public new string Text
    {
      get
      {
        return base.Text.Replace(@"\r", "\r").Replace(@"\n", "\n");
      }
      set
      {
        base.Text = value;
        Refresh();
      }
    }
    public TextAlignment TextPosition
    {
      get { return this._TextPosition; }
      set
      {
        this._TextPosition = value;
        Refresh();
      }
    }
    public TextStyle TextStyle
    {
      get { return this._TextStyle; }
      set
      {
        this._TextStyle = value;
        Refresh();
      }
    }
  }
}

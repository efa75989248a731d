/*
 * A traffic light control that draws a rounded body in ForeColor, outlined in BorderColor, with a
 * column of round lamps, and lights the lamp that matches State. Style chooses between two lamps
 * (red, green) and three (red, yellow, green). OnPaint renders into a bitmap cleared to
 * Color.Transparent and copies it through a color key, so corners outside the body let the
 * background show. CreateArc builds ring-segment polygons that DrawArc and FillArc outline or
 * fill.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace SeltaTro.Controls
{
  public class TrafficLight : TransparentControl
  {
    /// <summary>
    /// Off leaves every lamp in its dim color.
    /// </summary>
    public enum LightState
    {
      Off,
      Red,
      Yellow,
      Green
    }
    public enum LightStyle
    {
      RedGreen,
      RedYellowGreen
    }

    private Color _BorderColor = Color.Black;
    private LightState _State;
    private LightStyle _Style;
    private IContainer components;

    public TrafficLight()
    {
      Width = 50;
      Height = 150;
      InitializeComponent();
      ForeColor = System.Drawing.Color.Black;
    }

    protected override void OnPaint(PaintEventArgs pe)
    {
      using (Bitmap image = new Bitmap(Width, Height))
      {
        using (Graphics g = Graphics.FromImage(image))
        {
          Color redColor = System.Drawing.Color.DarkRed;
          Color yellowColor = System.Drawing.Color.Goldenrod;
          Color greenColor = System.Drawing.Color.DarkGreen;
          // Only the lamp matching State gets a bright color; with RedGreen style a Yellow state
          // lights no visible lamp.
          switch (State)
          {
            case LightState.Green: greenColor = System.Drawing.Color.Lime; break;
            case LightState.Red: redColor = System.Drawing.Color.Red; break;
            case LightState.Yellow: yellowColor = System.Drawing.Color.Yellow; break;
          }
          g.Clear(System.Drawing.Color.Transparent);
          using (Pen p = new Pen(BorderColor))
          {
            // The body is filled with ForeColor and outlined with BorderColor, with corners
            // rounded by a 16x16 size.
            g.FillRoundedRectangle(p, ForeColor, new Rectangle(0, 0, ClientRectangle.Width, ClientRectangle.Height), new Size(16, 16));
          }
          // Lamps are 75% of the width, centered horizontally, starting 8 pixels down and spaced
          // by size plus 8. For the default 50x150: size 37, x = 25 - 18 = 7, and the lamps sit at
          // y 8, 53 and 98.
          int size = (int)(ClientRectangle.Width * 0.75), x = (ClientRectangle.Width / 2) - (size / 2), y = 8;
          using (SolidBrush sb = new SolidBrush(redColor))
          {
            g.FillEllipse(sb, x, y, size, size);
          }
          y = y + size + 8;
          if (Style == LightStyle.RedYellowGreen)
          {
            using (SolidBrush sb = new SolidBrush(yellowColor))
            {
              g.FillEllipse(sb, x, y, size, size);
            }
            y = y + size + 8;
          }
          using (SolidBrush sb = new SolidBrush(greenColor))
          {
            g.FillEllipse(sb, x, y, size, size);
          }
        }
        using (ImageAttributes imageAttributes = new ImageAttributes())
        {
          // Pixels equal to Color.Transparent are keyed out when the bitmap is drawn, so the
          // corners outside the rounded body do not cover what lies behind.
          imageAttributes.SetColorKey(Color.Transparent, Color.Transparent);
          pe.Graphics.DrawImage(image, ClientRectangle, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttributes);
        }
      }
      base.OnPaint(pe);
    }

    private void DrawArc(Graphics g, Pen pen, Rectangle rect, float StartAngle, float SweepAngle)
    {
      // Passes twice the rect width as the point count and the width as the radius, giving a
      // one-pixel band. A 100-pixel rect asks for 200 points (a 400-point polygon); widths above
      // 180 hit the 360 clamp.
      Point[] p = CreateArc(StartAngle, SweepAngle, 2 * rect.Width, rect.Width, 0, 0, 1);
      g.DrawPolygon(pen, p);
    }
    private void FillArc(Graphics g, Pen pen, Rectangle rect, float StartAngle, float SweepAngle)
    {
      Point[] p = CreateArc(StartAngle, SweepAngle, 2 * rect.Width, rect.Width, 0, 0, 1);
      using (SolidBrush sb = new SolidBrush(pen.Color))
      {
        g.FillPolygon(sb, p);
      }
    }
    /// <summary>
    /// Returns a closed polygon for the band between Radius and Radius - LineWidth. Outer points
    /// fill the first half of the array in angle order and inner points fill the second half in
    /// reverse, so the outline runs out along the outer edge and back along the inner one. Angles
    /// start at 12 o'clock and grow clockwise. PointsInArc is clamped to 0..360, and 0 yields an
    /// empty array.
    /// </summary>
    private Point[] CreateArc(float StartAngle, float SweepAngle, int PointsInArc, int Radius, int xOffset, int yOffset, int LineWidth)
    {
      if (PointsInArc < 0)
        PointsInArc = 0;
      if (PointsInArc > 360)
        PointsInArc = 360;

      Point[] pnts = new Point[PointsInArc * 2];

      int xMain, yMain, xAlt, yAlt;
      double d;

      for (int loop = 0; loop < PointsInArc; loop++)
      {
        d = (StartAngle + ((SweepAngle / PointsInArc) * loop)) * (Math.PI / 180); //since c# only uses radians
        xMain = (int)(Radius * Math.Sin(d)); //multiply by the sine and cosine of the radians for x & y
        yMain = (int)(Radius * Math.Cos(d));
        xAlt = (int)((Radius - LineWidth) * Math.Sin(d));
        yAlt = (int)((Radius - LineWidth) * Math.Cos(d));
        xMain = xMain + Radius + xOffset; //must add the radius since the line is drawn from the edge and the x/y are from the center
        yMain = Radius - yMain + yOffset; //must subtract because in windows the y-axis is inverse in direction
        xAlt = xAlt + Radius + xOffset;
        yAlt = Radius - yAlt + yOffset;
        pnts[loop] = new Point(xMain, yMain);
        pnts[(PointsInArc * 2) - (loop + 1)] = new Point(xAlt, yAlt);
      }
      return pnts;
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
    /// <summary>
    /// Refreshes only when the state actually changes; Style and BorderColor refresh on every
    /// assignment.
    /// </summary>
    public LightState State
    {
      get { return this._State; }
      set
      {
        if (value != this._State)
        {
          this._State = value;
          Refresh();
        }
      }
    }
    public LightStyle Style
    {
      get { return this._Style; }
      set
      {
        this._Style = value;
        Refresh();
      }
    }

    #region Component Designer generated code
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }
    #endregion
  }
}

/*
 * A progress bar control that fills the left part of its body in proportion to Value out of
 * MaxValue and centers its Text over the bar. OnPaint draws in layers: an optional drop shadow,
 * the body in BackColor, the fill, the text, then a border on top. The text is drawn twice under
 * clip regions so that it shows in BackColor over the fill and in ForeColor over the empty part.
 * Values at or above MaxValue fill the whole body, and the fill switches to OverColor when Value
 * is above MaxValue. Property setters store the value and call Refresh, some only when the value
 * changes.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SeltaTro.Controls
{
  public class ProgressBar : Control
  {
    private Color _BorderColor;
    private int _MaxValue;
    private Color _OverColor;
    private Color _ProgressColor;
    private Color _ShadowColor;
    private int _ShadowDepth;
    private TextStyle _TextStyle;
    private int _Value;
    /// <summary>
    /// Container created by InitializeComponent and disposed in Dispose.
    /// </summary>
    private IContainer components;

    /// <summary>
    /// Defaults are assigned through the setters. ShadowDepth stays 0, so no shadow is drawn until
    /// it is set.
    /// </summary>
    public ProgressBar()
    {
      InitializeComponent();
      BackColor = Color.White;
      BorderColor = Color.Black;
      ForeColor = Color.Black;
      MaxValue = 100;
      OverColor = Color.Red;
      ProgressColor = Color.CornflowerBlue;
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
    /// No range check: zero or negative values leave the bar unfilled, because OnPaint only fills
    /// when MaxValue is above 0.
    /// </summary>
    public int MaxValue
    {
      get { return this._MaxValue; }
      set
      {
        if (this._MaxValue != value)
        {
          this._MaxValue = value;
          Refresh();
        }
      }
    }
    public Color OverColor
    {
      get { return this._OverColor; }
      set
      {
        if (this._OverColor != value)
        {
          this._OverColor = value;
          Refresh();
        }
      }
    }
    public Color ProgressColor
    {
      get { return this._ProgressColor; }
      set
      {
        if (this._ProgressColor != value)
        {
          this._ProgressColor = value;
          Refresh();
        }
      }
    }

    /// <summary>
    /// Clears to the parent's BackColor, so the control needs a Parent whenever it paints.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
      base.OnPaintBackground(e);
      e.Graphics.Clear(this.Parent.BackColor);
    }

    protected override void OnPaint(PaintEventArgs pe)
    {
      // One pixel narrower and shorter than the client area, so the final DrawRectangle border,
      // which covers width+1 by height+1 pixels, stays inside the control.
      Rectangle drawingRect = new Rectangle(ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
      // The shadow is drawn only when the control is not docked. With ShadowDepth 3 on a 200x30
      // control the body is (0,0,197,27) and the shadow is (3,3,197,27); the body is painted over
      // the shadow, so only its right and bottom strips show.
      if ((Dock == DockStyle.None) && this.ShadowDepth > 0)
      {
        drawingRect = new Rectangle(ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - ShadowDepth, ClientRectangle.Height - ShadowDepth);
        Rectangle shadowRect = new Rectangle(ClientRectangle.X + ShadowDepth, ClientRectangle.Y + ShadowDepth, ClientRectangle.Width - ShadowDepth, ClientRectangle.Height - ShadowDepth);
        using (SolidBrush sb = new SolidBrush(this.ShadowColor))
        {
          pe.Graphics.FillRectangle(sb, shadowRect);
        }
        using (SolidBrush sb = new SolidBrush(this.BackColor))
        {
          pe.Graphics.FillRectangle(sb, drawingRect);
        }
      }
      else
      {
        using (SolidBrush sb = new SolidBrush(this.BackColor))
        {
          pe.Graphics.FillRectangle(sb, drawingRect);
        }
      }
      // When Value or MaxValue is 0 or less, nothing is filled and no text is drawn; only the body
      // and border appear.
      if (this.Value > 0)
      {
        if (this.MaxValue > 0)
        {
          if (this.Value < this.MaxValue)
          {
            double percent = (double)this.Value / (double)this.MaxValue;
            // The fraction is scaled by the full client width, not drawingRect's width; Value 50
            // of 100 on a 200-pixel control fills 100 pixels.
            double filledWidth = System.Math.Round(percent * ClientRectangle.Width);
            using (SolidBrush sb = new SolidBrush(this.ProgressColor))
            {
              pe.Graphics.FillRectangle(sb, drawingRect.X, drawingRect.Y, (int)filledWidth, drawingRect.Height);
            }
            // Clipping to the filled part draws the text in BackColor there. The next clip starts
            // one pixel past the fill and draws the same text in ForeColor over the unfilled part.
            using (Region r = new Region(new Rectangle(drawingRect.X, drawingRect.Y, (int)filledWidth, drawingRect.Height)))
            {
              pe.Graphics.Clip = r;
              using (SolidBrush sb = new SolidBrush(this.BackColor))
              {
                pe.Graphics.Draw3DText(Text, Font, sb, drawingRect, TextAlignment.Center, TextStyle, 2, Color.White, Color.DarkGray, 0);
              }
            }
            using (Region r = new Region(new Rectangle((int)filledWidth + 1, drawingRect.Y, drawingRect.Width, drawingRect.Height)))
            {
              pe.Graphics.Clip = r;
              using (SolidBrush sb = new SolidBrush(ForeColor))
              {
                pe.Graphics.Draw3DText(Text, Font, sb, drawingRect, TextAlignment.Center, TextStyle, 2, Color.White, Color.DarkGray, 0);
              }
            }
          }
          // Clears the clip so the full-width fills and the border below are not cut off.
          pe.Graphics.ResetClip();
          // At exactly MaxValue the body is filled solid and no text is drawn.
          if (this.Value == this.MaxValue)
          {
            using (SolidBrush sb = new SolidBrush(this.ProgressColor))
            {
              pe.Graphics.FillRectangle(sb, drawingRect);
            }
          }
          // Above MaxValue the body turns OverColor and the text is drawn over it in BackColor.
          if (this.Value > this.MaxValue)
          {
            using (SolidBrush sb = new SolidBrush(this.OverColor))
            {
              pe.Graphics.FillRectangle(sb, drawingRect);
            }
            using (SolidBrush sb = new SolidBrush(this.BackColor))
            {
              pe.Graphics.Draw3DText(Text, Font, sb, drawingRect, TextAlignment.Center, TextStyle, 2, Color.White, Color.DarkGray, 0);
            }
          }
        }
      }
      using (Pen p = new Pen(this.BorderColor))
      {
        pe.Graphics.DrawRectangle(p, drawingRect);
      }
      base.OnPaint(pe);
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
    public int ShadowDepth
    {
      get { return this._ShadowDepth; }
      set
      {
        this._ShadowDepth = value;
        Refresh();
      }
    }
    public new string Text
    {
      get { return base.Text; }
      set
      {
        base.Text = value;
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
    /// <summary>
    /// Not clamped to MaxValue; values beyond it select the over-range painting.
    /// </summary>
    public int Value
    {
      get { return this._Value; }
      set
      {
        if (this._Value != value)
        {
          this._Value = value;
          Refresh();
        }
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }
  }
}

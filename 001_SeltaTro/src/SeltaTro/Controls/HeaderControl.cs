/*
 * A header bar that shows either a caption with an optional icon and close button, or, once it
 * holds items, a pair of arrows that step through the items' captions, left/right or up/down. A
 * mouse press near either end sets a pressed flag, but only if a step that way is possible;
 * painting shows that arrow in the pressed color, and the release moves SelectedItemIndex. Moving
 * the index copies the selected caption into Text and raises the change event. Every property
 * setter calls Refresh, and painting goes through an off-screen bitmap with background erasing
 * turned off.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SeltaTro.Controls
{
    public class HeaderControl : TransparentControl
    {
        #region Enums

        /// <summary>
        /// Picks between DrawHorizontalBar and DrawVerticalBar, and whether mouse hit tests measure
        /// X against Width or Y against Height.
        /// </summary>
        public enum ButtonBarOrientation : int
        {
            Horizontal = 0,
            Vertical = 1
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised on mouse release only when there are no items, an Icon is set and the release X
        /// is within the image's own pixel width.
        /// </summary>
        public event IconClickedEventHandler OnIconClicked;
        public delegate void IconClickedEventHandler();

        /// <summary>
        /// Raised by the SelectedItemIndex setter on every assignment with the assigned value, even
        /// when it is unchanged or out of range.
        /// </summary>
        public event SelectedItemIndexChangedEventHandler OnSelectedItemIndexChanged;
        public delegate void SelectedItemIndexChangedEventHandler(int value);

        /// <summary>
        /// When nothing is subscribed, a close-zone release closes the form that contains the
        /// control instead.
        /// </summary>
        public event HeaderControlClose OnClosePressed;
        public delegate void HeaderControlClose();

        #endregion

        #region Properties

        /// <summary>
        /// The paint methods use ArrowColor when a step is possible, ArrowColorPressed while that
        /// arrow's pressed flag is set and ArrowColorDisabled otherwise.
        /// </summary>
        public Color ArrowColor
        {
            get { return _ArrowColor; }
            set { _ArrowColor = value; Refresh(); }
        }
        private Color _ArrowColor = Color.Black;

        public Color ArrowColorDisabled
        {
            get { return _ArrowColorDisabled; }
            set { _ArrowColorDisabled = value; Refresh(); }
        }
        private Color _ArrowColorDisabled = Color.DarkGray;

        public Color ArrowColorPressed
        {
            get { return _ArrowColorPressed; }
            set { _ArrowColorPressed = value; Refresh(); }
        }
        private Color _ArrowColorPressed = Color.Green;

        public Color BorderColor
        {
            get { return _BorderColor; }
            set { _BorderColor = value; Refresh(); }
        }
        private Color _BorderColor = Color.Black;

        /// <summary>
        /// Insets the arrows, icon and close button from the edges, sets the pen width of the
        /// dividers and, at zero, turns the dividers off.
        /// </summary>
        public int BorderWidth
        {
            get { return _BorderWidth; }
            set { _BorderWidth = value; Refresh(); }
        }
        private int _BorderWidth;

        /// <summary>
        /// Hidden only so that a change repaints; the paint methods build their text brush from
        /// this color.
        /// </summary>
        public new Color ForeColor
        {
            get { return base.ForeColor; }
            set { base.ForeColor = value; Refresh(); }
        }

        public Color HighlightColor
        {
            get { return _HighlightColor; }
            set { _HighlightColor = value; Refresh(); }
        }
        private Color _HighlightColor = Color.White;

        public Image Icon
        {
            get { return _Icon; }
            set { _Icon = value; Refresh(); }
        }
        private Image _Icon = null;

        /// <summary>
        /// Read-only reference to the live list. Changes made through it, or through AddItem and
        /// RemoveItem, neither repaint nor adjust SelectedItemIndex, so call Refresh or reassign
        /// the index afterwards.
        /// </summary>
        public List<HeaderItem> Items
        {
            get { return _Items; }
        }
        private List<HeaderItem> _Items = new List<HeaderItem>();

        /// <summary>
        /// Passed unchanged to Draw3DText together with TextStyle, HighlightColor and ShadowColor.
        /// </summary>
        public int Offset
        {
            get { return _Offset; }
            set { _Offset = value; Refresh(); }
        }
        private int _Offset = 2;

        public ButtonBarOrientation Orientation
        {
            get { return _Orientation; }
            set { _Orientation = value; Refresh(); }
        }
        private ButtonBarOrientation _Orientation;

        /// <summary>
        /// Null whenever the index is out of range, for example -1 or an index left past the end
        /// after items were removed.
        /// </summary>
        public HeaderItem SelectedItem
        {
            get
            {
                if (SelectedItemIndex >= 0 && SelectedItemIndex < Items.Count)
                    return Items[SelectedItemIndex];
                return null;
            }
        }

        /// <summary>
        /// The setter does no range check. It stores the value, then sets Text from SelectedItem,
        /// which repaints, then raises the event. With items "A" and "B", setting 1 gives Text "B",
        /// and setting 5 gives an empty Text.
        /// </summary>
        public int SelectedItemIndex
        {
            get { return _SelectedItemIndex; }
            set
            {
                _SelectedItemIndex = value;
                if (SelectedItem == null)
                    this.Text = string.Empty;
                else
                    this.Text = SelectedItem.Caption;
                if (OnSelectedItemIndexChanged != null)
                    OnSelectedItemIndexChanged(value);
            }
        }
        /// <summary>
        /// Starts at 0, but Text is only synced when the setter runs, so adding items alone leaves
        /// the caption unchanged.
        /// </summary>
        private int _SelectedItemIndex;

        public Color ShadowColor
        {
            get { return _ShadowColor; }
            set { _ShadowColor = value; Refresh(); }
        }
        private Color _ShadowColor = Color.DarkGray;

        public bool ShowCloseButton
        {
            get { return _ShowCloseButton; }
            set { _ShowCloseButton = value; Refresh(); }
        }
        private bool _ShowCloseButton;

        /// <summary>
        /// Hidden only to repaint on change; the text is drawn centered over the whole client area,
        /// arrows included.
        /// </summary>
        public new string Text
        {
            get { return base.Text; }
            set { base.Text = value; Refresh(); }
        }

        public TextStyle TextStyle
        {
            get { return _TextStyle; }
            set { _TextStyle = value; Refresh(); }
        }
        private TextStyle _TextStyle;

        #endregion

        public HeaderControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Left empty because OnPaint fills the whole control from its bitmap, so a separate erase
        /// would only show as flicker before the copy.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // The bitmap and its Graphics are created and disposed on each paint, and the result
            // is copied to the screen in one DrawImage call.
            using (Bitmap bmp = new Bitmap(this.Width, this.Height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    // Transparency is imitated by filling with the parent's BackColor; anything
                    // the parent draws does not show through.
                    if (this.BackColor == Color.Transparent && Parent != null)
                        g.Clear(Parent.BackColor);
                    else
                        g.Clear(this.BackColor);

                    if (Orientation == ButtonBarOrientation.Horizontal)
                        DrawHorizontalBar(g);
                    else
                        DrawVerticalBar(g);

                    // Drawn after the bar so the border sits on top of arrows, icon and text.
                    GraphicsExtension.Draw3DBorder(g, this.ClientRectangle, BorderWidth, BorderColor);
                }

                pe.Graphics.DrawImage(bmp, 0, 0);
            }
        }

        /// <summary>
        /// Each hit zone reaches 65 pixels in from its end. Example: Width 300 with three items and
        /// index 0, a press at X=20 leaves Arrow1Down false because index is 0, while X=250 (over
        /// 235) sets Arrow2Down. The finally block makes sure base raises MouseDown even if
        /// painting throws.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            try
            {
                if (Items.Count > 0)
                {
                    if (Orientation == ButtonBarOrientation.Horizontal)
                    {
                        Arrow1Down = (e.X < 65 && SelectedItemIndex > 0);
                        Arrow2Down = (e.X > Width - 65 && SelectedItemIndex < Items.Count - 1);
                    }
                    else
                    {
                        Arrow1Down = (e.Y < 65 && SelectedItemIndex > 0);
                        Arrow2Down = (e.Y > Height - 65 && SelectedItemIndex < Items.Count - 1);
                    }
                    this.Refresh();
                }
            }
            finally
            {
                base.OnMouseDown(e);
            }
        }

        /// <summary>
        /// Bounds are checked again here because Items or the index may change between press and
        /// release; each arrow steps at most one place per click.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            try
            {
                if (Arrow1Down && SelectedItemIndex > 0)
                {
                    SelectedItemIndex--;
                }

                if (Arrow2Down && SelectedItemIndex < Items.Count - 1)
                {
                    SelectedItemIndex++;
                }

                // Cleared before any early return below, so an arrow never keeps its pressed
                // color.
                Arrow1Down = false;
                Arrow2Down = false;
                if (Icon != null && e.X <= Icon.Width && Items.Count == 0)
                {
                    if (OnIconClicked != null)
                        OnIconClicked();
                }
                if (ShowCloseButton && Items.Count == 0)
                {
                    // The close zone is the rightmost 64 pixels of the client area. A release
                    // there also counts as an icon release if that test matched first.
                    if (e.X >= this.ClientRectangle.Width - 64)
                    {
                        if (OnClosePressed != null)
                        {
                            OnClosePressed();
                        }
                        else
                        {
                            this.FindForm().Close();
                        }
                        // Skips the repaint below, but the finally block still runs
                        // base.OnMouseUp.
                        return;
                    }
                   
                }
                // Repaints so an arrow drawn in the pressed color goes back to its normal or
                // disabled color.
                this.Refresh();
                
            }
            finally
            {
                base.OnMouseUp(e);
            }
        }

       
        #region Private Methods

        /// <summary>
        /// Any direction other than 1, 2 or 3 draws a left arrow. The four points trace a triangle
        /// whose first and last points are equal, inset by BorderWidth plus 8 from the rectangle.
        /// One edge is drawn DimGray and two edges white for a bevel. Example: rect (0,0,64,40)
        /// with BorderWidth 2, direction 1 gives tip (54,20) and base corners (10,10) and (10,30).
        /// </summary>
        private void DrawArrow(Graphics g, Rectangle rect, int direction, Color color)
        {
            Point[] points = new Point[4];

            // 0 = left,  1 = right, 2 = up, 3 = down

            switch (direction)
            {
                case 1:

                    points[0] = new Point(rect.X + rect.Width - BorderWidth - 8, rect.Y + rect.Height / 2);
                    points[1] = new Point(rect.X + BorderWidth + 8, rect.Y + 8 + BorderWidth);
                    points[2] = new Point(rect.X + BorderWidth + 8, rect.Y + rect.Height - 8 - BorderWidth);
                    points[3] = new Point(rect.X + rect.Width - BorderWidth - 8, rect.Y + rect.Height / 2);

                    using (SolidBrush brush = new SolidBrush(color))
                        g.FillPolygon(brush, points);
                    

                    using (Pen pen = new Pen(Color.DimGray))
                        g.DrawLine(pen, points[1], points[2]);

                    using (Pen pen = new Pen(Color.White))
                    {
                        g.DrawLine(pen, points[2], points[3]);
                        g.DrawLine(pen, points[0], points[1]);
                    }

                    break;
                case 2:
                      // Up arrow: tip centered at the top inset, base along the bottom inset.
                      points[0] = new Point(rect.X + rect.Width/2, rect.Y + BorderWidth + 8);
                    points[1] = new Point(rect.X + rect.Width - BorderWidth - 8, rect.Y + rect.Height -8 - BorderWidth);
                    points[2] = new Point(rect.X + BorderWidth + 8, rect.Y + rect.Height - 8 - BorderWidth);
                    points[3] = new Point(rect.X + rect.Width/2, rect.Y + BorderWidth + 8);

                    using (SolidBrush brush = new SolidBrush(color))
                        g.FillPolygon(brush, points);

               
                    using (Pen pen = new Pen(Color.DimGray))
                        g.DrawLine(pen, points[1], points[2]);

                    using (Pen pen = new Pen(Color.White))
                    {
                        g.DrawLine(pen, points[2], points[3]);
                        g.DrawLine(pen, points[0], points[1]);
                    }

                    break;
                case 3:

                    // Down arrow: tip centered at the bottom inset, base along the top inset.
                    points[0] = new Point(rect.X + rect.Width / 2, rect.Y + rect.Height - BorderWidth - 8);
                    points[1] = new Point(rect.X + BorderWidth + 8, rect.Y + 8 + BorderWidth);
                    points[2] = new Point(rect.X + rect.Width - BorderWidth - 8, rect.Y + 8 + BorderWidth);
                    points[3] = new Point(rect.X + rect.Width / 2, rect.Y + rect.Height - BorderWidth - 8);

                    using (SolidBrush brush = new SolidBrush(color))
                        g.FillPolygon(brush, points);


                    using (Pen pen = new Pen(Color.DimGray))
                        g.DrawLine(pen, points[1], points[2]);

                    using (Pen pen = new Pen(Color.White))
                    {
                        g.DrawLine(pen, points[2], points[3]);
                        g.DrawLine(pen, points[0], points[1]);
                    }

                    break;
                default:


                     // Left arrow: tip at the left inset, vertically centered, base along the
                     // right inset.
                     points[0] = new Point(rect.X + BorderWidth + 8, rect.Y + rect.Height / 2);
                    points[1] = new Point(rect.X + rect.Width - BorderWidth - 8, rect.Y + 8  + BorderWidth);
                    points[2] = new Point(rect.X + rect.Width - BorderWidth - 8,  rect.Y + rect.Height - 8- BorderWidth);
                    points[3] = new Point(rect.X + BorderWidth + 8, rect.Y + rect.Height /  2);

                    using (SolidBrush brush = new SolidBrush(color))
                        g.FillPolygon(brush, points);

                   
                    using (Pen pen = new Pen(Color.DimGray))
                        g.DrawLine(pen, points[1], points[2]);

                    using (Pen pen = new Pen(Color.White))
                    {
                        g.DrawLine(pen, points[2], points[3]);
                        g.DrawLine(pen, points[0], points[1]);
                    }

                    break;
            }
        }

        /// <summary>
        /// A copy of the control font is made from its family, size and style and disposed after
        /// drawing. With items, both arrows and dividers are drawn; without items, the icon and
        /// close button are drawn instead.
        /// </summary>
        private void DrawHorizontalBar(Graphics g)
        {
            using (Font font = new Font(this.Font.FontFamily.Name, this.Font.Size, this.Font.Style))
            {
                using (Brush brush = new SolidBrush(ForeColor))
                {

                    if (this.Items.Count > 0)
                    {
                        if (Arrow1Down)
                            DrawArrow(g, new Rectangle(0, 0, 64, Height), 0, ArrowColorPressed);
                        else if (SelectedItemIndex > 0)
                            DrawArrow(g, new Rectangle(0, 0, 64, Height), 0, ArrowColor);
                        else
                            DrawArrow(g, new Rectangle(0, 0, 64, Height), 0, ArrowColorDisabled);

                        // The right arrow's 64-pixel box starts at Width - 68, so it ends 4 pixels
                        // short of the right edge.
                        if (Arrow2Down)
                            DrawArrow(g, new Rectangle(Width - 64 - 4, 0, 64, Height), 1, ArrowColorPressed);
                        else if (SelectedItemIndex < Items.Count - 1)
                            DrawArrow(g, new Rectangle(Width - 64 - 4, 0, 64, Height), 1, ArrowColor);
                        else
                            DrawArrow(g, new Rectangle(Width - 64 - 4, 0, 64, Height), 1, ArrowColorDisabled);

                        // Dividers sit at x = 64 and x = Width - 64, at the inner edges of the
                        // arrow zones.
                        if (BorderWidth > 0 && this.BorderColor != Color.Transparent)
                        {
                            DrawVerticalDivider(g, new Rectangle(64, 0, BorderWidth + 2, Height), this.BorderColor);
                            DrawVerticalDivider(g, new Rectangle(Width - 64, 0, BorderWidth + 2, Height), this.BorderColor);
                        }

                    }
                    else
                    {
                        if (this.Icon != null)
                        {
                            // A square as tall as the client height minus the border and 2 pixels
                            // of padding on each side. Example: Height 40 with BorderWidth 2 gives
                            // a 32 by 32 box at (4,4). Icon must be a Bitmap because of the cast
                            // below.
                            Rectangle p = new Rectangle(this.ClientRectangle.X + this.BorderWidth + 2, this.ClientRectangle.Y + this.BorderWidth + 2, this.ClientRectangle.Height - this.BorderWidth * 2 - 4, this.ClientRectangle.Height - this.BorderWidth * 2 - 4);
                            GraphicsExtension.DrawImageWithTransparency(g, (Bitmap)Icon, p);
                        }

                        if(ShowCloseButton)
                        {
                            // A 64-pixel-wide box ending BorderWidth + 2 pixels from the right
                            // edge, matching in width the 64-pixel close zone tested in OnMouseUp.
                            Rectangle p = new Rectangle(this.ClientRectangle.Width - this.BorderWidth - 66, this.ClientRectangle.Y + this.BorderWidth + 2, 64, this.ClientRectangle.Height - this.BorderWidth * 2 - 4);
                            GraphicsExtension.DrawImageWithTransparency(g, close_button, p);
                        }
                    }

                    // Drawn last so the caption lies over arrows, icon and close button.
                    if (!string.IsNullOrEmpty(this.Text))
                    {
                        GraphicsExtension.Draw3DText(g, this.Text, font, brush, this.ClientRectangle, TextAlignment.Center, TextStyle, Offset, this.HighlightColor, this.ShadowColor, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors DrawHorizontalBar with up/down arrows 64 pixels tall, but it never draws the
        /// icon or close button.
        /// </summary>
        private void DrawVerticalBar(Graphics g)
        {
            using (Font font = new Font(this.Font.FontFamily.Name, this.Font.Size, this.Font.Style))
            {
                using (Brush brush = new SolidBrush(ForeColor))
                {

                    if (this.Items.Count > 0)
                    {
                        if (Arrow1Down)
                            DrawArrow(g, new Rectangle(0, 0, Width, 64), 2, ArrowColorPressed);
                        else if (SelectedItemIndex > 0)
                            DrawArrow(g, new Rectangle(0, 0, Width, 64), 2, ArrowColor);
                        else
                            DrawArrow(g, new Rectangle(0, 0, Width, 64), 2, ArrowColorDisabled);

                        if (Arrow2Down)
                            DrawArrow(g, new Rectangle(0, Height - 64, Width, 64), 3, ArrowColorPressed);
                        else if (SelectedItemIndex < Items.Count - 1)
                            DrawArrow(g, new Rectangle(0, Height - 64, Width, 64), 3, ArrowColor);
                        else
                            DrawArrow(g, new Rectangle(0, Height - 64, Width, 64), 3, ArrowColorDisabled);

                        if (BorderWidth > 0 && this.BorderColor != Color.Transparent)
                        {
                            DrawHorizontalDivider(g, new Rectangle(0, 64, Width, BorderWidth + 2), this.BorderColor);
                            DrawHorizontalDivider(g, new Rectangle(0, Height - 64, Width, BorderWidth + 2), this.BorderColor);
                        }

                    }

                    if (!string.IsNullOrEmpty(this.Text))
                    {
                        // Passes 90 as the last Draw3DText argument where the horizontal bar
                        // passes 0.
                        GraphicsExtension.Draw3DText(g, this.Text, font, brush, this.ClientRectangle, TextAlignment.Center, TextStyle, Offset, this.HighlightColor, this.ShadowColor, 90);
                    }
                }
            }
        }

        /// <summary>
        /// Draws a line in the given color and BorderWidth, then a one-pixel white line just above
        /// it and a DimGray line just below it, offset by half of BorderWidth. The end X
        /// coordinates are computed from rect.Width.
        /// </summary>
        private void DrawHorizontalDivider(Graphics g, Rectangle rect, Color color)
        {
            using (Pen pen1 = new Pen(color, BorderWidth))
            using (Pen pen2 = new Pen(Color.White))
            using (Pen pen3 = new Pen(Color.DimGray))
            {
                g.DrawLine(pen1, rect.X + 1, rect.Y, rect.Width - 2, rect.Y);
                g.DrawLine(pen2, rect.X + BorderWidth + 2, rect.Y - BorderWidth / 2 - 1, rect.Width - BorderWidth * 2 + 1, rect.Y - BorderWidth / 2 - 1);
                g.DrawLine(pen3, rect.X + BorderWidth + 2, rect.Y + BorderWidth / 2, rect.Width - BorderWidth * 2 + 1, rect.Y + BorderWidth / 2);
            }
        }

        /// <summary>
        /// Same three-line bevel as DrawHorizontalDivider, laid out along X with the white line to
        /// the left and the DimGray line to the right.
        /// </summary>
        private void DrawVerticalDivider(Graphics g, Rectangle rect, Color color)
        {
            using (Pen pen1 = new Pen(color, BorderWidth))
            using (Pen pen2 = new Pen(Color.White))
            using (Pen pen3 = new Pen(Color.DimGray))
            {
                g.DrawLine(pen1, rect.X, rect.Y + 1, rect.X, rect.Y + rect.Height - 1);
                g.DrawLine(pen2, rect.X - BorderWidth / 2 - 1, rect.Y + BorderWidth + 1, rect.X - BorderWidth / 2 - 1, rect.Y + rect.Height - BorderWidth - 2);
                g.DrawLine(pen3, rect.X + BorderWidth / 2, rect.Y + BorderWidth + 1, rect.X + BorderWidth / 2, rect.Y + rect.Height - BorderWidth - 2);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Appends without checking for duplicate captions; for duplicates, IndexOfItem finds only
        /// the first.
        /// </summary>
        public HeaderItem AddItem(string Caption)
        {
            HeaderItem item = new HeaderItem();
            item.Caption = Caption;
            Items.Add(item);
            return item;
        }

        /// <summary>
        /// Linear search with ordinal string equality; returns -1 when no caption matches,
        /// including when the list is empty.
        /// </summary>
        public int IndexOfItem(string Caption)
        {
            for (int i = 0; i < Items.Count; i++)
                if (Items[i].Caption == Caption)
                    return i;
            return -1;
        }

        /// <summary>
        /// Does nothing when the caption is missing; otherwise it looks the caption up again and
        /// removes only the first match.
        /// </summary>
        public void RemoveItem(string Caption)
        {
            if (IndexOfItem(Caption) == -1)
                return;
            Items.Remove(Items[IndexOfItem(Caption)]);
        }

        #endregion


        /// <summary>
        /// Static, so one resource bitmap is loaded when the type is initialized and shared by
        /// every instance.
        /// </summary>
        static System.Drawing.Bitmap close_button = global::Aurora.Properties.Resources.close;

        #region Private Variables

        /// <summary>
        /// Set by OnMouseDown, read by the paint methods to pick ArrowColorPressed and by OnMouseUp
        /// to step the index, then cleared on release.
        /// </summary>
        private bool Arrow1Down;
        private bool Arrow2Down;

        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; it is created in InitializeComponent.
            if (disposing)
            {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
    }
}

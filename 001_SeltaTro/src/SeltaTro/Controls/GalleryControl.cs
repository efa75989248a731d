/*
 * Draws a paged grid of tiles and turns taps into item clicks. OnPaint composes everything in an
 * off-screen bitmap: the background, the two arrow strips when there is more than one page, the
 * tiles of the shown page, and then the frame. Painting and hit testing both place tiles through
 * GetTileArea and GetTileRectangle, so a tap lands on the tile drawn there. OnMouseDown records
 * the press in IsDown, the arrow flags and pressed. OnMouseUp turns the page and resolves the tap,
 * clears that state and repaints, and only then toggles the item and raises ItemClicked. Each
 * appearance setter repaints at once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SeltaTro.Controls
{
    /// <summary>
    /// A grid of tiles, Rows by Columns on a page. When the items need more than one page, arrow
    /// strips at the left and right turn the pages. A tap on a tile raises ItemClicked with its
    /// item.
    /// </summary>
    public class GalleryControl : TransparentControl
    {
        public delegate void ItemClickedHandler(object sender, GalleryItem item);

        public delegate void PageChangeHandler(object sender);

        #region Private Variables

        /// <summary>
        /// Width in pixels of each arrow strip; painting, the tile area and the press test all use
        /// it, so the strips and the tiles never overlap.
        /// </summary>
        const int ArrowWidth = 64;

        /// <summary>
        /// Arrow1Down is the left strip held and Arrow2Down the right one; IsDown marks a press in
        /// progress and is cleared only on mouse up.
        /// </summary>
        bool Arrow1Down, Arrow2Down, IsDown;

        Color _ArrowColor = Color.Black;

        Color _ArrowColorDisabled = Color.DarkGray;

        Color _ArrowColorPressed = Color.Green;

        Color _BorderColor = Color.Black;

        int _BorderWidth = 0;

        Color _ButtonBorderColor = Color.Black;

        int _ButtonBorderWidth = 1;

        Color _ButtonColor = Color.White;

        Color _ButtonColorPressed = Color.Black;

        int _Columns = 3;

        Color _HighlightColor = Color.White;

        /// <summary>
        /// Exposed as is through Items; AddItem and direct list changes do not repaint, so new
        /// items show at the next Refresh.
        /// </summary>
        List<GalleryItem> _Items = new List<GalleryItem>();

        int _Rows = 2;

        /// <summary>
        /// The mouse handlers only set an arrow flag while a further page exists, so paging by
        /// arrows keeps this between 0 and PageCount - 1.
        /// </summary>
        int _SelectedPage = 0;

        Color _ShadowColor = Color.DimGray;

        int _ShadowDepth = 0;

        int _Spacing = 4;

        Color _TextColor = Color.Black;

        Color _TextColorPressed = Color.White;

        TextStyle _TextStyle;

        /// <summary>
        /// The item under the press, drawn pressed until release; null when the press fell on a
        /// gap, a spacer or an arrow strip.
        /// </summary>
        GalleryItem pressed;

        #endregion Private Variables

        #region Public Events

        public event ItemClickedHandler ItemClicked;

        public event PageChangeHandler PageChanged;

        #endregion Public Events

        #region Public Properties

        public Color ArrowColor
        {
            get { return _ArrowColor; }
            set { _ArrowColor = value; Refresh(); }
        }

        public Color ArrowColorDisabled
        {
            get { return _ArrowColorDisabled; }
            set { _ArrowColorDisabled = value; Refresh(); }
        }

        public Color ArrowColorPressed
        {
            get { return _ArrowColorPressed; }
            set { _ArrowColorPressed = value; Refresh(); }
        }

        public Color BorderColor
        {
            get { return _BorderColor; }
            set { _BorderColor = value; Refresh(); }
        }

        public int BorderWidth
        {
            get { return _BorderWidth; }
            set { _BorderWidth = value; Refresh(); }
        }

        public Color ButtonBorderColor
        {
            get { return _ButtonBorderColor; }
            set { _ButtonBorderColor = value; Refresh(); }
        }

        public int ButtonBorderWidth
        {
            get { return _ButtonBorderWidth; }
            set { _ButtonBorderWidth = value; Refresh(); }
        }

        public Color ButtonColor
        {
            get { return _ButtonColor; }
            set { _ButtonColor = value; Refresh(); }
        }

        public Color ButtonColorPressed
        {
            get { return _ButtonColorPressed; }
            set { _ButtonColorPressed = value; Refresh(); }
        }

        public int Columns
        {
            get { return _Columns; }
            set { _Columns = value; Refresh(); }
        }

        public Color HighlightColor
        {
            get { return _HighlightColor; }
            set { _HighlightColor = value; Refresh(); }
        }

        public ImageList Images { get; set; }

        public List<GalleryItem> Items
        {
            get { return _Items; }
        }

        /// <summary>
        /// When set, a tap also toggles the item's IsDown, so several items can be marked.
        /// </summary>
        public bool MultiSelect { get; set; }

        public int Rows
        {
            get { return _Rows; }
            set { _Rows = value; Refresh(); }
        }

        /// <summary>
        /// The page shown, counting from zero. A change raises PageChanged.
        /// </summary>
        public int SelectedPage
        {
            get { return _SelectedPage; }
            set
            {
                // Setting the current page again neither repaints nor raises PageChanged.
                if (_SelectedPage == value)
                    return;
                _SelectedPage = value;
                // The repaint comes before the event, so handlers run with the new page already
                // drawn.
                Refresh();
                if (PageChanged != null)
                    PageChanged(this);
            }
        }

        public Color ShadowColor
        {
            get { return _ShadowColor; }
            set { _ShadowColor = value; Refresh(); }
        }

        public int ShadowDepth
        {
            get { return _ShadowDepth; }
            set { _ShadowDepth = value; Refresh(); }
        }

        public int Spacing
        {
            get { return _Spacing; }
            set { _Spacing = value; Refresh(); }
        }

        public Color TextColor
        {
            get { return _TextColor; }
            set { _TextColor = value; Refresh(); }
        }

        public Color TextColorPressed
        {
            get { return _TextColorPressed; }
            set { _TextColorPressed = value; Refresh(); }
        }

        public TextStyle TextStyle
        {
            get { return _TextStyle; }
            set { _TextStyle = value; Refresh(); }
        }

        #endregion Public Properties

        public GalleryControl()
        {
            TextStyle = TextStyle.Flat;
        }

        private int ItemsPerPage
        {
            // With the defaults, 2 rows by 3 columns, a page holds 6 tiles.
            get { return Rows * Columns; }
        }

        /// <summary>
        /// The number of pages the items need; at least one.
        /// </summary>
        private int PageCount
        {
            get
            {
                int perPage = ItemsPerPage;
                // A zero or negative Rows or Columns would make the division below divide by zero;
                // an empty list still counts as one page.
                if (perPage < 1 || Items.Count == 0)
                    return 1;
                // Rounds up: 7 items at 6 per page give (7 + 5) / 6 = 2 pages.
                return (Items.Count + perPage - 1) / perPage;
            }
        }

        #region Paint

        /// <summary>
        /// OnPaint covers every pixel with its buffer, so no separate background pass is needed.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Leave Empty
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // At least 1 by 1, since a Bitmap cannot be zero-sized; the finally below disposes the
            // buffer even when drawing throws.
            Bitmap Buffer = new Bitmap(Math.Max(Width, 1), Math.Max(Height, 1));
            try
            {
                using (Graphics g = Graphics.FromImage(Buffer))
                {
                    if (BackColor == Color.Transparent)
                        DrawBackground(g);
                    else
                        g.Clear(BackColor);

                    // The left arrow is enabled past the first page and the right one before the
                    // last; GetArrowColor gives disabled arrows their own colour.
                    if (PageCount > 1)
                    {
                        DrawArrow(g, new Rectangle(0, 0, ArrowWidth, Height), false, GetArrowColor(Arrow1Down, SelectedPage > 0));
                        DrawArrow(g, new Rectangle(Width - ArrowWidth, 0, ArrowWidth, Height), true, GetArrowColor(Arrow2Down, SelectedPage < PageCount - 1));
                    }

                    // Page 1 at 6 per page starts at item 6; the loop also stops at the end of the
                    // list, so the last page may be partly filled.
                    int first = SelectedPage * ItemsPerPage;
                    for (int i = 0; i < ItemsPerPage && first + i < Items.Count; i++)
                    {
                        DrawTile(g, Items[first + i], GetTileRectangle(i));
                    }

                    // Drawn last, so the frame lies over any tile that reaches the edge.
                    g.Draw3DBorder(ClientRectangle, BorderWidth, BorderColor);
                }
                pe.Graphics.DrawImage(Buffer, 0, 0);
            }
            finally
            {
                Buffer.Dispose();
            }
        }

        private Color GetArrowColor(bool down, bool enabled)
        {
            // A disabled arrow keeps its disabled colour even while held.
            if (!enabled)
                return ArrowColorDisabled;
            return down ? ArrowColorPressed : ArrowColor;
        }

        /// <summary>
        /// A triangle pointing left or right, inset 8 pixels from the strip, with a white and a
        /// dim gray edge like the ButtonBar arrows.
        /// </summary>
        private void DrawArrow(Graphics g, Rectangle rect, bool right, Color color)
        {
            // Half the smaller side after an 8-pixel inset each way: a 64 by 200 strip gives
            // min(48, 184) / 2 = 24, so the triangle is 24 wide and 48 tall around the centre.
            int size = Math.Min(rect.Width - 16, rect.Height - 16) / 2;
            int cx = rect.X + rect.Width / 2;
            int cy = rect.Y + rect.Height / 2;
            Point tip = new Point(right ? cx + size / 2 : cx - size / 2, cy);
            Point top = new Point(right ? cx - size / 2 : cx + size / 2, cy - size);
            Point bottom = new Point(top.X, cy + size);

            using (SolidBrush brush = new SolidBrush(color))
            {
                g.FillPolygon(brush, new Point[] { tip, top, bottom });
            }
            using (Pen pen = new Pen(Color.White))
            {
                g.DrawLine(pen, top, tip);
            }
            using (Pen pen = new Pen(Color.DimGray))
            {
                g.DrawLine(pen, tip, bottom);
                g.DrawLine(pen, bottom, top);
            }
        }

        /// <summary>
        /// Spacers leave their place empty. The image sits centred above the caption, or in the
        /// middle when there is no caption.
        /// </summary>
        private void DrawTile(Graphics g, GalleryItem item, Rectangle rect)
        {
            // A spacer still uses up its slot, because callers count slots by list index.
            if (item == null || item.IsSpacer || rect.Width < 1 || rect.Height < 1)
                return;

            // A tile shows pressed while held, or while its IsDown mark is set.
            bool down = item.IsDown || item == pressed;

            // The face loses ShadowDepth on the right and bottom, and the shadow is the same shape
            // moved by that depth, so it shows only below and to the right.
            Rectangle face = new Rectangle(rect.X, rect.Y, rect.Width - ShadowDepth, rect.Height - ShadowDepth);
            Size radius = new Size(12, 12);

            if (ShadowDepth > 0)
            {
                using (Pen pen = new Pen(ShadowColor))
                {
                    g.FillRoundedRectangle(pen, ShadowColor, new Rectangle(rect.X + ShadowDepth, rect.Y + ShadowDepth, face.Width, face.Height), radius);
                }
            }

            // The pen is at least 1 wide, but a ButtonBorderWidth of 0 passes no pen at all, so
            // the face has no outline.
            using (Pen pen = new Pen(ButtonBorderColor, Math.Max(ButtonBorderWidth, 1)))
            {
                g.FillRoundedRectangle(ButtonBorderWidth > 0 ? pen : null, down ? ButtonColorPressed : ButtonColor, face, radius);
            }

            Rectangle inner = Rectangle.Inflate(face, -4, -4);
            // Measured with wrapping at the inner width; with no caption the height is 0 and the
            // image gets the whole inner height.
            SizeF textSize = string.IsNullOrEmpty(item.Caption) ? SizeF.Empty : g.MeasureString(item.Caption, Font, inner.Width);

            if (item.Image != null)
            {
                // The image keeps its own size unless it does not fit above the caption.
                int room = inner.Height - (int)textSize.Height - 2;
                int w = item.Image.Width;
                int h = item.Image.Height;
                // Scaling only ever shrinks: 300 by 100 in a 200-wide inner area with 150 of room
                // gives min(0.667, 1.5), so 200 by 66. Math.Max(room, 1) keeps the scale above
                // zero when the caption takes all the height.
                if (w > inner.Width || h > room)
                {
                    double scale = Math.Min((double)inner.Width / w, (double)Math.Max(room, 1) / h);
                    w = (int)(w * scale);
                    h = (int)(h * scale);
                }
                // Centred in the whole inner area without a caption, else centred in the room
                // above it.
                int top = string.IsNullOrEmpty(item.Caption) ? inner.Y + (inner.Height - h) / 2 : inner.Y + (room - h) / 2;
                g.DrawImage(item.Image, new Rectangle(inner.X + (inner.Width - w) / 2, top, w, h));
            }

            using (SolidBrush brush = new SolidBrush(down ? TextColorPressed : TextColor))
            {
                // Under an image the caption sits bottom-centre, otherwise in the middle; the
                // shadow offset is 2 pixels and the text is not turned.
                g.Draw3DText(item.Caption, Font, brush, inner, item.Image != null ? TextAlignment.BottomCenter : TextAlignment.Center, TextStyle, 2, HighlightColor, ShadowColor, 0);
            }
        }

        #endregion Paint

        #region Layout

        /// <summary>
        /// The area the tiles share: the whole control, less the arrow strips when there is more
        /// than one page.
        /// </summary>
        private Rectangle GetTileArea()
        {
            // Inset by BorderWidth on every side so the tiles stay inside the frame.
            Rectangle area = new Rectangle(BorderWidth, BorderWidth, Width - BorderWidth * 2, Height - BorderWidth * 2);
            if (PageCount > 1)
            {
                // Both strips are taken even on the first or last page, so tiles sit in the same
                // place on every page.
                area.X += ArrowWidth;
                area.Width -= ArrowWidth * 2;
            }
            return area;
        }

        /// <summary>
        /// Slot i of a page, filled row by row. Example: 640 wide, 3 columns, spacing 4: each
        /// tile is (640 - 16) / 3 = 208 wide, and slot 4 starts at x = 4 + 212.
        /// </summary>
        private Rectangle GetTileRectangle(int index)
        {
            Rectangle area = GetTileArea();
            // Also keeps the divisions below from dividing by zero.
            if (Columns < 1 || Rows < 1)
                return Rectangle.Empty;

            int w = (area.Width - Spacing * (Columns + 1)) / Columns;
            int h = (area.Height - Spacing * (Rows + 1)) / Rows;
            // Callers stop at ItemsPerPage, so row is always less than Rows.
            int column = index % Columns;
            int row = index / Columns;
            return new Rectangle(area.X + Spacing + column * (w + Spacing), area.Y + Spacing + row * (h + Spacing), w, h);
        }

        /// <summary>
        /// The item whose tile holds the point on the shown page, or null for a gap, a spacer or
        /// an arrow strip.
        /// </summary>
        private GalleryItem GetItemAt(int x, int y)
        {
            // The same slot walk as OnPaint, so only tiles actually drawn can be hit; the arrow
            // strips lie outside every tile.
            int first = SelectedPage * ItemsPerPage;
            for (int i = 0; i < ItemsPerPage && first + i < Items.Count; i++)
            {
                if (GetTileRectangle(i).Contains(x, y))
                {
                    GalleryItem item = Items[first + i];
                    return item.IsSpacer ? null : item;
                }
            }
            return null;
        }

        #endregion Layout

        #region Overrides

        protected override void OnMouseDown(MouseEventArgs e)
        {
            try
            {
                // A second press while one is active is ignored until the mouse comes up.
                if (IsDown)
                    return;

                IsDown = true;

                if (PageCount > 1)
                {
                    // A flag is set only when that arrow is enabled, so releasing it never pages
                    // past the first or last page.
                    Arrow1Down = e.X < ArrowWidth && SelectedPage > 0;
                    Arrow2Down = e.X >= Width - ArrowWidth && SelectedPage < PageCount - 1;
                }

                pressed = GetItemAt(e.X, e.Y);
                Refresh();
            }
            finally
            {
                // In finally so the base MouseDown runs even for an ignored press.
                base.OnMouseDown(e);
            }
        }

        /// <summary>
        /// An arrow turns the page on release. A tile counts as tapped when the release is on the
        /// same tile as the press.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            GalleryItem clicked = null;
            try
            {
                if (IsDown)
                {
                    // Goes through the property, which repaints and raises PageChanged.
                    if (Arrow1Down)
                        SelectedPage--;
                    if (Arrow2Down)
                        SelectedPage++;

                    // Pressing and releasing on different tiles, or releasing off the tile, is no
                    // tap.
                    if (pressed != null && pressed == GetItemAt(e.X, e.Y))
                        clicked = pressed;

                    Arrow1Down = false;
                    Arrow2Down = false;
                    IsDown = false;
                    pressed = null;
                }
            }
            finally
            {
                // Repaints in the released state before any tap handling below.
                Refresh();
                base.OnMouseUp(e);
            }

            // Runs after the state is cleared and the control redrawn; the toggle comes first, so
            // the handler sees the item's new IsDown.
            if (clicked != null)
            {
                if (MultiSelect)
                    clicked.IsDown = !clicked.IsDown;
                if (ItemClicked != null)
                    ItemClicked(this, clicked);
            }
        }

        #endregion Overrides

        #region Public Methods

        /// <summary>
        /// Appends at the end of the list and returns the item so the caller can set IsSpacer or
        /// IsDown.
        /// </summary>
        public GalleryItem AddItem(string Caption, Image Image, object Value)
        {
            GalleryItem item = new GalleryItem();

            item.Caption = Caption;
            item.Image = Image;
            item.Value = Value;

            Items.Add(item);

            return item;
        }

        /// <summary>
        /// Removes every item and goes back to the first page.
        /// </summary>
        public void ClearAll()
        {
            Items.Clear();
            // Writes the field, not the property, so PageChanged is not raised here.
            _SelectedPage = 0;
            Refresh();
        }

        #endregion Public Methods
    }

    /// <summary>
    /// Plain data for one tile; the control reads Caption, Image, IsDown and IsSpacer when drawing
    /// and hit testing.
    /// </summary>
    public class GalleryItem
    {
        #region Public Properties

        public string Caption { get; set; }

        public Image Image { get; set; }

        public bool IsDown { get; set; }

        /// <summary>
        /// An empty place that keeps the following items on the next page.
        /// </summary>
        public bool IsSpacer { get; set; }

        /// <summary>
        /// Never read by the control; handlers get it back through the item passed to ItemClicked.
        /// </summary>
        public object Value { get; set; }

        #endregion Public Properties
    }
}

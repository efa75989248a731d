/*
 * A paged bar of image-and-caption buttons, laid out across or down the control, with arrow zones
 * at both ends once Items holds more than ButtonsPerPage entries. Painting renders into an
 * off-screen bitmap: arrows, the page of buttons starting at index First, dividers and the 3D
 * border. Mouse handling shares state with painting. OnMouseDown records which arrow or item is
 * pressed, OnClick raises ButtonClick for the pressed item, and OnMouseUp moves First by one for a
 * pressed arrow and clears all pressed flags. Hit testing in GetButtonIndex mirrors the 64-pixel
 * arrow zones and equal slots used by the draw methods.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Aurora.Properties;

namespace SeltaTro.Controls{
    /// <summary>
    /// Takes its BackColor property from TransparentControl, but its own OnPaint and
    /// OnPaintBackground replace the base painting completely.
    /// </summary>
    public class ButtonBar : TransparentControl
    {
        public enum ButtonBarOrientation
        {
            Horizontal,
            Vertical
        }

        /// <summary>
        /// The handler receives the item that was pressed when the click began, not whatever lies
        /// under the pointer at release.
        /// </summary>
        public delegate void ButtonClickEventHandler(ButtonBarItem item);

        #region Private Variables

        /// <summary>
        /// Index in Items of the item shown in the first slot. OnMouseUp moves it by one per
        /// accepted arrow press, and both drawing and hit testing read items from First onward.
        /// </summary>
        int First;

        /// <summary>
        /// Arrow1Down is the left or top arrow, Arrow2Down the right or bottom one, and each is set
        /// only when that arrow can scroll. IsDown marks a press in progress, so a second
        /// OnMouseDown before OnMouseUp is ignored.
        /// </summary>
        bool Arrow1Down, Arrow2Down, IsDown;

        Color _ArrowColor = Color.Black;

        Color _ArrowColorDisabled = Color.DarkGray;

        Color _ArrowColorPressed = Color.Green;

        Color _BorderColor = Color.Black;

        /// <summary>
        /// Besides the outer border, this width insets the arrows, button faces and images, so
        /// larger values shrink everything drawn inside.
        /// </summary>
        int _BorderWidth = 0;

        Color _ButtonColorPressed = Color.White;

        /// <summary>
        /// Divides the button area into equal slots, so both DrawButtons and GetButtonIndex need it
        /// above zero.
        /// </summary>
        int _ButtonsPerPage = 3;

        Color _HighlightColor = Color.White;

        System.ComponentModel.IContainer components;

        /// <summary>
        /// Exposed through Items without a setter, so the list instance stays fixed while callers
        /// may change its contents freely.
        /// </summary>
        List<ButtonBarItem> _Items = new List<ButtonBarItem>();

        int _Offset = 2;

        Color _ShadowColor = Color.DarkGray;

        ButtonBarOrientation _Orientation;

        Color _TextColorPressed = Color.Black;

        TextStyle _TextStyle;

        /// <summary>
        /// Item pressed in OnMouseDown, held until OnClick raises ButtonClick for it and clears it.
        /// </summary>
        ButtonBarItem clicked;

        #endregion Private Variables

        #region Public Events

        /// <summary>
        /// Raised from OnClick with the item pressed at mouse down. A press on an arrow or an empty
        /// slot leaves clicked null, and nothing is raised.
        /// </summary>
        public event ButtonClickEventHandler ButtonClick;

        #endregion Public Events

        #region Public Properties

        /// <summary>
        /// Every appearance setter here calls Refresh, which repaints at once rather than queuing
        /// an invalidation, so setting several properties in a row repaints once per setter.
        /// </summary>
        public Color ArrowColor
        {
            get { return _ArrowColor; }
            set
            {
                _ArrowColor = value;
                Refresh();
            }
        }

        public Color ArrowColorDisabled
        {
            get { return _ArrowColorDisabled; }
            set
            {
                _ArrowColorDisabled = value;
                Refresh();
            }
        }

        public Color ArrowColorPressed
        {
            get { return _ArrowColorPressed; }
            set
            {
                _ArrowColorPressed = value;
                Refresh();
            }
        }

        public Color BorderColor
        {
            get { return _BorderColor; }
            set
            {
                _BorderColor = value;
                Refresh();
            }
        }

        public int BorderWidth
        {
            get { return _BorderWidth; }
            set
            {
                _BorderWidth = value;
                Refresh();
            }
        }

        public Color ButtonColorPressed
        {
            get { return _ButtonColorPressed; }
            set
            {
                _ButtonColorPressed = value;
                Refresh();
            }
        }

        public int ButtonsPerPage
        {
            get { return _ButtonsPerPage; }
            set
            {
                _ButtonsPerPage = value;
                Refresh();
            }
        }

        /// <summary>
        /// Hides Control.ForeColor only to add the Refresh. A caller holding the control as a plain
        /// Control sets the base property directly and skips this Refresh call.
        /// </summary>
        public new Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
                Refresh();
            }
        }

        public Color HighlightColor
        {
            get { return _HighlightColor; }
            set
            {
                _HighlightColor = value;
                Refresh();
            }
        }

        /// <summary>
        /// Changes made through this list are not followed by Refresh, so added or removed buttons
        /// show at the next repaint.
        /// </summary>
        public List<ButtonBarItem> Items
        {
            get { return _Items; }
        }

        public int Offset
        {
            get { return _Offset; }
            set
            {
                _Offset = value;
                Refresh();
            }
        }

        public ButtonBarOrientation Orientation
        {
            get { return _Orientation; }
            set
            {
                _Orientation = value;
                Refresh();
            }
        }

        public Color ShadowColor
        {
            get { return _ShadowColor; }
            set
            {
                _ShadowColor = value;
                Refresh();
            }
        }

        public Color TextColorPressed
        {
            get { return _TextColorPressed; }
            set
            {
                _TextColorPressed = value;
                Refresh();
            }
        }

        public TextStyle TextStyle
        {
            get { return _TextStyle; }
            set
            {
                _TextStyle = value;
                Refresh();
            }
        }

        #endregion Public Properties

        #region UI Controls

        /// <summary>
        /// Image source for items with no Image of their own, looked up by ImageIndex in GetImage.
        /// InitializeComponent creates it with a 16 by 16 image size.
        /// </summary>
        public ImageList Images;

        #endregion UI Controls

        public ButtonBar()
        {
            InitializeComponent();
            First = 0;
        }

        #region Paint

        /// <summary>
        /// OnPaint clears and fills the whole client area itself, so the base background pass is
        /// skipped and nothing is painted twice.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Leave Empty
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // PE.ClipRectangle it is quicker but it has a flaw when the
            // TransparentLabel is moved as though it leaves a small trail
            Rectangle Rect = ClientRectangle;
            // Everything is drawn into this bitmap and then copied to the screen in one DrawImage,
            // so the finished bar appears at once. The finally disposes the bitmap even when a
            // draw call throws.
            Bitmap Buffer = new Bitmap(Width, Height);
            try
            {
                using (Graphics g = Graphics.FromImage(Buffer))
                {
                    if (BackColor == Color.Transparent && Parent != null)
                    {
                        // Use Parent if Transparent and Has a Parent
                        g.Clear(Parent.BackColor);
                    }
                    else
                    {
                        // Use Transparent or Parent
                        g.Clear(BackColor);
                    }

                    // Draw Bar
                    if (Orientation == ButtonBarOrientation.Horizontal)
                        DrawHorizontalBar(g);
                    else
                        DrawVerticalBar(g);

                    // The border is drawn last so it sits above the arrows and buttons at the
                    // edges.
                    GraphicsExtension.Draw3DBorder(g, Rect, _BorderWidth, _BorderColor);
                }
                pe.Graphics.DrawImage(Buffer, 0, 0);
            }
            finally
            {
                Buffer.Dispose();
            }
        }

        #endregion Paint

        #region Overrides

        protected override void OnMouseDown(MouseEventArgs e)
        {
            try
            {
                // IsDown stays set until OnMouseUp, so pressing a second mouse button while the
                // first is held changes nothing.
                if (IsDown)
                {
                    return;
                }

                IsDown = true;

                // Arrows exist only when the items outnumber one page; without paging, no press
                // can count as an arrow press.
                if (Items.Count > ButtonsPerPage)
                {
                    if (Orientation == ButtonBarOrientation.Horizontal)
                    {
                        // Each arrow zone is the first or last 65 pixels, and a press counts only
                        // when that direction can scroll. Example: with 5 items, 3 per page and
                        // First 0, a left press is ignored because First is 0, while a right press
                        // counts because 5 - 0 > 3. After two right presses First is 2, and 5 - 2
                        // = 3 no longer allows another.
                        Arrow1Down = e.X < 65 && First > 0;
                        Arrow2Down = e.X > (Width - 65) && (Items.Count - First) > ButtonsPerPage;
                    }
                    else
                    {
                        Arrow1Down = e.Y < 65 && First > 0;
                        Arrow2Down = e.Y > (Height - 65) && (Items.Count - First) > ButtonsPerPage;
                    }
                }

                // An arrow press also falls outside the button slots, so GetItemAtCoordinates
                // returns null for it and no item is marked pressed.
                ButtonBarItem item = GetItemAtCoordinates(e.X, e.Y);

                if (item != null)
                {
                    item.IsDown = true;
                    clicked = item;
                }

                // Repainting now shows the pressed arrow or button colors while the mouse button
                // is held.
                Refresh();
            }
            finally
            {
                base.OnMouseDown(e);
            }
        }

        protected override void OnClick(EventArgs e)
        {
            // base.OnClick runs first, so Click subscribers see the event before ButtonClick
            // handlers do.
            base.OnClick(e);

            try
            {
                if (clicked != null)
                {
                    if (ButtonClick != null)
                        ButtonClick(clicked);

                    // The item is released here as well as in OnMouseUp, so its pressed look ends
                    // whichever handler runs first.
                    clicked.IsDown = false;
                }
            }
            finally
            {
                // Clearing in the finally block means an exception in a ButtonClick handler still
                // leaves no stale item for the next click.
                clicked = null;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            try
            {
                // Only a press accepted by OnMouseDown is finished here, and each one scrolls by
                // at most one item. The arrow flags are true only when the step stays in range:
                // First is above 0 for a backward step, and more than a page remains for a forward
                // step.
                if (IsDown)
                {
                    if (Arrow1Down)
                    {
                        First--;
                    }

                    if (Arrow2Down)
                    {
                        First++;
                    }

                    Arrow1Down = false;
                    Arrow2Down = false;
                    IsDown = false;

                    // Every item is released, not just the clicked one, so no button can stay
                    // drawn as pressed.
                    for (int i = 0; i < Items.Count; i++)
                        Items[i].IsDown = false;
                }
            }
            finally
            {
                // Refresh and the base call sit in the finally block, so the released state is
                // painted and MouseUp subscribers are notified on every path.
                Refresh();
                base.OnMouseUp(e);
            }
        }

        #endregion Overrides

        #region Private Methods

        /// <summary>
        /// Maps a point to a slot number counted from the first visible slot, not an index into
        /// Items; -1 means the point lies in an arrow zone. With paging, the arrow zones take 64
        /// pixels at each end and the remaining length is split into ButtonsPerPage equal slots.
        /// Example: Width 400 and 3 per page give an area of 272 and slots of 90; x 200 becomes
        /// 136, which is slot 1. A point up to Width - 64 can yield slot 3, which the caller
        /// rejects.
        /// </summary>
        protected int GetButtonIndex(int x, int y)
        {
            int AreaLength;
            int SlotLength;

            int Index;

            if (Orientation == ButtonBarOrientation.Horizontal)
            {
                int X = x;

                if (Items.Count > ButtonsPerPage)
                {
                    if (X < 65 || X > (this.Width - 64))
                    {
                        return -1;
                    }

                    X -= 64;
                    AreaLength = this.Width - 128;
                }
                else
                {
                    // Without paging the slots span the full length from 0, matching DrawButtons
                    // when it is given ClientRectangle.
                    AreaLength = this.Width;
                }

                SlotLength = AreaLength / ButtonsPerPage;

                Index = X / SlotLength;
            }
            else
            {
                int Y = y;

                if (Items.Count > ButtonsPerPage)
                {
                    if (Y < 65 || Y > (this.Height - 64))
                    {
                        return -1;
                    }

                    Y -= 64;
                    AreaLength = this.Height - 128;
                }
                else
                {
                    AreaLength = this.Height;
                }

                SlotLength = AreaLength / ButtonsPerPage;

                Index = Y / SlotLength;
            }

            return Index;
        }

        /// <summary>
        /// Adds First to the slot number to pick the item. Returns null for arrow zones, for slots
        /// beyond the page and for empty slots past the end of Items. Example: 4 items, 3 per page,
        /// First 1: slot 2 gives Items[3]. With 2 items and no paging, slot 2 gives 2, which is not
        /// below the count, so the result is null. Visible is not checked, so a hidden item's slot
        /// still maps to that item.
        /// </summary>
        protected ButtonBarItem GetItemAtCoordinates(int x, int y)
        {
            int ButtonIndex = GetButtonIndex(x, y);

            if (ButtonIndex < 0 || ButtonIndex >= ButtonsPerPage || First + ButtonIndex >= Items.Count)
            {
                return null;
            }

            return Items[First + ButtonIndex];
        }

        /// <summary>
        /// direction selects the arrow: 1 is right, 2 up, 3 down, and any other value left. Each
        /// triangle is inset 8 pixels plus BorderWidth from the edges of rect, and its fourth point
        /// repeats the first to close the outline. After the fill, one edge is drawn DimGray and
        /// the other two White for a bevelled look. Example: a left arrow in Rectangle(0, 0, 64,
        /// 60) with BorderWidth 0 has its tip at (8, 30) and back corners at (56, 8) and (56, 52).
        /// </summary>
        private void DrawArrow(Graphics g, Rectangle rect, int direction, Color color)
        {
            Point[] points = new Point[4];
            switch (direction)
            {
                case 1: //Right Arrow
                    points[0] = new Point(rect.X + rect.Width - BorderWidth - 8, rect.Y + (rect.Height / 2));
                    points[1] = new Point(rect.X + BorderWidth + 8, rect.Y + 8 + BorderWidth);
                    points[2] = new Point(rect.X + BorderWidth + 8, rect.Y + rect.Height - 8 - BorderWidth);
                    points[3] = new Point(rect.X + rect.Width - BorderWidth - 8, rect.Y + (rect.Height / 2));
                    using (SolidBrush brush = new SolidBrush(color))
                    {
                        g.FillPolygon(brush, points);
                    }
                    using (Pen pen = new Pen(Color.DimGray))
                    {
                        g.DrawLine(pen, points[1], points[2]);
                    }
                    using (Pen pen = new Pen(Color.White))
                    {
                        g.DrawLine(pen, points[2], points[3]);
                        g.DrawLine(pen, points[0], points[1]);
                    }
                    break;
                case 2: //Up Arrow
                    points[0] = new Point(rect.X + (rect.Width / 2), rect.Y + BorderWidth + 8);
                    points[1] = new Point(rect.X + rect.Width - BorderWidth - 8, rect.Y + rect.Height - 8 - BorderWidth);
                    points[2] = new Point(rect.X + BorderWidth + 8, rect.Y + rect.Height - 8 - BorderWidth);
                    points[3] = new Point(rect.X + (rect.Width / 2), rect.Y + BorderWidth + 8);
                    using (SolidBrush brush = new SolidBrush(color))
                    {
                        g.FillPolygon(brush, points);
                    }
                    using (Pen pen = new Pen(Color.DimGray))
                    {
                        g.DrawLine(pen, points[1], points[2]);
                    }
                    using (Pen pen = new Pen(Color.White))
                    {
                        g.DrawLine(pen, points[2], points[3]);
                        g.DrawLine(pen, points[0], points[1]);
                    }
                    break;
                case 3: //Down Arrow
                    points[0] = new Point(rect.X + (rect.Width / 2), rect.Y + rect.Height - BorderWidth - 8);
                    points[1] = new Point(rect.X + BorderWidth + 8, rect.Y + 8 + BorderWidth);
                    points[2] = new Point(rect.X + rect.Width - BorderWidth - 8, rect.Y + 8 + BorderWidth);
                    points[3] = new Point(rect.X + (rect.Width / 2), rect.Y + rect.Height - BorderWidth - 8);
                    using (SolidBrush brush = new SolidBrush(color))
                    {
                        g.FillPolygon(brush, points);
                    }
                    using (Pen pen = new Pen(Color.DimGray))
                    {
                        g.DrawLine(pen, points[1], points[2]);
                    }
                    using (Pen pen = new Pen(Color.White))
                    {
                        g.DrawLine(pen, points[2], points[3]);
                        g.DrawLine(pen, points[0], points[1]);
                    }
                    break;
                default: //Left Arrow
                    points[0] = new Point(rect.X + BorderWidth + 8, rect.Y + (rect.Height / 2));
                    points[1] = new Point(rect.X + rect.Width - BorderWidth - 8, rect.Y + 8 + BorderWidth);
                    points[2] = new Point(rect.X + rect.Width - BorderWidth - 8, rect.Y + rect.Height - 8 - BorderWidth);
                    points[3] = new Point(rect.X + BorderWidth + 8, rect.Y + (rect.Height / 2));
                    using (SolidBrush brush = new SolidBrush(color))
                    {
                        g.FillPolygon(brush, points);
                    }
                    using (Pen pen = new Pen(Color.DimGray))
                    {
                        g.DrawLine(pen, points[1], points[2]);
                    }
                    using (Pen pen = new Pen(Color.White))
                    {
                        g.DrawLine(pen, points[2], points[3]);
                        g.DrawLine(pen, points[0], points[1]);
                    }
                    break;
            }
        }

        /// <summary>
        /// item.Image takes precedence over the ImageList. It is copied into a new Bitmap, so the
        /// Dispose in DrawButtonImage frees the copy and leaves the item's own Image intact.
        /// Otherwise ImageIndex selects from Images when it is 0 or more. An item built directly
        /// keeps the int default 0, so with no Image it shows the first ImageList entry.
        /// </summary>
        private Image GetImage(ButtonBarItem item)
        {
            if (item.Image == null)
            {
                if ((Images != null) && (Images.Images.Count > 0) && item.ImageIndex >= 0)
                {
                    return Images.Images[item.ImageIndex];
                }

                return null;
            }
            return new Bitmap(item.Image);
        }

        /// <summary>
        /// Draws the item's picture inside rect, falling back to a built-in picture chosen by
        /// caption; with no image and no matching caption it draws nothing.
        /// </summary>
        private void DrawButtonImage(Graphics g, ButtonBarItem item, Rectangle rect)
        {
            Bitmap bmp = (Bitmap)GetImage(item);
            try
            {
                if (bmp == null)
                {
                    // Upper-casing makes the match ignore case, so "Ok", "Retry" or "Add item"
                    // each get a standard picture. No prefix in this list begins another one, so
                    // at most one test matches.
                    string caption = item.Caption.ToUpper();
                    if (caption.StartsWith("CANCEL"))
                        bmp = Resources.cancel;
                    if (caption.StartsWith("OK"))
                        bmp = Resources.checkmark;
                    if (caption.StartsWith("YES"))
                        bmp = Resources.checkmark;
                    if (caption.StartsWith("RETRY"))
                        bmp = Resources.reload;
                    if (caption.StartsWith("NO"))
                        bmp = Resources.close;
                    if (caption.StartsWith("ABORT"))
                        bmp = Resources.cancel;
                    if (caption.StartsWith("ADD"))
                        bmp = Resources.add;
                }

                if (bmp == null)
                {
                    return;
                }

                // The picture is centered across rect at a fixed distance of BorderWidth + 5 from
                // the top. Example: rect.X 100, rect.Width 32 and a 16-pixel bitmap give x 100 +
                // 16 - 8 = 108.
                g.DrawImage(bmp, rect.X + (rect.Width / 2) - (bmp.Width / 2), BorderWidth + 5);
            }
            finally
            {
                // Every bitmap this method obtained, from GetImage or from the resources, is
                // disposed once drawing ends or fails.
                if (bmp != null)
                {
                    bmp.Dispose();
                }
            }
        }

        /// <summary>
        /// Draws one page: slots 0 to ButtonsPerPage - 1 show Items[First] onward inside rect.
        /// Slots past the end of Items stay empty, and an item whose Visible is false keeps its
        /// slot blank rather than letting the next item move up.
        /// </summary>
        private void DrawButtons(Graphics g, Rectangle rect)
        {
            if (Items.Count == 0)
                return;

            Rectangle back = new Rectangle();

            using (Pen pen = new Pen(BorderColor))
            using (Brush textColorBrush = new SolidBrush(TextColorPressed))
            using (Brush foreColorBrush = new SolidBrush(ForeColor))
            {
                // Each slot gets an equal share of rect.Width, or of rect.Height in a vertical
                // bar. Example: rect.Width 272 with 3 per page gives 90 pixels per slot;
                // BorderWidth 0 leaves a button face 84 wide.
                bool horizontal = Orientation == ButtonBarOrientation.Horizontal;
                int slotLength = (horizontal ? rect.Width : rect.Height) / ButtonsPerPage;

                // back is one button face reused for every slot. Only its position along the bar
                // changes per slot, while the cross size set here stays fixed. Example:
                // rect.Height 60 and BorderWidth 0 give a face 51 high starting at y 3.
                if (horizontal)
                {
                    back.Y = BorderWidth + 3;
                    back.Width = slotLength - BorderWidth * 2 - 6;
                    back.Height = rect.Height - BorderWidth * 2 - 9;
                }
                else
                {
                    back.X = BorderWidth + 3;
                    back.Width = rect.Width - BorderWidth * 2 - 9;
                    back.Height = slotLength - BorderWidth * 2 - 6;
                }

                for (int i = 0; i < ButtonsPerPage; ++i)
                {
                    if ((First + i) < Items.Count)
                    {
                        // Example: slot 1 of the paging bar, whose rect starts at x 64, with
                        // 90-pixel slots and BorderWidth 0, gives back.X = 90 + 64 + 0 + 2 = 156.
                        if (horizontal)
                            back.X = i * slotLength + rect.Left + BorderWidth + 2;
                        else
                            back.Y = i * slotLength + rect.Top + BorderWidth + 2;

                        ButtonBarItem item = Items[First + i];

                        if (item.Visible)
                        {
                            SizeF size = g.MeasureString(item.Caption, Font);

                            // The picture area is a square whose side is the face height minus 4
                            // and minus the caption height, centered across the face. Example: a
                            // face 84 by 51 at x 156 with a 15-pixel caption gives a 32-pixel
                            // square at x 156 + 42 - 16 = 182.
                            Rectangle image = new Rectangle();
                            image.Height = back.Height - 4 - (int)size.Height;
                            image.Width = image.Height;
                            image.X = back.X + ((back.Width / 2) - (image.Width / 2));
                            image.Y = back.Y + 2;

                            // A pressed item gets a rounded face in ButtonColorPressed, outlined
                            // in BorderColor, with its caption in TextColorPressed. An unpressed
                            // item has no face, only its image and a ForeColor caption over the
                            // bar background.
                            if (item.IsDown)
                            {
                                GraphicsExtension.FillRoundedRectangle(g, pen, ButtonColorPressed, back, new Size(8, 8));

                                DrawButtonImage(g, item, image);

                                GraphicsExtension.Draw3DText(g, item.Caption, Font, textColorBrush, back, TextAlignment.BottomCenter, TextStyle, Offset, HighlightColor, ShadowColor, 0);
                            }
                            else
                            {
                                DrawButtonImage(g, item, image);

                                GraphicsExtension.Draw3DText(g, item.Caption, Font, foreColorBrush, back, TextAlignment.BottomCenter, TextStyle, Offset, HighlightColor, ShadowColor, 0);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The paging layout across the bar puts the left arrow in the first 64 pixels and the
        /// right arrow in a 64-pixel box ending 4 pixels short of the right edge. The buttons go
        /// between x 64 and Width - 64. Each arrow is drawn pressed, else enabled when it can
        /// scroll, else disabled, in that order. Without paging, the buttons get the whole client
        /// area.
        /// </summary>
        private void DrawHorizontalBar(Graphics g)
        {
            if (Items.Count > ButtonsPerPage)
            {
                if (Arrow1Down)
                {
                    DrawArrow(g, new Rectangle(0, 0, 64, Height), 0, ArrowColorPressed);
                }
                else
                {
                    if (First > 0)
                    {
                        DrawArrow(g, new Rectangle(0, 0, 64, Height), 0, ArrowColor);
                    }
                    else
                    {
                        DrawArrow(g, new Rectangle(0, 0, 64, Height), 0, ArrowColorDisabled);
                    }
                }

                if (Arrow2Down)
                {
                    DrawArrow(g, new Rectangle(ClientRectangle.Width - 64 - 4, 0, 64, ClientRectangle.Height), 1, ArrowColorPressed);
                }
                else
                {
                    if ((Items.Count - First) > ButtonsPerPage)
                    {
                        DrawArrow(g, new Rectangle(ClientRectangle.Width - 64 - 4, 0, 64, ClientRectangle.Height), 1, ArrowColor);
                    }
                    else
                    {
                        DrawArrow(g, new Rectangle(ClientRectangle.Width - 64 - 4, 0, 64, ClientRectangle.Height), 1, ArrowColorDisabled);
                    }
                }

                DrawButtons(g, new Rectangle(64, 0, ClientRectangle.Width - 128, ClientRectangle.Height));

                // Dividers between the arrows and the buttons are skipped when the border has no
                // width or a Transparent color.
                if ((BorderWidth > 0) && (BorderColor != Color.Transparent))
                {
                    DrawVerticalDivider(g, new Rectangle(64, 0, BorderWidth + 2, Height), BorderColor);
                    DrawVerticalDivider(g, new Rectangle(Width - 64, 0, BorderWidth + 2, Height), BorderColor);
                }
            }
            else
            {
                DrawButtons(g, ClientRectangle);
            }
        }

        /// <summary>
        /// The vertical arrows are never drawn disabled.
        /// </summary>
        private void DrawVerticalBar(Graphics g)
        {
            if (Items.Count > ButtonsPerPage)
            {
                if (Arrow1Down)
                {
                    DrawArrow(g, new Rectangle(0, 0, Width, 64), 2, ArrowColorPressed);
                }
                else
                {
                    DrawArrow(g, new Rectangle(0, 0, Width, 64), 2, ArrowColor);
                }

                if (Arrow2Down)
                {
                    DrawArrow(g, new Rectangle(0, Height - 64, Width, 64), 3, ArrowColorPressed);
                }
                else
                {
                    DrawArrow(g, new Rectangle(0, Height - 64, Width, 64), 3, ArrowColor);
                }

                // Same split as the horizontal bar, turned on its side: arrows in the top and
                // bottom 64 pixels and buttons in between.
                DrawButtons(g, new Rectangle(0, 64, ClientRectangle.Width, ClientRectangle.Height - 128));

                if ((BorderWidth > 0) && (BorderColor != Color.Transparent))
                {
                    DrawHorizontalDivider(g, new Rectangle(0, 64, Width, BorderWidth + 2), BorderColor);
                    DrawHorizontalDivider(g, new Rectangle(0, Height - 64, Width, BorderWidth + 2), BorderColor);
                }
            }
            else
            {
                DrawButtons(g, ClientRectangle);
            }
        }

        /// <summary>
        /// Draws a groove across the bar at rect.Y: a BorderColor line BorderWidth thick, a White
        /// line BorderWidth / 2 + 1 above it and a DimGray line BorderWidth / 2 below it. Example:
        /// BorderWidth 4 at y 64 puts the White line at 61 and the DimGray line at 66.
        /// </summary>
        private void DrawHorizontalDivider(Graphics g, Rectangle rect, Color color)
        {
            using (Pen pen = new Pen(color, BorderWidth))
            {
                g.DrawLine(pen, rect.X + 1, rect.Y, rect.Width - 2, rect.Y);
            }
            using (Pen pen = new Pen(Color.White))
            {
                g.DrawLine(pen, rect.X + BorderWidth + 2, rect.Y - ((BorderWidth / 2) + 1), rect.Width - (BorderWidth * 2) + 1, rect.Y - ((BorderWidth / 2) + 1));
            }
            using (Pen pen = new Pen(Color.DimGray))
            {
                g.DrawLine(pen, rect.X + BorderWidth + 2, rect.Y + (BorderWidth / 2), rect.Width - (BorderWidth * 2) + 1, rect.Y + (BorderWidth / 2));
            }
        }

        /// <summary>
        /// Vertical counterpart of DrawHorizontalDivider: the BorderColor line at rect.X, with
        /// White to its left and DimGray to its right, both shortened by the border at each end.
        /// </summary>
        private void DrawVerticalDivider(Graphics g, Rectangle rect, Color color)
        {
            using (Pen pen = new Pen(color, BorderWidth))
            {
                g.DrawLine(pen, rect.X, rect.Y + 1, rect.X, rect.Y + rect.Height - 1);
            }
            using (Pen pen = new Pen(Color.White))
            {
                g.DrawLine(pen, rect.X - ((BorderWidth / 2) + 1), rect.Y + BorderWidth + 1, rect.X - ((BorderWidth / 2) + 1), rect.Y + rect.Height - BorderWidth - 2);
            }
            using (Pen pen = new Pen(Color.DimGray))
            {
                g.DrawLine(pen, rect.X + (BorderWidth / 2), rect.Y + BorderWidth + 1, rect.X + (BorderWidth / 2), rect.Y + rect.Height - BorderWidth - 2);
            }
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Appends the buttons in list order with no duplicate check and no Refresh, so they show
        /// at the next repaint, as with every AddItem overload.
        /// </summary>
        public void AddItems(List<ButtonBarItem> buttons)
        {
            foreach (ButtonBarItem b in buttons)
            {
                Items.Add(b);
            }
        }

        /// <summary>
        /// The short overloads pass string.Empty, which is typed as string. C# overload resolution
        /// therefore sends AddItem(Caption), AddItem(Caption, ImageIndex) and AddItem(Caption, Tag)
        /// to the (string, string, int) form, and AddItem(Caption, Image) to the (string, Bitmap,
        /// string) form rather than the object-valued one.
        /// </summary>
        public ButtonBarItem AddItem(string Caption)
        {
            return AddItem(Caption, string.Empty, -1);
        }

        public ButtonBarItem AddItem(string Caption, int ImageIndex)
        {
            return AddItem(Caption, string.Empty, ImageIndex);
        }

        public ButtonBarItem AddItem(string Caption, Bitmap Image)
        {
            return AddItem(Caption, Image, string.Empty);
        }

        public ButtonBarItem AddItem(string Caption, string Tag)
        {
            return AddItem(Caption, Tag, -1);
        }

        /// <summary>
        /// The overloads taking a Bitmap leave ImageIndex at its default 0. That matters only when
        /// the Bitmap passed is null, in which case GetImage uses the first ImageList entry.
        /// </summary>
        public ButtonBarItem AddItem(string Caption, Bitmap Image, object Value)
        {
            ButtonBarItem item = new ButtonBarItem();

            item.Caption = Caption;
            item.Image = Image;
            item.Value = Value;

            Items.Add(item);

            return item;
        }

        public ButtonBarItem AddItem(string Caption, int ImageIndex, object Value)
        {
            ButtonBarItem item = new ButtonBarItem();

            item.Caption = Caption;
            item.ImageIndex = ImageIndex;
            item.Value = Value;

            Items.Add(item);

            return item;
        }

        public ButtonBarItem AddItem(string Caption, Bitmap Image, string Tag)
        {
            ButtonBarItem item = new ButtonBarItem();

            item.Caption = Caption;
            item.Image = Image;
            item.Tag = Tag;

            Items.Add(item);

            return item;
        }

        public ButtonBarItem AddItem(string Caption, string Tag, int ImageIndex)
        {
            ButtonBarItem item = new ButtonBarItem();

            item.Caption = Caption;
            item.ImageIndex = ImageIndex;
            item.Tag = Tag;

            Items.Add(item);

            return item;
        }

        public ButtonBarItem AddItem(string Caption, string Tag, string ImageName)
        {
            ButtonBarItem item = new ButtonBarItem();

            item.Caption = Caption;
            item.ImageName = ImageName;
            item.Tag = Tag;

            Items.Add(item);

            return item;
        }

        /// <summary>
        /// Matches Caption exactly and case-sensitively; when captions repeat the first match wins,
        /// and -1 means no match.
        /// </summary>
        public int IndexOfItem(string Caption)
        {
            for (int i = 0; i < Items.Count; ++i)
            {
                if (Items[i].Caption == Caption)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Removes at most one item, the first with that caption, so duplicates need repeated
        /// calls. First is left unchanged and no Refresh follows.
        /// </summary>
        public void RemoveItem(string Caption)
        {
            if (IndexOfItem(Caption) == -1)
                return;

            Items.Remove(Items[IndexOfItem(Caption)]);
        }

        #endregion Public Methods

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion Dispose

        #region Designer generated code

        private void InitializeComponent()
        {
            Images = new ImageList();
            SuspendLayout();
            // 
            // Images
            // 
            this.Images.ImageSize = new Size(16, 16);
            ResumeLayout(false);
        }

        #endregion Designer generated code
    }

    /// <summary>
    /// Plain state for one button. ButtonBar reads Caption, Image, ImageIndex and Visible when
    /// drawing and sets IsDown during a press. Visible starts true, and the other properties start
    /// at their type defaults, so ImageIndex starts at 0.
    /// </summary>
    public class ButtonBarItem
    {
        public ButtonBarItem()
        {
            Visible = true;
        }

        #region Public Properties

        public string Caption { get; set; }

        public Image Image { get; set; }

        public int ImageIndex { get; set; }

        public string ImageName { get; set; }

        public bool IsDown { get; set; }

        public string Tag { get; set; }

        public object Value { get; set; }

        public bool Visible { get; set; }

        #endregion Public Properties
    }
}

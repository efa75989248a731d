/*
 * A touch-screen picker that lists rows from a caller's DataTable and narrows them as the user
 * types on an on-screen keyboard. AddItems copies the table, sorts a DataView by the display
 * column and binds it to the list box. Each key press edits the search box, and its TextChanged
 * handler rebuilds a LIKE filter on the view. OK or ENTER raise OnItemSelected with the chosen
 * row's value column, or with the whole DataRow when no value column was given. Any other button
 * than OK or CANCEL raises it with null, while CANCEL and the header icon raise OnCancel.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using SeltaTro;
using SeltaTro.Controls;

namespace zendalia.Panels
{
    public class ucList : UserControl
    {
        private static Bitmap ButtonImage = Aurora.Properties.Resources.add;
        /// <summary>
        /// Matches the four-argument AddItems so BeginInvoke can call it again on the UI thread.
        /// </summary>
        private delegate void AddItemInvoker(string DisplayMember, string ValueMember, DataTable Data, object Selected);
        public delegate void ItemSelectedDelegate(object item);
        public delegate void CancelDelegate();
        public event ItemSelectedDelegate OnItemSelected;
        public event CancelDelegate OnCancel;

        private IContainer components;
        private Panel panel1;
        private Panel panel2;
        private CustomKeyboard Keyboard;
        private HeaderControl headerControl1;
        private TextBox SearchBox;
        private ButtonBar ButtonBar;
        private ListBox ListBox;

        public string ButtonText
        {
            // Index 2 is the third button the constructor adds, first captioned "MANUAL"; an empty
            // or null caption hides it.
            get { return ButtonBar.Items[2].Caption; }
            set { ButtonBar.Items[2].Caption = value; ButtonBar.Items[2].Visible = !string.IsNullOrEmpty(value); }
        }

        public string Caption
        {
            get { return headerControl1.Text; }
            set { headerControl1.Text = value; }
        }
        /// <summary>
        /// A private copy owned by this control; ClearItems disposes it, and ShowItems does nothing
        /// while it is null.
        /// </summary>
        private DataTable Data;
        private string DisplayMember;
        private string ValueMember;
        /// <summary>
        /// Sorted by the display column and re-filtered by ShowItems on every search change.
        /// </summary>
        private DataView View;

        /// <summary>
        /// 36 single-character keys that BuildKeyboard lays out five to a row.
        /// </summary>
        private string[] keys = new string[] { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L",
                                               "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X",
                                               "Y", "Z", "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" };

        public ucList()
        {
            InitializeComponent();

            try
            {
                ButtonBar.AddItem("OK");
                ButtonBar.AddItem("CANCEL");

                ButtonBar.AddItem("MANUAL", ButtonImage);
                // Raised from the designer's 2 to match the three buttons added above.
                ButtonBar.ButtonsPerPage = 3;

                BuildKeyboard();

                headerControl1.Icon = Aurora.Properties.Resources.home;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Replaces the designer's 3x4 grid with 5 columns by 8 rows. The 36 keys fill rows 0 to 6
        /// and put "0" at row 7, column 0. SPACE then covers columns 1 to 2 of row 7 and BACKSPACE
        /// covers columns 3 to 4, which fills the last row.
        /// </summary>
        private void BuildKeyboard()
        {
            Keyboard.Columns = 5;
            Keyboard.Rows = 8;

            KeyboardKey key;

            int row = 0;
            int col = 0;

            foreach (string str in keys)
            {
                key = new KeyboardKey();
                key.KeyStrokes = str;
                key.Row = row;
                key.Column = col++;

                Keyboard.Keys.Add(key);

                if (col >= Keyboard.Columns)
                {
                    col = 0;
                    row++;
                }
            }

            key = new KeyboardKey();
            key.Caption = "SPACE";
            key.KeyStrokes = " ";
            key.Row = row;
            key.Column = col;
            key.Width = 2;
            Keyboard.Keys.Add(key);
            // SPACE is two columns wide, so BACKSPACE starts two columns further on.
            col += 2;

            key = new KeyboardKey();
            key.Caption = "BACKSPACE";
            key.SpecialKey = KeyboardKey.SpecialKeyCode.BACKSPACE;
            key.Row = row;
            key.Column = col;
            key.Width = 2;
            Keyboard.Keys.Add(key);
        }


        public void ClearItems()
        {
            // Off the UI thread the clear is only queued with BeginInvoke, so it has not happened
            // yet when the call returns.
            if (ListBox.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(ClearItems), null);
                return;
            }
            
            // The view wraps the table, so it is released first.
            if (View != null)
            {
                View.Dispose();
                View = null;
            }
            if (Data != null)
            {
                Data.Dispose();
                Data = null;
            }

            // Unbinds the list so it no longer points at the disposed view.
            ListBox.DataSource = null;
        }


        public void AddItems(string DisplayMember, string ValueMember, DataTable Data)
        {
            AddItems(DisplayMember, ValueMember, Data, null);
        }

        public void AddItems(string DisplayMember, string ValueMember, DataTable Data, object Selected)
        {
            // Like ClearItems, a call from another thread is queued and returns before any of the
            // work is done.
            if (SearchBox.InvokeRequired)
            {
                this.BeginInvoke(new AddItemInvoker(AddItems), new object[] { DisplayMember, ValueMember, Data, Selected });
                return;
            }

            // Already on the UI thread here, so this clear runs at once, before the new data is
            // stored.
            ClearItems();

            // The list works on its own copy, so later changes to the caller's table do not reach
            // it. Data must not be null here.
            this.Data = Data.Copy();

            this.DisplayMember = DisplayMember;
            this.ValueMember = ValueMember;

            View = new DataView(this.Data);
            View.Sort = string.Format("{0} ASC", DisplayMember);

            if (Selected == null)
            {
                SearchBox.Text = string.Empty;
            }
            else
            {
                // A preselection is put into the search box, so the list opens filtered to rows
                // whose display text contains it.
                SearchBox.Text = Selected.ToString();
            }

            // Setting the search text fires TextChanged only when the text actually changes, for
            // example not when it stays empty. This call makes sure the new view is bound in every
            // case.
            ShowItems();
        }

        private void ShowItems()
        {
            try
            {
                if (Data == null) return;

                // The list is unbound while the filter changes and bound again afterwards.
                ListBox.DataSource = null;
                if (string.IsNullOrEmpty(SearchBox.Text))
                {
                    View.RowFilter = string.Format("");
                }
                else
                {
                    // Does a "contains" match. With DisplayMember "Name" and search "AB" the
                    // filter is CONVERT(Name, System.String) LIKE '*AB*'. CONVERT lets non-text
                    // display columns be searched too.
                    View.RowFilter = string.Format("CONVERT({0}, System.String) LIKE '*{1}*'", DisplayMember, EscapeFilterValue(SearchBox.Text));
                    ListBox.Text = SearchBox.Text;
                }

                ListBox.DataSource = View;
                ListBox.DisplayMember = DisplayMember;
                ListBox.ValueMember = ValueMember;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());

                if (View != null)
                {
                    View.RowFilter = string.Empty;
                }
            }
        }

        /// <summary>
        /// Makes typed text literal inside a LIKE pattern. The characters *, %, [ and ] are wrapped
        /// in brackets and single quotes are doubled, so "50%" becomes "50[%]" and "O'Neil" becomes
        /// "O''Neil".
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in value)
            {
                if (ch == '*' || ch == '%' || ch == '[' || ch == ']')
                    sb.Append('[').Append(ch).Append(']');
                else if (ch == '\'')
                    sb.Append("''");
                else
                    sb.Append(ch);
            }
            return sb.ToString();
        }

        private void headerControl1_OnIconClicked()
        {
            if (OnCancel != null)
            {
                OnCancel();
            }
        }

        /// <summary>
        /// Pressing the keyboard gives the search box focus, so the text being built stays in view.
        /// </summary>
        private void Keyboard_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (!SearchBox.Focused)
                {
                    SearchBox.Focus();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        private void SearchBox_TextChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(SearchBox.Text))
            {
                // Keeps the caret at the end after each programmatic append.
                SearchBox.SelectionStart = SearchBox.Text.Length;
                SearchBox.SelectionLength = 0;
            }

            ShowItems();
        }

        /// <summary>
        /// Chooses by caption, so if ButtonText renames the third button it still falls into the
        /// last branch and raises OnItemSelected(null).
        /// </summary>
        private void ButtonBar_ButtonClick(ButtonBarItem item)
        {
            if (item.Caption == "OK")
            {
                accept();
            }
            else if (item.Caption == "CANCEL")
            {
                if (OnCancel != null)
                {
                    OnCancel();
                }
            }
            else
            {
                if (OnItemSelected != null)
                {
                    OnItemSelected(null);
                }
            }
        }

        /// <summary>
        /// Does nothing when no row is selected. The list is bound to a DataView, so SelectedItem
        /// is a DataRowView.
        /// </summary>
        private void accept()
        {
            if (ListBox.SelectedItem != null)
            {
                DataRow row = ((DataRowView)ListBox.SelectedItem).Row;

                if (OnItemSelected != null)
                {
                    if (string.IsNullOrEmpty(ValueMember))
                    {
                        OnItemSelected(row);
                    }
                    else
                    {
                        OnItemSelected(row[ValueMember]);
                    }
                }
            }
        }


        /// <summary>
        /// The key is marked as ignored, and all editing is done here on SearchBox.Text. Each
        /// assignment fires TextChanged, which filters the list again.
        /// </summary>
        private void Keyboard_OnKeyPreview(KeyPreviewArgs args)
        {
            args.Ignore = true;

            // Ordinary keys, including the SPACE key built with " " as its keystroke, append their
            // KeyStrokes.
            if (args.key.SpecialKey == KeyboardKey.SpecialKeyCode.NOT_SET)
            {
                SearchBox.Text = SearchBox.Text + args.key.KeyStrokes;
            }
            else
            {
                switch (args.key.SpecialKey)
                {
                    case KeyboardKey.SpecialKeyCode.ENTER:
                        accept();
                        break;
                    case KeyboardKey.SpecialKeyCode.SPACE:
                        SearchBox.Text = SearchBox.Text + " ";
                        break;
                    case KeyboardKey.SpecialKeyCode.CLEAR:
                        SearchBox.Text = string.Empty;
                        break;
                    case KeyboardKey.SpecialKeyCode.BACKSPACE:
                    case KeyboardKey.SpecialKeyCode.DELETE:
                        if (!string.IsNullOrEmpty(SearchBox.Text))
                        {
                            // Drops the last character; an empty box is left as it is.
                            SearchBox.Text = SearchBox.Text.Substring(0, SearchBox.Text.Length - 1);
                        }
                        break;
                }
            }
        }

        private void ucList_Resize(object sender, EventArgs e)
        {
            // The keyboard panel takes 40% of the width; at the designer width of 693 that is 277
            // pixels.
            panel1.Width = (int)(this.Width * 0.4);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The keyboard's 3x4 grid and the two buttons per page set here are
        /// overridden later in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.Keyboard = new CustomKeyboard();
            this.panel2 = new Panel();
            this.ListBox = new ListBox();
            this.SearchBox = new TextBox();
            this.ButtonBar = new ButtonBar();
            this.headerControl1 = new HeaderControl();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.Keyboard);
            this.panel1.Dock = DockStyle.Right;
            this.panel1.Location = new Point(485, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(208, 459);
            // 
            // Keyboard
            // 
            this.Keyboard.BackColor = Color.FromArgb(48, 48, 48);
            this.Keyboard.Columns = 3;
            this.Keyboard.Dock = DockStyle.Fill;
            this.Keyboard.Font = new Font("Arial", 20F, FontStyle.Regular);
            this.Keyboard.Location = new Point(0, 0);
            this.Keyboard.Name = "Keyboard";
            this.Keyboard.Radius = 8;
            this.Keyboard.Rows = 4;
            this.Keyboard.Size = new Size(208, 459);
            this.Keyboard.Spacing = 2;
            this.Keyboard.TabIndex = 1;
            this.Keyboard.TechPassword = null;
            this.Keyboard.Text = "customKeyboard1";
            this.Keyboard.Timer = 0;
            this.Keyboard.UserPassword = null;
            this.Keyboard.OnKeyPreview += new CustomKeyboard.KeyPreviewHandler(this.Keyboard_OnKeyPreview);
            this.Keyboard.MouseDown += new MouseEventHandler(this.Keyboard_MouseDown);
            // 
            // panel2
            // 
            this.panel2.BackColor = Color.FromArgb(48, 48, 48);
            this.panel2.Controls.Add(this.ListBox);
            this.panel2.Controls.Add(this.SearchBox);
            this.panel2.Controls.Add(this.ButtonBar);
            this.panel2.Controls.Add(this.headerControl1);
            this.panel2.Dock = DockStyle.Fill;
            this.panel2.Location = new Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(485, 459);
            // 
            // ListBox
            // 
            this.ListBox.BackColor = Color.White;
            this.ListBox.Dock = DockStyle.Fill;
            this.ListBox.Font = new Font("Tahoma", 18F, FontStyle.Regular);
            this.ListBox.Location = new Point(0, 102);
            this.ListBox.Name = "ListBox";
            this.ListBox.Size = new Size(485, 263);
            this.ListBox.TabIndex = 8;
            // 
            // SearchBox
            // 
            this.SearchBox.Dock = DockStyle.Top;
            this.SearchBox.Font = new Font("Tahoma", 18F, FontStyle.Regular);
            this.SearchBox.Location = new Point(0, 67);
            this.SearchBox.Name = "SearchBox";
            this.SearchBox.Size = new Size(485, 35);
            this.SearchBox.TabIndex = 6;
            this.SearchBox.TextChanged += new EventHandler(this.SearchBox_TextChanged);
            // 
            // ButtonBar
            // 
            this.ButtonBar.ArrowColor = Color.Green;
            this.ButtonBar.ArrowColorDisabled = Color.DarkGray;
            this.ButtonBar.ArrowColorPressed = Color.Chartreuse;
            this.ButtonBar.BackColor = Color.FromArgb(48, 48, 48);
            this.ButtonBar.BorderColor = Color.Black;
            this.ButtonBar.BorderWidth = 0;
            this.ButtonBar.ButtonColorPressed = Color.Empty;
            this.ButtonBar.ButtonsPerPage = 2;
            this.ButtonBar.Dock = DockStyle.Bottom;
            this.ButtonBar.ForeColor = Color.White;
            this.ButtonBar.HighlightColor = Color.White;
            this.ButtonBar.Location = new Point(0, 370);
            this.ButtonBar.Name = "ButtonBar";
            this.ButtonBar.Offset = 1;
            this.ButtonBar.Orientation = SeltaTro.Controls.ButtonBar.ButtonBarOrientation.Horizontal;
            this.ButtonBar.ShadowColor = Color.DimGray;
            this.ButtonBar.Size = new Size(485, 89);
            this.ButtonBar.TabIndex = 5;
            this.ButtonBar.Text = "buttonBar1";
            this.ButtonBar.TextColorPressed = Color.Black;
            this.ButtonBar.TextStyle = TextStyle.Shadow;
            this.ButtonBar.ButtonClick += new SeltaTro.Controls.ButtonBar.ButtonClickEventHandler(this.ButtonBar_ButtonClick);
            // 
            // headerControl1
            // 
            this.headerControl1.ArrowColor = Color.Green;
            this.headerControl1.ArrowColorDisabled = Color.DarkGray;
            this.headerControl1.ArrowColorPressed = Color.Chartreuse;
            this.headerControl1.BackColor = Color.FromArgb(48, 48, 48);
            this.headerControl1.BorderColor = Color.Black;
            this.headerControl1.BorderWidth = 0;
            this.headerControl1.Dock = DockStyle.Top;
            this.headerControl1.Font = new Font("Arial", 20F, FontStyle.Bold);
            this.headerControl1.ForeColor = Color.White;
            this.headerControl1.HighlightColor = Color.White;
            this.headerControl1.Icon = null;
            this.headerControl1.Location = new Point(0, 0);
            this.headerControl1.Name = "headerControl1";
            this.headerControl1.Offset = 1;
            this.headerControl1.Orientation = HeaderControl.ButtonBarOrientation.Horizontal;
            this.headerControl1.SelectedItemIndex = 0;
            this.headerControl1.ShadowColor = Color.DimGray;
            this.headerControl1.ShowCloseButton = false;
            this.headerControl1.Size = new Size(485, 67);
            this.headerControl1.TabIndex = 2;
            this.headerControl1.Text = "headerControl1";
            this.headerControl1.TextStyle = TextStyle.Flat;
            this.headerControl1.OnIconClicked += new HeaderControl.IconClickedEventHandler(this.headerControl1_OnIconClicked);
            // 
            // ucList
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "ucList";
            this.Size = new Size(693, 459);
            this.Resize += new EventHandler(this.ucList_Resize);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

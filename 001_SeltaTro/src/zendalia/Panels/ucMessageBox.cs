/*
 * Shows a message box built from a header caption, a body label and a button bar. The Items list
 * is what RefreshMenu rebuilds the bar from, and RefreshMenu runs whenever Items is assigned or
 * AddItems finishes. Button clicks are raised through OnButtonClick and a click on the header icon
 * through OnCanceled; each is dropped when nothing is subscribed.
 */
namespace zendalia.Panels
{
    using System;
    using System.Diagnostics;
    using System.Data;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using SeltaTro;
    using SeltaTro.Controls;
    

    public partial class ucMessageBox : UserControl
    {
        public delegate void CancelDelegate();
        public delegate void ButtonClickDelegate(ButtonBarItem button);

        public event ButtonClickDelegate OnButtonClick= null;
        public event CancelDelegate OnCanceled = null;
        

        public ucMessageBox()
            : base()
        {
            InitializeComponent();
            // Sets the header icon after InitializeComponent, which leaves Icon null.
            headerControl1.Icon = Aurora.Properties.Resources.home;
        }

        #region Properties

        private List<ButtonBarItem> _Items = new List<ButtonBarItem>();

        /// <summary>
        /// Gets or sets the title of the form
        /// </summary>
        public string Caption
        {
            get { return this.headerControl1.Text; }
            set { this.headerControl1.Text = value; }
        }

        public string Text
        {
            get { return this.label3D1.Text; }
            set { this.label3D1.Text = value; }
        }

        public void RefreshMenu()
        {
            // Called off the UI thread, it queues itself through BeginInvoke and returns at once,
            // so the bar is rebuilt later on the control's own thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(RefreshMenu), null);
            }
            else
            {
                buttonBar1.Items.Clear();
                buttonBar1.AddItems(this.Items);
                // Setting ButtonsPerPage to the item count shows every button on a single page.
                buttonBar1.ButtonsPerPage = this.Items.Count;
                buttonBar1.Refresh();
            }

        }
        

        /// <summary>
        /// Assigning a new list rebuilds the buttons right away, but adding to the returned list
        /// changes nothing on screen until RefreshMenu runs.
        /// </summary>
        public List<ButtonBarItem> Items
        {
            get { return this._Items;  }
            set
            {
                this._Items = value;
                this.RefreshMenu();
            }
        }
        

        #endregion

        #region Methods

        public void AddItems(string DisplayMember, string ValueMember, DataTable Data)
        {
            try
            {
                // Clears the current list in place, so a list handed in through the Items setter
                // is emptied as well.
                Items.Clear();

                foreach (DataRow row in Data.Rows)
                {
                    ButtonBarItem item = new ButtonBarItem();
                    // A null display cell becomes the caption "Empty" and a null value cell
                    // becomes an empty string, so every row yields exactly one button.
                    if (!row.IsNull(DisplayMember))
                    {
                        item.Caption = row[DisplayMember].ToString();
                    }
                    else
                    {
                        item.Caption = "Empty";
                    }

                    if (!row.IsNull(ValueMember))
                    {
                        item.Value = row[ValueMember].ToString(); ;
                    }
                    else
                    {
                        item.Value = string.Empty;
                    }
                    System.Diagnostics.Trace.WriteLine(string.Format("{0} ('{1}')", item.Caption, item.Value.ToString()));

                    this.Items.Add(item);
                }
                
                

                this.RefreshMenu();

            }
            catch (Exception ex)
            {
                // Any failure, such as a column name missing from Data or a null Data, is only
                // written to the trace; items added before the failure stay in Items without a
                // refresh.
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Fills the bar straight from the strings without touching Items, so a later RefreshMenu
        /// replaces these buttons with whatever Items holds.
        /// </summary>
        public void AddButtons(string[] buttons)
        {
            buttonBar1.Items.Clear();
            foreach (string item in buttons)
            {
                buttonBar1.AddItem(item);
            }
            buttonBar1.ButtonsPerPage = buttons.Length;
        }

        #endregion

        #region Event Handlers

        private void buttonBar1_ButtonClick(SeltaTro.Controls.ButtonBarItem item)
        {
            if (OnButtonClick != null)
            {
                OnButtonClick(item);
            }
        }

        private void headerControl1_OnIconClicked()
        {
            if (OnCanceled != null)
            {
                OnCanceled();
            }
        }
        #endregion


    }
}

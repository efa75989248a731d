/*
 * Shows DataTable rows as a paged grid of gallery buttons under a header that carries a cancel
 * icon. AddItems replaces all items, presses down the one matching a selected key, and returns to
 * the first page. Clicks are routed back out as events: an item with a value raises
 * OnItemSelected, while a null-valued item or the header icon raises OnCancel.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using SeltaTro;
using SeltaTro.Controls;

namespace zendalia.Panels
{
    public partial class ucGallery : UserControl
    {
        public delegate void ItemSelectedDelegate(GalleryItem item);
        public delegate void CancelDelegate();


        #region "Public properties"

        public string Caption
        {
            get { return headerControl1.Text; }
            set { headerControl1.Text = value; }
        }


        #endregion


        #region "Events"

        public event ItemSelectedDelegate OnItemSelected;
        public event CancelDelegate OnCancel;


        #endregion


        public ucGallery()
        {
            InitializeComponent();
            headerControl1.Icon = Aurora.Properties.Resources.cancel;
        }

        public void ClearItems()
        {
            galleryControl1.Items.Clear();
        }

        public void AddItems(string DisplayMember, string ValueMember, DataTable Data)
        {
            AddItems(DisplayMember, ValueMember, Data, null);
        }

        /// <summary>
        /// Data must not be null. With no ValueMember, each item's value is the whole DataRow and
        /// the preselection key is read from an Oid column; otherwise both come from the
        /// ValueMember column.
        /// </summary>
        public void AddItems(string DisplayMember, string ValueMember, DataTable Data, object Selected)
        {

            galleryControl1.Items.Clear();

            foreach (DataRow row in Data.Rows)
            {
                string display = row[DisplayMember].ToString();
                object value;
                if (string.IsNullOrEmpty(ValueMember))
                    value = row;
                else
                    value = row[ValueMember];
                GalleryItem item = galleryControl1.AddItem(display, null, value);
                
                // Because && short-circuits, the Oid or ValueMember cell is only read when
                // Selected is non-null. Equals also compares the boxed type, so an int key 5 does
                // not match a long 5.
                if (string.IsNullOrEmpty(ValueMember))
                    item.IsDown = ((Selected != null) && (Selected.Equals(row["Oid"])));
                else
                    item.IsDown = ((Selected != null) && (Selected.Equals(row[ValueMember])));

            }

            // The items were replaced, so the view goes back to the first page before repainting.
            galleryControl1.SelectedPage = 0;
            galleryControl1.Refresh();

        }

        private void galleryControl1_ItemClicked(object sender, GalleryItem item)
        {
            
            // Empty DataRow cells come back as DBNull rather than null, so such items go to
            // OnItemSelected, not OnCancel.
            if (item.Value == null)
            {
                if (OnCancel != null)
                    OnCancel();
            }
            else
            {
                if (OnItemSelected != null)
                    OnItemSelected(item);
            }
            
        }

        private void headerControl1_OnIconClicked()
        {
            if (OnCancel != null)
                OnCancel();
        }

        
    }

}

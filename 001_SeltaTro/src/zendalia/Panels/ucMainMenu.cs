/*
 * Wraps a gallery control as a menu: callers fill it with PopulateGallery or empty it with
 * ClearItems, and clicks on gallery items are passed on through ItemClicked. The grid shape comes
 * from the item count, and the font size follows the control's size on each resize.
 */
using System.Collections.Generic;

namespace zendalia.Panels
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Aurora.Properties;

    using SeltaTro;
    using SeltaTro.Controls;
    
    public partial class ucMainMenu : UserControl
    {
        public delegate void MenuItemClickedHandler(GalleryItem item);
        public event MenuItemClickedHandler ItemClicked = null;
        

        public ucMainMenu()
            : base()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Passes the gallery's click on to subscribers; when nothing is subscribed, the click is
        /// dropped.
        /// </summary>
        private void galleryControl1_ItemClicked(object sender, GalleryItem item)
        {
            if (ItemClicked != null)
            {
                ItemClicked(item);
            }
        }

        #region Properties
        public void ClearItems()
        {
            this.galleryControl1.Items.Clear();
            this.galleryControl1.Refresh();

        }
        public void PopulateGallery(List<GalleryItem> Items)
        {
            galleryControl1.Items.Clear();
            foreach (GalleryItem item in Items)
            {
                galleryControl1.Items.Add(item);
            }
            // More than three items use three columns, and adding 0.9 before rounding to one
            // decimal acts as a ceiling: 7 items give 7/3.0+0.9 = 3.23, which rounds to 3.2 and
            // casts to 3 rows, while 6 items give 2.9, which casts to 2.
            if (Items.Count > 3)
            {
                galleryControl1.Rows = (int)Math.Round(Items.Count/3.0 + .9,1);
                galleryControl1.Columns = 3;
            }
            else
            {
                // Three or fewer items sit on one row, one column each, so an empty list sets
                // Columns to 0.
                galleryControl1.Columns = Items.Count;
                galleryControl1.Rows = 1;
            }

            this.galleryControl1.Refresh();
        }
  
        #endregion

        #region Event Handlers

        /// <summary>
        /// Up to 800 wide gives 18pt and 801 to 1024 gives 28pt. Above 1024 gives 36pt only when
        /// Height exceeds 600, so a wide but short control keeps its previous font.
        /// </summary>
        private void ucMainMenu_Resize(object sender, EventArgs e)
        {
            if (this.Width <= 800)
            {
                galleryControl1.Font = new Font("Arial", 18, FontStyle.Bold);
            }

            if (this.Width > 800 && this.Width <= 1024)
            {
                galleryControl1.Font = new Font("Arial", 28, FontStyle.Bold);
            }

            if (this.Width > 1024 && this.Height > 600)
            {
                galleryControl1.Font = new Font("Arial", 36, FontStyle.Bold);
            }
        }
        #endregion




    }
}

/*
 * Shows a gallery of application editing tasks and opens the matching editor when one is clicked.
 * Each gallery item carries a Tasks value, which the click handler casts back and dispatches on.
 * All tasks except renaming open a manager panel through PopupDlg.ShowPanel and dispose it
 * afterwards. Setting AppName also sets this panel's caption, and the menu editor uses the same
 * name. Errors from any task are caught in the click handler and shown in the error dialog.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using SeltaTro.Template.Forms;
using SeltaTro.Controls;
using SeltaTro.Forms;

namespace SeltaTro.Template.Admin
{
    public class AppEditor : SeltaTro.Controls.PopupPanel
    {
        /// <summary>
        /// Tag stored with each gallery item; the values only need to be distinct, because the
        /// switch matches on names and not on numbers.
        /// </summary>
        private enum Tasks
        {
            RenameApplication = 0,
            EditTables = 1,
            EditMacros = 2,
            EditMenu = 3,
            EditTemplates = 4,
            EditAdminItems = 5
        }

        private string _AppName;

        #region Properties

        /// <summary>
        /// The setter keeps the panel caption equal to the name, so a successful rename updates
        /// both.
        /// </summary>
        public string AppName
        {
            get { return _AppName; }
            set 
            {
                _AppName = value;
                Caption = value;
            }
        }
        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;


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
            this.galleryControl1 = new SeltaTro.Controls.GalleryControl();
            this.SuspendLayout();
            // 
            // galleryControl1
            // 
            this.galleryControl1.ArrowColor = System.Drawing.Color.Black;
            this.galleryControl1.ArrowColorDisabled = System.Drawing.Color.DarkGray;
            this.galleryControl1.ArrowColorPressed = System.Drawing.Color.White;
            this.galleryControl1.BackColor = System.Drawing.Color.Gainsboro;
            this.galleryControl1.BorderColor = System.Drawing.Color.Black;
            this.galleryControl1.BorderWidth = 0;
            this.galleryControl1.ButtonBorderColor = System.Drawing.Color.DarkGray;
            this.galleryControl1.ButtonBorderWidth = 1;
            this.galleryControl1.ButtonColor = System.Drawing.Color.White;
            this.galleryControl1.ButtonColorPressed = System.Drawing.Color.Black;
            this.galleryControl1.Columns = 3;
            this.galleryControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.galleryControl1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.galleryControl1.ForeColor = System.Drawing.Color.Black;
            this.galleryControl1.HighlightColor = System.Drawing.Color.White;
            this.galleryControl1.Images = null;
            this.galleryControl1.Location = new System.Drawing.Point(0, 0);
            this.galleryControl1.MultiSelect = false;
            this.galleryControl1.Name = "galleryControl1";
            this.galleryControl1.Rows = 2;
            this.galleryControl1.SelectedPage = 0;
            this.galleryControl1.ShadowColor = System.Drawing.Color.DimGray;
            this.galleryControl1.ShadowDepth = 2;
            this.galleryControl1.Size = new System.Drawing.Size(537, 438);
            this.galleryControl1.Spacing = 4;
            this.galleryControl1.TabIndex = 3;
            this.galleryControl1.Text = "galleryControl1";
            this.galleryControl1.TextColor = System.Drawing.Color.Black;
            this.galleryControl1.TextColorPressed = System.Drawing.Color.White;
            this.galleryControl1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            this.galleryControl1.ItemClicked += new SeltaTro.Controls.GalleryControl.ItemClickedHandler(this.galleryControl1_ItemClicked);
            // 
            // AppEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.galleryControl1);
            this.Name = "AppEditor";
            this.Size = new System.Drawing.Size(537, 438);
            this.ResumeLayout(false);

        }
        #endregion
        private GalleryControl galleryControl1;


        public AppEditor()
        {
            InitializeComponent();

            // The third argument of each AddItem call is the Tasks value that
            // galleryControl1_ItemClicked reads back from item.Value.
            galleryControl1.AddItem("Admin Items", null,  Tasks.EditAdminItems);
            galleryControl1.AddItem("Name", null, Tasks.RenameApplication);
            galleryControl1.AddItem("Tables", null, Tasks.EditTables);
            galleryControl1.AddItem("Macros", null, Tasks.EditMacros);
            galleryControl1.AddItem("Menu", null, Tasks.EditMenu);
            galleryControl1.AddItem("Templates", null, Tasks.EditTemplates);
        }

        private void galleryControl1_ItemClicked(object sender, GalleryItem item)
        {
            try
            {
                // Any value without its own case falls through to the default branch, which
                // reports it instead of throwing.
                switch ((Tasks) item.Value)
                {
                    case Tasks.RenameApplication:
                        RenameApplication();
                        break;
                    case Tasks.EditTables:
                        EditTables();
                        break;
                    case Tasks.EditMacros:
                        EditSequences();
                        break;
                    case Tasks.EditMenu:
                        EditMenu();
                        break;
                     case Tasks.EditTemplates:
                        EditTemplates();
                        break;
                     case Tasks.EditAdminItems:
                        EditAdminItems();
                        break;
                                          
                   default:
                        ErrorDialog.ShowError("Not implemented");
                        break;
                }
            }
            catch (Exception err)
            {
                ErrorDialog.ShowException(err);
            }
        }

        private void EditAdminItems()
        {
            using (AdminItemManager dlg = new AdminItemManager())
            {
                dlg.Caption = "Admin Items";
                PopupDlg.ShowPanel(dlg);
            }
        }

        

        /// <summary>
        /// Closes the open application before asking for a new name. The finally block reopens it
        /// even when the dialog is cancelled or the rename throws. AppName changes only when
        /// RenameApplication returns true, so the reopen uses the new name after success and the
        /// old name otherwise. Exceptions still reach the click handler once the reopen has run.
        /// </summary>
        private void RenameApplication()
        {
            try
            {
                SeltaTro.Template.Application.ZendaliaApplication.CloseApplication();

                string NewName = AppName;
                if (frmDialog.Instance.GetStringValue("Application Name", ref NewName) == DialogResult.OK)
                {
                    if (SeltaTro.Template.Application.ZendaliaApplication.RenameApplication(AppName, NewName))
                    {
                        AppName = NewName;
                    }
                }
            }
            finally
            {
                SeltaTro.Template.Application.ZendaliaApplication.OpenApplication(AppName);
            }
        }

        private void EditSequences()
        {
            using (SequenceManager dlg = new SequenceManager())
            {
                dlg.Caption = "Macros";
                PopupDlg.ShowPanel(dlg);
            }
        }
        /// <summary>
        /// Unlike the other editors, the menu panel takes the application name as its caption
        /// rather than a fixed title.
        /// </summary>
        private void EditMenu()
        {
            using (MenuManager dlg = new MenuManager())
            {
                dlg.Caption = AppName;
                PopupDlg.ShowPanel(dlg);
            }
        }
        private void EditTables()
        {
            using (TableManager dlg = new TableManager())
            {
                dlg.Caption = "Tables";
                PopupDlg.ShowPanel(dlg);
            }
        }
        private void EditTemplates()
        {
            using (TemplateManager dlg = new TemplateManager())
            {
                dlg.Caption = "Templates";
                PopupDlg.ShowPanel(dlg);
            }
        }

 
 
    }
}

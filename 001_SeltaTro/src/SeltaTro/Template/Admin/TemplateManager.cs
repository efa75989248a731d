/*
 * A popup panel that lists the templates not marked Hidden and lets the user create, copy, edit
 * and delete them, or pick one through ChooseTemplate. RefreshTemplates rebuilds the list from the
 * Templates table when the panel is shown and after each change, and it highlights Selected again
 * if that name is present. SelectedIndexChanged keeps Selected in step with the highlight. New and
 * edit open a TextEditor whose Caption carries the name and whose Template carries the body, and
 * they write with positional parameterized SQL. Before an insert or rename, the name is checked
 * against the database, and each click handler catches exceptions and shows them.
 */
using SeltaTro.Controls;
using SeltaTro.Forms;
using SeltaTro.Template.Application;
using SeltaTro.Template.Forms;
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace SeltaTro.Template.Admin
{
    /// <summary>
    /// Template Manager Panel
    /// </summary>
    public class TemplateManager : PopupPanel
    {
        /// <summary>
        /// Designer container that Dispose frees when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds the names of the visible templates; its Text is the lookup key for edit, copy and
        /// delete.
        /// </summary>
        private ListBox listBox1;
        private Panel panel1;
        /// <summary>
        /// imageBox1 creates a template, imageBox2 deletes one, imageBox3 copies one and imageBox4
        /// edits one.
        /// </summary>
        private SeltaTro.Controls.ImageBox imageBox4;
        private SeltaTro.Controls.ImageBox imageBox3;
        private SeltaTro.Controls.ImageBox imageBox2;
        private SeltaTro.Controls.ImageBox imageBox1;

        /// <summary>
        /// Name of selected template
        /// </summary>
        public string Selected { get; set; }


        /// <summary>
        /// Standard constructor
        /// </summary>
        public TemplateManager()
        {
            // InitializeComponent also subscribes OnShown, which performs the first load.
            InitializeComponent();
        }

        /// <summary>
        /// Refresh templates
        /// </summary>
        private void RefreshTemplates()
        {
            listBox1.Items.Clear();

            // Hidden templates are left out, so they never appear in the list; the duplicate
            // check in pictureBox1_Click also queries the database, so it still sees them.
            DataTable Tbl = ZendaliaApplication.Session.GetRecords("SELECT * FROM [Templates] WHERE [Hidden]=0 ORDER BY [Name]");
            // Names are added as strings in the Name order the query returns.
            foreach (DataRow Row in Tbl.Rows)
            {
                listBox1.Items.Add(Row["Name"].ToString());
            }

            // IndexOf gives -1 when the name is not in the list, for example when it is hidden or
            // deleted, and then nothing is highlighted; a found index raises SelectedIndexChanged,
            // which stores the same name back into Selected.
            if (!string.IsNullOrEmpty(Selected))
                listBox1.SelectedIndex = listBox1.Items.IndexOf(Selected);
        }


        /// <summary>
        /// Edit template
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pictureBox4_Click(object sender, EventArgs e)
        {
            try
            {
                if (listBox1.SelectedIndex < 0)
                {
                    ErrorDialog.ShowError("Please select a template first.");
                    return;
                }

                // The editor is created before the lookup, so the using block disposes it on the
                // early return too.
                using (TextEditor Frm = new TextEditor())
                {
                    DataRow Record = ZendaliaApplication.Session.FindRecord("Templates", "Name", listBox1.Text);
                    if (Record == null) 
                    { 
                        ErrorDialog.ShowError("Template not found"); 
                        return;
                    }

                    // Caption both shows the name and is read back after OK as the name to save,
                    // which may have been changed in the editor.
                    Frm.Caption = listBox1.Text;
                    Frm.Filename = listBox1.Text;
                    // If the stored Template is NULL, the editor keeps its own starting text.
                    if (!Record.IsNull("Template")) 
                        Frm.Template = Record["Template"].ToString();

                    if (PopupDlg.ShowPanel(Frm) == System.Windows.Forms.DialogResult.OK)
                    {
                        // A row with the new name blocks the save only if its Oid differs: keeping
                        // the name "A" finds the same row and passes, while renaming to an
                        // existing "B" finds B's Oid and stops.
                        DataRow Existing = ZendaliaApplication.Session.FindRecord("Templates", "Name", Frm.Caption);
                        if (Existing != null && !Existing["Oid"].Equals(Record["Oid"]))
                        {
                            ErrorDialog.ShowError(string.Format("A template named '{0}' already exists", Frm.Caption));
                            return;
                        }

                        // Saving also sets Hidden to 0; Param1 to Param3 take Caption, Template
                        // and Oid in that order.
                        string SQL = "UPDATE [Templates] SET [Name]=@Param1, [Template]=@Param2, [Hidden]=0 WHERE [Oid]=@Param3";
                        ZendaliaApplication.Session.ExecSQL(SQL, Frm.Caption, Frm.Template, Record["Oid"]);

                        // Runs only on OK, inside the same branch as the update.
                        RefreshTemplates();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        /// <summary>
        /// Copy
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pictureBox3_Click(object sender, EventArgs e)
        {
            try
            {
                if (listBox1.SelectedIndex < 0)
                {
                    ErrorDialog.ShowError("Please select a template first.");
                    return;
                }

                string Filename = string.Empty;
                if (frmDialog.Instance.GetStringValue("Name", ref Filename) == System.Windows.Forms.DialogResult.Cancel)
                    return;

                // This checks the database, not the list, so a hidden template with the same name
                // also blocks the copy.
                DataRow Record = ZendaliaApplication.Session.FindRecord("Templates", "Name", Filename);
                if (Record != null)
                {
                    ErrorDialog.ShowError(string.Format("A template named '{0}' already exists", Filename));
                    return;
                }

                // The source row is read again by its listed name; if it has gone, the copy ends
                // without a message.
                Record = ZendaliaApplication.Session.FindRecord("Templates", "Name", listBox1.Text);
                if (Record == null) { return; }

                string Template = string.Empty;

                // A NULL body is copied as an empty string.
                if (!Record.IsNull("Template")) 
                    Template = Record["Template"].ToString();

                // The copy gets a new Oid; Hidden is not set, so it takes the column's default.
                string SQL = "INSERT INTO [Templates] ([Oid], [Name], [Template]) VALUES (@Param1, @Param2, @Param3)";
                ZendaliaApplication.Session.ExecSQL(SQL, Guid.NewGuid(), Filename, Template);

                RefreshTemplates();
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }


        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pictureBox2_Click(object sender, EventArgs e)
        {
            try
            {
                if (listBox1.SelectedIndex < 0)
                {
                    ErrorDialog.ShowError("Please select a template first.");
                    return;
                }

                string Message = string.Format("Permanently delete '{0}'?", listBox1.Text);
                // Only a returned "No" stops here; any other answer deletes.
                if (frmDialog.Instance.ShowMessage("Delete Template",
                    Message, "Yes", "No") == "No")
                    return;

                // Rows are matched by Name, which the new, copy and rename paths check for
                // uniqueness before writing.
                string SQL = "DELETE FROM [Templates] WHERE [Name]=@Param1";
                ZendaliaApplication.Session.ExecSQL(SQL, listBox1.Text);

                RefreshTemplates();
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        /// <summary>
        /// New template
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            try
            {
                string Filename = string.Empty;
                if (frmDialog.Instance.GetStringValue("Name", ref Filename) == System.Windows.Forms.DialogResult.Cancel)
                    return;

                // An empty name ends the action without a message.
                if (string.IsNullOrEmpty(Filename))
                    return;

                // The foreach casts each list item to string; this check catches only visible
                // templates.
                foreach (string F in listBox1.Items)
                {
                    if (Filename == F)
                    {
                        ErrorDialog.ShowError(string.Format("A template named '{0}' already exists.", Filename));
                        return;
                    }
                }

                // The database check also catches hidden templates, which the list leaves out.
                if (ZendaliaApplication.Session.FindRecord("Templates", "Name", Filename) != null)
                {
                    ErrorDialog.ShowError(string.Format("A template named '{0}' already exists.", Filename));
                    return;
                }

                // The editor starts with no Template set, so the new body begins from the editor's
                // own default.
                using (TextEditor Frm = new TextEditor())
                {
                    Frm.Caption = Filename;
                    Frm.Filename = Filename;
                    // The row is inserted with Filename, so changing the caption in the editor
                    // does not change the new template's name.
                    if (PopupDlg.ShowPanel(Frm) == System.Windows.Forms.DialogResult.OK)
                    {
                        // Hidden is written as 0 so the new template appears in the list.
                        string SQL = "INSERT INTO [Templates] ([Oid], [Name], [Template], [Hidden]) VALUES (@Param1, @Param2, @Param3, 0)";
                        ZendaliaApplication.Session.ExecSQL(SQL, Guid.NewGuid(), Filename, Frm.Template);

                        RefreshTemplates();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }


        /// <summary>
        /// Change selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is highlighted, and Selected is cleared to match.
            if (listBox1.SelectedIndex < 0)
            {
                Selected = string.Empty;
                return;
            }

            Selected = listBox1.Text;
        }


        /// <summary>
        /// Choose template from list
        /// </summary>
        /// <param name="Selected"></param>
        /// <returns></returns>
        public static DataRow ChooseTemplate(string Selected)
        {
            try
            {
                // The panel is disposed when ChooseTemplate returns, after Selected has been read.
                using (TemplateManager PanelFrm = new TemplateManager())
                {
                    PanelFrm.Caption = "Templates";
                    // Set before the panel is shown, so the first RefreshTemplates highlights this
                    // template if it is visible.
                    PanelFrm.Selected = Selected;

                    // OK returns the full row for the chosen name, or null if FindRecord finds
                    // none; any other dialog result returns null.
                    if (PopupDlg.ShowPanel(PanelFrm) == System.Windows.Forms.DialogResult.OK)
                    {
                        return ZendaliaApplication.Session.FindRecord("Templates", "Name", PanelFrm.Selected);
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                // The error is shown and null is returned, the same value a cancelled choice
                // gives.
                ErrorDialog.ShowException(ex);
                return null;
            }
        }

        /// <summary>
        /// Panel is shown
        /// </summary>
        private void TemplateManager_OnShown()
        {
            // Each time the panel appears, the list is reloaded and Selected is highlighted again.
            RefreshTemplates();
        }


        /// <summary>
        /// Clean up resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose call.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }


        /// <summary>
        /// Designer regenerated
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplateManager));
            listBox1 = new ListBox();
            panel1 = new Panel();
            imageBox4 = new SeltaTro.Controls.ImageBox();
            imageBox3 = new SeltaTro.Controls.ImageBox();
            imageBox2 = new SeltaTro.Controls.ImageBox();
            imageBox1 = new SeltaTro.Controls.ImageBox();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // listBox1
            // 
            listBox1.Dock = DockStyle.Fill;
            listBox1.Font = new Font("Arial", 16F, FontStyle.Bold);
            listBox1.ItemHeight = 32;
            listBox1.Location = new Point(0, 0);
            listBox1.Margin = new Padding(4);
            listBox1.Name = "listBox1";
            listBox1.Size = new Size(551, 616);
            listBox1.TabIndex = 3;
            listBox1.SelectedIndexChanged += listBox1_SelectedIndexChanged;
            // 
            // panel1
            // 
            panel1.BackColor = Color.FromArgb(48, 48, 48);
            panel1.Controls.Add(imageBox4);
            panel1.Controls.Add(imageBox3);
            panel1.Controls.Add(imageBox2);
            panel1.Controls.Add(imageBox1);
            panel1.Dock = DockStyle.Right;
            panel1.Location = new Point(551, 0);
            panel1.Margin = new Padding(4);
            panel1.Name = "panel1";
            panel1.Size = new Size(118, 616);
            panel1.TabIndex = 4;
            // 
            // imageBox4
            // 
            imageBox4.BorderColor = Color.Black;
            imageBox4.Image = (Image)resources.GetObject("imageBox4.Image");
            imageBox4.ImageName = null;
            imageBox4.Location = new Point(19, 334);
            imageBox4.Margin = new Padding(4);
            imageBox4.Name = "imageBox4";
            imageBox4.Size = new Size(80, 80);
            imageBox4.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
            imageBox4.TabIndex = 10;
            imageBox4.Text = "imageBox4";
            imageBox4.Click += pictureBox4_Click;
            // 
            // imageBox3
            // 
            imageBox3.BorderColor = Color.Black;
            imageBox3.Image = (Image)resources.GetObject("imageBox3.Image");
            imageBox3.ImageName = null;
            imageBox3.Location = new Point(19, 232);
            imageBox3.Margin = new Padding(4);
            imageBox3.Name = "imageBox3";
            imageBox3.Size = new Size(80, 80);
            imageBox3.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
            imageBox3.TabIndex = 9;
            imageBox3.Text = "imageBox3";
            imageBox3.Click += pictureBox3_Click;
            // 
            // imageBox2
            // 
            imageBox2.BorderColor = Color.Black;
            imageBox2.Image = (Image)resources.GetObject("imageBox2.Image");
            imageBox2.ImageName = null;
            imageBox2.Location = new Point(19, 131);
            imageBox2.Margin = new Padding(4);
            imageBox2.Name = "imageBox2";
            imageBox2.Size = new Size(80, 80);
            imageBox2.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
            imageBox2.TabIndex = 8;
            imageBox2.Text = "imageBox2";
            imageBox2.Click += pictureBox2_Click;
            // 
            // imageBox1
            // 
            imageBox1.BorderColor = Color.Black;
            imageBox1.Image = (Image)resources.GetObject("imageBox1.Image");
            imageBox1.ImageName = null;
            imageBox1.Location = new Point(19, 30);
            imageBox1.Margin = new Padding(4);
            imageBox1.Name = "imageBox1";
            imageBox1.Size = new Size(80, 80);
            imageBox1.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
            imageBox1.TabIndex = 4;
            imageBox1.Text = "imageBox1";
            imageBox1.Click += pictureBox1_Click;
            // 
            // TemplateManager
            // 
            AutoScaleDimensions = new SizeF(120F, 120F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.FromArgb(48, 48, 48);
            Controls.Add(listBox1);
            Controls.Add(panel1);
            Margin = new Padding(5);
            Name = "TemplateManager";
            Size = new Size(669, 616);
            OnShown += TemplateManager_OnShown;
            panel1.ResumeLayout(false);
            ResumeLayout(false);

        }
    }
}

/*
 * A popup panel that lists the rows of the Tables table by name and lets the user create, edit and
 * delete them, or pick one and confirm it. The list box is reloaded from the database each time
 * the panel is shown and after each change. SelectedIndexChanged copies the highlighted name into
 * Selected, which ChooseTable reads after the modal panel closes with OK to fetch the full row.
 * Create and edit fill a TableEditor with the row's values, show it through PopupDlg.ShowPanel and
 * write the results back with SQL whose @ParamN placeholders are bound in argument order. Each
 * click handler catches exceptions and shows them in an error dialog.
 */
using SeltaTro.Controls;
using SeltaTro.Forms;
using SeltaTro.Template.Application;
using SeltaTro.Template.Forms;
using System;
using System.Data;


namespace SeltaTro.Template.Admin
{
    /// <summary>
    /// List of tables
    /// </summary>
    public class TableManager : PopupPanel
    {
        /// <summary>
        /// Designer container that Dispose frees when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds table names as plain strings in Name order; its Text is the key every handler uses
        /// to look up the record.
        /// </summary>
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// imageBox1 creates a table, imageBox2 deletes one and imageBox4 edits one; imageBox3 is
        /// set invisible and has no click handler.
        /// </summary>
        private SeltaTro.Controls.ImageBox imageBox4;
        private SeltaTro.Controls.ImageBox imageBox3;
        private SeltaTro.Controls.ImageBox imageBox2;
        private SeltaTro.Controls.ImageBox imageBox1;

        /// <summary>
        /// Name of selected table
        /// </summary>
        public string Selected { get; set; }


        /// <summary>
        /// Standard constructor
        /// </summary>
        public TableManager()
        {
            // This also wires OnShown, and OnShown triggers the first load of the list.
            InitializeComponent();
        }


        /// <summary>
        /// Change record selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is highlighted, so Selected is emptied rather than
            // left holding a name that is no longer highlighted.
            if (listBox1.SelectedIndex < 0)
            {
                Selected = string.Empty;
                return;
            }

            // For a single-selection list, Text is the highlighted item's string, which is the
            // table name.
            Selected = listBox1.Text;
        }


        /// <summary>
        /// Edit table
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pictureBox4_Click(object sender, EventArgs e)
        {
            try
            {
                if (listBox1.SelectedIndex < 0)
                {
                    ErrorDialog.ShowError("Please select a table first");
                    return;
                }

                // The row is found by its Name; if it is no longer there, the edit ends without a
                // message.
                DataRow Record = ZendaliaApplication.Session.FindRecord("Tables", "Name", listBox1.Text);
                if (Record == null) { return; }

                using (TableEditor TableEditorPanel = new TableEditor())
                {
                    // These casts need Guid values; a DBNull in Oid, Add, Delete or Edit throws
                    // InvalidCastException, which the catch below shows.
                    TableEditorPanel.TableId = (Guid)Record["Oid"];
                    TableEditorPanel.TableName = listBox1.Text;
                    // Convert.ToBoolean accepts a stored bool or a numeric bit such as 0 or 1.
                    TableEditorPanel.AddCustoms = Convert.ToBoolean(Record["AddCustoms"]);
                    TableEditorPanel.AddSequence = (Guid)Record["Add"];
                    TableEditorPanel.DeleteSequence = (Guid)Record["Delete"];
                    TableEditorPanel.EditSequence = (Guid)Record["Edit"];

                    // A NULL DisplayField reaches the editor as an empty string, never null.
                    if (Record.IsNull("DisplayField"))
                        TableEditorPanel.DisplayField = string.Empty;
                    else
                        TableEditorPanel.DisplayField = Record["DisplayField"].ToString();

                    // On Cancel the database is left untouched, and the using block still disposes
                    // the editor.
                    if (PopupDlg.ShowPanel(TableEditorPanel) == System.Windows.Forms.DialogResult.Cancel)
                        return;

                    // The parameters are positional: the seven ExecSQL arguments fill Param1 to
                    // Param7 in order, so TableId must come last to match the WHERE clause.
                    string SQL = "UPDATE [Tables] SET [Name]=@Param1, [AddCustoms]=@Param2, [Add]=@Param3, [Delete]=@Param4, [Edit]=@Param5, [DisplayFIeld]=@Param6 WHERE [Oid]=@Param7";

                    // The row is matched by Oid rather than by name, so a name changed in the
                    // editor renames the table.
                    ZendaliaApplication.Session.ExecSQL(SQL, TableEditorPanel.TableName, TableEditorPanel.AddCustoms, TableEditorPanel.AddSequence, TableEditorPanel.DeleteSequence, TableEditorPanel.EditSequence, TableEditorPanel.DisplayField, TableEditorPanel.TableId);
                }

                // This runs only after a confirmed edit, because Cancel returns earlier, so the
                // list shows any new name.
                RefreshTables();
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }


        /// <summary>
        /// Delete table
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pictureBox2_Click(object sender, EventArgs e)
        {
            try
            {
                if (listBox1.SelectedIndex < 0)
                {
                    ErrorDialog.ShowError("Please select a table first");
                    return;
                }

                string Message = string.Format("Permanently delete '{0}'?", listBox1.Text);
                // Only a returned "No" stops here; the delete goes ahead for any other answer.
                if (frmDialog.Instance.ShowMessage("Please confirm", Message, "Yes", "No") == "No")
                    return;

                // The row is fetched for its Oid, which is the key the dependent Columns rows use.
                DataRow Record = ZendaliaApplication.Session.FindRecord("Tables", "Name", listBox1.Text);
                if (Record == null)
                    return;

                // Columns
                ZendaliaApplication.Session.ExecSQL("DELETE FROM [Columns] WHERE [Table]=@Param1", Record["Oid"]);
                // Columns rows go first, then the Tables row itself, matched by name.
                ZendaliaApplication.Session.ExecSQL("DELETE FROM [Tables] WHERE [Name]=@Param1", listBox1.Text);

                RefreshTables();
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }


        /// <summary>
        /// Create new table
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            try
            {
                string TableName = string.Empty;
                // GetStringValue writes the typed name back through the ref argument.
                if (frmDialog.Instance.GetStringValue("Table Name", ref TableName) == System.Windows.Forms.DialogResult.Cancel)
                    return;

                // Duplicates are found by an exact, case-sensitive comparison with the names
                // currently loaded in the list.
                foreach (object o in listBox1.Items)
                {
                    if (((string)o) == TableName)
                    {
                        ErrorDialog.ShowError(string.Format("A table named '{0}' already exists.", TableName));
                        return;
                    }
                }

                using (TableEditor TableEditorPanel = new TableEditor())
                {
                    // A fresh Guid is set up front, and the INSERT uses whatever TableId the
                    // editor holds when it closes.
                    TableEditorPanel.TableId = Guid.NewGuid();
                    TableEditorPanel.TableName = TableName;
                    TableEditorPanel.DisplayField = string.Empty;
                    TableEditorPanel.AddSequence = Guid.Empty;
                    TableEditorPanel.DeleteSequence = Guid.Empty;
                    TableEditorPanel.EditSequence = Guid.Empty;
                    TableEditorPanel.AddCustoms = false;

                    // Only OK inserts a row; on Cancel nothing is written.
                    if (PopupDlg.ShowPanel(TableEditorPanel) == System.Windows.Forms.DialogResult.OK)
                    {
                        // Here Oid is Param1, unlike the UPDATE, where it is last, so keep the
                        // argument order in step with the column list.
                        string SQL = "INSERT INTO [Tables] ([Oid], [Name], [AddCustoms], [Add], [Delete], [Edit], [DisplayField]) VALUES (@Param1, @Param2, @Param3, @Param4, @Param5, @Param6, @Param7)";

                        ZendaliaApplication.Session.ExecSQL(SQL, TableEditorPanel.TableId, TableEditorPanel.TableName, TableEditorPanel.AddCustoms, TableEditorPanel.AddSequence, TableEditorPanel.DeleteSequence, TableEditorPanel.EditSequence, TableEditorPanel.DisplayField);
                    }
                }

                // The list is reloaded whether or not the editor was confirmed.
                RefreshTables();
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }


        /// <summary>
        /// Panel is shown
        /// </summary>
        private void TableManager_OnShown()
        {
            // Reloads the list every time the panel appears.
            RefreshTables();
        }


        /// <summary>
        /// Refresh tables
        /// </summary>
        private void RefreshTables()
        {
            // The list is rebuilt from scratch, so no item is highlighted afterwards.
            listBox1.Items.Clear();

            DataTable Tbl = ZendaliaApplication.Session.GetRecords("SELECT * FROM [Tables] ORDER BY [Name]");
            foreach (DataRow Row in Tbl.Rows)
            {
                // A NULL Name becomes an empty string through DBNull.ToString.
                listBox1.Items.Add(Row["Name"].ToString());
            }
        }


        /// <summary>
        /// Choose table from list
        /// </summary>
        /// <param name="Selected"></param>
        /// <returns></returns>
        public static DataRow ChooseTable(string Selected)
        {
            try
            {
                // Selected is read before the using block disposes the panel.
                using (TableManager PanelFrm = new TableManager())
                {
                    // The refresh does not highlight this name, so until the user clicks a row,
                    // Selected keeps this value and OK returns its record.
                    PanelFrm.Selected = Selected;
                    PanelFrm.Caption = "Tables";

                    // With OK, the result is whatever FindRecord returns for the name, which is
                    // null if there is no match; any other dialog result returns null.
                    if (PopupDlg.ShowPanel(PanelFrm) == System.Windows.Forms.DialogResult.OK)
                    {
                        return ZendaliaApplication.Session.FindRecord("Tables", "Name", PanelFrm.Selected);
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                // An error is shown and null is returned, so callers see it the same way as a
                // cancelled choice.
                ErrorDialog.ShowException(ex);
                return null;
            }
        }


        /// <summary>
        /// Clean up resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose, not from the finalizer
            // path.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TableManager));
            listBox1 = new System.Windows.Forms.ListBox();
            panel1 = new System.Windows.Forms.Panel();
            imageBox4 = new SeltaTro.Controls.ImageBox();
            imageBox3 = new SeltaTro.Controls.ImageBox();
            imageBox2 = new SeltaTro.Controls.ImageBox();
            imageBox1 = new SeltaTro.Controls.ImageBox();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // listBox1
            // 
            listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            listBox1.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold);
            listBox1.Location = new System.Drawing.Point(0, 0);
            listBox1.Name = "listBox1";
            listBox1.Size = new System.Drawing.Size(419, 327);
            listBox1.TabIndex = 5;
            listBox1.SelectedIndexChanged += listBox1_SelectedIndexChanged;
            // 
            // panel1
            // 
            panel1.BackColor = System.Drawing.Color.FromArgb(48, 48, 48);
            panel1.Controls.Add(imageBox4);
            panel1.Controls.Add(imageBox3);
            panel1.Controls.Add(imageBox2);
            panel1.Controls.Add(imageBox1);
            panel1.Dock = System.Windows.Forms.DockStyle.Right;
            panel1.Location = new System.Drawing.Point(419, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(94, 335);
            // 
            // imageBox4
            // 
            imageBox4.BackColor = System.Drawing.Color.Transparent;
            imageBox4.BorderColor = System.Drawing.Color.Black;
            imageBox4.Image = (System.Drawing.Image)resources.GetObject("imageBox4.Image");
            imageBox4.ImageName = null;
            imageBox4.Location = new System.Drawing.Point(15, 267);
            imageBox4.Name = "imageBox4";
            imageBox4.Size = new System.Drawing.Size(64, 64);
            imageBox4.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
            imageBox4.TabIndex = 10;
            imageBox4.Text = "imageBox4";
            imageBox4.Click += pictureBox4_Click;
            // 
            // imageBox3
            // 
            imageBox3.BackColor = System.Drawing.Color.Transparent;
            imageBox3.BorderColor = System.Drawing.Color.Black;
            imageBox3.Image = (System.Drawing.Image)resources.GetObject("imageBox3.Image");
            imageBox3.ImageName = null;
            imageBox3.Location = new System.Drawing.Point(15, 186);
            imageBox3.Name = "imageBox3";
            imageBox3.Size = new System.Drawing.Size(64, 64);
            imageBox3.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
            imageBox3.TabIndex = 9;
            imageBox3.Text = "imageBox3";
            imageBox3.Visible = false;
            // 
            // imageBox2
            // 
            imageBox2.BackColor = System.Drawing.Color.Transparent;
            imageBox2.BorderColor = System.Drawing.Color.Black;
            imageBox2.Image = (System.Drawing.Image)resources.GetObject("imageBox2.Image");
            imageBox2.ImageName = null;
            imageBox2.Location = new System.Drawing.Point(15, 105);
            imageBox2.Name = "imageBox2";
            imageBox2.Size = new System.Drawing.Size(64, 64);
            imageBox2.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
            imageBox2.TabIndex = 8;
            imageBox2.Text = "imageBox2";
            imageBox2.Click += pictureBox2_Click;
            // 
            // imageBox1
            // 
            imageBox1.BackColor = System.Drawing.Color.Transparent;
            imageBox1.BorderColor = System.Drawing.Color.Black;
            imageBox1.Image = (System.Drawing.Image)resources.GetObject("imageBox1.Image");
            imageBox1.ImageName = null;
            imageBox1.Location = new System.Drawing.Point(15, 24);
            imageBox1.Name = "imageBox1";
            imageBox1.Size = new System.Drawing.Size(64, 64);
            imageBox1.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
            imageBox1.TabIndex = 4;
            imageBox1.Text = "imageBox1";
            imageBox1.Click += pictureBox1_Click;
            // 
            // TableManager
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            BackColor = System.Drawing.Color.FromArgb(48, 48, 48);
            Controls.Add(listBox1);
            Controls.Add(panel1);
            Name = "TableManager";
            Size = new System.Drawing.Size(513, 335);
            OnShown += TableManager_OnShown;
            panel1.ResumeLayout(false);
            ResumeLayout(false);

        }
    }
}

/*
 * Lets an administrator pick, add, edit and delete the column records of one table, shown as a
 * list of names in a popup panel. The designer wires the list and three visible image buttons to
 * the handlers below. Each change is written to the Columns table, and then RefreshColumns reloads
 * the list from the database. TableId must be set before the panel is shown, because every query
 * filters on it. ChooseColumn opens the panel and returns the chosen name.
 */
using System;
using System.Data;
using System.Windows.Forms;
using SeltaTro.Controls;
using SeltaTro.Template.Application;
using SeltaTro.Forms;
using SeltaTro.Template.Forms;

namespace SeltaTro.Template.Admin
{
    public partial class ColumnManager : PopupPanel
    {
        /// <summary>
        /// Rows last loaded for TableId, replaced on each RefreshColumns; the list box holds their
        /// Name values in the same order.
        /// </summary>
        DataTable Columns;

        /// <summary>
        /// Name that ChooseColumn returns on OK. It is null until set, and becomes an empty string
        /// when the list loses its selection.
        /// </summary>
        public string Selected
        {
            get;
            set;
        }

        public Guid TableId
        {
            get;
            set;
        }

        public ColumnManager()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Index -1 means nothing is chosen, so an empty string is stored rather than keeping the
        /// old name.
        /// </summary>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listBox1.SelectedIndex < 0)
            {
                Selected = string.Empty;
                return;
            }

            Selected = listBox1.Text;
        }

        /// <summary>
        /// Edit handler (imageBox4) finds the selected column's row by table and name, and
        /// ColumnEditor changes its name, type and size. The row is then updated by its Oid. If the
        /// lookup finds nothing, the handler returns without a message.
        /// </summary>
        private void pictureBox4_Click(object sender, EventArgs e)
        {
            try
            {
                if (listBox1.SelectedIndex < 0)
                {
                    ErrorDialog.ShowError("Please select a column first");
                    return;
                }

                DataRow oCol = ZendaliaApplication.Session.FindRecord("Columns", "Table;Name", TableId, listBox1.Text);
                if (oCol == null)
                    return;

                using(ColumnEditor f = new ColumnEditor())
                {
                    f.ColumnId = (Guid)oCol["Oid"];
                    f.ColumnName = listBox1.Text;
                    f.DataType = Convert.ToInt32(oCol["DataType"]);
                    f.DataSize = Convert.ToInt32(oCol["MaxLength"]);
                    if (PopupDlg.ShowPanel(f) == DialogResult.Cancel)
                        return;

                    // The duplicate check runs only when the name changed, because an unchanged
                    // name would match its own list entry.
                    if (f.ColumnName != listBox1.Text && listBox1.Items.Contains(f.ColumnName))
                    {
                        ErrorDialog.ShowError(string.Format("A column named '{0}' already exists.", f.ColumnName));
                        return;
                    }

                    string sql = "UPDATE [Columns] SET [Name]=@Param1, [DataType]=@Param2, [MaxLength]=@Param3 WHERE [Oid]=@Param4";
                    ZendaliaApplication.Session.ExecSQL(sql, f.ColumnName, f.DataType, f.DataSize, f.ColumnId);
                }

                RefreshColumns();
            }
            catch (Exception Ex)
            {
                ErrorDialog.ShowException(Ex);
            }
        }

        private void pictureBox3_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Delete handler (imageBox2) matches the row by table and name, not by Oid. The list is
        /// reloaded whether or not the user answered Yes.
        /// </summary>
        private void pictureBox2_Click(object sender, EventArgs e)
        {
            try
            {
                if (listBox1.SelectedIndex < 0)
                {
                    ErrorDialog.ShowError("Please select a column first");
                    return;
                }

                string sMsg = string.Format("Permanently delete '{0}'?", listBox1.Text);
                if (frmDialog.Instance.ShowMessage("Delete Column", sMsg, "Yes", "No") == "Yes")
                    ZendaliaApplication.Session.ExecSQL("DELETE FROM [Columns] WHERE [Table]=@Param1 AND [Name]=@Param2", TableId, listBox1.Text);

                RefreshColumns();
            }
            catch (Exception Ex)
            {
                ErrorDialog.ShowException(Ex);
            }
        }

        /// <summary>
        /// Add handler (imageBox1) asks for a name and rejects one that is already listed. It then
        /// opens ColumnEditor with type 0 and size 50 and inserts a row with a fresh Oid under
        /// TableId.
        /// </summary>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            try
            {
                string sName = string.Empty;
                if (frmDialog.Instance.GetStringValue("Column Name", ref sName) == DialogResult.Cancel)
                    return;

                foreach (object obj in listBox1.Items)
                {
                    if ((string)obj == sName)
                    {
                        ErrorDialog.ShowError(string.Format("A column named '{0}' already exists.", sName));
                        return;
                    }
                }

                using(ColumnEditor f = new ColumnEditor())
                {
                    f.ColumnName = sName;
                    f.DataType = 0;
                    f.DataSize = 50;
                    if (PopupDlg.ShowPanel(f) == DialogResult.Cancel)
                        return;

                    // The editor may have renamed the column, so the name is checked again.
                    if (listBox1.Items.Contains(f.ColumnName))
                    {
                        ErrorDialog.ShowError(string.Format("A column named '{0}' already exists.", f.ColumnName));
                        return;
                    }

                    string sql = "INSERT INTO [Columns] ([Oid], [Table], [Name], [DataType], [MaxLength]) VALUES (@Param1, @Param2, @Param3, @Param4, @Param5)";
                    ZendaliaApplication.Session.ExecSQL(sql, Guid.NewGuid(), TableId, f.ColumnName, f.DataType, f.DataSize);
                }

                RefreshColumns();
            }
            catch (Exception Ex)
            {
                ErrorDialog.ShowException(Ex);
            }
        }

        /// <summary>
        /// Loads the list and then reselects the name passed in. IndexOf gives -1 for a name that
        /// is not listed.
        /// </summary>
        private void ColumnManager_OnShown()
        {
            RefreshColumns();

            if (Selected != null)
                listBox1.SelectedIndex = listBox1.Items.IndexOf(Selected);
        }

        private void RefreshColumns()
        {
            listBox1.Items.Clear();
            Columns = ZendaliaApplication.Session.GetRecords("SELECT * FROM [Columns] WHERE [Table]=@Param1 ORDER BY [Name]", TableId);
            foreach (DataRow oRow in Columns.Rows)
                listBox1.Items.Add(oRow["Name"].ToString());
        }

        /// <summary>
        /// Cancel or an exception, which is shown to the user, yields null. OK returns whatever
        /// Selected holds at that moment.
        /// </summary>
        public static string ChooseColumn(Guid TableId, string Selected)
        {
            try
            {
                using(ColumnManager f = new ColumnManager())
                {
                    f.TableId = TableId;
                    f.Selected = Selected;
                    f.Caption = "Columns";
                    if (PopupDlg.ShowPanel(f) == DialogResult.OK)
                        return f.Selected;
                }

                return null;
            }
            catch (Exception Ex)
            {
                ErrorDialog.ShowException(Ex);
                return null;
            }
        }
    }
}

/*
 * Lists the AdminItems records in a grid and lets the user add, edit or delete them through the
 * image buttons on the side panel. Showing the panel calls RefreshItems, which reloads the table
 * from the session and rebuilds the grid's columns. Each add, edit or delete writes the table back
 * with ApplyUpdates and then reloads it, so the grid shows the stored state again.
 */
using System;
using System.Data;
using System.Windows.Forms;
using SeltaTro;
using SeltaTro.Controls;
using SeltaTro.Forms;
using SeltaTro.Template.Forms;
using SeltaTro.Template.Application;

namespace SeltaTro.Template.Admin
{
    public partial class AdminItemManager : PopupPanel
    {
        /// <summary>
        /// RefreshItems replaces this table on each call, and the grid's DataSource points at it.
        /// </summary>
        DataTable items;

        public AdminItemManager()
        {
            InitializeComponent();
        }

        private void pictureBox4_Click(object sender, EventArgs e)
        {
            try
            {
                // CurrentRowIndex is negative when no row is selected, so both bounds are checked
                // before the row is looked up.
                if ((dataGrid1.CurrentRowIndex < 0) || (dataGrid1.CurrentRowIndex >= items.Rows.Count))
                    return;
                // The index follows the grid's display order, so the row is taken from DefaultView
                // rather than from Rows.
                DataRow row = items.DefaultView[dataGrid1.CurrentRowIndex].Row;
                using (AdminItemEditor editor = new AdminItemEditor())
                {
                    editor.Caption = "Admin Item";
                    editor.Item = row;
                    // The editor changes the row in place. On OK those changes are saved and
                    // reloaded, and on any other result RejectChanges restores the row's earlier
                    // values.
                    if (PopupDlg.ShowPanel(editor) == DialogResult.OK)
                    {
                        ZendaliaApplication.Session.ApplyUpdates(items);
                        RefreshItems();
                    }
                    else
                        row.RejectChanges();
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        private void pictureBox3_Click(object sender, EventArgs e)
        {

        }

        private void pictureBox2_Click(object sender, EventArgs e)
        {
            try
            {
                if ((dataGrid1.CurrentRowIndex < 0) || (dataGrid1.CurrentRowIndex >= items.Rows.Count))
                    return;
                DataRow row = items.DefaultView[dataGrid1.CurrentRowIndex].Row;
                string message = string.Format("Permanently delete item '{0}' -> '{1}'?", row["Group"], row["Name"]);
                // ShowMessage returns the text of the chosen button, and only "No" stops the
                // delete.
                if (frmDialog.Instance.ShowMessage("Delete Admin Item", message, new string[] { "Yes", "No" }) == "No")
                    return;
                // Delete only marks the row as deleted, and ApplyUpdates is what sends that
                // deletion to the session.
                row.Delete();
                ZendaliaApplication.Session.ApplyUpdates(items);
                RefreshItems();
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {
            try
            {
                // The new row stays detached until OK adds it to the table, so a cancelled editor
                // leaves the table unchanged.
                DataRow row = items.NewRow();
                row["Oid"] = Guid.NewGuid();
                row["Name"] = string.Empty;
                row["Group"] = string.Empty;
                row["Mode"] = 0;
                row["Macro"] = Guid.Empty;

                using (AdminItemEditor editor = new AdminItemEditor())
                {
                    editor.Caption = "Admin Item";
                    editor.Item = row;
                    if (PopupDlg.ShowPanel(editor) == DialogResult.OK)
                    {
                        items.Rows.Add(row);
                        ZendaliaApplication.Session.ApplyUpdates(items);
                        RefreshItems();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        private void AdminItemManager_OnShown()
        {
            RefreshItems();
        }

        void RefreshItems()
        {
            items = ZendaliaApplication.Session.GetRecords("SELECT * FROM [AdminItems] ORDER BY [Group],[Name]");
            this.dataGrid1.DataSource = items;
            this.dataGrid1.TableStyles.Clear();
            DataGridTableStyle tableStyle = new DataGridTableStyle();
            // The style takes effect only when this name matches the name of the bound table.
            tableStyle.MappingName = "AdminItems";
            DataGridTextBoxColumn gridColumn = new DataGridTextBoxColumn();
            gridColumn.HeaderText = "Group";
            gridColumn.MappingName = "Group";
            gridColumn.Width = 100;
            tableStyle.GridColumnStyles.Add(gridColumn);
            gridColumn = new DataGridTextBoxColumn();
            gridColumn.HeaderText = "Name";
            gridColumn.MappingName = "Name";
            // With the designer width of 496, the Name column is 346 pixels wide, leaving 150
            // pixels for the 100-pixel Group column and the grid's edges.
            gridColumn.Width = this.dataGrid1.Width - 150;
            tableStyle.GridColumnStyles.Add(gridColumn);
            this.dataGrid1.TableStyles.Add(tableStyle);
        }
    }
}

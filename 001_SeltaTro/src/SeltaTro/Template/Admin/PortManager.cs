/*
 * Lists the Ports table and lets the user add, edit or delete entries, tracking the chosen
 * record's Oid in Selected. RefreshDisplay reloads items and rebuilds listBox1 in the same order,
 * so a list index maps directly to items.Rows; the handlers depend on that. Add and edit open a
 * PortEditor on a row and, on OK, pass items to the session's ApplyUpdates and reload. ChoosePort
 * shows the panel and returns the record for the Oid selected at close, or null.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace SeltaTro.Template.Admin
{
    public partial class PortManager : SeltaTro.Controls.PopupPanel
    {
        /// <summary>
        /// Rows from the last RefreshDisplay, in listBox1's order; null until the panel is first
        /// shown.
        /// </summary>
        DataTable items;

        /// <summary>
        /// Oid of the chosen port: set by the caller, reselected on refresh, updated when the list
        /// selection changes.
        /// </summary>
        public Guid Selected { get; set; }

        public PortManager()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Edits the selected row in place; only an OK result commits items and reloads the list.
        /// </summary>
        private void pictureBox4_Click(object sender, EventArgs e)
        {
            try
            {
                if (listBox1.SelectedIndex < 0)
                {
                    SeltaTro.Forms.ErrorDialog.ShowError("Please select a port first.");
                    return;
                }
                DataRow row = items.Rows[listBox1.SelectedIndex];
                using (var dlg = new PortEditor())
                {
                    dlg.Caption = "Port";
                    dlg.Selected = row;
                    if (SeltaTro.Forms.PopupDlg.ShowPanel(dlg) == DialogResult.OK)
                    {
                        SeltaTro.Template.Application.ZendaliaApplication.Session.ApplyUpdates(items);
                        // Reloading replaces items, keeping the index-to-row mapping valid after
                        // the save.
                        RefreshDisplay();
                    }
                }
            }
            catch (Exception ex)
            {
                SeltaTro.Forms.ErrorDialog.ShowException(ex);
            }
        }

        private void pictureBox2_Click(object sender, EventArgs e)
        {
            try
            {
                if (listBox1.SelectedIndex < 0)
                {
                    SeltaTro.Forms.ErrorDialog.ShowError("Please select a port first.");
                    return;
                }
                // Only the exact answer "No" cancels; any other result goes on to delete.
                if (SeltaTro.Template.Forms.frmDialog.Instance.ShowMessage("Delete Port", "Permanently delete the seleced port?", new string[] { "Yes", "No" }) == "No")
                {
                    return;
                }
                // DataRow.Delete marks a loaded row as deleted, which lets ApplyUpdates carry the
                // removal.
                items.Rows[listBox1.SelectedIndex].Delete();
                SeltaTro.Template.Application.ZendaliaApplication.Session.ApplyUpdates(items);
                RefreshDisplay();
            }
            catch (Exception ex)
            {
                SeltaTro.Forms.ErrorDialog.ShowException(ex);
            }
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {
            try
            {
                // Asks for a number, rejects one already listed, then lets the user fill in the
                // rest.
                double port = 0;
                if (SeltaTro.Template.Forms.frmDialog.Instance.GetNumericValue("Port", ref port) == DialogResult.Cancel)
                {
                    return;
                }
                // Duplicates are checked only against the rows loaded at the last refresh.
                foreach (DataRow row in items.Rows)
                {
                    if (port == Convert.ToInt32(row["Port"]))
                    {
                        SeltaTro.Forms.ErrorDialog.ShowError(string.Format("Port {0} is already defined", port));
                        return;
                    }
                }
                // NewRow makes a detached row with the table's schema. It joins items only after
                // OK, so cancelling leaves the table untouched.
                DataRow dr = items.NewRow();

                dr["Oid"] = Guid.NewGuid();
                // Mode 0 falls to the COM label in RefreshDisplay; the serial fields start at 0
                // for the editor.
                dr["Mode"] = 0;
                dr["Port"] = (int)port;
                dr["Host"] = string.Empty;
                dr["Baud"] = 0;
                dr["Parity"] = 0;
                dr["DataBits"] = 0;

                using (var dlg = new PortEditor())
                {
                    dlg.Caption = "Port";
                    dlg.Selected = dr;
                    if (SeltaTro.Forms.PopupDlg.ShowPanel(dlg) == DialogResult.OK)
                    {
                        items.Rows.Add(dr);
                        SeltaTro.Template.Application.ZendaliaApplication.Session.ApplyUpdates(items);

                        RefreshDisplay();
                    }
                }
            }
            catch (Exception ex)
            {
                SeltaTro.Forms.ErrorDialog.ShowException(ex);
            }
        }

        void PortManager_OnShown()
        {
            RefreshDisplay();
        }

        /// <summary>
        /// Reloads all ports sorted by port number and rebuilds the list in that order, then
        /// reselects the entry whose Oid equals Selected.
        /// </summary>
        void RefreshDisplay()
        {
            listBox1.Items.Clear();
            items = SeltaTro.Template.Application.ZendaliaApplication.Session.GetRecords("SELECT * FROM [Ports] ORDER BY [Port]");
            foreach (DataRow row in items.Rows)
            {
                int mode = Convert.ToInt32(row["Mode"]);
                int port = Convert.ToInt32(row["Port"]);
                string host = string.Empty;
                if (!row.IsNull("Host"))
                {
                    host = row["Host"].ToString();
                }
                int index;
                // Mode 1 gives host:port, 2 gives TCP:port, and any other value gives COMn:. For
                // example, mode 0 with port 3 shows COM3:.
                switch (mode)
                {
                    case 1:
                        index = listBox1.Items.Add(string.Format("{0}:{1}", host, port));
                        break;
                    case 2:
                        index = listBox1.Items.Add(string.Format("TCP:{0}", port));
                        break;
                    default:
                        index = listBox1.Items.Add(string.Format("COM{0}:", port));
                        break;
                }
                // Setting SelectedIndex raises SelectedIndexChanged, which indexes into items;
                // items already holds the new table here.
                if (Selected == (Guid)row["Oid"])
                {
                    listBox1.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// After OK the record is fetched again by Oid; if the user never picked one, Selected is
        /// still the Guid passed in.
        /// </summary>
        static public DataRow ChoosePort(Guid Selected)
        {
            using (var dlg = new PortManager())
            {
                dlg.Caption = "Ports";
                dlg.Selected = Selected;
                if (SeltaTro.Forms.PopupDlg.ShowPanel(dlg) == DialogResult.OK)
                {
                    return SeltaTro.Template.Application.ZendaliaApplication.Session.FindRecord("Ports", "Oid", dlg.Selected);
                }
                return null;
            }
        }

        /// <summary>
        /// Keeps Selected in step with the list; an index of -1 leaves the previous Oid in place.
        /// </summary>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (listBox1.SelectedIndex < 0)
                {
                    return;
                }
                DataRow row = items.Rows[listBox1.SelectedIndex];
                this.Selected = (Guid)row["Oid"];
            }
            catch (Exception ex)
            {
                SeltaTro.Forms.ErrorDialog.ShowException(ex);
            }
        }
    }
}

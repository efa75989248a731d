/*
 * Shows a popup list of the names in the Sequences table and lets the user add, edit or delete
 * entries through image buttons, reporting failures in error dialogs. Add and edit open a
 * SequenceEditor, write the result with parameterized SQL through the application session, then
 * reload the list. The Selected property is the shared state: the list handler keeps it in step
 * with the selection, add and edit set it to the saved name, and RefreshSequences selects it again
 * after reloading. ChooseSequence shows the panel and, on OK, returns the row for the final
 * Selected name.
 */
using System;
using SeltaTro.Controls;
using SeltaTro.Forms;
using SeltaTro.Template.Application;
using SeltaTro.Template.Forms;
using System.Data;

namespace SeltaTro.Template.Admin
{
    public partial class SequenceManager : PopupPanel
    {
        /// <summary>
        /// Name of the chosen macro, or empty when nothing is selected; RefreshSequences and
        /// ChooseSequence both read it.
        /// </summary>
        public String Selected
        {
            get;
            set;
        }


        public SequenceManager()
        {
            InitializeComponent();
        }

        private void pictureBox4_Click(object sender, EventArgs e)
        {
            try
            {
                if (listBox1.SelectedIndex < 0)
                {
                    ErrorDialog.ShowError("Please select a macro first.");
                    return;
                }

                using (SequenceEditor frm = new SequenceEditor())
                {
                    frm.SequenceName = listBox1.Text;

                    // The row is found again by name, so a name that has left the table since the
                    // list loaded gives null and stops here.
                    DataRow row = ZendaliaApplication.Session.FindRecord("Sequences", "Name", listBox1.Text);

                    if (row == null)
                    {
                        ErrorDialog.ShowError("Macro not found");
                        return;
                    }

                    frm.SequenceId = (Guid)row["Oid"];

                    // Template and Table may be null in the table; the editor gets Guid.Empty for
                    // them, because casting DBNull to Guid would throw.
                    if (row.IsNull("Template"))
                        frm.TemplateId = Guid.Empty;
                    else
                        frm.TemplateId = (Guid)row["Template"];

                    if (row.IsNull("Table"))
                        frm.TableId = Guid.Empty;
                    else
                        frm.TableId = (Guid)row["Table"];

                    if (PopupDlg.ShowPanel(frm) == System.Windows.Forms.DialogResult.OK)
                    {
                        // Set before the refresh so the entry is selected again under its new name
                        // after reloading.
                        Selected = frm.SequenceName;

                        String SQL = "UPDATE [Sequences] SET [Name]=@Param1, [Table]=@Param2, [Template]=@Param3 WHERE [Oid]=@Param4";

			            // Values bind in order, so @Param1 to @Param4 are the name, table,
			            // template and id; swapping arguments would write wrong columns.
			            ZendaliaApplication.Session.ExecSQL(SQL, frm.SequenceName, frm.TableId, frm.TemplateId, frm.SequenceId);
                    }
				}

                // Runs even when the editor is cancelled, so the list is always reloaded.
                RefreshSequences();
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        private void pictureBox3_Click(object sender, EventArgs e)
        {
            try
            {
                ErrorDialog.ShowError("Clone macro is not implemented.");
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        private void pictureBox2_Click(object sender, EventArgs e)
        {
            try
            {
                if (listBox1.SelectedIndex < 0)
                {
                    ErrorDialog.ShowError("Please select a macro first.");
                    return;
                }
                string Message = string.Format("Permanently delete '{0}'?", listBox1.Text);
                // Only an exact "No" answer aborts; any other return value goes on to delete.
                if (frmDialog.Instance.ShowMessage("Delete Macro", Message, "Yes", "No") == "No")
                {
                    return;
                }


                ZendaliaApplication.DeleteSequence(listBox1.Text);

                RefreshSequences();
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
                using (SequenceEditor frm = new SequenceEditor())
                {
                    String Name = String.Empty;

                    if (frmDialog.Instance.GetStringValue("Macro Name", ref Name) == System.Windows.Forms.DialogResult.Cancel)
						return;

                    // The duplicate check uses case-sensitive string equality against the loaded
                    // names, so "Start" and "start" can both exist.
                    foreach (String S in listBox1.Items)
					{
                        if (S == Name)
						{
                            ErrorDialog.ShowError(String.Format("A macro named '{0}' already exists.", Name));
							return;
						}
					}

                    // The new record gets a fresh Guid and no table or template; nothing is
                    // inserted unless the editor returns OK.
                    frm.SequenceId = Guid.NewGuid();
                    frm.SequenceName = Name;
                    frm.TableId = Guid.Empty;
                    frm.TemplateId = Guid.Empty;

					if (PopupDlg.ShowPanel(frm) == System.Windows.Forms.DialogResult.OK)
					{
                        Selected = frm.SequenceName;

                        String SQL = "INSERT INTO [Sequences] ([Oid], [Name], [Table], [Template]) VALUES (@Param1, @Param2, @Param3, @Param4)";

						ZendaliaApplication.Session.ExecSQL(SQL, frm.SequenceId, frm.SequenceName, frm.TableId, frm.TemplateId);
					}
				}

                RefreshSequences();
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this one shows only the exception message.
                ErrorDialog.ShowError(ex.Message);
            }
        }

        private void SequenceManager_OnShown()
        {
            // Reloads each time the panel is shown, so the list matches the table.
            RefreshSequences();
        }

        private void RefreshSequences()
        {
            listBox1.Items.Clear();

            // Rows with a null Name are left out, and the rest are listed in name order.
            foreach (DataRow Row in ZendaliaApplication.Session.GetRecords("SELECT * FROM [Sequences] WHERE [Name] IS NOT NULL ORDER BY [Name]").Rows)
            {
                listBox1.Items.Add(Row["Name"].ToString());
            }

            // If Selected is not in the reloaded list, IndexOf gives -1 and no entry is selected.
            if (!String.IsNullOrEmpty(Selected))
                listBox1.SelectedIndex = listBox1.Items.IndexOf(Selected);
        }

        /// <summary>
        /// Preselects the given name and returns the matching row on OK; cancel or any exception
        /// returns null.
        /// </summary>
        public static DataRow ChooseSequence(String Selected)
        {
            try
            {
                using (SequenceManager frm = new SequenceManager())
                {
                    frm.Caption = "Macros";
                    frm.Selected = Selected;
                    if (PopupDlg.ShowPanel(frm) == System.Windows.Forms.DialogResult.OK)
                    {
                        return ZendaliaApplication.Session.FindRecord("Sequences", "Name", frm.Selected);
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
                return null;
            }
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index -1 means no selection, so Selected becomes empty rather than keeping a stale
            // name.
            if (listBox1.SelectedIndex < 0)
            {
                Selected = String.Empty;
                return;
            }

            Selected = listBox1.Text;
        }
    }
}

/*
 * Admin panel that lists the available applications and lets the user create, clone, delete and
 * edit them through four image buttons beside the list. Each action takes the list's current text
 * as the application name, asks through the shared dialog for a confirmation or a name, calls the
 * matching ZendaliaApplication method and then rebuilds the list with RefreshApplicationList. The
 * list is also rebuilt each time the panel is shown. The startup name kept by AppPicker is
 * preselected, cannot be deleted and is reopened after legacy editing.
 */
using System;
using System.Windows.Forms;

using System.IO;


namespace SeltaTro.Template.Admin
{
    public partial class AppManager : SeltaTro.Controls.AdminPanel
    {
        public AppManager()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the list from the paths returned by GetApplications, reducing each to a bare
        /// name, then reselects the startup application. If that name is not in the list, IndexOf
        /// gives -1 and the selection is cleared. BeginUpdate and EndUpdate stop the list
        /// repainting for each added item, and the finally block makes sure painting resumes even
        /// if enumeration throws.
        /// </summary>
        private void RefreshApplicationList()
        {
            try
            {
                listBox1.BeginUpdate();

                listBox1.Items.Clear();

                foreach (string station in Application.ZendaliaApplication.GetApplications())
                {
                    // ChangeExtension with an empty extension leaves a trailing dot, which Trim
                    // removes. For example, "C:\Apps\STANDARD TRUCK.xml" becomes "STANDARD TRUCK".
                    string filename = Path.ChangeExtension(Path.GetFileName(station), "").Trim(new char[] { '.' });

                    listBox1.Items.Add(filename);
                }

                listBox1.SelectedIndex = listBox1.Items.IndexOf(AppPicker.StartApplication);
            }
            finally
            {
                listBox1.EndUpdate();
            }
        }

        /// <summary>
        /// Creates a new application. It asks for a name, refuses one already in the list, then
        /// opens the application under that name and refreshes the list so it appears. Cancel
        /// changes nothing. The duplicate test is an exact, case-sensitive match against the
        /// displayed names.
        /// </summary>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            try
            {
                string name = string.Empty;
                if (Forms.frmDialog.Instance.GetStringValue("Application Name", ref name) == DialogResult.OK)
                {
                    foreach (string app in listBox1.Items)
                    {
                        if (app == name)
                        {
                            SeltaTro.Forms.ErrorDialog.ShowError(string.Format("There is already an application named '{0}'", name));
                            return;
                        }
                    }

                    Application.ZendaliaApplication.OpenApplication(name);
                    RefreshApplicationList();
                }
            }
            catch (Exception ex)
            { SeltaTro.Forms.ErrorDialog.ShowException(ex); }
        }

        private void AppManager_OnShown()
        {
            RefreshApplicationList();
        }

        private void pictureBox3_Click(object sender, EventArgs e)
        {
            try
            {
                if (listBox1.SelectedIndex < 0)
                {
                    SeltaTro.Forms.ErrorDialog.ShowError("Please select an application first");
                    return;
                }

                string source = listBox1.Text;
                string message = string.Format("Make a clone of '{0}'?", source);

                // Only an answer of exactly "No" aborts; any other returned string goes on to the
                // name prompt.
                if (SeltaTro.Template.Forms.frmDialog.Instance.ShowMessage("Clone Application", message, new string[] { "Yes", "No" }) == "No")
                {
                    return;
                }

                string name = string.Empty;
                // An empty name is handled like Cancel here: nothing is cloned, but the list is
                // still refreshed below.
                if (Forms.frmDialog.Instance.GetStringValue("Application Name", ref name) == DialogResult.OK && !string.IsNullOrEmpty(name))
                {
                    foreach (string app in listBox1.Items)
                    {
                        if (app == name)
                        {
                            SeltaTro.Forms.ErrorDialog.ShowError(string.Format("There is already an application named '{0}'", name));
                            return;
                        }
                    }

                    Application.ZendaliaApplication.CloneApplication(source, name);
                }

                RefreshApplicationList();
            }
            catch (Exception ex)
            { SeltaTro.Forms.ErrorDialog.ShowException(ex); }
        }

        private void pictureBox2_Click(object sender, EventArgs e)
        {
            try
            {
                if (listBox1.SelectedIndex < 0)
                {
                    SeltaTro.Forms.ErrorDialog.ShowError("Please select an application first");
                    return;
                }

                string name = listBox1.Text;

                // The name is compared as an exact string with the stored startup name, and a
                // match stops before the confirmation is shown.
                if (name == AppPicker.StartApplication)
                {
                    SeltaTro.Forms.ErrorDialog.ShowError("You cannot delete the startup application.");
                    return;
                }

                string message = string.Format("Permanently delete '{0}'?", name);
                if (SeltaTro.Template.Forms.frmDialog.Instance.ShowMessage("Delete Application", message, new string[] { "Yes", "No" }) == "No")
                {
                    return;
                }

                Application.ZendaliaApplication.DeleteApplication(name);
                RefreshApplicationList();
            }
            catch (Exception ex)
            { SeltaTro.Forms.ErrorDialog.ShowException(ex); }
        }

        private void pictureBox4_Click(object sender, EventArgs e)
        {
            try
            {
                if (listBox1.SelectedIndex < 0)
                {
                    SeltaTro.Forms.ErrorDialog.ShowError("Please select an application first");
                    return;
                }


                // The new builder loads the selected application into a separate window and does
                // not wait for it, so the list is not refreshed on this path.
                if (System.Windows.Forms.MessageBox.Show("Use the new builder?", "Application Builder", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                {
                    Aurora.Desktop.ApplicationBuilder builder = new Aurora.Desktop.ApplicationBuilder();
                    builder.LoadApplication(listBox1.Text);
                    builder.Show();
                }
                else
                {
                    // The legacy editor works on the open application, so the selected one is
                    // opened first unless its name matches the startup name. After the editor
                    // closes, the startup application is reopened if a different one is current.
                    if (listBox1.Text != AppPicker.StartApplication)
                    {
                        Application.ZendaliaApplication.OpenApplication(listBox1.Text);
                    }

                    using (AppEditor editor = new AppEditor())
                    {
                        editor.AppName = listBox1.Text;
                        SeltaTro.Forms.PopupDlg.ShowPanel(editor);
                    }

                    if (Application.ZendaliaApplication.Name != AppPicker.StartApplication)
                    {
                        Application.ZendaliaApplication.OpenApplication(AppPicker.StartApplication);
                    }

                    RefreshApplicationList();
                }
            }
            catch (Exception ex)
            { SeltaTro.Forms.ErrorDialog.ShowException(ex); }
        }

    }
}

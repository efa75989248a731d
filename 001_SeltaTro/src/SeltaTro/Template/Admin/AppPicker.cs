/*
 * Panel for choosing the startup application, whose name is kept in local settings under
 * "Application"/"Start" with "STANDARD TRUCK" as the default. When shown, it lists the
 * applications and preselects the stored name. On save, it stores the selected name and either
 * loads that application's saved config or writes default database settings for it.
 */
using System;
using System.IO;

namespace SeltaTro.Template.Admin
{
    public partial class AppPicker : SeltaTro.Controls.AdminPanel
    {
        public static string StartApplication
        {
            get { return SeltaTro.Utility.LocalSettings.ReadString("Application", "Start", "STANDARD TRUCK"); }
            set { SeltaTro.Utility.LocalSettings.WriteString("Application", "Start", value); }
        }

        public AppPicker()
        {
            InitializeComponent();
        }

        private void RefreshApplicationList()
        {
            try
            {
                listBox1.BeginUpdate();

                listBox1.Items.Clear();

                foreach (string station in Application.ZendaliaApplication.GetApplications())
                {
                    string filename = Path.ChangeExtension(Path.GetFileName(station), "").Trim(new char[] { '.' });

                    listBox1.Items.Add(filename);
                }
            }
            finally
            {
                listBox1.EndUpdate();
            }
        }

        private void AppPicker_OnShown()
        {
            RefreshApplicationList();

            listBox1.SelectedIndex = listBox1.Items.IndexOf(AppPicker.StartApplication);
        }

        private void AppPicker_OnSave()
        {
            // With nothing selected, saving does nothing.
            if (listBox1.SelectedIndex >= 0)
            {
                // This must run before the setter below, so it receives the previous startup name.
                SeltaTro.Utility.LocalSettings.SaveConfig(StartApplication);

                StartApplication = listBox1.Text;

                // Configs are looked up in ExternFolder by application name, for example "STANDARD
                // TRUCK.config". When none exists, a SQL CE provider with catalog "STANDARD
                // TRUCK.sdf", empty credentials, port 0 and no data source is written and saved
                // under the new name.
                if (!File.Exists(Path.Combine(Garvevo.ScaleManager.ExternFolder, Path.ChangeExtension(listBox1.Text, ".config"))))
                {
                    SeltaTro.Utility.LocalSettings.WriteString("Database", "Catalog", Path.ChangeExtension(listBox1.Text, ".sdf"));
                    SeltaTro.Utility.LocalSettings.WriteString("Database", "Password", string.Empty);
                    SeltaTro.Utility.LocalSettings.WriteString("Database", "Port", "0");
                    SeltaTro.Utility.LocalSettings.WriteString("Database", "DataSource", "");
                    SeltaTro.Utility.LocalSettings.WriteString("Database", "User", String.Empty);
                    SeltaTro.Utility.LocalSettings.WriteInt("Database", "Provider", (int)SeltaTro.Data.Session.Providers.SQLCe);
                    SeltaTro.Utility.LocalSettings.SaveConfig(listBox1.Text);
                }
                else
                {
                    SeltaTro.Utility.LocalSettings.LoadFromConfig(listBox1.Text);
                    System.Diagnostics.Trace.WriteLine(SeltaTro.DataControls.DbSettings.Catalog);

                }
                SeltaTro.Utility.LocalSettings.SaveConfig();
            }
        }
    }
}

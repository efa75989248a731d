using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using SeltaTro.Controls;
using SeltaTro.Template.Forms;
using SeltaTro.Utility;
using Unattended;

namespace SeltaTro.Template.Admin
{
    /// <summary>
    /// Admin panel for the kiosk server link, kept in the "Unattended" section of the local
    /// settings. An empty Server means the kiosk runs its own application.
    /// </summary>
    public class UnattendedSettings : AdminPanel
    {
        public static string Server
        {
            get { return LocalSettings.ReadString("Unattended", "Server", string.Empty); }
        }

        public static int Port
        {
            get { return LocalSettings.ReadInt("Unattended", "Port", 8185); }
            set { LocalSettings.WriteInt("Unattended", "Port", value); }
        }

        public static string Station
        {
            get { return LocalSettings.ReadString("Unattended", "Station", "Default"); }
            set { LocalSettings.WriteString("Unattended", "Station", value); }
        }

        private Button btnServer;
        private Button btnPort;
        private Button btnStation;

        public UnattendedSettings()
        {
            Caption = "Unattended";
            GroupName = "Unattended";
            btnServer = AddSetting("Server", 0, btnServer_Click);
            btnPort = AddSetting("Port", 1, btnPort_Click);
            btnStation = AddSetting("Station", 2, btnStation_Click);
            OnShown += UnattendedSettings_OnShown;
            OnSave += UnattendedSettings_OnSave;
        }

        private Button AddSetting(string Caption, int Row, EventHandler Click)
        {
            Label3D label = new Label3D();
            label.Font = new Font("Arial", 12F, FontStyle.Bold);
            label.Location = new Point(3, 3 + Row * 80);
            label.Size = new Size(183, 30);
            label.Text = Caption;
            label.TextPosition = TextAlignment.CenterLeft;
            label.TextStyle = TextStyle.Flat;

            Button button = new Button();
            button.BackColor = Color.Silver;
            button.Font = new Font("Arial", 12F, FontStyle.Bold);
            button.Location = new Point(3, 36 + Row * 80);
            button.Size = new Size(300, 42);
            button.Click += Click;

            Controls.Add(label);
            Controls.Add(button);
            return button;
        }

        private void UnattendedSettings_OnShown()
        {
            btnServer.Text = Server;
            btnPort.Text = Port.ToString();
            btnStation.Text = Station;
        }

        private void UnattendedSettings_OnSave()
        {
            LocalSettings.WriteString("Unattended", "Server", btnServer.Text);
            Port = Convert.ToInt32(btnPort.Text);
            Station = btnStation.Text;
        }

        private void btnServer_Click(object sender, EventArgs e)
        {
            string value = btnServer.Text;
            if (frmDialog.Instance.GetStringValue("Server", ref value) == DialogResult.OK)
            {
                btnServer.Text = value;
            }
        }

        private void btnPort_Click(object sender, EventArgs e)
        {
            double value = Convert.ToDouble(btnPort.Text);
            if (frmDialog.Instance.GetNumericValue("Port", ref value) == DialogResult.OK)
            {
                btnPort.Text = ((int)value).ToString();
            }
        }

        /// <summary>
        /// Offers the server's stations; when the server can't be reached the name is typed.
        /// </summary>
        private void btnStation_Click(object sender, EventArgs e)
        {
            string[] stations = null;
            Client client = new Client() { Host = btnServer.Text, Port = Convert.ToInt32(btnPort.Text), Station = btnStation.Text };
            try
            {
                client.Login();
                stations = client.GetStationList();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
            finally
            {
                client.Logout();
            }

            string value = btnStation.Text;
            if (stations == null)
            {
                if (frmDialog.Instance.GetStringValue("Station", ref value) == DialogResult.OK)
                {
                    btnStation.Text = value;
                }
                return;
            }

            using (DataTable table = new DataTable("Stations"))
            {
                table.Columns.Add("Name", typeof(string));
                foreach (string station in stations)
                {
                    table.Rows.Add(station);
                }
                object selected = frmDialog.Instance.ShowGallery(table, "Station", "Name", "Name", value);
                if (selected != null)
                {
                    btnStation.Text = selected.ToString();
                }
            }
        }
    }
}

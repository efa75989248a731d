/*
 * Reads and writes the kiosk's server, port and station in LocalSettings and shows them on three
 * setting buttons. The static properties return the stored values with their defaults, and they
 * can be read without an instance. The panel copies the stored values onto the buttons when it is
 * shown and writes the button texts back on save, so edits stay on the buttons until then. The
 * station button connects with the values currently on the buttons, not the saved ones, to offer
 * the server's station list.
 */
using System;
using System.Data;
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
            // No setter; the server value is written directly in the save handler.
            get { return LocalSettings.ReadString("Unattended", "Server", string.Empty); }
        }

        public static int Port
        {
            // 8185 is returned when no port has been stored.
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
            btnServer = AddSetting("Server", 0, TextSetting_Click);
            btnPort = AddSetting("Port", 1, IntegerSetting_Click);
            btnStation = AddSetting("Station", 2, btnStation_Click);
            OnShown += UnattendedSettings_OnShown;
            OnSave += UnattendedSettings_OnSave;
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
            // The port text must parse as an integer; otherwise Convert.ToInt32 throws, and
            // nothing in this handler catches it.
            Port = Convert.ToInt32(btnPort.Text);
            Station = btnStation.Text;
        }

        /// <summary>
        /// Offers the server's stations; when the server can't be reached the name is typed.
        /// </summary>
        private void btnStation_Click(object sender, EventArgs e)
        {
            string[] stations = null;
            // Built from the button texts, so a changed but unsaved server or port is the one
            // tried. The port is parsed here, before the try block.
            Client client = new Client() { Host = btnServer.Text, Port = Convert.ToInt32(btnPort.Text), Station = btnStation.Text };
            try
            {
                client.Login();
                stations = client.GetStationList();
            }
            catch (Exception ex)
            {
                // Any failure from Login or the list call is only traced; stations stays null and
                // the typed-name fallback below is used.
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
            finally
            {
                // Logout runs even when Login threw.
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
                // The gallery takes a table, so the station names become rows of a one-column
                // table that is both shown and returned by Name.
                table.Columns.Add("Name", typeof(string));
                foreach (string station in stations)
                {
                    table.Rows.Add(station);
                }
                object selected = frmDialog.Instance.ShowGallery(table, "Station", "Name", "Name", value);
                // A null result keeps the current station.
                if (selected != null)
                {
                    btnStation.Text = selected.ToString();
                }
            }
        }
    }
}

/*
 * Builds the administration menu and carries out its items. On the first ShowAdmin call,
 * RegisterItems adds password, reboot and logo items and ScaleManager.Register adds a panel; one
 * AdminDialog is then created and reused on later calls. Every registered item goes to
 * diade_ExecuteAction, which picks the action by the item's caption. The actions open Windows
 * control-panel applets, store passwords in the local settings, restart the machine through the
 * shutdown command, or copy a chosen PNG into the program folder and load it as a logo button
 * image.
 */
using SeltaTro.Garvevo;
using SeltaTro.Controls;
using SeltaTro.Forms;
using SeltaTro.Template.Forms;
using SeltaTro.Utility;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace SeltaTro.Admin
{
    public class Administration
    {
        /// <summary>
        /// Created on the first ShowAdmin call and reused for all later ones.
        /// </summary>
        static AdminDialog dialog;

        static bool Initialized;
        public static void RegisterItems()
        {
            // All items share one handler that tells them apart by caption, so each caption here
            // must match a case label in diade_ExecuteAction exactly or the item reports as not
            // implemented.
            AdminDialog.RegisterCallback("Passwords", "User Password", AdminGroup.Both, Aurora.Properties.Resources.operator2, diade_ExecuteAction);
            AdminDialog.RegisterCallback("Passwords", "Tech Password", AdminGroup.Technician, Aurora.Properties.Resources.administrator, diade_ExecuteAction);
            AdminDialog.RegisterCallback("System", "Reboot", AdminGroup.Both, Aurora.Properties.Resources.reload, diade_ExecuteAction);
            AdminDialog.RegisterCallback("Logos", "Button Down", AdminGroup.Technician, Aurora.Properties.Resources.arrow_down, diade_ExecuteAction);
            AdminDialog.RegisterCallback("Logos", "Button Up", AdminGroup.Technician, Aurora.Properties.Resources.arrow_up, diade_ExecuteAction);
        }

        static void StartShutDown(string param)
        {
            ProcessStartInfo proc = new ProcessStartInfo();
            proc.FileName = "cmd";
            proc.WindowStyle = ProcessWindowStyle.Hidden;
            // Runs through cmd /C with a hidden window; param is appended to the shutdown command
            // line as given.
            proc.Arguments = "/C shutdown " + param;
            Process.Start(proc);
        }

        public static void ShowAdmin(AdminGroup mode)
        {
            try
            {
                if (!Initialized)
                {
                    // Set before registering, so if registration throws, the error is shown once
                    // and registration is not tried again on later calls.
                    Initialized = true;
                    RegisterItems();
                    SeltaTro.Garvevo.ScaleManager.Register();
                }
                if (dialog == null)
                    dialog = new AdminDialog();
                dialog.ShowSettings(mode);
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        static void diade_ExecuteAction(Forms.AdminPageItem item)
        {
            try
            {
                // A caption with no case here falls to the default branch and shows an error
                // instead of throwing.
                switch (item.Caption)
                {
                    case "Date / Time":
                        EditDateTime();
                        break;
                    case "Reboot":
                        Reboot();
                        break;
                    case "Network":
                        EditNetworkSettings();
                        break;
                    case "User Password":
                        EditUserPassword();
                        break;
                    case "Tech Password":
                        EditTechPassword();
                        break;
                    case "Updates":
                        ShowUpdateSettings();
                        break;
                    case "Button Down":
                        LoadLogo("ButtonDown.png");
                        break;
                    case "Button Up":
                        LoadLogo("ButtonUp.png");
                        break;
                    default:
                        ErrorDialog.ShowError(string.Format("Item '{0}' not implemented", item.Caption));
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }
        public static void LoadLogo(string LogoName)
        {
            // The copy always has this fixed name in the program folder, so each new pick replaces
            // the earlier logo file.
            string str = Path.Combine(ScaleManager.ProgramFolder, LogoName);

            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.InitialDirectory = ScaleManager.USBDrive;
                dlg.Filter = "PNG|*.png";
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // Overwrites any existing file; the image put into use is read from the picked
                    // file, not from this copy.
                    File.Copy(dlg.FileName, str, true);
                    // Any name other than ButtonDown.png sets the up image.
                    if (LogoName == "ButtonDown.png")
                    {
                        LogoButton.ButtonDown = LoadImage(dlg.FileName);
                    }
                    else
                    {
                        LogoButton.ButtonUp = LoadImage(dlg.FileName);
                    }
                }
            }
        }
        /// <summary>
        /// A Bitmap built from a stream needs that stream for its whole life, so the decoded image
        /// is copied into a new Bitmap; the temporary image and the stream are then closed, and the
        /// file is left unlocked.
        /// </summary>
        static Bitmap LoadImage(string Filename)
        {
            using (FileStream fstream = new FileStream(Filename,
                                   FileMode.Open,
                                   FileAccess.Read))
            {
                using (Bitmap tmp = new Bitmap(fstream))
                    return new Bitmap(tmp);
            }
        }
        public static void EditUserPassword()
        {
            // A null or empty result keeps the stored password unchanged.
            string password = PasswordDialog.GetPassword();
            if (!string.IsNullOrEmpty(password))
                LocalSettings.WriteString("Passwords", "User", password);
        }
        public static void ShowUpdateSettings()
        {
        }
        public static void EditTechPassword()
        {
            string password = PasswordDialog.GetPassword();
            if (!string.IsNullOrEmpty(password))
                LocalSettings.WriteString("Passwords", "Tech", password);
        }
        public static void EditDateTime()
        {
            Process proc = new Process();
            try
            {
                string path = Path.Combine(Environment.SystemDirectory, "control.exe");
                // Opens the Date and Time control-panel applet and blocks until it closes.
                proc.StartInfo = new ProcessStartInfo(path, "/name Microsoft.DateAndTime");
                proc.Start();
                proc.WaitForExit();
                // Drops cached culture and time zone data, so later date formatting and local time
                // conversions use the settings just changed.
                CultureInfo.CurrentCulture.ClearCachedData();
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
            finally
            {
                // Disposed on both paths, including when the applet fails to start.
                proc.Dispose();
            }
        }
        public static void EditNetworkSettings()
        {
            Process proc = new Process();
            try
            {
                string path = Path.Combine(Environment.SystemDirectory, "control.exe");
                proc.StartInfo = new ProcessStartInfo(path, "/name Microsoft.NetworkAndSharingCenter");
                proc.Start();
                proc.WaitForExit();
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
            finally
            {
                proc.Dispose();
            }
        }
        public static void Reboot()
        {
            try
            {
                // -f closes running programs without asking, -r restarts instead of powering off,
                // and -t 5 waits five seconds; a failure to start cmd is shown, not thrown.
                StartShutDown("-f -r -t 5");
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

    }
}

/*
 * Hosts the main operator screen: a top panel with overlapping scale, simulator and logo views, a
 * gallery menu, and a bottom status label. In local mode the menu is built from the application's
 * Menu table, and clicking an item runs the linked sequence. When UnattendedSettings.Server is
 * set, a server client supplies the menu through ShowMenu, and each click is reported back with
 * CompleteStep. Start and Stop bring up and tear down the card reader, the timers, the server
 * connection and the scale views. While running, a 2 second watchdog keeps the server connection
 * alive, and timer1 copies the FRONT_LABEL variable into the status label.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using SeltaTro;
using SeltaTro.Garvevo;
using SeltaTro.Scales;
using SeltaTro.Utility;
using SeltaTro.Template.Code;
using SeltaTro.Template.Forms;
using SeltaTro.Template.Admin;
using SeltaTro.Template.Application;
using SeltaTro.Forms;
using SeltaTro.Serial;
using SeltaTro.Controls;
using Unattended;
using GalleryItem = SeltaTro.Controls.GalleryItem;

namespace zendalia.Panels
{
    /// <summary>
    /// The main screen control; it also exposes admin callbacks for copying application database
    /// files to and from the USB drive.
    /// </summary>
    public class ucMain : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Set in the constructor, so Instance refers to the most recently constructed ucMain.
        /// </summary>
        private static ucMain _Instance = null;
        public static ucMain Instance => _Instance;
        /// <summary>
        /// Raised only in local mode, before the clicked item's sequence is run.
        /// </summary>
        public delegate void ButtonClickDelegate(GalleryItem item);
        public event ButtonClickDelegate OnButtonClick;
        /// <summary>
        /// Polls every 2000 ms. It is enabled in the constructor, turned off by Stop and turned
        /// back on in Start's finally block.
        /// </summary>
        private Timer watchdog;
        private CardReader cardReader1;
        private Client unattended = new Client();
        /// <summary>
        /// True while StartUnattended is logging in. It stops re-entry and keeps the watchdog from
        /// pinging a half-open connection.
        /// </summary>
        private bool connecting = false;
        private ScaleControl scale;
        private ucSimulator simulator;
        private PictureBox logo;
        /// <summary>
        /// Non-null only while ExecSequence is running; cardReader1_OnCardScanned ignores scans
        /// while it is set.
        /// </summary>
        private Sequence CurrentSequence = null;

        private Dictionary<string, object> Entries = new Dictionary<string, object>();
        public bool LocalScale => true;
        private System.ComponentModel.IContainer components = null;
        private Panel pnlTop;
        private Panel panel1;

        /// <summary>
        /// Only the setter repaints the gallery. ClearItems, AddItem and direct list changes do
        /// not, so callers must call PopulateGallery afterwards.
        /// </summary>
        public List<GalleryItem> Items { get => _Items; set { _Items = value; ucMainMenu1.PopulateGallery(_Items); } }
        private List<GalleryItem> _Items = new List<GalleryItem>();
        private zendalia.Panels.ucMainMenu ucMainMenu1;
        private Timer timer1;
        private SeltaTro.Controls.Label3D label3D1;
        private SeltaTro.Controls.LogoButton logoButton1;
        private Panel panel2;

        public bool Started { get; set; }

        /// <summary>
        /// The result is copied from the decoded bitmap, so it stays valid after the memory stream
        /// and the temporary bitmap are disposed.
        /// </summary>
        public Image byteArrayToImage(byte[] byteArrayIn)
        {
            using(MemoryStream ms = new MemoryStream(byteArrayIn))
            using (Bitmap Loaded = new Bitmap(ms))
            {
                return new Bitmap(Loaded);
            }
        }
        /// <summary>
        /// Marshals with BeginInvoke, so a call from another thread returns before the menu is
        /// rebuilt.
        /// </summary>
        public void MainMenu()
        {
            if(InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(MainMenu));
                return;
            }
                    // Disposes the current item images before the list is refilled.
                    ClearItems();
                    string Caption = string.Empty;
                    Image Icon = null;

            // Rows with a null IsEnabled count as enabled, and the [Index] column fixes the
            // gallery order.
            foreach (DataRow Row in ZendaliaApplication.Session.GetRecords("SELECT * FROM [Menu] WHERE [IsEnabled]=1 OR [IsEnabled] IS NULL ORDER BY [Index]").Rows)
            {
                // Rows missing either a caption or a sequence are skipped entirely.
                if (!Row.IsNull("Caption") && !Row.IsNull("Sequence"))
                {
                    Caption = Row["Caption"].ToString();
                    Icon = null;
                    if (!Row.IsNull("Icon"))
                    {
                        Icon = byteArrayToImage((byte[])Row["Icon"]);
                    }
                    // The raw Sequence value is kept as the item's Value; ucMainMenu1_ItemClicked
                    // later casts it to Guid. A null Icon makes AddItem look for an icon file
                    // named after the caption.
                    AddItem(Caption, Row["Sequence"], Icon);
                }
            }
            ucMainMenu1.PopulateGallery(Items);
        }

        /// <summary>
        /// Both callbacks route to diade_ExecuteAction, which tells them apart by the clicked
        /// item's caption.
        /// </summary>
        protected virtual void RegisterAdmin()
        {
            AdminDialog.RegisterPanel("Application", "Manager", AdminGroup.Secret, null, typeof(AppManager));
            AdminDialog.RegisterPanel("Application", "Startup", AdminGroup.Both, null, typeof(AppPicker));
            AdminDialog.RegisterPanel("ScaleSoft", "Unattended", AdminGroup.Both, null, typeof(UnattendedSettings));
            AdminDialog.RegisterCallback("Application", "Export", AdminGroup.Both, null, diade_ExecuteAction);
            AdminDialog.RegisterCallback("Application", "Import", AdminGroup.Both, null, diade_ExecuteAction);
        }

        public ucMain()
        {
            // UI construction and card reader setup are in separate try blocks, so a failure in
            // the first still lets the card reader be created.
            try
            {
                _Instance = this;
                InitializeComponent();
                watchdog = new Timer();
                watchdog.Interval = 2000;
                watchdog.Tick += watchdog_Tick;
                watchdog.Enabled = true;
                RegisterAdmin();
                Started = false;
                Sequence.OnMenuItemCHange += Sequence_OnMenuItemCHange;
                // The scale, the simulator and the logo all fill pnlTop; z-order (BringToFront)
                // decides which one is visible.
                scale = new ScaleControl();
                pnlTop.Controls.Add(scale);
                scale.Parent = pnlTop;
                scale.Dock = DockStyle.Fill;
                scale.Visible = true;
                scale.OnScaleChanged += scale_OnScaleChanged;

                simulator = new ucSimulator();
                pnlTop.Controls.Add(simulator);
                simulator.Parent = pnlTop;
                simulator.Dock = DockStyle.Fill;
                simulator.Visible = true;
                // Both the real scale and the simulator report scale changes through the same
                // handler.
                simulator.OnScaleChanged += scale_OnScaleChanged;

                logo = new PictureBox();
                pnlTop.Controls.Add(logo);
                logo.Parent = pnlTop;
                logo.Dock = DockStyle.Fill;
                logo.Visible = true;

                simulator.BringToFront();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
            try
            {
                // These settings are placeholders; StartCardReader overwrites them from
                // LocalSettings when Start runs. With Port 0 the reader is not opened.
                cardReader1 = new CardReader();

                cardReader1.Baud = SeltaTro.Serial.UniPort.BaudRate.br300;
                cardReader1.DataBits = SeltaTro.Serial.UniPort.DataWidth.db7;
                cardReader1.Host = null;
                cardReader1.InvokeThrough = null;
                cardReader1.Listen = false;
                cardReader1.Mode = SeltaTro.Serial.UniPort.PortMode.COM;
                cardReader1.Model = CardReaderModel.Chinese;
                cardReader1.Parity = SeltaTro.Serial.Parity.none;
                cardReader1.Port = 0;
                cardReader1.ServerPort = 0;

                cardReader1.OnCardScanned += new CardReader.CardScanned(cardReader1_OnCardScanned);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Does nothing in local mode (no server configured) or while a login is in progress.
        /// </summary>
        private void watchdog_Tick(object sender, EventArgs e)
        {
            try
            {
                if(!string.IsNullOrEmpty(UnattendedSettings.Server) && !connecting)
                {
                    if(unattended.Connected)
                    {
                        // A failed ping clears the menu, shows SCALE OFFLINE and logs out. On the
                        // next tick Connected is false, so StartUnattended tries again.
                        if(!unattended.Ping())
                        {
                            ucMainMenu1.ClearItems();
                            ZendaliaApplication.SetValue("FRONT_LABEL", "SCALE OFFLINE");
                            unattended.Logout();
                        }
                    }
                    else
                    {
                        StartUnattended();
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// The item number and enabled flag are ignored; any change rebuilds the whole menu from
        /// the database.
        /// </summary>
        private void Sequence_OnMenuItemCHange(int Item, bool Enabled)
        {
            try
            {
                MainMenu();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Stores the name first through the static ScaleName property, then puts the simulator on
        /// top and restarts it with that name.
        /// </summary>
        private void SelectScale(string Scale)
        {
            try
            {
                Trace.WriteLine(string.Format("Scale '{0}' selected", Scale));
                ScaleName = Scale;
                simulator.BringToFront();
                simulator.ScaleName = Scale;
                simulator.Start();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }
        private void scale_OnScaleChanged(string Scale)
        {
            try
            {
                // A change to the name that is already stored does nothing, so repeated
                // notifications do not restart the simulator.
                if (Scale != ScaleName)
                {
                    SelectScale(Scale);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }
        private void diade_ExecuteAction(AdminPageItem item)
        {
            try
            {
                // Dispatches on the caption of the registered admin item; any caption other than
                // Export or Import gets a not-implemented message.
                switch (item.Caption)
                {
                    case "Export":
                        ExportTemplate();
                        break;
                    case "Import":
                        ImportTemplate();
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

        private void ExportTemplate()
        {
            string[] Files = ZendaliaApplication.GetApplications();

            using (DataTable Apps = new DataTable())
            {
                Apps.Columns.Add("Caption", typeof(string));
                Apps.Columns.Add("Filename", typeof(string));
                foreach (string Each in Files)
                {
                    // Strips the folder and extension to get the caption. For example,
                    // C:\Apps\Bakery.sdf becomes Bakery.sdf, ChangeExtension with an empty
                    // extension gives "Bakery.", and the Trim leaves "Bakery". Leading dots are
                    // trimmed too.
                    string Name = Path.ChangeExtension(Path.GetFileName(Each), "").Trim(new char[] { '.' });
                    Apps.Rows.Add(new object[] { Name, Each });
                }
                // Returns the chosen row's Filename value, or null if the user cancels.
                object Result = frmDialog.Instance.ShowGallery(Apps, "Application", "Caption", "Filename");
                if (Result == null)
                    return;

                string SourceName = (string)Result;
                // The copy keeps the source file name and goes to the root of the USB drive.
                string TargetPath = Path.Combine(SeltaTro.Garvevo.ScaleManager.USBDrive, Path.GetFileName(SourceName));
                CloneApplication(SourceName, TargetPath);
            }
        }

        /// <summary>
        /// Copies a database file while the running application is closed, then always reopens the
        /// application named by ZendaliaApplication.Name, not the copy. Errors are shown to the
        /// user and not rethrown.
        /// </summary>
        public static void CloneApplication(string Name, string Clone)
        {
            try
            {
                // The running application is closed before copying and reopened in finally. That
                // reopen also happens when the user declines the overwrite or the copy throws.
                ZendaliaApplication.CloseApplication();
                if (File.Exists(Clone))
                {
                    if (frmDialog.Instance.ShowMessage("Please confirm", "Overwrite the existing file?", new string[] { "Yes", "No" }) == "Yes")
                    {
                        // The existing target is deleted first, so File.Copy, which does not
                        // overwrite, can succeed.
                        File.Delete(Clone);
                    }
                    else
                    {
                        return;
                    }
                }
                File.Copy(Name, Clone);
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
            finally
            {
                ZendaliaApplication.OpenApplication(ZendaliaApplication.Name);
            }
        }

        private void ImportTemplate()
        {
            using (OpenFileDialog Dialog = new OpenFileDialog())
            {
                // Only .sdf files are offered. The chosen file is copied into ApplicationFolder
                // under the same name, replacing an existing one only if the user confirms.
                Dialog.InitialDirectory = SeltaTro.Garvevo.ScaleManager.USBDrive;
                Dialog.Filter = "Application|*.sdf";
                if(Dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string TargetPath = Path.Combine(ZendaliaApplication.ApplicationFolder, Path.GetFileName(Dialog.FileName));
                    CloneApplication(Dialog.FileName, TargetPath);
                }
            }
        }
        private void LoadLogo()
        {
            try
            {
                // The logo is raised even when banner.jpg is absent, in which case any previously
                // loaded image stays.
                logo.BringToFront();

                string Path = System.IO.Path.Combine(ScaleManager.ExternFolder, "banner.jpg");
                if(File.Exists(Path))
                {
                    logo.Image = new Bitmap(Path);
                }
            }
            catch(Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Stored in LocalSettings under Scale/Selected. A missing value or one that
        /// ScaleManager.IsValidName rejects reads back as "A".
        /// </summary>
        public static string ScaleName
        {
            get
            {
                string Value = LocalSettings.ReadString("Scale", "Selected", "A");
                if (ScaleManager.IsValidName(Value))
                {
                    return Value;
                }
                return "A";
            }
            set
            {
                LocalSettings.WriteString("Scale", "Selected", value);
            }
        }

        public void Start()
        {
            try
            {
                // Invoke, unlike MainMenu's BeginInvoke, blocks the caller until start-up has
                // finished on the UI thread.
                if (InvokeRequired)
                {
                    Invoke(new MethodInvoker(Start));
                    return;
                }

                ucMainMenu1.ClearItems();
                label3D1.Text = "LOADING...";
                // Forces the LOADING text to paint now, because the steps below run on the UI
                // thread and block painting.
                Refresh();
                // Local mode starts the application picked in AppPicker and builds the menu from
                // the database. Unattended mode starts the fixed "ScaleSoft Unattended"
                // application and waits for the server to send a menu through ShowMenu.
                if(string.IsNullOrEmpty(UnattendedSettings.Server))
                {
                    ZendaliaApplication.StartApplication(AppPicker.StartApplication);
                    MainMenu();
                }
                else
                {
                    ZendaliaApplication.StartApplication("ScaleSoft Unattended");
                    StartUnattended();
                }

                StartCardReader(cardReader1);

                SelectScale(ScaleName);
                // Started becomes true only if every step above succeeded.
                Started = true;
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
            finally
            {
                // Runs even after a failure, so the label refresh and the watchdog resume in every
                // case. The 1000 ms interval replaces the 250 ms set in InitializeComponent.
                timer1.Interval = 1000;
                timer1.Enabled = true;
                watchdog.Enabled = true;
            }
        }

        /// <summary>
        /// async void, so callers do not wait. The flag is cleared after the await, and a repeated
        /// call before then returns at once.
        /// </summary>
        public async void StartUnattended()
        {
            if (connecting) return;
            connecting = true;
            label3D1.Text = "CONNECTING";
            // The login runs on a worker thread so the UI does not freeze. Any exception logs out
            // instead of propagating, and Connected stays false for the watchdog to retry.
            await Task.Run(() => {
                try
                {
                    // Missing station and port values get defaults, and those defaults are written
                    // back to UnattendedSettings.
                    if (string.IsNullOrEmpty(UnattendedSettings.Station))
                    {
                        UnattendedSettings.Station = "Default";
                    }
                    if( UnattendedSettings.Port <= 0)
                    {
                        UnattendedSettings.Port = 8185;
                    }
                    unattended.Host = UnattendedSettings.Server;
                    unattended.Port = UnattendedSettings.Port;
                    unattended.Station = UnattendedSettings.Station;
                    unattended.Login();
                }
                catch
                {
                    unattended.Logout();
                }
            });

            connecting = false;
        }

        public void StopUnattended()
        {
            try
            {
                unattended.Logout();
            }
            catch(Exception e)
            {
                ErrorDialog.ShowException(e);
            }
        }

        public void Stop()
        {
            try
            {
                // Runs synchronously on the UI thread, like Start.
                if(InvokeRequired)
                {
                    Invoke(new MethodInvoker(Stop));
                    return;
                }
                // The timers are stopped first so the watchdog cannot reconnect while the server
                // session is being closed. If any step throws, the remaining steps are skipped and
                // Started stays true.
                timer1.Enabled = false;
                label3D1.Text = string.Empty;
                watchdog.Enabled = false;
                cardReader1.Close();
                ZendaliaApplication.StopApplicatiion();
                StopUnattended();
                scale.Stop();
                simulator.Stop();
                Started = false;
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        private void ucMainMenu1_ItemClicked(GalleryItem item)
        {
            try
            {
                // Local mode runs the item's database sequence. Unattended mode sends the item's
                // value to the server as the completed step.
                if (string.IsNullOrEmpty(UnattendedSettings.Server))
                {
                    OnButtonClick?.Invoke(item);
                    if(item.Value != null)
                    {
                        // The cast requires Value to be a boxed Guid. Any other type throws
                        // InvalidCastException, which the catch below shows in an error dialog.
                        ExecSequence((Guid)item.Value);
                    }
                }
                else
                {
                    // Items with no caption are ignored in unattended mode.
                    if (item == null || item.Caption == null) return;
                    // The menu is cleared before the server call; a new menu arrives through
                    // ShowMenu.
                    ucMainMenu1.ClearItems();
                    if (!unattended.CompleteStep(item.Value.ToString()))
                    {
                        ZendaliaApplication.SetValue("FRONT_LABEL", "SYSTEM OFFLINE");
                    }
                    else
                    {
                        ZendaliaApplication.SetValue("FRONT_LABEL", "");
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        /// <summary>
        /// Runs a menu sequence. The sequence can read and change the scale through the SCALE?
        /// variable.
        /// </summary>
        private void ExecSequence(Guid Oid)
        {
            try
            {
                ZendaliaApplication.ClearVariables();
                // Seeds SCALE? with the current scale. If the sequence writes a different name, it
                // is applied to the scale control after Execute returns.
                ZendaliaApplication.SetValue("SCALE?", scale.ScaleName);
                CurrentSequence = new Sequence();
                CurrentSequence.Execute(Oid);
                string NewScale = (string)ZendaliaApplication.GetValue("SCALE?");
                if (NewScale != scale.ScaleName)
                {
                    scale.ScaleName = NewScale;
                }
            }
            catch (EAbort)
            {
            }
            finally
            {
                // Cleared in every case, so card scans are handled again afterwards.
                CurrentSequence = null;
            }
        }

        /// <summary>
        /// Removes items from the front one by one and disposes each image. An exception on one
        /// item is traced and the loop goes on with the next, since that item was already removed.
        /// The gallery itself is not repainted.
        /// </summary>
        public void ClearItems()
        {
            while (Items.Count > 0)
            {
                try
                {
                    GalleryItem Each = Items[0];
                    Items.Remove(Each);
                    if (Each.Image != null)
                    {
                        Each.Image.Dispose();
                    }
                }
                catch (Exception Ex)
                {
                    Trace.WriteLine(Ex.ToString());
                }
            }
        }

        public void AddItem(string Caption, object Entry, Image Icon)
        {
            try
            {
                GalleryItem Item = new GalleryItem
                {
                    Caption = Caption,
                    Value = Entry,
                    Image = Icon
                };
                // Without an icon, the item falls back to a file icon named after the caption, or
                // to none.
                if (Item.Image == null)
                    Item.Image = GetIcon(Item.Caption);
                Items.Add(Item);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Unlike AddItem, this stores values as strings, uses "Empty" for a null caption and
        /// string.Empty for a null value, and repaints the gallery at the end.
        /// </summary>
        public void AddItems(string DisplayMember, string ValueMember, DataTable Data)
        {
            try
            {
                foreach (DataRow Row in Data.Rows)
                {
                    GalleryItem Item = new GalleryItem();
                    if (!Row.IsNull(DisplayMember))
                    {
                        Item.Caption = Row[DisplayMember].ToString();
                    }
                    else
                    {
                        Item.Caption = "Empty";
                    }
                    if (!Row.IsNull(ValueMember))
                    {
                        Item.Value = Row[ValueMember].ToString();
                    }
                    else
                    {
                        Item.Value = string.Empty;
                    }
                    Item.Image = GetIcon(Item.Caption);
                    Items.Add(Item);
                }
                ucMainMenu1.PopulateGallery(Items);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        private Image GetIcon(string Caption)
        {
            try
            {
                // For a caption such as Weigh, this looks for ExternFolder\Icons\Weigh.jpg. A copy
                // is returned so the file stream can be closed. A missing file or a load error
                // gives null.
                string FileName = string.Format(System.IO.Path.Combine(ScaleManager.ExternFolder, "Icons\\{0}.jpg"), Caption);
                if (System.IO.File.Exists(FileName))
                {
                    using (Stream inputStream = System.IO.File.OpenRead(FileName))
                    using (Bitmap Loaded = new Bitmap(inputStream))
                    {
                        return new Bitmap(Loaded);
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Called after the logo button's password is accepted. DoEvents lets the cleared label
        /// repaint before the scale and the rest of the screen restart.
        /// </summary>
        private void logoButton1_AfterPassword()
        {
            try
            {
                label3D1.Text = string.Empty;
                Application.DoEvents();
                scale.Start();
                Start();
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        /// <summary>
        /// The screen is fully stopped before the password prompt.
        /// </summary>
        private void logoButton1_BeforePassword()
        {
            try
            {
                Stop();
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        public void ResetLight()
        {
        }
        /// <summary>
        /// Clears the Entries cache and zeroes the scale's average piece weight.
        /// </summary>
        private void Reset()
        {
            Entries.Clear();
            scale.AveragePieceWeight = 0d;
        }

        /// <summary>
        /// Mirrors the FRONT_LABEL application variable into the status label. This also replaces
        /// text set directly, such as CONNECTING, on the next tick.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                object Value = ZendaliaApplication.GetValue("FRONT_LABEL");
                if (Value == null)
                    label3D1.Text = string.Empty;
                else
                    label3D1.Text = Value.ToString();
            }
            catch(Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Applies the CardReader section of LocalSettings to the given reader and opens it only
        /// when a positive port is configured. Any error is traced, leaving the reader unopened.
        /// </summary>
        internal static void StartCardReader(CardReader cardReader1)
        {
            try
            {
                // Only the exact strings ZENDALIA and HID are recognised; any other model value
                // selects TRES.
                string Model = LocalSettings.ReadString("CardReader", "Model", "ZENDALIA");
                if (Model == "ZENDALIA")
                {
                    cardReader1.Model = CardReaderModel.Chinese;
                }
                else if (Model == "HID")
                {
                    cardReader1.Model = CardReaderModel.HID;
                }
                else
                {
                    cardReader1.Model = CardReaderModel.TRES;
                }
                // Mode 0 means a serial COM port. Any other value uses TCP with the Host and Port
                // below.
                if (LocalSettings.ReadInt("CardReader", "Mode", 0) == 0)
                {
                    cardReader1.Mode = SeltaTro.Serial.UniPort.PortMode.COM;
                }
                else
                {
                    cardReader1.Mode = SeltaTro.Serial.UniPort.PortMode.TCP;
                }
                cardReader1.Host = LocalSettings.ReadString("CardReader", "Host", string.Empty);
                cardReader1.Port = LocalSettings.ReadInt("CardReader", "Port", 0);
                // The stored value is an index, not a rate. 0 to 8 map to 300 through 57600 baud
                // (default 8 gives 57600), and any other value, including negative ones, gives
                // 115200.
                switch (LocalSettings.ReadInt("CardReader", "Baud", 8))
                {
                    case 0:
                        cardReader1.Baud = SeltaTro.Serial.UniPort.BaudRate.br300;
                        break;
                    case 1:
                        cardReader1.Baud = SeltaTro.Serial.UniPort.BaudRate.br600;
                        break;
                    case 2:
                        cardReader1.Baud = SeltaTro.Serial.UniPort.BaudRate.br1200;
                        break;
                    case 3:
                        cardReader1.Baud = SeltaTro.Serial.UniPort.BaudRate.br2400;
                        break;
                    case 4:
                        cardReader1.Baud = SeltaTro.Serial.UniPort.BaudRate.br4800;
                        break;
                    case 5:
                        cardReader1.Baud = SeltaTro.Serial.UniPort.BaudRate.br9600;
                        break;
                    case 6:
                        cardReader1.Baud = SeltaTro.Serial.UniPort.BaudRate.br19200;
                        break;
                    case 7:
                        cardReader1.Baud = SeltaTro.Serial.UniPort.BaudRate.br38400;
                        break;
                    case 8:
                        cardReader1.Baud = SeltaTro.Serial.UniPort.BaudRate.br57600;
                        break;
                    default:
                        cardReader1.Baud = SeltaTro.Serial.UniPort.BaudRate.br115200;
                        break;
                }
                // Bits 0, the default, means 8 data bits; any other value means 7.
                if (LocalSettings.ReadInt("CardReader", "Bits", 0) == 0)
                {
                    cardReader1.DataBits = SeltaTro.Serial.UniPort.DataWidth.db8;
                }
                else
                {
                    cardReader1.DataBits = SeltaTro.Serial.UniPort.DataWidth.db7;
                }
                // Parity 1 is odd, 2 is even, and anything else is none.
                switch (LocalSettings.ReadInt("CardReader", "Parity", 0))
                {
                    case 1:
                        cardReader1.Parity = SeltaTro.Serial.Parity.odd;
                        break;
                    case 2:
                        cardReader1.Parity = SeltaTro.Serial.Parity.even;
                        break;
                    default:
                        cardReader1.Parity = SeltaTro.Serial.Parity.none;
                        break;
                }
                if (cardReader1.Port > 0)
                {
                    cardReader1.Open();
                }
            }
            catch(Exception e)
            {
                Trace.WriteLine(e.ToString());
            }
        }

        private void cardReader1_OnCardScanned(object sender)
        {
            try
            {
                Trace.WriteLine(string.Format("Card {0} scanned", cardReader1.SiteCode));
                // A scan during a running menu sequence is only traced; otherwise the card codes
                // are stored and the sequence named "Card Scanned" runs.
                if(CurrentSequence == null)
                {
                    Trace.WriteLine("Calling Card_Scanned");
                    ZendaliaApplication.ClearVariables();
                    ZendaliaApplication.SetValue("SiteCode", cardReader1.SiteCode);
                    ZendaliaApplication.SetValue("AccessCode", cardReader1.AccessCode);
                    Sequence Code = new Sequence();
                    Code.Execute("Card Scanned");
                }
            }
            catch(EAbort)
            {
                Trace.WriteLine("Card scan aborted.");
            }
            catch(Exception e)
            {
                ErrorDialog.ShowException(e);
            }
        }
        /// <summary>
        /// Called with the server's menu. It clears and disposes the local Items and shows the new
        /// entries without icons. Items stays empty afterwards.
        /// </summary>
        public void ShowMenu(Unattended.MenuItem[] Items)
        {
            if(InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { ShowMenu(Items); }));
                return;
            }

            ucMainMenu1.Visible = true;

            ClearItems();
            List<GalleryItem> Menu = new List<GalleryItem>();
            foreach (Unattended.MenuItem Item in Items)
            {
                // Entries with an empty caption are left out.
                if (!string.IsNullOrEmpty(Item.Caption))
                {
                    GalleryItem Add = new GalleryItem();
                    Add.Caption = Item.Caption;
                    Add.Value = Item.Value;
                    Menu.Add(Add);
                }
            }
            ucMainMenu1.PopulateGallery(Menu);
        }

        /// <summary>
        /// Hides the menu only in unattended mode; in local mode both BlockMenu and UnblockMenu do
        /// nothing.
        /// </summary>
        public void BlockMenu()
        {
            if(ucMainMenu1.InvokeRequired)
            {
                ucMainMenu1.Invoke(new MethodInvoker(() => { BlockMenu(); }));
                return;
            }

            if(!string.IsNullOrEmpty(UnattendedSettings.Server))
            {
                ucMainMenu1.Visible = false;
            }
        }
        public void UnblockMenu()
        {
            if (ucMainMenu1.InvokeRequired)
            {
                ucMainMenu1.Invoke(new MethodInvoker(() => { UnblockMenu(); }));
                return;
            }

            if (!string.IsNullOrEmpty(UnattendedSettings.Server))
            {
                ucMainMenu1.Visible = true;
            }
        }

        /// <summary>
        /// Covers the scale view with the banner logo. ShowWeight hides the logo again, revealing
        /// whichever of the scale and the simulator is on top.
        /// </summary>
        public void HideWeight(Bitmap Image)
        {
            LoadLogo();
            logo.BringToFront();
            logo.Visible = true;
        }
        public void ShowWeight()
        {
            logo.Visible = false;
        }

        protected override void Dispose(bool disposing)
        {
            // components holds timer1.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a 160 px top panel, a 64 px bottom bar with the status label and the password
        /// logo button, and the menu gallery filling the rest. It wires the timer, button and menu
        /// events to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label3D1 = new SeltaTro.Controls.Label3D();
            this.logoButton1 = new SeltaTro.Controls.LogoButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.ucMainMenu1 = new zendalia.Panels.ucMainMenu();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlTop
            // 
            this.pnlTop.BackColor = System.Drawing.Color.White;
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Margin = new System.Windows.Forms.Padding(4);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(684, 160);
            this.pnlTop.TabIndex = 6;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.label3D1);
            this.panel1.Controls.Add(this.logoButton1);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 492);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(684, 64);
            this.panel1.TabIndex = 5;
            // 
            // label3D1
            // 
            this.label3D1.BorderColor = System.Drawing.Color.Black;
            this.label3D1.BorderWidth = 0;
            this.label3D1.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.label3D1.ForeColor = System.Drawing.Color.Black;
            this.label3D1.HighlightColor = System.Drawing.Color.White;
            this.label3D1.Location = new System.Drawing.Point(0, 0);
            this.label3D1.Margin = new System.Windows.Forms.Padding(4);
            this.label3D1.Name = "label3D1";
            this.label3D1.Offset = 2;
            this.label3D1.Rotation = 0;
            this.label3D1.ShadowColor = System.Drawing.Color.DarkGray;
            this.label3D1.Size = new System.Drawing.Size(336, 64);
            this.label3D1.TabIndex = 3;
            this.label3D1.TextPosition = SeltaTro.Controls.TextAlignment.Center;
            this.label3D1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // logoButton1
            // 
            this.logoButton1.Dock = System.Windows.Forms.DockStyle.Right;
            this.logoButton1.IsPressed = false;
            this.logoButton1.Location = new System.Drawing.Point(408, 0);
            this.logoButton1.Margin = new System.Windows.Forms.Padding(4);
            this.logoButton1.Name = "logoButton1";
            this.logoButton1.Size = new System.Drawing.Size(264, 64);
            this.logoButton1.TabIndex = 2;
            this.logoButton1.TechPassword = null;
            this.logoButton1.Text = "logoButton1";
            this.logoButton1.TimerDuration = 3;
            this.logoButton1.UserPassword = null;
            this.logoButton1.AfterPassword += new SeltaTro.Controls.LogoButton.LogoEventHandler(this.logoButton1_AfterPassword);
            this.logoButton1.BeforePassword += new SeltaTro.Controls.LogoButton.LogoEventHandler(this.logoButton1_BeforePassword);
            // 
            // panel2
            // 
            this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel2.Location = new System.Drawing.Point(672, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(12, 64);
            this.panel2.TabIndex = 0;
            // 
            // timer1
            // 
            this.timer1.Interval = 250;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // ucMainMenu1
            // 
            this.ucMainMenu1.BackColor = System.Drawing.Color.Gainsboro;
            this.ucMainMenu1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucMainMenu1.Location = new System.Drawing.Point(0, 160);
            this.ucMainMenu1.Margin = new System.Windows.Forms.Padding(5);
            this.ucMainMenu1.Name = "ucMainMenu1";
            this.ucMainMenu1.Size = new System.Drawing.Size(684, 332);
            this.ucMainMenu1.TabIndex = 4;
            this.ucMainMenu1.ItemClicked += new zendalia.Panels.ucMainMenu.MenuItemClickedHandler(this.ucMainMenu1_ItemClicked);
            // 
            // ucMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.ucMainMenu1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnlTop);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ucMain";
            this.Size = new System.Drawing.Size(684, 556);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}

/*
 * Hosts a set of full-size panels (keyboard, gallery, list, message box, confirmation, idle,
 * signature, scales, a white blocker and the main menu) and shows one at a time by bringing it to
 * the front. User input from these panels goes to one of two places. When
 * UnattendedSettings.Server is empty it goes to the local macro Runner. Otherwise it goes to the
 * unattended Client, which a one-second watchdog pings and reconnects. Most public methods first
 * re-post themselves onto the UI thread with Invoke or BeginInvoke. The static Instance lets other
 * code reach the most recently constructed control.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using SeltaTro.Template.Admin;
using SeltaTro.Template.Application;
using Unattended;

namespace zendalia.Panels
{
    /// <summary>
    /// Simple macro runner with built-in user interface
    /// </summary>
    public partial class ucMacroRunner : UserControl
    {
        /// <summary>
        /// Mode is set to Keypad by the value-prompting methods and read by the key-press
        /// interceptor.
        /// </summary>
        public enum SelectedPage
        {
            Idle = 0,
            Keypad
        }

        #region Local Variables
        
        /// <summary>
        /// Overwritten by every constructor call, so Instance refers to the last control created.
        /// </summary>
        private static ucMacroRunner _Instance = null;
        /// <summary>
        /// Used only when a server is configured; StartUnattended logs it in and StopUnattended
        /// logs it out.
        /// </summary>
        private Client unattended = new Client();
        /// <summary>
        /// Runs at a 1000 ms interval once StartUnattended enables it, and is stopped by
        /// StopUnattended.
        /// </summary>
        private Timer watchdog;
        /// <summary>
        /// True while a login task is running, so overlapping StartUnattended calls return instead
        /// of starting a second login.
        /// </summary>
        private bool connecting = false;
       

        #endregion

        #region Public Properties

        /// <summary>
        /// Instance of this class
        /// </summary>
        public static ucMacroRunner Instance { get { return _Instance; } }

        /// <summary>
        /// Exposes DialogResult, UcMacroRunner is not really a form - Dialog results are propagated from the button pressed
        /// </summary>
        public DialogResult DialogResult { get; set; }

        /// <summary>
        /// Selected yab
        /// </summary>
        public SelectedPage Mode { get; protected set; }

        /// <summary>
        /// Macro Execution Engine (not to be confused with Screen Builder user panel)
        /// </summary>
        public Aurora.Template.Code.MacroRunner Runner { get; protected set; } = new Aurora.Template.Code.MacroRunner();
        #endregion

        #region Constructor / Start / Stop

        /// <summary>
        /// InitializeComponent runs before CreatePanels, so the designer's message box is added
        /// before the runtime panels. At design time CreatePanels is skipped, so Keyboard, Main and
        /// the other panel fields stay null there.
        /// </summary>
        public ucMacroRunner()
        {
            //Used By Application
            _Instance = this;

            InitializeComponent();

            try
            {
                //Create Watchdog Timer
                watchdog = new Timer();
                watchdog.Interval = 1000;
                watchdog.Tick += watchdog_Tick;

                //Build the application at runtime
                if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
                {
                    CreatePanels();
                }
            }
            catch(Exception exc)
            {
                Trace.WriteLine(exc.ToString());
            }
        }

       
        /// <summary>
        /// Called at the startup of the application
        /// </summary>
        public void Start()
        {
            // Re-posts itself with BeginInvoke, so a call from another thread returns before the
            // start sequence runs.
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)Start);
                return;
            }

            Main.Text = string.Empty;

            // An empty Server means local mode: the picked application is started and the main
            // menu shown. Any other value starts the unattended application and connects.
            if (string.IsNullOrEmpty(UnattendedSettings.Server))
            {
                ZendaliaApplication.StartApplication(AppPicker.StartApplication);
                MainMenu();
            }
            else
            {
                ZendaliaApplication.StartApplication("ScaleSoft Unattended");
                StartUnattended();
            }

            // The card reader and Main are started last, after the mode has been chosen.
            ucMain.StartCardReader(cardReader1);

            Main.Start();
        }
        /// <summary>
        /// Called when the applicatiom closes
        /// </summary>
        public void Stop()
        {
            // Shutdown order: Main first, then the card reader, then the application, and finally
            // the server logout and watchdog stop.
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)Stop);
                return;
            }

            Main.Stop();
            cardReader1.Close();
            ZendaliaApplication.StopApplicatiion();
            StopUnattended();
        }
        #endregion

        #region Auto Offline

        /// <summary>
        /// Called every second to determine if the unattended server is connected
        /// </summary>
        void watchdog_Tick(object sender, EventArgs e)
        {
            try
            {
                //Check for unattended connection
                if (!string.IsNullOrEmpty(UnattendedSettings.Server))
                {
                    // A connected client that fails its ping has the menu cleared, the caption set
                    // to "SYSTEM OFFLINE" and is logged out.
                    if (unattended.Connected)
                    {
                        if (!unattended.Ping())
                        {
                            Main.ClearItems();
                            Main.Caption = "SYSTEM OFFLINE";
                            unattended.Logout();
                        }
                    }
                    else
                    {
                        // Each tick that finds no connection starts a new attempt, unless an
                        // earlier attempt is still running.
                        StartUnattended();
                    }
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine(exc.ToString());
            }
        }
        #endregion

        #region Unattended Mode

        /// <summary>
        /// Connect to server
        /// </summary>
        private async void StartUnattended()
        {
            // The caption and watchdog are set before the guard, so even a call skipped because a
            // login is in progress shows "CONNECTING" and keeps the watchdog running.
            Main.Caption = "CONNECTING";

            watchdog.Enabled = true;

            if (connecting)
            {
                return;
            }
            connecting = true;

            // The login runs on a thread-pool thread, so this UI-thread method returns at the
            // await and the connecting flag stays set until the task finishes.
            await Task.Run(() =>
            {
                try
                {
                    // Missing settings are filled in and written back: an empty Station becomes
                    // "Default", and a Port of 0 or below becomes 8185.
                    if (string.IsNullOrEmpty(UnattendedSettings.Station))
                    {
                        UnattendedSettings.Station = "Default";
                    }

                    if (UnattendedSettings.Port <= 0)
                    {
                        UnattendedSettings.Port = 8185;
                    }

                    unattended.Host = UnattendedSettings.Server;
                    unattended.Port = UnattendedSettings.Port;
                    unattended.Station = UnattendedSettings.Station;
                    // If Login throws, the catch below shows "CONNECT ERROR" and logs out, and the
                    // watchdog's next tick tries again.
                    unattended.Login();

                    Main.Caption = string.Empty;
                }
                catch
                {
                    Main.Caption = "CONNECT ERROR";
                    unattended.Logout();
                }
            });

            // Reached after the task ends, whether it succeeded or failed, so later ticks may
            // start a new attempt.
            connecting = false;
        }

        /// <summary>
        /// Disconnect from server
        /// </summary>
        public void StopUnattended()
        {
            try
            {
                // The watchdog is stopped before logging out, so a tick cannot start a reconnect
                // after this call.
                watchdog.Stop();
                unattended.Logout();
            }
            catch(Exception exc)
            {
                SeltaTro.Forms.ErrorDialog.ShowException(exc);
            }
        }
        /// <summary>
        /// Local mode passes the entry to Runner unchanged, even when empty. Unattended mode
        /// ignores an empty entry, clears the menu items and sends the entry to the server. The
        /// caption then shows "SYSTEM OFFLINE" if the server rejects or misses it, or clears if it
        /// succeeds.
        /// </summary>
        private void CompleteStep(string Entry)
        {
            if (string.IsNullOrEmpty(UnattendedSettings.Server))
            {
                Runner.CompleteStep(Entry);
                return;
            }
            
            if (string.IsNullOrEmpty(Entry))
            {
                return;
            }
            
            Main.ClearItems();

            if (!unattended.CompleteStep(Entry))
            {
                Main.Caption = "SYSTEM OFFLINE";
            }
            else
            {
                Main.Caption = string.Empty;
            }
        }
        #endregion        

        #region Blocking

        /// <summary>
        /// Invoke waits for the UI thread. The white Blocker covers the panels only in unattended
        /// mode; in local mode nothing changes.
        /// </summary>
        public void BlockMenu()
        {
            if (Blocker.InvokeRequired)
            {
                Blocker.Invoke((MethodInvoker)delegate ()
                {
                    BlockMenu();
                });
                return;
            }

            if (!string.IsNullOrEmpty(UnattendedSettings.Server))
            {
                Blocker.BringToFront();
            }
        }
        /// <summary>
        /// Sends the Blocker behind the other panels, in unattended mode only.
        /// </summary>
        public void UnblockMenu()
        {
            if (Blocker.InvokeRequired)
            {
                Blocker.Invoke((MethodInvoker)delegate ()
                {
                    UnblockMenu();
                });
                return;
            }

            if (!string.IsNullOrEmpty(UnattendedSettings.Server))
            {
                Blocker.SendToBack();
            }
        }
        #endregion

        #region Public Functions

        public void HideWeight()
        {
            Main.HideWeight();
        }
        public void ShowWeight()
        {
            Main.ShowWeight();
        }
        /// <summary>
        /// Underscores in the caption become spaces, so "ENTER_NAME" is shown as "ENTER NAME";
        /// DefaultValue pre-fills the entry.
        /// </summary>
        public void AlphaKeyboard(string Caption, string DefaultValue)
        {
            if (Keyboard.InvokeRequired)
            {
                Keyboard.BeginInvoke((MethodInvoker)delegate ()
                {
                    AlphaKeyboard(Caption, DefaultValue);
                });
                return;
            }

            Keyboard.Caption = Caption.Replace('_', ' ');
            Keyboard.Mode = ucKeyboard.KeyboardMode.Qwerty;
            Keyboard.Entry = DefaultValue;

            Keyboard.BringToFront();
        }
        public void NumberKeyboard(string Caption, string DefaultValue)
        {
            if (Keyboard.InvokeRequired)
            {
                Keyboard.BeginInvoke((MethodInvoker)delegate ()
                {
                    NumberKeyboard(Caption, DefaultValue);
                });
                return;
            }
           
            Keyboard.Caption = Caption.Replace('_', ' ');
            Keyboard.Mode = ucKeyboard.KeyboardMode.Numeric;
            Keyboard.Entry = DefaultValue;

            Keyboard.BringToFront();
        }
        /// <summary>
        /// Checks Main.InvokeRequired but re-posts through this control with BeginInvoke.
        /// </summary>
        public void MainMenu()
        {
            if (Main.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)MainMenu);
                return;
            }

            Main.MainMenu();
            Main.BringToFront();
        }
        /// <summary>
        /// Returns whatever DialogResult currently holds; nothing is shown and nothing waits for
        /// input.
        /// </summary>
        public DialogResult ShowDialog()
        {
            return this.DialogResult;
        }
        #endregion

        #region Build The App

        

        /// <summary>
        /// Created by CreatePanels. They stay null until it has run.
        /// </summary>
        private ucKeyboard Keyboard;
        private ucGallery Gallery;
        private ucList PickList;
        private ucMessageBox MsgBox;
        private ucConfirmation Confirmation;
        private ucIdle Idle;
        private ucReMain Main;
        private ucSignature Signature;
        private SeltaTro.Serial.CardReader cardReader1;
        private SeltaTro.Scales.ucScales Scales;
        private DataTable Entries;
        private Panel Blocker;


        /// <summary>
        /// Construct all panels at runtime
        /// </summary>
        private void CreatePanels()
        {
            //A data table to store the confirmation datae
            Entries = new DataTable("Entries");
            Entries.Columns.Add("Caption", typeof(string));
            Entries.Columns.Add("Value", typeof(string));

            //On Screen keyboard
            Keyboard = new ucKeyboard();
            this.Controls.Add(Keyboard);
            Keyboard.Parent = this;
            Keyboard.Dock = DockStyle.Fill;
            Keyboard.Visible = true;
            Keyboard.OnCancel += Keyboard_OnCancel;
            Keyboard.OnEnter += Keyboard_OnEnter;

            //Image Gallery
            Gallery = new ucGallery();
            this.Controls.Add(Gallery);
            Gallery.Parent = this;
            Gallery.Dock = DockStyle.Fill;
            Gallery.Visible = true;
            Gallery.OnCancel += Gallery_OnCancel;
            Gallery.OnItemSelected += Gallery_OnItemSelected;

            //Scrollable List
            PickList = new ucList();
            this.Controls.Add(PickList);
            PickList.Parent = this;
            PickList.Dock = DockStyle.Fill;
            PickList.Visible = true;
            PickList.OnItemSelected += PickList_OnItemSelected;
            // A list cancel shares the message box's cancel handler, which resets the Runner or
            // the server session.
            PickList.OnCancel += MsgBox_OnCanceled;

            //Message Caption and Buttons
            MsgBox = new ucMessageBox();
            this.Controls.Add(MsgBox);
            MsgBox.Parent = this;
            MsgBox.Dock = DockStyle.Fill;
            MsgBox.Visible = true;
            MsgBox.OnButtonClick += MsgBox_OnButtonClick;
            MsgBox.OnCanceled += MsgBox_OnCanceled;

            //Entry Confirmation
            Confirmation = new ucConfirmation();
            this.Controls.Add(Confirmation);
            Confirmation.Parent = this;
            Confirmation.Dock = DockStyle.Fill;
            Confirmation.Visible = true;
            Confirmation.OnButtonClick += Confirmation_OnButtonClick;

            //Idle Panel
            Idle = new ucIdle();
            this.Controls.Add(Idle);
            Idle.Parent = this;
            Idle.Dock = DockStyle.Fill;
            Idle.Visible = true;

            //Signature Panel
            Signature = new ucSignature();
            this.Controls.Add(Signature);
            Signature.Parent = this;
            Signature.Dock = DockStyle.Fill;
            Signature.Visible = true;

            //Scales Panel
            this.Scales = new SeltaTro.Scales.ucScales();
            this.Controls.Add(Scales);
            this.Scales.Parent = this;
            this.Scales.Dock = DockStyle.Fill;
            this.Scales.Visible = true;

            // panel Blocker
            this.Blocker = new Panel();
            this.Controls.Add(this.Blocker);
            this.Blocker.BackColor = System.Drawing.Color.White;
            this.Blocker.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Blocker.Visible = true;


            //Card reader, set up by Start as ucMain does
            cardReader1 = new SeltaTro.Serial.CardReader();
            cardReader1.OnCardScanned += cardReader1_OnCardScanned;

            //Main Menu
            Main = new ucReMain();
            this.Controls.Add(Main);
            Main.Parent = this;
            Main.Dock = DockStyle.Fill;
            Main.Visible = true;
            Main.AfterPassword += Main_AfterPassword;
            Main.BeforePassword += Main_BeforePassword;
            Main.ItemClicked += Main_ItemClicked;
            Main.BringToFront();
        }
        /// <summary>
        /// As in ucMain, a scan starts the "Card Scanned" macro with SiteCode and AccessCode set,
        /// but only while no macro is running.
        /// </summary>
        private void cardReader1_OnCardScanned(object sender)
        {
            // Re-posted with the same delegate type, so the handler body runs on the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new SeltaTro.Serial.CardReader.CardScanned(cardReader1_OnCardScanned), sender);
                return;
            }
            try
            {
                // A scan is ignored while Runner has a current macro; otherwise the variables are
                // cleared before SiteCode and AccessCode are set.
                if (Runner.Current == null)
                {
                    ZendaliaApplication.ClearVariables();
                    ZendaliaApplication.SetValue("SiteCode", cardReader1.SiteCode);
                    ZendaliaApplication.SetValue("AccessCode", cardReader1.AccessCode);
                    Runner.ExecuteMacro("Card Scanned");
                }
            }
            catch (Exception exc)
            {
                SeltaTro.Forms.ErrorDialog.ShowException(exc);
            }
        }
        /// <summary>
        /// In local mode the item's Value must be a Guid naming the macro. A null Value is ignored.
        /// Variables are cleared and the Runner reset before the macro executes. In unattended mode
        /// the Value's text is sent as the step.
        /// </summary>
        private void Main_ItemClicked(SeltaTro.Controls.GalleryItem item)
        {
            try
            {
                if (string.IsNullOrEmpty(UnattendedSettings.Server))
                {
                    if (item.Value != null)
                    {
                        ZendaliaApplication.ClearVariables();
                        Runner.Reset();
                        Runner.ExecuteMacro((Guid)item.Value);
                    }

                    return;
                }

                if (item == null || item.Caption == null)
                {
                    return;
                }

                Main.ClearItems();

                if (!unattended.CompleteStep(item.Value.ToString()))
                {
                    Main.Caption = "SYSTEM OFFLINE";
                }
                else
                {
                    Main.Caption = string.Empty;
                }
            }
            catch (Exception exc)
            {
                SeltaTro.Forms.ErrorDialog.ShowException(exc);
            }
        }
        /// <summary>
        /// Stop runs before password entry and Start after it, so the whole start sequence,
        /// including the choice of mode, repeats after a password.
        /// </summary>
        private void Main_BeforePassword()
        {
            try
            {
                Stop();
            }
            catch (Exception exc)
            {
                SeltaTro.Forms.ErrorDialog.ShowException(exc);
            }
        }
        private void Main_AfterPassword()
        {
            try
            {
                Start();
            }
            catch (Exception exc)
            {
                SeltaTro.Forms.ErrorDialog.ShowException(exc);
            }
        }
        
        /// <summary>
        /// In local mode the pressed DialogResult goes to the Runner. In unattended mode OK
        /// confirms, and any other button resets the server session.
        /// </summary>
        private void Confirmation_OnButtonClick(DialogResult Button)
        {
            if (string.IsNullOrEmpty(UnattendedSettings.Server))
            {
                Runner.CompleteStep(Button);
                return;
            }
            
            if (Button == DialogResult.OK)
            {
                unattended.Confirmed();
                return;
            }

            unattended.Reset();
        }
        /// <summary>
        /// A null selection is ignored. The Runner receives the item object; the server receives
        /// its ToString text.
        /// </summary>
        private void PickList_OnItemSelected(object item)
        {
            if (item != null)
            {
                if (string.IsNullOrEmpty(UnattendedSettings.Server))
                {
                    Runner.CompleteStep(item);
                    return;
                }

                unattended.CompleteStep(item.ToString());
            }
        }
        private void MsgBox_OnCanceled()
        {
            if (string.IsNullOrEmpty(UnattendedSettings.Server))
            {
                Runner.Reset();
                return;
            }

            unattended.Reset();
        }
        /// <summary>
        /// Sends the button caption to the Runner in both local and unattended mode.
        /// </summary>
        private void MsgBox_OnButtonClick(SeltaTro.Controls.ButtonBarItem button)
        {
            Runner.CompleteStep(button.Caption);
        }
        /// <summary>
        /// The Runner receives the item's Value; the server receives its text.
        /// </summary>
        private void Gallery_OnItemSelected(SeltaTro.Controls.GalleryItem item)
        {
            if (string.IsNullOrEmpty(UnattendedSettings.Server))
            {
                Runner.CompleteStep(item.Value);
                return;
            }
            
            unattended.CompleteStep(item.Value.ToString());
        }
        private void Gallery_OnCancel()
        {
            if (string.IsNullOrEmpty(UnattendedSettings.Server))
            {
                Runner.Reset();
                return;
            }

            unattended.Reset();
        }
        /// <summary>
        /// An empty entry is ignored. Any exception is shown in a message box and resets the
        /// Runner, whichever mode is active.
        /// </summary>
        private void Keyboard_OnEnter(object sender)
        {
            try
            {
                if (!string.IsNullOrEmpty(Keyboard.Entry))
                {
                    CompleteStep(Keyboard.Entry);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
                Runner.Reset();
            }
        }
        private void Keyboard_OnCancel(object sender)
        {
            if (string.IsNullOrEmpty(UnattendedSettings.Server))
            {
                Runner.Reset();
                return;
            }

            unattended.Reset();
        }
        #endregion

        #region Keypad Dialogs

        private delegate string MessageDelegate(string Caption, string Message, string[] Buttons);

        /// <summary>
        /// Get an int from a keypad
        /// </summary>
        /// <param name="Caption"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public DialogResult GetIntegerValue(string Caption, ref int value)
        {
            return GetIntegerValue(Caption, ref value, 9);
        }

        /// <summary>
        /// Get an int from a keypad
        /// </summary>
        /// <param name="Caption"></param>
        /// <param name="value"></param>
        /// <param name="MaxLength"></param>
        /// <returns></returns>
        public DialogResult GetIntegerValue(string Caption, ref int value, int MaxLength)
        {
            Keyboard.Caption = Caption;
            Keyboard.Mode = ucKeyboard.KeyboardMode.Numeric;

            Trace.WriteLine("Keyboard Max Length = " + MaxLength.ToString());

            Keyboard.MaxLength = MaxLength;
            
            // Only a positive value pre-fills the keypad, so 0 or a negative value starts with an
            // empty entry.
            if (value > 0)
            {
                Keyboard.Entry = value.ToString();
            }
            else
            {
                Keyboard.Entry = string.Empty;
            }

            Keyboard.BringToFront();

            Mode = SelectedPage.Keypad;

            // The result comes from the current DialogResult property, read straight after the
            // keypad is raised.
            DialogResult result = ShowDialog();

            if (result == DialogResult.OK)
            {
                if (string.IsNullOrEmpty(Keyboard.Entry))
                {
                    value = 0;
                }
                else
                {
                    // Convert.ToInt32 throws on text that is not a whole number, such as "1.5".
                    value = Convert.ToInt32(Keyboard.Entry);
                }
            }


            // The length limit is reset to 0 before returning, so it does not carry over to later
            // keyboard use.
            Keyboard.MaxLength = 0;

            return result;
        }
        /// <summary>
        /// Get a number from a keypad
        /// </summary>
        /// <param name="Caption"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public DialogResult GetNumericValue(string Caption, ref double value)
        {
            Keyboard.Caption = Caption;
            Keyboard.Mode = ucKeyboard.KeyboardMode.Numeric;

            // Same pre-fill rule as GetIntegerValue: 2.5 shows "2.5", and 0 shows an empty entry.
            if (value > 0)
            {
                Keyboard.Entry = value.ToString();
            }
            else
            {
                Keyboard.Entry = string.Empty;
            }

            Keyboard.BringToFront();

            Mode = SelectedPage.Keypad;

            DialogResult result = ShowDialog();

            if (result == DialogResult.OK)
            {
                if (string.IsNullOrEmpty(Keyboard.Entry))
                {
                    value = 0;
                    return result;
                }

                    // Converts the entry with the current culture's number format.
                    value = Convert.ToDouble(Keyboard.Entry);
            }

            return result;
        }
        /// <summary>
        /// Show an alphanumeric keypad
        /// </summary>
        /// <param name="Caption"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public DialogResult GetStringValue(string Caption, ref string value)
        {
            Keyboard.Caption = Caption;
            Keyboard.Mode = ucKeyboard.KeyboardMode.Qwerty;
            // The passed string pre-fills the keyboard and is replaced only when the result is OK.
            Keyboard.Entry = value;

            Keyboard.BringToFront();

            Mode = SelectedPage.Keypad;
            
            DialogResult result  = ShowDialog();

            if (result == DialogResult.OK)
            {
                value = Keyboard.Entry;
            }

            return result;
        }
        #endregion

        #region Menus

        public void ShowGallery(DataTable Items, string Caption, string DisplayMember, string ValueMember)
        {
            ShowGallery(Items, Caption, DisplayMember, ValueMember, null);
        }
        public void ShowGallery(DataTable Items, string Caption, string DisplayMember, string ValueMember, object Selected)
        {
            // Invoke waits for the UI thread; the Selected value is passed to the gallery's
            // AddItems.
            if (Gallery.InvokeRequired)
            {
                Gallery.Invoke((MethodInvoker)delegate ()
                {
                    ShowGallery(Items, Caption, DisplayMember, ValueMember, Selected);
                });
            }
            else
            {
                this.Gallery.Caption = Caption;
                this.Gallery.AddItems(DisplayMember, ValueMember, Items, Selected);

                this.Gallery.BringToFront();
            }
        }
        public void ShowMenu(Unattended.MenuItem[] Items)
        {
            Main.ShowMenu(Items);
        }
        #endregion

        #region Messages

        public void ShowMessage(string Caption, string Message)
        {
            ShowMessage(Caption, Message, new string[] { "OK" });
        }
        public void ShowMessage(string Caption, string Message, string[] Buttons)
        {
            // BeginInvoke returns before the message is shown. The two-argument overload supplies
            // a single "OK" button.
            if (MsgBox.InvokeRequired)
            {
                MsgBox.BeginInvoke((MethodInvoker)delegate ()
                {
                    ShowMessage(Caption, Message, Buttons);
                });
            }
            else
            {
                MsgBox.Caption = Caption;
                MsgBox.Text = Message;
                MsgBox.AddButtons(Buttons);

                MsgBox.BringToFront();
            }
        }
        #endregion

        #region Lists

        public void ShowList(DataTable Items, string Caption, string DisplayMember, string ValueMember)
        {
            this.ShowList(Items, Caption, DisplayMember, ValueMember, null);
        }
        /// <summary>
        /// Clears ButtonText, so the list shows no custom button label.
        /// </summary>
        public void ShowList(DataTable Items, string Caption, string DisplayMember, string ValueMember, object Selected)
        {
            if (PickList.InvokeRequired)
            {
                PickList.Invoke((MethodInvoker)delegate ()
                {
                    ShowList(Items, Caption, DisplayMember, ValueMember, Selected);
                });
            }
            else
            {
                PickList.Caption = Caption;
                PickList.ButtonText = string.Empty;
                PickList.AddItems(DisplayMember, ValueMember, Items);

                PickList.BringToFront();
            }
        }
        /// <summary>
        /// Show a list of button prompts with a custom button label - pressing oen of th button &
        /// selects the corresponding item in the DataTable
        /// </summary>
        /// <param name="Items"></param>
        /// <param name="Caption"></param>
        /// <param name="DisplayMember"></param>
        /// <param name="ValueMember"></param>
        /// <param name="Selected"></param>
        /// <param name="MacroName"></param>
        public void ShowList(DataTable Items, string Caption, string DisplayMember, string ValueMember, object Selected, string MacroName)
        {
            // Same as the plain list, except that MacroName becomes the list's button text and
            // ShowDialog is called after the list is raised.
            if (PickList.InvokeRequired)
            {
                PickList.Invoke((MethodInvoker)delegate ()
                {
                    ShowList(Items, Caption, DisplayMember, ValueMember, Selected, MacroName);
                });
            }
            else
            {
                PickList.Caption = Caption;
                PickList.ButtonText = MacroName;
                PickList.AddItems(DisplayMember, ValueMember, Items);

                PickList.BringToFront();

                ShowDialog();
            }
        }
        /// <summary>
        /// Allow the user to select an item from a list
        /// </summary>
        /// <param name="table"></param>
        /// <param name="Caption"></param>
        /// <param name="DisplayMember"></param>
        /// <param name="ValueMember"></param>
        /// <returns></returns>
        public object SelectOne(DataTable Items, string Caption, string DisplayMember, string ValueMember)
        {
            return null;
        }
        #endregion

        #region Confirm
        /// <summary>
        /// List the one or more entries one at a time asking for confirmation before saving them
        /// </summary>
        /// <param name="Caption"></param>
        /// <param name="Captions"></param>
        /// <param name="Entries"></param>
        public void ConfrimEntries(string Caption, string[] Captions, string[] Values)
        {
            try
            {
                // The re-posted call runs inside its own try block, so its exceptions are traced
                // there.
                if (Confirmation.InvokeRequired)
                {
                    Confirmation.Invoke((MethodInvoker)delegate ()
                    {
                        ConfrimEntries(Caption, Captions, Values);
                    });
                    return;
                }

                Entries.Rows.Clear();

                // Rows pair Captions and Values by index, and the loop length comes from Captions.
                // A shorter Values array throws, and the exception is caught below.
                for (int i = 0; i < Captions.Length; i++)
                {
                    DataRow row = Entries.NewRow();
                    row["Caption"] = Captions[i];
                    row["Value"] = Values[i];
                    Entries.Rows.Add(row);
                }

                // An empty or null caption falls back to "PLEASE CONFIRM".
                if (string.IsNullOrEmpty(Caption))
                {
                    Confirmation.Caption = "PLEASE CONFIRM";
                }
                else
                {
                    Confirmation.Caption = Caption;
                }

                Confirmation.DataSource = Entries;

                Confirmation.BringToFront();
            }
            catch (Exception exc)
            {
                Trace.WriteLine(exc.Message);
            }
        }
        #endregion

        #region Idle

        /// <summary>
        /// Sets the idle caption and raises the idle panel directly, without a thread check.
        /// </summary>
        public void ShowIdleMessage(string Caption)
        {
            Idle.Caption = Caption;
            Idle.BringToFront();
        }
        #endregion

        #region Keyboard Interceptor
        /// <summary>
        /// Send keypresses to the keyboard control only if the numeric keypad
        /// is visible
        /// </summary>
        private void frmDialog_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Key presses reach the keyboard only after a value-prompting method has set Mode to
            // Keypad.
            if (Mode == SelectedPage.Keypad)
            {
                Keyboard.HandleKeyPress(e);
            }
        }
        /// <summary>
        /// Check for the Keypad being visible
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        private bool IsControlAtFront(Control control)
        {
            // Child index 0 is the front of the WinForms z-order, which is the panel raised by the
            // last BringToFront.
            return (this.Controls.GetChildIndex(control) == 0);
        }
        /// <summary>
        /// Send external keypresses to the on screen keypad
        /// </summary>
        /// <param name="e"></param>
        public void SimulateKeypress(KeyEventArgs e)
        {
            try
            {
                // Escape resets the Runner or the server session whichever panel is at the front.
                if (e.KeyCode == Keys.Escape)
                {
                    if (string.IsNullOrEmpty(UnattendedSettings.Server))
                    {
                        Runner.Reset();
                    }
                    else
                    {
                        unattended.Reset();
                    }
                    return;
                }

                // All other keys are acted on only while the keyboard panel is at the front.
                if (IsControlAtFront(Keyboard))
                {
                    if (e.KeyCode == Keys.Back)
                    {
                        //Remove
                        if (Keyboard.Entry.Length > 0)
                        {
                            // Backspace removes the last character; an empty entry stays empty.
                            Keyboard.Entry = Keyboard.Entry.Substring(0, Keyboard.Entry.Length - 1);
                        }
                        return;
                    }

                    if (e.KeyCode == Keys.Return)
                    {
                        // Return behaves like the on-screen Enter, including its empty-entry
                        // check.
                        Keyboard_OnEnter(this);
                        return;
                    }

                    char key;

                    if ((e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9))
                    {
                        // Number-pad codes are shifted down to digit characters: NumPad0 is 96,
                        // and 96 minus 0x30 gives 48, which is '0'. Likewise NumPad7 (103) becomes
                        // '7'.
                        key = (char)(e.KeyValue - 0x30);
                    }
                    else if (e.KeyCode == Keys.OemPeriod || e.KeyCode == Keys.Decimal)
                    {
                        key = '.';
                    }
                    else if (e.KeyCode == Keys.Delete)
                    {
                        return;
                    }
                    else
                    {
                        // Other key codes are used as characters directly. Letter keys give
                        // uppercase 'A' to 'Z' because Shift is not checked, the top-row digits
                        // give '0' to '9', and Space gives ' '.
                        key = (char)e.KeyValue;
                    }

                    // Numeric mode accepts only digits and '.'. Qwerty mode also accepts letters
                    // and space. Any other key is dropped.
                    if (Keyboard.Mode == ucKeyboard.KeyboardMode.Numeric)
                    {
                        if ((key >= '0' && key <= '9') || key == '.')
                        {
                            //Add
                            Keyboard.Entry += key.ToString();
                        }
                    }
                    if (Keyboard.Mode == ucKeyboard.KeyboardMode.Qwerty)
                    {
                        if ((key >= '0' && key <= '9') || key == '.')
                        {
                            //Add
                            Keyboard.Entry += key.ToString();
                        }
                        if ((key >= 'a' && key <= 'z') || (key >= 'A' && key <= 'Z') || key == ' ')
                        {
                            //Add
                            Keyboard.Entry += key.ToString();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                System.Diagnostics.Trace.WriteLine(exc.ToString());
            }
        }
        #endregion
    }
}

/*
 * Shows scale operations as a gallery of buttons in a popup panel. On showing, it fills the
 * gallery with seven items, each tagged with an integer value. Clicks are dispatched on that value
 * to ScaleManager calls for the scale named in ScaleName. Two timers defer work: tmrZero counts
 * down on the shared message window before zeroing, and tmrUnits rewrites the units button caption
 * shortly after a scale or units change. Tare, clear tare and zero close the panel by confirming
 * its hosting PopupDlg, and errors go to an error dialog or, in the timer handlers, to Trace or
 * nowhere.
 */
namespace SeltaTro.Controls.Scales
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using SeltaTro.Forms;
    using SeltaTro.Garvevo;

    public class ScaleMenu : PopupPanel
    {
        #region Private Field Declarations
        /// <summary>
        /// Seconds left in the zero countdown; ZeroScale sets it to 3 and each tmrZero tick lowers
        /// it by one.
        /// </summary>
        private int ZeroTimer;
        private string _ScaleName;
        #endregion Private Field Declarations

        #region Public Constructors

        public ScaleMenu ()
            {
            InitializeComponent ();
            }

        #endregion Public Constructors

        #region Public Properties

        public string ScaleName
            {
            get => _ScaleName;

            // Setting the name also retitles the popup, so a value of "2" gives the caption "Scale
            // 2".
            set { _ScaleName = value; this.Caption = String.Format ( "Scale {0}", value ); }
            }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Runs on the OnShown event. The number passed with each item becomes its Value, which
        /// galleryControl1_ItemClicked and tmrUnits_Tick switch on. Item 2's caption is the current
        /// units of the scale rather than fixed text.
        /// </summary>
        private void ScaleMenu_OnShown ()
            {
            try
                {
                galleryControl1.AddItem ( "About", Aurora.Properties.Resources.info, 0 );
                galleryControl1.AddItem ( "Select Scale", Aurora.Properties.Resources.balance, 1 );
                galleryControl1.AddItem ( ScaleManager.GetUnits(ScaleName), Aurora.Properties.Resources.weight, 2 );
                galleryControl1.AddItem ( "Zero", Aurora.Properties.Resources.Zero, 3 );
                galleryControl1.AddItem ( "Auto Tare", Aurora.Properties.Resources.shopping_basket, 4 );
                galleryControl1.AddItem ( "Manual Tare", Aurora.Properties.Resources.edit, 5 );
                galleryControl1.AddItem ( "Clear Tare", Aurora.Properties.Resources.eraser, 6 );
                }

            catch ( Exception Ex )
                {
                ErrorDialog.ShowException ( Ex );
                }

            }

        private void galleryControl1_ItemClicked ( object sender, GalleryItem item )
            {
            try
                {
                // The cast expects every item's Value to be a boxed int, as added in
                // ScaleMenu_OnShown.
                switch ( (int)item.Value )
                    {
                    case 0:
                        Template.Forms.frmDialog.Instance.ShowMessage("About", Template.Admin.AppPicker.StartApplication );
                        break;

                    case 1:
                        // SelectScale is given the current name and its result replaces it, which
                        // also retitles the popup through the ScaleName setter.
                        ScaleName = ScaleManager.SelectScale(ScaleName);
                        // UpdateUnits only starts tmrUnits, so the units caption is rewritten on
                        // its next tick rather than here.
                        UpdateUnits();
                        break;

                    case 2:
                        ScaleManager.ChangeUnits(ScaleName );
                        UpdateUnits();
                        break;

                    case 3:
                        // The popup is not closed here; tmrZero_Tick zeroes the scale and closes
                        // the popup once the countdown ends.
                        ZeroScale ();
                        break;

                    // Auto tare, clear tare and a confirmed manual tare close the popup once the
                    // scale command returns, zero after its countdown. If the command throws, the
                    // popup stays open and the error is shown.
                    case 4:
                        ScaleManager.AutoTare(ScaleName);
                        Close();
                        break;

                    case 5:
                        DoTare ();
                        break;

                    case 6:
                        ScaleManager.ClearTare(ScaleName);
                        Close();
                        break;

                    default:
                        ErrorDialog.ShowError ( "Not implemented" );
                        break;
                    }
                }

            catch ( Exception Ex )
                {
                ErrorDialog.ShowException ( Ex );
                }

            }
        /// <summary>
        /// Tare starts at 0 and is passed by ref so the dialog can fill it in. Only on OK is the
        /// weight sent and the popup closed, so cancelling changes nothing and leaves the popup
        /// open.
        /// </summary>
        private void DoTare ()
            {
            double Tare = 0;
            if ( Template.Forms.frmDialog.Instance.GetNumericValue ( "Manual Tare", ref Tare ) == DialogResult.OK )
                {
                ScaleManager.SetTareWeight(ScaleName,Tare);
                Close ();
                }
            }

        /// <summary>
        /// Counts down 3 seconds on the message window; tmrZero then zeroes and closes.
        /// </summary>
        private void ZeroScale()
            {
            // With a start of 3 and a 1000 ms interval, the first two ticks show 2 and then 1, and
            // the third tick, about three seconds in, zeroes the scale.
            ZeroTimer = 3;
            MsgDlg.Instance.ShowMessage ( ZeroTimer.ToString () );
            tmrZero.Enabled = true;
            }

        private void tmrZero_Tick ( object sender, EventArgs e )
            {
            try
                {
                // Trace: 3 becomes 2 and "2" is shown; 2 becomes 1 and "1" is shown; 1 becomes 0
                // and the else branch runs.
                ZeroTimer--;
                if ( ZeroTimer > 0 )
                    {
                    MsgDlg.Instance.Caption = ZeroTimer.ToString ();
                    }

                else
                    {
                    // The timer is disabled first so later ticks cannot repeat the zero. If Zero
                    // throws, the timer stays off, the exception goes only to Trace, and the popup
                    // stays open.
                    tmrZero.Enabled = false;
                    MsgDlg.Instance.Hide ();
                    ScaleManager.Zero(ScaleName);
                    Close ();
                    }
                }

            catch ( Exception Ex )
                {
                Trace.WriteLine ( Ex.ToString () );
                }

            }
        /// <summary>
        /// Closes by confirming the PopupDlg that hosts this panel; when the panel is not inside a
        /// PopupDlg, the call does nothing.
        /// </summary>
        private void Close()
            {
            var Popup = this.FindForm();
            if (  Popup != null &&  Popup is PopupDlg)
                ((PopupDlg)Popup).Confirm();
            }

        private void UpdateUnits()
            {
            tmrUnits.Enabled = true;
            }

        private void tmrUnits_Tick(object sender, EventArgs e)
            {
            try
                {
                // Disabling on the first tick makes the timer one-shot: each UpdateUnits call
                // gives one refresh, and calls made before the tick fire merge into a single
                // refresh.
                tmrUnits.Enabled = false;
                // Only the item whose Value is 2 gets a new caption; Refresh then repaints the
                // gallery. Any exception in this handler is dropped without a message.
                foreach (GalleryItem item in galleryControl1.Items)
                    {
                    if ((int)item.Value == 2)
                        {
                        item.Caption = ScaleManager.GetUnits(ScaleName);
                        }
                    }
                galleryControl1.Refresh();
                }
            catch
                {
                }
            }
        #endregion Private Methods

        #region Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose ( bool disposing )
            {
            if ( disposing && ( components != null ) )
                {
                components.Dispose ();
                }
            base.Dispose ( disposing );
            }

        private void InitializeComponent ()
            {
            galleryControl1 = new GalleryControl ();
            tmrZero = new Timer ();
            tmrUnits = new Timer ();
            SuspendLayout ();
            // 
            // galleryControl1
            // 
            galleryControl1.ArrowColor = Color.Black;
            galleryControl1.ArrowColorDisabled = Color.DarkGray;
            galleryControl1.ArrowColorPressed = Color.Green;
            galleryControl1.BackColor = Color.Gainsboro;
            galleryControl1.BorderColor = Color.Black;
            galleryControl1.BorderWidth = 0;
            galleryControl1.ButtonBorderColor = Color.Transparent;
            galleryControl1.ButtonBorderWidth = 1;
            galleryControl1.ButtonColor = Color.White;
            galleryControl1.ButtonColorPressed = Color.Black;
            // Four columns by two rows give eight cells, enough for the seven items added in
            // ScaleMenu_OnShown.
            galleryControl1.Columns = 4;
            galleryControl1.Dock = DockStyle.Fill;
            galleryControl1.Font = new Font ( "Arial", 12F, FontStyle.Bold );
            galleryControl1.HighlightColor = Color.White;
            galleryControl1.Images = null;
            galleryControl1.Location = new Point ( 0, 0 );
            galleryControl1.MultiSelect = false;
            galleryControl1.Name = "galleryControl1";
            galleryControl1.Rows = 2;
            galleryControl1.SelectedPage = 0;
            galleryControl1.ShadowColor = Color.Empty;
            galleryControl1.ShadowDepth = 0;
            galleryControl1.Size = new Size ( 444, 313 );
            galleryControl1.Spacing = 4;
            galleryControl1.TabIndex = 0;
            galleryControl1.Text = "galleryControl1";
            galleryControl1.TextColor = Color.Black;
            galleryControl1.TextColorPressed = Color.White;
            galleryControl1.TextStyle = TextStyle.Flat;
            galleryControl1.ItemClicked += galleryControl1_ItemClicked;
            // 
            // tmrZero
            // 
            tmrZero.Interval = 1000;
            tmrZero.Tick += tmrZero_Tick;
            // 
            // tmrUnits
            // 
            tmrUnits.Interval = 250;
            tmrUnits.Tick += tmrUnits_Tick;
            // 
            // ScaleMenu
            // 
            AutoScaleDimensions = new SizeF ( 96F, 96F );
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add ( galleryControl1 );
            Name = "ScaleMenu";
            Size = new Size ( 444, 313 );
            // Binding ScaleMenu_OnShown here means the gallery holds items only after the panel
            // has been shown.
            OnShown += new AdminEventHandler ( ScaleMenu_OnShown );
            ResumeLayout ( false );

            }

        private IContainer components;
        private GalleryControl galleryControl1;
        private Timer tmrZero;
        private Timer tmrUnits;
        #endregion
        }

    }

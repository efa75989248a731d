/*
 * Presents scale operations as a gallery of buttons inside a popup and runs the chosen one through
 * ScaleManager on the scale named by ScaleName. Each gallery item carries an integer Value, and
 * galleryControl1_ItemClicked switches on it to pick the action. Actions that finish the job call
 * Close, which confirms the hosting PopupDlg. Actions that change the scale or its units instead
 * arm tmrUnits, which relabels the unit item a quarter second later. tmrZero drives a countdown
 * that zeros the scale once ZeroTimer reaches zero.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SeltaTro.Garvevo;
using SeltaTro.Controls;
using Aurora.Properties;
using SeltaTro.Template.Forms;

namespace SeltaTro.Template.Admin
    {
    public class ScaleMenu : SeltaTro.Controls.PopupPanel
        {
        #region Properties

        /// <summary>
        /// Setting the name also retitles the popup, giving "Scale 2" for a value of "2".
        /// </summary>
        public string ScaleName
            {
            get { return _ScaleName; }
            set 
                { 
                _ScaleName = value;
                Caption = string.Format( "Scale {0}", value );
                }
            }

        #endregion

        #region Constructors

        public ScaleMenu()
            {
            InitializeComponent( );
            }

        #endregion

        #region Events

        /// <summary>
        /// Rebuilds the gallery each time the popup opens; the third argument of AddItem is the
        /// Value that the click handler switches on.
        /// </summary>
        private void ScaleMenu_OnShown( )
            {
            try
                {
                galleryControl1.Items.Clear( );
                galleryControl1.AddItem( "About", Resources.info, 0 );
                ScaleManager.ScaleList( );
                galleryControl1.AddItem( "Select Scale", Resources.balance, 1 );
                galleryControl1.AddItem( "Zero", Resources.Zero, 3 );
                }
            catch (Exception ex)
                {
                SeltaTro.Forms.ErrorDialog.ShowException( ex );
                }
            }

        private void galleryControl1_ItemClicked( object sender, SeltaTro.Controls.GalleryItem item )
            {
            try
                {
                // Any Value without a matching case shows "Not implemented".
                switch ((int)item.Value)
                    {
                    case 0:
                        // About
                        frmDialog.Instance.ShowMessage( "About", AppPicker.StartApplication );
                        break;

                    case 1:
                        // Select Scale
                        ScaleName = ScaleManager.SelectScale( ScaleName );
                        UpdateUnits( );
                        break;

                    case 2:
                        // Change Units
                        ScaleManager.ChangeUnits( ScaleName );
                        UpdateUnits( );
                        break;

                    case 3:
                        // Zero Scale
                        ZeroScale( );
                        break;

                    // Auto tare and clear tare close the popup at once, while manual tare closes
                    // it only after a weight has been entered.
                    case 4:
                        // AutoTare
                        ScaleManager.AutoTare( ScaleName );
                        Close( );
                        break;

                    case 5:
                        // Manual Tare
                        DoTare( );
                        break;

                    case 6:
                        // ClearTare
                        ScaleManager.ClearTare( ScaleName );
                        Close( );
                        break;

                    default:
                        SeltaTro.Forms.ErrorDialog.ShowError( "Not implemented" );
                        break;
                    }
                }
            catch (Exception ex)
                {
                SeltaTro.Forms.ErrorDialog.ShowException( ex );
                }
            }

        /// <summary>
        /// The prompt starts at 0, and the tare is applied only when the dialog returns OK;
        /// cancelling leaves the popup open.
        /// </summary>
        private void DoTare( )
            {
            double tareWeight = 0;
            if (frmDialog.Instance.GetNumericValue( "Manual Tare", ref tareWeight ) == DialogResult.OK)
                {
                ScaleManager.SetTareWeight( ScaleName, tareWeight );
                Close( );
                }
            }

        private void ZeroScale( )
            {
            ScaleManager.Zero( ScaleName );
            Close( );
            }

        /// <summary>
        /// While enabled, runs once a second: it counts ZeroTimer down and shows the remaining
        /// count as the message dialog caption. When the count reaches zero, the timer stops, the
        /// dialog hides and the scale is zeroed. Starting from 3, the ticks show 2 and then 1, and
        /// the third tick zeros the scale. Errors are only written to the trace.
        /// </summary>
        private void tmrZero_Tick(object sender, EventArgs e)
            {
            try
                {
                ZeroTimer--;
                if (ZeroTimer > 0)
                    SeltaTro.Forms.MsgDlg.Instance.Caption = ZeroTimer.ToString( );
                else
                    {
                    tmrZero.Enabled = false;
                    SeltaTro.Forms.MsgDlg.Instance.Hide( );
                    ScaleManager.Zero( ScaleName );
                    Close( );
                    }
                }
            catch(Exception ex)
                {
                System.Diagnostics.Trace.WriteLine( ex.ToString( ) );
                }
            }

        /// <summary>
        /// Closes by confirming the hosting PopupDlg; if the panel sits in any other form, or in
        /// none, nothing happens.
        /// </summary>
        private void Close( )
            {
            Control f = FindForm( );
            if ((f != null) && (f is SeltaTro.Forms.PopupDlg))
                (f as SeltaTro.Forms.PopupDlg).Confirm( );
            }

        /// <summary>
        /// Arms tmrUnits, so the relabel happens on its next tick, 250 ms later.
        /// </summary>
        private void UpdateUnits( )
            {
            tmrUnits.Enabled = true;
            }

        private void tmrUnits_Tick( object sender, EventArgs e )
            {
            try
                {
                // The timer is stopped first, so each UpdateUnits call produces a single relabel.
                tmrUnits.Enabled = false;
                foreach (SeltaTro.Controls.GalleryItem item in galleryControl1.Items)
                    {
                    // Only the item whose Value is 2 gets the current unit text as its caption,
                    // and any exception during the refresh is ignored.
                    if ((int)item.Value == 2)
                        item.Caption = ScaleManager.GetUnits( ScaleName );
                    }
                galleryControl1.Refresh( );
                }
            catch
                {
                }
            }

        #endregion

        #region Private Data

        int ZeroTimer;
        string _ScaleName;

        #endregion

        #region Windows Designer
        protected override void Dispose( bool disposing )
            {
            if (disposing && (components != null))
                {
                components.Dispose();
                }
            base.Dispose(disposing);
            }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent( )
        {
            this.galleryControl1 = new SeltaTro.Controls.GalleryControl();
            this.tmrZero = new System.Windows.Forms.Timer();
            this.tmrUnits = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // galleryControl1
            // 
            this.galleryControl1.ArrowColor = System.Drawing.Color.Black;
            this.galleryControl1.ArrowColorDisabled = System.Drawing.Color.DarkGray;
            this.galleryControl1.ArrowColorPressed = System.Drawing.Color.Green;
            this.galleryControl1.BackColor = System.Drawing.Color.Gainsboro;
            this.galleryControl1.BorderColor = System.Drawing.Color.Black;
            this.galleryControl1.BorderWidth = 0;
            this.galleryControl1.ButtonBorderColor = System.Drawing.Color.Transparent;
            this.galleryControl1.ButtonBorderWidth = 1;
            this.galleryControl1.ButtonColor = System.Drawing.Color.White;
            this.galleryControl1.ButtonColorPressed = System.Drawing.Color.Black;
            this.galleryControl1.Columns = 4;
            this.galleryControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.galleryControl1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.galleryControl1.HighlightColor = System.Drawing.Color.White;
            this.galleryControl1.Images = null;
            this.galleryControl1.Location = new System.Drawing.Point(0, 0);
            this.galleryControl1.MultiSelect = false;
            this.galleryControl1.Name = "galleryControl1";
            this.galleryControl1.Rows = 2;
            this.galleryControl1.SelectedPage = 0;
            this.galleryControl1.ShadowColor = System.Drawing.Color.Empty;
            this.galleryControl1.ShadowDepth = 0;
            this.galleryControl1.Size = new System.Drawing.Size(444, 313);
            this.galleryControl1.Spacing = 4;
            this.galleryControl1.TabIndex = 0;
            this.galleryControl1.Text = "galleryControl1";
            this.galleryControl1.TextColor = System.Drawing.Color.Black;
            this.galleryControl1.TextColorPressed = System.Drawing.Color.White;
            this.galleryControl1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            this.galleryControl1.ItemClicked += new SeltaTro.Controls.GalleryControl.ItemClickedHandler(this.galleryControl1_ItemClicked);
            // 
            // tmrZero
            // 
            this.tmrZero.Interval = 1000;
            this.tmrZero.Tick += new System.EventHandler(this.tmrZero_Tick);
            // 
            // tmrUnits
            // 
            this.tmrUnits.Interval = 250;
            this.tmrUnits.Tick += new System.EventHandler(this.tmrUnits_Tick);
            // 
            // ScaleMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.galleryControl1);
            this.Name = "ScaleMenu";
            this.Size = new System.Drawing.Size(444, 313);
            this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.ScaleMenu_OnShown);
            this.ResumeLayout(false);

            }

        #endregion
        private System.ComponentModel.IContainer components;
        private SeltaTro.Controls.GalleryControl galleryControl1;
        private System.Windows.Forms.Timer tmrZero;
        private System.Windows.Forms.Timer tmrUnits;


        #endregion
        }
    }

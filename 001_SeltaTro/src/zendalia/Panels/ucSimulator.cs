/*
 * Shows the gross weight and units of one named scale, beside a one-key keyboard whose gear key
 * opens a scale menu. Start arms the refresh timer and builds the key once; Stop halts the timer.
 * Picking another scale in the menu changes ScaleName, which raises OnScaleChanged.
 */
using System;
using System.Linq;
using System.Timers;
using System.Windows.Forms;

using SeltaTro;
using SeltaTro.Utility;
using SeltaTro.Garvevo;
using SeltaTro.Controls;

namespace zendalia.Panels
{
    public partial class ucSimulator : UserControl
    {
        #region Private Members

        /// <summary>
        /// Writing this field directly skips DoScaleChanged, so no OnScaleChanged is raised.
        /// </summary>
        public string _ScaleName;

        #endregion

        #region Public Properties

        /// <summary>
        /// Raises the event only when the new name differs by string equality.
        /// </summary>
        public string ScaleName { get { return _ScaleName; } set { if (_ScaleName != value) { _ScaleName = value; DoScaleChanged(); } } }
        public event SeltaTro.Scales.ScaleChangedHandler OnScaleChanged;

        #endregion
        #region Public Methods

        public ucSimulator()
        {
            InitializeComponent();
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Rebuilds the keyboard as a single F2 gear key at column 0, row 1. Its border uses the
        /// keyboard's back colour.
        /// </summary>
        private void CreateKeys()
        {
            try
            {
                customKeyboard1.Keys.Clear();

                KeyboardKey key = new KeyboardKey();
                key.SpecialKey = KeyboardKey.SpecialKeyCode.F2;
                key.ImageDown = Aurora.Properties.Resources.gear;
                key.ImageUp = Aurora.Properties.Resources.gear;                          
                key.Column = 0;
                key.Row = 1;
                key.BorderColor = customKeyboard1.BackColor;
                customKeyboard1.AddKey(key);
                customKeyboard1.Rows = 2;
                customKeyboard1.Visible = true;
                customKeyboard1.Refresh();
            }
            catch (Exception Ex)
            {
                System.Diagnostics.Trace.WriteLine(Ex);
            }
        }

        private void DoScaleChanged()
        {
            try
            {
                if (OnScaleChanged != null)
                {
                    OnScaleChanged(ScaleName);
                }
            }
            catch (Exception Ex)
            {
                System.Diagnostics.Trace.WriteLine(Ex.ToString());
            }
        }


        #endregion

        #region Public Methods

        public void Start()
        {
            // Overrides the designer's 250 ms interval, so the weight refreshes twice a second.
            WatchDogTimer.Interval = 500;
            WatchDogTimer.Enabled = true;

            // Keys are built only on the first Start; later calls reuse them.
            if (customKeyboard1.Keys.Count < 1)
            {
                CreateKeys();
            }
        }

        public void Stop()
        {
            WatchDogTimer.Enabled = false;
        }

        #endregion


        private void WatchDog_Tick(object sender, EventArgs e)
        {
            try
            {
                double gross = SeltaTro.Garvevo.ScaleManager.Gross(ScaleName);
                string units = SeltaTro.Garvevo.ScaleManager.GetUnits(ScaleName);

                // The format {0:00} pads to two digits and rounds off decimals. For example, 7.6
                // with units lb shows as 08 lb.
                label3D1.Text = string.Format("{0:00} {1}", gross, units);
            }
            catch { }
        }

        private void customKeyboard1_OnKeyPreview(KeyPreviewArgs args)
        {
            args.Ignore = true;

            if (args.key.SpecialKey == KeyboardKey.SpecialKeyCode.F2)
            {
                string password = SeltaTro.Utility.LocalSettings.ReadString("Passwords", "Scale Menu", string.Empty);

                // An empty or missing Scale Menu password opens the menu straight away. Otherwise
                // the dialog entry must match the stored password.
                if (string.IsNullOrEmpty(password) || password == SeltaTro.Forms.PasswordDialog.GetPassword())
                {
                    using (SeltaTro.Controls.Scales.ScaleMenu scaleMenu = new SeltaTro.Controls.Scales.ScaleMenu())
                    {
                        scaleMenu.ScaleName = ScaleName;

                        SeltaTro.Forms.PopupDlg.ShowPanel(scaleMenu);

                        if (ScaleName != scaleMenu.ScaleName)
                        {
                            // Going through ScaleName means listeners are told of the new scale by
                            // OnScaleChanged.
                            ScaleName = scaleMenu.ScaleName;
                        }
                    }
                }
            }
        }


        private void trafficLight1_Click(object sender, EventArgs e)
        {

        }


    }

}

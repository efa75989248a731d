/*
 * Displays one scale's weight and offers two keys, one for the diagnostics popup and one for the
 * scale menu, which can be password-protected. Most weight, tare and stability properties forward
 * ScaleName to ScaleManager, so they return live values rather than cached ones. A 250 ms designer
 * timer refreshes the weight label and the traffic light; Start builds the keyboard keys and Stop
 * only clears the Started flag. When the scale menu picks a name known to Transmitter, the change
 * is raised through OnScaleChanged; otherwise the name is stored locally.
 */
using System;
using System.Windows.Forms;
using SeltaTro.Garvevo;
using SeltaTro.Controls;
using SeltaTro.Controls.Scales;
using SeltaTro.Template.Code;
using SeltaTro.Forms;
using SeltaTro.Utility;
using System.Diagnostics;

namespace SeltaTro.Scales
{
	/// <summary>
	/// Raised with the name chosen in the scale menu when that name is a key of Transmitter.Scales.
	/// </summary>
	public delegate void ScaleChangedHandler(string Selected);

	public partial class ScaleControl : UserControl
    {
        private bool     _AutoChangeLight = true;
        private bool     _CanPressLight = true;
        private bool     _GoodZero;
        private int      _Interval = 100;
        private bool     _RequireStability = true;
        private string   _ScaleName  = "A";
        private bool     _ShowNTEP;
        private bool     _ShowScaleSelect;
        private bool     _ShowTareButton = true;
        private bool     _ShowUnitsSelect;
        private bool     _ShowZeroButton = true;
        private int      _StableTime = 3;
        private bool     _Started;
        private static bool _PhotoEyesTriggered;

        public double AveragePieceWeight { get; set; }
        
        public bool AutoChangeLight
		{
			get { return _AutoChangeLight; }
            set { _AutoChangeLight = value; }
		}

        /// <summary>
        /// Piece count from net weight, computed only on Windows CE and only when
        /// AveragePieceWeight is positive; otherwise 0. Convert.ToInt32 rounds, so HiResNet 10.0
        /// with a piece weight of 0.4 gives 25, and 10.3 gives 26 (25.75 rounded).
        /// </summary>
        public int Count
        {
            get 
            {
				if (Environment.OSVersion.Platform == PlatformID.WinCE && AveragePieceWeight > 0)
					return Convert.ToInt32(this.HiResNet / AveragePieceWeight);
				
				return 0;
            }
        }

        public bool GoodPhotoEyeZero
        {
            get { return _GoodZero; }
        }

        public double Gross
        {
			get { return GetGrossWeight(ScaleName, false); }
        }

        public double HiResNet
        {
                get { return ScaleManager.HiResNet(ScaleName); }
        }

        public int Interval
        {
            get { return _Interval; }
			// Clamps to 20 to 1000: setting 5 stores 20, setting 5000 stores 1000, and 250 is
			// kept.
			set
			{
				if (value < 20)
					_Interval = 20;
				else if (value > 1000)
					_Interval = 1000;
				else
					_Interval = value;
			}
		}

	    public bool CanPressLight
	    {
	        get { return _CanPressLight; }
	        set { _CanPressLight = value; }
	    }

		/// <summary>
		/// Reads and writes one ScaleManager value that takes no scale name, so every ScaleControl
		/// sees the same light state.
		/// </summary>
		public TrafficLight.LightState LightState
		{
			get
			{ 
				return ScaleManager.LightState;
			}
			set
			{
				ScaleManager.LightState = value;
			}
		}

        public double MaxLoad
        {
            get { return 0; }
        }

        public double Net
        {
            get { return GetNetWeight(ScaleName, RequireStability); }
        }

        public bool RequireStability
        {
            get { return _RequireStability; }
            set { _RequireStability = value; }
        }

        /// <summary>
        /// On Windows CE the name is read from LocalSettings section "Scale", keyed by this
        /// control's Name, with "A" for a missing or empty entry; _ScaleName is returned only on
        /// other platforms. The setter ignores null or empty values.
        /// </summary>
        public string ScaleName
        {
			get
			{
				if (Environment.OSVersion.Platform == PlatformID.WinCE)
				{
					string result = LocalSettings.ReadString("Scale", this.Name, "A");

					if (string.IsNullOrEmpty(result))
						return "A";
					else
						return result;
				}					
				else
					return _ScaleName;
			}
		    set
			{
				if (!string.IsNullOrEmpty(value))
					_ScaleName = value;
			}
		}

        public bool ShowNTEP
        {
            get { return _ShowNTEP; }
            set { _ShowNTEP = value; }
        }

        public bool ShowTareButton
        {
            get { return _ShowTareButton; }
            set { _ShowTareButton = value; }
        }

		public bool ShowTrafficLight { get; set; }

		public bool ShowScaleSelect
        {
            get { return _ShowScaleSelect; }
            set { _ShowScaleSelect = value; }
        }

        public bool ShowUnitsSelect
        {
            get { return _ShowUnitsSelect; }
            set { _ShowUnitsSelect = value; }
        }

        public bool ShowZeroButton
        {
            get { return _ShowZeroButton; }
            set { _ShowZeroButton = value; }
        }

        public bool Stable
        {
            get { return ScaleManager.IsStable(ScaleName); }
        }

        public bool Started { get { return _Started; } }

        public bool PresetTare
        {
            get { return ScaleManager.CheckForTare(ScaleName); }
        }

        public double Tare
       {
			get { return ScaleManager.Tare(ScaleName); }
			set { ScaleManager.SetTareWeight(ScaleName, value); }
       }

        public string     TarePassword { get; set; }

        public string     ZeroPassword { get; set; }

        public int StableTime
        {
            get { return _StableTime; }
            set { _StableTime = value; }
        }

        public static bool PhotoEyesTriggered
        {
            get { return _PhotoEyesTriggered; }
            private set { _PhotoEyesTriggered = value; }
        }

        public event ScaleChangedHandler OnScaleChanged;


        public ScaleControl()
        {
            InitializeComponent();
        }

       /// <summary>
       /// ucScales calls this only for scales that ScaleManager reports as valid names.
       /// </summary>
       public void Start()
       {
            this._Started = true;
            CreateKeys();
        }

       public void Stop()
       {
            this._Started = false;        
       }

       /// <summary>
       /// Clears the existing keys first so repeated Start calls do not stack duplicates. It then
       /// places F1 (folder image) and F2 (gear image) in column 0, rows 0 and 1, and sets Rows to
       /// the key count, 2, so the one-column keyboard has one row per key. Any exception is shown
       /// in an ErrorDialog instead of propagating.
       /// </summary>
       private void CreateKeys()
       {
           try
           {
               customKeyboard1.Keys.Clear();
               KeyboardKey key = new KeyboardKey();
               key.SpecialKey = KeyboardKey.SpecialKeyCode.F1;
               key.ImageDown = Aurora.Properties.Resources.folder;
               key.ImageUp = Aurora.Properties.Resources.folder;
               key.Column = 0;
               key.Row = 0;
               key.BorderColor = customKeyboard1.BackColor;
               this.customKeyboard1.AddKey(key);
                              
               key = new KeyboardKey();
               key.SpecialKey = KeyboardKey.SpecialKeyCode.F2;
               key.ImageDown = Aurora.Properties.Resources.gear;
               key.ImageUp = Aurora.Properties.Resources.gear;
               key.Column = 0;
               key.Row = 1;
               key.BorderColor = customKeyboard1.BackColor;
               this.customKeyboard1.AddKey(key);
               
               this.customKeyboard1.Rows = customKeyboard1.Keys.Count;

               customKeyboard1.Visible = true;
               customKeyboard1.Refresh();

           }
           catch (Exception ex)
           {
               ErrorDialog.ShowException(ex);
           }
       }
		
		public double GetGrossWeight(string scale, bool stable)
        {
            return ScaleManager.Gross(scale);
        }

		public float GetNetWeight(string scale, bool stable)
        {
            return ScaleManager.Net(scale);
        }

        /// <summary>
        /// Shows the gross weight and units of ScaleManager.Selected, formatted with at least two
        /// integer digits: 5.6 with units lb becomes "06 lb". Exceptions are written to the console
        /// instead of escaping the tick handler.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                label3D1.Text = string.Format("{0:00} {1}", ScaleManager.Gross(ScaleManager.Selected), ScaleManager.GetUnits(ScaleManager.Selected));
                trafficLight1.State = LightState;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Passes this control's scale name to the popup and disposes the popup once
        /// PopupDlg.ShowPanel returns or throws.
        /// </summary>
        private void ShowNTEPMenu()
        {
            NTEPMenuControl panel = new NTEPMenuControl();

            try
            {
                panel.ScaleName = ScaleName;
                PopupDlg.ShowPanel(panel);
            }
            finally
            {
                panel.Dispose();
            }
        }

        /// <summary>
        /// F1 opens the diagnostics popup. F2 opens the scale menu; it prompts for a password only
        /// when the "Passwords"/"Scale Menu" setting is non-empty, and otherwise opens the menu
        /// directly.
        /// </summary>
        private void customKeyboard1_OnKeyPreview(KeyPreviewArgs args)
        {
            args.Ignore = true;

            if (args.key.SpecialKey == KeyboardKey.SpecialKeyCode.F1)
            {
                ShowNTEPMenu();
            }

            if (args.key.SpecialKey == KeyboardKey.SpecialKeyCode.F2)
            {
                string Passwd = LocalSettings.ReadString("Passwords", "Scale Menu", String.Empty);

                if (string.IsNullOrEmpty(Passwd) || Passwd == PasswordDialog.GetPassword())
                {
					ScaleMenu menu = new ScaleMenu();
					
                    try
                    {
						menu.ScaleName = ScaleName;
                        PopupDlg.ShowPanel(menu);

                        // When the menu returns a different name, a name present in
                        // Transmitter.Scales is only reported through OnScaleChanged and this
                        // control keeps its own name. Any other name is adopted and written to
                        // LocalSettings, which is where the Windows CE getter reads it from.
                        if (ScaleName != menu.ScaleName)
                        {
                            if (Transmitter.Scales.ContainsKey(menu.ScaleName))
                                DoScaleChanged(menu.ScaleName);
                            else
                            {
                                this.ScaleName = menu.ScaleName;
                                LocalSettings.WriteString("Scale", this.Name, menu.ScaleName);
                            }
                        }
                    }
                    finally
                    {
                         menu.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Exceptions thrown by handlers are traced and swallowed, so the key handler finishes and
        /// the menu is still disposed.
        /// </summary>
        private void DoScaleChanged(string Selected)
        {
            try
            {
                if (OnScaleChanged != null)
                    OnScaleChanged(Selected);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }
    }
}

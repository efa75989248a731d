using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SeltaTro.Admin;
using SeltaTro.Forms;
using SeltaTro.Garvevo;
using SeltaTro.Utility;

namespace SeltaTro.Controls
{
    /// <summary>
    /// The logo on the main screens. Held down for TimerDuration seconds it asks for a password
    /// and opens the settings menu: the technician password opens the Technician pages, the user
    /// password the User pages. BeforePassword and AfterPassword let the screen stop and restart
    /// around it.
    /// </summary>
    public class LogoButton : TransparentControl
    {
        public delegate void LogoEventHandler();

        #region Private Variables

        System.ComponentModel.IContainer components;

        Timer holdTimer;

        bool _IsPressed;

        #endregion Private Variables

        #region Public Events

        public event LogoEventHandler AfterPassword;

        public event LogoEventHandler BeforePassword;

        #endregion Public Events

        #region Public Properties

        /// <summary>
        /// The pictures of the logo when pressed and released, read from ButtonDown.png and
        /// ButtonUp.png in the program folder, where the admin Logos pages put them.
        /// </summary>
        public static Bitmap ButtonDown { get; set; } = LoadLogo("ButtonDown.png");

        public static Bitmap ButtonUp { get; set; } = LoadLogo("ButtonUp.png");

        public bool IsPressed
        {
            get { return _IsPressed; }
            set { _IsPressed = value; Refresh(); }
        }

        /// <summary>
        /// Used when LocalSettings Passwords/Tech is not set.
        /// </summary>
        public string TechPassword { get; set; }

        /// <summary>
        /// Seconds the logo must be held.
        /// </summary>
        public int TimerDuration { get; set; }

        /// <summary>
        /// Used when LocalSettings Passwords/User is not set.
        /// </summary>
        public string UserPassword { get; set; }

        #endregion Public Properties

        public LogoButton()
        {
            InitializeComponent();
            TimerDuration = 3;
        }

        private static Bitmap LoadLogo(string name)
        {
            string file = Path.Combine(ScaleManager.ProgramFolder, name);
            if (!File.Exists(file))
                return null;
            using (Image image = Image.FromFile(file))
            {
                return new Bitmap(image);
            }
        }

        #region Paint

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Leave Empty
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            using (Bitmap Buffer = new Bitmap(Math.Max(Width, 1), Math.Max(Height, 1)))
            {
                using (Graphics g = Graphics.FromImage(Buffer))
                {
                    if (BackColor == Color.Transparent)
                        DrawBackground(g);
                    else
                        g.Clear(BackColor);

                    Bitmap logo = (IsPressed && ButtonDown != null) ? ButtonDown : ButtonUp;
                    if (logo != null)
                    {
                        // Scaled to fit, keeping its proportions, and centred.
                        double scale = Math.Min((double)Width / logo.Width, (double)Height / logo.Height);
                        int w = (int)(logo.Width * scale);
                        int h = (int)(logo.Height * scale);
                        g.DrawImage(logo, new Rectangle((Width - w) / 2, (Height - h) / 2, w, h));
                    }
                }
                pe.Graphics.DrawImage(Buffer, 0, 0);
            }
        }

        #endregion Paint

        #region Overrides

        protected override void OnMouseDown(MouseEventArgs e)
        {
            IsPressed = true;
            holdTimer.Interval = Math.Max(TimerDuration, 1) * 1000;
            holdTimer.Enabled = true;
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Letting go before the time is up does nothing.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            holdTimer.Enabled = false;
            IsPressed = false;
            base.OnMouseUp(e);
        }

        #endregion Overrides

        private void holdTimer_Tick(object sender, EventArgs e)
        {
            holdTimer.Enabled = false;
            IsPressed = false;
            // The finger is still down: let go of the mouse so the password dialog gets the taps.
            Capture = false;
            ShowAdmin();
        }

        /// <summary>
        /// A cancelled or wrong password opens nothing. AfterPassword is raised in every case, so
        /// a screen stopped by BeforePassword always starts again.
        /// </summary>
        private void ShowAdmin()
        {
            if (BeforePassword != null)
                BeforePassword();
            try
            {
                string password = PasswordDialog.GetPassword();
                if (!string.IsNullOrEmpty(password))
                {
                    if (password == LocalSettings.ReadString("Passwords", "Tech", TechPassword ?? string.Empty))
                        Administration.ShowAdmin(AdminGroup.Technician);
                    else if (password == LocalSettings.ReadString("Passwords", "User", UserPassword ?? string.Empty))
                        Administration.ShowAdmin(AdminGroup.User);
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
            finally
            {
                if (AfterPassword != null)
                    AfterPassword();
            }
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion Dispose

        #region Designer generated code

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            holdTimer = new Timer(components);
            holdTimer.Tick += new EventHandler(holdTimer_Tick);
        }

        #endregion Designer generated code
    }
}

/*
 * Hosts four scale controls above a START button. The designer labels them steer axle, drive axle,
 * trailer axle and gross weight. Start and Stop pass through to each scale in that order. Clicking
 * START saves each scale's current name to the Scales section of local settings.
 */
using System;
using System.Windows.Forms;

namespace zendalia.Panels
{
    public partial class ucScales : UserControl
    {
        #region Public Properties
        /// <summary>
        /// Reads and writes the START button's text directly, so a caller can relabel the button at
        /// run time.
        /// </summary>
        public String Caption
        {
            get { return btnStart.Text; }
            set { btnStart.Text = value; }
        }

        #endregion

        public ucScales()
        {
            InitializeComponent();
        }

        public void Start()
        {
            // If one scale throws, the scales after it are skipped. The exception is only traced
            // and never reaches the caller.
            try
            {
                scale1.Start();
                scale2.Start();
                scale3.Start();
                scale4.Start();
            }
            catch (Exception Ex)
            {
                System.Diagnostics.Trace.WriteLine(Ex.ToString());
            }
        }

        public void Stop()
        {
            // Same rule as Start: a failure stops the remaining scales and is only traced.
            try
            {
                scale1.Stop();
                scale2.Stop();
                scale3.Stop();
                scale4.Stop();
            }
            catch (Exception Ex)
            {
                System.Diagnostics.Trace.WriteLine(Ex.ToString());
            }
        }

        private void panel2_Resize(object sender, EventArgs e)
        {
            
        }

        private void START_Click(object sender, EventArgs e)
        {
            try
            {
                // Keys Scale1 to Scale4 follow the panels from top to bottom. Each value is the
                // scale's current ScaleName, which the designer sets to A.
                SeltaTro.Utility.LocalSettings.WriteString("Scales", "Scale1", scale1.ScaleName);
                SeltaTro.Utility.LocalSettings.WriteString("Scales", "Scale2", scale2.ScaleName);
                SeltaTro.Utility.LocalSettings.WriteString("Scales", "Scale3", scale3.ScaleName);
                SeltaTro.Utility.LocalSettings.WriteString("Scales", "Scale4", scale4.ScaleName);
            }
            catch (Exception Ex)
            {
                System.Diagnostics.Trace.WriteLine(Ex.ToString());
            }
        }

        private void logoButton1_BeforePassword()
        {
            
        }

        private void logoButton1_AfterPassword()
        {
            
        }

    }
}

/*
 * Stacks up to four ScaleControls, for scales A, B, C and S, above a Close button whose click is
 * forwarded through ButtonClicked. The scale controls exist only on Windows CE, where the
 * constructor creates them and Start shows and starts those whose names ScaleManager accepts as
 * valid. On other platforms the panels stay empty and Start and Stop only toggle IsActive.
 */
using System;
using System.Windows.Forms;
using SeltaTro.Forms;
using SeltaTro.Garvevo;

namespace SeltaTro.Scales
{
   public partial class ucScales : UserControl
    {
        public ucScales()
        {
            try
            {
               InitializeComponent();
               
               if (Environment.OSVersion.Platform == PlatformID.WinCE)
                {
					// Only scale A is made visible here; B, C and S get their visibility in Start.
					scaleA = new ScaleControl();
					this.pnlA.Controls.Add(scaleA);
					scaleA.ScaleName = "A";
					scaleA.Parent = pnlA;
					scaleA.Dock = DockStyle.Fill;
					scaleA.Visible = true;

					scaleB = new ScaleControl();
					this.pnlB.Controls.Add(scaleB);
					scaleB.ScaleName = "B";
					scaleB.Parent = pnlB;
					scaleB.Dock = DockStyle.Fill;

					scaleC = new ScaleControl();
					this.pnlC.Controls.Add(scaleC);
					scaleC.ScaleName = "C";
					scaleC.Parent = pnlC;
					scaleC.Dock = DockStyle.Fill;

					scaleS = new ScaleControl();
					this.pnlS.Controls.Add(scaleS);
					scaleS.ScaleName = "S";
					scaleS.Parent = pnlS;
					scaleS.Dock = DockStyle.Fill;
				}
            }
            catch (Exception ex)
            {
               ErrorDialog.ShowException(ex);
            }
        }

        /// <summary>
        /// Gives A, B and C a quarter of the client height each, and S, docked to fill, takes the
        /// remainder. With a height of 397, A to C get 99 each and S gets 100.
        /// </summary>
        private void pnlClient_Resize(object sender, EventArgs e)
        {
            pnlA.Height = pnlClient.Height / 4;
            pnlB.Height = pnlA.Height;
            pnlC.Height = pnlA.Height;
       }

        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                if (ButtonClicked != null)
                    ButtonClicked(sender, e);

            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        public void Start()
        {
            try
            {
                IsActive = true;
                 
                if (Environment.OSVersion.Platform == PlatformID.WinCE)
                {
					// Scale A stays visible even when its name is invalid; it is only not started.
					if (ScaleManager.IsValidName("A"))
						scaleA.Start();

					scaleB.Visible = ScaleManager.IsValidName("B");
					scaleC.Visible = ScaleManager.IsValidName("C");
					scaleS.Visible = ScaleManager.IsValidName("S");

					if (ScaleManager.IsValidName("B"))
						scaleB.Start();

					if (ScaleManager.IsValidName("C"))
						scaleC.Start();

					if (ScaleManager.IsValidName("S"))
						scaleS.Start();
				}

            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        public void Stop()
        {
            try
            {
                IsActive = false;

                // Stops all four controls without checking validity, since Stop only clears each
                // control's Started flag.
                if (Environment.OSVersion.Platform == PlatformID.WinCE)
                {
                    scaleA.Stop();
                    scaleB.Stop();
                    scaleC.Stop();
                    scaleS.Stop();
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }
    }
}

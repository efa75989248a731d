/*
 * A borderless, maximized main form that builds its content after it is created. A timer that is
 * enabled in the designer fires after 250 ms. On that first tick it disables itself, creates a
 * ucMain, docks it to fill the form and calls Start. Any exception from that setup goes to
 * ErrorDialog.ShowException.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SeltaTro.Forms;

namespace SeltaTro.Template
{
    public class frmMain : System.Windows.Forms.Form
    {
        private zendalia.Panels.ucMain main;
        private System.Windows.Forms.Timer tmrStart;

        private System.ComponentModel.IContainer components;

        public frmMain()
        {
            InitializeComponent();
        }

        private void tmrStart_Tick(object sender, EventArgs e)
        {
            try
            {
                // Disabling the timer first makes the tick run once. Otherwise every 250 ms tick
                // would add another ucMain. It also stays off if the setup below throws.
                tmrStart.Enabled = false;
                main = new zendalia.Panels.ucMain();
                Controls.Add(main);
                main.Parent = this;
                main.Dock = DockStyle.Fill;
                main.Visible = true;
                main.Start();
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tmrStart = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // tmrStart
            // 
            this.tmrStart.Enabled = true;
            this.tmrStart.Interval = 250;
            this.tmrStart.Tick += new System.EventHandler(this.tmrStart_Tick);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.Gainsboro;
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmMain";
            this.Text = "frmMain";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }
        #endregion
        #endregion

    }
}

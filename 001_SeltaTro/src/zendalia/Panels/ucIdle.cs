/*
 * Displays a full-size caption, by default SYSTEM OFFLINE, with a five-second timer that runs from
 * the start and again while the label is held down. Releasing the label or the first tick stops
 * the timer, and the tick does nothing else.
 */
using System;
using System.Windows.Forms;
using SeltaTro.Controls;

namespace zendalia.Panels
{
    public partial class ucIdle : UserControl
    {

        #region "Public properties"

        public string Caption
        {
            get { return label3D1.Text; }
            set { label3D1.Text = value; }
        }

        #endregion

        public ucIdle()
        {
            InitializeComponent();
        }

        private void tmrRestart_Tick(object sender, EventArgs e)
        {
            tmrRestart.Enabled = false;
        }

        private void label3D1_MouseDown(object sender, MouseEventArgs e)
        {
            tmrRestart.Enabled = true;
        }

        private void label3D1_MouseUp(object sender, MouseEventArgs e)
        {
            tmrRestart.Enabled = false;
        }

    }

}

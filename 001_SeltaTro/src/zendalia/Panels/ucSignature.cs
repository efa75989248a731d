/*
 * Shows a signature pad under a header. A 250 ms timer enables the SIGNATURE COMPLETE button only
 * while the drawing panel reports it is signed.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace zendalia.Panels
{
    public partial class ucSignature : UserControl
    {
        public ucSignature()
        {
            InitializeComponent();
        }

        public void Clear()
        {
            try
            {
                drawingPanel1.Clear();
            }
            catch (Exception Ex)
            {
                System.Diagnostics.Trace.WriteLine(Ex.ToString());
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                // Errors are swallowed; the next tick tries again.
                button1.Enabled = drawingPanel1.IsSigned;
            }
            catch { }
        }
    }
}

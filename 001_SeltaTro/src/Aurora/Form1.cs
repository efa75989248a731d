using System;
using System.Windows.Forms;
using SeltaTro.Forms;
using SeltaTro.Template.Forms;
using zendalia.Panels;

namespace Aurora
{
    /// <summary>
    /// The kiosk's main window: one ucMacroRunner over the whole screen.
    /// </summary>
    public class Form1 : Form
    {
        private ucMacroRunner runner;

        public Form1()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            // Without a window manager Maximized keeps the designer size, so the screen is set.
            Bounds = Screen.PrimaryScreen.Bounds;
            KeyPreview = true;

            // Workers marshal their prompts through the dialog, so it is made on this thread.
            frmDialog dialog = frmDialog.Instance;

            runner = new ucMacroRunner();
            runner.Dock = DockStyle.Fill;
            Controls.Add(runner);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            try
            {
                runner.Start();
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            runner.Stop();
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Keys go to the runner's keypad only, so a focused edit box does not type them twice.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            runner.SimulateKeypress(e);
            e.Handled = true;
            e.SuppressKeyPress = true;
        }
    }
}

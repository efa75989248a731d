/*
 * Starts the application: sets LocalSettings.FileName to a config file in
 * ScaleManager.ExternFolder, runs Form1 with visual styles, and shows the message of any exception
 * thrown.
 */
using System;
using System.Windows.Forms;
using SeltaTro.Utility;
using System.IO;
using SeltaTro.Garvevo;
using System.IO.Ports;



namespace Aurora
{
  static class Program
  {
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main()
    {
      try
      {
        LocalSettings.FileName = Path.Combine(ScaleManager.ExternFolder, "LocalSettings.config");
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new Form1());
      }
      catch (Exception Ex)
      {
        // Only the message text is shown, then Main returns and the process ends.
        MessageBox.Show(Ex.Message);
      }

    }
  }
}

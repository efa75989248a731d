/*
 * Starts a local kiosk server with a three-line script, points a fresh kiosk application at it,
 * and drives the main form. The test checks that the server's menu appears, that picking an entry
 * brings up its first prompt, that typed text is sent as the entry, and that Escape goes back to
 * the menu. The server's log is collected in a StringWriter and checked for the line each action
 * should produce.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SeltaTro.Template.Admin;
using SeltaTro.Template.Application;
using SeltaTro.Utility;
using zendalia.Panels;
using Xunit;

namespace SeltaTro.Tests.Kiosk
{
    public class UnattendedKioskTests
    {
        [Fact]
        public void TheKioskShowsTheServersMenuAndPromptsSendsTheEntryAndEscapeResets()
        {
            // A unique temporary name keeps parallel or repeated runs from sharing a script file.
            string script = Path.Combine(Path.GetTempPath(), "kiosk-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(script, new[] { "menu|||Weigh In=IN;Weigh Out=OUT", "string|Truck number|", "number|Tare weight|0" });
            var log = new StringWriter();
            // Port 0 is passed in, and the port actually used is read back from server.Port below.
            var server = new KioskServer.Server(0, script, log);
            server.Start();
            // The program's own name for the application of unattended mode.
            bool existed = File.Exists(Path.Combine(ZendaliaApplication.ApplicationFolder, "ScaleSoft Unattended.sdf"));
            using (var app = new KioskApp())
            {
                // KioskApp's constructor clears this setting, so it is set afterwards, before the
                // form starts and reads it.
                LocalSettings.WriteString("Unattended", "Server", "127.0.0.1");
                UnattendedSettings.Port = server.Port;
                UnattendedSettings.Station = "Lane 7";
                ucMacroRunner runner;
                var form = KioskApp.Start(out runner);
                try
                {
                    // The menu comes from the server, so the test polls until both tiles from the
                    // script's menu line are shown, in order.
                    Assert.True(Ui.Until(() => KioskApp.Menu(runner).SequenceEqual(new[] { "Weigh In", "Weigh Out" })));
                    Ui.Run(() => Panels.Pick(Panels.Front<ucReMain>(runner), "Weigh In"));
                    Assert.True(Ui.Until(() => runner.Controls[0] is ucKeyboard));
                    Ui.Run(() =>
                    {
                        var keypad = Panels.Front<ucKeyboard>(runner);
                        Assert.Equal("Truck number", keypad.Caption);
                        // Type adds the Enter that completes the prompt.
                        Panels.Type(keypad, "AB12");
                    });
                    // The second prompt's caption shows that the first entry was accepted, and it
                    // is checked before the log line.
                    Assert.True(Ui.Until(() => Panels.Front<ucKeyboard>(runner).Caption == "Tare weight"));
                    Assert.Contains("[Lane 7] CompleteStep Entry=AB12", log.ToString());

                    // OnKeyDown is not public, so reflection calls it on the UI thread as a real
                    // Escape key would.
                    Ui.Run(() => typeof(Aurora.Form1).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(form, new object[] { new KeyEventArgs(Keys.Escape) }));
                    // Both conditions must hold: the main panel is back in front and it still
                    // shows the server's two tiles.
                    Assert.True(Ui.Until(() => runner.Controls[0] is ucReMain && KioskApp.Menu(runner).Length == 2));
                    Assert.Contains("[Lane 7] Reset", log.ToString());
                }
                finally
                {
                    KioskApp.Close(form);
                    // The setting is cleared so that later tests do not start in unattended mode.
                    LocalSettings.WriteString("Unattended", "Server", string.Empty);
                    server.Stop();
                    File.Delete(script);
                }
            }
            if (!existed)
                ZendaliaApplication.DeleteApplication("ScaleSoft Unattended");
        }
    }
}

/*
 * Holds the logo button down on the kiosk's UI thread and answers the dialogs it brings up. A 300
 * ms poll timer types the technician password on the password dialog's keypad, then reads the
 * admin dialog's tile captions and closes it. The hold lasts until AfterPassword fires or 30
 * seconds pass, with messages pumped meanwhile. The asserts then run on the test thread over the
 * flags and captions the handlers captured.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SeltaTro.Controls;
using SeltaTro.Forms;
using SeltaTro.Utility;
using Xunit;

namespace SeltaTro.Tests.Controls
{
    public class LogoButtonTests
    {
        [Fact]
        public void HoldingTheLogoAsksForThePasswordAndOpensTheTechniciansMenu()
        {
            // Points LocalSettings at a uniquely named temporary file, which is deleted once the
            // UI run returns.
            LocalSettings.FileName = Path.Combine(Path.GetTempPath(), "controls-logo-" + Guid.NewGuid() + ".config");
            string[] tiles = null;
            bool before = false, after = false, typed = false;
            // On the kiosk's UI thread, as the logo is held on the kiosk's screen.
            Kiosk.Ui.Run(() =>
            {
                using (var form = new Form { ClientSize = new Size(300, 100) })
                using (var poll = new System.Windows.Forms.Timer { Interval = 300 })
                {
                    var logo = new LogoButton { Dock = DockStyle.Fill, TimerDuration = 1, TechPassword = "4321", UserPassword = "1111" };
                    logo.BeforePassword += () => before = true;
                    logo.AfterPassword += () => after = true;
                    form.Controls.Add(logo);
                    var clock = new Stopwatch();
                    poll.Tick += (s, e) =>
                    {
                        // A dialog still waiting after 30 s is closed, so the test ends instead of hanging.
                        if (clock.Elapsed.TotalSeconds > 30)
                            foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Visible && (f is PasswordDialog || f is AdminDialog)).ToArray())
                                dialog.Close();
                        var admin = Application.OpenForms.OfType<AdminDialog>().FirstOrDefault(f => f.Visible);
                        var password = Application.OpenForms.OfType<PasswordDialog>().FirstOrDefault(f => f.Visible);
                        if (admin != null)
                        {
                            // Spacer tiles are dropped, so only real captions such as "Tech
                            // Password" are compared.
                            tiles = admin.Controls.OfType<GalleryControl>().Single().Items.Where(i => !i.IsSpacer).Select(i => i.Caption).ToArray();
                            admin.Close();
                        }
                        else if (password != null && !typed && password.ActiveControl is EditBox)
                        {
                            // Set before tapping, so later ticks never type the password a second
                            // time. Waiting for the EditBox to be active means the dialog is ready
                            // for keys.
                            typed = true;
                            var keyboard = password.Controls.OfType<CustomKeyboard>().Single();
                            // The digits spell TechPassword, 4321, not UserPassword.
                            foreach (string key in new[] { "4", "3", "2", "1", "ENTER" })
                                Touch.Tap(keyboard, KeyCentre(keyboard, key));
                        }
                    };
                    form.Show();
                    poll.Start();
                    Touch.Press(logo, "OnMouseDown", new Point(10, 10));
                    clock.Start();
                    // Pumping messages while the mouse is still down lets the timers and dialogs
                    // on this thread run.
                    while (!after && clock.Elapsed.TotalSeconds < 30)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                    // The press is released only after the password path has finished or the 30
                    // seconds are up.
                    Touch.Press(logo, "OnMouseUp", new Point(10, 10));
                }
            }, 40000);
            File.Delete(LocalSettings.FileName);

            Assert.True(before);
            Assert.True(after);
            Assert.Contains("Tech Password", tiles);
        }

        // PasswordDialog's keypad: 6 columns, 4 rows, spacing 2; digits in columns 1-3, "0" at
        // row 3 column 2, ENTER at row 3 column 4.
        static Point KeyCentre(CustomKeyboard keyboard, string key)
        {
            // Defaults cover "0" and ENTER; every other key is a digit 1-9 laid out three per row.
            int row = 3, column = key == "ENTER" ? 4 : 2;
            if (key != "ENTER" && key != "0")
            {
                // For "5": '5' - '1' = 4, so row is 4 / 3 = 1 and column is 1 + 4 % 3 = 2.
                row = (key[0] - '1') / 3;
                column = 1 + (key[0] - '1') % 3;
            }
            // Seven 2-pixel gaps span six columns and five span four rows. A 614 × 410 keypad
            // therefore gives w = h = 100, and "5" centres at (2 + 2 × 102 + 50, 2 + 1 × 102 + 50)
            // = (256, 154).
            int w = (keyboard.Width - 2 * 7) / 6, h = (keyboard.Height - 2 * 5) / 4;
            return new Point(2 + column * (w + 2) + w / 2, 2 + row * (h + 2) + h / 2);
        }
    }
}

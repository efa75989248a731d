/*
 * Drives the whole kiosk against loopback devices and checks what comes out of it. Each test adds
 * rows to a fresh application and writes local settings first. Start then shows the main window on
 * the UI thread and waits until the scale is registered in Transmitter.Scales. A loopback
 * indicator reports 1250 kg, and a loopback printer collects the printed bytes. Assertions compare
 * printed text, mail, transmitted frames and screen text against templates after their variables
 * are filled. Dispose closes the window and removes the scale entry on the UI thread, then
 * disposes the devices.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SeltaTro.Controls;
using SeltaTro.Template.Admin;
using SeltaTro.Template.Application;
using SeltaTro.Template.Code;
using SeltaTro.Tests.Devices;
using SeltaTro.Tests.Kiosk;
using SeltaTro.Utility;
using Xunit;
using zendalia.Panels;

namespace SeltaTro.Tests.Scale
{
    // The kiosk's main window (Form1 with its ucMacroRunner) on the tests' kiosk UI thread, on an
    // application of its own with a scale on a loopback indicator.
    public class KioskScaleTests : IDisposable
    {
        /// <summary>
        /// A random name such as "S" plus eight hex digits gives each test its own key in
        /// Transmitter.Scales and its own Scales row.
        /// </summary>
        readonly string scale = "S" + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// The device is built with port 0 and its Port is read back in the constructor. Its 1250
        /// kg reading is the value every test expects on screen, in GROSS and in transmitted
        /// frames.
        /// </summary>
        readonly global::Devices.Indicator indicator = new global::Devices.Indicator(0, 0) { Weight = 1250, Units = "kg" };
        readonly global::Devices.Printer printer = new global::Devices.Printer(0);
        readonly KioskApp app;
        Aurora.Form1 form;

        public KioskScaleTests()
        {
            // The first start creates the application file; each test adds its rows, then starts.
            app = Ui.Run(() => { var a = new KioskApp(); ZendaliaApplication.StopApplicatiion(); return a; });
            // The kiosk picks the scale by this name, which matches the Scales row inserted below.
            LocalSettings.WriteString("Scale", "Selected", scale);
            LocalSettings.WriteInt("Printer", "Mode", 1);
            LocalSettings.WriteString("Printer", "Host", "127.0.0.1");
            LocalSettings.WriteInt("Printer", "Port", printer.Port);
            LocalSettings.WriteString("Printer", "Model", "Generic");
            LocalSettings.WriteInt("AuxPrinter", "Port", 0);
            // Settings stay in memory from test to test.
            LocalSettings.WriteInt("Ticket", "Copies", 1);
            // ACardFrameRunsTheCardScannedMacro writes a real reader port, so this puts it back to
            // 0 for the other tests.
            LocalSettings.WriteInt("CardReader", "Port", 0);
            // Links the scale name to a new Ports row aimed at the indicator's loopback port.
            app.Insert("Scales", "Name", scale, "Port", Port(indicator.Port), "Model", 0);
        }

        public void Dispose()
        {
            // The form is closed and disposed on the thread that created it. The devices are
            // disposed afterwards, outside that thread.
            Ui.Run(() =>
            {
                if (form != null) form.Close();
                form?.Dispose();
                Transmitter.Scales.Remove(scale);
                app.Dispose();
            });
            indicator.Dispose();
            printer.Dispose();
        }

        // Shown, the window starts the kiosk.
        void Start()
        {
            Ui.Run(() => { form = new Aurora.Form1(); form.Show(); });
            // The scale appearing in Transmitter.Scales is the sign that the kiosk has started. If
            // Wait.Until returns false, the test fails here.
            Assert.True(Wait.Until(() => Transmitter.Scales.ContainsKey(scale)));
        }

        /// <summary>
        /// Returns the Guid of the new Ports row, which Scales, Interpreters and Transmits rows use
        /// as their Port.
        /// </summary>
        Guid Port(int port) => app.Insert("Ports", "Port", port, "Host", "127.0.0.1", "Mode", 1, "Baud", 5, "DataBits", 0, "Parity", 0, "Ignore", false);

        void Template(string template, string text) => app.Insert("Templates", "Name", template, "Template", text);

        /// <summary>
        /// Decodes every byte received so far, so the equality checks expect exactly one printout,
        /// ending in the "\n" seen in the asserts.
        /// </summary>
        string Printed => Encoding.ASCII.GetString(printer.Received);

        [Fact]
        public void TheWeightOnScreenFollowsTheIndicator()
        {
            Start();
            // Single throws unless the simulator panel holds exactly one Label3D.
            Label3D weight = Ui.Run(() => Panels.Find<ucSimulator>(form).Controls.OfType<Label3D>().Single());
            Assert.True(Wait.Until(() => weight.Text == "1250 kg"), weight.Text);
            indicator.Weight = 2000;
            Assert.True(Wait.Until(() => weight.Text == "2000 kg"), weight.Text);
        }

        [Fact]
        public void AMenuMacroTaresReadsTheWeightsPrintsAndZeroes()
        {
            // Traced with the indicator at 1250: PRESET is set to 250, which becomes the manual
            // tare. GROSS reads 1250, TARE 250 and NET 1000. The Ticket template is printed, and
            // then the scale is zeroed. [0] takes the first Guid from Sequence as the macro to
            // run.
            Guid weigh = app.Sequence("Weigh", new object[] { "Action", Actions.Assign, "Value", "250", "Variable", "PRESET" },
                new object[] { "Action", Actions.ManualTare, "Value", scale, "Variable", "PRESET" }, new object[] { "Action", Actions.Gross, "Value", scale, "Variable", "GROSS" },
                new object[] { "Action", Actions.Tare, "Value", scale, "Variable", "TARE" }, new object[] { "Action", Actions.Net, "Value", scale, "Variable", "NET" },
                new object[] { "Action", Actions.Print, "Value", "Ticket" }, new object[] { "Action", Actions.Zero, "Value", scale })[0];
            Template("Ticket", "G {VAR(GROSS)} T {VAR(TARE)} N {VAR(NET)}");
            Start();
            // The first reading must arrive before the macro runs; otherwise GROSS would not be
            // 1250.
            Assert.True(Wait.Until(() => Transmitter.Scales[scale].Gross == 1250));

            Ui.Run(() => ucMacroRunner.Instance.Runner.ExecuteMacro(weigh));

            // Matches the trace above: "G 1250 T 250 N 1000" plus the newline.
            Assert.True(Wait.Until(() => Printed == "G 1250 T 250 N 1000\n"), Printed);
            // The final Zero step brings the gross reading to 0.
            Assert.True(Wait.Until(() => Transmitter.Scales[scale].Gross == 0));
        }

        [Fact]
        public void ACardFrameRunsTheCardScannedMacro()
        {
            app.Sequence("Card Scanned", new object[] { "Action", Actions.Print, "Value", "Card" });
            Template("Card", "CARD {VAR(ACCESSCODE)}");
            // The reader sends "\n4321\r". The test expects 4321 to reach the Card Scanned
            // sequence as ACCESSCODE.
            using (var reader = new global::Devices.CardReader(0, "\n4321\r"))
            {
                // These settings must be written before Start, since the kiosk reads them while
                // starting.
                LocalSettings.WriteInt("CardReader", "Mode", 1);
                LocalSettings.WriteString("CardReader", "Host", "127.0.0.1");
                LocalSettings.WriteInt("CardReader", "Port", reader.Port);
                Start();
                Assert.True(Wait.Until(() => Printed == "CARD 4321\n"), Printed);
            }
        }

        [Fact]
        public void AnInterpreterFillsVariablesAndItsSequenceWeighsPrintsAndMails()
        {
            // A mail step's Filter is the recipient and its ValueMember the subject.
            Guid plate = app.Sequence("Plate", new object[] { "Action", Actions.AutoTare, "Value", scale },
                new object[] { "Action", Actions.Gross, "Value", scale, "Variable", "GROSS" }, new object[] { "Action", Actions.Net, "Value", scale, "Variable", "NET" },
                new object[] { "Action", Actions.Print, "Value", "Ticket" },
                new object[] { "Action", Actions.SendMail, "Value", "Mail", "Filter", "ops@example.com", "ValueMember", "Truck" })[0];
            Template("Ticket", "PLATE {VAR(PLATE)}");
            Template("Mail", "Plate {VAR(PLATE)} axles {VAR(AXLES)} gross {VAR(GROSS)} net {VAR(NET)}");
            using (var terminal = new global::Devices.CardReader(0, "noise\u0002AB123,3\r"))
            using (var smtp = new SmtpSink())
            {
                // The preamble is stored as the escaped text "\x02", not as the control character
                // itself.
                app.Insert("Interpreters", "Port", Port(terminal.Port), "Name", "Plate", "Preamble", "\\x02", "Postamble", "\\r", "Format", "{PLATE},{AXLES}", "Macro", plate);
                LocalSettings.WriteString("Email", "Host", "127.0.0.1");
                LocalSettings.WriteInt("Email", "Port", smtp.Port);
                Start();

                // Waiting for the mail also covers the print, because the print step comes before
                // the mail step.
                Assert.True(Wait.Until(() => smtp.Messages.Length == 1));
                string mail = smtp.Messages[0];
                Assert.Contains("To: ops@example.com", mail);
                Assert.Contains("Subject: Truck", mail);
                Assert.Contains("Plate AB123 axles 3 gross 1250 net 0", mail);
                Assert.Equal("PLATE AB123\n", Printed);
            }
        }

        [Fact]
        public void ADueScheduledReportIsMailedAndStamped()
        {
            string report = "Report " + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The query returns the Variables table. With only the Shift/Day row inserted, the CSV
            // is "Name,Value\r\nShift,Day\r\n".
            Guid oid = app.Insert("Reports", "Name", report, "SQL", "SELECT [Name],[Value] FROM [Variables]");
            app.Insert("Variables", "Name", "Shift", "Value", "Day");
            // Due this minute; near its end the next one is waited for.
            if (DateTime.Now.Second > 55) Thread.Sleep(6000);
            // With Time set to now, the schedule falls due within the current minute.
            app.Insert("Schedule", "Report", oid, "Time", DateTime.Now, "SendTo", "office@example.com");
            using (var smtp = new SmtpSink())
            {
                LocalSettings.WriteString("Email", "Host", "127.0.0.1");
                LocalSettings.WriteInt("Email", "Port", smtp.Port);
                // Only the application is started, with no window. Start is not used here, so form
                // stays null for Dispose.
                Ui.Run(() => ZendaliaApplication.StartApplication(app.Name));
                try
                {
                    Assert.True(Wait.Until(() => smtp.Messages.Length == 1));
                    Assert.Contains("Subject: " + report, smtp.Messages[0]);
                    // The CSV arrives as a base64 attachment, so the expected text is encoded the
                    // same way before searching.
                    Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("Name,Value\r\nShift,Day\r\n")), smtp.Messages[0]);
                    // Sending also stamps LastExecuted on the schedule row with today's date.
                    Assert.Equal(DateTime.Today, ((DateTime)ZendaliaApplication.Session.GetAllRecords("Schedule").Rows[0]["LastExecuted"]).Date);
                }
                finally
                {
                    // The CSV is written to a Reports folder beside the application folder. The
                    // finally block removes it even when an assertion fails.
                    File.Delete(Path.Combine(ZendaliaApplication.ApplicationFolder, "..", "Reports", report + ".csv"));
                }
            }
        }

        [Fact]
        public void ACyclicTransmitSendsTheWeight()
        {
            using (var display = new global::Devices.Printer(0))
            {
                // A second loopback printer plays the display and receives the weight every 100
                // ms.
                app.Insert("Transmits", "Name", "Display", "Port", Port(display.Port), "Mode", 1, "Preamble", 0, "Postamble", 3, "Model", 1, "Scale", scale, "Interval", 100);
                Start();
                // Because frames repeat, the test looks for one frame anywhere in the stream
                // rather than checking for equality.
                Assert.True(Wait.Until(() => Encoding.ASCII.GetString(display.Received).Contains("     1250 Kg G\r")));
            }
        }
    }
}

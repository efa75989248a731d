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
        readonly string name = "ScaleTest " + Guid.NewGuid().ToString("N");
        readonly string scale = "S" + Guid.NewGuid().ToString("N").Substring(0, 8);
        readonly global::Devices.Indicator indicator = new global::Devices.Indicator(0, 0) { Weight = 1250, Units = "kg" };
        readonly global::Devices.Printer printer = new global::Devices.Printer(0);
        Aurora.Form1 form;
        int stepId;

        public KioskScaleTests()
        {
            LocalSettings.FileName = Path.Combine(Path.GetTempPath(), name + ".config");
            AppPicker.StartApplication = name;
            LocalSettings.WriteString("Database", "Catalog", name + ".sdf");
            LocalSettings.WriteString("Scale", "Selected", scale);
            LocalSettings.WriteInt("Printer", "Mode", 1);
            LocalSettings.WriteString("Printer", "Host", "127.0.0.1");
            LocalSettings.WriteInt("Printer", "Port", printer.Port);
            LocalSettings.WriteString("Printer", "Model", "Generic");
            LocalSettings.WriteInt("AuxPrinter", "Port", 0);
            // Settings stay in memory from test to test.
            LocalSettings.WriteInt("Ticket", "Copies", 1);
            LocalSettings.WriteInt("CardReader", "Port", 0);
            LocalSettings.WriteString("Unattended", "Server", string.Empty);
            // The first start creates the application file; each test adds its rows, then starts.
            Ui.Run(() => { ZendaliaApplication.StartApplication(name); ZendaliaApplication.StopApplicatiion(); });
            Exec("INSERT INTO [Scales] ([Oid],[Name],[Port],[Model]) VALUES (@Param1,@Param2,@Param3,@Param4)", Guid.NewGuid(), scale, Port(indicator.Port), 0);
        }

        public void Dispose()
        {
            Ui.Run(() =>
            {
                if (form != null) form.Close(); else ZendaliaApplication.StopApplicatiion();
                form?.Dispose();
                Transmitter.Scales.Remove(scale);
                ZendaliaApplication.CloseApplication();
                ZendaliaApplication.DeleteApplication(name);
            });
            File.Delete(LocalSettings.FileName);
            indicator.Dispose();
            printer.Dispose();
        }

        // Shown, the window starts the kiosk.
        void Start()
        {
            Ui.Run(() => { form = new Aurora.Form1(); form.Show(); });
            Assert.True(Wait.Until(() => Transmitter.Scales.ContainsKey(scale)));
        }

        static void Exec(string sql, params object[] args) => ZendaliaApplication.Session.ExecSQL(sql, args);

        static Guid Port(int port)
        {
            Guid oid = Guid.NewGuid();
            Exec("INSERT INTO [Ports] ([Oid],[Port],[Host],[Mode],[Baud],[DataBits],[Parity],[Ignore]) VALUES (@Param1,@Param2,@Param3,@Param4,@Param5,@Param6,@Param7,@Param8)",
                oid, port, "127.0.0.1", 1, 5, 0, 0, false);
            return oid;
        }

        // Steps: action, value, variable, filter (mail recipient), value member (mail subject).
        Guid Sequence(string sequence, params object[][] steps)
        {
            Guid oid = Guid.NewGuid();
            Exec("INSERT INTO [Sequences] ([Oid],[Name]) VALUES (@Param1,@Param2)", oid, sequence);
            foreach (object[] s in steps)
                Exec("INSERT INTO [Steps] ([Oid],[Sequence],[Action],[StepId],[Value],[Variable],[Filter],[ValueMember]) VALUES (@Param1,@Param2,@Param3,@Param4,@Param5,@Param6,@Param7,@Param8)",
                    Guid.NewGuid(), oid, s[0], stepId += 10, s[1], s.Length > 2 ? s[2] : null, s.Length > 3 ? s[3] : null, s.Length > 4 ? s[4] : null);
            return oid;
        }

        static void Template(string template, string text) => Exec("INSERT INTO [Templates] ([Oid],[Name],[Template]) VALUES (@Param1,@Param2,@Param3)", Guid.NewGuid(), template, text);

        string Printed => Encoding.ASCII.GetString(printer.Received);

        [Fact]
        public void TheWeightOnScreenFollowsTheIndicator()
        {
            Start();
            Label3D weight = Ui.Run(() => Panels.Find<ucSimulator>(form).Controls.OfType<Label3D>().Single());
            Assert.True(Wait.Until(() => weight.Text == "1250 kg"), weight.Text);
            indicator.Weight = 2000;
            Assert.True(Wait.Until(() => weight.Text == "2000 kg"), weight.Text);
        }

        [Fact]
        public void AMenuMacroTaresReadsTheWeightsPrintsAndZeroes()
        {
            Guid weigh = Sequence("Weigh", new object[] { Actions.Assign, "250", "PRESET" }, new object[] { Actions.ManualTare, scale, "PRESET" },
                new object[] { Actions.Gross, scale, "GROSS" }, new object[] { Actions.Tare, scale, "TARE" }, new object[] { Actions.Net, scale, "NET" },
                new object[] { Actions.Print, "Ticket" }, new object[] { Actions.Zero, scale });
            Template("Ticket", "G {VAR(GROSS)} T {VAR(TARE)} N {VAR(NET)}");
            Start();
            Assert.True(Wait.Until(() => Transmitter.Scales[scale].Gross == 1250));

            Ui.Run(() => ucMacroRunner.Instance.Runner.ExecuteMacro(weigh));

            Assert.True(Wait.Until(() => Printed == "G 1250 T 250 N 1000\n"), Printed);
            Assert.True(Wait.Until(() => Transmitter.Scales[scale].Gross == 0));
        }

        [Fact]
        public void ACardFrameRunsTheCardScannedMacro()
        {
            Sequence("Card Scanned", new object[] { Actions.Print, "Card" });
            Template("Card", "CARD {VAR(ACCESSCODE)}");
            using (var reader = new global::Devices.CardReader(0, "\n4321\r"))
            {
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
            Guid plate = Sequence("Plate", new object[] { Actions.AutoTare, scale }, new object[] { Actions.Gross, scale, "GROSS" },
                new object[] { Actions.Net, scale, "NET" }, new object[] { Actions.Print, "Ticket" },
                new object[] { Actions.SendMail, "Mail", null, "ops@example.com", "Truck" });
            Template("Ticket", "PLATE {VAR(PLATE)}");
            Template("Mail", "Plate {VAR(PLATE)} axles {VAR(AXLES)} gross {VAR(GROSS)} net {VAR(NET)}");
            using (var terminal = new global::Devices.CardReader(0, "noise\u0002AB123,3\r"))
            using (var smtp = new SmtpSink())
            {
                Exec("INSERT INTO [Interpreters] ([Oid],[Port],[Name],[Preamble],[Postamble],[Format],[Macro]) VALUES (@Param1,@Param2,@Param3,@Param4,@Param5,@Param6,@Param7)",
                    Guid.NewGuid(), Port(terminal.Port), "Plate", "\\x02", "\\r", "{PLATE},{AXLES}", plate);
                LocalSettings.WriteString("Email", "Host", "127.0.0.1");
                LocalSettings.WriteInt("Email", "Port", smtp.Port);
                Start();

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
            Guid oid = Guid.NewGuid();
            Exec("INSERT INTO [Reports] ([Oid],[Name],[SQL]) VALUES (@Param1,@Param2,@Param3)", oid, report, "SELECT [Name],[Value] FROM [Variables]");
            Exec("INSERT INTO [Variables] ([Oid],[Name],[Value]) VALUES (@Param1,@Param2,@Param3)", Guid.NewGuid(), "Shift", "Day");
            // Due this minute; near its end the next one is waited for.
            if (DateTime.Now.Second > 55) Thread.Sleep(6000);
            Exec("INSERT INTO [Schedule] ([Oid],[Report],[Time],[SendTo]) VALUES (@Param1,@Param2,@Param3,@Param4)", Guid.NewGuid(), oid, DateTime.Now, "office@example.com");
            using (var smtp = new SmtpSink())
            {
                LocalSettings.WriteString("Email", "Host", "127.0.0.1");
                LocalSettings.WriteInt("Email", "Port", smtp.Port);
                Ui.Run(() => ZendaliaApplication.StartApplication(name));
                try
                {
                    Assert.True(Wait.Until(() => smtp.Messages.Length == 1));
                    Assert.Contains("Subject: " + report, smtp.Messages[0]);
                    Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("Name,Value\r\nShift,Day\r\n")), smtp.Messages[0]);
                    Assert.Equal(DateTime.Today, ((DateTime)ZendaliaApplication.Session.GetAllRecords("Schedule").Rows[0]["LastExecuted"]).Date);
                }
                finally
                {
                    File.Delete(Path.Combine(ZendaliaApplication.ApplicationFolder, "..", "Reports", report + ".csv"));
                }
            }
        }

        [Fact]
        public void ACyclicTransmitSendsTheWeight()
        {
            using (var display = new global::Devices.Printer(0))
            {
                Exec("INSERT INTO [Transmits] ([Oid],[Name],[Port],[Mode],[Preamble],[Postamble],[Model],[Scale],[Interval]) VALUES (@Param1,@Param2,@Param3,@Param4,@Param5,@Param6,@Param7,@Param8,@Param9)",
                    Guid.NewGuid(), "Display", Port(display.Port), 1, 0, 3, 1, scale, 100);
                Start();
                Assert.True(Wait.Until(() => Encoding.ASCII.GetString(display.Received).Contains("     1250 Kg G\r")));
            }
        }
    }
}

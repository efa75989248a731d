/*
 * Prints through Printer and CustomTransmit to TCP devices that record the bytes they receive,
 * then compares those bytes with the expected output. Printing runs on the kiosk's UI thread
 * through Kiosk.Ui.Run. Each check polls the device with Wait.Until and shows the received text if
 * it fails.
 */
using SeltaTro.Garvevo;
using SeltaTro.Serial;
using SeltaTro.Template.Code;
using SeltaTro.Utility;
using System.Collections.Generic;
using System.Text;
using Xunit;

namespace SeltaTro.Tests.Devices
{
    public class PrinterTests
    {
        [Fact]
        public void PrintsATemplateOnTheFirstTryWithVariablesAndCopies()
        {
            using (var device = new global::Devices.Printer(0))
            using (var printer = new Printer { Mode = UniPort.PortMode.TCP, Host = "127.0.0.1", Port = device.Port })
            {
                printer.SelectPrinter("VKP80II");
                var variables = new Dictionary<string, object> { { "PLATE", "AB123" }, { "GROSS", 1250 } };
                // GROSS with the format 00000 becomes 01250, and the template's CRLF line ends
                // come out as bare LF.
                Kiosk.Ui.Run(() => printer.Print(2, "Plate {VAR(PLATE)}\r\n{VAR(GROSS,00000)} kg", variables));

                // Between copies the VKP80II cuts and waits for the printer's status answer.
                string copy = "Plate AB123\n01250 kg\n", cut = "\x1Bi\u001De\x03\x0C";
                // The prefix goes out once, each copy is followed by the cut, and the status
                // request sits only between the two copies.
                string expected = "\x1B@" + copy + cut + "\x10\x04\x14" + copy + cut;
                Assert.True(Wait.Until(() => Encoding.ASCII.GetString(device.Received) == expected), Encoding.ASCII.GetString(device.Received));
            }
        }

        [Fact]
        public void PrintsWhileThePaperIsLowThoughItsMailFails()
        {
            using (new Kiosk.KioskApp())
            using (var device = new global::Devices.Printer(0) { PaperStatus = 4 })
            using (var printer = new Printer { Mode = UniPort.PortMode.TCP, Host = "127.0.0.1", Port = device.Port })
            {
                // Nothing listens on the mail port.
                LocalSettings.WriteString("Email", "Host", "127.0.0.1");
                LocalSettings.WriteInt("Email", "Port", UniPortTests.FreePort());
                LocalSettings.WriteString("PrinterStatusEmail", "SendTo", "ops@example.com");
                printer.SelectPrinter("VKP80II");
                var variables = new Dictionary<string, object>();
                // The status answer between the first ticket's two copies tells that the paper is low.
                Kiosk.Ui.Run(() => printer.Print(2, "FIRST", variables));
                // The second ticket is printed after the failed mail and must still reach the
                // device.
                Kiosk.Ui.Run(() => printer.Print(1, "SECOND", variables));
                LocalSettings.WriteString("PrinterStatusEmail", "SendTo", string.Empty);
                Assert.True(Wait.Until(() => Encoding.ASCII.GetString(device.Received).Contains("SECOND\n")), Encoding.ASCII.GetString(device.Received));
            }
        }

        [Theory]
        [InlineData(1, "     -100 Lb G\r")]
        [InlineData(4, ") (   100     0\r")]
        public void CustomTransmitSendsTheWeightInItsFormat(int format, string expected)
        {
            // The indicator feeds -100 to a RemoteScale on one port, and a second recording device
            // takes the transmit's output.
            using (var indicator = new global::Devices.Indicator(0, 0) { Weight = -100 })
            using (var display = new global::Devices.Printer(0))
            using (var scalePort = new UniPort { Mode = UniPort.PortMode.TCP, Host = "127.0.0.1", Port = indicator.Port })
            using (var displayPort = new UniPort { Mode = UniPort.PortMode.TCP, Host = "127.0.0.1", Port = display.Port })
            using (var transmit = new CustomTransmit { Connection = displayPort, ScaleName = "TX", OutputFormat = format, EndOfLine = '\r' })
            {
                var scale = new RemoteScale { port = scalePort };
                scalePort.Open();
                scale.Start();
                // CustomTransmit finds its scale by ScaleName in the shared Transmitter.Scales, so
                // the entry is added here and removed in the finally block.
                Transmitter.Scales["TX"] = scale;
                try
                {
                    // Waiting until the scale shows -100 keeps Execute from sending an earlier
                    // weight.
                    Assert.True(Wait.Until(() => scale.Gross == -100));
                    transmit.Execute();
                    Assert.True(Wait.Until(() => Encoding.ASCII.GetString(display.Received) == expected), Encoding.ASCII.GetString(display.Received));
                }
                finally
                {
                    Transmitter.Scales.Remove("TX");
                    scale.Stop();
                    scalePort.Close();
                    displayPort.Close();
                }
            }
        }
    }
}

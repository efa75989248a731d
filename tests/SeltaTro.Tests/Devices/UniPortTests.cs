/*
 * Checks UniPort in TCP client, TCP server and COM modes against local endpoints.
 * OnCharacterReceived collects incoming text into a StringBuilder that the waiting assertions
 * read. FreePort is shared with PrinterTests for a port with no listener, and the COM test makes
 * its serial link from a socat pty pair.
 */
using SeltaTro.Serial;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace SeltaTro.Tests.Devices
{
    public class UniPortTests
    {
        internal static int FreePort()
        {
            // Port 0 lets the system pick an unused port, which is read back and then released.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void TcpClientOpenIsDoneWhenItReturns()
        {
            using (var printer = new global::Devices.Printer(0))
            using (var port = new UniPort { Mode = UniPort.PortMode.TCP, Host = "127.0.0.1", Port = printer.Port })
            {
                port.Open();
                Assert.True(port.IsOpen);
                // Sending straight after Open, without waiting, shows the connection is complete
                // when Open returns.
                port.Send("first");
                Assert.True(Wait.Until(() => Encoding.ASCII.GetString(printer.Received) == "first"));
                port.Close();
            }
        }

        [Fact]
        public void ReopenedTcpClientStillHandsOnWhatArrives()
        {
            using (var reader = new global::Devices.CardReader(0, "\n1234\r"))
            using (var port = new UniPort { Mode = UniPort.PortMode.TCP, Host = "127.0.0.1", Port = reader.Port })
            {
                var got = new StringBuilder();
                // The handler and the checks lock the same builder, as characters can arrive on a
                // thread other than the test's.
                port.OnCharacterReceived += c => { lock (got) got.Append(c); };
                for (int i = 1; i <= 2; i++)
                {
                    port.Open();
                    // The reader sends its 6-character frame on each connection, so pass 1 waits
                    // for 6 characters and pass 2 for 12, with the handler attached once.
                    Assert.True(Wait.Until(() => { lock (got) return got.Length == 6 * i; }), "pass " + i);
                    port.Close();
                }
            }
        }

        [Fact]
        public void TcpServerHandsOnReceivedText()
        {
            int free = FreePort();
            using (var port = new UniPort { Mode = UniPort.PortMode.SERVER, Port = free })
            {
                var got = new StringBuilder();
                port.OnCharacterReceived += c => { lock (got) got.Append(c); };
                port.Open();
                try
                {
                    using (var client = new TcpClient("127.0.0.1", free))
                    {
                        // The six bytes written by the client must reach the handler unchanged.
                        client.GetStream().Write(Encoding.ASCII.GetBytes("ST,GS\r"), 0, 6);
                        Assert.True(Wait.Until(() => { lock (got) return got.ToString() == "ST,GS\r"; }));
                    }
                }
                finally
                {
                    port.Close();
                }
            }
        }

        [Fact]
        public void ComPortSendsAndReceivesThroughAPty()
        {
            // A number from 40000 to 49999 taken from the process id; id 12345 gives 42345, so
            // concurrent runs use different device names.
            int number = 40000 + Process.GetCurrentProcess().Id % 10000;
            string link = Path.Combine(Environment.CurrentDirectory, "COM" + number);
            string peer = Path.Combine(Path.GetTempPath(), "peer" + number);
            // socat joins two ptys so bytes written to one come out of the other. The COM link
            // sits in the current directory, where the test expects UniPort to open "COM" plus the
            // number.
            var socat = Process.Start(new ProcessStartInfo("socat", string.Format("pty,rawer,link={0} pty,rawer,link={1}", link, peer)) { UseShellExecute = false });
            try
            {
                Assert.True(Wait.Until(() => File.Exists(link) && File.Exists(peer)));
                // Separate read and write streams on the peer act as the far end of the serial
                // line.
                using (var fromPort = new FileStream(peer, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var toPort = new FileStream(peer, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                using (var port = new UniPort { Mode = UniPort.PortMode.COM, Port = number, Baud = UniPort.BaudRate.br9600, Parity = Parity.none })
                {
                    var got = new StringBuilder();
                    port.OnCharacterReceived += c => { lock (got) got.Append(c); };
                    port.Open();
                    Assert.True(port.IsOpen);

                    port.Send("Z\r");
                    var buffer = new byte[2];
                    // Read off the test's thread, so a port that sends nothing fails the test instead of hanging it.
                    var reader = new Thread(() => { int n = 0, r; while (n < 2 && (r = fromPort.Read(buffer, n, 2 - n)) > 0) n += r; }) { IsBackground = true };
                    reader.Start();
                    Assert.True(reader.Join(3000));
                    Assert.Equal("Z\r", Encoding.ASCII.GetString(buffer));

                    toPort.Write(Encoding.ASCII.GetBytes("12 lb\r"), 0, 6);
                    toPort.Flush();
                    Assert.True(Wait.Until(() => { lock (got) return got.ToString() == "12 lb\r"; }));
                    port.Close();
                }
            }
            finally
            {
                socat.Kill();
                socat.WaitForExit();
                File.Delete(link);
                File.Delete(peer);
            }
        }
    }
}

/*
 * Runs a Python SMTP server as a child process on a free loopback port, then polls until it
 * accepts TCP connections. Messages reads each file delivered into the Maildir's "new" folder.
 * Dispose kills the process, waits for it to exit and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace SeltaTro.Tests.Scale
{
    // Debian's aiosmtpd (python3-aiosmtpd) on a free loopback port, keeping each message in a Maildir.
    sealed class SmtpSink : IDisposable
    {
        readonly Process process;
        readonly string folder = Path.Combine(Path.GetTempPath(), "smtp " + Guid.NewGuid().ToString("N"));

        public int Port { get; }

        public SmtpSink()
        {
            Port = Devices.UniPortTests.FreePort();
            process = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                string.Format("-m aiosmtpd -n -l 127.0.0.1:{0} -c aiosmtpd.handlers.Mailbox \"{1}\"", Port, folder)) { UseShellExecute = false });
            // Tries to connect up to 100 times, 100 ms apart, so about ten seconds, before giving
            // up.
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
                try { using (new TcpClient("127.0.0.1", Port)) return; } catch (SocketException) { }
            throw new Exception("SMTP sink did not start");
        }

        public string[] Messages
        {
            get
            {
                string inbox = Path.Combine(folder, "new");
                // Returns an empty array until the first delivery creates the inbox folder.
                return Directory.Exists(inbox) ? Directory.GetFiles(inbox).Select(File.ReadAllText).ToArray() : new string[0];
            }
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }
    }
}

// Stand-ins for the kiosk's devices, which can't be had here: a scale indicator, a ticket printer
// and a card reader, each a TCP server on 127.0.0.1 that the kiosk's UniPort (TCP client mode) connects to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Devices
{
    /// <summary>Listens on 127.0.0.1 (port 0 picks a free one) and serves each client on its own thread.</summary>
    public abstract class Device : IDisposable
    {
        readonly TcpListener listener;
        volatile bool running = true;

        protected Device(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        protected bool Running => running;

        void Accept()
        {
            try
            {
                while (running)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => { try { using (client) Serve(client.GetStream()); } catch (IOException) { } catch (ObjectDisposedException) { } }) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
        }

        protected abstract void Serve(NetworkStream stream);

        public void Dispose()
        {
            running = false;
            listener.Stop();
        }
    }

    /// <summary>
    /// Scale indicator: sends its weight line every Interval ms (Model 0 ZM305, 1 Extended, 2 Toledo,
    /// the kiosk's own weight lines), CR LF after each; "Z" CR zeroes it, "U" CR switches between lb and kg. Commands keeps what it was sent.
    /// </summary>
    public class Indicator : Device
    {
        double zero;
        public int Model, Interval = 50;
        public double Weight;
        public string Units = "lb";
        public bool Stable = true;
        public readonly List<string> Commands = new List<string>();

        public Indicator(int port, int model) : base(port) { Model = model; }

        public double Gross => Weight - zero;

        public string Line()
        {
            double g = Gross;
            var ci = CultureInfo.InvariantCulture;
            switch (Model)
            {
                case 1:
                    return string.Format(ci, "${0,9:#######00} {1,9:#######00} {2} {3}{4}\0\u0001", g, 0, Units, g == 0 ? '8' : '\0', Stable ? '2' : '\0');
                case 2:
                    int b1 = 32 | (Stable ? 0 : 8) | (Units.ToUpper() == "KG" ? 16 : 0), b2 = 32 | (g < 0 ? 8 : 0);
                    return string.Format(ci, "){0}{1}{2,6}{3,6}", (char)b1, (char)b2, Math.Abs(g), 0);
                default:
                    return string.Format(ci, " {0,8} {1}{2} G", g, Units.Substring(0, 1).ToUpper(), Units.Substring(1, 1).ToLower());
            }
        }

        protected override void Serve(NetworkStream stream)
        {
            var command = new StringBuilder();
            while (Running)
            {
                while (stream.DataAvailable)
                {
                    char c = (char)stream.ReadByte();
                    if (c != '\r') { command.Append(c); continue; }
                    lock (Commands) Commands.Add(command.ToString());
                    if (command.ToString() == "Z") zero = Weight;
                    if (command.ToString() == "U") { double f = Units == "lb" ? 0.45359237 : 1 / 0.45359237; Weight *= f; zero *= f; Units = Units == "lb" ? "kg" : "lb"; }
                    command.Clear();
                }
                byte[] b = Encoding.ASCII.GetBytes(Line() + "\r\n");
                stream.Write(b, 0, b.Length);
                Thread.Sleep(Interval);
            }
        }
    }

    /// <summary>
    /// Ticket printer: keeps every byte it receives; answers the VKP80II full status request
    /// (DLE EOT 20) with 6 bytes whose third is PaperStatus (bit 0 out, bit 2 low, bit 5 ticket present).
    /// </summary>
    public class Printer : Device
    {
        readonly MemoryStream received = new MemoryStream();
        public byte PaperStatus;
        public string OutFile;

        public Printer(int port) : base(port) { }

        public byte[] Received { get { lock (received) return received.ToArray(); } }

        protected override void Serve(NetworkStream stream)
        {
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                lock (received)
                {
                    received.WriteByte((byte)b);
                    if (OutFile != null) using (var f = File.Open(OutFile, FileMode.Append)) f.WriteByte((byte)b);
                    var all = received.ToArray();
                    if (all.Length >= 3 && all[all.Length - 3] == 0x10 && all[all.Length - 2] == 0x04 && all[all.Length - 1] == 0x14)
                        stream.Write(new byte[] { 0x10, 0x0F, PaperStatus, 0, 0, 0 }, 0, 6);
                }
            }
        }
    }

    /// <summary>Card reader: sends Frame to each client once it connects.</summary>
    public class CardReader : Device
    {
        public string Frame;

        public CardReader(int port, string frame) : base(port) { Frame = frame; }

        protected override void Serve(NetworkStream stream)
        {
            byte[] b = Encoding.ASCII.GetBytes(Frame);
            stream.Write(b, 0, b.Length);
            while (Running && stream.ReadByte() >= 0) { }
        }
    }

    static class Program
    {
        // indicator PORT [MODEL] : each line typed on standard input sets the weight
        // printer PORT FILE      : appends what it receives to FILE
        // cardreader PORT FRAME  : FRAME with escapes, e.g. "\n1234\r"
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Devices indicator PORT [MODEL] | printer PORT FILE | cardreader PORT FRAME");
                return 2;
            }
            int port = int.Parse(args[1]);
            switch (args[0])
            {
                case "indicator":
                    var indicator = new Indicator(port, args.Length > 2 ? int.Parse(args[2]) : 0);
                    Console.WriteLine("indicator on 127.0.0.1:{0}", indicator.Port);
                    string line;
                    while ((line = Console.ReadLine()) != null)
                        indicator.Weight = double.Parse(line, CultureInfo.InvariantCulture);
                    break;
                case "printer":
                    var printer = new Printer(port) { OutFile = args[2] };
                    Console.WriteLine("printer on 127.0.0.1:{0}", printer.Port);
                    break;
                case "cardreader":
                    var reader = new CardReader(port, Regex.Unescape(args[2]));
                    Console.WriteLine("card reader on 127.0.0.1:{0}", reader.Port);
                    break;
                default:
                    return 2;
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}

/*
 * Wraps one of three byte transports, chosen by Mode: a serial COM port, an outgoing TCP client,
 * or a TcpServer. Open does the blocking setup on a task and waits for it. For COM and TCP it then
 * starts backgroundWorker1, which polls for waiting bytes and passes each one as a char to HandOn;
 * in server mode the text comes in through server_OnDataReceived instead. HandOn raises
 * OnCharacterReceived, on InvokeThrough's thread when that is needed. Close, Send and IsOpen act
 * only on the transport that matches the current Mode, so Mode should stay the same from Open to
 * Close.
 */
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.ComponentModel;

namespace SeltaTro.Serial
{
    public partial class UniPort : Component
    {
        public UniPort()
        {
            InitializeComponent();
        }

        public UniPort(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }

        public enum BaudRate
        {
            br300,
            br1200,
            br2400,
            br4800,
            br9600,
            br19200,
            br38400,
            br57600,
            br115200,
            br600,
        }

        public enum PortMode
        {
            COM,
            TCP,
            SERVER
        }

        public enum DataParity
        {
            None,
            Odd,
            Even
        }

        public enum DataWidth
        {
            db7,
            db8
        }

        public delegate void CharacterReceivedHandler(char c);

        /// <summary>
        /// com_port, client and datastream are written by Open and Close on the caller's thread and
        /// read by the reader loop on its own thread.
        /// </summary>
        private System.IO.Ports.SerialPort com_port;
        private System.Net.Sockets.TcpClient client;
        private System.Net.Sockets.NetworkStream datastream = null;
        /// <summary>
        /// This is created by a field initializer, which runs before InitializeComponent; that
        /// method subscribes to server.OnDataReceived and needs the instance to exist.
        /// </summary>
        private TcpServer server = new TcpServer();

        public bool Listen { get; set; }

        public int ServerPort { get; set; }

        public bool Ignore { get; set; }

        public BaudRate Baud { get; set; }
        public DataWidth DataBits { get; set; }

        /// <summary>
        /// Parsed with IPAddress.Parse, so it must be a numeric address; a host name throws a
        /// FormatException, which Open catches and traces.
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// When set, each received character is delivered through a synchronous Invoke on this
        /// control's thread, so the reader waits until the handler returns.
        /// </summary>
        public Control InvokeThrough { get; set; }

        /// <summary>
        /// In TCP mode this only checks that a client object is held, not that the connection is
        /// still alive; the reader loop uses this value to decide when to stop.
        /// </summary>
        public bool IsOpen
        {
            get
            {

                try
                {
                    switch (Mode)
                    {
                        case PortMode.TCP:
                            return client != null;
                        case PortMode.SERVER:
                            return this.server.Active;                       
                        default:
                            if (this.com_port == null)
                                return false;
                            return com_port.IsOpen;             
                    }
                }
                catch
                {
                    System.Diagnostics.Trace.WriteLine("Port Error");
                    return false;
                }

            }
        }

        public event CharacterReceivedHandler OnCharacterReceived;

        public Parity Parity { get; set; }

        public PortMode Mode { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// COM mode stops the reader by nulling com_port, which makes IsOpen false. TCP mode also
        /// asks the worker to cancel, and the finally block clears client even if Close throws.
        /// </summary>
        public virtual void Close()
        {
            if (Mode == PortMode.COM)
            {
                if (this.com_port != null)
                {
                    this.com_port.Close();
                    this.com_port.Dispose();
                    this.com_port = null;
                }
            }

            if (Mode == PortMode.TCP)
            {
                try
                {
                    this.backgroundWorker1.CancelAsync();                    
                }
                catch (Exception e)
                {
                }
                try
                {
                    if (this.client != null)
                    {
                        this.client.Close();
                    }
                }
                finally
                {
                    this.client = null;
                }
              
            }

            if (Mode == PortMode.SERVER)
            {
                this.server.Stop();
            }
        }

        /// <summary>
        /// Returns once the connection is made, so the first Send after Open goes out. Check
        /// IsOpen afterwards. Failures are only traced.
        /// </summary>
        public virtual void Open()
        {

            // This early return means a second Open on a port that is already open does not
            // rebuild the transport.
            if (IsOpen) return;

            // A reader left from the last Close ends on its next pass, now that the port is closed;
            // until then RunWorkerAsync would ignore the new reader.
            while (this.backgroundWorker1.IsBusy)
                System.Threading.Thread.Sleep(5);

            //background thread since it is blocking
            Task.Run(() =>
            {
                try
                {

                    if (Mode == PortMode.COM)
                    {
                        this.OpenComPort();
                    }

                    if (Mode == PortMode.TCP)
                    {
                        this.OpenTcpClient();
                    }

                    if (Mode == PortMode.SERVER)
                    {
                        this.OpenTcpServer();
                    }
                }
                catch (Exception t)
                {
                    System.Diagnostics.Trace.WriteLine(t.ToString());
                }

            }).Wait();

        }

        private void OpenTcpServer()
        {

            // When Port is 0 or less the server is not started, and IsOpen stays false without any
            // error.
            if (Port > 0)
            {
                this.server.ListenPort = this.Port;
                this.server.Start();
            }
        }

        /// <summary>
        /// For TCP this reports client.Available, the bytes waiting in the socket. In SERVER mode
        /// client and datastream are not set by Open, so this returns 0.
        /// </summary>
        public long BytesAvailable
        {
            get
            {
                if (this.Mode == PortMode.COM)
                    return this.com_port != null ? this.com_port.BytesToRead : 0;

                if (this.datastream != null && this.client != null)
                {
                    return this.client.Available;
                }

                return 0;
            }
        }

        private void OpenTcpClient()
        {

            // When Host is empty or Port is 0 or less nothing is opened, and IsOpen stays false.
            if (!string.IsNullOrEmpty(this.Host) && Port > 0)
            {
                var tcpClient = new System.Net.Sockets.TcpClient();
                IPEndPoint endpoint = new IPEndPoint(IPAddress.Parse(this.Host), this.Port);
                tcpClient.Connect(endpoint);
                client = tcpClient;
                datastream = client.GetStream();

                // The reader starts only after client and datastream are assigned, because its
                // loop exits at once while IsOpen is false.
                this.backgroundWorker1.RunWorkerAsync();


            }

        }

        private void OpenComPort()
        {
            if (Port > 0)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Opening COM{0}", Port));
                // Example: Port 3 opens "COM3". Stop bits and handshake keep the SerialPort
                // defaults.
                this.com_port = new System.IO.Ports.SerialPort(string.Format("COM{0}", Port));

                // br9600 has no case of its own, so it and any other unmatched value get 9600 from
                // the default branch.
                switch (Baud)
                {
                    case BaudRate.br300:
                        this.com_port.BaudRate = 300;
                        break;
                    case BaudRate.br600:
                        this.com_port.BaudRate = 600;
                        break;
                    case BaudRate.br1200:
                        this.com_port.BaudRate = 1200;
                        break;
                    case BaudRate.br2400:
                        this.com_port.BaudRate = 2400;
                        break;
                    case BaudRate.br4800:
                        this.com_port.BaudRate = 4800;
                        break;
                    case BaudRate.br19200:
                        this.com_port.BaudRate = 19200;
                        break;
                    case BaudRate.br38400:
                        this.com_port.BaudRate = 38400;
                        break;
                    case BaudRate.br57600:
                        this.com_port.BaudRate = 57600;
                        break;
                    case BaudRate.br115200:
                        this.com_port.BaudRate = 115200;
                        break;

                    default:
                        this.com_port.BaudRate = 9600;
                        break;
                }

                // Any value other than db7 gives 8 data bits, and any parity not matched below
                // gives None.
                if (DataBits == DataWidth.db7)
                    com_port.DataBits = 7;
                else
                    com_port.DataBits = 8;

                if (Parity == SeltaTro.Serial.Parity.even)
                    com_port.Parity = System.IO.Ports.Parity.Even;
                else if (Parity == SeltaTro.Serial.Parity.odd)
                    com_port.Parity = System.IO.Ports.Parity.Odd;
                else if (Parity == SeltaTro.Serial.Parity.mark)
                    com_port.Parity = System.IO.Ports.Parity.Mark;
                else if (Parity == SeltaTro.Serial.Parity.space)
                    com_port.Parity = System.IO.Ports.Parity.Space;
                else
                    com_port.Parity = System.IO.Ports.Parity.None;

                // Received bytes are polled by the reader (Mono never raises DataReceived).
                this.com_port.Open();
                // The reader is started only after Open succeeds, so its first IsOpen check sees
                // true.
                this.backgroundWorker1.RunWorkerAsync();

            }
        }

        /// <summary>
        /// Writes run on the caller's thread and are skipped when the transport for Mode is not set
        /// up; data must not be null on the COM and TCP paths.
        /// </summary>
        public virtual void Send(byte[] data)
        {

            if (Mode == PortMode.COM && com_port != null)
            {
                this.com_port.Write(data, 0, data.Length);
            }

            if (Mode == PortMode.TCP)
            {
                if (client != null && datastream != null)
                {
                    this.datastream.Write(data, 0, data.Length);
                }
            }

            if (Mode == PortMode.SERVER)
            {
                this.server.SendData(data);
            }
        }

        public virtual void Send(char c)
        {
            byte[] b = new byte[1];
            // Convert.ToByte throws OverflowException for characters above 255. Example: 'é' (233)
            // goes out as byte 233 here, but as '?' through Send(string).
            b[0] = Convert.ToByte(c);

            if (Mode == PortMode.COM && com_port != null)
            {
                this.com_port.Write(b, 0, 1);
            }

            if (Mode == PortMode.TCP)
            {
                if (client != null && datastream != null)
                {

                    this.datastream.WriteByte(b[0]);
                }
            }


            if (Mode == PortMode.SERVER)
            {
                this.server.SendData(c);
            }

        }

        /// <summary>
        /// A null or empty string sends nothing in any mode.
        /// </summary>
        public virtual void Send(string Data)
        {
            if (string.IsNullOrEmpty(Data))
                return;


            // ASCII encoding turns every character above 127 into '?'. These bytes go to the COM
            // port and the TCP client; the server receives the string itself.
            byte[] b = System.Text.Encoding.ASCII.GetBytes(Data);

            if (Mode == PortMode.COM && com_port != null)
            {
                this.com_port.Write(b, 0, b.Length);
            }

            if (Mode == PortMode.TCP)
            {
                if (client != null && datastream != null)
                {
                    this.datastream.Write(b, 0, b.Length);
                }
            }


            if (Mode == PortMode.SERVER)
            {
                this.server.SendData(Data);
            }

        }

        /// <summary>
        /// Exceptions from handlers are caught and traced here, so they never reach the reader loop
        /// or the server's event.
        /// </summary>
        protected virtual void DoCharacterReceived(char c)
        {
            try
            {
                if (this.OnCharacterReceived != null)
                {
                    this.OnCharacterReceived(c);
                }
            }
            catch (Exception t)
            {
                System.Diagnostics.Trace.WriteLine(t.ToString());                
            }
        }
        /// <summary>
        /// This polls the TCP client or the COM port every 25 ms and stops once IsOpen turns
        /// false, for example after Close clears the client.
        /// </summary>
        private void backgroundWorker1_DoWork()
        {
            while (this.IsOpen)
            {
                try
                {

                    System.Threading.Thread.Sleep(25);

                    // After CancelAsync the loop stops reading but keeps running until IsOpen
                    // turns false.
                    if (!this.backgroundWorker1.CancellationPending)
                    {
                        // The count is read once, so exactly that many bytes are read on this
                        // pass; bytes that arrive meanwhile wait for the next pass.
                        long nSize = this.BytesAvailable;

                        for (long i = 0; i < nSize; i++)
                        {
                            // Convert.ToChar maps each byte 0–255 to the char with the same code,
                            // so 0x41 becomes 'A'.
                            HandOn(Convert.ToChar(this.ReadByte()));
                        }
                    }
                }
                catch (Exception t)
                {
                    // Errors such as a read on a transport that was just closed are traced, and
                    // the next IsOpen check decides whether the loop goes on.
                    System.Diagnostics.Trace.WriteLine(t.ToString());
                }
            }

        }

        private void HandOn(char c)
        {
            // Without InvokeThrough, or when already on its thread, handlers run on the reader
            // thread or on the server's thread.
            if (InvokeThrough != null && InvokeThrough.InvokeRequired)
            {
                InvokeThrough.Invoke(new CharacterReceivedHandler(this.DoCharacterReceived), c);
            }
            else
            {
                this.DoCharacterReceived(c);
            }
        }

        /// <summary>
        /// Text from any TCP-server client is handed on character by character.
        /// </summary>
        private void server_OnDataReceived(object Sender, System.Net.Sockets.Socket Client, string Data)
        {
            // Each character of the received string goes through the same HandOn path as the bytes
            // read from the COM port or the TCP client.
            foreach (char c in Data)
                HandOn(c);
        }

        /// <summary>
        /// This throws when no data is waiting. Check BytesAvailable before calling it.
        /// </summary>
        public int ReadByte()
        {
            // In SERVER mode BytesAvailable is 0, so this always reaches the throw.
            if (this.BytesAvailable > 0)
            {
                if (Mode == PortMode.COM)
                    return this.com_port.ReadByte();

                if (this.datastream != null)
                {
                    return this.datastream.ReadByte();
                }
            }

            throw new Exception("Unable to read byte");
        }

    }
}

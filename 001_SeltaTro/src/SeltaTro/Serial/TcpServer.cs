/*
 * Background TCP listener that accepts clients on ListenPort, keeps them in the shared Clients
 * list and gives each accepted socket its own receive thread. Start opens the listener and runs
 * DoWork on a worker thread; Stop clears Active and stops the listener, which ends the accept loop
 * and the receive loops. Received bytes become ASCII text raised through OnDataReceived, and new
 * connections are raised through OnConnectionAttempt, both marshalled onto InvokeThrough's thread
 * when it is set. The SendData overloads write to all clients or to one chosen by socket handle,
 * dropping any client whose send throws.
 */
namespace SeltaTro.Serial
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    public class TcpServer : Component
    {

        private TcpListener listener;
        private Thread worker;

        [Browsable(false)]
        public bool Active { get; protected set; }

        /// <summary>
        /// Shared by the accept thread, every receive thread and callers of SendData; each access
        /// inside this class locks on the list itself.
        /// </summary>
        [Browsable(false)]
        public List<Socket> Clients { get; }

        /// <summary>
        /// When set, events are raised on this control's thread through Invoke; when null, they run
        /// on the socket threads.
        /// </summary>
        public Control InvokeThrough { get; set; }

        public int ListenPort { get; set; }

        public event EventHandler OnConnectionAttempt;

        public event DataReceivedHandler OnDataReceived;

        public TcpServer()
        {
            this.Clients = new List<Socket>();
            this.InitializeComponent();
        }

        public TcpServer(IContainer container)
        {
            this.Clients = new List<Socket>();
            // Adding itself to the container lets the container dispose this component along with
            // the rest.
            container.Add(this);
            this.InitializeComponent();
        }

        public void SendData(char Data)
        {
            // Convert.ToByte throws OverflowException for a char above 255, so only single-byte
            // characters can be sent this way.
            this.SendData(new byte[] { Convert.ToByte(Data) });
        }

        public void SendData(string Data)
        {
            if (string.IsNullOrEmpty(Data))
                return;

            // Encoding.ASCII turns any character outside 0-127 into '?'.
            this.SendData(Encoding.ASCII.GetBytes(Data));
        }

        public void SendData(byte[] bytes)
        {
            int sentBytes;
            int totalSentBytes;
            // Clients are walked from the end, so removing a failed one does not skip the next.
            lock (this.Clients)
            for (int i = this.Clients.Count - 1; i >= 0; i--)
            {
                Socket client = this.Clients[i];
                try
                {
                    totalSentBytes = 0;
                    sentBytes = 0;
                    // Loops until the socket has accepted every byte. Example: for 10 bytes, if
                    // the first Send returns 4, totalSentBytes becomes 4 and the next Send is
                    // asked for 6. When that returns 6, the test 4 + 6 < 10 fails and the loop
                    // ends.
                    while ((totalSentBytes + sentBytes) < bytes.Length)
                    {
                        sentBytes = client.Send(bytes, totalSentBytes, (bytes.Length - totalSentBytes), SocketFlags.None);
                        if ((totalSentBytes + sentBytes) < bytes.Length)
                        {
                            totalSentBytes += sentBytes;
                            sentBytes = 0;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                    // A socket that throws is dropped from the list but not closed here; its
                    // receive thread closes it when that thread's loop ends.
                    this.Clients.Remove(client);
                }
            }
        }

        public void SendData(IntPtr ClientId, string Data)
        {
            if (string.IsNullOrEmpty(Data))
                return;

            var buf = Encoding.ASCII.GetBytes(Data);
            int sentBytes;
            int totalSentBytes;
            lock (this.Clients)
            for (int i = this.Clients.Count - 1; i >= 0; i--)
            {
                Socket client = this.Clients[i];
                try
                {
                    // Handles are compared for every client, so the whole list is still scanned
                    // after a match.
                    if (client.Handle == ClientId)
                    {
                        totalSentBytes = 0;
                        sentBytes = 0;
                        while ((totalSentBytes + sentBytes) < buf.Length)
                        {
                            sentBytes = client.Send(buf, totalSentBytes, (buf.Length - totalSentBytes), SocketFlags.None);
                            if ((totalSentBytes + sentBytes) < buf.Length)
                            {
                                totalSentBytes += sentBytes;
                                sentBytes = 0;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                    this.Clients.Remove(client);
                }
            }
        }

        public virtual void Start()
        {
            if (this.ListenPort <= 0)
                throw new Exception("Please specify the listen port");

            // The listener is up before Start returns, so a client may connect at once. Active is
            // set before the thread starts because DoWork and the receive loops run only while it
            // is true.
            this.listener = new TcpListener(IPAddress.Any, this.ListenPort);
            this.listener.Start();
            this.Active = true;
            worker = new Thread(DoWork);
            worker.Start();
        }

        public virtual void Stop()
        {
            // A blocked AcceptSocket throws once the listener stops, and DoWork catches and traces
            // that. Calling Stop again while inactive does nothing.
            if (this.Active)
            {
                this.Active = false;
                this.listener.Stop();
                worker.Abort();
            }
        }

        void DoConnectionAttempt(ConnectionEventArgs args)
        {
            try
            {
                // Invoke blocks until the handler has run on the UI thread, so DoWork reads the
                // handler's Accept decision only after it is made.
                if (this.InvokeThrough != null && this.InvokeThrough.InvokeRequired)
                {
                    this.InvokeThrough.Invoke(new ConnectionAttemptCallback(DoConnectionAttempt), new object[] { args });
                }
                else
                {
                    this.OnConnectionAttempt?.Invoke(this, args);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        private delegate void ConnectionAttemptCallback(ConnectionEventArgs args);
        private void DoWork()
        {
            // One args object is reused for every connection, and Client and Accept are reset
            // before each event. A handler can set Accept to false to keep the socket out of
            // Clients and start no receive thread for it.
            ConnectionEventArgs args = new ConnectionEventArgs();
            try
            {
                while (this.Active)
                {
                    Socket client = this.listener.AcceptSocket();
                    args.Client = client;
                    args.Accept = true;
                    DoConnectionAttempt(args);
                    if (args.Accept)
                    {
                        lock (this.Clients)
                            this.Clients.Add(client);
                        Thread t = new Thread(() =>
                        {
                            byte[] bytes;
                            int length = 0;
                            while (this.Active)
                            {
                                // The buffer is sized to the bytes waiting, and only the length
                                // Receive returns is decoded.
                                if (client.Available > 0)
                                {
                                    bytes = new byte[client.Available];
                                    SocketError error;
                                    length = client.Receive(bytes, 0, bytes.Length, SocketFlags.None, out error);
                                    if (error == SocketError.Success)
                                    {
                                        if (length > 0)
                                        {
                                            this.DoDataReceived(client, Encoding.ASCII.GetString(bytes, 0, length));
                                        }
                                    }
                                    else
                                    {
                                        System.Diagnostics.Trace.WriteLine(error);
                                    }
                                }
                                else if (client.Poll(0, SelectMode.SelectRead) && client.Available == 0)
                                {
                                    lock (this.Clients)
                                        this.Clients.Remove(client);
                                    break;
                                }
                            }
                            // Reached when Active goes false or the peer has closed; the socket is
                            // closed by the same thread that read from it.
                            client.Close();
                        });

                        t.Start();
                    }
                }
                Trace.WriteLine("Done");
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        public delegate void DataReceivedHandler(object Sender, Socket Client, string Data);
        private delegate void DataReceivedCallback(Socket Client, string Data);
        /// <summary>
        /// Empty text is not raised. Subclasses can override this to handle data before the event,
        /// or in its place.
        /// </summary>
        protected virtual void DoDataReceived(Socket Client, string Data)
        {
            if (string.IsNullOrEmpty(Data))
                return;

            if (this.InvokeThrough != null && this.InvokeThrough.InvokeRequired)
            {
                this.InvokeThrough.Invoke(new DataReceivedCallback(DoDataReceived), new object[] { Client, Data });
                return;
            }
            this.OnDataReceived?.Invoke(this, Client, Data);
        }

        protected override void Dispose(bool disposing)
        {
            // Stop runs first, so the listener and worker thread are shut down whenever the
            // component is disposed.
            Stop();
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}

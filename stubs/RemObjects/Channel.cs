// Stand-in for the RemObjects SDK client channel (RemObjects.SDK: IClientChannel, IClientAsyncResult,
// IpSuperTcpClientChannel): one duplex TCP connection that carries calls, their replies and server events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace RemObjects.SDK
{
    public interface IClientChannel
    {
        void Dispatch(IMessage aMessage);
        IAsyncResult AsyncDispatch(IMessage aMessage, AsyncCallback aCallback, object aUserData);
    }

    /// <summary>Reading Message waits for the reply and throws when the call failed.</summary>
    public interface IClientAsyncResult : IAsyncResult
    {
        IMessage Message { get; }
    }

    public class IpSuperTcpClientChannel : IClientChannel
    {
        TcpClient fClient;
        NetworkStream fStream;
        int fLastId;
        bool fLost;
        readonly Dictionary<int, ClientAsyncResult> fPending = new Dictionary<int, ClientAsyncResult>();
        readonly object fLock = new object();

        public string Hostname { get; set; }
        public int Port { get; set; }
        /// <summary>Milliseconds a call waits for its reply.</summary>
        public int RequestTimeout { get; set; } = 60000;

        /// <summary>Raised on the reading thread for each event frame the server pushes.</summary>
        internal event Action<BinMessage> EventReceived;

        public bool Active
        {
            get { lock (fLock) return fClient != null; }
            set
            {
                if (value)
                {
                    lock (fLock)
                        fLost = false;
                    Connect();
                }
                else
                    Close(null);
            }
        }

        /// <summary>Connects on first use. A connection the server dropped stays down until Active is set again.</summary>
        NetworkStream Connect()
        {
            lock (fLock)
            {
                if (fLost)
                    throw new IOException("The connection to the server was lost.");
                if (fClient == null)
                {
                    TcpClient lClient = new TcpClient();
                    lClient.Connect(Hostname, Port);
                    fClient = lClient;
                    fStream = lClient.GetStream();
                    Thread lReader = new Thread(() => ReadFrames(lClient));
                    lReader.IsBackground = true;
                    lReader.Name = "Channel reader";
                    lReader.Start();
                }
                return fStream;
            }
        }

        void Close(TcpClient aOnly)
        {
            List<ClientAsyncResult> lFailed;
            lock (fLock)
            {
                if (fClient == null || (aOnly != null && aOnly != fClient))
                    return;
                fClient.Close();
                fClient = null;
                fLost = aOnly != null;
                fStream = null;
                lFailed = new List<ClientAsyncResult>(fPending.Values);
                fPending.Clear();
            }
            foreach (ClientAsyncResult lResult in lFailed)
                lResult.Complete(null, new IOException("The connection to the server was closed."));
        }

        void ReadFrames(TcpClient aClient)
        {
            try
            {
                NetworkStream lStream = aClient.GetStream();
                BinMessage lFrame;
                FrameKind lKind;
                int lId;
                while ((lFrame = BinMessage.ReadFrom(lStream, out lKind, out lId)) != null)
                {
                    if (lKind == FrameKind.Event)
                    {
                        EventReceived?.Invoke(lFrame);
                        continue;
                    }
                    ClientAsyncResult lResult;
                    lock (fLock)
                    {
                        if (!fPending.TryGetValue(lId, out lResult))
                            continue;
                        fPending.Remove(lId);
                    }
                    if (lKind == FrameKind.Error)
                        lResult.Complete(null, new Exception(lFrame.ReadAnsiString("Message")));
                    else
                        lResult.Complete(lFrame, null);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
            Close(aClient);
        }

        public void Dispatch(IMessage aMessage)
        {
            ((ClientAsyncResult)AsyncDispatch(aMessage, null, null)).Wait();
        }

        public IAsyncResult AsyncDispatch(IMessage aMessage, AsyncCallback aCallback, object aUserData)
        {
            BinMessage lMessage = (BinMessage)aMessage;
            ClientAsyncResult lResult = new ClientAsyncResult(this, lMessage, aCallback, aUserData);
            NetworkStream lStream = Connect();
            int lId;
            lock (fLock)
            {
                lId = ++fLastId;
                fPending[lId] = lResult;
            }
            try
            {
                lMessage.WriteTo(lStream, FrameKind.Request, lId);
            }
            catch
            {
                lock (fLock)
                    fPending.Remove(lId);
                Close(null);
                lock (fLock)
                    fLost = true;
                throw;
            }
            return lResult;
        }

        class ClientAsyncResult : IClientAsyncResult
        {
            readonly IpSuperTcpClientChannel fChannel;
            readonly BinMessage fMessage;
            readonly AsyncCallback fCallback;
            readonly ManualResetEvent fDone = new ManualResetEvent(false);
            Exception fError;

            public ClientAsyncResult(IpSuperTcpClientChannel aChannel, BinMessage aMessage, AsyncCallback aCallback, object aUserData)
            {
                fChannel = aChannel;
                fMessage = aMessage;
                fCallback = aCallback;
                AsyncState = aUserData;
            }

            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return fDone; } }
            public bool CompletedSynchronously { get { return false; } }
            public bool IsCompleted { get { return fDone.WaitOne(0); } }

            public IMessage Message
            {
                get
                {
                    Wait();
                    return fMessage;
                }
            }

            public void Wait()
            {
                if (!fDone.WaitOne(fChannel.RequestTimeout))
                    throw new TimeoutException(string.Format("The server did not answer {0} within {1} ms.", fMessage.MessageName, fChannel.RequestTimeout));
                if (fError != null)
                    throw fError;
            }

            public void Complete(BinMessage aReply, Exception aError)
            {
                if (aReply != null)
                    fMessage.Assign(aReply);
                fError = aError;
                fDone.Set();
                if (fCallback != null)
                    ThreadPool.QueueUserWorkItem(_ => fCallback(this));
            }
        }
    }
}

/*
 * Event data carrying a connecting socket and a settable Accept flag.
 */
using System;
using System.Net.Sockets;

namespace SeltaTro.Serial
{
    public class ConnectionEventArgs : EventArgs
    {
        public ConnectionEventArgs()
        {
        }

        public bool Accept { get; set; }

        public Socket Client { get; set; }
    }
}

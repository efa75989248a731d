/*
 * Base for components that talk to a device over a UniPort and that also format templates as a
 * StringFormatter. Connection settings are plain properties, copied onto the UniPort only when
 * Open runs on a closed connection, so changes made while it is open apply at the next reopen.
 * Open creates the connection when needed and routes received characters to DoCharacterReceived,
 * which subclasses override. Each Send overload does nothing while the port is closed.
 */
using SeltaTro.Forms;
using System;
using System.ComponentModel;
using System.IO;

namespace SeltaTro.Serial
{
    public class BaseTransmit : Components.StringFormatter
    {
        private IContainer components;

        public UniPort Connection { get; set; }

        public UniPort.BaudRate Baud { get; set; }

        public UniPort.DataWidth DataBits { get; set; }

        public string Host { get; set; }

        public System.Windows.Forms.Control InvokeThrough { get; set; }

        public Parity Parity { get; set; }

        public UniPort.PortMode Mode { get; set; }

        public int Port { get; set; }

        public int ServerPort { get; set; }

        public bool Listen { get; set; }

        public bool IsOpen
        {
            get
            {
                // A missing connection counts as closed, so Close and the Send overloads do
                // nothing before the first Open.
                if (Connection == null) return false;
                return Connection.IsOpen;
            }
        }

        public virtual void Close()
        {
            if (IsOpen) Connection.Close();
        }

        public virtual void Open()
        {
            if (Connection == null)
            {
                Connection = new UniPort();
            }

            if (!IsOpen)
            {
                Connection.Baud = Baud;
                Connection.DataBits = DataBits;
                Connection.Host = Host;
                Connection.InvokeThrough = InvokeThrough;
                Connection.Listen = Listen;
                Connection.Mode = Mode;
                Connection.Parity = Parity;
                Connection.Port = Port;
                Connection.ServerPort = ServerPort;
                // Replies from the device reach DoCharacterReceived (subscribed once).
                Connection.OnCharacterReceived -= DoCharacterReceived;
                Connection.OnCharacterReceived += DoCharacterReceived;
                Connection.Open();
            }
        }

        public virtual void Send(char c)
        {
            if (IsOpen) Connection.Send(c);
        }

        public virtual void Send(Byte[] Data)
        {
            if (IsOpen) Connection.Send(Data);
        }

        public virtual void Send(String Data)
        {
            if (IsOpen) Connection.Send(Data);
        }

        /// <summary>
        /// Empty here; subclasses override it to react to each character the device sends.
        /// </summary>
        protected virtual void DoCharacterReceived(char c)
        {
        }

        public BaseTransmit()
        {
            InitializeComponent();
            // Registers the ImageLoader panel type with AdminDialog; only this parameterless
            // constructor does so, and the container overload does not.
            AdminDialog.RegisterPanel(typeof(ImageLoader));
        }

        public BaseTransmit(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        /// <summary>
        /// Reads a whole template file as text; a missing file yields an empty string instead of an
        /// exception.
        /// </summary>
        public static string LoadTemplate(string FileName)
        {
            string retVal = string.Empty;

            if (File.Exists(FileName))
            {
                using (FileStream fs = new FileStream(FileName, FileMode.Open, FileAccess.Read))
                {
                    retVal = LoadTemplate(fs);
                }
            }
            else return string.Empty;

            return retVal;
        }

        /// <summary>
        /// The reader's using block also disposes the caller's stream. StreamReader detects the
        /// encoding from a byte-order mark and defaults to UTF-8.
        /// </summary>
        public static string LoadTemplate(Stream stream)
        {
            using (StreamReader sr = new StreamReader(stream))
            {
                return sr.ReadToEnd();
            }
        }

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion Component Designer generated code
    }
}

/*
 * Reads card scans that arrive one character at a time on a UniPort and decodes them into site and
 * access codes. DoCharacterReceived buffers characters until an end marker. processCardInfo then
 * decodes the buffer according to Model and raises OnCardScanned through DoCardScanned. CanScan is
 * cleared during decoding, so characters arriving meanwhile are dropped. It is restored afterwards
 * even if decoding throws.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace SeltaTro.Serial
{
    public class CardReader : UniPort
    {
        private string data;
        private IContainer components;

        public ulong AccessCode { get; protected set; }

        public CardReaderModel Model { get; set; }

        public ulong SiteCode { get; protected set; }

        public delegate void CardScanned(object sender);

        public event CardScanned OnCardScanned;

        private bool CanScan = true;

        public CardReader()
        {
            InitializeComponent();
        }

        public CardReader(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        protected override void DoCharacterReceived(char c)
        {
            if (!CanScan) return;

            Trace.WriteLine(string.Format("Received: {0}", c));

            switch (c)
            {
                case '\u0001':
                    data = string.Empty;
                    break;

                case '\n':
                    data = string.Empty;
                    break;

                case '\u0002':
                    processCardInfo(data);
                    break;

                case '\r':
                    processCardInfo(data);
                    break;

                default:
                    data += c;
                    break;
            }
        }

        /// <summary>
        /// Parses the first 12 characters as hexadecimal, a 48-bit value.
        /// </summary>
        private ulong CardData(string Data)
        {
            return Convert.ToUInt64(Data.Substring(0, 12), 16);
        }

        /// <summary>
        /// For 14-character data the access code is bits 1 to 16: hex 000000020003 is 131075,
        /// shifting right once gives 65537, and masking to 16 bits gives 1. Other lengths give 0.
        /// </summary>
        protected virtual ulong DecodeAccessCode(string Data)
        {
            // 14 byte
            if (Data.Length == 14)
            {
                return ((CardData(Data) >> 1) & 0xFFFF);
            }

            return 0;
        }

        /// <summary>
        /// The site code is the four bits from bit 17 of the same value, so the example above gives
        /// 1. Other lengths give 0.
        /// </summary>
        protected virtual ulong DecodeSiteCode(string Data)
        {
            // 14 byte
            if (Data.Length == 14)
            {
                return ((CardData(Data) >> 17) & 0x0F);
            }

            return 0;
        }

        private void processCardInfo(string RFIDcode)
        {
            try
            {
                if (string.IsNullOrEmpty(RFIDcode)) return;
                CanScan = false;
                Trace.WriteLine(RFIDcode);

                switch (Model)
                {
                    case CardReaderModel.HID:
                        SiteCode = DecodeSiteCode(RFIDcode);
                        AccessCode = DecodeAccessCode(RFIDcode);
                        break;

                    case CardReaderModel.TRES:
                        SiteCode = 0;
                        AccessCode = GetTag(RFIDcode);
                        break;

                    default:
                        SiteCode = 0;
                        // Other models read the data as decimal and keep the low 16 bits: "70000"
                        // gives 4464. Non-numeric text throws out of this method, after the
                        // finally block has restored CanScan.
                        AccessCode = Convert.ToUInt64(RFIDcode) & 0xFFFF;
                        break;
                }

                DoCardScanned();
            }
            finally
            {
                CanScan = true;
            }
        }

        /// <summary>
        /// Accepts only 24-character data: characters 4 to 8 are read as hex, shifted right 3 bits
        /// and masked to 16 bits, so "00008" there gives 1.
        /// </summary>
        private ulong GetTag(string Data)
        {
            if (Data.Length != 24) return 0;
            return ((Convert.ToUInt64(Data.Substring(4, 5), 16) >> 3) & 0xFFFF);
        }

        /// <summary>
        /// Handler exceptions are traced and swallowed so a failing subscriber cannot abort
        /// decoding.
        /// </summary>
        protected virtual void DoCardScanned()
        {
            try
            {
                if (OnCardScanned != null)
                {
                    OnCardScanned(this);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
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

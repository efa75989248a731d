using SeltaTro.Serial;
using System;
using System.Diagnostics;
using System.Globalization;

namespace SeltaTro.Garvevo
{
    /// <summary>
    /// A scale indicator on a port (a "Scales" row, created by Transmitter). It follows the weight
    /// lines the indicator sends, in the formats CustomTransmit writes: Model 0 (ZENDALIA) the
    /// ZM305 line, 1 the Extended line, 2 (Mettler) the Toledo line. A line ends at CR, LF, ETX or
    /// EOT; a leading SOH or STX is dropped. Zero is sent to the indicator as "Z" CR. The tare is
    /// kept here, because the ZM305 and Toledo lines carry none; while none is set, the tare an
    /// Extended line reports is used.
    /// </summary>
    public class RemoteScale
    {
        private string line = string.Empty;
        private double _Tare;
        private double lineTare;

        public UniPort port { get; set; }

        public int Model { get; set; }

        public double Gross { get; protected set; }

        public double Tare
        {
            get { return _Tare != 0 ? _Tare : lineTare; }
        }

        public double Net
        {
            get { return Gross - Tare; }
        }

        public string Units { get; protected set; } = "lb";

        public bool IsStable { get; protected set; }

        /// <summary>
        /// True once a line was read, false after a line that could not be read.
        /// </summary>
        public bool IsValid { get; protected set; }

        public void Start()
        {
            if (port == null) return;
            port.OnCharacterReceived -= port_OnCharacterReceived;
            port.OnCharacterReceived += port_OnCharacterReceived;
        }

        public void Stop()
        {
            if (port != null)
                port.OnCharacterReceived -= port_OnCharacterReceived;
        }

        public void ZeroScale()
        {
            if (port != null && port.IsOpen)
                port.Send("Z\r");
        }

        /// <summary>
        /// The indicator switches its units on "U" CR; its next lines carry them.
        /// </summary>
        public void ChangeUnits()
        {
            if (port != null && port.IsOpen)
                port.Send("U\r");
        }

        public void AutoTare()
        {
            _Tare = Gross;
        }

        public void ClearTare()
        {
            _Tare = 0;
        }

        public void SetTare(double value)
        {
            _Tare = value;
        }

        private void port_OnCharacterReceived(char c)
        {
            switch (c)
            {
                case '\r':
                case '\n':
                case '\u0003':
                case '\u0004':
                    if (line.Length > 0)
                        ProcessLine(line);
                    line = string.Empty;
                    break;

                case '\u0001':
                case '\u0002':
                    if (line.Length > 0)
                        line += c;
                    break;

                default:
                    line += c;
                    break;
            }
        }

        private void ProcessLine(string data)
        {
            try
            {
                switch (Model)
                {
                    case 1:
                        {
                            // "$" net, tare, units, then the status: '2' second when stable.
                            string[] parts = data.Substring(data.IndexOf('$') + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            double net = double.Parse(parts[0], CultureInfo.InvariantCulture);
                            lineTare = double.Parse(parts[1], CultureInfo.InvariantCulture);
                            Gross = net + lineTare;
                            Units = parts[2];
                            IsStable = parts.Length > 3 && parts[3].Length > 1 && parts[3][1] == '2';
                            break;
                        }

                    case 2:
                        {
                            // ")", status byte 2 (bit 3 motion, bit 4 kg), status byte 3 (bit 3
                            // negative), the weight, then the 6-wide unit weight.
                            int start = data.IndexOf(')');
                            int b1 = data[start + 1];
                            int b2 = data[start + 2];
                            double weight = double.Parse(data.Substring(start + 3, data.Length - start - 9).Trim(), CultureInfo.InvariantCulture);
                            Gross = (b2 & 8) == 8 ? -weight : weight;
                            Units = (b1 & 16) == 16 ? "kg" : "lb";
                            IsStable = (b1 & 8) == 0;
                            break;
                        }

                    default:
                        {
                            // Gross, units ("Lb"), "G". The line carries no motion flag.
                            string[] parts = data.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            Gross = double.Parse(parts[0], CultureInfo.InvariantCulture);
                            Units = parts[1].ToLower();
                            IsStable = true;
                            break;
                        }
                }

                IsValid = true;
            }
            catch (Exception ex)
            {
                IsValid = false;
                Trace.WriteLine(string.Format("Scale line '{0}': {1}", data, ex.Message));
            }
        }
    }
}

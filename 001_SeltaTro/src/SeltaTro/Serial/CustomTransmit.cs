/*
 * Sends scale readings to a device, either once through Execute or repeatedly on a Windows Forms
 * timer that Open starts when Cyclic is set. Each transmission opens the connection if needed,
 * then sends an optional start character, a body chosen by OutputFormat and an optional
 * end-of-line. Formats 1 to 4 build fixed layouts from ScaleManager values for the scale named by
 * ScaleName. Any other value expands TxFormat as a StringFormatter template. Failures are traced
 * instead of thrown, and Execute closes the connection and retries once after an error.
 */
using SeltaTro.Garvevo;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace SeltaTro.Serial
{
    public class CustomTransmit : BaseTransmit
    {
        private IContainer components;

        public string ScaleName { get; set; }

        public int OutputFormat { get; set; }

        private bool _Cyclic = true;

        /// <summary>
        /// Setting Cyclic also starts or stops the timer at once, even before Open.
        /// </summary>
        public bool Cyclic
        {
            get { return _Cyclic; }
            set
            {
                _Cyclic = value;
                TxTimer.Enabled = value;
            }
        }

        public char EndOfLine { get; set; }

        private int _Frequency = 250;

        /// <summary>
        /// Timer interval in milliseconds, raised to at least 100, so 50 is stored as 100; a
        /// running timer picks up the new interval immediately.
        /// </summary>
        public int Frequency
        {
            get { return _Frequency; }
            set
            {
                if (value < 100)
                {
                    _Frequency = 100;
                }
                else
                {
                    _Frequency = value;
                }

                if (TxTimer != null)
                {
                    TxTimer.Interval = _Frequency;
                }
            }
        }

        public Guid Oid { get; set; }

        public string Name { get; set; }

        public char StartOfText { get; set; }

        public string TxFormat { get; set; }

        /// <summary>
        /// A Windows Forms timer raises Tick through the UI thread's message loop, so ticks run one
        /// at a time on that thread.
        /// </summary>
        private Timer TxTimer = new Timer();

        public CustomTransmit()
        {
            InitializeComponent();
            // Only subscribes the handler; the timer starts when Cyclic is set or Open runs.
            TxTimer.Tick += TxTimer_Tick;
        }

        private void TxTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // A tick sends nothing unless a fixed format is chosen or a template is set.
                if (OutputFormat > 0 || !string.IsNullOrEmpty(TxFormat))
                {
                    Execute();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Timer '{0}': {1}", ex.Message, TxFormat));
            }
        }

        /// <summary>
        /// Runs one transmission. On any exception it closes the connection and tries once more,
        /// which reopens it; a second failure is only traced.
        /// </summary>
        public void Execute()
        {
            try
            {
                SendTransmit();
            }
            catch
            {
                try
                {
                    Connection.Close();
                    SendTransmit();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                }
            }
        }

        private void SendTransmit()
        {
            // Opens the UniPort directly, without Open's copying of Baud, Host and the other
            // settings and without the timer setup.
            if (!Connection.IsOpen)
            {
                Connection.Open();
            }

            // A zero StartOfText means no start character is sent.
            if (StartOfText != 0x00)
            {
                Send(StartOfText);
            }

            OutputDataString();

            if (EndOfLine != 0x00)
            {
                // 0xFF is a marker for a CR LF pair instead of a single character, and zero means
                // no line ending.
                if (EndOfLine == 0xFF)
                {
                    Send("\r\n");
                }
                else
                {
                    Send(EndOfLine);
                }
            }
        }

        /// <summary>
        /// Builds the body. With ScaleName empty, "Scale?" is sent and the chosen format still
        /// runs. Exceptions are traced here, so Execute's retry sees only failures from opening or
        /// from the framing characters.
        /// </summary>
        protected virtual void OutputDataString()
        {
            try
            {
                if (string.IsNullOrEmpty(ScaleName))
                {
                    Send("Scale?");
                }

                switch (OutputFormat)
                {
                    case 1:
                        OutputZM305();
                        break;

                    case 2:
                        OutputExtended();
                        break;

                    case 3:
                        OutputCondec();
                        break;

                    case 4:
                        OutputToledo();
                        break;

                    default:
                        // The template is expanded with no dictionary, so VAR values can come only
                        // from an OnVarNeeded handler.
                        Send(ProcessLine(TxFormat, null));
                        break;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// A leading space, the gross weight right-aligned in eight characters, then the unit's
        /// first letter upper-cased and second lower-cased, then G: 12.5 in "lb" gives "     12.5
        /// Lb G". A unit shorter than two characters throws, and OutputDataString traces it.
        /// </summary>
        private void OutputZM305()
        {
            if (ScaleManager.IsValidWeight(ScaleName))
            {
                string UOM = ScaleManager.GetUnits(ScaleName);
                double Gross = ScaleManager.Gross(ScaleName);
                Send(string.Format(" {0,8} {1}{2} G", Gross, UOM.Substring(0, 1).ToUpper(), UOM.Substring(1, 1).ToLower()));
            }
        }

        /// <summary>
        /// Sign, then the absolute gross weight right-aligned in seven characters, then K for KG
        /// and L for any other unit, then G, then M while moving or a space when stable. Example:
        /// -3.5 kg while moving gives "-    3.5KGM".
        /// </summary>
        private void OutputCondec()
        {
            if (ScaleManager.IsValidWeight(ScaleName))
            {
                char cstate = 'G';
                char ustate = 'L';
                char sstate = ' ';
                char sign = ' ';
                double weight = ScaleManager.Gross(ScaleName);
                if (ScaleManager.GetUnits(ScaleName).ToUpper() == "KG")
                {
                    ustate = 'K';
                }

                if (!ScaleManager.IsStable(ScaleName))
                {
                    sstate = 'M';
                }

                if (weight < 0)
                {
                    sign = '-';
                    weight = Math.Abs(weight);
                }

                Send(string.Format("{0}{1,7}{2}{3}{4}", sign, weight, ustate, cstate, sstate));
            }
        }

        /// <summary>
        /// Net and tare use "#######00", so they are rounded to whole numbers with at least two
        /// digits and right-aligned in nine characters: net 1234.6 gives "     1235". Status
        /// characters default to codes 0, 0, 0 and 1. '8' replaces the first for zero gross, and
        /// '2' replaces the second when stable.
        /// </summary>
        private void OutputExtended()
        {
            if (ScaleManager.IsValidWeight(ScaleName))
            {
                double TareWeight = ScaleManager.Tare(ScaleName);
                double Gross = ScaleManager.Gross(ScaleName);
                double Net = ScaleManager.Net(ScaleName);
                bool MotionDetected = !ScaleManager.IsStable(ScaleName);
                string UOM = ScaleManager.GetUnits(ScaleName);

                char[] Status = new char[] { (char)0, (char)0, (char)0, (char)1 };

                // A scale reporting only gross has net 0 and tare 0, so net is taken from gross.
                if (Net == 0 && TareWeight == 0 && Gross != 0)
                {
                    Net = Gross;
                }

                if (Gross == 0)
                {
                    Status[0] = '8';
                }
                else if (TareWeight > 0)
                {
                    Status[0] = '6';  // NET
                }

                if (!MotionDetected)
                {
                    Status[1] = '2';
                }

                Send(string.Format("${0,9:#######00} {1,9:#######00} {2} {3}{4}{5}{6}", Net, TareWeight, UOM, Status[0], Status[1], Status[2], Status[3]));
            }
        }

        /// <summary>
        /// Sends three status characters, then two six-wide fields: the absolute gross weight and a
        /// unit weight that is always 0. A moving weight in KG turns b1 from 32 into 32|8|16 = 56.
        /// </summary>
        private void OutputToledo()
        {
            if (ScaleManager.IsValidWeight(ScaleName))
            {
                double Weight = ScaleManager.Gross(ScaleName);
                string UOM = ScaleManager.GetUnits(ScaleName).ToUpper();
                bool MotionDetected = !ScaleManager.IsStable(ScaleName);
                double UnitWeight = 0;

                int b0 = 0x29;      // <ESC>)   - display weight command
                // Byte 2 Status
                // bit 3 aperiodic display
                // bit 4 display units <0-LBS, 1-KG>
                int b1 = 32;
                // Byte 3 Status
                // bit 0-2 decimal pint
                // bit 3 sign <0-positive, 1-negative>
                // bit 4 overweight
                int b2 = 32;

                if (MotionDetected)
                {
                    b1 |= 8;
                }
                // A negative weight sets the sign, bit 3 of byte 3.
                if (Weight < 0)
                {
                    b2 |= 8;
                }
                if (UOM == "KG")
                {
                    b1 |= 16;
                }

                // The sign travels only in b2, so the weight field carries the absolute value.
                Send(string.Format("{0}{1}{2}{3,6}{4,6}", (char)b0, (char)b1, (char)b2, Math.Abs(Weight), UnitWeight));
            }
        }

        #region Component Designer generated code

        public CustomTransmit(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
            TxTimer.Tick += TxTimer_Tick;
        }

        /// <summary>
        /// The timer is stopped first so that no tick reopens the connection after it closes.
        /// </summary>
        public override void Close()
        {
            TxTimer.Enabled = false;
            base.Close();
        }

        /// <summary>
        /// The timer starts only after base.Open returns, so if opening throws, cyclic sending
        /// stays off.
        /// </summary>
        public override void Open()
        {
            base.Open();
            TxTimer.Interval = Frequency;
            TxTimer.Enabled = Cyclic;
        }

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

        /// <summary>
        /// Unlike the base classes, this creates no container, so components stays null and Dispose
        /// passes straight to the base.
        /// </summary>
        private void InitializeComponent()
        {
        }

        #endregion Component Designer generated code
    }
}

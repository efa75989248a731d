/*
 * Parses swipes from a card reader attached to a serial port, turning the raw character stream
 * into track strings and cardholder fields. An insert character moves State from Idle to
 * CardInserted, which clears the previous card's values. Later characters build up in _Data until
 * the "?0" terminator. The frame is then classified by its prefix, which sets CardTypeInserted,
 * and split into tracks. Track1 must be assigned after the type is known, because its setter
 * parses fields according to the type. A bad swipe sets CardReadFailed and starts a timer whose
 * Tick calls ResetDevice to return the reader to Idle.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;

namespace SeltaTro.Serial
{
    public class MagtekReader : UniPort
    {
        #region Events

        /// <summary>
        /// One delegate type is shared by OnCardScanned and OnFailedRead, and both pass only the
        /// reader itself.
        /// </summary>
        public delegate void CardScanned(object sender);

        public event CardScanned OnCardScanned;
        public event CardScanned OnFailedRead;
        public delegate void ReaderStateChanged(object sender, ReaderState State );
        public event ReaderStateChanged OnStateChanged;

        #endregion

        #region Enumerators

        /// <summary>
        /// Chosen in DoCharacterReceived from the frame prefix. The Track1 setter uses it to decide
        /// how many leading characters to strip and which fields to fill.
        /// </summary>
        public enum CardType : int
        {
            Financial,
            DriversLicense,
            Proprietary
        }

        /// <summary>
        /// A successful read goes Idle, CardInserted, CardRemoved (for '%' frames), then back to
        /// Idle inside DoCardScanned. A failed read stays in CardReadFailed until ResetDevice runs.
        /// </summary>
        public enum ReaderState : int
        {
            Idle,
            CardInserted,
            CardRemoved,
            CardReadFailed
        }

        #endregion

        #region Fields

        /// <summary>
        /// Raw characters of the current swipe. It is emptied on insert and on reset, and it is
        /// never trimmed while a swipe is in progress.
        /// </summary>
        private string _Data = String.Empty;
        private string _Track1 = String.Empty;
        private string _Track2 = String.Empty;
        private string _Track3 = String.Empty;
        private ReaderState _State = ReaderState.Idle;

        #endregion

        #region Properties

        /// <summary>
        /// These card fields are written only by the Track1 setter and set to null when a new card
        /// is inserted.
        /// </summary>
        public string AccountHolder { get; protected set; }
        public string AccountNumber { get; protected set; }
        public CardType CardTypeInserted { get; protected set; }
        public string City { get; protected set; }

        public string Data
        {
            get
            {
                return _Data;
            }
        }

        public string ExpirationDate { get; protected set; }

        /// <summary>
        /// Returns the second raw character, for example 'B' for data starting "%B". Data shorter
        /// than two characters gives '?'.
        /// </summary>
        public char FormatCode
        {
            get
            {
                if (_Data.Length < 2)
                    return '?';

                return _Data[1];
            }
        }

        public ReaderState State
        {
            get
            {
                return _State;
            }
            set
            {
                // Assigning the current state again does nothing and raises no event.
                if (value != _State)
                {
                    _State = value;
                    // Old values are cleared only when a new card is inserted, so after a read
                    // returns to Idle the last card's values stay readable until the next insert.
                    if (value == ReaderState.CardInserted)
                    {
                        //Clear All Data
                        CardTypeInserted = CardType.Financial;
                        AccountHolder = null;
                        AccountNumber = null;
                        ExpirationDate = null;
                        City = null;
                        StateOrProvince = null;
                        StreetAddress = null;
                        // The track properties are assigned rather than their fields. With an
                        // empty value the Track1 setter skips parsing and simply stores it.
                        Track1 = string.Empty;
                        Track2 = string.Empty;
                        Track3 = string.Empty;
                    }
                    // The event is raised after the clearing, so handlers see the blank state for
                    // the new card.
                    DoStateChanged();
                }
            }
        }

        public string StateOrProvince { get; protected set; }
        public string StreetAddress { get; protected set; }

        public string Track1
        {
            get
            {
                return _Track1;
            }
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    Trace.WriteLine(string.Format("Track 1: '{0}'", value));
                }

                // Empty values and Proprietary cards are stored unparsed.
                if (!String.IsNullOrEmpty(value) && (this.CardTypeInserted != CardType.Proprietary))
                {
                    //Parse Track1
                    //D is drivers license
                    //M1 - AccountNumber
                    //M2 - ^ Cardholder name
                    //M3 - ^ Expiration Date ( YYMM )
                    try
                    {

                        //Data always begins with either %B or %D and ends with ? + chr(13) + chr(0)
                        if (CardTypeInserted == CardType.Financial) //%B
                        {
                            // Financial data drops a two-character prefix and other types drop
                            // one, before the text is split into fields.
                            _Track1 = value.Remove(0, 2);
                        }
                        else
                        {
                            _Track1 = value.Remove(0, 1);
                        }

                        // Fields are separated by '^'. With fewer than three fields, the method
                        // returns with _Track1 already stripped and no card fields filled. For
                        // example, "ACC^NAME^9901XYZ" gives AccountNumber "ACC", AccountHolder
                        // "NAME" and ExpirationDate "9901".
                        string[] Fields = _Track1.Split('^');
                        if (Fields.Length < 3)
                            return;

                        if (CardTypeInserted == CardType.Financial)
                        {
                            AccountNumber = Fields[0];
                            AccountHolder = Fields[1];
                            if (Fields[2].Length >= 4)
                                ExpirationDate = Fields[2].Substring(0, 4);
                        }
                        if (CardTypeInserted == CardType.DriversLicense)
                        {
                            // The first field's first two characters become StateOrProvince and
                            // the rest become City. A first field shorter than two characters
                            // throws and ends up in the catch below.
                            StateOrProvince = Fields[0].Substring(0, 2);
                            City = Fields[0].Remove(0, 2);
                            AccountHolder = Fields[1];
                            StreetAddress = Fields[2];
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception here leaves _Track1 stripped and whatever fields were
                        // already assigned before the failure.
                        Trace.WriteLine(ex.ToString());
                    }
                }
                else
                {
                    _Track1 = value;
                }
            }
        }

        public string Track2
        {
            get
            {
                return _Track2;
            }
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    Trace.WriteLine(string.Format("Track 2: '{0}'", value));
                }

                _Track2 = value;
            }
        }

        public string Track3
        {
            get
            {
                return _Track3;
            }
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    Trace.WriteLine(string.Format("Track 3: '{0}'", value));
                }

                _Track3 = value;
            }
        }

        #endregion

        #region Constructors

        public MagtekReader()
            : base()
        {
            InitializeComponent();
        }

        public MagtekReader(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handler exceptions are logged rather than allowed to propagate into serial character
        /// handling.
        /// </summary>
        protected virtual void DoStateChanged()
        {
            try
            {
                if (OnStateChanged != null)
                {
                    OnStateChanged(this, State);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        protected virtual void DoCardReadFailed()
        {
            try
            {
                if (OnFailedRead != null)
                {
                    OnFailedRead(this);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// The state reset in finally runs even if a handler throws, so the reader can accept the
        /// next insert character.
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
            finally
            {
                State = ReaderState.Idle;
            }
        }

        /// <summary>
        /// Determines whether Data came from the drivers license reader.
        /// </summary>
        protected bool IsDriversLicense()
        {
            // Substring(1, 2) needs Data to be at least three characters long, otherwise it
            // throws.
            if (string.IsNullOrEmpty(Data))
                return false;
            return Data.Substring(1, 2) == "OH";
        }

        protected override void DoCharacterReceived(char c)
        {
            try
            {
                // This character is discarded entirely. Returning here also skips the base
                // handler.
                if (c == '\x02') return;
                //1 is an insert char, we dont need it
                if (State == ReaderState.Idle)
                {
                    // '1' is only treated as an insert while Idle. In any other state it is stored
                    // as ordinary data.
                    if (c == '1')
                    {
                        State = ReaderState.CardInserted;
                        _Data = String.Empty;
                        //Data is read in subsequent characters
                        return;
                    }
                }
                // The first data character after an insert must be '%' or ';'. Any other character
                // fails the read, and the check just below then drops that character.
                if ((State == ReaderState.CardInserted) && (_Data.Length == 0) && ((c != '%') && (c != ';')))
                {
                    //wrong swipe direction detected
                    State = ReaderState.CardReadFailed;
                    // The timer enabled here later returns the reader to Idle through ResetDevice.
                    timeoutTimer.Enabled = true;
                    DoCardReadFailed();
                }

                // While a read has failed, every character is dropped until the timer resets the
                // reader.
                if (State == ReaderState.CardReadFailed)
                {
                    return;
                }

                _Data += c.ToString();
                // The terminator is checked after every appended character.
                if (_Data.EndsWith("?0"))
                {
                    //Card read complete.
                    //Financial cards beging with %, and end with ?0
                    if (_Data.StartsWith(";"))
                    {
                        // Frames starting with ';' carry only the text between ';' and the first
                        // '?'. For example, ";12345?0" has '?' at index 6, so Substring(1, 5)
                        // gives Track2 "12345". This path never passes through CardRemoved.
                        Track1 = string.Empty;
                        Track2 = _Data.Substring(1, _Data.IndexOf('?') - 1);
                        Track3 = string.Empty;
                        CardTypeInserted = CardType.Proprietary;
                        DoCardScanned();
                        return;
                    }
                    // A frame that does not start with '%', or that starts with "%E", is treated
                    // as a failed read.
                    if (this._Data.StartsWith("%") == false || _Data.StartsWith("%E"))
                    {
                        //Invalid scanned data
                        Trace.WriteLine(Data);
                        State = ReaderState.CardReadFailed;
                        timeoutTimer.Enabled = true;
                        DoCardReadFailed();
                        return;
                    }
                    // CardTypeInserted is set before Track1 is assigned so that the setter parses
                    // according to the right type.
                    if (_Data.StartsWith("%B"))
                    {
                        CardTypeInserted = CardType.Financial;
                    }
                    else
                    {
                        CardTypeInserted = CardType.DriversLicense;
                    }

                    // Tracks are separated by ';'. For example, "%Babc?;123?0" splits into
                    // "%Babc?" and "123?0", giving Track1 "%Babc" and Track2 "123". A third part
                    // becomes Track3 only when there are exactly three parts.
                    string[] Fields = Data.Split(';');
                    Track1 = Fields[0].Replace("?0", string.Empty).Replace("?", string.Empty);
                    if (Fields.Length > 1)
                    {
                        Track2 = Fields[1].Replace("?0", string.Empty).Replace("?", string.Empty);
                    }
                    else
                    {
                        Track2 = string.Empty;
                    }
                    if (Fields.Length == 3)
                    {
                        // Only "?0" is removed from Track3. Any other '?' stays in the value,
                        // unlike tracks 1 and 2.
                        Track3 = Fields[2].Replace("?0", string.Empty);
                    }
                    else
                    {
                        Track3 = string.Empty;
                    }
                    // OnStateChanged fires for CardRemoved and then again for Idle inside
                    // DoCardScanned.
                    State = ReaderState.CardRemoved;
                    DoCardScanned();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
            // Only characters that did not return early reach the base class. Characters whose
            // handling threw are still passed on.
            base.DoCharacterReceived(c);
        }

        /// <summary>
        /// Exceptions from the reset are swallowed so the timer keeps working.
        /// </summary>
        private void timeoutTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                this.ResetDevice();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Disabling the timer first stops it from firing again. The state change to Idle raises
        /// OnStateChanged unless the reader is already Idle.
        /// </summary>
        public void ResetDevice()
        {
            timeoutTimer.Enabled = false;
            _Data = String.Empty;
            State = ReaderState.Idle;
        }
        #endregion

        #region Disposal

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Set up with a 5000 ms interval. It starts disabled and is enabled only when a read
        /// fails.
        /// </summary>
        private System.Windows.Forms.Timer timeoutTimer;

        // NOTE: The following procedure is required by the Component Designer
        // It can be modified using the Component Designer.
        private void InitializeComponent()
        {
            this.timeoutTimer = new System.Windows.Forms.Timer();
            // 
            // timeoutTimer
            // 
            this.timeoutTimer.Interval = 5000;
            this.timeoutTimer.Tick += new System.EventHandler(this.timeoutTimer_Tick);
        }

        #endregion
    }
}

/*
 * Edits a single transmit record held in the Transmit row, writing every change straight into that
 * row. RefreshDisplay copies the row's values into the button captions and into the Model field.
 * It runs when the panel is shown, after a port is chosen, and after each click on a cycling
 * button. Transmit must be assigned before any click, because the handlers index it directly.
 * Preamble, postamble and output buttons step through integer codes, while name, scale, interval
 * and format open dialogs.
 */
using System;
using System.Windows.Forms;
using System.Data;
using SeltaTro.Controls;
using SeltaTro.Template.Forms;
using SeltaTro.Forms;
using SeltaTro.Template.Application;

namespace SeltaTro.Template.Admin
{
    public partial class TransmitEditor : PopupPanel
    {
        #region Fields (3) 

        /// <summary>
        /// Cached output model code, loaded by RefreshDisplay; btnOutput_Click increments this
        /// cached value rather than re-reading the row.
        /// </summary>
        private Int32 Model;
        private Label3D label3D1;
        private Button btnPort;
        private Label3D label3D2;
        private Button btnMode;
        private Label3D label3D3;
        private Button btnFormat;
        private Label3D label3D4;
        private Button btnName;
        private Label3D label3D5;
        private Button btnPreamble;
        private Label3D label3D6;
        private Button btnPostamble;
        private Label3D label3D7;
        private Button btnOutput;
        private Label3D label3D8;
        private Button btnScale;
        private Label3D label3D9;
        private Button btnInterval;
        /// <summary>
        /// Ports record that RefreshDisplay matched to the row's Port id; null before the first
        /// refresh or when no record matches.
        /// </summary>
        private DataRow port = null;

        #endregion Fields 

        #region Properties (1) 

        /// <summary>
        /// Row being edited; fields are changed in place, so accepting or rejecting the edits is
        /// left to whoever supplied the row.
        /// </summary>
        public DataRow Transmit { get; set; }

        #endregion Properties 

        #region Constructors (1) 

        public TransmitEditor()
        {
            InitializeComponent();
        }

        #endregion Constructors 

        #region Methods (10) 

        // Private Methods (10) 

        private void btnMode_Click(object sender, EventArgs e)
        {
            try
            {
                // Toggles on the caption rather than on the row value, so it relies on
                // RefreshDisplay having set the caption to match Mode (1 shows ON, 0 shows OFF).
                if (this.btnMode.Text == "OFF")
                {
                    this.btnMode.Text = "ON";
                    this.Transmit["Mode"] = 1;
                }
                else
                {
                    this.btnMode.Text = "OFF";
                    this.Transmit["Mode"] = 0;
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        private void btnPort_Click(object sender, EventArgs e)
        {
            try
            {
                // Guid.Empty is passed as the current choice when no port record is known.
                Guid portId = Guid.Empty;
                if (port != null)
                    portId = (Guid)port["Oid"];
                DataRow p = PortManager.ChoosePort(portId);
                if (p != null)
                {
                    // Only the Oid is stored; RefreshDisplay then looks up the record again, which
                    // updates both port and the caption.
                    this.Transmit["Port"] = p["Oid"];
                    RefreshDisplay();
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        private void TransmitEditor_OnShown()
        {
            RefreshDisplay();
        }

        private void RefreshDisplay()
        {
            // With no row assigned, the designer's default captions stay in place.
            if (Transmit == null) return;

            // Defaults for a null Interval, Scale or Model only affect the display; nothing is
            // written back into the row.
            if (Transmit.IsNull("Interval")) btnInterval.Text = "250";
            else btnInterval.Text = Transmit["Interval"].ToString();

            if (Transmit.IsNull("Model")) Model = 0;
            else Model = Convert.ToInt32(Transmit["Model"]);

            if (Transmit.IsNull("Scale")) btnScale.Text = "A";
            else btnScale.Text = Transmit["Scale"].ToString();

            // Codes 1 to 4 have names; 0 and any other value show CUSTOM.
            switch (Model)
            {
                case 1: btnOutput.Text = "ZM305"; break;
                case 2: btnOutput.Text = "Extended"; break;
                case 3: btnOutput.Text = "ZENDALIA"; break;
                case 4: btnOutput.Text = "Mettler"; break;
                default: btnOutput.Text = "CUSTOM"; break;
            }
            this.btnName.Text = this.Transmit["Name"].ToString();
            // Mode, Preamble, Postamble and Port have no null checks, so these columns must hold
            // values: Convert.ToInt32 and the Guid cast throw on DBNull.
            Int32 m = Convert.ToInt32(this.Transmit["Mode"]);
            if (m == 0) this.btnMode.Text = "OFF";
            else this.btnMode.Text = "ON";
            m = Convert.ToInt32(this.Transmit["Preamble"]);
            switch (m)
            {
                case 1: this.btnPreamble.Text = "SOH"; break;
                case 2: this.btnPreamble.Text = "STX";  break;
                default: this.btnPreamble.Text = "None";  break;
            }
            m = Convert.ToInt32(this.Transmit["Postamble"]);
            switch (m)
            {
                case 1: this.btnPostamble.Text = "EOH"; break;
                case 2: this.btnPostamble.Text = "ETX"; break;
                case 3: this.btnPostamble.Text = "CR"; break;
                case 4: this.btnPostamble.Text = "CRLF"; break;
                case 5: this.btnPostamble.Text = "LF"; break;
                default: this.btnPostamble.Text = "None"; break;
            }
            port = ZendaliaApplication.Session.FindRecord("Ports", "Oid", (Guid)this.Transmit["Port"]);
            if (port == null) this.btnPort.Text = "Not Selected";
            else
            {
                m = Convert.ToInt32(port["Mode"]);
                Int32 p = Convert.ToInt32(port["Port"]);
                // Port mode 1 shows host and port number, mode 2 shows TCP and the number, and any
                // other mode shows a COM name, e.g. mode 0 with Port 3 gives "COM3:".
                switch (m)
                {
                    case 1: this.btnPort.Text = string.Format("{0}:{1}", port["Host"].ToString(), p); break;
                    case 2: this.btnPort.Text = string.Format("TCP:{0}", p); break;
                    default: this.btnPort.Text = string.Format("COM{0}:", p); break;
                }
            }
        }

        private void btnName_Click(object sender, EventArgs e)
        {
            try
            {
                string nm = this.btnName.Text;
                // GetStringValue edits nm through ref; the row and the caption change only when
                // the dialog returns OK.
                if (frmDialog.Instance.GetStringValue("Name", ref nm) == DialogResult.OK)
                {
                    this.btnName.Text = nm;
                    this.Transmit["Name"] = nm;
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        private void btnFormat_Click(object sender, EventArgs e)
        {
            try
            {
                using (TextEditor dlg = new TextEditor())
                {
                    dlg.AllowRename = false;
                    dlg.Caption = "Transmit Format";
                    // The editor works on a string copy of the format, so cancelling leaves the
                    // row's Format untouched.
                    dlg.Template = this.Transmit["Format"].ToString();
                    if (PopupDlg.ShowPanel(dlg) == DialogResult.OK)        
                    {
                        this.Transmit["Format"] = dlg.Template;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        private void btnPostamble_Click(object sender, EventArgs e)
        {
            // Cycles through codes 0 to 5; for example 5 becomes 6, which wraps to 0 (None).
            Int32 m = Convert.ToInt32(this.Transmit["Postamble"]) + 1;
            if (m > 5) m = 0;
            this.Transmit["Postamble"] = m;
            RefreshDisplay();
        }

        private void btnPreamble_Click(object sender, EventArgs e)
        {
            // Cycles through codes 0 to 2; 2 becomes 3, which wraps to 0 (None).
            Int32 m = Convert.ToInt32(this.Transmit["Preamble"]) + 1;
            if (m > 2) m = 0;
            this.Transmit["Preamble"] = m;
            RefreshDisplay();
        }

        private void btnOutput_Click(object sender, EventArgs e)
        {
            try
            {
                // Cycles the cached model through 0 to 4; 4 wraps to 0, which is CUSTOM.
                Model++;
                if (Model > 4) Model = 0;
                this.Transmit["Model"] = Model;
                RefreshDisplay();
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        private void btnScale_Click(object sender, EventArgs e)
        {
            try
            {
                string sclNm = btnScale.Text;
                if (frmDialog.Instance.GetStringValue("Scale Name", ref sclNm) == DialogResult.OK)
                {
                    this.Transmit["Scale"] = sclNm;
                    btnScale.Text = sclNm;
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        private void btnInterval_Click(object sender, EventArgs e)
        {
            try
            {
                // The current caption is the dialog's starting value; if the caption does not
                // parse as a number, the exception goes to ErrorDialog before any dialog opens.
                double ival = Convert.ToDouble(btnInterval.Text);
                if (frmDialog.Instance.GetNumericValue("Interval (milliseconds)", ref ival) == DialogResult.OK)
                {
                    // Interval is stored as a double, and the caption shows that same value
                    // through ToString.
                    this.Transmit["Interval"] = ival;
                    btnInterval.Text = ival.ToString();
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        #endregion Methods 
    }
}

/*
 * Edits one interpreter record held in the DataRow Item. Each button shows one field and, when its
 * dialog returns OK, writes the new value straight into the row. RefreshDisplay fills the buttons
 * from Item and caches the linked port row, which btnPort_Click uses to preselect the current
 * port. Item must be set before the panel is shown. Only the macro button writes to the database:
 * it creates a sequence record when the row has none.
 */
using System;
using System.Data;
using System.Windows.Forms;
using SeltaTro.Controls;
using SeltaTro.Template.Application;
using SeltaTro.Forms;
using SeltaTro.Template.Forms;

namespace SeltaTro.Template.Admin
{
    public partial class InterpreterEditor : PopupPanel
    {
        /// <summary>
        /// Port row found for Item["Port"] on the last refresh, or null when none matched.
        /// </summary>
        DataRow port = null;

        public DataRow Item
        {
            get;
            set;
        }

        public InterpreterEditor()
        {
            InitializeComponent();
        }


        private void InterpreterEditor_OnShown()
        {
            RefreshDisplay();
        }

        private void RefreshDisplay()
        {
            // The port label depends on the mode: 1 gives host and port, 2 gives "TCP:" and the
            // port, and any other mode a serial name. For example, mode 0 with port 3 shows
            // "COM3:".
            port = ZendaliaApplication.Session.FindRecord("Ports", "Oid", Item["Port"]);
            if (port == null)
                btnPort.Text = "Not Selected";
            else
            {
                int mode = Convert.ToInt32(port["Mode"]);
                int p = Convert.ToInt32(port["Port"]);
                switch (mode)
                {
                    case 1:
                        btnPort.Text = string.Format("{0}:{1}", port["Host"].ToString(), p);
                        break;

                    case 2:
                        btnPort.Text = string.Format("TCP:{0}", p);
                        break;

                    default:
                        btnPort.Text = string.Format("COM{0}:", p);
                        break;
                }
            }
            btnName.Text = Item["Name"].ToString();
            btnPreamble.Text = Item["Preamble"].ToString();
            btnPostamble.Text = Item["Postamble"].ToString();
            btnFormat.Text = Item["Format"].ToString();
        }

        /// <summary>
        /// Passes the current port's Oid, or Guid.Empty when there is none, to the chooser. A null
        /// result leaves Item unchanged; otherwise the row takes the new Oid and the display is
        /// rebuilt.
        /// </summary>
        private void btnPort_Click(object sender, EventArgs e)
        {
            try
            {
                Guid PortId = Guid.Empty;
                if (port != null)
                    PortId = (Guid)port["Oid"];

                DataRow drPort = PortManager.ChoosePort(PortId);
                if (drPort != null)
                {
                    Item["Port"] = drPort["Oid"];
                    RefreshDisplay();
                }
            }
            catch (Exception Ex)
            {
                ErrorDialog.ShowException(Ex);
            }
        }

        /// <summary>
        /// The prompt starts from the button text, which mirrors the row's field. Cancel leaves
        /// both the button and the row as they were; the other text buttons follow the same
        /// pattern.
        /// </summary>
        private void btnName_Click(object sender, EventArgs e)
        {
            string s = btnName.Text;
            if (frmDialog.Instance.GetStringValue("Name", ref s) == DialogResult.OK)
            {
                btnName.Text = s;
                Item["Name"] = s;
            }
        }

        private void btnPreamble_Click(object sender, EventArgs e)
        {
            string s = btnPreamble.Text;
            if (frmDialog.Instance.GetStringValue("Starts With", ref s) == DialogResult.OK)
            {
                btnPreamble.Text = s;
                Item["Preamble"] = s;
            }
        }

        private void btnPostamble_Click(object sender, EventArgs e)
        {
            string s = btnPostamble.Text;
            if (frmDialog.Instance.GetStringValue("Ends With", ref s) == DialogResult.OK)
            {
                btnPostamble.Text = s;
                Item["Postamble"] = s;
            }
        }

        /// <summary>
        /// When Macro is null or Guid.Empty, a new Sequences row is inserted first and its Oid
        /// stored in Item. This way StepManager always receives an Oid that already exists in the
        /// database.
        /// </summary>
        private void btnMacro_Click(object sender, EventArgs e)
        {
            try
            {
                string sCol = "Macro";
                Guid Oid = Guid.Empty;
                if (!Item.IsNull(sCol))
                    Oid = (Guid)Item[sCol];

                if (Oid == Guid.Empty)
                {
                    Oid = Guid.NewGuid();
                    ZendaliaApplication.Session.ExecSQL("INSERT INTO [Sequences] (Oid) VALUES (@Param1)", Oid);
                    Item[sCol] = Oid;
                }

                using(StepManager f = new StepManager())
                {
                    f.SequenceId = Oid;
                    f.Caption = "Steps";
                    PopupDlg.ShowPanel(f);
                }
            }
            catch (Exception Ex)
            {
                ErrorDialog.ShowException(Ex);
            }
        }

        private void btnFormat_Click(object sender, EventArgs e)
        {
            string s = btnFormat.Text;
            if (frmDialog.Instance.GetStringValue("Format", ref s) == DialogResult.OK)
            {
                btnFormat.Text = s;
                Item["Format"] = s;
            }
        }
    }
}

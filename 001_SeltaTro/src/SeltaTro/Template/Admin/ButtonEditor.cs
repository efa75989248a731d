/*
 * Popup editor for one button row held in Item. Item must be set before the panel is shown,
 * because OnShown fills the three buttons from its Index, Caption and Value columns. Each button
 * opens a dialog and, unless cancelled, writes the answer to both the row and its own text.
 * Option1 opens the step list for the row's Sequence.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace SeltaTro.Template.Admin
{
    public partial class ButtonEditor : SeltaTro.Controls.PopupPanel
    {
        public System.Data.DataRow Item { get; set; }

        public ButtonEditor()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The numeric dialog works on a double. The value stored back is cast to int, which
            // drops any fraction, so 3.7 is stored as 3.
            double index = Convert.ToDouble(Item["Index"]);
            if (SeltaTro.Template.Forms.frmDialog.Instance.GetNumericValue("Index", ref index) == DialogResult.Cancel)
                return;

            Item["Index"] = (int)index;
            button1.Text = index.ToString();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            string name = button3.Text;
            if (SeltaTro.Template.Forms.frmDialog.Instance.GetStringValue("Caption", ref name) == DialogResult.Cancel)
                return;

            Item["Caption"] = name;

            button3.Text = name;
        }

        private void Option1_Click(object sender, EventArgs e)
        {
            using (StepManager step = new StepManager())
            {
                // The Sequence column must hold a Guid; a DBNull cell makes this cast throw.
                step.SequenceId = (Guid)Item["Sequence"];
                step.Caption = "Steps";
                Trace.WriteLine(step.SequenceId.ToString());

                SeltaTro.Forms.PopupDlg.ShowPanel(step);
            }
        }

        private void ButtonEditor_OnShown()
        {
            button1.Text = Item["Index"].ToString();

            // Null cells are shown as empty text.
            if (Item.IsNull("Caption"))
            {
                button3.Text = String.Empty;
            }
            else
            {
                button3.Text = Item["Caption"].ToString();

            }

            if (Item.IsNull("Value"))
            {
                button2.Text = String.Empty;
            }
            else
                button2.Text = Item["Value"].ToString();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            string val = button2.Text;
            if (SeltaTro.Template.Forms.frmDialog.Instance.GetStringValue("Value", ref val) == DialogResult.Cancel)
                return;

            Item["Value"] = val;

            button2.Text = val;
        }
    }
}

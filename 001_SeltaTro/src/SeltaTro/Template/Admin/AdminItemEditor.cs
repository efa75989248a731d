/*
 * Edits one admin item held as a DataRow in Item. When the panel is shown, the Mode, Name and
 * Group columns are copied onto the buttons, and each click writes its new value straight back
 * into that row. Mode is an index into the modes array and cycles on each click. The Macro column
 * holds a sequence Guid that is created on first use and passed to a StepManager panel. Only
 * RefreshDisplay checks Item for null, so the row has to be assigned before the panel is used.
 */
using System;
using System.Data;
using System.Windows.Forms;
using SeltaTro.Controls;
using SeltaTro.Forms;
using SeltaTro.Template.Forms;

namespace SeltaTro.Template.Admin
{
    public partial class AdminItemEditor : SeltaTro.Controls.PopupPanel
    {
        public System.Data.DataRow Item { get; set; }

        /// <summary>
        /// Caption for each stored Mode value; the column holds the index, so 0 shows User and 2
        /// shows Both.
        /// </summary>
        private string[] modes = new string[3] { "User", "Tech", "Both" };
        /// <summary>
        /// Kept between refreshes, so a null Mode column leaves the previous index on the button.
        /// </summary>
        private int mode = 0;

        public AdminItemEditor()
        {
            InitializeComponent();
        }

        private void AdminItemEditor_OnShown()
        {
            RefreshDisplay();
        }

        /// <summary>
        /// Returns without change while no row is assigned; null Name or Group columns show as
        /// empty text.
        /// </summary>
        private void RefreshDisplay()
        {
            if (Item == null)
            {
                return;
            }

            if (!Item.IsNull("Mode"))
            {
                mode = Convert.ToInt32(Item["Mode"]);
            }

            btnMode.Text = modes[mode];

            if (Item.IsNull("Name"))
            {
                btnName.Text = string.Empty;
            }
            else
            {
                btnName.Text = Item["Name"].ToString();
            }
            if (Item.IsNull("Group"))
            {
                btnGroup.Text = string.Empty;
            }
            else
            {
                btnGroup.Text = Item["Group"].ToString();
            }             
        }

        private void btnMacro_Click(object sender, EventArgs e)
        {
            EditSteps("Macro");
            
        }
        /// <summary>
        /// A null column and an empty Guid both mean no sequence yet. A new Guid is inserted as a
        /// Sequences row and stored in the column before the step panel opens, so later clicks
        /// reuse the same sequence. Any exception, including a failed Guid cast, goes to the error
        /// dialog.
        /// </summary>
        private void EditSteps(string ColumnName)
        {
            try
            {
                Guid Oid = Guid.Empty;

                if (!Item.IsNull(ColumnName))
                {
                    Oid = (Guid)Item[ColumnName];
                }

                if (Oid == Guid.Empty)
                {
                    //Create a new Macro
                    Oid = Guid.NewGuid();
                    SeltaTro.Template.Application.ZendaliaApplication.Session.ExecSQL("INSERT INTO [Sequences] (Oid) VALUES (@Param1)", Oid);

                    //Link it to the current script
                    Item[ColumnName] = Oid;
                }


                using (StepManager dlg = new StepManager())
                {
                    dlg.SequenceId = Oid;
                    dlg.Caption = "Steps";
                    SeltaTro.Forms.PopupDlg.ShowPanel(dlg);
                }


            }
            catch (Exception err)
            {
                ErrorDialog.ShowException(err);
            }
        }

        private void btnName_Click(object sender, EventArgs e)
        {
            try
            {
                string Value = btnName.Text;
                // The dialog starts from the current caption; only OK updates both the button and
                // the Name column.
                if (frmDialog.Instance.GetStringValue("Caption", ref Value) == DialogResult.OK)
                {
                    btnName.Text = Value;
                    Item["Name"] = Value;
                }
            }
            catch (Exception err)
            {
                ErrorDialog.ShowException(err);
            }
        }

        private void btnMode_Click(object sender, EventArgs e)
        {
            // Cycles 0 -> 1 -> 2 -> 0. The index is written to the row first because
            // RefreshDisplay reads the caption back from the Mode column.
            mode++;
            if (mode >= modes.Length)
            {
                mode = 0;
            }
            Item["Mode"] = mode;
            RefreshDisplay();

        }

        private void btnGroup_Click(object sender, EventArgs e)
        {
            try
            {
                string Value = btnGroup.Text;
                // Same flow as the Name button, but writes the Group column.
                if (frmDialog.Instance.GetStringValue("Group", ref Value) == DialogResult.OK)
                {
                    btnGroup.Text = Value;
                    Item["Group"] = Value;
                }
            }
            catch (Exception err)
            {
                ErrorDialog.ShowException(err);
            }

        }



    }
}

/*
 * Edits a comparison step. A combo box picks one of six operators, which is stored as its index in
 * Value, and a text box holds the operand in ValueMember. Two buttons open the step's true and
 * false branch sequences in a MacroEditor. When the step has no branch yet, the button first
 * inserts an empty Sequences row and links its Oid into OnSuccess or OnFail.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.Data;

using SeltaTro.Data;

namespace Aurora.Desktop
{
    public class CompareEditorControl : BlankEditorControl
    {
        private IContainer components;
        private Label label1;
        private ComboBox cbCompare;
        private Button btnSuccess;
        private Button btnFail;
        private Label label4;
        private TextBox tbCompareTo;

        public CompareEditorControl() : base()
        {
            InitializeComponent();
        }

        protected override void LoadStep()
        {
            base.LoadStep();
            // The handler writes Value back as a string, and Convert.ToInt32 parses it. A null
            // Value selects index 0, the "==" entry; a stored "3" selects ">".
            cbCompare.SelectedIndex = Step.IsNull("Value") ? 0 : Convert.ToInt32(Step["Value"]);
            tbCompareTo.Text = Step.IsNull("ValueMember") ? string.Empty : (string)Step["ValueMember"];
        }

        /// <summary>
        /// Only user edits are saved, so the values written by LoadStep are not stored back.
        /// </summary>
        private void cbCompare_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbCompare.Focused) { Step["Value"] = cbCompare.SelectedIndex.ToString(); }
        }

        private void tbCompareTo_TextChanged(object sender, EventArgs e)
        {
            // The focus check keeps the text that LoadStep assigns from being written back into
            // ValueMember.
            if (tbCompareTo.Focused) { Step["ValueMember"] = tbCompareTo.Text; }
        }

        private string GetMacroName()
        {
            // Returns an empty string when the step has no Sequence or when the sequence row is
            // missing or unnamed, so the editor title still formats.
            if (Step == null || Step.IsNull("Sequence")) { return string.Empty; }
            DataRow dr = Session.FindRecord("Sequences", "Oid", Step["Sequence"]);
            if (dr == null || dr.IsNull("Name")) { return string.Empty; }
            return (string)dr["Name"];
        }

        private void btnSuccess_Click(object sender, EventArgs e)
        {
            try
            {
                Guid MacroId;
                // To create the branch, the new sequence row is inserted, its Oid is linked into
                // OnSuccess, and the step table is saved and its changes accepted, all before
                // FindRecord looks the row up.
                if (Step.IsNull("OnSuccess"))
                {
                    MacroId = Guid.NewGuid();
                    Session.ExecSQL("INSERT INTO [Sequences](Oid) VALUES(@Param1)", new object[] { MacroId });
                    Step["OnSuccess"] = MacroId;
                    Session.ApplyUpdates(Step.Table);
                    Step.Table.AcceptChanges();
                }
                else { MacroId = (Guid)Step["OnSuccess"]; }
                // If the sequence row cannot be found, no editor opens and nothing is reported to
                // the user.
                DataRow dr = Session.FindRecord("Sequences", "Oid", MacroId);
                if (dr != null)
                {
                    MacroEditor me = new MacroEditor();
                    me.Text = string.Format("Macro {0} Step {1} On Success", GetMacroName(), Step["StepId"]);
                    Builder.ShowEditor(me, dr, false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnFail_Click(object sender, EventArgs e)
        {
            try
            {
                Guid MacroId;
                // This mirrors the On True button but uses OnFail for the false branch.
                if (Step.IsNull("OnFail"))
                {
                    MacroId = Guid.NewGuid();
                    Session.ExecSQL("INSERT INTO [Sequences](Oid) VALUES(@Param1)", new object[] { MacroId });
                    Step["OnFail"] = MacroId;
                    Session.ApplyUpdates(Step.Table);
                    Step.Table.AcceptChanges();
                }
                else { MacroId = (Guid)Step["OnFail"]; }
                DataRow dr = Session.FindRecord("Sequences", "Oid", MacroId);
                if (dr != null)
                {
                    MacroEditor me = new MacroEditor();
                    me.Text = string.Format("Macro {0} Step {1} On Fail", GetMacroName(), Step["StepId"]);
                    Builder.ShowEditor(me, dr, false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.cbCompare = new ComboBox();
            this.btnSuccess = new Button();
            this.btnFail = new Button();
            this.label4 = new Label();
            this.tbCompareTo = new TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(13, 11);
            this.label1.Name = "label1";
            this.label1.Size = new Size(101, 16);
            this.label1.TabIndex = 3;
            this.label1.Text = "Compare  Type";
            // 
            // cbCompare
            // 
            this.cbCompare.FormattingEnabled = true;
            this.cbCompare.Items.AddRange(new object[] { "==", "<", "<=", ">", ">=", "!=" });
            this.cbCompare.Location = new Point(16, 39);
            this.cbCompare.Name = "cbCompare";
            this.cbCompare.Size = new Size(113, 24);
            this.cbCompare.TabIndex = 2;
            this.cbCompare.SelectedIndexChanged += new EventHandler(this.cbCompare_SelectedIndexChanged);
            // 
            // btnSuccess
            // 
            this.btnSuccess.Location = new Point(16, 84);
            this.btnSuccess.Name = "btnSuccess";
            this.btnSuccess.Size = new Size(424, 57);
            this.btnSuccess.TabIndex = 25;
            this.btnSuccess.Text = "On True";
            this.btnSuccess.UseVisualStyleBackColor = true;
            this.btnSuccess.Click += new EventHandler(this.btnSuccess_Click);
            // 
            // btnFail
            // 
            this.btnFail.Location = new Point(16, 160);
            this.btnFail.Name = "btnFail";
            this.btnFail.Size = new Size(424, 57);
            this.btnFail.TabIndex = 24;
            this.btnFail.Text = "On False";
            this.btnFail.UseVisualStyleBackColor = true;
            this.btnFail.Click += new EventHandler(this.btnFail_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(134, 11);
            this.label4.Name = "label4";
            this.label4.Size = new Size(83, 16);
            this.label4.TabIndex = 27;
            this.label4.Text = "Compare To";
            // 
            // tbCompareTo
            // 
            this.tbCompareTo.Location = new Point(137, 39);
            this.tbCompareTo.Name = "tbCompareTo";
            this.tbCompareTo.Size = new Size(303, 22);
            this.tbCompareTo.TabIndex = 26;
            this.tbCompareTo.TextChanged += new EventHandler(this.tbCompareTo_TextChanged);
            // 
            // CompareEditorControl
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.tbCompareTo);
            this.Controls.Add(this.btnSuccess);
            this.Controls.Add(this.btnFail);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbCompare);
            this.Name = "CompareEditorControl";
            this.Size = new Size(454, 242);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

/*
 * Edits a step that calls another sequence. One combo box lists the named sequences, and its text
 * maps to the step's OnSuccess Oid. LoadStep and every focus refill the list and reselect the
 * linked name. Each text change writes OnSuccess only when the resolved id differs, and clears it
 * for empty or unknown text. Errors in either path are shown in a message box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.Data;
using System.Data.SqlClient;

using SeltaTro.Data;

namespace Aurora.Desktop
{
    public class GosubEditorControl : BlankEditorControl
    {
        private IContainer components;
        private Label label3;
        private ComboBox cbMacro;

        public GosubEditorControl() : base()
        {
            InitializeComponent();
        }

        protected override void LoadStep()
        {
            base.LoadStep();
            PopulateMacros();
        }

        private void PopulateMacros()
        {
            try
            {
                // The stored id is read before the list is cleared so the matching name can be put
                // back as the box text. The TextChanged this raises resolves to the same Oid and
                // writes nothing.
                Guid MacroId = (Step.IsNull("OnSuccess") ? Guid.Empty : (Guid)Step["OnSuccess"]);
                cbMacro.Items.Clear();
                // NULL or empty names fail [Name]>'', so every row that reaches the loop has a
                // string Name.
                DataTable dt = Session.GetRecords("SELECT * FROM [Sequences] WHERE [Name]>'' ORDER BY [Name]");
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        string sMacro = (string)dr["Name"];
                        cbMacro.Items.Add(sMacro);
                        if (MacroId == (Guid)dr["Oid"]) { cbMacro.Text = sMacro; }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void cbMacro_Enter(object sender, EventArgs e)
        {
            PopulateMacros();
        }

        private void cbMacro_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // This handler has no focus check. Writing only when the resolved id changes is
                // what keeps text set by code from altering the row.
                Guid MacroId = (Step.IsNull("OnSuccess") ? Guid.Empty : (Guid)Step["OnSuccess"]);
                if (string.IsNullOrEmpty(cbMacro.Text))
                {
                    if (MacroId != Guid.Empty) { Step["OnSuccess"] = DBNull.Value; }
                }
                else
                {
                    var oRecord = this.Session.FindRecord("Sequences", "Name", cbMacro.Text);
                    if (oRecord == null)
                    {
                        // A name that matches no sequence unlinks the macro.
                        if (MacroId != Guid.Empty) { Step["OnSuccess"] = DBNull.Value; }
                    }
                    else
                    {
                        Guid oOid = (Guid)oRecord["Oid"];
                        if (oOid != MacroId) { Step["OnSuccess"] = oOid; }
                    }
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
            this.label3 = new Label();
            this.cbMacro = new ComboBox();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(13, 16);
            this.label3.Name = "label3";
            this.label3.Size = new Size(56, 20);
            this.label3.TabIndex = 8;
            this.label3.Text = "Macro";
            // 
            // cbMacro
            // 
            this.cbMacro.FormattingEnabled = true;
            this.cbMacro.Location = new Point(16, 39);
            this.cbMacro.Name = "cbMacro";
            this.cbMacro.Size = new Size(424, 24);
            this.cbMacro.TabIndex = 7;
            this.cbMacro.TextChanged += new EventHandler(this.cbMacro_TextChanged);
            this.cbMacro.Enter += new EventHandler(this.cbMacro_Enter);
            // 
            // GosubEditorControl
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cbMacro);
            this.Name = "GosubEditorControl";
            this.Size = new Size(685, 535);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

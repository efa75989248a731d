/*
 * Edits a gallery or list step through three combo boxes and a text box. The table is stored by
 * its Tables Oid in Table, the display column by name in DisplayMember, the button macro by its
 * Sequences Oid in OnSuccess, and the filter text in Filter. Each combo box is refilled from the
 * database when it gets focus. On every text change, the table and macro boxes translate the typed
 * name into an Oid and write it only when it differs. The column list depends on the table already
 * stored in the step.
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
    public class GalleryEditorControl : BlankEditorControl
    {
        private IContainer components;
        private ComboBox cbTable;
        private Label label1;
        private Label label2;
        private ComboBox cbColumn;
        private TextBox tbFilter;
        private Label label3;
        private ComboBox cbMacro;
        private Label label4;
        private Label label5;

        public GalleryEditorControl()
        {
            InitializeComponent();
        }

        protected override void LoadStep()
        {
            base.LoadStep();
            if (!Step.IsNull("Table")) {
                PopulateTables((Step.IsNull("Table") ? Guid.Empty : (Guid)Step["Table"]));
                PopulateColumns();
            }
            PopulateMacros((Step.IsNull("OnSuccess") ? Guid.Empty : (Guid)Step["OnSuccess"]));
            // These assignments raise TextChanged while the boxes lack focus, so the handlers
            // write nothing back into the row.
            cbColumn.Text = Step.IsNull("DisplayMember") ? null : (string)Step["DisplayMember"];
            tbFilter.Text = Step.IsNull("Filter") ? null : (string)Step["Filter"];
        }

        private void PopulateTables(Guid TableId)
        {
            cbTable.Items.Clear();
            // Rows with a null Name are skipped. The box text is set only for the row whose Oid
            // equals TableId.
            DataTable dt = this.Session.GetRecords("SELECT * FROM [Tables] ORDER BY [Name]");
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (!dr.IsNull("Name")) {
                        string sTable = (string)dr["Name"];
                        cbTable.Items.Add(sTable);
                        if (TableId == (Guid)dr["Oid"]) { cbTable.Text = sTable; }
                    }
                }
            }
        }

        private void PopulateColumns()
        {
            cbColumn.Items.Clear();
            // Columns come from the Table stored in the step, not from the current box text. They
            // therefore change only after cbTable_TextChanged has written a new id.
            if (Step.IsNull("Table")) { return; }
            DataTable dt = this.Session.GetRecords("SELECT * FROM [Columns] WHERE [Table]=@Param1 ORDER BY [Name]", (Guid)Step["Table"]);
            if (dt != null)
            { 
                foreach (DataRow dr in dt.Rows) {
                    if (!dr.IsNull("Name"))
                        cbColumn.Items.Add((string)dr["Name"]);
                }
            }
        }

        private void PopulateMacros(Guid MacroId)
        {
            cbMacro.Items.Clear();
            // Rows whose Name is NULL or empty fail the [Name]>'' comparison, which is why the
            // string cast below needs no null check.
            DataTable dt = this.Session.GetRecords("SELECT * FROM [Sequences] WHERE [Name]>'' ORDER BY [Name]");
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

        private void cbTable_Enter(object sender, EventArgs e)
        {
            // Guid.Empty is passed so that focusing the box refills the list of names without
            // looking up the stored table.
            PopulateTables(Guid.Empty);
        }

        private void cbTable_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Writes only when the id actually changes, so refilling the box with the stored
                // name leaves the row untouched. Clearing the text, or a name that matches no table,
                // clears Table.
                Guid TableId = (Step.IsNull("Table") ? Guid.Empty : (Guid)Step["Table"]);
                if (string.IsNullOrEmpty(cbTable.Text))
                {
                    if (TableId != Guid.Empty) { Step["Table"] = DBNull.Value; }
                }
                else {
                    var oRecord = this.Session.FindRecord("Tables", "Name", cbTable.Text);
                    if (oRecord == null)
                    {
                        if (TableId != Guid.Empty) { Step["Table"] = DBNull.Value; }
                    }
                    else
                    {
                        Guid oOid = (Guid)oRecord["Oid"];
                        if (oOid != TableId) { Step["Table"] = oOid; }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void cbColumn_TextChanged(object sender, EventArgs e)
        {
            // The focus check keeps LoadStep's assignment from overwriting DisplayMember. An empty
            // text stores an empty string, not null.
            if (cbColumn.Focused) { Step["DisplayMember"] = cbColumn.Text; }
        }

        private void cbColumn_Enter(object sender, EventArgs e)
        {
            // The list is refilled on each focus, so a table chosen just before shows its own
            // columns.
            PopulateColumns();
        }

        private void cbMacro_Enter(object sender, EventArgs e)
        {
            // The stored macro id is passed so the box text is set back to the macro's name after
            // the refill.
            PopulateMacros((Step.IsNull("OnSuccess") ? Guid.Empty : (Guid)Step["OnSuccess"]));
        }

        private void cbMacro_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Same rule as the table box: write on change only, and empty text or a name that
                // matches no sequence unlinks the macro.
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

        private void tbFilter_TextChanged(object sender, EventArgs e)
        {
            // As with the column box, Filter is updated only while the user is typing in the
            // focused box.
            if (tbFilter.Focused) { Step["Filter"] = tbFilter.Text; }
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
            this.cbTable = new ComboBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.cbColumn = new ComboBox();
            this.tbFilter = new TextBox();
            this.label3 = new Label();
            this.cbMacro = new ComboBox();
            this.label4 = new Label();
            this.label5 = new Label();
            this.SuspendLayout();
            // 
            // cbTable
            // 
            this.cbTable.FormattingEnabled = true;
            this.cbTable.Location = new Point(17, 43);
            this.cbTable.Name = "cbTable";
            this.cbTable.Size = new Size(209, 24);
            this.cbTable.TabIndex = 0;
            this.cbTable.TextChanged += new EventHandler(this.cbTable_TextChanged);
            this.cbTable.Enter += new EventHandler(this.cbTable_Enter);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(14, 15);
            this.label1.Name = "label1";
            this.label1.Size = new Size(43, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "Table";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(229, 15);
            this.label2.Name = "label2";
            this.label2.Size = new Size(126, 20);
            this.label2.TabIndex = 3;
            this.label2.Text = "Display Column";
            // 
            // cbColumn
            // 
            this.cbColumn.FormattingEnabled = true;
            this.cbColumn.Location = new Point(232, 43);
            this.cbColumn.Name = "cbColumn";
            this.cbColumn.Size = new Size(209, 24);
            this.cbColumn.TabIndex = 2;
            this.cbColumn.TextChanged += new EventHandler(this.cbColumn_TextChanged);
            this.cbColumn.Enter += new EventHandler(this.cbColumn_Enter);
            // 
            // tbFilter
            // 
            this.tbFilter.Location = new Point(17, 198);
            this.tbFilter.Name = "tbFilter";
            this.tbFilter.Size = new Size(424, 22);
            this.tbFilter.TabIndex = 4;
            this.tbFilter.TextChanged += new EventHandler(this.tbFilter_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(14, 86);
            this.label3.Name = "label3";
            this.label3.Size = new Size(90, 16);
            this.label3.TabIndex = 6;
            this.label3.Text = "Button Macro*";
            // 
            // cbMacro
            // 
            this.cbMacro.FormattingEnabled = true;
            this.cbMacro.Location = new Point(17, 109);
            this.cbMacro.Name = "cbMacro";
            this.cbMacro.Size = new Size(424, 24);
            this.cbMacro.TabIndex = 5;
            this.cbMacro.TextChanged += new EventHandler(this.cbMacro_TextChanged);
            this.cbMacro.Enter += new EventHandler(this.cbMacro_Enter);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(14, 179);
            this.label4.Name = "label4";
            this.label4.Size = new Size(36, 16);
            this.label4.TabIndex = 7;
            this.label4.Text = "Filter";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(19, 136);
            this.label5.Name = "label5";
            this.label5.Size = new Size(395, 16);
            this.label5.TabIndex = 8;
            this.label5.Text = "*Button Macro is for the list box optional button (ignored on gallery)";
            // 
            // GalleryEditorControl
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cbMacro);
            this.Controls.Add(this.tbFilter);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cbColumn);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbTable);
            this.Name = "GalleryEditorControl";
            this.Size = new Size(516, 272);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

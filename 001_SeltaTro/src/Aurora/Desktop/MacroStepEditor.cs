/*
 * Edits a DataTable of Steps rows bound to a grid: the owner sets Session, Builder and MacroId,
 * assigns Steps, and saves the table itself later. Selecting a grid row makes it the current step;
 * ShowStepEditor then sets cbAction to the step's action code and puts a fresh editor control for
 * that code in pnlStep. New rows get their Oid, Sequence and next StepId from Steps_TableNewRow,
 * so MacroId must be set before rows are added.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.Data;

using SeltaTro.Data;
using SeltaTro.Template.Code;

namespace Aurora.Desktop
{
    /// <summary>
    /// Lists the steps of the macro MacroId and shows, beside them, the editor control for the
    /// action of the chosen step. Edits stay in Steps until the owner saves it.
    /// </summary>
    public class MacroStepEditor : UserControl
    {
        private DataTable _Steps;
        /// <summary>
        /// The row whose editor is shown in pnlStep; null when the grid has no current row.
        /// </summary>
        private DataRow step;
        private IContainer components;
        private DataGridView dgSteps;
        private DataGridViewTextBoxColumn StepId;
        private DataGridViewTextBoxColumn Action;
        private DataGridViewTextBoxColumn StepCaption;
        private DataGridViewTextBoxColumn Variable;
        private DataGridViewTextBoxColumn Value;
        private DataGridViewTextBoxColumn DisplayMember;
        private DataGridViewTextBoxColumn ValueMember;
        private DataGridViewTextBoxColumn Comments;
        private Splitter splitter1;
        private Panel pnlEditor;
        private Panel pnlAction;
        private Label label1;
        private ComboBox cbAction;
        private Button btnAdd;
        private Button btnDelete;
        private Panel pnlStep;

        public ApplicationBuilder Builder { get; set; }
        public Session Session { get; set; }
        public Guid MacroId { get; set; }
        public DataTable Steps
        {
            get { return _Steps; }
            set
            {
                _Steps = value;
                if (_Steps != null) { _Steps.TableNewRow += new DataTableNewRowEventHandler(this.Steps_TableNewRow); }
                dgSteps.DataSource = _Steps;
                // step is cleared first so SelectStep treats any current row of the new table as a
                // change and builds its editor; with no rows, pnlStep stays empty and cbAction
                // disabled.
                step = null;
                ShowStepEditor();
                SelectStep();
            }
        }

        public MacroStepEditor()
        {
            InitializeComponent();
            // Every action code at its own index; a code StepEditor does not offer shows as its number.
            for (int i = 0; i <= Actions.ShowWeight; i++) { cbAction.Items.Add(Actions.GetCaption(i)); }
        }

        /// <summary>
        /// The editor control that edits what the action reads besides the grid's columns.
        /// </summary>
        private BlankEditorControl CreateEditor(int Code)
        {
            // Codes not listed, and -1 for a step without an action, get the plain
            // BlankEditorControl.
            switch (Code)
            {
                case Actions.Gosub:
                case Actions.Goto:
                    return new GosubEditorControl();
                case Actions.Gallery:
                case Actions.Picklist:
                case Actions.DynamicGallery:
                    return new GalleryEditorControl();
                case Actions.Compare:
                    return new CompareEditorControl();
                case Actions.Keyboard:
                case Actions.NumericKeyboard:
                case Actions.IsSet:
                case Actions.Input:
                case Actions.IsStable:
                case Actions.Confirm:
                    return new SuccessFailControl();
                default:
                    return new BlankEditorControl();
            }
        }

        private void SelectStep()
        {
            DataRowView view = (dgSteps.CurrentRow == null ? null : dgSteps.CurrentRow.DataBoundItem as DataRowView);
            DataRow row = (view == null ? null : view.Row);
            // The editor is rebuilt only when the row changes, so repeated SelectionChanged events
            // for the same row keep the control as it is.
            if (row != step)
            {
                step = row;
                ShowStepEditor();
            }
        }

        private void ShowStepEditor()
        {
            // Disposing a control removes it from pnlStep.Controls, which ends the loop.
            while (pnlStep.Controls.Count > 0) { pnlStep.Controls[0].Dispose(); }
            cbAction.Enabled = (step != null);
            int code = (step == null || step.IsNull("Action") ? -1 : Convert.ToInt32(step["Action"]));
            // A code outside the list clears the selection: with 10 items, code 12 shows as -1.
            cbAction.SelectedIndex = (code < 0 || code >= cbAction.Items.Count ? -1 : code);
            if (step == null) { return; }
            // A new control for every step, so nothing shown for the last step carries over.
            BlankEditorControl editor = CreateEditor(code);
            editor.Builder = Builder;
            editor.Session = Session;
            editor.Step = step;
            editor.Dock = DockStyle.Fill;
            pnlStep.Controls.Add(editor);
        }

        private void Steps_TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            // TableNewRow runs inside NewRow, before the row is added, so the maximum covers the
            // existing rows only: StepIds 1, 2 and 5 give 6, and an empty table (DBNull) gives 1.
            object last = _Steps.Compute("MAX(StepId)", string.Empty);
            e.Row["Oid"] = Guid.NewGuid();
            e.Row["Sequence"] = MacroId;
            e.Row["StepId"] = (last == DBNull.Value ? 1 : Convert.ToInt32(last) + 1);
        }

        private void dgSteps_SelectionChanged(object sender, EventArgs e)
        {
            SelectStep();
        }

        private void dgSteps_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Row index -1 is the header row.
            if (e.RowIndex < 0) { return; }
            DataRowView view = dgSteps.Rows[e.RowIndex].DataBoundItem as DataRowView;
            // The grid's edit goes into the row at once, so the editor control and a save see it.
            if (view != null) { view.EndEdit(); }
        }

        /// <summary>
        /// The Action column shows the action's caption; the action is chosen in cbAction.
        /// </summary>
        private void dgSteps_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Only the shown text changes; the cell's bound value stays the integer code.
            if (dgSteps.Columns[e.ColumnIndex] == Action && e.Value != null && e.Value != DBNull.Value)
            {
                e.Value = Actions.GetCaption(Convert.ToInt32(e.Value));
                e.FormattingApplied = true;
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (_Steps == null) { return; }
            _Steps.Rows.Add(_Steps.NewRow());
            // Making the new last row current raises SelectionChanged, so its editor shows at
            // once.
            dgSteps.CurrentCell = dgSteps.Rows[dgSteps.Rows.Count - 1].Cells[0];
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // The row is only marked, so the owner's save deletes it.
            if (step == null) { return; }
            // For a row added since loading, Delete removes it from the table straight away
            // instead. The deleted row leaves the grid, and SelectStep moves to the new current
            // row.
            step.Delete();
            SelectStep();
        }

        private void cbAction_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the user's choice is saved. The value set for a newly chosen step is ignored.
            if (!cbAction.Focused || step == null || cbAction.SelectedIndex < 0) { return; }
            // The index is the action code, since the list holds one item per code from 0; the
            // editor is then rebuilt for the new action.
            step["Action"] = cbAction.SelectedIndex;
            ShowStepEditor();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Rows are added only through btnAdd (AllowUserToAddRows is off), so each new row passes
        /// through Steps_TableNewRow; the Action column is read-only, so its code changes only
        /// through cbAction.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.dgSteps = new DataGridView();
            this.StepId = new DataGridViewTextBoxColumn();
            this.Action = new DataGridViewTextBoxColumn();
            this.StepCaption = new DataGridViewTextBoxColumn();
            this.Variable = new DataGridViewTextBoxColumn();
            this.Value = new DataGridViewTextBoxColumn();
            this.DisplayMember = new DataGridViewTextBoxColumn();
            this.ValueMember = new DataGridViewTextBoxColumn();
            this.Comments = new DataGridViewTextBoxColumn();
            this.splitter1 = new Splitter();
            this.pnlEditor = new Panel();
            this.pnlAction = new Panel();
            this.label1 = new Label();
            this.cbAction = new ComboBox();
            this.btnAdd = new Button();
            this.btnDelete = new Button();
            this.pnlStep = new Panel();
            ((ISupportInitialize)(this.dgSteps)).BeginInit();
            this.pnlEditor.SuspendLayout();
            this.pnlAction.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgSteps
            // 
            this.dgSteps.AllowUserToAddRows = false;
            this.dgSteps.AllowUserToDeleteRows = false;
            this.dgSteps.AutoGenerateColumns = false;
            this.dgSteps.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgSteps.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgSteps.Columns.AddRange(new DataGridViewColumn[] { this.StepId, this.Action, this.StepCaption, this.Variable, this.Value, this.DisplayMember, this.ValueMember, this.Comments });
            this.dgSteps.Dock = DockStyle.Fill;
            this.dgSteps.Location = new Point(0, 0);
            this.dgSteps.MultiSelect = false;
            this.dgSteps.Name = "dgSteps";
            this.dgSteps.RowHeadersWidth = 24;
            this.dgSteps.RowTemplate.Height = 24;
            this.dgSteps.Size = new Size(517, 381);
            this.dgSteps.TabIndex = 0;
            this.dgSteps.CellFormatting += new DataGridViewCellFormattingEventHandler(this.dgSteps_CellFormatting);
            this.dgSteps.CellValueChanged += new DataGridViewCellEventHandler(this.dgSteps_CellValueChanged);
            this.dgSteps.SelectionChanged += new EventHandler(this.dgSteps_SelectionChanged);
            // 
            // StepId
            // 
            this.StepId.DataPropertyName = "StepId";
            this.StepId.FillWeight = 40F;
            this.StepId.HeaderText = "Step";
            this.StepId.Name = "StepId";
            // 
            // Action
            // 
            this.Action.DataPropertyName = "Action";
            this.Action.FillWeight = 110F;
            this.Action.HeaderText = "Action";
            this.Action.Name = "Action";
            this.Action.ReadOnly = true;
            // 
            // StepCaption
            // 
            this.StepCaption.DataPropertyName = "Caption";
            this.StepCaption.HeaderText = "Caption";
            this.StepCaption.Name = "StepCaption";
            // 
            // Variable
            // 
            this.Variable.DataPropertyName = "Variable";
            this.Variable.HeaderText = "Variable";
            this.Variable.Name = "Variable";
            // 
            // Value
            // 
            this.Value.DataPropertyName = "Value";
            this.Value.HeaderText = "Value";
            this.Value.Name = "Value";
            // 
            // DisplayMember
            // 
            this.DisplayMember.DataPropertyName = "DisplayMember";
            this.DisplayMember.HeaderText = "Display Member";
            this.DisplayMember.Name = "DisplayMember";
            // 
            // ValueMember
            // 
            this.ValueMember.DataPropertyName = "ValueMember";
            this.ValueMember.HeaderText = "Value Member";
            this.ValueMember.Name = "ValueMember";
            // 
            // Comments
            // 
            this.Comments.DataPropertyName = "Comments";
            this.Comments.HeaderText = "Comments";
            this.Comments.Name = "Comments";
            // 
            // splitter1
            // 
            this.splitter1.Dock = DockStyle.Right;
            this.splitter1.Location = new Point(517, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new Size(3, 381);
            this.splitter1.TabIndex = 1;
            this.splitter1.TabStop = false;
            // 
            // pnlEditor
            // 
            this.pnlEditor.Controls.Add(this.pnlStep);
            this.pnlEditor.Controls.Add(this.pnlAction);
            this.pnlEditor.Dock = DockStyle.Right;
            this.pnlEditor.Location = new Point(520, 0);
            this.pnlEditor.Name = "pnlEditor";
            this.pnlEditor.Size = new Size(470, 381);
            this.pnlEditor.TabIndex = 2;
            // 
            // pnlAction
            // 
            this.pnlAction.Controls.Add(this.label1);
            this.pnlAction.Controls.Add(this.cbAction);
            this.pnlAction.Controls.Add(this.btnAdd);
            this.pnlAction.Controls.Add(this.btnDelete);
            this.pnlAction.Dock = DockStyle.Top;
            this.pnlAction.Location = new Point(0, 0);
            this.pnlAction.Name = "pnlAction";
            this.pnlAction.Size = new Size(470, 110);
            this.pnlAction.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(13, 11);
            this.label1.Name = "label1";
            this.label1.Size = new Size(46, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Action";
            // 
            // cbAction
            // 
            this.cbAction.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbAction.Enabled = false;
            this.cbAction.FormattingEnabled = true;
            this.cbAction.Location = new Point(16, 34);
            this.cbAction.Name = "cbAction";
            this.cbAction.Size = new Size(424, 24);
            this.cbAction.TabIndex = 1;
            this.cbAction.SelectedIndexChanged += new EventHandler(this.cbAction_SelectedIndexChanged);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new Point(16, 70);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new Size(206, 30);
            this.btnAdd.TabIndex = 2;
            this.btnAdd.Text = "Add Step";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new Point(234, 70);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new Size(206, 30);
            this.btnDelete.TabIndex = 3;
            this.btnDelete.Text = "Delete Step";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            // 
            // pnlStep
            // 
            this.pnlStep.AutoScroll = true;
            this.pnlStep.Dock = DockStyle.Fill;
            this.pnlStep.Location = new Point(0, 110);
            this.pnlStep.Name = "pnlStep";
            this.pnlStep.Size = new Size(470, 271);
            this.pnlStep.TabIndex = 1;
            // 
            // MacroStepEditor
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dgSteps);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.pnlEditor);
            this.Name = "MacroStepEditor";
            this.Size = new Size(990, 381);
            ((ISupportInitialize)(this.dgSteps)).EndInit();
            this.pnlEditor.ResumeLayout(false);
            this.pnlAction.ResumeLayout(false);
            this.pnlAction.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

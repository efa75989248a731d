/*
 * Diagnostics window with two read-only grids that a timer refreshes once the form has been shown.
 * One grid lists the application's variables. The other lists the macro runner's saved stack, with
 * the running macro as the first row. Each tick refreshes the two grids in separate try blocks, so
 * a failure reading one source still lets the other update.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Aurora.Template.Code;

using SeltaTro.Template.Application;

namespace Aurora.Desktop
{
    /// <summary>
    /// Live view of ZendaliaApplication.Variables and the running macro stack, refreshed on every
    /// timer tick.
    /// </summary>
    public class DiagnosticPanel : Form
    {
        private IContainer components;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private DataGridView dgVariables;
        private Timer timer1;
        private TabPage tabPage2;
        private DataGridView dgMacros;
        private DataGridViewTextBoxColumn MacroStep;
        private DataGridViewTextBoxColumn MacroName;
        DataTable variables = new DataTable("Variables");
        public DiagnosticPanel()
        {
            InitializeComponent();
            try
            {
                variables = new DataTable("Variables");
                variables.Columns.Add("Variable", typeof(string));
                variables.Columns.Add("Value", typeof(string));
            }
            catch { }
        }

        private void DiagnosticPanel_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user close only hides the form, so the same instance can be shown again.
            if (e.CloseReason != CloseReason.UserClosing)
                return;
            e.Cancel = true;
            this.Hide();
        }

        private void DiagnosticPanel_Shown(object sender, EventArgs e)
        {
            // Starting the timer here rather than in the constructor means no refresh runs before
            // the grids are on screen.
            timer1.Enabled = true;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                // ToArray hands the grid a snapshot, so later changes to Variables appear only on
                // the next tick.
                dgVariables.DataSource = ZendaliaApplication.Variables.ToArray();
            }
            catch { }
            try
            {
                List<Macro> stack = zendalia.Panels.ucMacroRunner.Instance.Runner.MacroStack.ToList();
                if (zendalia.Panels.ucMacroRunner.Instance.Runner.Current != null)
                    stack.Insert(0, zendalia.Panels.ucMacroRunner.Instance.Runner.Current);
                dgMacros.AutoGenerateColumns = false;
                dgMacros.DataSource = stack;
            }
            catch { }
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
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DiagnosticPanel));
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.dgVariables = new DataGridView();
            this.tabPage2 = new TabPage();
            this.dgMacros = new DataGridView();
            this.timer1 = new Timer(this.components);
            this.MacroStep = new DataGridViewTextBoxColumn();
            this.MacroName = new DataGridViewTextBoxColumn();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((ISupportInitialize)(this.dgVariables)).BeginInit();
            this.tabPage2.SuspendLayout();
            ((ISupportInitialize)(this.dgMacros)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Font = new Font("Times New Roman", 10.2F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.tabControl1.Location = new Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(468, 576);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.dgVariables);
            this.tabPage1.Location = new Point(4, 28);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new Padding(3);
            this.tabPage1.Size = new Size(460, 544);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Variables";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // dgVariables
            // 
            this.dgVariables.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgVariables.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgVariables.Dock = DockStyle.Fill;
            this.dgVariables.Location = new Point(3, 3);
            this.dgVariables.Name = "dgVariables";
            this.dgVariables.ReadOnly = true;
            this.dgVariables.RowHeadersWidth = 51;
            this.dgVariables.RowTemplate.Height = 24;
            this.dgVariables.Size = new Size(454, 538);
            this.dgVariables.TabIndex = 0;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.dgMacros);
            this.tabPage2.Location = new Point(4, 28);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new Padding(3);
            this.tabPage2.Size = new Size(460, 544);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Stack";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // dgMacros
            // 
            this.dgMacros.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgMacros.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgMacros.Columns.AddRange(new DataGridViewColumn[] { this.MacroStep, this.MacroName });
            this.dgMacros.Dock = DockStyle.Fill;
            this.dgMacros.Location = new Point(3, 3);
            this.dgMacros.Name = "dgMacros";
            this.dgMacros.ReadOnly = true;
            this.dgMacros.RowHeadersWidth = 51;
            this.dgMacros.RowTemplate.Height = 24;
            this.dgMacros.Size = new Size(454, 538);
            this.dgMacros.TabIndex = 1;
            // 
            // timer1
            // 
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            // 
            // MacroStep
            // 
            this.MacroStep.DataPropertyName = "StepId";
            this.MacroStep.HeaderText = "Step";
            this.MacroStep.MinimumWidth = 6;
            this.MacroStep.Name = "MacroStep";
            this.MacroStep.ReadOnly = true;
            // 
            // MacroName
            // 
            this.MacroName.DataPropertyName = "Name";
            this.MacroName.HeaderText = "Macro";
            this.MacroName.MinimumWidth = 6;
            this.MacroName.Name = "MacroName";
            this.MacroName.ReadOnly = true;
            this.MacroName.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // DiagnosticPanel
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(468, 576);
            this.Controls.Add(this.tabControl1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DiagnosticPanel";
            this.Text = "Diagnostics";
            this.FormClosing += new FormClosingEventHandler(this.DiagnosticPanel_FormClosing);
            this.Shown += new EventHandler(this.DiagnosticPanel_Shown);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            ((ISupportInitialize)(this.dgVariables)).EndInit();
            this.tabPage2.ResumeLayout(false);
            ((ISupportInitialize)(this.dgMacros)).EndInit();
            this.ResumeLayout(false);
        }
    }
}

/*
 * Opens the steps of one sequence row in a window of its own, using the ApplicationBuilder's
 * session rather than opening one, and saves them through that session when the window closes.
 * LoadMacro has to run before the form is shown, as ApplicationBuilder.ShowEditor does.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.Data;

using SeltaTro.Data;

namespace Aurora.Desktop
{
    /// <summary>
    /// Edits the steps of one macro, such as the OnSuccess or OnFail branch of a step. The steps
    /// are saved when the form closes.
    /// </summary>
    public class MacroEditor : Form
    {
        /// <summary>
        /// Borrowed from the builder and not closed here; the builder's FormClosed closes it.
        /// </summary>
        private Session session;
        private DataTable Steps;

        private IContainer components;
        private MacroStepEditor macroStepEditor1;

        public MacroEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the steps of the sequence row from the builder's session.
        /// </summary>
        public void LoadMacro(ApplicationBuilder Builder, DataRow Sequence)
        {
            session = Builder.Session;
            Guid id = (Guid)Sequence["Oid"];
            // A table separate from the builder's own Steps table, saved only by this form's
            // FormClosing.
            Steps = session.GetRecords("SELECT * FROM [Steps] WHERE [Sequence]=@Param1 ORDER BY [StepId]", id);
            macroStepEditor1.Builder = Builder;
            macroStepEditor1.Session = session;
            macroStepEditor1.MacroId = id;
            macroStepEditor1.Steps = Steps;
        }

        private void MacroEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Steps is null if LoadMacro was never called, and then nothing is saved.
                if (Steps != null) { session.ApplyUpdates(Steps); }
            }
            catch (Exception E)
            {
                MessageBox.Show(E.Message);
                // A failed save keeps the form open so edits are not lost.
                e.Cancel = e.CloseReason != CloseReason.WindowsShutDown;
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
            this.components = new Container();
            this.macroStepEditor1 = new MacroStepEditor();
            this.SuspendLayout();
            // 
            // macroStepEditor1
            // 
            this.macroStepEditor1.Dock = DockStyle.Fill;
            this.macroStepEditor1.Font = new Font("Times New Roman", 10.2F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.macroStepEditor1.Location = new Point(0, 0);
            this.macroStepEditor1.MacroId = Guid.Empty;
            this.macroStepEditor1.Margin = new Padding(3, 4, 3, 4);
            this.macroStepEditor1.Name = "macroStepEditor1";
            this.macroStepEditor1.Size = new Size(990, 457);
            this.macroStepEditor1.Steps = null;
            this.macroStepEditor1.TabIndex = 0;
            // 
            // MacroEditor
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(990, 457);
            this.Controls.Add(this.macroStepEditor1);
            this.MinimumSize = new Size(1000, 500);
            this.Name = "MacroEditor";
            this.Text = "Macro";
            this.FormClosing += new FormClosingEventHandler(this.MacroEditor_FormClosing);
            this.ResumeLayout(false);
        }
    }
}

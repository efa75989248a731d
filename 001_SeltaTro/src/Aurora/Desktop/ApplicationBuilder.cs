/*
 * Edits one application's macros on the desktop. LoadApplication opens a SQL CE session on the
 * application file and fills lbMacros from Sequences. Choosing a macro saves the steps on show,
 * then loads the chosen macro's Steps rows into the embedded MacroStepEditor. Closing saves once
 * more, then closes the session, which any MacroEditor loaded through ShowEditor shares.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using System.Data;

using SeltaTro.Data;

namespace Aurora.Desktop
{
    /// <summary>
    /// Desktop editor of an application: lists its named macros and edits the steps of the chosen
    /// one. It opens its own session on the application file, so the application the kiosk has
    /// open stays as it is.
    /// </summary>
    public class ApplicationBuilder : Form
    {
        private DataTable Macros;
        /// <summary>
        /// Steps rows of the selected macro; null until one is chosen.
        /// </summary>
        private DataTable Steps;

        private IContainer components;
        private ListBox lbMacros;
        private Splitter splitter1;
        private MacroStepEditor macroStepEditor1;

        public Session Session { get; private set; }

        public ApplicationBuilder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the application file the way ZendaliaApplication opens applications and lists the
        /// macros that have a name.
        /// </summary>
        public void LoadApplication(string Name)
        {
            try
            {
                Session = new Session();
                Session.Provider = Session.Providers.SQLCe;
                // The file is always looked up in the application folder: only the file name of
                // Name is kept, with its extension set to .sdf, so "C:\x\Shop.app" opens
                // "<ApplicationFolder>\Shop.sdf".
                Session.Catalog = Path.Combine(SeltaTro.Template.Application.ZendaliaApplication.ApplicationFolder, Path.GetFileName(Path.ChangeExtension(Name, ".sdf")));
                Session.KeepOpen = true;
                Session.Open();
                // The editor gets the builder and session before the list is bound, since binding
                // can raise SelectedIndexChanged, which loads steps through Session.
                macroStepEditor1.Builder = this;
                macroStepEditor1.Session = Session;
                this.Text = string.Format("Application Builder - {0}", Name);
                Macros = Session.GetRecords("SELECT * FROM [Sequences] WHERE [Name]>@Param1 ORDER BY [Name]", string.Empty);
                lbMacros.DisplayMember = "Name";
                lbMacros.DataSource = Macros;
            }
            catch (Exception ex)
            {
                // On failure the list stays unbound; a Session already made is still closed in
                // FormClosed.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Shows an editor for the sequence row, owned by the builder. Only a modal editor blocks
        /// the caller.
        /// </summary>
        public void ShowEditor(Form Editor, DataRow Sequence, bool Modal)
        {
            // Only a MacroEditor is loaded here; any other form is shown as it was passed in.
            MacroEditor me = Editor as MacroEditor;
            if (me != null) { me.LoadMacro(this, Sequence); }
            if (Modal) { Editor.ShowDialog(this); }
            else { Editor.Show(this); }
        }

        private void SaveSteps()
        {
            if (Steps != null) { Session.ApplyUpdates(Steps); }
        }

        private void lbMacros_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The steps of the macro left are saved before the next one loads.
                SaveSteps();
                DataRowView macro = lbMacros.SelectedItem as DataRowView;
                if (macro == null) { return; }
                Guid id = (Guid)macro["Oid"];
                // Steps is replaced only after the previous table saved; if that save throws, the
                // catch shows the message and the old macro's steps stay in the editor.
                Steps = Session.GetRecords("SELECT * FROM [Steps] WHERE [Sequence]=@Param1 ORDER BY [StepId]", id);
                macroStepEditor1.MacroId = id;
                macroStepEditor1.Steps = Steps;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void ApplicationBuilder_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                SaveSteps();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // A failed save keeps the form open so edits are not lost.
                e.Cancel = e.CloseReason != CloseReason.WindowsShutDown;
            }
        }

        private void ApplicationBuilder_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Session is null when LoadApplication never ran.
            if (Session != null) { Session.Close(); }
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
        /// Docked controls lay out from the last one added: lbMacros takes the left 200 pixels, the
        /// splitter (docked left by default) follows it, and the step editor fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.lbMacros = new ListBox();
            this.splitter1 = new Splitter();
            this.macroStepEditor1 = new MacroStepEditor();
            this.SuspendLayout();
            // 
            // lbMacros
            // 
            this.lbMacros.Dock = DockStyle.Left;
            this.lbMacros.Font = new Font("Times New Roman", 10.2F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lbMacros.IntegralHeight = false;
            this.lbMacros.ItemHeight = 19;
            this.lbMacros.Location = new Point(0, 0);
            this.lbMacros.Name = "lbMacros";
            this.lbMacros.Size = new Size(200, 557);
            this.lbMacros.TabIndex = 0;
            this.lbMacros.SelectedIndexChanged += new EventHandler(this.lbMacros_SelectedIndexChanged);
            // 
            // splitter1
            // 
            this.splitter1.Location = new Point(200, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new Size(3, 557);
            this.splitter1.TabIndex = 1;
            this.splitter1.TabStop = false;
            // 
            // macroStepEditor1
            // 
            this.macroStepEditor1.Dock = DockStyle.Fill;
            this.macroStepEditor1.Font = new Font("Times New Roman", 10.2F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.macroStepEditor1.Location = new Point(203, 0);
            this.macroStepEditor1.MacroId = Guid.Empty;
            this.macroStepEditor1.Margin = new Padding(3, 4, 3, 4);
            this.macroStepEditor1.Name = "macroStepEditor1";
            this.macroStepEditor1.Size = new Size(1079, 557);
            this.macroStepEditor1.Steps = null;
            this.macroStepEditor1.TabIndex = 2;
            // 
            // ApplicationBuilder
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1282, 557);
            this.Controls.Add(this.macroStepEditor1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.lbMacros);
            this.MinimumSize = new Size(1000, 500);
            this.Name = "ApplicationBuilder";
            this.Text = "Application Builder";
            this.FormClosing += new FormClosingEventHandler(this.ApplicationBuilder_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.ApplicationBuilder_FormClosed);
            this.ResumeLayout(false);
        }
    }
}

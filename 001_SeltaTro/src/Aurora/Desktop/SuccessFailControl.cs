/*
 * A two-button editor panel that opens a macro editor on the sequence linked to the current Step
 * row through its OnSuccess or OnFail column. If that column is null, it first inserts a new
 * Sequences row keyed by a fresh Guid and stores the Guid in the step. The step's table is then
 * saved and accepted before the sequence is looked up again. GetMacroName gives the name of the
 * step's own sequence for the editor caption. Any exception from either button is shown in a
 * message box.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;

namespace Aurora.Desktop
{
	public class SuccessFailControl : BlankEditorControl {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnFail;
		private System.Windows.Forms.Button btnSuccess;

		public SuccessFailControl() {
			InitializeComponent();
		}

		/// <summary>
		/// Returns an empty string when there is no step, the step has no Sequence, or the matching
		/// sequence row is missing or has a null Name.
		/// </summary>
		private string GetMacroName() {
			if(Step == null || Step.IsNull("Sequence"))
				return(string.Empty);
			DataRow record = Session.FindRecord("Sequences","Oid",Step["Sequence"]);
			if(record == null || record.IsNull("Name"))
				return(string.Empty);
			return((string) record["Name"]);
		}

		private void btnSuccess_Click(object sender, System.EventArgs e) {
			try {
				Guid id;
				// The Sequences row is inserted before the step points at it. AcceptChanges then
				// runs after ApplyUpdates so the step row is marked unchanged once the new id has
				// been sent.
				if(Step.IsNull("OnSuccess")) {
					id = Guid.NewGuid();
					Session.ExecSQL("INSERT INTO [Sequences](Oid) VALUES(@Param1)",id);
					Step["OnSuccess"] = id;
					Session.ApplyUpdates(Step.Table);
					Step.Table.AcceptChanges();
				}
				else
					id = (Guid) Step["OnSuccess"];
				// If the lookup yields null, nothing opens and no message is shown.
				DataRow record = Session.FindRecord("Sequences","Oid",id);
				if(record != null) {
					MacroEditor editor = new MacroEditor();
					// With a null or missing name, the caption reads "Macro  Step 3 On Success",
					// with two spaces.
					editor.Text = string.Format("Macro {0} Step {1} On Success",GetMacroName(),Step["StepId"]);
					Builder.ShowEditor(editor,record,false);
				}
			}
			catch(Exception ex) {
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Works the same way as btnSuccess_Click but uses the OnFail column and an "On Fail"
		/// caption.
		/// </summary>
		private void btnFail_Click(object sender, System.EventArgs e) {
			try {
				Guid id;
				if(Step.IsNull("OnFail")) {
					id = Guid.NewGuid();
					Session.ExecSQL("INSERT INTO [Sequences](Oid) VALUES(@Param1)",id);
					Step["OnFail"] = id;
					Session.ApplyUpdates(Step.Table);
					Step.Table.AcceptChanges();
				}
				else
					id = (Guid) Step["OnFail"];
				DataRow record = Session.FindRecord("Sequences","Oid",id);
				if(record != null) {
					MacroEditor editor = new MacroEditor();
					editor.Text = string.Format("Macro {0} Step {1} On Fail",GetMacroName(),Step["StepId"]);
					Builder.ShowEditor(editor,record,false);
				}
			}
			catch(Exception ex) {
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.btnFail = new System.Windows.Forms.Button();
			this.btnSuccess = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnFail
			// 
			this.btnFail.Location = new System.Drawing.Point(15, 91);
			this.btnFail.Name = "btnFail";
			this.btnFail.Size = new System.Drawing.Size(424, 57);
			this.btnFail.TabIndex = 22;
			this.btnFail.Text = "On Fail";
			this.btnFail.UseVisualStyleBackColor = true;
			this.btnFail.Click += new System.EventHandler(this.btnFail_Click);
			// 
			// btnSuccess
			// 
			this.btnSuccess.Location = new System.Drawing.Point(15, 15);
			this.btnSuccess.Name = "btnSuccess";
			this.btnSuccess.Size = new System.Drawing.Size(424, 57);
			this.btnSuccess.TabIndex = 23;
			this.btnSuccess.Text = "On Success";
			this.btnSuccess.UseVisualStyleBackColor = true;
			this.btnSuccess.Click += new System.EventHandler(this.btnSuccess_Click);
			// 
			// SuccessFailControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.btnSuccess);
			this.Controls.Add(this.btnFail);
			this.Name = "SuccessFailControl";
			this.Size = new System.Drawing.Size(460, 188);
			this.ResumeLayout(false);

		}
		#endregion
	}
}

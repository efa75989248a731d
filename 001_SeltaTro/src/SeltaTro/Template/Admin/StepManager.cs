/*
 * Lets the user list, add, edit and delete the steps of one sequence, chosen by SequenceId, in a
 * grid. Showing the panel runs RefreshSteps, which reloads that sequence's rows, works out the
 * next step number and rebuilds the grid columns. Each button handler changes a row of the loaded
 * table, passes the whole table to the session's ApplyUpdates and reloads it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using SeltaTro.Template.Forms;
using SeltaTro.Template.Application;

namespace SeltaTro.Template.Admin {
	public class StepManager : SeltaTro.Controls.PopupPanel {
		#region Variables
		/// <summary>
		/// Rows of the current sequence from the last RefreshSteps; reassigned on each reload and
		/// null until the panel is first shown.
		/// </summary>
		private DataTable steps;
		private int		  nextId;

		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.Panel panel1;
		private SeltaTro.Controls.ImageBox imageBox4;
		private SeltaTro.Controls.ImageBox imageBox3;
		private SeltaTro.Controls.ImageBox imageBox2;
		private SeltaTro.Controls.ImageBox imageBox1;
		private System.Windows.Forms.DataGrid dataGrid1;

		/// <summary>
		/// Filters the query and is written into the Sequence column of new rows; set it before the
		/// panel is shown.
		/// </summary>
		public Guid SequenceId { get; set; }
		#endregion

		#region Constructor
		public StepManager() {
			InitializeComponent();
		}
		#endregion

		#region Events
		#region pictureBox4_Click
		private void pictureBox4_Click(object sender, System.EventArgs e) {
			try {
				if (this.dataGrid1.CurrentRowIndex <  0 || 
					this.dataGrid1.CurrentRowIndex	>= this.steps.Rows.Count || 
					this.steps.Rows.Count			< 1)
					return;

				// Read through DefaultView because the grid's current index counts rows as the
				// view orders them.
				DataRow row = this.steps.DefaultView[this.dataGrid1.CurrentRowIndex].Row;

				using(StepEditor dlg = new StepEditor()) {
					// The editor gets the table's own row, so its edits land in the table; on
					// cancel RejectChanges rolls the row back to its last accepted values.
					dlg.Step = row;

					if (SeltaTro.Forms.PopupDlg.ShowPanel(dlg) == DialogResult.OK) {
						ZendaliaApplication.Session.ApplyUpdates(this.steps);
						RefreshSteps();
					}
					else
						row.RejectChanges();
				}

                ZendaliaApplication.Session.ApplyUpdates(this.steps);
				RefreshSteps();
			}
			catch(Exception exc) {
				SeltaTro.Forms.ErrorDialog.ShowException(exc);
			}
		}
		#endregion
		#region pictureBox3_Click
		private void pictureBox3_Click(object sender, System.EventArgs e) {
		}
		#endregion
		#region pictureBox2_Click
		private void pictureBox2_Click(object sender, System.EventArgs e) {
			try {
				if (this.dataGrid1.CurrentRowIndex <  0 || 
					this.dataGrid1.CurrentRowIndex	>= this.steps.Rows.Count)
					return;

				DataRow row = this.steps.DefaultView[this.dataGrid1.CurrentRowIndex].Row;
				int		stepId = Convert.ToInt32(row["StepId"]);

				string question = string.Format("Permanently delete step {0}?", stepId);

				// Only the answer No stops the delete.
				if (frmDialog.Instance.ShowMessage("Delete Step", question, new string[] {"Yes", "No"}) == "No")
					return;

				// Delete only marks the row; ApplyUpdates receives the table with that pending
				// deletion.
				row.Delete();
                ZendaliaApplication.Session.ApplyUpdates(this.steps);
				RefreshSteps();
			}
			catch(Exception exc) {
				SeltaTro.Forms.ErrorDialog.ShowException(exc);
			}
		}
		#endregion
		#region pictureBox1_Click
		private void pictureBox1_Click(object sender, System.EventArgs e) {
			try {
				// The new row stays detached until OK, so cancelling leaves the table untouched;
				// steps and nextId must already have been set by RefreshSteps.
				DataRow newRow = this.steps.NewRow();
				newRow["Oid"]		= Guid.NewGuid();
				newRow["StepId"]	= this.nextId;
				newRow["Sequence"]	= this.SequenceId;
				newRow["Action"]	= (int) Step.StepType.ssJumpSequence;          

				using(StepEditor dlg = new StepEditor()) {
					dlg.Step = newRow;

					if (SeltaTro.Forms.PopupDlg.ShowPanel(dlg) == DialogResult.OK) {
						this.steps.Rows.Add(newRow);
                        ZendaliaApplication.Session.ApplyUpdates(this.steps);
						RefreshSteps();
					}
				}
			}
			catch(Exception exc) {
				SeltaTro.Forms.ErrorDialog.ShowException(exc);
			}
		}
		#endregion
		#region StepManager_OnShown
		private void StepManager_OnShown() {
			RefreshSteps();
		}
		#endregion
		#endregion

		#region RefreshSteps
		private void RefreshSteps() {
			this.steps = ZendaliaApplication.Session.GetRecords("SELECT * FROM [Steps] WHERE [Sequence]=@Param1 ORDER BY [StepId]", this.SequenceId);

			// The next number is the highest StepId, floored at 90, plus 10. Rows 10, 20 and 150
			// give 160; an empty sequence gives 100. Null StepIds are skipped.
			this.nextId = 90;

			foreach(DataRow row in this.steps.Rows) {
				if (row.IsNull("StepId"))
					continue;

				int stepId = Convert.ToInt32(row["StepId"]);

				if (stepId > this.nextId)
					this.nextId = stepId;
			}

			this.nextId += 10;

			this.dataGrid1.DataSource = this.steps;
			this.dataGrid1.TableStyles.Clear();

			DataGridTableStyle tableStyle = new DataGridTableStyle();
			// The grid uses this style only when the bound table's TableName is Steps.
			tableStyle.MappingName = "Steps";

			DataGridTextBoxColumn textBox = new DataGridTextBoxColumn();
			textBox.HeaderText = "Step";
			textBox.MappingName = "StepId";
			textBox.Width = 100;
			tableStyle.GridColumnStyles.Add(textBox);

			textBox = new DataGridTextBoxColumn();
			textBox.HeaderText = "Variable";
			textBox.MappingName = "Variable";
			// The Variable column gets the grid width minus the 100-pixel Step column and a
			// further 50 pixels.
			textBox.Width = this.dataGrid1.Width - 150;
			tableStyle.GridColumnStyles.Add(textBox);

			this.dataGrid1.TableStyles.Add(tableStyle);
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent() 
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepManager));
			this.panel1 = new System.Windows.Forms.Panel();
			this.imageBox4 = new SeltaTro.Controls.ImageBox();
			this.imageBox3 = new SeltaTro.Controls.ImageBox();
			this.imageBox2 = new SeltaTro.Controls.ImageBox();
			this.imageBox1 = new SeltaTro.Controls.ImageBox();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(48)), ((System.Byte)(48)), ((System.Byte)(48)));
			this.panel1.Controls.Add(this.imageBox4);
			this.panel1.Controls.Add(this.imageBox3);
			this.panel1.Controls.Add(this.imageBox2);
			this.panel1.Controls.Add(this.imageBox1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Location = new System.Drawing.Point(315, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(94, 353);
			// 
			// imageBox4
			// 
			this.imageBox4.BackColor = System.Drawing.Color.Transparent;
			this.imageBox4.BorderColor = System.Drawing.Color.Black;
			this.imageBox4.Image = ((System.Drawing.Image)(resources.GetObject("imageBox4.Image")));
			this.imageBox4.ImageName = null;
			this.imageBox4.Location = new System.Drawing.Point(15, 267);
			this.imageBox4.Name = "imageBox4";
			this.imageBox4.Size = new System.Drawing.Size(64, 64);
			this.imageBox4.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
			this.imageBox4.TabIndex = 10;
			this.imageBox4.Text = "imageBox4";
			this.imageBox4.Click += new System.EventHandler(this.pictureBox4_Click);
			// 
			// imageBox3
			// 
			this.imageBox3.BackColor = System.Drawing.Color.Transparent;
			this.imageBox3.BorderColor = System.Drawing.Color.Black;
			this.imageBox3.Image = ((System.Drawing.Image)(resources.GetObject("imageBox3.Image")));
			this.imageBox3.ImageName = null;
			this.imageBox3.Location = new System.Drawing.Point(15, 186);
			this.imageBox3.Name = "imageBox3";
			this.imageBox3.Size = new System.Drawing.Size(64, 64);
			this.imageBox3.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
			this.imageBox3.TabIndex = 9;
			this.imageBox3.Text = "imageBox3";
			this.imageBox3.Visible = false;
			this.imageBox3.Click += new System.EventHandler(this.pictureBox3_Click);
			// 
			// imageBox2
			// 
			this.imageBox2.BackColor = System.Drawing.Color.Transparent;
			this.imageBox2.BorderColor = System.Drawing.Color.Black;
			this.imageBox2.Image = ((System.Drawing.Image)(resources.GetObject("imageBox2.Image")));
			this.imageBox2.ImageName = null;
			this.imageBox2.Location = new System.Drawing.Point(15, 105);
			this.imageBox2.Name = "imageBox2";
			this.imageBox2.Size = new System.Drawing.Size(64, 64);
			this.imageBox2.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
			this.imageBox2.TabIndex = 8;
			this.imageBox2.Text = "imageBox2";
			this.imageBox2.Click += new System.EventHandler(this.pictureBox2_Click);
			// 
			// imageBox1
			// 
			this.imageBox1.BackColor = System.Drawing.Color.Transparent;
			this.imageBox1.BorderColor = System.Drawing.Color.Black;
			this.imageBox1.Image = ((System.Drawing.Image)(resources.GetObject("imageBox1.Image")));
			this.imageBox1.ImageName = null;
			this.imageBox1.Location = new System.Drawing.Point(15, 24);
			this.imageBox1.Name = "imageBox1";
			this.imageBox1.Size = new System.Drawing.Size(64, 64);
			this.imageBox1.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
			this.imageBox1.TabIndex = 4;
			this.imageBox1.Text = "imageBox1";
			this.imageBox1.Click += new System.EventHandler(this.pictureBox1_Click);
			// 
			// dataGrid1
			// 
			this.dataGrid1.BackgroundColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.dataGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGrid1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.dataGrid1.Location = new System.Drawing.Point(0, 0);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.Size = new System.Drawing.Size(315, 353);
			this.dataGrid1.TabIndex = 3;
			// 
			// StepManager
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.dataGrid1);
			this.Controls.Add(this.panel1);
			this.Name = "StepManager";
			this.Size = new System.Drawing.Size(409, 353);
			this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.StepManager_OnShown);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}

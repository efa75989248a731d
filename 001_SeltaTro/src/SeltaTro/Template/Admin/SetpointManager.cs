/*
 * Admin panel that lists the session's setpoint records in a grid and lets the user add, edit or
 * delete them through a popup SetpointEditor. When the panel is shown, RefreshSetpoints reloads
 * the whole "Setpoints" table and rebuilds the grid columns. Each confirmed change is written back
 * with ApplyUpdates and followed by another refresh. The click handlers work on the setpoints
 * table from the most recent refresh.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using SeltaTro;
using SeltaTro.Controls;
using SeltaTro.Forms;
using SeltaTro.Template.Forms;
using SeltaTro.Template.Application;

namespace SeltaTro.Template.Admin
{
	public class SetpointManager : AdminPanel
	{
		/// <summary>
		/// Replaced with a new table on each refresh, so a row taken from an earlier load is not
		/// part of the current table.
		/// </summary>
		private DataTable setpoints;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.Panel panel1;
		private SeltaTro.Controls.ImageBox imageBox4;
		private SeltaTro.Controls.ImageBox imageBox3;
		private SeltaTro.Controls.ImageBox imageBox2;
		private SeltaTro.Controls.ImageBox imageBox1;

		public SetpointManager()
		{
			InitializeComponent();
		}

		private void SetpointManager_OnShown()
		{
			RefreshSetpoints();
		}

		private void pictureBox4_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Returns without action when the grid has no current row (index -1) or the index
				// is past the row count.
				if (dataGrid1.CurrentRowIndex < 0 || dataGrid1.CurrentRowIndex >= setpoints.Rows.Count) return;
				// The row is looked up through DefaultView, so the index follows the order the
				// grid shows.
				DataRow setpoint = setpoints.DefaultView[dataGrid1.CurrentRowIndex].Row;
				using (SetpointEditor sdlg = new SetpointEditor())
				{
					sdlg.Setpoint = setpoint;
					if (PopupDlg.ShowPanel(sdlg) == DialogResult.OK)
					{
						ZendaliaApplication.Session.ApplyUpdates(setpoints);
						RefreshSetpoints();
					}
					else
						setpoint.RejectChanges();
				}
			}
			catch(Exception exc)
			{
				ErrorDialog.ShowException(exc);
			}
		}


		private void pictureBox3_Click(object sender, System.EventArgs e)
		{
		}

		private void pictureBox2_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (dataGrid1.CurrentRowIndex < 0 || dataGrid1.CurrentRowIndex >= setpoints.Rows.Count) return;
				DataRow setpoint = setpoints.DefaultView[dataGrid1.CurrentRowIndex].Row;
				int number = Convert.ToInt32(setpoint["Number"]);
				string message = string.Format("Permanently delete setpoint {0}?", number);
				// Returns only on "No"; any other answer goes on to the delete.
				if (frmDialog.Instance.ShowMessage("Delete Setpoint", message, new string[]{"Yes", "No"}) == "No") return;
				// Marks the row as deleted; ApplyUpdates then passes the change to the session.
				setpoint.Delete();
				ZendaliaApplication.Session.ApplyUpdates(setpoints);
				RefreshSetpoints();
			}
			catch(Exception exc)
			{
				ErrorDialog.ShowException(exc);
			}
		}

		private void pictureBox1_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The new row stays detached until OK is pressed, so cancelling leaves the table
				// untouched.
				DataRow setpoint = setpoints.NewRow();
				setpoint["Oid"] = Guid.NewGuid();
				setpoint["Mode"] = 0;
				setpoint["ActiveDelay"] = 0;
				setpoint["InactiveDelay"] = 0;
				setpoint["ActiveMacro"] = Guid.Empty;
				setpoint["InactiveMacro"] = Guid.Empty;
				setpoint["ActiveOn"] = 0;
				setpoint["InactiveOn"] = 0;
				setpoint["RemoteCommand"] = 0;
				setpoint["Number"] = 1;
				setpoint["Scale"] = String.Empty;
				setpoint["Weight1"] = 0;
				setpoint["Weight2"] = 0;
				setpoint["Weight3"] = 0;
				setpoint["Weight4"] = 0;
				setpoint["IsActive"] = false;
				using (SetpointEditor sdlg = new SetpointEditor())
				{
					sdlg.Caption = "Setpoint";
					sdlg.Setpoint = setpoint;
					if (PopupDlg.ShowPanel(sdlg) == DialogResult.OK)
					{
						setpoints.Rows.Add(setpoint);
						ZendaliaApplication.Session.ApplyUpdates(setpoints);
						RefreshSetpoints();
					}
				}
			}
			catch(Exception exc)
			{
				ErrorDialog.ShowException(exc);
			}
		}

		private void RefreshSetpoints()
		{
			setpoints = ZendaliaApplication.Session.GetAllRecords("Setpoints");
			dataGrid1.DataSource = setpoints;
			// Cleared first so repeated refreshes do not stack duplicate table styles.
			dataGrid1.TableStyles.Clear();
			DataGridTableStyle style1 = new DataGridTableStyle();
			// The style is applied only when this matches the bound table's name.
			style1.MappingName = "Setpoints";
			DataGridTextBoxColumn c1 = new DataGridTextBoxColumn();
			c1.HeaderText = "Number";
			c1.MappingName = "Number";
			c1.Width = 100;
			style1.GridColumnStyles.Add(c1);
			c1 = new DataGridTextBoxColumn();
			c1.HeaderText = "Mode";
			c1.MappingName = "Mode";
			// The Mode column takes the grid width minus 150; a 429-pixel grid gives 279.
			c1.Width = dataGrid1.Width - 150;
			style1.GridColumnStyles.Add(c1);
			dataGrid1.TableStyles.Add(style1);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components are released only on an explicit Dispose, not during finalization.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetpointManager));
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.panel1 = new System.Windows.Forms.Panel();
			this.imageBox4 = new SeltaTro.Controls.ImageBox();
			this.imageBox3 = new SeltaTro.Controls.ImageBox();
			this.imageBox2 = new SeltaTro.Controls.ImageBox();
			this.imageBox1 = new SeltaTro.Controls.ImageBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// dataGrid1
			// 
			this.dataGrid1.BackgroundColor = System.Drawing.Color.FromArgb( ((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.dataGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGrid1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.dataGrid1.Location = new System.Drawing.Point(0, 0);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.Size = new System.Drawing.Size(429, 383);
			this.dataGrid1.TabIndex = 5;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.FromArgb( ((System.Byte)(48)), ((System.Byte)(48)), ((System.Byte)(48)));
			this.panel1.Controls.Add(this.imageBox4);
			this.panel1.Controls.Add(this.imageBox3);
			this.panel1.Controls.Add(this.imageBox2);
			this.panel1.Controls.Add(this.imageBox1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Location = new System.Drawing.Point(429, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(94, 383);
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
			// SetpointManager
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.FromArgb( ((System.Byte)(48)), ((System.Byte)(48)), ((System.Byte)(48)));
			this.Caption = "Setpoints";
			this.Controls.Add(this.dataGrid1);
			this.Controls.Add(this.panel1);
			this.GroupName = "I/O";
			this.Name = "SetpointManager";
			this.Size = new System.Drawing.Size(523, 383);
			this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.SetpointManager_OnShown);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}

/*
 * The Interpreters rows are loaded into items when the panel is shown, and their names are listed
 * in listBox1 at the same indices. imageBox1 adds a row, imageBox2 deletes one and imageBox4 edits
 * one; imageBox3 is hidden and has no handler. Each handler changes items, then writes it back
 * with Session.ApplyUpdates and reloads. Failures are shown with ErrorDialog.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using SeltaTro.Controls;

namespace SeltaTro.Template.Admin
{
	/// <summary>
	/// Popup panel listing the Interpreters rows by name. Each row is edited with
	/// InterpreterEditor.
	/// </summary>
	public class InterpreterManager : PopupPanel
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private SeltaTro.Controls.ImageBox imageBox4;
		private SeltaTro.Controls.ImageBox imageBox3;
		private SeltaTro.Controls.ImageBox imageBox2;
		private SeltaTro.Controls.ImageBox imageBox1;
		private System.Windows.Forms.ListBox listBox1;

		/// <summary>
		/// List entries stay index-aligned with items.Rows.
		/// </summary>
		DataTable items;

		public InterpreterManager()
		{
			InitializeComponent();
		}

		/// <summary>
		/// This reloads the whole table and replaces items, so rows and list entries line up again
		/// after any change. GetRecords names the table Interpreters from its FROM clause and keys
		/// it by Oid, which ApplyUpdates needs.
		/// </summary>
		private void RefreshItems()
		{
			items = Application.ZendaliaApplication.Session.GetRecords("SELECT * FROM [Interpreters] ORDER BY [Name]");
			listBox1.Items.Clear();
			foreach (DataRow row in items.Rows)
			{
				// A row with a null name still gets an entry, a single space, so the indices stay
				// aligned.
				if (row.IsNull("Name"))
					listBox1.Items.Add(" ");
				else
					listBox1.Items.Add(row["Name"].ToString());
			}
		}

		/// <summary>
		/// Edit: the editor works on the row in place; the list is reloaded either way, so a
		/// cancelled edit is dropped.
		/// </summary>
		private void pictureBox4_Click(object sender, EventArgs e)
		{
			try
			{
				if (listBox1.SelectedIndex < 0)
				{
					SeltaTro.Forms.ErrorDialog.ShowError("Please select an interpreter first.");
					return;
				}
				// The selected list index is used as the row index, which relies on the alignment
				// kept by RefreshItems.
				var row = items.Rows[listBox1.SelectedIndex];
				using (var frm = new InterpreterEditor())
				{
					frm.Caption = "Interpreter";
					frm.Item = row;
					if (SeltaTro.Forms.PopupDlg.ShowPanel(frm) == DialogResult.OK)
						Application.ZendaliaApplication.Session.ApplyUpdates(items);
					RefreshItems();
				}
			}
			catch (Exception ex)
			{
				SeltaTro.Forms.ErrorDialog.ShowException(ex);
			}
		}

		private void pictureBox2_Click(object sender, EventArgs e)
		{
			try
			{
				if (listBox1.SelectedIndex < 0)
				{
					SeltaTro.Forms.ErrorDialog.ShowError("Please select an interpreter first.");
					return;
				}
				// listBox1.Text is the text of the selected entry, so the prompt shows the name,
				// or a space for a null name.
				string message = string.Format("Permanently delete '{0}'?", listBox1.Text);
				// Only the exact answer "No" cancels; any other string returned goes on with the
				// delete.
				if (Forms.frmDialog.Instance.ShowMessage("Delete Interpreter", message, new string[] { "Yes", "No" }) == "No")
					return;
				// Delete marks the row Deleted, ApplyUpdates issues the DELETE, and the refresh
				// then drops the row from the list.
				items.Rows[listBox1.SelectedIndex].Delete();
				Application.ZendaliaApplication.Session.ApplyUpdates(items);
				RefreshItems();
			}
			catch (Exception ex)
			{
				SeltaTro.Forms.ErrorDialog.ShowException(ex);
			}
		}

		/// <summary>
		/// Add: the name must be non-empty and not listed yet. The row joins the table only after
		/// the editor returns OK.
		/// </summary>
		private void pictureBox1_Click(object sender, EventArgs e)
		{
			try
			{
				string str = string.Empty;
				if (Forms.frmDialog.Instance.GetStringValue("Name", ref str) == DialogResult.Cancel)
					return;

				if (string.IsNullOrEmpty(str))
				{
					SeltaTro.Forms.ErrorDialog.ShowError("You must specify a name");
					return;
				}
				// The check compares exact, case-sensitive text against the list entries, so
				// "Scale" is refused when "Scale" is listed but "scale" is accepted.
				if (listBox1.Items.Contains(str))
				{
					SeltaTro.Forms.ErrorDialog.ShowError(string.Format("An interpreter named '{0}' already exists", str));
					return;
				}
				// NewRow returns a detached row that has the table's columns. Port gets Guid.Empty
				// and the text columns get empty strings, so these columns start non-null.
				var row = items.NewRow();
				row["Oid"] = Guid.NewGuid();
				row["Name"] = str;
				row["Port"] = Guid.Empty;
				row["Preamble"] = string.Empty;
				row["Postamble"] = string.Empty;
				row["Format"] = string.Empty;
				using (var frm = new InterpreterEditor())
				{
					frm.Caption = "Interpreter";
					frm.Item = row;
					if (SeltaTro.Forms.PopupDlg.ShowPanel(frm) == DialogResult.OK)
					{
						// The row is added only on OK. After a cancel, the detached row is dropped
						// and nothing is written.
						items.Rows.Add(row);
						Application.ZendaliaApplication.Session.ApplyUpdates(items);
						RefreshItems();
					}
				}
			}
			catch (Exception ex)
			{
				SeltaTro.Forms.ErrorDialog.ShowException(ex);
			}
		}

		/// <summary>
		/// Loading on OnShown rather than in the constructor fetches the rows when the panel is
		/// shown.
		/// </summary>
		private void InterpreterManager_OnShown()
		{
			RefreshItems();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InterpreterManager));
			this.panel1 = new System.Windows.Forms.Panel();
			this.imageBox4 = new SeltaTro.Controls.ImageBox();
			this.imageBox3 = new SeltaTro.Controls.ImageBox();
			this.imageBox2 = new SeltaTro.Controls.ImageBox();
			this.imageBox1 = new SeltaTro.Controls.ImageBox();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.FromArgb(48, 48, 48);
			this.panel1.Controls.Add(this.imageBox4);
			this.panel1.Controls.Add(this.imageBox3);
			this.panel1.Controls.Add(this.imageBox2);
			this.panel1.Controls.Add(this.imageBox1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Location = new System.Drawing.Point(404, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(94, 333);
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
			// listBox1
			// 
			this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBox1.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold);
			this.listBox1.Location = new System.Drawing.Point(0, 0);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(404, 327);
			this.listBox1.TabIndex = 11;
			// 
			// InterpreterManager
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.FromArgb(48, 48, 48);
			this.Controls.Add(this.listBox1);
			this.Controls.Add(this.panel1);
			this.Name = "InterpreterManager";
			this.Size = new System.Drawing.Size(498, 333);
			this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.InterpreterManager_OnShown);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}

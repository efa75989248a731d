/*
 * Popup panel that lists rows of the Transmits table by name and lets the user add, edit and
 * delete them, writing each saved change back through the application session. The items table and
 * the list box are filled together, one list entry per row in the same order, so a list index is
 * also a row index; RefreshItems reloads both after every saved change. Selected holds the chosen
 * name. ChooseTransmit sets it before showing the panel and, on OK, looks the row up by that name.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using SeltaTro.Controls;

namespace SeltaTro.Template.Admin
{
	public class TransmitManager : PopupPanel
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private SeltaTro.Controls.ImageBox imageBox4;
		private SeltaTro.Controls.ImageBox imageBox3;
		private SeltaTro.Controls.ImageBox imageBox2;
		private SeltaTro.Controls.ImageBox imageBox1;
		private System.Windows.Forms.ListBox listBox1;

		/// <summary>
		/// Set before the panel is shown to preselect an entry; a name not in the list leaves no
		/// selection, because IndexOf returns -1.
		/// </summary>
		public string Selected
		{
			get;
			set;
		} = string.Empty;

		public TransmitManager()
		{
			InitializeComponent();
		}

		private void RefreshItems()
		{
			items = Application.ZendaliaApplication.Session.GetRecords("SELECT * FROM [Transmits] ORDER BY [Name]");
			listBox1.Items.Clear();
			foreach(DataRow row in items.Rows)
			{
				// Null names are still added, as a space, so list positions stay aligned with row
				// indexes.
				if (row.IsNull("Name"))
					listBox1.Items.Add(" ");
				else
					listBox1.Items.Add(row["Name"].ToString());
			}
			listBox1.SelectedIndex = listBox1.Items.IndexOf(Selected);
		}

		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if (listBox1.SelectedIndex < 0)
					Selected = string.Empty;
				else
					Selected = (string)listBox1.Items[listBox1.SelectedIndex];
			}
			catch (Exception ex)
			{
				SeltaTro.Forms.ErrorDialog.ShowException(ex);
			}

		}

		private void pictureBox4_Click(object sender, EventArgs e)
		{
			try
			{
				if (listBox1.SelectedIndex < 0)
				{
					SeltaTro.Forms.ErrorDialog.ShowError("Please select a transmit first.");
					return;
				}
				// Safe to index rows by list position because RefreshItems adds exactly one entry
				// per row, in order.
				var row = items.Rows[listBox1.SelectedIndex];
				using (var frm = new TransmitEditor())
				{
					frm.Caption = "Edit Transmit";
					frm.Transmit = row;
					if (SeltaTro.Forms.PopupDlg.ShowPanel(frm) == DialogResult.OK)
					{
						Application.ZendaliaApplication.Session.ApplyUpdates(items);
						RefreshItems();
					}
					else
						row.RejectChanges();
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
					SeltaTro.Forms.ErrorDialog.ShowError("Please select a transmit first.");
					return;
				}
				if (Forms.frmDialog.Instance.ShowMessage("Delete Transmit", "Permanently delete the selected transmit?", new string[] { "Yes", "No" }) == "No")
					return;
				// Delete only marks the row; ApplyUpdates writes the removal, then the list is
				// reloaded.
				items.Rows[listBox1.SelectedIndex].Delete();
				Application.ZendaliaApplication.Session.ApplyUpdates(items);
				RefreshItems();
			}
			catch (Exception ex)
			{
				SeltaTro.Forms.ErrorDialog.ShowException(ex);
			}
		}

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
				// The duplicate check is exact and case-sensitive against the names currently
				// listed.
				foreach (string name in listBox1.Items)
				{
					if (str == name)
					{
						SeltaTro.Forms.ErrorDialog.ShowError(string.Format("A transmit named '{0}' already exists", str));
						return;
					}
				}
				// NewRow stays detached until Rows.Add, so cancelling the editor discards it with
				// nothing to undo.
				var row = items.NewRow();
				row["Oid"] = Guid.NewGuid();
				row["Name"] = str;
				row["Port"] = Guid.Empty;
				row["Format"] = string.Empty;
				row["Mode"] = 0;
				row["Preamble"] = 0;
				row["Postamble"] = 3;
				using (var frm = new TransmitEditor())
				{
					frm.Caption = "Edit Transmit";
					frm.Transmit = row;
					if (SeltaTro.Forms.PopupDlg.ShowPanel(frm) == DialogResult.OK)
					{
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

		private void TransmitManager_OnShown()
		{
			RefreshItems();
		}

		DataTable items;
		/// <summary>
		/// Returns null when the user cancels.
		/// </summary>
		public static System.Data.DataRow ChooseTransmit(string Selected)
		{
			using (var frm = new TransmitManager())
			{
				frm.Caption = "Transmits";
				frm.Selected = Selected;
				if (SeltaTro.Forms.PopupDlg.ShowPanel(frm) == DialogResult.OK)
					return Application.ZendaliaApplication.Session.FindRecord("Transmits", "Name", frm.Selected);
			}
			return null;
		}

		protected override void Dispose(bool disposing)
		{
			// Frees designer components before the base panel disposes.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransmitManager));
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
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			// 
			// TransmitManager
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.FromArgb(48, 48, 48);
			this.Controls.Add(this.listBox1);
			this.Controls.Add(this.panel1);
			this.Name = "TransmitManager";
			this.Size = new System.Drawing.Size(498, 333);
			this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.TransmitManager_OnShown);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}

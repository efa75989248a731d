/*
 * Loads every Menu row ordered by Index into a grid and adds, edits or deletes items through side
 * buttons. RefreshItems replaces the items table after each action and computes nextId for the
 * next add. Add and edit hand a row to MenuEditor and write it back with ApplyUpdates only when
 * the editor returns OK. Delete asks for confirmation, then marks the row deleted and applies the
 * change at once.
 */
using System;
using System.Data;
using System.Windows.Forms;

using SeltaTro.Forms;
using SeltaTro.Template.Application;
using SeltaTro.Template.Forms;

namespace SeltaTro.Template.Admin
{
	/// <summary>
	/// Popup panel listing the application's main menu (the Menu rows) in the order the menu shows
	/// them. Each row is edited with MenuEditor; its Index sets the order.
	/// </summary>
	public class MenuManager : SeltaTro.Controls.PopupPanel
	{
		/// <summary>
		/// One past the highest Index seen at the last refresh; a new item takes this value so it
		/// sorts last.
		/// </summary>
		int nextId;
		/// <summary>
		/// The table from the last refresh. The grid binds to it, and each action resolves the
		/// grid's current row through its DefaultView.
		/// </summary>
		DataTable items;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.Panel panel1;
		/// <summary>
		/// imageBox1 adds, imageBox2 deletes and imageBox4 edits the selected item.
		/// </summary>
		private SeltaTro.Controls.ImageBox imageBox4;
		private SeltaTro.Controls.ImageBox imageBox3;
		private SeltaTro.Controls.ImageBox imageBox2;
		private SeltaTro.Controls.ImageBox imageBox1;

		public MenuManager()
		{
			InitializeComponent();
		}

		#region Event Handlers
		/// <summary>
		/// Add: the new item goes last and is enabled. It is saved only when the editor returns OK.
		/// </summary>
		private void imageBox1_Click(object sender, System.EventArgs e)
		{
			try
			{
				DataRow item = items.NewRow();
				item["Oid"] = Guid.NewGuid();
				item["Caption"] = string.Empty;
				item["Index"] = nextId;
				item["IsEnabled"] = true;

				using (MenuEditor editor = new MenuEditor())
				{
					editor.Caption = "Menu Item";
					editor.Item = item;

					if (PopupDlg.ShowPanel(editor) == DialogResult.OK)
					{
						// The new row joins the table only after OK, so a cancelled add is never
						// saved.
						items.Rows.Add(item);
						ZendaliaApplication.Session.ApplyUpdates(items);
					}
				}
				RefreshItems();
			}
			catch (Exception exception)
			{
				ErrorDialog.ShowException(exception);
			}
		}

		private void imageBox2_Click(object sender, System.EventArgs e)
		{
			try
			{
				// This returns when nothing is selected (-1) or when the index is past the loaded
				// rows.
				if (dataGrid1.CurrentRowIndex < 0 || dataGrid1.CurrentRowIndex >= items.Rows.Count) return;

				DataRow item = items.DefaultView[dataGrid1.CurrentRowIndex].Row;
				string message = string.Format("Permanently delete '{0}'?", item["Caption"]);
				// Only a "No" answer stops the delete.
				if (frmDialog.Instance.ShowMessage("Delete Menu Item", message, new string[] { "Yes", "No" }) == "No") return;

				// Delete only marks the row; ApplyUpdates writes the removal and the reload then
				// drops it from the grid.
				item.Delete();
				ZendaliaApplication.Session.ApplyUpdates(items);
				RefreshItems();
			}
			catch (Exception exception)
			{
				ErrorDialog.ShowException(exception);
			}
		}

		/// <summary>
		/// Edit: the editor writes into the row; the list is reloaded either way, so a cancelled
		/// edit is dropped.
		/// </summary>
		private void imageBox4_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (dataGrid1.CurrentRowIndex < 0 || dataGrid1.CurrentRowIndex >= items.Rows.Count) return;

				DataRow item = items.DefaultView[dataGrid1.CurrentRowIndex].Row;
				using (MenuEditor editor = new MenuEditor())
				{
					editor.Caption = "Menu Item";
					editor.Item = item;

					if (PopupDlg.ShowPanel(editor) == DialogResult.OK)
						ZendaliaApplication.Session.ApplyUpdates(items);
				}
				// The reload re-sorts by Index, so a changed Index moves the row in the grid.
				RefreshItems();
			}
			catch (Exception exception)
			{
				ErrorDialog.ShowException(exception);
			}
		}

		private void MenuManager_OnShown()
		{
			// The list is reloaded each time the panel is shown.
			RefreshItems();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Lists the items in menu order; nextId is one past the highest Index.
		/// </summary>
		private void RefreshItems()
		{
			items = ZendaliaApplication.Session.GetRecords("SELECT * FROM [Menu] ORDER BY [Index]");
			// Rows with a null Index are skipped. For example, Indexes 1, 4 and 7 give nextId 8,
			// while an empty table or only negative Indexes give 1.
			nextId = 0;
			foreach (DataRow item in items.Rows)
			{
				if (item.IsNull("Index")) continue;
				int index = Convert.ToInt32(item["Index"]);
				if (index > nextId) nextId = index;
			}
			nextId++;

			dataGrid1.DataSource = items;
			// Clearing first stops each refresh from stacking another Menu style.
			dataGrid1.TableStyles.Clear();
			DataGridTableStyle style = new DataGridTableStyle();
			// The style applies only while the loaded table is named Menu.
			style.MappingName = "Menu";
			DataGridTextBoxColumn column = new DataGridTextBoxColumn();
			column.HeaderText = "Index";
			column.MappingName = "Index";
			column.Width = 100;
			style.GridColumnStyles.Add(column);
			column = new DataGridTextBoxColumn();
			column.HeaderText = "Caption";
			column.MappingName = "Caption";
			// The Caption column takes the grid width less 150, so a 315-wide grid gives it 165.
			column.Width = dataGrid1.Width - 150;
			style.GridColumnStyles.Add(column);
			dataGrid1.TableStyles.Add(style);
		}
		#endregion

		#region Dispose Method
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MenuManager));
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
			this.dataGrid1.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
			this.dataGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGrid1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.dataGrid1.Location = new System.Drawing.Point(0, 0);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.Size = new System.Drawing.Size(315, 353);
			this.dataGrid1.TabIndex = 7;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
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
			this.imageBox4.Click += new System.EventHandler(this.imageBox4_Click);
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
			this.imageBox2.Click += new System.EventHandler(this.imageBox2_Click);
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
			this.imageBox1.Click += new System.EventHandler(this.imageBox1_Click);
			// 
			// MenuManager
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.dataGrid1);
			this.Controls.Add(this.panel1);
			this.Name = "MenuManager";
			this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.MenuManager_OnShown);
			this.Size = new System.Drawing.Size(409, 353);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}

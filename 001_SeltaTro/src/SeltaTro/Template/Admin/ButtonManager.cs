/*
 * Lists the item rows that belong to one step row in a grid, and lets the user add, edit and
 * delete them through a popup editor. Step must be set before the panel is shown, because every
 * refresh queries items by the step's Oid. Each handler changes a row of the shared items table,
 * commits it with ApplyUpdates, then calls RefreshItems. RefreshItems reloads the table,
 * recomputes nextId and rebuilds the grid's column styles. Exceptions in the handlers go to an
 * error dialog instead of propagating.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Diagnostics;

using SeltaTro;
using SeltaTro.Forms;
using SeltaTro.Template.Application;
using SeltaTro.Template.Forms;

namespace SeltaTro.Template.Admin
{
	public class ButtonManager : SeltaTro.Controls.PopupPanel
	{
		/// <summary>
		/// Parent row; its "Oid" filters the query and is copied into each new item's Step column.
		/// </summary>
		DataRow step;
		/// <summary>
		/// One more than the largest non-null Index in the last load: indexes 1, 4 and 2 give 5,
		/// and an empty table gives 1.
		/// </summary>
		int nextId;
		/// <summary>
		/// Replaced on every refresh, so rows taken from an earlier load no longer belong to the
		/// bound table.
		/// </summary>
		DataTable items;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.Panel panel1;
		private SeltaTro.Controls.ImageBox imageBox4;
		private SeltaTro.Controls.ImageBox imageBox3;
		private SeltaTro.Controls.ImageBox imageBox2;
		private SeltaTro.Controls.ImageBox imageBox1;

		#region Events
		#endregion

		#region Enumerations
		#endregion

		#region Interface
		#endregion

		#region Interface - Constructors / Destructor
		#endregion

		#region Interface - Properties
		public DataRow Step
		{
			get { return step; } 
			set { step = value; }
		}
		#endregion

		#region Interface - Methods
		#endregion

		#region Interface - Methods - Public
		#endregion

		#region Interface - Methods - Protected
		#endregion

		#region Interface - Methods - Private
		#endregion

		#region Methods
		#endregion

		#region Overrides - Constructors / Destructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public ButtonManager() : base()
		{
			//Initialize components.
			InitializeComponent();
		}
		#endregion

		#region Overrides - Properties
		#endregion

		#region Overrides - Methods
		#endregion

		#region Overrides - Methods - Public
		#endregion

		#region Overrides - Methods - Private
		#endregion

		#region Event Handlers
		private void imageBox1_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The new row gets a fresh Oid, the step link, an empty caption, a new sequence
				// guid and the next index. It is added to the table only on OK, so a cancel leaves
				// nothing to undo.
				DataRow item = items.NewRow();
				int index = nextId;
				Guid sequence = Guid.NewGuid();
				item["Oid"] = Guid.NewGuid();
				item["Step"] = step["Oid"];
				item["Caption"] = string.Empty;
				item["Sequence"] = sequence;
				item["Index"] = index;
				Trace.WriteLine(sequence.ToString());

				using(ButtonEditor editor = new ButtonEditor())
				{
					editor.Caption = "Button";
					editor.Item = item;

					if(PopupDlg.ShowPanel(editor) == DialogResult.OK)
					{
						// The Sequences row is inserted before the item is saved, holding the same
						// guid that goes into the item's Sequence column.
						ZendaliaApplication.Session.ExecSQL("INSERT INTO [Sequences] (Oid) VALUES (@Param1)", sequence);
						items.Rows.Add(item);
						ZendaliaApplication.Session.ApplyUpdates(items);
						RefreshItems();
					}
				}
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
				DataRow item;
				int index;
				string message;

				// Does nothing when no grid row is selected or the table is empty.
				if(dataGrid1.CurrentRowIndex < 0 || dataGrid1.CurrentRowIndex >= items.Rows.Count || items.Rows.Count < 1) return;

				item = items.DefaultView[dataGrid1.CurrentRowIndex].Row;
				index = Convert.ToInt32(item["Index"]);
				message = string.Format("Permanently delete button {0}?", index);
				// Any answer other than "No" goes on to delete.
				if(frmDialog.Instance.ShowMessage("Delete Button", message, new string[] { "Yes", "No" }) == "No") return;

				// Delete only marks the row; ApplyUpdates sends the removal, and the refresh
				// reloads without it.
				item.Delete();
				ZendaliaApplication.Session.ApplyUpdates(items);
				RefreshItems();
			}
			catch (Exception exception)
			{
				ErrorDialog.ShowException(exception);
			}
		}

		private void imageBox4_Click(object sender, System.EventArgs e)
		{
			try
			{
				int index;
				DataRow item;

				if(dataGrid1.CurrentRowIndex < 0 || dataGrid1.CurrentRowIndex >= items.Rows.Count) return;

				// Grid rows line up with items.DefaultView, which the grid sorts when it is bound to
				// this table.
				index = dataGrid1.CurrentRowIndex;
				item = items.DefaultView[index].Row;

				using(ButtonEditor editor = new ButtonEditor())
				{
					editor.Caption = "Button";
					editor.Item = item;

					// On cancel, RejectChanges undoes the editor's edits so the in-memory row
					// again matches what was loaded.
					if(PopupDlg.ShowPanel(editor) == DialogResult.OK)
					{
						//Commit the changes.
						ZendaliaApplication.Session.ApplyUpdates(items);
						RefreshItems();
					}
					else
						item.RejectChanges();
				}
			}
			catch (Exception exception)
			{
				ErrorDialog.ShowException(exception);
			}
		}

		/// <summary>
		/// Wired to OnShown, so the grid fills each time the popup appears.
		/// </summary>
		private void ButtonManager_OnShown()
		{
			RefreshItems();
		}
		#endregion

		#region Private Methods
		private void RefreshItems()
		{
			items = ZendaliaApplication.Session.GetRecords("SELECT * FROM [Items] WHERE [Step]=@Param1 ORDER BY [Index]", step["Oid"]);
			nextId = 0;

			foreach(DataRow item in items.Rows)
			{
				// Rows with a null Index are skipped and do not affect nextId.
				if(item.IsNull("Index")) continue;
				int index = Convert.ToInt32(item["Index"]);
				if(index > nextId) nextId = index;
			}

			nextId++;
			dataGrid1.DataSource = items;
			dataGrid1.TableStyles.Clear();
			DataGridTableStyle style = new DataGridTableStyle();
			// The style applies only if this matches the TableName of the table the query returns.
			style.MappingName = "Items";
			DataGridTextBoxColumn column = new DataGridTextBoxColumn();
			column.HeaderText = "Index";
			column.MappingName = "Index";
			column.Width = 100;
			style.GridColumnStyles.Add(column);
			column = new DataGridTextBoxColumn();
			column.HeaderText = "Caption";
			column.MappingName = "Caption";
			// The caption column takes the grid width less 150: with the 315-pixel designer width
			// it is 165.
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
			// Designer components are released only on an explicit dispose, not from a finalizer.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ButtonManager));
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
			// ButtonManager
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.dataGrid1);
			this.Controls.Add(this.panel1);
			this.Name = "ButtonManager";
			this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.ButtonManager_OnShown);
			this.Size = new System.Drawing.Size(409, 353);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}

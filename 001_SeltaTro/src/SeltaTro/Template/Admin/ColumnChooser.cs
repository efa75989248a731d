/*
 * Lets the user pick and order the columns of one step. When shown, the right list is filled from
 * the step's stored items and the left list from every step variable not already picked. Four
 * image buttons move an entry right (asking for a caption) or back left, or shift it up or down.
 * Captions maps each picked name to its display text and is kept in step with the right list by
 * those handlers. Step must be set before the panel is shown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SeltaTro.Forms;
using SeltaTro.Template.Application;
using SeltaTro.Template.Forms;

namespace SeltaTro.Template.Admin
{
	public class ColumnChooser : SeltaTro.Controls.PopupPanel
	{
		/// <summary>
		/// Keys are the picked column names and values are their display text; entries are added
		/// and removed together with listBox2 items.
		/// </summary>
		public Dictionary<string, string> Captions
		{
			get { return _Captions;  }
		}

		/// <summary>
		/// Builds a new list on each read, so callers get a snapshot of the right list in
		/// top-to-bottom order.
		/// </summary>
		public List<string> Selected
		{
			get
			{
				List<string> retval = new List<string>();
				foreach (string str in listBox2.Items)
				{
					retval.Add(str);
				}
				return retval;
			}
		}

		public Guid Step { get; set; }

		private Dictionary<string, string> _Captions =
			new Dictionary<string, string>();

		public ColumnChooser()
		{
			InitializeComponent();
		}

		private void ColumnChooser_OnShown()
		{
			DataTable variables = ZendaliaApplication.Session.GetRecords(
				"SELECT DISTINCT [Variable] FROM [Steps]");
			// The step's items come back sorted by Index, so the right list opens in that saved
			// order.
			DataTable items = ZendaliaApplication.Session.GetRecords(
				"SELECT [Caption],[Value] FROM [Items] WHERE [Step]=@Param1 ORDER BY [Index]", Step);
			foreach (DataRow dr in items.Rows)
			{
				if (!dr.IsNull("Caption"))
				{
					// Captions are uppercased before the ISACTIVE and empty checks, so any
					// spelling of ISACTIVE is dropped; a null Value falls back to the caption
					// itself as display text.
					string caption = dr["Caption"].ToString().ToUpper();
					if ((caption != "ISACTIVE") && !string.IsNullOrEmpty(caption))
					{
						listBox2.Items.Add(caption);
						if (dr.IsNull("Value"))
							Captions.Add(caption, caption);
						else
							Captions.Add(caption, dr["Value"].ToString());
					}
				}
			}
			foreach (DataRow dr in variables.Rows)
			{
				if (!dr.IsNull("Variable"))
				{
					string variable = dr["Variable"].ToString();
					// Variables are compared as stored, so one is kept out of the left list only
					// when it equals an uppercased caption already on the right.
					if ((variable != "ISACTIVE") && !string.IsNullOrEmpty(variable) &&
						(listBox2.Items.IndexOf(variable) < 0))
					{
						listBox1.Items.Add(variable);
					}
				}
			}
		}

		private void ColumnChooser_Resize(object sender, EventArgs e)
		{
			// panel2 holds the buttons, panel1 gets half of what remains and panel3 fills the
			// rest, e.g. 635 - 80 = 555 gives panel1 277 and panel3 278.
			int panelWidth = this.Width - panel2.Width;
			panel1.Width = panelWidth / 2;
		}

		private void imageBox4_Click(object sender, EventArgs e)
		{
			try
			{
				if (listBox2.SelectedIndex < 0)
					return;
				string caption = (string)listBox2.Items[listBox2.SelectedIndex];
				listBox2.Items.Remove(caption);
				listBox1.Items.Add(caption);
				if (Captions.ContainsKey(caption))
					Captions.Remove(caption);
			}
			catch (Exception ex)
			{
				ErrorDialog.ShowException(ex);
			}
		}

		private void imageBox3_Click(object sender, EventArgs e)
		{
			try
			{
				// Needs a row below the selection, so index + 2 is at most Count and stays a valid
				// insert position.
				if ((listBox2.SelectedIndex >= 0) && (listBox2.SelectedIndex < listBox2.Items.Count - 1))
				{
					int index = listBox2.SelectedIndex;
					// Copies the item two slots down, selects the copy, then removes the original,
					// e.g. [A,B,C] with A selected becomes [B,A,C] with A at index 1.
					listBox2.Items.Insert(index + 2, listBox2.Items[index]);
					listBox2.SelectedIndex = index + 2;
					listBox2.Items.RemoveAt(index);
				}
			}
			catch (Exception ex)
			{
				ErrorDialog.ShowException(ex);
			}
		}

		private void imageBox2_Click(object sender, EventArgs e)
		{
			try
			{
				if (listBox2.SelectedIndex > 0)
				{
					// The insert pushes the selection one row lower, so subtracting two selects
					// the new copy and adding two finds the original, e.g. [A,B,C] with C selected
					// becomes [A,C,B].
					listBox2.Items.Insert(listBox2.SelectedIndex - 1, listBox2.Items[listBox2.SelectedIndex]);
					listBox2.SelectedIndex -= 2;
					listBox2.Items.RemoveAt(listBox2.SelectedIndex + 2);
				}
			}
			catch (Exception ex)
			{
				ErrorDialog.ShowException(ex);
			}
		}

		private void imageBox1_Click(object sender, EventArgs e)
		{
			try
			{
				if (listBox1.SelectedIndex < 0)
					return;
				string name = (string)listBox1.Items[listBox1.SelectedIndex];
				listBox1.Items.Remove(name);
				listBox2.Items.Add(name);
				string value = name;
				// The prompt starts from the variable name, and whatever value holds afterwards is
				// stored as its caption.
				frmDialog.Instance.GetStringValue("Caption", ref value);
				Captions.Add(name, value);
			}
			catch (Exception ex)
			{
				ErrorDialog.ShowException(ex);
			}
		}

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.ListBox listBox2;
		private System.Windows.Forms.Panel panel2;
		private SeltaTro.Controls.ImageBox imageBox4;
		private SeltaTro.Controls.ImageBox imageBox3;
		private SeltaTro.Controls.ImageBox imageBox2;
		private SeltaTro.Controls.ImageBox imageBox1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ListBox listBox1;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColumnChooser));
			this.panel3 = new System.Windows.Forms.Panel();
			this.listBox2 = new System.Windows.Forms.ListBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.imageBox4 = new SeltaTro.Controls.ImageBox();
			this.imageBox3 = new SeltaTro.Controls.ImageBox();
			this.imageBox2 = new SeltaTro.Controls.ImageBox();
			this.imageBox1 = new SeltaTro.Controls.ImageBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.panel3.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
			this.panel3.Controls.Add(this.listBox2);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel3.Location = new System.Drawing.Point(330, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(305, 428);
			// 
			// listBox2
			// 
			this.listBox2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBox2.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Bold);
			this.listBox2.Location = new System.Drawing.Point(0, 0);
			this.listBox2.Name = "listBox2";
			this.listBox2.Size = new System.Drawing.Size(305, 422);
			this.listBox2.TabIndex = 2;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
			this.panel2.Controls.Add(this.imageBox4);
			this.panel2.Controls.Add(this.imageBox3);
			this.panel2.Controls.Add(this.imageBox2);
			this.panel2.Controls.Add(this.imageBox1);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel2.Location = new System.Drawing.Point(250, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(80, 428);
			// 
			// imageBox4
			// 
			this.imageBox4.BackColor = System.Drawing.Color.Transparent;
			this.imageBox4.BorderColor = System.Drawing.Color.Black;
			this.imageBox4.Image = ((System.Drawing.Image)(resources.GetObject("imageBox4.Image")));
			this.imageBox4.ImageName = null;
			this.imageBox4.Location = new System.Drawing.Point(6, 248);
			this.imageBox4.Name = "imageBox4";
			this.imageBox4.Size = new System.Drawing.Size(64, 64);
			this.imageBox4.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Center;
			this.imageBox4.TabIndex = 17;
			this.imageBox4.Text = "imageBox4";
			this.imageBox4.Click += new System.EventHandler(this.imageBox4_Click);
			// 
			// imageBox3
			// 
			this.imageBox3.BackColor = System.Drawing.Color.Transparent;
			this.imageBox3.BorderColor = System.Drawing.Color.Black;
			this.imageBox3.Image = ((System.Drawing.Image)(resources.GetObject("imageBox3.Image")));
			this.imageBox3.ImageName = null;
			this.imageBox3.Location = new System.Drawing.Point(6, 170);
			this.imageBox3.Name = "imageBox3";
			this.imageBox3.Size = new System.Drawing.Size(64, 64);
			this.imageBox3.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Center;
			this.imageBox3.TabIndex = 16;
			this.imageBox3.Text = "imageBox3";
			this.imageBox3.Click += new System.EventHandler(this.imageBox3_Click);
			// 
			// imageBox2
			// 
			this.imageBox2.BackColor = System.Drawing.Color.Transparent;
			this.imageBox2.BorderColor = System.Drawing.Color.Black;
			this.imageBox2.Image = ((System.Drawing.Image)(resources.GetObject("imageBox2.Image")));
			this.imageBox2.ImageName = null;
			this.imageBox2.Location = new System.Drawing.Point(6, 92);
			this.imageBox2.Name = "imageBox2";
			this.imageBox2.Size = new System.Drawing.Size(64, 64);
			this.imageBox2.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Center;
			this.imageBox2.TabIndex = 15;
			this.imageBox2.Text = "imageBox2";
			this.imageBox2.Click += new System.EventHandler(this.imageBox2_Click);
			// 
			// imageBox1
			// 
			this.imageBox1.BackColor = System.Drawing.Color.Transparent;
			this.imageBox1.BorderColor = System.Drawing.Color.Black;
			this.imageBox1.Image = ((System.Drawing.Image)(resources.GetObject("imageBox1.Image")));
			this.imageBox1.ImageName = null;
			this.imageBox1.Location = new System.Drawing.Point(8, 14);
			this.imageBox1.Name = "imageBox1";
			this.imageBox1.Size = new System.Drawing.Size(64, 64);
			this.imageBox1.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Center;
			this.imageBox1.TabIndex = 14;
			this.imageBox1.Text = "imageBox1";
			this.imageBox1.Click += new System.EventHandler(this.imageBox1_Click);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
			this.panel1.Controls.Add(this.listBox1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(250, 428);
			// 
			// listBox1
			// 
			this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBox1.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Bold);
			this.listBox1.Location = new System.Drawing.Point(0, 0);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(250, 422);
			this.listBox1.TabIndex = 1;
			// 
			// ColumnChooser
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Name = "ColumnChooser";
			this.Size = new System.Drawing.Size(635, 428);
			this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.ColumnChooser_OnShown);
			this.Resize += new System.EventHandler(this.ColumnChooser_Resize);
			this.panel3.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
	}
}

/*
 * Edits one column's name, data type code and size, each shown as the text of a button that opens
 * a frmDialog prompt when clicked. The ColumnName, DataType and DataSize setters store the value
 * and refresh the matching button, and ColumnName also copies it into Caption. The type gallery
 * reads from DataTypes, which the OnShown handler fills with the same codes 0 to 6 that the
 * DataType setter turns into names, so the two lists must stay in step.
 */
using System;
using System.Data;
using SeltaTro.Forms;
using SeltaTro.Template.Forms;

namespace SeltaTro.Template.Admin
{
	public class ColumnEditor : SeltaTro.Controls.PopupPanel
	{
		public Guid ColumnId { get; set; }

		public string ColumnName
		{
			get
			{
				return this.button3.Text;
			}
			set
			{
				this.button3.Text = value;
				Caption = value;
			}
		}

		private int _DataType;
		public int DataType
		{
			get
			{
				return _DataType;
			}
			set
			{
				_DataType = value;
				// Codes outside 0 to 6 are still stored but shown as Unknown.
				switch (value)
				{
					case 0:
						this.button1.Text = "String";
						break;
					case 1:
						this.button1.Text = "Guid";
						break;
					case 2:
						this.button1.Text = "Boolean";
						break;
					case 3:
						this.button1.Text = "Int";
						break;
					case 4:
						this.button1.Text = "Double";
						break;
					case 5:
						this.button1.Text = "DateTime";
						break;
					case 6:
						this.button1.Text = "Image";
						break;
					default:
						this.button1.Text = "Unknown";
						break;
				}
			}
		}

		private int _DataSize;
		public int DataSize
		{
			get
			{
				return _DataSize;
			}
			set
			{
				_DataSize = value;
				this.button2.Text = value.ToString();
			}
		}

		/// <summary>
		/// Stays empty until ColumnEditor_OnShown runs, so the gallery has nothing to list before
		/// the panel is shown.
		/// </summary>
		private DataTable DataTypes = new DataTable();

		public ColumnEditor()
		{
			InitializeComponent();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			try
			{
				object value = frmDialog.Instance.ShowGallery(DataTypes, "Data Type", "Caption", "Value");
				// When the gallery returns nothing, the current type is left as it is.
				if (value == null)
					return;
				// The gallery returns the Value column of the chosen row, e.g. picking Double
				// yields 4.
				DataType = Convert.ToInt32(value);
			}
			catch (Exception ex)
			{
				ErrorDialog.ShowException(ex);
			}
		}

		private void button3_Click(object sender, EventArgs e)
		{
			try
			{
				string value = this.ColumnName;
				// The name changes only when the dialog ends with OK; the setter then updates both
				// the button and Caption.
				if (frmDialog.Instance.GetStringValue("Column Name", ref value) == System.Windows.Forms.DialogResult.OK)
				{
					this.ColumnName = value;
				}
			}
			catch (Exception ex)
			{
				ErrorDialog.ShowException(ex);
			}
		}

		private void button2_Click(object sender, EventArgs e)
		{
			double value = this.DataSize;
			if (frmDialog.Instance.GetNumericValue("String Length", ref value) == System.Windows.Forms.DialogResult.OK)
			{
				// The cast truncates toward zero, so 12.7 becomes 12.
				this.DataSize = (int)value;
			}
		}

		private void ColumnEditor_OnShown()
		{
			// Each row pairs the name the gallery shows with the code the DataType setter expects.
			DataTypes.Columns.Add("Caption", typeof(string));
			DataTypes.Columns.Add("Value", typeof(int));
			DataTypes.Rows.Add("String", 0);
			DataTypes.Rows.Add("Guid", 1);
			DataTypes.Rows.Add("Boolean", 2);
			DataTypes.Rows.Add("Int", 3);
			DataTypes.Rows.Add("Double", 4);
			DataTypes.Rows.Add("DateTime", 5);
			DataTypes.Rows.Add("Image", 6);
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

		private SeltaTro.Controls.Label3D label3D1;
		private System.Windows.Forms.Button button1;
		private SeltaTro.Controls.Label3D label3D3;
		private System.Windows.Forms.Button button3;
		private SeltaTro.Controls.Label3D label3D2;
		private System.Windows.Forms.Button button2;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label3D1 = new SeltaTro.Controls.Label3D();
			this.button1 = new System.Windows.Forms.Button();
			this.label3D3 = new SeltaTro.Controls.Label3D();
			this.button3 = new System.Windows.Forms.Button();
			this.label3D2 = new SeltaTro.Controls.Label3D();
			this.button2 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label3D1
			// 
			this.label3D1.BackColor = System.Drawing.Color.Transparent;
			this.label3D1.BorderColor = System.Drawing.Color.Black;
			this.label3D1.BorderWidth = 0;
			this.label3D1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D1.ForeColor = System.Drawing.Color.Black;
			this.label3D1.HighlightColor = System.Drawing.Color.White;
			this.label3D1.Location = new System.Drawing.Point(3, 85);
			this.label3D1.Name = "label3D1";
			this.label3D1.Offset = 2;
			this.label3D1.Rotation = 0;
			this.label3D1.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D1.Size = new System.Drawing.Size(177, 30);
			this.label3D1.TabIndex = 22;
			this.label3D1.Text = "Data Type";
			this.label3D1.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
			this.label3D1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
			// 
			// button1
			// 
			this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.button1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.button1.Location = new System.Drawing.Point(3, 119);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(491, 42);
			this.button1.TabIndex = 21;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// label3D3
			// 
			this.label3D3.BackColor = System.Drawing.Color.Transparent;
			this.label3D3.BorderColor = System.Drawing.Color.Black;
			this.label3D3.BorderWidth = 0;
			this.label3D3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D3.ForeColor = System.Drawing.Color.Black;
			this.label3D3.HighlightColor = System.Drawing.Color.White;
			this.label3D3.Location = new System.Drawing.Point(3, 3);
			this.label3D3.Name = "label3D3";
			this.label3D3.Offset = 2;
			this.label3D3.Rotation = 0;
			this.label3D3.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D3.Size = new System.Drawing.Size(101, 30);
			this.label3D3.TabIndex = 20;
			this.label3D3.Text = "Name";
			this.label3D3.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
			this.label3D3.TextStyle = SeltaTro.Controls.TextStyle.Flat;
			// 
			// button3
			// 
			this.button3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.button3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.button3.Location = new System.Drawing.Point(3, 37);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(491, 42);
			this.button3.TabIndex = 19;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// label3D2
			// 
			this.label3D2.BackColor = System.Drawing.Color.Transparent;
			this.label3D2.BorderColor = System.Drawing.Color.Black;
			this.label3D2.BorderWidth = 0;
			this.label3D2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D2.ForeColor = System.Drawing.Color.Black;
			this.label3D2.HighlightColor = System.Drawing.Color.White;
			this.label3D2.Location = new System.Drawing.Point(3, 164);
			this.label3D2.Name = "label3D2";
			this.label3D2.Offset = 2;
			this.label3D2.Rotation = 0;
			this.label3D2.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D2.Size = new System.Drawing.Size(147, 30);
			this.label3D2.TabIndex = 24;
			this.label3D2.Text = "String Length";
			this.label3D2.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
			this.label3D2.TextStyle = SeltaTro.Controls.TextStyle.Flat;
			// 
			// button2
			// 
			this.button2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.button2.Location = new System.Drawing.Point(3, 198);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(147, 42);
			this.button2.TabIndex = 23;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// ColumnEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label3D2);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.label3D1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label3D3);
			this.Controls.Add(this.button3);
			this.Name = "ColumnEditor";
			this.Size = new System.Drawing.Size(497, 405);
			this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.ColumnEditor_OnShown);
			this.ResumeLayout(false);
		}

		#endregion
	}
}

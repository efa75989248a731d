using System.Windows.Forms;

namespace SeltaTro.Forms
{
	public class BaseForm : Form
	{
		/// <summary>
		/// This only forwards to Form.Visible. Access through a Form reference reaches the base
		/// property directly with the same result.
		/// </summary>
		public new bool Visible
		{
			get { return base.Visible; }
			set { base.Visible = value; }
		}

		private System.ComponentModel.IContainer components = null;

		public BaseForm()
		{
			InitializeComponent();
		}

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

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// BaseForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(638, 455);
			this.Name = "BaseForm";
			this.Text = "BaseForm";
			this.ResumeLayout(false);
		}
		#endregion
	}
}

/*
 * Base dialog that centres itself on the primary screen when it loads in Normal window state
 * outside the designer. It raises OnShown just before Show or ShowDialog. Show and ShowDialog hide
 * the Form methods with new rather than overriding them, so calls made through a plain Form
 * reference do not raise OnShown.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using SeltaTro.Controls;

namespace SeltaTro.Forms
{
	public class BaseDialog : BaseForm
	{
		private System.ComponentModel.IContainer components = null;

		public BaseDialog()
		{
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (this.WindowState == System.Windows.Forms.FormWindowState.Normal && !ControlExtension.IsDesignMode(this))
			{
				// Uses the full screen bounds. Example: on a 1024x768 screen a 640x480 form gets
				// Left 512-320=192 and Top 384-240=144.
				int width = Screen.PrimaryScreen.Bounds.Width / 2;
				int height = Screen.PrimaryScreen.Bounds.Height / 2;
				Left = width - Width / 2;
				Top = height - Height / 2;

				Trace.WriteLine(String.Format("{0}, {1}", Left, Top));
			}
		}

		public delegate void OnShownEventHandler(object sender);
		public event OnShownEventHandler OnShown;

		public new void Show()
		{
			DoShown();
			base.Show();
		}

		public new DialogResult ShowDialog()
		{
			DoShown();
			return base.ShowDialog();
		}

		/// <summary>
		/// Runs synchronously before the window appears. It is virtual so subclasses can replace
		/// it.
		/// </summary>
		protected virtual void DoShown()
		{
			if (OnShown != null)
			{
				OnShown(this);
			}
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
			// BaseDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(638, 455);
			this.ControlBox = false;
			this.Name = "BaseDialog";
			this.Text = "BaseDialog";
			this.ResumeLayout(false);
		}
		#endregion
	}
}

/*
 * Shows error messages in one shared, maximised, modal form from any thread. ShowError marshals
 * itself onto the UI thread and then fills the message label and shows the form modally.
 * ShowException overloads trace the full exception but display only its message. One image button
 * closes the dialog, and the other mails the displayed text through ScaleManager, ignoring any
 * failure.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using SeltaTro.Garvevo;

namespace SeltaTro.Forms
{
	public class ErrorDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel3;
		private SeltaTro.Controls.Label3D label3D2;
		private SeltaTro.Controls.Label3D label3D1;
		private SeltaTro.Controls.ImageBox imageBox1;
		private SeltaTro.Controls.ImageBox imageBox3;
		private SeltaTro.Controls.ImageBox imageBox2;

		/// <summary>
		/// Created once, on whichever thread first touches the class, and reused for every error.
		/// </summary>
		private static ErrorDialog dialog = new ErrorDialog();
		
		public ErrorDialog()
		{
			InitializeComponent();
			label3D1.Text = "We've encountered a problem and were unable to complete the requested action.";
		}

		private delegate void ShowErrorDelegate(string Msg);
		public static void ShowError(string Msg)
		{
			// Before the dialog has a handle its InvokeRequired reports false even off the UI
			// thread, so the first open form is used to detect and marshal a cross-thread call.
			if (!dialog.IsHandleCreated && Application.OpenForms.Count > 0 && Application.OpenForms[0].InvokeRequired)
			{
				Application.OpenForms[0].Invoke(new ShowErrorDelegate(ShowError), new object[] { Msg });
			}
			else if (dialog.InvokeRequired)
			{
				dialog.Invoke(new ShowErrorDelegate(ShowError), new object[] { Msg });
			}
			else
			{
				Trace.WriteLine(Msg);
				try
				{
					dialog.Refresh();
					dialog.label3D2.Text = Msg;
					// Blocks until the OK image sets DialogResult.
					dialog.ShowDialog();
				}
				catch (Exception e)
				{
					Trace.WriteLine(e.ToString());
				}
			}
		}

		public static void ShowException(string message, Exception ex)
		{
			Trace.WriteLine(ex.ToString());
			ShowError(String.Format("{0}\r\n{1}", message, ex.Message));
		}

		public static void ShowException(Exception ex)
		{
			Trace.WriteLine(ex.ToString());
			ShowError(ex.Message);
		}

		private void imageButton1_Click(object sender, EventArgs e)
		{
			// Setting DialogResult closes the modal dialog and returns from ShowDialog.
			DialogResult = DialogResult.OK;
		}

		private void imageButton2_Click(object sender, EventArgs e)
		{
			try
			{
				ScaleManager.SendMail("support@vendor.example", "Automated Diade Error Message",
								label3D2.Text, null);
			}
			catch { }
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorDialog));
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.label3D2 = new SeltaTro.Controls.Label3D();
			this.panel3 = new System.Windows.Forms.Panel();
			this.label3D1 = new SeltaTro.Controls.Label3D();
			this.imageBox1 = new SeltaTro.Controls.ImageBox();
			this.imageBox3 = new SeltaTro.Controls.ImageBox();
			this.imageBox2 = new SeltaTro.Controls.ImageBox();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
			this.panel1.Controls.Add(this.imageBox3);
			this.panel1.Controls.Add(this.imageBox2);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Location = new System.Drawing.Point(555, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(85, 480);
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
			this.panel2.Controls.Add(this.label3D2);
			this.panel2.Controls.Add(this.panel3);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(555, 480);
			// 
			// label3D2
			// 
			this.label3D2.BackColor = System.Drawing.Color.White;
			this.label3D2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label3D2.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
			this.label3D2.Location = new System.Drawing.Point(0, 128);
			this.label3D2.Name = "label3D2";
			this.label3D2.Size = new System.Drawing.Size(555, 352);
			this.label3D2.TabIndex = 1;
			this.label3D2.TextPosition = SeltaTro.Controls.TextAlignment.TopLeft;
			this.label3D2.TextStyle = SeltaTro.Controls.TextStyle.Flat;
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
			this.panel3.Controls.Add(this.label3D1);
			this.panel3.Controls.Add(this.imageBox1);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel3.Location = new System.Drawing.Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(555, 128);
			// 
			// label3D1
			// 
			this.label3D1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
			this.label3D1.BorderColor = System.Drawing.Color.Black;
			this.label3D1.BorderWidth = 0;
			this.label3D1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label3D1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D1.ForeColor = System.Drawing.Color.Transparent;
			this.label3D1.HighlightColor = System.Drawing.Color.Transparent;
			this.label3D1.Location = new System.Drawing.Point(128, 0);
			this.label3D1.Name = "label3D1";
			this.label3D1.Offset = 1;
			this.label3D1.Rotation = 0;
			this.label3D1.ShadowColor = System.Drawing.Color.DimGray;
			this.label3D1.Size = new System.Drawing.Size(427, 128);
			this.label3D1.TabIndex = 1;
			this.label3D1.Text = "Stop!";
			this.label3D1.TextPosition = SeltaTro.Controls.TextAlignment.TopLeft;
			this.label3D1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
			// 
			// imageBox1
			// 
			this.imageBox1.BackColor = System.Drawing.Color.Transparent;
			this.imageBox1.BorderColor = System.Drawing.Color.Black;
			this.imageBox1.Dock = System.Windows.Forms.DockStyle.Left;
			this.imageBox1.Image = ((System.Drawing.Image)(resources.GetObject("imageBox1.Image")));
			this.imageBox1.ImageName = null;
			this.imageBox1.Location = new System.Drawing.Point(0, 0);
			this.imageBox1.Name = "imageBox1";
			this.imageBox1.Size = new System.Drawing.Size(128, 128);
			this.imageBox1.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Center;
			this.imageBox1.TabIndex = 0;
			this.imageBox1.Text = "imageBox1";
			// 
			// imageBox3
			// 
			this.imageBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
			this.imageBox3.BackColor = System.Drawing.Color.Transparent;
			this.imageBox3.BorderColor = System.Drawing.Color.Black;
			this.imageBox3.Image = ((System.Drawing.Image)(resources.GetObject("imageBox3.Image")));
			this.imageBox3.ImageName = null;
			this.imageBox3.Location = new System.Drawing.Point(6, 405);
			this.imageBox3.Name = "imageBox3";
			this.imageBox3.Size = new System.Drawing.Size(72, 72);
			this.imageBox3.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
			this.imageBox3.TabIndex = 3;
			this.imageBox3.Text = "imageBox3";
			this.imageBox3.Click += new System.EventHandler(this.imageButton2_Click);
			// 
			// imageBox2
			// 
			this.imageBox2.BackColor = System.Drawing.Color.Transparent;
			this.imageBox2.BorderColor = System.Drawing.Color.Black;
			this.imageBox2.Image = ((System.Drawing.Image)(resources.GetObject("imageBox2.Image")));
			this.imageBox2.ImageName = null;
			this.imageBox2.Location = new System.Drawing.Point(6, 21);
			this.imageBox2.Name = "imageBox2";
			this.imageBox2.Size = new System.Drawing.Size(72, 72);
			this.imageBox2.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
			this.imageBox2.TabIndex = 2;
			this.imageBox2.Text = "imageBox2";
			this.imageBox2.Click += new System.EventHandler(this.imageButton1_Click);
			// 
			// ErrorDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.ControlBox = false;
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "ErrorDialog";
			this.Text = "ErrorDialog";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}

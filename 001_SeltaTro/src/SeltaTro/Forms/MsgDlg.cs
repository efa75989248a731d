/*
 * Shows a large, top-most, maximised message over the screen through one shared instance.
 * ShowMessage and HideMessage marshal to the UI thread with Invoke and always act on the shared
 * instance, whichever instance they are called on. Closing is cancelled and turned into Hide, so
 * the shared form stays usable. Holding a press on the text for the 5000 ms timer interval hides
 * it, while releasing earlier stops the timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SeltaTro.Controls;

namespace SeltaTro.Forms
{
	public class MsgDlg : System.Windows.Forms.Form
	{
		private static MsgDlg _Instance = new MsgDlg();
		public static MsgDlg Instance
		{
			get { return _Instance; }
		}

		public delegate void ShowMessageHandler(string Msg);
		public delegate void HideMessageHandler();

		private string _Caption;
		public string Caption
		{
			get { return this._Caption; }
			// Also writes the label, though ShowMessage writes the label directly and leaves this
			// field unchanged.
			set
			{
				this._Caption = value;
				label3D1.Text = value;
			}
		}

		System.ComponentModel.IContainer components = null;
		private Label3D label3D1;
		private System.Windows.Forms.Timer timer1;

		public MsgDlg()
		{
			InitializeComponent();
		}

		private void label3D1_MouseDown(object sender, MouseEventArgs e)
		{
			timer1.Enabled = true;
		}

		private void label3D1_MouseUp(object sender, MouseEventArgs e)
		{
			timer1.Enabled = false;
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			try
			{
				// Disabled first so the hide fires only once per press.
				timer1.Enabled = false;
				this.Hide();
			}
			catch { }
		}

		private void MsgDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling keeps the shared instance from being disposed, so later ShowMessage calls
			// still work.
			e.Cancel = true;
			this.Hide();
		}

		public void ShowMessage(string Msg)
		{
			try
			{
				if (this.InvokeRequired)
				{
					this.Invoke(new ShowMessageHandler(ShowMessage), new object[] { Msg });
				}
				else
				{
					_Instance.label3D1.Text = Msg;
					// Non-modal, so the caller returns at once while the message stays up.
					_Instance.Show();
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.ToString());
			}
		}

		public void HideMessage()
		{
			try
			{
				if (this.InvokeRequired)
				{
					this.Invoke(new HideMessageHandler(HideMessage));
				}
				else
				{
					_Instance.Hide();
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.ToString());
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
			this.label3D1 = new SeltaTro.Controls.Label3D();
			this.timer1 = new System.Windows.Forms.Timer();
			this.SuspendLayout();
			// 
			// label3D1
			// 
			this.label3D1.BackColor = System.Drawing.Color.Transparent;
			this.label3D1.BorderColor = System.Drawing.Color.Black;
			this.label3D1.BorderWidth = 0;
			this.label3D1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label3D1.Font = new System.Drawing.Font("Arial", 48F, System.Drawing.FontStyle.Regular);
			this.label3D1.ForeColor = System.Drawing.Color.Black;
			this.label3D1.HighlightColor = System.Drawing.Color.White;
			this.label3D1.Location = new System.Drawing.Point(0, 0);
			this.label3D1.Name = "label3D1";
			this.label3D1.Offset = 1;
			this.label3D1.Rotation = 0;
			this.label3D1.ShadowColor = System.Drawing.Color.DimGray;
			this.label3D1.Size = new System.Drawing.Size(640, 480);
			this.label3D1.TabIndex = 0;
			this.label3D1.Text = "label3D1";
			this.label3D1.TextPosition = SeltaTro.Controls.TextAlignment.Center;
			this.label3D1.TextStyle = SeltaTro.Controls.TextStyle.Shadow;
			this.label3D1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.label3D1_MouseDown);
			this.label3D1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.label3D1_MouseUp);
			// 
			// timer1
			// 
			this.timer1.Interval = 5000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// MsgDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.ControlBox = false;
			this.Controls.Add(this.label3D1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "MsgDlg";
			this.Text = "MsgDlg";
			this.TopMost = true;
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MsgDlg_Closing);
			this.ResumeLayout(false);
		}
		#endregion
	}
}

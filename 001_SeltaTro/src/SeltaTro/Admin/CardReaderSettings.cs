/*
 * Admin panel for the card reader. When shown, it fills the model button and the port settings
 * control from the CardReader section of the local settings; on save it writes the same keys back.
 * The model is picked from a fixed list through a gallery dialog.
 */
using System;
using System.Windows.Forms;

namespace SeltaTro.Admin
{
	public class CardReaderSettings : SeltaTro.Controls.AdminPanel
	{
		private System.ComponentModel.IContainer components = null;
		private SeltaTro.Controls.Label3D label3D1;
		private System.Windows.Forms.Button btnModel;
		/// <summary>
		/// Order matters: PickIt returns a position in this array, and the first entry is also the
		/// default model when none is stored.
		/// </summary>
		string[] Models = new string[] { "ZENDALIA", "HID", "TRES 900S" };
		private PortSettings portSettings1;

		public CardReaderSettings()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Each option becomes a row whose Value is its index, 0 to n-1, and the gallery returns
		/// that Value; a null result becomes -1. For example, picking the second of three options
		/// returns 1.
		/// </summary>
		private int PickIt(string Caption, string[] Options)
		{
			int val;
			using (System.Data.DataTable dt = new System.Data.DataTable("Options"))
			{
				dt.Columns.Add("Caption", typeof(string));
				dt.Columns.Add("Value", typeof(int));
				val = 0;
				foreach (string s in Options)
				{
					dt.Rows.Add(s, val++);
				}
				object obj = SeltaTro.Template.Forms.frmDialog.Instance.ShowGallery(dt, Caption, "Caption", "Value");
				val = obj == null ? -1 : (int)obj;
			}
			return val;
		}

		private void PrinterSettings_OnShown()
		{
			try
			{
				// The third argument of each read is its default; the keys must match those OnSave
				// writes, where DataBits is kept under Bits.
				btnModel.Text = SeltaTro.Utility.LocalSettings.ReadString("CardReader", "Model", "ZENDALIA");
				portSettings1.Mode = SeltaTro.Utility.LocalSettings.ReadInt("CardReader", "Mode", 0);
				portSettings1.Port = SeltaTro.Utility.LocalSettings.ReadInt("CardReader", "Port", 2);
				portSettings1.Baud = SeltaTro.Utility.LocalSettings.ReadInt("CardReader", "Baud", 8);
				portSettings1.Parity = SeltaTro.Utility.LocalSettings.ReadInt("CardReader", "Parity", 0);
				portSettings1.DataBits = SeltaTro.Utility.LocalSettings.ReadInt("CardReader", "Bits", 0);
				portSettings1.Host = SeltaTro.Utility.LocalSettings.ReadString("CardReader", "Host", string.Empty);
			}
			catch (Exception ex)
			{
				SeltaTro.Forms.ErrorDialog.ShowException(ex);
			}
		}

		private void PrinterSettings_OnSave()
		{
			try
			{
				// The saved model is the button text, so a stored model that is not in Models
				// survives a save unchanged.
				SeltaTro.Utility.LocalSettings.WriteString("CardReader", "Model", btnModel.Text);
				SeltaTro.Utility.LocalSettings.WriteInt("CardReader", "Mode", portSettings1.Mode);
				SeltaTro.Utility.LocalSettings.WriteInt("CardReader", "Port", portSettings1.Port);
				SeltaTro.Utility.LocalSettings.WriteInt("CardReader", "Baud", portSettings1.Baud);
				SeltaTro.Utility.LocalSettings.WriteInt("CardReader", "Parity", portSettings1.Parity);
				SeltaTro.Utility.LocalSettings.WriteInt("CardReader", "Bits", portSettings1.DataBits);
				SeltaTro.Utility.LocalSettings.WriteString("CardReader", "Host", portSettings1.Host);
			}
			catch (Exception ex)
			{
				SeltaTro.Forms.ErrorDialog.ShowException(ex);
			}
		}

		private void btnModel_Click(object sender, EventArgs e)
		{
			int i = PickIt("Card Reader Model", Models);
			// Rejects -1 from PickIt and any index outside the array, leaving the current text as
			// it was.
			if (i >= 0 && i < Models.Length)
				btnModel.Text = Models[i];
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components is released only on an explicit Dispose, not when called from the
			// finalizer.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label3D1 = new SeltaTro.Controls.Label3D();
			this.btnModel = new System.Windows.Forms.Button();
			this.portSettings1 = new PortSettings();
			this.SuspendLayout();
			// 
			// label3D1
			// 
			this.label3D1.BackColor = System.Drawing.Color.Transparent;
			this.label3D1.BorderColor = System.Drawing.Color.Black;
			this.label3D1.BorderWidth = 0;
			this.label3D1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3D1.ForeColor = System.Drawing.Color.Black;
			this.label3D1.HighlightColor = System.Drawing.Color.White;
			this.label3D1.Location = new System.Drawing.Point(3, 3);
			this.label3D1.Name = "label3D1";
			this.label3D1.Offset = 2;
			this.label3D1.Rotation = 0;
			this.label3D1.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D1.Size = new System.Drawing.Size(67, 30);
			this.label3D1.TabIndex = 20;
			this.label3D1.Text = "Model";
			this.label3D1.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
			this.label3D1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
			// 
			// btnModel
			// 
			this.btnModel.BackColor = System.Drawing.Color.Silver;
			this.btnModel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnModel.Location = new System.Drawing.Point(3, 39);
			this.btnModel.Name = "btnModel";
			this.btnModel.Size = new System.Drawing.Size(183, 42);
			this.btnModel.TabIndex = 19;
			this.btnModel.Click += new System.EventHandler(this.btnModel_Click);
			// 
			// portSettings1
			// 
			this.portSettings1.BackColor = System.Drawing.Color.Gainsboro;
			this.portSettings1.Baud = 0;
			this.portSettings1.DataBits = 0;
			this.portSettings1.Host = "";
			this.portSettings1.Location = new System.Drawing.Point(0, 87);
			this.portSettings1.Mode = 0;
			this.portSettings1.Name = "portSettings1";
			this.portSettings1.Parity = 0;
			this.portSettings1.Port = 0;
			this.portSettings1.Size = new System.Drawing.Size(394, 175);
			this.portSettings1.TabIndex = 21;
			// 
			// CardReaderSettings
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.portSettings1);
			this.Controls.Add(this.label3D1);
			this.Controls.Add(this.btnModel);
			this.Name = "PrinterSettings";
			this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.PrinterSettings_OnShown);
			this.OnSave += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.PrinterSettings_OnSave);
			this.ResumeLayout(false);

		}
		#endregion
	}
}

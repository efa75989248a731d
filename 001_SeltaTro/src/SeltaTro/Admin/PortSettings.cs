/*
 * Edits port settings as a panel of labelled buttons, each showing its current value. Mode, Baud,
 * DataBits and Parity are stored as indices into fixed option arrays, Port as a number, and Host
 * only as the host button's text. Clicking a list button opens the shared gallery through PickIt,
 * while Port and Host use numeric and text prompts. An owning panel sets these properties to load
 * values and reads them back to save them.
 */
using System;
using System.Windows.Forms;
using System.Data;

using SeltaTro.Forms;
using SeltaTro.Controls;
using SeltaTro.Template.Forms;
using SeltaTro.Utility;

namespace SeltaTro.Admin
{
	public class PortSettings : UserControl
	{
		// Various options
		String[] Modes = { "COM", "TCP Client", "TCP Server" };
		/// <summary>
		/// The position in each array is the stored value, so Baud 8 means "57600"; reordering or
		/// inserting entries changes what saved indices mean.
		/// </summary>
		String[] Bauds = { "300", "600", "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" };
		String[] Bits = { "8", "7" };
		String[] Parities = { "None", "Odd", "Even" };

		private System.ComponentModel.IContainer components;
		private Label3D label3D1;
		private Button btnMode;
		private Label3D label3D2;
		private Button btnPort;
		private Label3D label3D3;
		private Button btnHost;
		private Label3D label3D4;
		private Button btnBaud;
		private Label3D label3D5;
		private Button btnParity;
		private Label3D label3D6;
		private Button btnBits;

		// Properties
		//
		int _Mode, _Port, _Baud, _DataBits, _Parity;
		/// <summary>
		/// Each index setter also sets the button text from its array, so an out-of-range value
		/// throws IndexOutOfRangeException.
		/// </summary>
		public int Mode { get { return _Mode; } set { _Mode = value; btnMode.Text = Modes[value]; } }
		public int Port { get { return _Port; } set { _Port = value; btnPort.Text = value.ToString(); } }
		public String Host { get { return btnHost.Text; } set { btnHost.Text = value; } }
		public int Baud { get { return _Baud; } set { _Baud = value; btnBaud.Text = Bauds[value]; } }
		public int DataBits { get { return _DataBits; } set { _DataBits = value; btnBits.Text = Bits[value]; } }
		public int Parity { get { return _Parity; } set { _Parity = value; btnParity.Text = Parities[value]; } }

		public PortSettings()
		{
			// The setters write to the buttons, so no property may be set before this call creates
			// them.
			InitializeComponent();
		}

		// Do it, using the in-built gallery
		//
		int PickIt(String Caption, String[] Options, int Current)
		{
			// Show the gallery
			using (DataTable dt = new DataTable("Options"))
			{
				// Each row pairs an option's text with its array position, which is handed back as
				// the result.
				dt.Columns.Add("Caption", typeof(String));
				dt.Columns.Add("Value", typeof(int));

				int i = 0;
				foreach (String s in Options)
					dt.Rows.Add(s, i++);

				Object o = frmDialog.Instance.ShowGallery(dt, Caption, "Caption", "Value");
				// A null result from the gallery returns Current, so the property keeps its old
				// value.
				return (o == null ? Current : (int)o);
			}
		}

		// Event Handlers
		//
		private void btnMode_Click(object sender, EventArgs e)
		{
			Mode = PickIt("Port Mode", Modes, Mode);
			btnMode.Text = Modes[Mode];
		}

		private void btnPort_Click(object sender, EventArgs e)
		{
			// The prompt edits a double; on OK it is truncated, so 9100.7 becomes 9100, and on any
			// other result Port is unchanged.
			double d = Port;
			if (frmDialog.Instance.GetNumericValue("Port", ref d) == DialogResult.OK)
			{
				Port = (int)d;
				btnPort.Text = Port.ToString();
			}
		}

		private void btnHost_Click(object sender, EventArgs e)
		{
			String s = Host;
			if (frmDialog.Instance.GetStringValue("Host", ref s) == DialogResult.OK)
				Host = s;
		}

		private void btnBaud_Click(object sender, EventArgs e)
		{
			Baud = PickIt("Baud Rate", Bauds, Baud);
			btnBaud.Text = Bauds[Baud];
		}

		private void btnParity_Click(object sender, EventArgs e)
		{
			Parity = PickIt("Parity", Parities, Parity);
			btnParity.Text = Parities[Parity];
		}

		private void btnBits_Click(object sender, EventArgs e)
		{
			DataBits = PickIt("Data Bits", Bits, DataBits);
			btnBits.Text = Bits[DataBits];
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label3D1 = new Label3D();
			this.btnMode = new Button();
			this.label3D2 = new Label3D();
			this.btnPort = new Button();
			this.label3D3 = new Label3D();
			this.btnHost = new Button();
			this.label3D4 = new Label3D();
			this.btnBaud = new Button();
			this.label3D5 = new Label3D();
			this.btnParity = new Button();
			this.label3D6 = new Label3D();
			this.btnBits = new Button();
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
			this.label3D1.Location = new System.Drawing.Point(3, 3);
			this.label3D1.Name = "label3D1";
			this.label3D1.Offset = 2;
			this.label3D1.Rotation = 0;
			this.label3D1.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D1.Size = new System.Drawing.Size(67, 30);
			this.label3D1.TabIndex = 18;
			this.label3D1.Text = "Mode";
			this.label3D1.TextPosition = TextAlignment.CenterLeft;
			this.label3D1.TextStyle = TextStyle.Flat;
			//
			// btnMode
			//
			this.btnMode.BackColor = System.Drawing.Color.Silver;
			this.btnMode.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnMode.Location = new System.Drawing.Point(3, 39);
			this.btnMode.Name = "btnMode";
			this.btnMode.Size = new System.Drawing.Size(110, 42);
			this.btnMode.TabIndex = 17;
			this.btnMode.Click += new System.EventHandler(this.btnMode_Click);
			//
			// label3D2
			//
			this.label3D2.BackColor = System.Drawing.Color.Transparent;
			this.label3D2.BorderColor = System.Drawing.Color.Black;
			this.label3D2.BorderWidth = 0;
			this.label3D2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D2.ForeColor = System.Drawing.Color.Black;
			this.label3D2.HighlightColor = System.Drawing.Color.White;
			this.label3D2.Location = new System.Drawing.Point(119, 3);
			this.label3D2.Name = "label3D2";
			this.label3D2.Offset = 2;
			this.label3D2.Rotation = 0;
			this.label3D2.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D2.Size = new System.Drawing.Size(67, 30);
			this.label3D2.TabIndex = 20;
			this.label3D2.Text = "Port";
			this.label3D2.TextPosition = TextAlignment.CenterLeft;
			this.label3D2.TextStyle = TextStyle.Flat;
			//
			// btnPort
			//
			this.btnPort.BackColor = System.Drawing.Color.Silver;
			this.btnPort.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnPort.Location = new System.Drawing.Point(119, 39);
			this.btnPort.Name = "btnPort";
			this.btnPort.Size = new System.Drawing.Size(67, 42);
			this.btnPort.TabIndex = 19;
			this.btnPort.Click += new System.EventHandler(this.btnPort_Click);
			//
			// label3D3
			//
			this.label3D3.BackColor = System.Drawing.Color.Transparent;
			this.label3D3.BorderColor = System.Drawing.Color.Black;
			this.label3D3.BorderWidth = 0;
			this.label3D3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D3.ForeColor = System.Drawing.Color.Black;
			this.label3D3.HighlightColor = System.Drawing.Color.White;
			this.label3D3.Location = new System.Drawing.Point(192, 3);
			this.label3D3.Name = "label3D3";
			this.label3D3.Offset = 2;
			this.label3D3.Rotation = 0;
			this.label3D3.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D3.Size = new System.Drawing.Size(67, 30);
			this.label3D3.TabIndex = 22;
			this.label3D3.Text = "Host";
			this.label3D3.TextPosition = TextAlignment.CenterLeft;
			this.label3D3.TextStyle = TextStyle.Flat;
			//
			// btnHost
			//
			this.btnHost.BackColor = System.Drawing.Color.Silver;
			this.btnHost.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnHost.Location = new System.Drawing.Point(192, 39);
			this.btnHost.Name = "btnHost";
			this.btnHost.Size = new System.Drawing.Size(199, 42);
			this.btnHost.TabIndex = 21;
			this.btnHost.Click += new System.EventHandler(this.btnHost_Click);
			//
			// label3D4
			//
			this.label3D4.BackColor = System.Drawing.Color.Transparent;
			this.label3D4.BorderColor = System.Drawing.Color.Black;
			this.label3D4.BorderWidth = 0;
			this.label3D4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D4.ForeColor = System.Drawing.Color.Black;
			this.label3D4.HighlightColor = System.Drawing.Color.White;
			this.label3D4.Location = new System.Drawing.Point(3, 87);
			this.label3D4.Name = "label3D4";
			this.label3D4.Offset = 2;
			this.label3D4.Rotation = 0;
			this.label3D4.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D4.Size = new System.Drawing.Size(67, 30);
			this.label3D4.TabIndex = 24;
			this.label3D4.Text = "Baud";
			this.label3D4.TextPosition = TextAlignment.CenterLeft;
			this.label3D4.TextStyle = TextStyle.Flat;
			//
			// btnBaud
			//
			this.btnBaud.BackColor = System.Drawing.Color.Silver;
			this.btnBaud.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnBaud.Location = new System.Drawing.Point(3, 123);
			this.btnBaud.Name = "btnBaud";
			this.btnBaud.Size = new System.Drawing.Size(110, 42);
			this.btnBaud.TabIndex = 23;
			this.btnBaud.Click += new System.EventHandler(this.btnBaud_Click);
			//
			// label3D5
			//
			this.label3D5.BackColor = System.Drawing.Color.Transparent;
			this.label3D5.BorderColor = System.Drawing.Color.Black;
			this.label3D5.BorderWidth = 0;
			this.label3D5.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D5.ForeColor = System.Drawing.Color.Black;
			this.label3D5.HighlightColor = System.Drawing.Color.White;
			this.label3D5.Location = new System.Drawing.Point(192, 87);
			this.label3D5.Name = "label3D5";
			this.label3D5.Offset = 2;
			this.label3D5.Rotation = 0;
			this.label3D5.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D5.Size = new System.Drawing.Size(67, 30);
			this.label3D5.TabIndex = 26;
			this.label3D5.Text = "Parity";
			this.label3D5.TextPosition = TextAlignment.CenterLeft;
			this.label3D5.TextStyle = TextStyle.Flat;
			//
			// btnParity
			//
			this.btnParity.BackColor = System.Drawing.Color.Silver;
			this.btnParity.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnParity.Location = new System.Drawing.Point(192, 123);
			this.btnParity.Name = "btnParity";
			this.btnParity.Size = new System.Drawing.Size(110, 42);
			this.btnParity.TabIndex = 25;
			this.btnParity.Click += new System.EventHandler(this.btnParity_Click);
			//
			// label3D6
			//
			this.label3D6.BackColor = System.Drawing.Color.Transparent;
			this.label3D6.BorderColor = System.Drawing.Color.Black;
			this.label3D6.BorderWidth = 0;
			this.label3D6.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D6.ForeColor = System.Drawing.Color.Black;
			this.label3D6.HighlightColor = System.Drawing.Color.White;
			this.label3D6.Location = new System.Drawing.Point(119, 87);
			this.label3D6.Name = "label3D6";
			this.label3D6.Offset = 2;
			this.label3D6.Rotation = 0;
			this.label3D6.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D6.Size = new System.Drawing.Size(67, 30);
			this.label3D6.TabIndex = 28;
			this.label3D6.Text = "Bits";
			this.label3D6.TextPosition = TextAlignment.CenterLeft;
			this.label3D6.TextStyle = TextStyle.Flat;
			//
			// btnBits
			//
			this.btnBits.BackColor = System.Drawing.Color.Silver;
			this.btnBits.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnBits.Location = new System.Drawing.Point(119, 123);
			this.btnBits.Name = "btnBits";
			this.btnBits.Size = new System.Drawing.Size(67, 42);
			this.btnBits.TabIndex = 27;
			this.btnBits.Click += new System.EventHandler(this.btnBits_Click);
			//
			// PortSettings
			//
			this.AutoScaleMode = AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.Gainsboro;
			this.Controls.Add(this.label3D6);
			this.Controls.Add(this.btnBits);
			this.Controls.Add(this.label3D5);
			this.Controls.Add(this.btnParity);
			this.Controls.Add(this.label3D4);
			this.Controls.Add(this.btnBaud);
			this.Controls.Add(this.label3D3);
			this.Controls.Add(this.btnHost);
			this.Controls.Add(this.label3D2);
			this.Controls.Add(this.btnPort);
			this.Controls.Add(this.label3D1);
			this.Controls.Add(this.btnMode);
			this.Name = "PortSettings";
			this.Size = new System.Drawing.Size(394, 175);
			this.ResumeLayout(false);
		}
	}
}

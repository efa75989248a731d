using System;
using System.Drawing;
using System.Windows.Forms;
using SeltaTro.Controls;
using SeltaTro.Template.Forms;
using SeltaTro.Utility;

namespace SeltaTro.Admin
{
	/// <summary>
	/// Admin panel for the mail server ScaleManager.SendMail uses, kept in the "Email" section of
	/// the local settings. An empty User sends without signing in.
	/// </summary>
	public class EmailSettings : AdminPanel
	{
		public static string Host
		{
			get { return LocalSettings.ReadString("Email", "Host", string.Empty); }
		}

		public static int Port
		{
			get { return LocalSettings.ReadInt("Email", "Port", 25); }
		}

		public static string From
		{
			get { return LocalSettings.ReadString("Email", "From", "kiosk@localhost"); }
		}

		public static string User
		{
			get { return LocalSettings.ReadString("Email", "User", string.Empty); }
		}

		public static string Password
		{
			get { return LocalSettings.ReadString("Email", "Password", string.Empty); }
		}

		public static bool Ssl
		{
			get { return LocalSettings.ReadBool("Email", "SSL", false); }
		}

		private Button btnHost;
		private Button btnPort;
		private Button btnFrom;
		private Button btnUser;
		private Button btnPassword;
		private Button btnSsl;

		public EmailSettings()
		{
			Caption = "Mail Server";
			GroupName = "Reports";
			btnHost = AddSetting("Server", 0, btnText_Click);
			btnPort = AddSetting("Port", 1, btnPort_Click);
			btnFrom = AddSetting("From", 2, btnText_Click);
			btnUser = AddSetting("User", 3, btnText_Click);
			btnPassword = AddSetting("Password", 4, btnText_Click);
			btnSsl = AddSetting("SSL", 5, btnSsl_Click);
			OnShown += EmailSettings_OnShown;
			OnSave += EmailSettings_OnSave;
		}

		private Button AddSetting(string Caption, int Row, EventHandler Click)
		{
			Label3D label = new Label3D();
			label.Font = new Font("Arial", 12F, FontStyle.Bold);
			label.Location = new Point(3, 3 + Row * 50);
			label.Size = new Size(120, 42);
			label.Text = Caption;
			label.TextPosition = TextAlignment.CenterLeft;
			label.TextStyle = TextStyle.Flat;

			Button button = new Button();
			button.BackColor = Color.Silver;
			button.Font = new Font("Arial", 12F, FontStyle.Bold);
			button.Location = new Point(126, 3 + Row * 50);
			button.Size = new Size(300, 42);
			button.Tag = Caption;
			button.Click += Click;

			Controls.Add(label);
			Controls.Add(button);
			return button;
		}

		private void EmailSettings_OnShown()
		{
			btnHost.Text = Host;
			btnPort.Text = Port.ToString();
			btnFrom.Text = From;
			btnUser.Text = User;
			btnPassword.Text = Password;
			btnSsl.Text = Ssl ? "Yes" : "No";
		}

		private void EmailSettings_OnSave()
		{
			LocalSettings.WriteString("Email", "Host", btnHost.Text);
			LocalSettings.WriteInt("Email", "Port", Convert.ToInt32(btnPort.Text));
			LocalSettings.WriteString("Email", "From", btnFrom.Text);
			LocalSettings.WriteString("Email", "User", btnUser.Text);
			LocalSettings.WriteString("Email", "Password", btnPassword.Text);
			LocalSettings.WriteBool("Email", "SSL", btnSsl.Text == "Yes");
		}

		private void btnText_Click(object sender, EventArgs e)
		{
			Button button = (Button)sender;
			string value = button.Text;
			if (frmDialog.Instance.GetStringValue((string)button.Tag, ref value) == DialogResult.OK)
			{
				button.Text = value;
			}
		}

		private void btnPort_Click(object sender, EventArgs e)
		{
			double value = Convert.ToDouble(btnPort.Text);
			if (frmDialog.Instance.GetNumericValue("Port", ref value) == DialogResult.OK)
			{
				btnPort.Text = ((int)value).ToString();
			}
		}

		private void btnSsl_Click(object sender, EventArgs e)
		{
			btnSsl.Text = btnSsl.Text == "Yes" ? "No" : "Yes";
		}
	}
}

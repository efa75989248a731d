/*
 * Mail server settings are read through static properties, each falling back to a default (port
 * 25, no SSL, a local sender address) when nothing is stored. When the panel is shown, the setting
 * buttons take these values as their text. The buttons' click handlers change only that text, and
 * OnSave writes all six values back to the settings in one pass.
 */
using System;
using System.Windows.Forms;
using SeltaTro.Controls;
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
			// The rows 0 to 5 stack the settings 50 pixels apart, so SSL sits at y = 3 + 5 * 50 =
			// 253.
			btnHost = AddSetting("Server", 0, TextSetting_Click);
			btnPort = AddSetting("Port", 1, IntegerSetting_Click);
			btnFrom = AddSetting("From", 2, TextSetting_Click);
			btnUser = AddSetting("User", 3, TextSetting_Click);
			btnPassword = AddSetting("Password", 4, TextSetting_Click);
			btnSsl = AddSetting("SSL", 5, btnSsl_Click);
			OnShown += EmailSettings_OnShown;
			OnSave += EmailSettings_OnSave;
		}

		private void EmailSettings_OnShown()
		{
			btnHost.Text = Host;
			// IntegerSetting_Click parses this text as a number, so it is set from the stored
			// integer.
			btnPort.Text = Port.ToString();
			btnFrom.Text = From;
			btnUser.Text = User;
			btnPassword.Text = Password;
			btnSsl.Text = Ssl ? "Yes" : "No";
		}

		private void EmailSettings_OnSave()
		{
			LocalSettings.WriteString("Email", "Host", btnHost.Text);
			// The text here comes either from Port or from IntegerSetting_Click, which writes only
			// whole numbers.
			LocalSettings.WriteInt("Email", "Port", Convert.ToInt32(btnPort.Text));
			LocalSettings.WriteString("Email", "From", btnFrom.Text);
			LocalSettings.WriteString("Email", "User", btnUser.Text);
			LocalSettings.WriteString("Email", "Password", btnPassword.Text);
			// The "Yes" text decides the stored flag, so it must match the strings used by
			// EmailSettings_OnShown and btnSsl_Click.
			LocalSettings.WriteBool("Email", "SSL", btnSsl.Text == "Yes");
		}

		private void btnSsl_Click(object sender, EventArgs e)
		{
			// This only flips the shown text; the setting changes when the panel saves.
			btnSsl.Text = btnSsl.Text == "Yes" ? "No" : "Yes";
		}
	}
}

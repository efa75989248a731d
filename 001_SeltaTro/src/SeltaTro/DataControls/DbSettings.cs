/*
 * Shows, edits, tests and saves database connection settings (provider, server, port, database
 * name, user, password) kept in Utility.LocalSettings under the "Database" section. When the panel
 * is shown, stored values are copied into button captions and two private fields, and each button
 * click opens a dialog that edits one of those values in memory. The test button pushes the
 * current, unsaved values into session1 and opens and closes it. On save, the values are checked
 * per provider and only then written back to the store.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace SeltaTro.DataControls
{
    public class DbSettings : Controls.AdminPanel
	{
        #region Private Variables
        /// <summary>
        /// Holds the edited password, because btnPassword keeps its fixed "********" caption and
        /// never shows the real value; loaded in OnShown, then read by save and test.
        /// </summary>
        private string storedPassword;
        /// <summary>
        /// Holds the chosen enum value, because btnProvider shows only a caption derived from it by
        /// SetProviderText.
        /// </summary>
        private SeltaTro.Data.Session.Providers storedProvider;
        #endregion

        #region Public Properties
        /// <summary>
        /// Each static property reads or writes LocalSettings on every access with no caching, so a
        /// get right after a set returns the stored value.
        /// </summary>
        public static string Catalog
        {
            get 
            {
                return Utility.LocalSettings.ReadString("Database", "Catalog", "");
            }
            set 
            {
                Utility.LocalSettings.WriteString("Database", "Catalog", value);
            }
        }
        public static string DataSource
        {
            get 
            {
                return Utility.LocalSettings.ReadString("Database", "DataSource", "");
            }
            set 
            {
                Utility.LocalSettings.WriteString("Database", "DataSource", value);
            }
        }
        public static string Password
        {
            get 
            {
                return Utility.LocalSettings.ReadString("Database", "Password", "");
            }
            set 
            {
                Utility.LocalSettings.WriteString("Database", "Password", value);
            }
        }
        /// <summary>
        /// A missing port reads as 0, which SetProviderText and the Remote save check both treat as
        /// no port given.
        /// </summary>
        public static int Port
        {
            get 
            {
                return Utility.LocalSettings.ReadInt("Database", "Port", 0);
            }
            set 
            {
                Utility.LocalSettings.WriteInt("Database", "Port", value);
            }
        }
        /// <summary>
        /// Stored as an int and defaults to SQLCe; an int that matches no member still casts, and
        /// both switches then fall to their default SQL CE branch.
        /// </summary>
        public static SeltaTro.Data.Session.Providers Provider
        {
            get 
            {
                return (SeltaTro.Data.Session.Providers)Utility.LocalSettings.ReadInt("Database", "Provider", (int)SeltaTro.Data.Session.Providers.SQLCe);
            }
            set 
            {
                Utility.LocalSettings.WriteInt("Database", "Provider", (int)value);
            }
        }
        /// <summary>
        /// Persisted under the key "User", not "UserID".
        /// </summary>
        public static string UserID
        {
            get 
            {
                return Utility.LocalSettings.ReadString("Database", "User", "");
            }
            set 
            {
                Utility.LocalSettings.WriteString("Database", "User", value);
            }
        }
        #endregion

        #region Component Stuff
        private SeltaTro.Controls.Label3D label3D6;
        private SeltaTro.Controls.Label3D label3D5;
        private SeltaTro.Controls.Label3D label3D4;
        private SeltaTro.Controls.Label3D label3D3;
        private SeltaTro.Controls.Label3D label3D2;
        private SeltaTro.Controls.Label3D label3D1;
        /// <summary>
        /// Used only by the connection test; it is created on the components container, so Dispose
        /// releases it.
        /// </summary>
        private SeltaTro.Data.Session session1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button btnPort;
        private System.Windows.Forms.Button btnCatalog;
        private System.Windows.Forms.Button btnPassword;
        private System.Windows.Forms.Button btnUser;
        private System.Windows.Forms.Button btnSource;
        private System.Windows.Forms.Button btnProvider;
        private System.ComponentModel.IContainer components;
        #endregion

        #region Constructor/Destructor
        public DbSettings()
		{
            InitializeComponent();
        }

        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                if ( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Events
        /// <summary>
        /// Reloads everything from the store each time the panel is shown, discarding unsaved
        /// edits. btnPort.Text must be set before SetProviderText, which reads it.
        /// </summary>
        private void DbSettings_OnShown()
        {
            btnCatalog.Text = Catalog;
            btnPort.Text = Port.ToString();
            btnSource.Text = DataSource;
            btnUser.Text = UserID;
            storedPassword = Password;
            storedProvider = Provider;
            SetProviderText();
        }

        /// <summary>
        /// Maps storedProvider to a caption. For Remote, an empty or "0" port is replaced by
        /// "8095"; for example a stored Port of 0 with provider Remote displays 8095, and that
        /// value is what a save would then persist.
        /// </summary>
        private void SetProviderText()
        {
            switch (storedProvider)
            {
                case SeltaTro.Data.Session.Providers.SQL:
                    this.btnProvider.Text = "SQL Server";
                    break;

                case SeltaTro.Data.Session.Providers.Remote:
                    this.btnProvider.Text = "Remote";
                    if (string.IsNullOrEmpty(this.btnPort.Text) || this.btnPort.Text == "0")
                        this.btnPort.Text = "8095";
                    break;

                default:
                    this.btnProvider.Text = "SQL CE";
                    break;

            }//switch
        }
        
        /// <summary>
        /// Handler for the base panel's OnSave. Each failed check throws before any write, so
        /// invalid input leaves the store untouched; e.g. SQL with user "sa" and an empty password
        /// throws the integrated-security message.
        /// </summary>
        private void DbSettings_OnSave()
        {
            switch (storedProvider)
            {
                case Data.Session.Providers.SQL:
                    if (string.IsNullOrEmpty(btnUser.Text) || string.IsNullOrEmpty(storedPassword))
                    {
                        throw new Exception("Integrated security is not supported. Please enter a SQL Server user name and password.");
                    }
                    if (string.IsNullOrEmpty(btnCatalog.Text))
                    {
                        throw new Exception("Please specify the name of the database on the the SQL Server.");
                    }

                    break;
                  
                case Data.Session.Providers.Remote:
                    if (string.IsNullOrEmpty(btnSource.Text) || string.IsNullOrEmpty(btnPort.Text) || btnPort.Text == "0")
                    {
                        throw new Exception("Please specify the host name or IP address and port number (typically 8095) for the remote connection.");
                    }
                    if (string.IsNullOrEmpty(btnCatalog.Text))
                    {
                        throw new Exception("Please specify a file name for the remote database.");
                    }

                    break;
                   
                default:
                    if (string.IsNullOrEmpty(btnCatalog.Text))
                    {
                        throw new Exception("Please specify a file name for the local SQL Ce database.");
                    }
                    break;
            }//switch

            // Writes happen in this order, so an exception from the port conversion below leaves
            // Catalog, DataSource, Password and Provider already stored but Port and UserID
            // unchanged.
            DbSettings.Catalog = btnCatalog.Text;
            DbSettings.DataSource = btnSource.Text;
            DbSettings.Password = storedPassword;
            DbSettings.Provider = storedProvider;
            // btnPort.Text must parse as an integer here; btnPort_Click writes a double's
            // ToString, so a fractional entry such as 8095.5 throws at this point.
            DbSettings.Port = Convert.ToInt32(btnPort.Text);
            DbSettings.UserID = btnUser.Text;
        }

        /// <summary>
        /// Tests the current on-screen values without saving them. KeepOpen is set to false before
        /// Open, and the finally block calls Close even when the port conversion throws before Open
        /// is reached.
        /// </summary>
        private void imageButton1_Click(object sender, EventArgs e)
        {
          
            try
            {
                this.session1.Provider = storedProvider;
                this.session1.Catalog = btnCatalog.Text;
                this.session1.Password = storedPassword;
                this.session1.Port = Convert.ToInt32(btnPort.Text);
                this.session1.DataSource = btnSource.Text;
                this.session1.UserID = btnUser.Text;
                this.session1.KeepOpen = false;
                this.session1.Open();
                Template.Forms.frmDialog.Instance.ShowMessage("CONNECTION TEST", "Success!");

            }//try
            catch (Exception ex) 
            { 
                Forms.ErrorDialog.ShowException(ex);
            }//catch
            finally 
            {
                this.session1.Close();
            }//finally
           

        }

        /// <summary>
        /// The current caption is parsed as a double to seed the numeric dialog. A caption that is
        /// not numeric throws before the dialog opens and goes to the error dialog, and the value
        /// changes only when the dialog returns OK.
        /// </summary>
        private void btnPort_Click(object sender, EventArgs e)
        {
            try
            {
                double retValue = Convert.ToDouble(this.btnPort.Text);
                if (Template.Forms.frmDialog.Instance.GetNumericValue("Port", ref retValue) == System.Windows.Forms.DialogResult.OK)
                {
                    this.btnPort.Text = retValue.ToString();
                }
            }
            catch (Exception err)
            {
                Forms.ErrorDialog.ShowException(err);
            }
        }

        /// <summary>
        /// Same pattern as the other text editors: the current value seeds the dialog through ref,
        /// and cancelling leaves the caption as it was.
        /// </summary>
        private void btnCatalog_Click(object sender, EventArgs e)
        {
            try
            {
                string retValue = this.btnCatalog.Text;
                if (Template.Forms.frmDialog.Instance.GetStringValue("Database", ref retValue) == System.Windows.Forms.DialogResult.OK)
                {
                    this.btnCatalog.Text = retValue;
                }
            }
            catch (Exception err)
            {
                Forms.ErrorDialog.ShowException(err);
            }

        }

        /// <summary>
        /// Edits the field rather than a caption, so the mask on btnPassword stays unchanged
        /// whatever is entered.
        /// </summary>
        private void btnPassword_Click(object sender, EventArgs e)
        {
            try
            {
                string retValue = this.storedPassword;
                if (Template.Forms.frmDialog.Instance.GetStringValue("Password", ref retValue) == System.Windows.Forms.DialogResult.OK)
                {
                    this.storedPassword = retValue;
                }
            }
            catch (Exception err)
            {
                Forms.ErrorDialog.ShowException(err);
            }
        }

        private void btnSource_Click(object sender, EventArgs e)
        {
            try
            {
                string retValue = this.btnSource.Text;
                if (Template.Forms.frmDialog.Instance.GetStringValue("Data Source (Server)", ref retValue) == System.Windows.Forms.DialogResult.OK)
                {
                    this.btnSource.Text = retValue;
                }
            }
            catch (Exception err)
            {
                Forms.ErrorDialog.ShowException(err);
            }
        }

        private void btnUser_Click(object sender, EventArgs e)
        {
            try
            {
                string retValue = this.btnUser.Text;
                if (Template.Forms.frmDialog.Instance.GetStringValue("User ID", ref retValue) == System.Windows.Forms.DialogResult.OK)
                {
                    this.btnUser.Text = retValue;
                }
            }
            catch (Exception err)
            {
                Forms.ErrorDialog.ShowException(err);
            }
        }

        /// <summary>
        /// Offers the three providers as a gallery of Caption and Value rows. A null result,
        /// meaning nothing was chosen, keeps the previous provider. SetProviderText runs in either
        /// case, so choosing Remote with an empty or "0" port fills in 8095.
        /// </summary>
        private void btnProvider_Click(object sender, EventArgs e)
        {
            try
            {
                // The using block disposes the table once the gallery returns; only the enum value
                // taken from it is kept.
                using (DataTable providers = new DataTable("Providers"))
                {
                    providers.Columns.Add("Caption", typeof(string));
                    providers.Columns.Add("Value", typeof(SeltaTro.Data.Session.Providers));
                    providers.Rows.Add(new object[] { "SQL CE", SeltaTro.Data.Session.Providers.SQLCe });
                    providers.Rows.Add(new object[] { "SQL Server", SeltaTro.Data.Session.Providers.SQL });
                    providers.Rows.Add(new object[] { "Remote", SeltaTro.Data.Session.Providers.Remote });

                    object retValue = Template.Forms.frmDialog.Instance.ShowGallery(providers, "Provider", "Caption", "Value");
                    if (retValue != null)
                    {
                        this.storedProvider = (SeltaTro.Data.Session.Providers)retValue;
                    }
                }

                SetProviderText();
            }
            catch (Exception err)
            {
                Forms.ErrorDialog.ShowException(err);
            }

        }
        #endregion

        #region Designer Code
        /// <summary>
        /// The initial captions such as "0" are placeholders that OnShown overwrites. The last
        /// steps hook DbSettings_OnShown and DbSettings_OnSave to the base panel's events, which is
        /// how those two handlers run.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DbSettings));
            this.label3D6 = new SeltaTro.Controls.Label3D();
            this.label3D5 = new SeltaTro.Controls.Label3D();
            this.label3D4 = new SeltaTro.Controls.Label3D();
            this.label3D3 = new SeltaTro.Controls.Label3D();
            this.label3D2 = new SeltaTro.Controls.Label3D();
            this.label3D1 = new SeltaTro.Controls.Label3D();
            this.session1 = new SeltaTro.Data.Session(this.components);
            this.button1 = new System.Windows.Forms.Button();
            this.btnPort = new System.Windows.Forms.Button();
            this.btnCatalog = new System.Windows.Forms.Button();
            this.btnPassword = new System.Windows.Forms.Button();
            this.btnUser = new System.Windows.Forms.Button();
            this.btnSource = new System.Windows.Forms.Button();
            this.btnProvider = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label3D6
            // 
            this.label3D6.BackColor = System.Drawing.Color.Transparent;
            this.label3D6.BorderColor = System.Drawing.Color.Black;
            this.label3D6.BorderWidth = 0;
            this.label3D6.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.label3D6.ForeColor = System.Drawing.Color.Black;
            this.label3D6.HighlightColor = System.Drawing.Color.White;
            this.label3D6.Location = new System.Drawing.Point(305, 5);
            this.label3D6.Name = "label3D6";
            this.label3D6.Offset = 1;
            this.label3D6.Rotation = 0;
            this.label3D6.ShadowColor = System.Drawing.Color.DimGray;
            this.label3D6.Size = new System.Drawing.Size(150, 30);
            this.label3D6.TabIndex = 22;
            this.label3D6.Text = "Port Number";
            this.label3D6.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D6.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // label3D5
            // 
            this.label3D5.BackColor = System.Drawing.Color.Transparent;
            this.label3D5.BorderColor = System.Drawing.Color.Black;
            this.label3D5.BorderWidth = 0;
            this.label3D5.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.label3D5.ForeColor = System.Drawing.Color.Black;
            this.label3D5.HighlightColor = System.Drawing.Color.White;
            this.label3D5.Location = new System.Drawing.Point(305, 172);
            this.label3D5.Name = "label3D5";
            this.label3D5.Offset = 1;
            this.label3D5.Rotation = 0;
            this.label3D5.ShadowColor = System.Drawing.Color.DimGray;
            this.label3D5.Size = new System.Drawing.Size(150, 30);
            this.label3D5.TabIndex = 20;
            this.label3D5.Text = "Password";
            this.label3D5.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D5.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // label3D4
            // 
            this.label3D4.BackColor = System.Drawing.Color.Transparent;
            this.label3D4.BorderColor = System.Drawing.Color.Black;
            this.label3D4.BorderWidth = 0;
            this.label3D4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.label3D4.ForeColor = System.Drawing.Color.Black;
            this.label3D4.HighlightColor = System.Drawing.Color.White;
            this.label3D4.Location = new System.Drawing.Point(5, 172);
            this.label3D4.Name = "label3D4";
            this.label3D4.Offset = 1;
            this.label3D4.Rotation = 0;
            this.label3D4.ShadowColor = System.Drawing.Color.DimGray;
            this.label3D4.Size = new System.Drawing.Size(150, 30);
            this.label3D4.TabIndex = 17;
            this.label3D4.Text = "User ID";
            this.label3D4.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D4.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // label3D3
            // 
            this.label3D3.BackColor = System.Drawing.Color.Transparent;
            this.label3D3.BorderColor = System.Drawing.Color.Black;
            this.label3D3.BorderWidth = 0;
            this.label3D3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.label3D3.ForeColor = System.Drawing.Color.Black;
            this.label3D3.HighlightColor = System.Drawing.Color.White;
            this.label3D3.Location = new System.Drawing.Point(305, 86);
            this.label3D3.Name = "label3D3";
            this.label3D3.Offset = 1;
            this.label3D3.Rotation = 0;
            this.label3D3.ShadowColor = System.Drawing.Color.DimGray;
            this.label3D3.Size = new System.Drawing.Size(150, 30);
            this.label3D3.TabIndex = 16;
            this.label3D3.Text = "Database Name";
            this.label3D3.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D3.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // label3D2
            // 
            this.label3D2.BackColor = System.Drawing.Color.Transparent;
            this.label3D2.BorderColor = System.Drawing.Color.Black;
            this.label3D2.BorderWidth = 0;
            this.label3D2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.label3D2.ForeColor = System.Drawing.Color.Black;
            this.label3D2.HighlightColor = System.Drawing.Color.White;
            this.label3D2.Location = new System.Drawing.Point(5, 86);
            this.label3D2.Name = "label3D2";
            this.label3D2.Offset = 1;
            this.label3D2.Rotation = 0;
            this.label3D2.ShadowColor = System.Drawing.Color.DimGray;
            this.label3D2.Size = new System.Drawing.Size(400, 30);
            this.label3D2.TabIndex = 15;
            this.label3D2.Text = "Data Source (Server)";
            this.label3D2.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D2.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // label3D1
            // 
            this.label3D1.BackColor = System.Drawing.Color.Transparent;
            this.label3D1.BorderColor = System.Drawing.Color.Black;
            this.label3D1.BorderWidth = 0;
            this.label3D1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.label3D1.ForeColor = System.Drawing.Color.Black;
            this.label3D1.HighlightColor = System.Drawing.Color.White;
            this.label3D1.Location = new System.Drawing.Point(5, 5);
            this.label3D1.Name = "label3D1";
            this.label3D1.Offset = 1;
            this.label3D1.Rotation = 0;
            this.label3D1.ShadowColor = System.Drawing.Color.DimGray;
            this.label3D1.Size = new System.Drawing.Size(251, 30);
            this.label3D1.TabIndex = 13;
            this.label3D1.Text = "Database Provider";
            this.label3D1.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // session1
            // 
            this.session1.Catalog = null;
            this.session1.DataSource = null;
            this.session1.Dictionary = null;
            this.session1.KeepOpen = true;
            this.session1.Password = null;
            this.session1.Port = 0;
            this.session1.Provider = SeltaTro.Data.Session.Providers.SQLCe;
            this.session1.UserID = null;
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.button1.Location = new System.Drawing.Point(5, 258);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(215, 48);
            this.button1.TabIndex = 25;
            this.button1.Text = "Test Settings";
            this.button1.Click += new System.EventHandler(this.imageButton1_Click);
            // 
            // btnPort
            // 
            this.btnPort.BackColor = System.Drawing.Color.Silver;
            this.btnPort.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.btnPort.Location = new System.Drawing.Point(307, 41);
            this.btnPort.Name = "btnPort";
            this.btnPort.Size = new System.Drawing.Size(148, 44);
            this.btnPort.TabIndex = 26;
            this.btnPort.Text = "0";
            this.btnPort.Click += new System.EventHandler(this.btnPort_Click);
            // 
            // btnCatalog
            // 
            this.btnCatalog.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCatalog.BackColor = System.Drawing.Color.Silver;
            this.btnCatalog.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.btnCatalog.Location = new System.Drawing.Point(305, 122);
            this.btnCatalog.Name = "btnCatalog";
            this.btnCatalog.Size = new System.Drawing.Size(294, 44);
            this.btnCatalog.TabIndex = 27;
            this.btnCatalog.Text = "0";
            this.btnCatalog.Click += new System.EventHandler(this.btnCatalog_Click);
            // 
            // btnPassword
            // 
            this.btnPassword.BackColor = System.Drawing.Color.Silver;
            this.btnPassword.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.btnPassword.Location = new System.Drawing.Point(305, 208);
            this.btnPassword.Name = "btnPassword";
            this.btnPassword.Size = new System.Drawing.Size(173, 44);
            this.btnPassword.TabIndex = 28;
            this.btnPassword.Text = "********";
            this.btnPassword.Click += new System.EventHandler(this.btnPassword_Click);
            // 
            // btnUser
            // 
            this.btnUser.BackColor = System.Drawing.Color.Silver;
            this.btnUser.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.btnUser.Location = new System.Drawing.Point(5, 208);
            this.btnUser.Name = "btnUser";
            this.btnUser.Size = new System.Drawing.Size(294, 44);
            this.btnUser.TabIndex = 29;
            this.btnUser.Click += new System.EventHandler(this.btnUser_Click);
            // 
            // btnSource
            // 
            this.btnSource.BackColor = System.Drawing.Color.Silver;
            this.btnSource.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.btnSource.Location = new System.Drawing.Point(5, 122);
            this.btnSource.Name = "btnSource";
            this.btnSource.Size = new System.Drawing.Size(294, 44);
            this.btnSource.TabIndex = 30;
            this.btnSource.Click += new System.EventHandler(this.btnSource_Click);
            // 
            // btnProvider
            // 
            this.btnProvider.BackColor = System.Drawing.Color.Silver;
            this.btnProvider.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.btnProvider.Location = new System.Drawing.Point(7, 41);
            this.btnProvider.Name = "btnProvider";
            this.btnProvider.Size = new System.Drawing.Size(294, 44);
            this.btnProvider.TabIndex = 31;
            this.btnProvider.Click += new System.EventHandler(this.btnProvider_Click);
            // 
            // DbSettings
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Caption = "Settings";
            this.Controls.Add(this.btnProvider);
            this.Controls.Add(this.btnSource);
            this.Controls.Add(this.btnUser);
            this.Controls.Add(this.btnPassword);
            this.Controls.Add(this.btnCatalog);
            this.Controls.Add(this.btnPort);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label3D6);
            this.Controls.Add(this.label3D5);
            this.Controls.Add(this.label3D4);
            this.Controls.Add(this.label3D3);
            this.Controls.Add(this.label3D2);
            this.Controls.Add(this.label3D1);
            this.GroupName = "Database";
            this.Hidden = true;
            this.Icon = ((System.Drawing.Image)(resources.GetObject("$this.Icon")));
            this.Name = "DbSettings";
            this.Size = new System.Drawing.Size(604, 314);
            this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.DbSettings_OnShown);
            this.OnSave += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.DbSettings_OnSave);
            this.ResumeLayout(false);

        }
        #endregion


    }
}

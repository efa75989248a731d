/*
 * Lets an administrator list, create, edit, copy and delete rows of the Reports table, and also
 * serves as a report picker through ChooseReport. Each action handler works on the name shown in
 * listBox1, reaches the database through Application.ZendaliaApplication.Session, and ends with
 * RefreshReports, which reloads every name in Name order and reselects the name held in Selected.
 * Selection changes write Selected, RefreshReports reads it to restore the highlight, and
 * ChooseReport reads it after the popup closes to fetch the chosen row. Report details are edited
 * in a ReportEditor popup and then written back with parameterised SQL.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Aurora.Properties;


namespace SeltaTro.Template.Admin
    {
    public class ReportManager : SeltaTro.Controls.PopupPanel
        {
        #region Properties

        /// <summary>
        /// Name of the highlighted report, or empty when nothing is selected; set it before showing
        /// the popup to preselect that name, and read it after the popup closes.
        /// </summary>
        public string Selected { get; set; }

        #endregion

        #region Constructors

        public ReportManager()
            {
            InitializeComponent( );
            }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Edit handler: loads the selected row's Name, Table, Filter and SQL into a ReportEditor
        /// and, after OK, writes all four back to the same row. The update is keyed by Oid, so a
        /// rename still updates that row.
        /// </summary>
        private void pictureBox4_Click( object sender, EventArgs e )
            {
            try
                {
                if (listBox1.SelectedIndex < 0)
                    {
                    SeltaTro.Forms.ErrorDialog.ShowError( "Please select a report first" );
                    return;
                    }

                // The list holds names only, so the row is looked up again by the displayed name;
                // if that row has gone, the click does nothing.
                DataRow dataRow = Application.ZendaliaApplication.Session.FindRecord( "Reports", "Name", listBox1.Text );
                if (dataRow == null)
                    return;

                using (ReportEditor editor = new ReportEditor( ))
                    {
                    editor.Report = listBox1.Text;
                    // A NULL Table (a copied report has none) means no table.
                    editor.TableId = dataRow.IsNull( "Table" ) ? Guid.Empty : (Guid)dataRow[ "Table" ];
                    // NULL columns become empty strings, so the editor never receives DBNull.
                    if (dataRow.IsNull( "Filter" ))
                        editor.Filter = string.Empty;
                    else
                        editor.Filter = dataRow[ "Filter" ].ToString( );
                    if (dataRow.IsNull( "SQL" ))
                        editor.SQL = string.Empty;
                    else
                        editor.SQL = dataRow[ "SQL" ].ToString( );

                    if (SeltaTro.Forms.PopupDlg.ShowPanel( editor ) == DialogResult.Cancel)
                        return;

                    // The duplicate check runs only when the name changed, because an unchanged
                    // name always matches its own list entry. For example, renaming "Daily" to
                    // "Weekly" while "Weekly" is listed stops here and writes nothing.
                    if (editor.Report != listBox1.Text && listBox1.Items.Contains( editor.Report ))
                        {
                        SeltaTro.Forms.ErrorDialog.ShowError( string.Format( "A report named '{0}' already exists.", editor.Report ) );
                        return;
                        }

                    string strSQL = "UPDATE [Reports] SET [Name]=@Param1, [SQL]=@Param2, [Table]=@Param3, [Filter]=@Param4 WHERE [Oid]=@Param5";
                    // The values bind in order to @Param1 through @Param5.
                    Application.ZendaliaApplication.Session.ExecSQL( strSQL, editor.Report, editor.SQL, editor.TableId, editor.Filter, dataRow[ "Oid" ] );
                    }

                RefreshReports( );
                }
            catch (Exception ex)
                {
                SeltaTro.Forms.ErrorDialog.ShowException( ex );
                }
            }

        /// <summary>
        /// Copy handler: asks for a new name, rejects one that is already listed, then inserts a
        /// row with a fresh Oid that carries only the SQL of the selected report. Table and Filter
        /// are left out, so the copy has neither.
        /// </summary>
        private void pictureBox3_Click( object sender, EventArgs e )
            {
            try
                {
                if (listBox1.SelectedIndex < 0)
                    {
                    SeltaTro.Forms.ErrorDialog.ShowError( "Please select a report first" );
                    return;
                    }

                string reportName = string.Empty;
                if (Template.Forms.frmDialog.Instance.GetStringValue( "Report Name", ref reportName ) == DialogResult.Cancel)
                    return;

                foreach (var item in listBox1.Items)
                    {
                    // This is an exact, case-sensitive match, so "daily" is accepted alongside
                    // "Daily".
                    if ((string)item == reportName)
                        {
                        SeltaTro.Forms.ErrorDialog.ShowError( string.Format( "A report named '{0}' already exists.", reportName ) );
                        return;
                        }
                    }

                DataRow dataRow = Application.ZendaliaApplication.Session.FindRecord( "Reports", "Name", listBox1.Text );
                if (dataRow == null)
                    return;
                string strSQL = "INSERT INTO [Reports] ([Oid], [Name], [SQL]) VALUES (@Param1, @Param2, @Param3)";
                Application.ZendaliaApplication.Session.ExecSQL( strSQL, Guid.NewGuid( ), reportName, dataRow[ "SQL" ] );

                RefreshReports( );
                }
            catch (Exception ex)
                {
                SeltaTro.Forms.ErrorDialog.ShowException( ex );
                }
            }

        /// <summary>
        /// Delete handler: asks for confirmation, and only the answer "No" cancels, because the
        /// dialog returns the caption of the pressed button.
        /// </summary>
        private void pictureBox2_Click( object sender, EventArgs e )
            {
            try
                {
                if (listBox1.SelectedIndex < 0)
                    {
                    SeltaTro.Forms.ErrorDialog.ShowError( "Please select a report first" );
                    return;
                    }

                string strConfirm = string.Format( "Permanently delete '{0}'", listBox1.Text );
                if (Template.Forms.frmDialog.Instance.ShowMessage( "Please confirm", strConfirm, "Yes", "No" ) == "No")
                    return;

                // Rows are matched by Name rather than Oid, so every row with that name is
                // removed.
                Application.ZendaliaApplication.Session.ExecSQL( "DELETE FROM [Reports] WHERE [Name]=@Param1", listBox1.Text );

                RefreshReports( );
                }
            catch (Exception ex)
                {
                SeltaTro.Forms.ErrorDialog.ShowException( ex );
                }
            }

        /// <summary>
        /// New handler: the name is asked for and checked first, then the editor opens with empty
        /// SQL, an empty filter and no table. The editor can change the name, so it is checked
        /// against the list a second time before the insert.
        /// </summary>
        private void pictureBox1_Click( object sender, EventArgs e )
            {
            try
                {
                string reportName = string.Empty;
                if (Template.Forms.frmDialog.Instance.GetStringValue( "Report Name", ref reportName ) == DialogResult.Cancel)
                    return;

                foreach (var item in listBox1.Items)
                    {
                    if ((string)item == reportName)
                        {
                        SeltaTro.Forms.ErrorDialog.ShowError( string.Format( "A report named '{0}' already exists.", reportName ) );
                        return;
                        }
                    }

                using (ReportEditor editor = new ReportEditor( ))
                    {
                    editor.Report = reportName;
                    editor.SQL = string.Empty;
                    editor.TableId = Guid.Empty;
                    editor.Filter = string.Empty;


                    if (SeltaTro.Forms.PopupDlg.ShowPanel( editor ) == DialogResult.Cancel)
                        return;

                    if (listBox1.Items.Contains( editor.Report ))
                        {
                        SeltaTro.Forms.ErrorDialog.ShowError( string.Format( "A report named '{0}' already exists.", editor.Report ) );
                        return;
                        }

                    string strSQL = "INSERT INTO [Reports] ([Oid], [Name], [SQL], [Table], Filter) VALUES (@Param1, @Param2, @Param3, @Param4, @Param5)";
                    // A fresh Oid is generated here, and the remaining values bind in order to
                    // @Param2 through @Param5.
                    Application.ZendaliaApplication.Session.ExecSQL( strSQL, Guid.NewGuid( ), editor.Report, editor.SQL, editor.TableId, editor.Filter );
                    }

                RefreshReports( );
                }
            catch (Exception ex)
                {
                SeltaTro.Forms.ErrorDialog.ShowException( ex );
                }
            }

        /// <summary>
        /// Keeps Selected in step with the list; a SelectedIndex of -1 means no selection and
        /// clears Selected.
        /// </summary>
        private void listBox1_SelectedIndexChanged( object sender, EventArgs e )
            {
            try
                {
                if (listBox1.SelectedIndex < 0)
                    Selected = string.Empty;
                else
                    Selected = listBox1.Text;
                }
            catch (Exception ex)
                {
                SeltaTro.Forms.ErrorDialog.ShowException( ex );
                }
            }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the manager as a popup with the given name preselected and, on OK, returns the
        /// Reports row whose Name matches the last selection. It returns null on cancel, when the
        /// lookup finds nothing, or after any exception has been shown.
        /// </summary>
        public static DataRow ChooseReport( string Selected )
            {
            try
                {
                using (ReportManager dlg = new ReportManager( ))
                    {
                    dlg.Caption = "Reports";
                    dlg.Selected = Selected;

                    if (SeltaTro.Forms.PopupDlg.ShowPanel( dlg ) == DialogResult.OK)
                        return Application.ZendaliaApplication.Session.FindRecord( "Reports", "Name", dlg.Selected );
                    }

                return null;
                }
            catch (Exception ex)
                {
                SeltaTro.Forms.ErrorDialog.ShowException( ex );
                return null;
                }
            }

        /// <summary>
        /// Fills the list each time the popup is shown, so the Selected value set before ShowPanel
        /// gets highlighted.
        /// </summary>
        private void ReportManager_OnShown( )
            {
            RefreshReports( );             
            }

        /// <summary>
        /// Clears the list and reloads all report names from the database in Name order.
        /// </summary>
        private void RefreshReports( )
            {
            listBox1.Items.Clear( );

            DataTable reports = Application.ZendaliaApplication.Session.GetRecords( "SELECT * FROM [Reports] ORDER BY [Name]" );
            foreach (DataRow row in reports.Rows)
                listBox1.Items.Add( row[ "Name" ].ToString( ) );

            // If the remembered name is no longer listed, for instance after a rename or a delete,
            // IndexOf returns -1 and the list ends with nothing selected.
            if (!string.IsNullOrEmpty( Selected ))
                listBox1.SelectedIndex = listBox1.Items.IndexOf( Selected );
            }

        #endregion

        #region Windows Designer
        protected override void Dispose( bool disposing )
        {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportManager));
            this.panel1 = new System.Windows.Forms.Panel();
            this.imageBox4 = new SeltaTro.Controls.ImageBox();
            this.imageBox3 = new SeltaTro.Controls.ImageBox();
            this.imageBox2 = new SeltaTro.Controls.ImageBox();
            this.imageBox1 = new SeltaTro.Controls.ImageBox();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
            this.panel1.Controls.Add(this.imageBox4);
            this.panel1.Controls.Add(this.imageBox3);
            this.panel1.Controls.Add(this.imageBox2);
            this.panel1.Controls.Add(this.imageBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(463, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(94, 444);
            // 
            // imageBox4
            // 
            this.imageBox4.BackColor = System.Drawing.Color.Transparent;
            this.imageBox4.BorderColor = System.Drawing.Color.Black;
            this.imageBox4.Image = ((System.Drawing.Image)(resources.GetObject("imageBox4.Image")));
            this.imageBox4.ImageName = null;
            this.imageBox4.Location = new System.Drawing.Point(15, 267);
            this.imageBox4.Name = "imageBox4";
            this.imageBox4.Size = new System.Drawing.Size(64, 64);
            this.imageBox4.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
            this.imageBox4.TabIndex = 10;
            this.imageBox4.Text = "imageBox4";
            this.imageBox4.Click += new System.EventHandler(this.pictureBox4_Click);
            // 
            // imageBox3
            // 
            this.imageBox3.BackColor = System.Drawing.Color.Transparent;
            this.imageBox3.BorderColor = System.Drawing.Color.Black;
            this.imageBox3.Image = ((System.Drawing.Image)(resources.GetObject("imageBox3.Image")));
            this.imageBox3.ImageName = null;
            this.imageBox3.Location = new System.Drawing.Point(15, 186);
            this.imageBox3.Name = "imageBox3";
            this.imageBox3.Size = new System.Drawing.Size(64, 64);
            this.imageBox3.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
            this.imageBox3.TabIndex = 9;
            this.imageBox3.Text = "imageBox3";
            this.imageBox3.Click += new System.EventHandler(this.pictureBox3_Click);
            // 
            // imageBox2
            // 
            this.imageBox2.BackColor = System.Drawing.Color.Transparent;
            this.imageBox2.BorderColor = System.Drawing.Color.Black;
            this.imageBox2.Image = ((System.Drawing.Image)(resources.GetObject("imageBox2.Image")));
            this.imageBox2.ImageName = null;
            this.imageBox2.Location = new System.Drawing.Point(15, 105);
            this.imageBox2.Name = "imageBox2";
            this.imageBox2.Size = new System.Drawing.Size(64, 64);
            this.imageBox2.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
            this.imageBox2.TabIndex = 8;
            this.imageBox2.Text = "imageBox2";
            this.imageBox2.Click += new System.EventHandler(this.pictureBox2_Click);
            // 
            // imageBox1
            // 
            this.imageBox1.BackColor = System.Drawing.Color.Transparent;
            this.imageBox1.BorderColor = System.Drawing.Color.Black;
            this.imageBox1.Image = ((System.Drawing.Image)(resources.GetObject("imageBox1.Image")));
            this.imageBox1.ImageName = null;
            this.imageBox1.Location = new System.Drawing.Point(15, 24);
            this.imageBox1.Name = "imageBox1";
            this.imageBox1.Size = new System.Drawing.Size(64, 64);
            this.imageBox1.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
            this.imageBox1.TabIndex = 4;
            this.imageBox1.Text = "imageBox1";
            this.imageBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // listBox1
            // 
            this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox1.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold);
            this.listBox1.Location = new System.Drawing.Point(0, 0);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(463, 427);
            this.listBox1.TabIndex = 4;
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // ReportManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.panel1);
            this.Name = "ReportManager";
            this.Size = new System.Drawing.Size(557, 444);
            this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.ReportManager_OnShown);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private SeltaTro.Controls.ImageBox imageBox4;
        private SeltaTro.Controls.ImageBox imageBox3;
        private SeltaTro.Controls.ImageBox imageBox2;
        private SeltaTro.Controls.ImageBox imageBox1;
        /// <summary>
        /// Holds report names only; every handler resolves the database row from the displayed
        /// text.
        /// </summary>
        private System.Windows.Forms.ListBox listBox1;


        #endregion
        }
    }

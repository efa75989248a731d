/*
 * Edits four report settings in a popup: a name, an SQL text, a filter and a table. The first
 * three are changed through a string prompt that commits only on OK. The table is kept as an Oid
 * in TableId, with its name mirrored on another button. The caller sets the properties before
 * showing the panel and reads them back afterwards. TableId must already be set when the panel is
 * shown, because the shown handler looks up its name at that point. Handler errors are reported by
 * their message only.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;


namespace SeltaTro.Template.Admin
    {
    /// <summary>
    /// Popup panel editing a report's name, SQL, filter and table. The values live in the button
    /// texts and the table id in a property, and the caller reads them back after the panel closes.
    /// </summary>
    public class ReportEditor : SeltaTro.Controls.PopupPanel
        {
        #region Properties

        /// <summary>
        /// Setting the name also sets the panel caption, so the title follows any rename made with
        /// the name button.
        /// </summary>
        public string Report
            {
            get { return button3.Text; }
            set
                {
                button3.Text = value;
                Caption = value;
                }
            }

        public string SQL
            {
            get { return button2.Text; }
            set { button2.Text = value; }
            }

        public string Filter
            {
            get { return button4.Text; }
            set { button4.Text = value; }
            }

        /// <summary>
        /// Table cleared after an export, or Guid.Empty for none.
        /// </summary>
        public Guid TableId { get; set; }

        #endregion

        #region Constructors

        public ReportEditor()
            {
            InitializeComponent( );
            }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Turns the table id into its name when the panel is shown. An id with no matching row
        /// gives an empty name.
        /// </summary>
        private void ReportEditor_OnShown( )
            {
            // Searches the Tables records for the row whose Oid equals TableId; the Name column is
            // read only when a row comes back.
            DataRow dataRow = Application.ZendaliaApplication.Session.FindRecord( "Tables", "Oid", TableId );
            if (dataRow == null)
                button1.Text = string.Empty;
            else
                button1.Text = dataRow[ "Name" ].ToString( );
            }

        private void button3_Click( object sender, EventArgs e )
            {
            try
                {
                // The prompt starts from the current name, and Cancel leaves both the button text
                // and the caption unchanged.
                string strValue = Report;
                if (Template.Forms.frmDialog.Instance.GetStringValue( "Name", ref strValue ) == DialogResult.OK)
                    Report = strValue;
                }
            catch (Exception ex)
                {
                SeltaTro.Forms.ErrorDialog.ShowError( ex.Message );
                }
            }

        private void button2_Click( object sender, EventArgs e )
            {
            try
                {
                // As with the name, the prompt is seeded with the current SQL and only OK replaces
                // it; the text is neither checked nor run here.
                string strValue = SQL;
                if (Template.Forms.frmDialog.Instance.GetStringValue( "SQL", ref strValue ) == DialogResult.OK)
                    SQL = strValue;
                }
            catch (Exception ex)
                {
                SeltaTro.Forms.ErrorDialog.ShowError( ex.Message );
                }
            }

        private void button4_Click( object sender, EventArgs e )
            {
            try
                {
                string strValue = Filter;
                if (Template.Forms.frmDialog.Instance.GetStringValue( "Filter", ref strValue ) == DialogResult.OK)
                    Filter = strValue;
                }
            catch (Exception ex)
                {
                SeltaTro.Forms.ErrorDialog.ShowError( ex.Message );
                }
            }

        /// <summary>
        /// Cancelling the chooser clears the table, as the sequence editor does.
        /// </summary>
        private void button1_Click( object sender, EventArgs e )
            {
            try
                {
                // The current table name is passed to the chooser, and a returned row supplies
                // both the stored id and the displayed name.
                DataRow dataRow = TableManager.ChooseTable( button1.Text );
                if (dataRow == null)
                    {
                    TableId = Guid.Empty;
                    button1.Text = string.Empty;
                    }
                else
                    {
                    // The cast requires the Oid column to hold a Guid. Any other type throws and
                    // is shown as an error before either field changes, so the previous table
                    // stays.
                    TableId = (Guid)dataRow[ "Oid" ];
                    button1.Text = dataRow[ "Name" ].ToString( );
                    }
                }
            catch (Exception ex)
                {
                SeltaTro.Forms.ErrorDialog.ShowError( ex.Message );
                }
            }

        #endregion

        #region Windows Designer

        /// <summary>
        /// Frees the designer's component container, if one was created, before the base panel is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.label3D3 = new SeltaTro.Controls.Label3D();
            this.button3 = new System.Windows.Forms.Button();
            this.label3D2 = new SeltaTro.Controls.Label3D();
            this.button2 = new System.Windows.Forms.Button();
            this.label3D4 = new SeltaTro.Controls.Label3D();
            this.button4 = new System.Windows.Forms.Button();
            this.label3D1 = new SeltaTro.Controls.Label3D();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label3D3
            // 
            this.label3D3.BackColor = System.Drawing.Color.Transparent;
            this.label3D3.BorderColor = System.Drawing.Color.Black;
            this.label3D3.BorderWidth = 0;
            this.label3D3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.label3D3.ForeColor = System.Drawing.Color.Black;
            this.label3D3.HighlightColor = System.Drawing.Color.White;
            this.label3D3.Location = new System.Drawing.Point(3, 3);
            this.label3D3.Name = "label3D3";
            this.label3D3.Offset = 2;
            this.label3D3.Rotation = 0;
            this.label3D3.ShadowColor = System.Drawing.Color.DarkGray;
            this.label3D3.Size = new System.Drawing.Size(101, 30);
            this.label3D3.TabIndex = 8;
            this.label3D3.Text = "Name";
            this.label3D3.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D3.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // button3
            // 
            this.button3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.button3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.button3.Location = new System.Drawing.Point(3, 37);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(460, 42);
            this.button3.TabIndex = 7;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // label3D2
            // 
            this.label3D2.BackColor = System.Drawing.Color.Transparent;
            this.label3D2.BorderColor = System.Drawing.Color.Black;
            this.label3D2.BorderWidth = 0;
            this.label3D2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.label3D2.ForeColor = System.Drawing.Color.Black;
            this.label3D2.HighlightColor = System.Drawing.Color.White;
            this.label3D2.Location = new System.Drawing.Point(3, 85);
            this.label3D2.Name = "label3D2";
            this.label3D2.Offset = 2;
            this.label3D2.Rotation = 0;
            this.label3D2.ShadowColor = System.Drawing.Color.DarkGray;
            this.label3D2.Size = new System.Drawing.Size(101, 30);
            this.label3D2.TabIndex = 10;
            this.label3D2.Text = "SQL";
            this.label3D2.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D2.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.button2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.button2.Location = new System.Drawing.Point(3, 119);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(460, 42);
            this.button2.TabIndex = 9;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // label3D4
            // 
            this.label3D4.BackColor = System.Drawing.Color.Transparent;
            this.label3D4.BorderColor = System.Drawing.Color.Black;
            this.label3D4.BorderWidth = 0;
            this.label3D4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.label3D4.ForeColor = System.Drawing.Color.Black;
            this.label3D4.HighlightColor = System.Drawing.Color.White;
            this.label3D4.Location = new System.Drawing.Point(3, 167);
            this.label3D4.Name = "label3D4";
            this.label3D4.Offset = 2;
            this.label3D4.Rotation = 0;
            this.label3D4.ShadowColor = System.Drawing.Color.DarkGray;
            this.label3D4.Size = new System.Drawing.Size(101, 30);
            this.label3D4.TabIndex = 12;
            this.label3D4.Text = "Filter";
            this.label3D4.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D4.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // button4
            // 
            this.button4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.button4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.button4.Location = new System.Drawing.Point(3, 201);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(460, 42);
            this.button4.TabIndex = 11;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // label3D1
            // 
            this.label3D1.BackColor = System.Drawing.Color.Transparent;
            this.label3D1.BorderColor = System.Drawing.Color.Black;
            this.label3D1.BorderWidth = 0;
            this.label3D1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.label3D1.ForeColor = System.Drawing.Color.Black;
            this.label3D1.HighlightColor = System.Drawing.Color.White;
            this.label3D1.Location = new System.Drawing.Point(3, 249);
            this.label3D1.Name = "label3D1";
            this.label3D1.Offset = 2;
            this.label3D1.Rotation = 0;
            this.label3D1.ShadowColor = System.Drawing.Color.DarkGray;
            this.label3D1.Size = new System.Drawing.Size(101, 30);
            this.label3D1.TabIndex = 14;
            this.label3D1.Text = "Table";
            this.label3D1.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.button1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.button1.Location = new System.Drawing.Point(3, 283);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(460, 42);
            this.button1.TabIndex = 13;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // ReportEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label3D1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label3D4);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.label3D2);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.label3D3);
            this.Controls.Add(this.button3);
            this.Name = "ReportEditor";
            this.Size = new System.Drawing.Size(467, 381);
            this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.ReportEditor_OnShown);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Each button holds the value its label names: button3 the name, button2 the SQL, button4
        /// the filter and button1 the table.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private SeltaTro.Controls.Label3D label3D3;
        private System.Windows.Forms.Button button3;
        private SeltaTro.Controls.Label3D label3D2;
        private System.Windows.Forms.Button button2;
        private SeltaTro.Controls.Label3D label3D4;
        private System.Windows.Forms.Button button4;
        private SeltaTro.Controls.Label3D label3D1;
        private System.Windows.Forms.Button button1;

        #endregion
        }
    }

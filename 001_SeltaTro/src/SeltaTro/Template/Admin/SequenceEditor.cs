/*
 * Edits one sequence's name, table and template in a popup: the caller sets the ids and name
 * before showing it and reads them back afterwards. The three buttons serve as both display and
 * input, because their Text is the backing store for SequenceName, TableName and TemplateName,
 * while the ids live in separate properties. When the panel is shown, the names are looked up from
 * the ids in the Tables and Templates records, and the picker buttons keep each id and name in
 * step when the user chooses another. The image button opens StepManager for the same SequenceId.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Aurora.Properties;


namespace SeltaTro.Template.Admin
    {
    public class SequenceEditor : SeltaTro.Controls.PopupPanel
        {
        #region Properties

        public Guid SequenceId { get; set; }

        /// <summary>
        /// Stored in button3's text and mirrored into the popup caption.
        /// </summary>
        public string SequenceName
            {
            get { return button3.Text; }
            set 
                { 
                button3.Text = value;
                Caption = value;
                }
            }

        /// <summary>
        /// The ids are independent of the names: changing TableId or TemplateId leaves the button
        /// text unchanged until the next OnShown or pick.
        /// </summary>
        public Guid TableId { get; set; }

        public string TableName
            {
            get { return button1.Text; }
            set
                {
                button1.Text = value;
                }
            }

        public Guid TemplateId { get; set; }

        public string TemplateName
            {
            get { return button2.Text; }
            set 
                {
                button2.Text = value;
                }
            }

        #endregion

        #region Constructors

        public SequenceEditor()
            {
            InitializeComponent( );
            }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Turns TableId and TemplateId into display names each time the panel is shown; an id with
        /// no matching record shows as an empty button.
        /// </summary>
        private void SequenceEditor_OnShown( )
            {
            DataRow dataRow = Application.ZendaliaApplication.Session.FindRecord( "Tables", "Oid", TableId ); 
            if (dataRow == null)
                TableName = string.Empty;
            else
                TableName = dataRow[ "Name" ].ToString( );

            dataRow = Application.ZendaliaApplication.Session.FindRecord( "Templates", "Oid", TemplateId ); 
            if (dataRow == null)
                TemplateName = string.Empty;
            else
                TemplateName = dataRow[ "Name" ].ToString( );
            }

        private void button3_Click( object sender, EventArgs e )
            {
            try
                {
                // The current name seeds the prompt, and only OK replaces it.
                string strValue = SequenceName;
                if (Template.Forms.frmDialog.Instance.GetStringValue( "Name", ref strValue ) == DialogResult.OK)
                    SequenceName = strValue;
                }
            catch (Exception ex)
                {
                SeltaTro.Forms.ErrorDialog.ShowError( ex.Message );
                }
            }

        private void imageBox1_Click( object sender, EventArgs e )
            {
            try
                {
                // Opens the step list for this sequence with the sequence name as its caption;
                // nothing is read back afterwards.
                using (StepManager dlg = new StepManager( ))
                    {
                    dlg.SequenceId = SequenceId;
                    dlg.Caption = SequenceName;

                    SeltaTro.Forms.PopupDlg.ShowPanel( dlg );
                    }
                }
            catch (Exception ex)
                {
                SeltaTro.Forms.ErrorDialog.ShowError( ex.Message );
                }
            }

        /// <summary>
        /// Picks a table, starting from the current name. When no row comes back, the table is
        /// cleared to Guid.Empty with an empty name, and a NULL Name also shows as empty.
        /// </summary>
        private void button1_Click( object sender, EventArgs e )
            {
            try
                {
                DataRow dataRow = TableManager.ChooseTable( TableName );
                if (dataRow == null)
                    {
                    TableId = Guid.Empty;
                    TableName = string.Empty;
                    }
                else
                    {
                    TableId = (Guid)dataRow[ "Oid" ];
                    if (dataRow.IsNull( "Name" ))
                        TableName = string.Empty;
                    else
                        TableName = dataRow[ "Name" ].ToString( );
                    }
                }
            catch (Exception ex)
                {
                SeltaTro.Forms.ErrorDialog.ShowError( ex.Message );
                }
            }

        /// <summary>
        /// Unlike the table picker, getting no row back here keeps the current template rather than
        /// clearing it.
        /// </summary>
        private void button2_Click( object sender, EventArgs e )
            {
            try
                {
                DataRow dataRow = TemplateManager.ChooseTemplate( TemplateName );
                if (dataRow != null)
                    {
                    TemplateId = (Guid)dataRow[ "Oid" ];
                    if (dataRow.IsNull( "Name" ))
                        TemplateName = string.Empty;
                    else
                        TemplateName = dataRow[ "Name" ].ToString( );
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
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in InitializeComponent, so only base.Dispose does any
            // work here.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SequenceEditor));
            this.label3D3 = new SeltaTro.Controls.Label3D();
            this.button3 = new System.Windows.Forms.Button();
            this.label3D1 = new SeltaTro.Controls.Label3D();
            this.button1 = new System.Windows.Forms.Button();
            this.label3D2 = new SeltaTro.Controls.Label3D();
            this.button2 = new System.Windows.Forms.Button();
            this.imageBox1 = new SeltaTro.Controls.ImageBox();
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
            this.button3.Size = new System.Drawing.Size(366, 42);
            this.button3.TabIndex = 7;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // label3D1
            // 
            this.label3D1.BackColor = System.Drawing.Color.Transparent;
            this.label3D1.BorderColor = System.Drawing.Color.Black;
            this.label3D1.BorderWidth = 0;
            this.label3D1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.label3D1.ForeColor = System.Drawing.Color.Black;
            this.label3D1.HighlightColor = System.Drawing.Color.White;
            this.label3D1.Location = new System.Drawing.Point(3, 85);
            this.label3D1.Name = "label3D1";
            this.label3D1.Offset = 2;
            this.label3D1.Rotation = 0;
            this.label3D1.ShadowColor = System.Drawing.Color.DarkGray;
            this.label3D1.Size = new System.Drawing.Size(101, 30);
            this.label3D1.TabIndex = 10;
            this.label3D1.Text = "Table";
            this.label3D1.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.button1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.button1.Location = new System.Drawing.Point(3, 119);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(460, 42);
            this.button1.TabIndex = 9;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label3D2
            // 
            this.label3D2.BackColor = System.Drawing.Color.Transparent;
            this.label3D2.BorderColor = System.Drawing.Color.Black;
            this.label3D2.BorderWidth = 0;
            this.label3D2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.label3D2.ForeColor = System.Drawing.Color.Black;
            this.label3D2.HighlightColor = System.Drawing.Color.White;
            this.label3D2.Location = new System.Drawing.Point(3, 167);
            this.label3D2.Name = "label3D2";
            this.label3D2.Offset = 2;
            this.label3D2.Rotation = 0;
            this.label3D2.ShadowColor = System.Drawing.Color.DarkGray;
            this.label3D2.Size = new System.Drawing.Size(101, 30);
            this.label3D2.TabIndex = 12;
            this.label3D2.Text = "Template";
            this.label3D2.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D2.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.button2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.button2.Location = new System.Drawing.Point(3, 201);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(460, 42);
            this.button2.TabIndex = 11;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // imageBox1
            // 
            this.imageBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.imageBox1.BackColor = System.Drawing.Color.Transparent;
            this.imageBox1.BorderColor = System.Drawing.Color.Black;
            this.imageBox1.Image = ((System.Drawing.Image)(resources.GetObject("imageBox1.Image")));
            this.imageBox1.ImageName = null;
            this.imageBox1.Location = new System.Drawing.Point(387, 15);
            this.imageBox1.Name = "imageBox1";
            this.imageBox1.Size = new System.Drawing.Size(76, 64);
            this.imageBox1.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Center;
            this.imageBox1.TabIndex = 13;
            this.imageBox1.Text = "imageBox1";
            this.imageBox1.Click += new System.EventHandler(this.imageBox1_Click);
            // 
            // SequenceEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.imageBox1);
            this.Controls.Add(this.label3D2);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.label3D1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label3D3);
            this.Controls.Add(this.button3);
            this.Name = "SequenceEditor";
            this.Size = new System.Drawing.Size(467, 381);
            this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.SequenceEditor_OnShown);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private SeltaTro.Controls.Label3D label3D3;
        private System.Windows.Forms.Button button3;
        private SeltaTro.Controls.Label3D label3D1;
        private System.Windows.Forms.Button button1;
        private SeltaTro.Controls.Label3D label3D2;
        private System.Windows.Forms.Button button2;
        /// <summary>
        /// Opens the step list, and is anchored top-right so it follows the right edge when the
        /// panel widens.
        /// </summary>
        private SeltaTro.Controls.ImageBox imageBox1;


        #endregion
        }
    }

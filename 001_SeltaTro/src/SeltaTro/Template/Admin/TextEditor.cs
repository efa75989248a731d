/*
 * Edits a text body in a multi-line box, with an optional name row above it. The caller sets
 * Filename and Template, can hide the name row with AllowRename, shows the panel, and reads both
 * properties back afterwards. Setting Filename directly does not change the caption; only a rename
 * through the name button does.
 */
using System;
using System.Windows.Forms;
using SeltaTro.Controls;
using SeltaTro.Forms;
using SeltaTro.Template.Forms;

namespace SeltaTro.Template.Admin
{
    /// <summary>
    /// Popup panel editing a block of text: a ticket template, header or footer, or a transmit
    /// format. With AllowRename the name button renames it, and the caption follows the name.
    /// </summary>
    public class TextEditor : PopupPanel
    {
        /// <summary>
        /// Starts true to match the name panel, which is visible by default.
        /// </summary>
        private bool _AllowRename = true;

        /// <summary>
        /// Name of the text, shown on the name button.
        /// </summary>
        public string Filename
        {
            get { return button1.Text; }
            set { button1.Text = value; }
        }

        /// <summary>
        /// Shows the name row; when false the text alone is edited.
        /// </summary>
        public bool AllowRename
        {
            get { return _AllowRename; }
            set
            {
                _AllowRename = value;
                // Hiding the top-docked panel lets the fill-docked text box take the space it
                // leaves.
                panel1.Visible = value;
            }
        }

        public string Template
        {
            // Returned as typed, including line breaks and tabs, since the box accepts both Return
            // and Tab.
            get { return textBox1.Text; }
            set { textBox1.Text = value; }
        }

        public TextEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cancelling the prompt or entering an empty name keeps the previous name.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                string name = Filename;
                if (frmDialog.Instance.GetStringValue("Name", ref name) == DialogResult.Cancel)
                    return;
                if (string.IsNullOrEmpty(name))
                    return;

                // Both are set together so that the title and the name button always agree after a
                // rename.
                Filename = name;
                Caption = name;
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private SeltaTro.Controls.Label3D label3D1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox textBox1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.label3D1 = new SeltaTro.Controls.Label3D();
            this.button1 = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.label3D1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(467, 48);
            // 
            // label3D1
            // 
            this.label3D1.BackColor = System.Drawing.Color.Transparent;
            this.label3D1.BorderColor = System.Drawing.Color.Black;
            this.label3D1.BorderWidth = 0;
            this.label3D1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.label3D1.ForeColor = System.Drawing.Color.Black;
            this.label3D1.HighlightColor = System.Drawing.Color.White;
            this.label3D1.Location = new System.Drawing.Point(3, 9);
            this.label3D1.Name = "label3D1";
            this.label3D1.Offset = 2;
            this.label3D1.Rotation = 0;
            this.label3D1.ShadowColor = System.Drawing.Color.DarkGray;
            this.label3D1.Size = new System.Drawing.Size(101, 30);
            this.label3D1.TabIndex = 8;
            this.label3D1.Text = "Name";
            this.label3D1.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.button1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.button1.Location = new System.Drawing.Point(110, 3);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(354, 42);
            this.button1.TabIndex = 7;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // textBox1
            // 
            this.textBox1.AcceptsReturn = true;
            this.textBox1.AcceptsTab = true;
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox1.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Bold);
            this.textBox1.Location = new System.Drawing.Point(0, 48);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox1.Size = new System.Drawing.Size(467, 333);
            this.textBox1.TabIndex = 9;
            this.textBox1.WordWrap = false;
            // 
            // TextEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.panel1);
            this.Name = "TextEditor";
            this.Size = new System.Drawing.Size(467, 381);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}

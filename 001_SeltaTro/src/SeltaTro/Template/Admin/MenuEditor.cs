/*
 * Shows one Menu row's values on a touch panel and lets the user change each one through a dialog.
 * MenuEditor_OnShown copies the row into the button texts and the icon box. Each click handler
 * then asks for a new value, writes it straight into Item and updates its own button. Cancelling
 * any dialog leaves both the row and the button unchanged. Saving is left to whoever shows the
 * panel.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SeltaTro.Forms;
using SeltaTro.Garvevo;
using SeltaTro.Template.Application;
using SeltaTro.Template.Forms;

namespace SeltaTro.Template.Admin
{
    /// <summary>
    /// Popup panel editing one main menu item: its caption, the macro it runs, its place in the
    /// menu (Index), whether it shows, and its icon.
    /// </summary>
    public class MenuEditor : SeltaTro.Controls.PopupPanel
    {
        /// <summary>
        /// A Menu row; it must be set before the panel is shown. Edits write straight into it.
        /// </summary>
        public DataRow Item { get; set; }

        public MenuEditor()
        {
            InitializeComponent();
        }

        private void MenuEditor_OnShown()
        {
            // OnShown reads Item with no null check, so a caller that shows the panel before
            // setting Item gets an exception here.
            button1.Text = Item["Index"].ToString();
            button3.Text = Item["Caption"].ToString();
            // A null Sequence is looked up as Guid.Empty. If the lookup returns null, the macro
            // button is left blank rather than failing.
            DataRow sequence = ZendaliaApplication.Session.FindRecord("Sequences", "Oid", Item.IsNull("Sequence") ? Guid.Empty : Item["Sequence"]);
            button2.Text = (sequence == null) ? string.Empty : sequence["Name"].ToString();
            // A null IsEnabled counts as enabled, as the main menu reads it.
            button4.Text = (Item.IsNull("IsEnabled") || Convert.ToBoolean(Item["IsEnabled"])) ? "Yes" : "No";
            // With a null Icon the box keeps the image it already has.
            if (!Item.IsNull("Icon"))
                imageBox1.Image = new Bitmap(new MemoryStream((byte[])Item["Icon"]));
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // A null Index starts the numeric dialog at 0.
            double index = Item.IsNull("Index") ? 0 : Convert.ToDouble(Item["Index"]);
            if (frmDialog.Instance.GetNumericValue("Index", ref index) == DialogResult.Cancel)
                return;

            // The cast truncates toward zero, so an entry of 3.7 is stored as 3 and -2.5 as -2.
            // The button then shows the stored int, not the typed value.
            Item["Index"] = (int)index;
            button1.Text = Item["Index"].ToString();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // The edit starts from the button text, which OnShown and earlier edits keep equal to
            // Item["Caption"].
            string caption = button3.Text;
            if (frmDialog.Instance.GetStringValue("Caption", ref caption) == DialogResult.Cancel)
                return;

            Item["Caption"] = caption;
            button3.Text = caption;
        }

        /// <summary>
        /// Cancelling the chooser keeps the current macro.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            // The chooser is given the name now shown, not the Oid.
            DataRow sequence = SequenceManager.ChooseSequence(button2.Text);
            if (sequence == null)
                return;

            Item["Sequence"] = sequence["Oid"];
            button2.Text = sequence["Name"].ToString();
        }

        private void button4_Click(object sender, EventArgs e)
        {
            // The new state is derived from the button text. "Yes" becomes false and any other
            // text becomes true, so a row shown with a null IsEnabled turns off on its first
            // click.
            bool enabled = button4.Text != "Yes";
            Item["IsEnabled"] = enabled;
            button4.Text = enabled ? "Yes" : "No";
        }

        /// <summary>
        /// The icon is a picture picked from the USB drive; its file's bytes are stored in the row.
        /// </summary>
        private void imageBox1_Click(object sender, EventArgs e)
        {
            try
            {
                using (OpenFileDialog dlg = new OpenFileDialog())
                {
                    dlg.InitialDirectory = ScaleManager.USBDrive;
                    dlg.Filter = "Images|*.jpg;*.png;*.bmp";
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        byte[] icon = File.ReadAllBytes(dlg.FileName);
                        // The Bitmap is built before the row is written. A file that isn't a
                        // readable image throws into the catch and leaves the old icon in both the
                        // row and the box.
                        imageBox1.Image = new Bitmap(new MemoryStream(icon));
                        Item["Icon"] = icon;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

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
            this.label3D1 = new SeltaTro.Controls.Label3D();
            this.button1 = new System.Windows.Forms.Button();
            this.label3D3 = new SeltaTro.Controls.Label3D();
            this.button3 = new System.Windows.Forms.Button();
            this.label3D2 = new SeltaTro.Controls.Label3D();
            this.button2 = new System.Windows.Forms.Button();
            this.label3D4 = new SeltaTro.Controls.Label3D();
            this.button4 = new System.Windows.Forms.Button();
            this.label3D5 = new SeltaTro.Controls.Label3D();
            this.imageBox1 = new SeltaTro.Controls.ImageBox();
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
            this.label3D1.Text = "Index";
            this.label3D1.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.Silver;
            this.button1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.button1.Location = new System.Drawing.Point(3, 39);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(67, 42);
            this.button1.TabIndex = 17;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label3D3
            // 
            this.label3D3.BackColor = System.Drawing.Color.Transparent;
            this.label3D3.BorderColor = System.Drawing.Color.Black;
            this.label3D3.BorderWidth = 0;
            this.label3D3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.label3D3.ForeColor = System.Drawing.Color.Black;
            this.label3D3.HighlightColor = System.Drawing.Color.White;
            this.label3D3.Location = new System.Drawing.Point(74, 3);
            this.label3D3.Name = "label3D3";
            this.label3D3.Offset = 2;
            this.label3D3.Rotation = 0;
            this.label3D3.ShadowColor = System.Drawing.Color.DarkGray;
            this.label3D3.Size = new System.Drawing.Size(101, 30);
            this.label3D3.TabIndex = 20;
            this.label3D3.Text = "Caption";
            this.label3D3.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D3.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // button3
            // 
            this.button3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.button3.BackColor = System.Drawing.Color.Silver;
            this.button3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.button3.Location = new System.Drawing.Point(74, 39);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(241, 42);
            this.button3.TabIndex = 19;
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
            this.label3D2.Location = new System.Drawing.Point(3, 87);
            this.label3D2.Name = "label3D2";
            this.label3D2.Offset = 2;
            this.label3D2.Rotation = 0;
            this.label3D2.ShadowColor = System.Drawing.Color.DarkGray;
            this.label3D2.Size = new System.Drawing.Size(101, 30);
            this.label3D2.TabIndex = 38;
            this.label3D2.Text = "Macro";
            this.label3D2.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D2.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.button2.BackColor = System.Drawing.Color.Silver;
            this.button2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.button2.Location = new System.Drawing.Point(3, 123);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(312, 42);
            this.button2.TabIndex = 37;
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
            this.label3D4.Location = new System.Drawing.Point(3, 171);
            this.label3D4.Name = "label3D4";
            this.label3D4.Offset = 2;
            this.label3D4.Rotation = 0;
            this.label3D4.ShadowColor = System.Drawing.Color.DarkGray;
            this.label3D4.Size = new System.Drawing.Size(101, 30);
            this.label3D4.TabIndex = 40;
            this.label3D4.Text = "Enabled";
            this.label3D4.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D4.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // button4
            // 
            this.button4.BackColor = System.Drawing.Color.Silver;
            this.button4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.button4.Location = new System.Drawing.Point(3, 207);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(101, 42);
            this.button4.TabIndex = 39;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // label3D5
            // 
            this.label3D5.BackColor = System.Drawing.Color.Transparent;
            this.label3D5.BorderColor = System.Drawing.Color.Black;
            this.label3D5.BorderWidth = 0;
            this.label3D5.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.label3D5.ForeColor = System.Drawing.Color.Black;
            this.label3D5.HighlightColor = System.Drawing.Color.White;
            this.label3D5.Location = new System.Drawing.Point(160, 171);
            this.label3D5.Name = "label3D5";
            this.label3D5.Offset = 2;
            this.label3D5.Rotation = 0;
            this.label3D5.ShadowColor = System.Drawing.Color.DarkGray;
            this.label3D5.Size = new System.Drawing.Size(101, 30);
            this.label3D5.TabIndex = 42;
            this.label3D5.Text = "Icon";
            this.label3D5.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D5.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // imageBox1
            // 
            this.imageBox1.BackColor = System.Drawing.Color.Silver;
            this.imageBox1.BorderColor = System.Drawing.Color.Black;
            this.imageBox1.Image = null;
            this.imageBox1.ImageName = null;
            this.imageBox1.Location = new System.Drawing.Point(160, 207);
            this.imageBox1.Name = "imageBox1";
            this.imageBox1.Size = new System.Drawing.Size(64, 64);
            this.imageBox1.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
            this.imageBox1.TabIndex = 41;
            this.imageBox1.Text = "imageBox1";
            this.imageBox1.Click += new System.EventHandler(this.imageBox1_Click);
            // 
            // MenuEditor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.imageBox1);
            this.Controls.Add(this.label3D5);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.label3D4);
            this.Controls.Add(this.label3D2);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.label3D3);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.label3D1);
            this.Controls.Add(this.button1);
            this.Name = "MenuEditor";
            this.Size = new System.Drawing.Size(322, 353);
            this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.MenuEditor_OnShown);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Each button shows one field's current value and opens its editor; the labels are fixed
        /// captions.
        /// </summary>
        private SeltaTro.Controls.Label3D label3D1;
        private System.Windows.Forms.Button button1;
        private SeltaTro.Controls.Label3D label3D3;
        private System.Windows.Forms.Button button3;
        private SeltaTro.Controls.Label3D label3D2;
        private System.Windows.Forms.Button button2;
        private SeltaTro.Controls.Label3D label3D4;
        private System.Windows.Forms.Button button4;
        private SeltaTro.Controls.Label3D label3D5;
        private SeltaTro.Controls.ImageBox imageBox1;
    }
}

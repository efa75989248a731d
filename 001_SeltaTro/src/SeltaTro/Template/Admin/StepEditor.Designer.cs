namespace SeltaTro.Template.Admin
{
    partial class StepEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepEditor));
            panel1 = new System.Windows.Forms.Panel();
            imageBox1 = new SeltaTro.Controls.ImageBox();
            label3D3 = new SeltaTro.Controls.Label3D();
            label3D2 = new SeltaTro.Controls.Label3D();
            label3D1 = new SeltaTro.Controls.Label3D();
            button3 = new System.Windows.Forms.Button();
            button2 = new System.Windows.Forms.Button();
            button1 = new System.Windows.Forms.Button();
            panel2 = new System.Windows.Forms.Panel();
            Option3 = new System.Windows.Forms.Button();
            Option4 = new System.Windows.Forms.Button();
            lblOption4 = new SeltaTro.Controls.Label3D();
            lblOption3 = new SeltaTro.Controls.Label3D();
            Option1 = new System.Windows.Forms.Button();
            Option2 = new System.Windows.Forms.Button();
            lblOption2 = new SeltaTro.Controls.Label3D();
            lblOption1 = new SeltaTro.Controls.Label3D();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();

            //Layout

            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;

            //
            // panel1
            //
            panel1.BackColor = System.Drawing.Color.Gainsboro;
            panel1.Controls.Add(imageBox1);
            panel1.Controls.Add(label3D3);
            panel1.Controls.Add(label3D2);
            panel1.Controls.Add(label3D1);
            panel1.Controls.Add(button3);
            panel1.Controls.Add(button2);
            panel1.Controls.Add(button1);
            panel1.Dock = System.Windows.Forms.DockStyle.Top;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(601, 169);
            //
            // imageBox1
            //
            imageBox1.BackColor = System.Drawing.Color.Transparent;
            imageBox1.BorderColor = System.Drawing.Color.Black;
            imageBox1.Image = (System.Drawing.Image)resources.GetObject("imageBox1.Image");
            imageBox1.ImageName = null;
            imageBox1.Location = new System.Drawing.Point(6, 99);
            imageBox1.Name = "imageBox1";
            imageBox1.Size = new System.Drawing.Size(64, 64);
            imageBox1.StretchMode = SeltaTro.Controls.ImageBox.ImageMode.Stretch;
            imageBox1.TabIndex = 19;
            imageBox1.Text = "imageBox1";
            imageBox1.Click += new System.EventHandler(imageBox1_Click);
            //
            // label3D3
            //
            label3D3.BackColor = System.Drawing.Color.Transparent;
            label3D3.BorderColor = System.Drawing.Color.Black;
            label3D3.BorderWidth = 0;
            label3D3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            label3D3.ForeColor = System.Drawing.Color.Black;
            label3D3.HighlightColor = System.Drawing.Color.White;
            label3D3.Location = new System.Drawing.Point(76, 87);
            label3D3.Name = "label3D3";
            label3D3.Offset = 2;
            label3D3.Rotation = 0;
            label3D3.ShadowColor = System.Drawing.Color.DarkGray;
            label3D3.Size = new System.Drawing.Size(101, 30);
            label3D3.TabIndex = 18;
            label3D3.Text = "Caption";
            label3D3.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            label3D3.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            //
            // label3D2
            //
            label3D2.BackColor = System.Drawing.Color.Transparent;
            label3D2.BorderColor = System.Drawing.Color.Black;
            label3D2.BorderWidth = 0;
            label3D2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            label3D2.ForeColor = System.Drawing.Color.Black;
            label3D2.HighlightColor = System.Drawing.Color.White;
            label3D2.Location = new System.Drawing.Point(76, 3);
            label3D2.Name = "label3D2";
            label3D2.Offset = 2;
            label3D2.Rotation = 0;
            label3D2.ShadowColor = System.Drawing.Color.DarkGray;
            label3D2.Size = new System.Drawing.Size(101, 30);
            label3D2.TabIndex = 17;
            label3D2.Text = "Variable";
            label3D2.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            label3D2.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            //
            // label3D1
            //
            label3D1.BackColor = System.Drawing.Color.Transparent;
            label3D1.BorderColor = System.Drawing.Color.Black;
            label3D1.BorderWidth = 0;
            label3D1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            label3D1.ForeColor = System.Drawing.Color.Black;
            label3D1.HighlightColor = System.Drawing.Color.White;
            label3D1.Location = new System.Drawing.Point(3, 3);
            label3D1.Name = "label3D1";
            label3D1.Offset = 2;
            label3D1.Rotation = 0;
            label3D1.ShadowColor = System.Drawing.Color.DarkGray;
            label3D1.Size = new System.Drawing.Size(101, 30);
            label3D1.TabIndex = 16;
            label3D1.Text = "Step";
            label3D1.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            label3D1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            //
            // button3
            //
            button3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            button3.BackColor = System.Drawing.Color.Silver;
            button3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            button3.Location = new System.Drawing.Point(76, 123);
            button3.Name = "button3";
            button3.Size = new System.Drawing.Size(522, 42);
            button3.TabIndex = 15;
            button3.Click += new System.EventHandler(button3_Click);
            //
            // button2
            //
            button2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            button2.BackColor = System.Drawing.Color.Silver;
            button2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            button2.Location = new System.Drawing.Point(76, 39);
            button2.Name = "button2";
            button2.Size = new System.Drawing.Size(522, 42);
            button2.TabIndex = 14;
            button2.Click += new System.EventHandler(button2_Click);
            //
            // button1
            //
            button1.BackColor = System.Drawing.Color.Silver;
            button1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            button1.Location = new System.Drawing.Point(3, 39);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(67, 42);
            button1.TabIndex = 13;
            button1.Click += new System.EventHandler(button1_Click);
            //
            // panel2
            //
            panel2.BackColor = System.Drawing.Color.Gainsboro;
            panel2.Controls.Add(Option3);
            panel2.Controls.Add(Option4);
            panel2.Controls.Add(lblOption4);
            panel2.Controls.Add(lblOption3);
            panel2.Controls.Add(Option1);
            panel2.Controls.Add(Option2);
            panel2.Controls.Add(lblOption2);
            panel2.Controls.Add(lblOption1);
            panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            panel2.Location = new System.Drawing.Point(0, 169);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(601, 205);
            //
            // Option3
            //
            Option3.BackColor = System.Drawing.Color.Silver;
            Option3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            Option3.Location = new System.Drawing.Point(3, 128);
            Option3.Name = "Option3";
            Option3.Size = new System.Drawing.Size(294, 44);
            Option3.TabIndex = 38;
            Option3.Click += new System.EventHandler(Option3_Click);
            //
            // Option4
            //
            Option4.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            Option4.BackColor = System.Drawing.Color.Silver;
            Option4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            Option4.Location = new System.Drawing.Point(303, 128);
            Option4.Name = "Option4";
            Option4.Size = new System.Drawing.Size(294, 44);
            Option4.TabIndex = 37;
            Option4.Click += new System.EventHandler(Option4_Click);
            //
            // lblOption4
            //
            lblOption4.BackColor = System.Drawing.Color.Transparent;
            lblOption4.BorderColor = System.Drawing.Color.Black;
            lblOption4.BorderWidth = 0;
            lblOption4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            lblOption4.ForeColor = System.Drawing.Color.Black;
            lblOption4.HighlightColor = System.Drawing.Color.White;
            lblOption4.Location = new System.Drawing.Point(303, 92);
            lblOption4.Name = "lblOption4";
            lblOption4.Offset = 1;
            lblOption4.Rotation = 0;
            lblOption4.ShadowColor = System.Drawing.Color.DimGray;
            lblOption4.Size = new System.Drawing.Size(294, 30);
            lblOption4.TabIndex = 36;
            lblOption4.Text = "Database Name";
            lblOption4.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            lblOption4.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            //
            // lblOption3
            //
            lblOption3.BackColor = System.Drawing.Color.Transparent;
            lblOption3.BorderColor = System.Drawing.Color.Black;
            lblOption3.BorderWidth = 0;
            lblOption3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            lblOption3.ForeColor = System.Drawing.Color.Black;
            lblOption3.HighlightColor = System.Drawing.Color.White;
            lblOption3.Location = new System.Drawing.Point(3, 92);
            lblOption3.Name = "lblOption3";
            lblOption3.Offset = 1;
            lblOption3.Rotation = 0;
            lblOption3.ShadowColor = System.Drawing.Color.DimGray;
            lblOption3.Size = new System.Drawing.Size(294, 30);
            lblOption3.TabIndex = 35;
            lblOption3.Text = "Data Source (Server)";
            lblOption3.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            lblOption3.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            //
            // Option1
            //
            Option1.BackColor = System.Drawing.Color.Silver;
            Option1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            Option1.Location = new System.Drawing.Point(3, 42);
            Option1.Name = "Option1";
            Option1.Size = new System.Drawing.Size(294, 44);
            Option1.TabIndex = 34;
            Option1.Click += new System.EventHandler(Option1_Click);
            //
            // Option2
            //
            Option2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            Option2.BackColor = System.Drawing.Color.Silver;
            Option2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            Option2.Location = new System.Drawing.Point(303, 42);
            Option2.Name = "Option2";
            Option2.Size = new System.Drawing.Size(294, 44);
            Option2.TabIndex = 33;
            Option2.Click += new System.EventHandler(Option2_Click);
            //
            // lblOption2
            //
            lblOption2.BackColor = System.Drawing.Color.Transparent;
            lblOption2.BorderColor = System.Drawing.Color.Black;
            lblOption2.BorderWidth = 0;
            lblOption2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            lblOption2.ForeColor = System.Drawing.Color.Black;
            lblOption2.HighlightColor = System.Drawing.Color.White;
            lblOption2.Location = new System.Drawing.Point(303, 6);
            lblOption2.Name = "lblOption2";
            lblOption2.Offset = 1;
            lblOption2.Rotation = 0;
            lblOption2.ShadowColor = System.Drawing.Color.DimGray;
            lblOption2.Size = new System.Drawing.Size(294, 30);
            lblOption2.TabIndex = 32;
            lblOption2.Text = "Database Name";
            lblOption2.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            lblOption2.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            //
            // lblOption1
            //
            lblOption1.BackColor = System.Drawing.Color.Transparent;
            lblOption1.BorderColor = System.Drawing.Color.Black;
            lblOption1.BorderWidth = 0;
            lblOption1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            lblOption1.ForeColor = System.Drawing.Color.Black;
            lblOption1.HighlightColor = System.Drawing.Color.White;
            lblOption1.Location = new System.Drawing.Point(3, 6);
            lblOption1.Name = "lblOption1";
            lblOption1.Offset = 1;
            lblOption1.Rotation = 0;
            lblOption1.ShadowColor = System.Drawing.Color.DimGray;
            lblOption1.Size = new System.Drawing.Size(294, 30);
            lblOption1.TabIndex = 31;
            lblOption1.Text = "Data Source (Server)";
            lblOption1.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            lblOption1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            //
            // StepEditor
            //
            Controls.Add(panel2);
            Controls.Add(panel1);
            Name = "StepEditor";
            Size = new System.Drawing.Size(601, 374);
            OnShown += new AdminEventHandler(StepEditor_OnShown);
            OnSave += new AdminEventHandler(StepEditor_OnSave);
            panel1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private Controls.Label3D label3D3;
        private Controls.Label3D label3D2;
        private Controls.Label3D label3D1;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Panel panel2;
        private Controls.ImageBox imageBox1;
        private System.Windows.Forms.Button Option3;
        private System.Windows.Forms.Button Option4;
        private Controls.Label3D lblOption4;
        private Controls.Label3D lblOption3;
        private System.Windows.Forms.Button Option1;
        private System.Windows.Forms.Button Option2;
        private Controls.Label3D lblOption2;
        private Controls.Label3D lblOption1;

        public System.Data.DataRow Step{get;set;}
    }
}

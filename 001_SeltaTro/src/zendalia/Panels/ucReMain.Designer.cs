namespace zendalia.Panels
{
    partial class ucReMain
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
            this.pnlTop = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label3D1 = new SeltaTro.Controls.Label3D();
            this.logoButton1 = new SeltaTro.Controls.LogoButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.ucMainMenu1 = new zendalia.Panels.ucMainMenu();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlTop
            // 
            this.pnlTop.BackColor = System.Drawing.Color.White;
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Margin = new System.Windows.Forms.Padding(4);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(987, 160);
            this.pnlTop.TabIndex = 7;
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 667);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(987, 12);
            this.panel3.TabIndex = 10;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.label3D1);
            this.panel1.Controls.Add(this.logoButton1);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 603);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(987, 64);
            this.panel1.TabIndex = 11;
            // 
            // label3D1
            // 
            this.label3D1.BorderColor = System.Drawing.Color.Black;
            this.label3D1.BorderWidth = 0;
            this.label3D1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3D1.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.label3D1.ForeColor = System.Drawing.Color.Black;
            this.label3D1.HighlightColor = System.Drawing.Color.White;
            this.label3D1.Location = new System.Drawing.Point(0, 0);
            this.label3D1.Margin = new System.Windows.Forms.Padding(4);
            this.label3D1.Name = "label3D1";
            this.label3D1.Offset = 2;
            this.label3D1.Rotation = 0;
            this.label3D1.ShadowColor = System.Drawing.Color.DarkGray;
            this.label3D1.Size = new System.Drawing.Size(711, 64);
            this.label3D1.TabIndex = 3;
            this.label3D1.TextPosition = SeltaTro.Controls.TextAlignment.Center;
            this.label3D1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // logoButton1
            // 
            this.logoButton1.Dock = System.Windows.Forms.DockStyle.Right;
            this.logoButton1.IsPressed = false;
            this.logoButton1.Location = new System.Drawing.Point(711, 0);
            this.logoButton1.Margin = new System.Windows.Forms.Padding(4);
            this.logoButton1.Name = "logoButton1";
            this.logoButton1.Size = new System.Drawing.Size(264, 64);
            this.logoButton1.TabIndex = 2;
            this.logoButton1.TechPassword = "TECH_PASSWORD";
            this.logoButton1.Text = "logoButton1";
            this.logoButton1.TimerDuration = 3;
            this.logoButton1.UserPassword = "USER_PASSWORD";
            this.logoButton1.AfterPassword += new SeltaTro.Controls.LogoButton.LogoEventHandler(this.logoButton1_AfterPassword);
            this.logoButton1.BeforePassword += new SeltaTro.Controls.LogoButton.LogoEventHandler(this.logoButton1_BeforePassword);
            // 
            // panel2
            // 
            this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel2.Location = new System.Drawing.Point(975, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(12, 64);
            this.panel2.TabIndex = 0;
            // 
            // ucMainMenu1
            // 
            this.ucMainMenu1.BackColor = System.Drawing.Color.Gainsboro;
            this.ucMainMenu1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucMainMenu1.Location = new System.Drawing.Point(0, 160);
            this.ucMainMenu1.Margin = new System.Windows.Forms.Padding(5);
            this.ucMainMenu1.Name = "ucMainMenu1";
            this.ucMainMenu1.Size = new System.Drawing.Size(987, 443);
            this.ucMainMenu1.TabIndex = 12;
            this.ucMainMenu1.ItemClicked += new zendalia.Panels.ucMainMenu.MenuItemClickedHandler(this.ucMainMenu1_ItemClicked);
            // 
            // ucReMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ucMainMenu1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.pnlTop);
            this.Name = "ucReMain";
            this.Size = new System.Drawing.Size(987, 679);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        private SeltaTro.Controls.LogoButton logoButton1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel1;
        private SeltaTro.Controls.Label3D label3D1;
        private ucMainMenu ucMainMenu1;
        #endregion
    }
}

namespace SeltaTro.Template.Admin
{
    partial class AdminItemEditor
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
            this.label3D2 = new SeltaTro.Controls.Label3D();
            this.label3D1 = new SeltaTro.Controls.Label3D();
            this.btnName = new System.Windows.Forms.Button();
            this.btnMode = new System.Windows.Forms.Button();
            this.label3D3 = new SeltaTro.Controls.Label3D();
            this.label3D4 = new SeltaTro.Controls.Label3D();
            this.btnGroup = new System.Windows.Forms.Button();
            this.btnMacro = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label3D2
            // 
            this.label3D2.BackColor = System.Drawing.Color.Transparent;
            this.label3D2.BorderColor = System.Drawing.Color.Black;
            this.label3D2.BorderWidth = 0;
            this.label3D2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.label3D2.ForeColor = System.Drawing.Color.Black;
            this.label3D2.HighlightColor = System.Drawing.Color.White;
            this.label3D2.Location = new System.Drawing.Point(110, 6);
            this.label3D2.Name = "label3D2";
            this.label3D2.Offset = 2;
            this.label3D2.Rotation = 0;
            this.label3D2.ShadowColor = System.Drawing.Color.DarkGray;
            this.label3D2.Size = new System.Drawing.Size(101, 30);
            this.label3D2.TabIndex = 9;
            this.label3D2.Text = "Caption";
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
            this.label3D1.Location = new System.Drawing.Point(3, 6);
            this.label3D1.Name = "label3D1";
            this.label3D1.Offset = 2;
            this.label3D1.Rotation = 0;
            this.label3D1.ShadowColor = System.Drawing.Color.DarkGray;
            this.label3D1.Size = new System.Drawing.Size(101, 30);
            this.label3D1.TabIndex = 8;
            this.label3D1.Text = "Mode";
            this.label3D1.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // btnName
            // 
            this.btnName.BackColor = System.Drawing.Color.Silver;
            this.btnName.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.btnName.Location = new System.Drawing.Point(110, 42);
            this.btnName.Name = "btnName";
            this.btnName.Size = new System.Drawing.Size(353, 42);
            this.btnName.TabIndex = 7;
            this.btnName.Click += new System.EventHandler(this.btnName_Click);
            // 
            // btnMode
            // 
            this.btnMode.BackColor = System.Drawing.Color.Silver;
            this.btnMode.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.btnMode.Location = new System.Drawing.Point(3, 42);
            this.btnMode.Name = "btnMode";
            this.btnMode.Size = new System.Drawing.Size(101, 42);
            this.btnMode.TabIndex = 6;
            this.btnMode.Click += new System.EventHandler(this.btnMode_Click);
            // 
            // label3D3
            // 
            this.label3D3.BackColor = System.Drawing.Color.Transparent;
            this.label3D3.BorderColor = System.Drawing.Color.Black;
            this.label3D3.BorderWidth = 0;
            this.label3D3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.label3D3.ForeColor = System.Drawing.Color.Black;
            this.label3D3.HighlightColor = System.Drawing.Color.White;
            this.label3D3.Location = new System.Drawing.Point(110, 90);
            this.label3D3.Name = "label3D3";
            this.label3D3.Offset = 2;
            this.label3D3.Rotation = 0;
            this.label3D3.ShadowColor = System.Drawing.Color.DarkGray;
            this.label3D3.Size = new System.Drawing.Size(101, 30);
            this.label3D3.TabIndex = 13;
            this.label3D3.Text = "Group";
            this.label3D3.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D3.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // label3D4
            // 
            this.label3D4.BackColor = System.Drawing.Color.Transparent;
            this.label3D4.BorderColor = System.Drawing.Color.Black;
            this.label3D4.BorderWidth = 0;
            this.label3D4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.label3D4.ForeColor = System.Drawing.Color.Black;
            this.label3D4.HighlightColor = System.Drawing.Color.White;
            this.label3D4.Location = new System.Drawing.Point(3, 90);
            this.label3D4.Name = "label3D4";
            this.label3D4.Offset = 2;
            this.label3D4.Rotation = 0;
            this.label3D4.ShadowColor = System.Drawing.Color.DarkGray;
            this.label3D4.Size = new System.Drawing.Size(101, 30);
            this.label3D4.TabIndex = 12;
            this.label3D4.Text = "Macro";
            this.label3D4.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D4.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // btnGroup
            // 
            this.btnGroup.BackColor = System.Drawing.Color.Silver;
            this.btnGroup.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.btnGroup.Location = new System.Drawing.Point(110, 126);
            this.btnGroup.Name = "btnGroup";
            this.btnGroup.Size = new System.Drawing.Size(353, 42);
            this.btnGroup.TabIndex = 11;
            this.btnGroup.Click += new System.EventHandler(this.btnGroup_Click);
            // 
            // btnMacro
            // 
            this.btnMacro.BackColor = System.Drawing.Color.Silver;
            this.btnMacro.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.btnMacro.Location = new System.Drawing.Point(3, 126);
            this.btnMacro.Name = "btnMacro";
            this.btnMacro.Size = new System.Drawing.Size(101, 42);
            this.btnMacro.TabIndex = 10;
            this.btnMacro.Text = "Steps";
            this.btnMacro.Click += new System.EventHandler(this.btnMacro_Click);
            // 
            // AdminItemEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label3D3);
            this.Controls.Add(this.label3D4);
            this.Controls.Add(this.btnGroup);
            this.Controls.Add(this.btnMacro);
            this.Controls.Add(this.label3D2);
            this.Controls.Add(this.label3D1);
            this.Controls.Add(this.btnName);
            this.Controls.Add(this.btnMode);
            this.Name = "AdminItemEditor";
            this.Size = new System.Drawing.Size(469, 357);
            this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.AdminItemEditor_OnShown);
            this.ResumeLayout(false);

        }

        #endregion

        private SeltaTro.Controls.Label3D label3D2;
        private SeltaTro.Controls.Label3D label3D1;
        private System.Windows.Forms.Button btnName;
        private System.Windows.Forms.Button btnMode;
        private SeltaTro.Controls.Label3D label3D3;
        private SeltaTro.Controls.Label3D label3D4;
        private System.Windows.Forms.Button btnGroup;
        private System.Windows.Forms.Button btnMacro;
    }
}

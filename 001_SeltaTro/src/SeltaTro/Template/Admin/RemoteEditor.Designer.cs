using SeltaTro.Controls;

namespace SeltaTro.Template.Admin {
  partial class RemoteEditor {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    private void InitializeComponent() {
      this.label3D4 = new SeltaTro.Controls.Label3D();
      this.btnName = new System.Windows.Forms.Button();
      this.lblOut1 = new SeltaTro.Controls.Label3D();
      this.btnModel = new System.Windows.Forms.Button();
      this.label3D2 = new SeltaTro.Controls.Label3D();
      this.btnPort = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // label3D4
      // 
      this.label3D4.BackColor = System.Drawing.Color.Transparent;
      this.label3D4.BorderColor = System.Drawing.Color.Black;
      this.label3D4.BorderWidth = 0;
      this.label3D4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
      this.label3D4.ForeColor = System.Drawing.Color.Black;
      this.label3D4.HighlightColor = System.Drawing.Color.White;
      this.label3D4.Location = new System.Drawing.Point(227, 3);
      this.label3D4.Name = "label3D4";
      this.label3D4.Offset = 2;
      this.label3D4.Rotation = 0;
      this.label3D4.ShadowColor = System.Drawing.Color.DarkGray;
      this.label3D4.Size = new System.Drawing.Size(218, 30);
      this.label3D4.TabIndex = 56;
      this.label3D4.Text = "Name";
      this.label3D4.TextPosition = TextAlignment.CenterLeft;
      this.label3D4.TextStyle = TextStyle.Flat;
      // 
      // btnName
      // 
      this.btnName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.btnName.BackColor = System.Drawing.Color.Silver;
      this.btnName.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
      this.btnName.Location = new System.Drawing.Point(227, 39);
      this.btnName.Name = "btnName";
      this.btnName.Size = new System.Drawing.Size(333, 42);
      this.btnName.TabIndex = 55;
      this.btnName.Click += new System.EventHandler(this.btnName_Click);
      // 
      // lblOut1
      // 
      this.lblOut1.BackColor = System.Drawing.Color.Transparent;
      this.lblOut1.BorderColor = System.Drawing.Color.Black;
      this.lblOut1.BorderWidth = 0;
      this.lblOut1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
      this.lblOut1.ForeColor = System.Drawing.Color.Black;
      this.lblOut1.HighlightColor = System.Drawing.Color.White;
      this.lblOut1.Location = new System.Drawing.Point(3, 87);
      this.lblOut1.Name = "lblOut1";
      this.lblOut1.Offset = 2;
      this.lblOut1.Rotation = 0;
      this.lblOut1.ShadowColor = System.Drawing.Color.DarkGray;
      this.lblOut1.Size = new System.Drawing.Size(130, 30);
      this.lblOut1.TabIndex = 54;
      this.lblOut1.Text = "Model";
      this.lblOut1.TextPosition = TextAlignment.CenterLeft;
      this.lblOut1.TextStyle = TextStyle.Flat;
      // 
      // btnModel
      // 
      this.btnModel.BackColor = System.Drawing.Color.Silver;
      this.btnModel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
      this.btnModel.Location = new System.Drawing.Point(3, 123);
      this.btnModel.Name = "btnModel";
      this.btnModel.Size = new System.Drawing.Size(218, 42);
      this.btnModel.TabIndex = 53;
      this.btnModel.Click += new System.EventHandler(this.btnModel_Click);
      // 
      // label3D2
      // 
      this.label3D2.BackColor = System.Drawing.Color.Transparent;
      this.label3D2.BorderColor = System.Drawing.Color.Black;
      this.label3D2.BorderWidth = 0;
      this.label3D2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
      this.label3D2.ForeColor = System.Drawing.Color.Black;
      this.label3D2.HighlightColor = System.Drawing.Color.White;
      this.label3D2.Location = new System.Drawing.Point(3, 3);
      this.label3D2.Name = "label3D2";
      this.label3D2.Offset = 2;
      this.label3D2.Rotation = 0;
      this.label3D2.ShadowColor = System.Drawing.Color.DarkGray;
      this.label3D2.Size = new System.Drawing.Size(64, 30);
      this.label3D2.TabIndex = 52;
      this.label3D2.Text = "Port";
      this.label3D2.TextPosition = TextAlignment.CenterLeft;
      this.label3D2.TextStyle = TextStyle.Flat;
      // 
      // btnPort
      // 
      this.btnPort.BackColor = System.Drawing.Color.Silver;
      this.btnPort.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
      this.btnPort.Location = new System.Drawing.Point(3, 39);
      this.btnPort.Name = "btnPort";
      this.btnPort.Size = new System.Drawing.Size(218, 42);
      this.btnPort.TabIndex = 51;
      this.btnPort.Click += new System.EventHandler(this.btnPort_Click);
      // 
      // RemoteEditor
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.label3D4);
      this.Controls.Add(this.btnName);
      this.Controls.Add(this.lblOut1);
      this.Controls.Add(this.btnModel);
      this.Controls.Add(this.label3D2);
      this.Controls.Add(this.btnPort);
      this.Name = "RemoteEditor";
      this.Size = new System.Drawing.Size(563, 178);
      this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.RemoteEditor_OnShown);
      this.ResumeLayout(false);
    }

    #endregion

    private SeltaTro.Controls.Label3D label3D4;
    private System.Windows.Forms.Button btnName;
    private SeltaTro.Controls.Label3D lblOut1;
    private System.Windows.Forms.Button btnModel;
    private SeltaTro.Controls.Label3D label3D2;
    private System.Windows.Forms.Button btnPort;
  }
}

using SeltaTro.Controls;

namespace SeltaTro.Template.Admin
{
	partial class SetpointEditor
	{
		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label3D3 = new SeltaTro.Controls.Label3D();
			this.label3D2 = new SeltaTro.Controls.Label3D();
			this.label3D1 = new SeltaTro.Controls.Label3D();
			this.btnActiveOn = new System.Windows.Forms.Button();
			this.btnMode = new System.Windows.Forms.Button();
			this.btnNumber = new System.Windows.Forms.Button();
			this.label3D4 = new SeltaTro.Controls.Label3D();
			this.btnActiveDelay = new System.Windows.Forms.Button();
			this.label3D5 = new SeltaTro.Controls.Label3D();
			this.btnInactiveDelay = new System.Windows.Forms.Button();
			this.label3D6 = new SeltaTro.Controls.Label3D();
			this.btnActiveMacro = new System.Windows.Forms.Button();
			this.label3D7 = new SeltaTro.Controls.Label3D();
			this.btnInactiveOn = new System.Windows.Forms.Button();
			this.label3D8 = new SeltaTro.Controls.Label3D();
			this.btnWeight1 = new System.Windows.Forms.Button();
			this.label3D9 = new SeltaTro.Controls.Label3D();
			this.btnWeight3 = new System.Windows.Forms.Button();
			this.label3D10 = new SeltaTro.Controls.Label3D();
			this.btnInactiveMacro = new System.Windows.Forms.Button();
			this.label3D11 = new SeltaTro.Controls.Label3D();
			this.btnCommand = new System.Windows.Forms.Button();
			this.label3D12 = new SeltaTro.Controls.Label3D();
			this.btnScale = new System.Windows.Forms.Button();
			this.btnWeight2 = new System.Windows.Forms.Button();
			this.btnWeight4 = new System.Windows.Forms.Button();
			this.label3D13 = new SeltaTro.Controls.Label3D();
			this.label3D14 = new SeltaTro.Controls.Label3D();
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
			this.label3D3.Location = new System.Drawing.Point(73, 87);
			this.label3D3.Name = "label3D3";
			this.label3D3.Offset = 2;
			this.label3D3.Rotation = 0;
			this.label3D3.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D3.Size = new System.Drawing.Size(101, 30);
			this.label3D3.TabIndex = 24;
			this.label3D3.Text = "Active On";
			this.label3D3.TextPosition = TextAlignment.CenterLeft;
			this.label3D3.TextStyle = TextStyle.Flat;
			// 
			// label3D2
			// 
			this.label3D2.BackColor = System.Drawing.Color.Transparent;
			this.label3D2.BorderColor = System.Drawing.Color.Black;
			this.label3D2.BorderWidth = 0;
			this.label3D2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D2.ForeColor = System.Drawing.Color.Black;
			this.label3D2.HighlightColor = System.Drawing.Color.White;
			this.label3D2.Location = new System.Drawing.Point(76, 3);
			this.label3D2.Name = "label3D2";
			this.label3D2.Offset = 2;
			this.label3D2.Rotation = 0;
			this.label3D2.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D2.Size = new System.Drawing.Size(101, 30);
			this.label3D2.TabIndex = 23;
			this.label3D2.Text = "Mode";
			this.label3D2.TextPosition = TextAlignment.CenterLeft;
			this.label3D2.TextStyle = TextStyle.Flat;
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
			this.label3D1.TabIndex = 22;
			this.label3D1.Text = "No.";
			this.label3D1.TextPosition = TextAlignment.CenterLeft;
			this.label3D1.TextStyle = TextStyle.Flat;
			// 
			// btnActiveOn
			// 
			this.btnActiveOn.BackColor = System.Drawing.Color.Silver;
			this.btnActiveOn.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnActiveOn.Location = new System.Drawing.Point(76, 123);
			this.btnActiveOn.Name = "btnActiveOn";
			this.btnActiveOn.Size = new System.Drawing.Size(157, 42);
			this.btnActiveOn.TabIndex = 21;
			this.btnActiveOn.Text = "Above";
			this.btnActiveOn.Click += new System.EventHandler(this.btnActiveOn_Click);
			// 
			// btnMode
			// 
			this.btnMode.BackColor = System.Drawing.Color.Silver;
			this.btnMode.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnMode.Location = new System.Drawing.Point(76, 39);
			this.btnMode.Name = "btnMode";
			this.btnMode.Size = new System.Drawing.Size(114, 42);
			this.btnMode.TabIndex = 20;
			this.btnMode.Text = "Output";
			this.btnMode.Click += new System.EventHandler(this.btnMode_Click);
			// 
			// btnNumber
			// 
			this.btnNumber.BackColor = System.Drawing.Color.Silver;
			this.btnNumber.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnNumber.Location = new System.Drawing.Point(3, 39);
			this.btnNumber.Name = "btnNumber";
			this.btnNumber.Size = new System.Drawing.Size(67, 42);
			this.btnNumber.TabIndex = 19;
			this.btnNumber.Click += new System.EventHandler(this.btnNumber_Click);
			// 
			// label3D4
			// 
			this.label3D4.BackColor = System.Drawing.Color.Transparent;
			this.label3D4.BorderColor = System.Drawing.Color.Black;
			this.label3D4.BorderWidth = 0;
			this.label3D4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D4.ForeColor = System.Drawing.Color.Black;
			this.label3D4.HighlightColor = System.Drawing.Color.White;
			this.label3D4.Location = new System.Drawing.Point(3, 87);
			this.label3D4.Name = "label3D4";
			this.label3D4.Offset = 2;
			this.label3D4.Rotation = 0;
			this.label3D4.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D4.Size = new System.Drawing.Size(67, 30);
			this.label3D4.TabIndex = 26;
			this.label3D4.Text = "Delay";
			this.label3D4.TextPosition = TextAlignment.CenterLeft;
			this.label3D4.TextStyle = TextStyle.Flat;
			// 
			// btnActiveDelay
			// 
			this.btnActiveDelay.BackColor = System.Drawing.Color.Silver;
			this.btnActiveDelay.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnActiveDelay.Location = new System.Drawing.Point(3, 123);
			this.btnActiveDelay.Name = "btnActiveDelay";
			this.btnActiveDelay.Size = new System.Drawing.Size(67, 42);
			this.btnActiveDelay.TabIndex = 25;
			this.btnActiveDelay.Text = "50";
			this.btnActiveDelay.Click += new System.EventHandler(this.btnActiveDelay_Click);
			// 
			// label3D5
			// 
			this.label3D5.BackColor = System.Drawing.Color.Transparent;
			this.label3D5.BorderColor = System.Drawing.Color.Black;
			this.label3D5.BorderWidth = 0;
			this.label3D5.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D5.ForeColor = System.Drawing.Color.Black;
			this.label3D5.HighlightColor = System.Drawing.Color.White;
			this.label3D5.Location = new System.Drawing.Point(3, 170);
			this.label3D5.Name = "label3D5";
			this.label3D5.Offset = 2;
			this.label3D5.Rotation = 0;
			this.label3D5.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D5.Size = new System.Drawing.Size(67, 30);
			this.label3D5.TabIndex = 28;
			this.label3D5.Text = "Delay";
			this.label3D5.TextPosition = TextAlignment.CenterLeft;
			this.label3D5.TextStyle = TextStyle.Flat;
			// 
			// btnInactiveDelay
			// 
			this.btnInactiveDelay.BackColor = System.Drawing.Color.Silver;
			this.btnInactiveDelay.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnInactiveDelay.Location = new System.Drawing.Point(3, 206);
			this.btnInactiveDelay.Name = "btnInactiveDelay";
			this.btnInactiveDelay.Size = new System.Drawing.Size(67, 42);
			this.btnInactiveDelay.TabIndex = 27;
			this.btnInactiveDelay.Click += new System.EventHandler(this.btnInactiveDelay_Click);
			// 
			// label3D6
			// 
			this.label3D6.BackColor = System.Drawing.Color.Transparent;
			this.label3D6.BorderColor = System.Drawing.Color.Black;
			this.label3D6.BorderWidth = 0;
			this.label3D6.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D6.ForeColor = System.Drawing.Color.Black;
			this.label3D6.HighlightColor = System.Drawing.Color.White;
			this.label3D6.Location = new System.Drawing.Point(427, 87);
			this.label3D6.Name = "label3D6";
			this.label3D6.Offset = 2;
			this.label3D6.Rotation = 0;
			this.label3D6.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D6.Size = new System.Drawing.Size(159, 30);
			this.label3D6.TabIndex = 30;
			this.label3D6.Text = "Active Macro";
			this.label3D6.TextPosition = TextAlignment.CenterLeft;
			this.label3D6.TextStyle = TextStyle.Flat;
			// 
			// btnActiveMacro
			// 
			this.btnActiveMacro.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.btnActiveMacro.BackColor = System.Drawing.Color.Silver;
			this.btnActiveMacro.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnActiveMacro.Location = new System.Drawing.Point(427, 123);
			this.btnActiveMacro.Name = "btnActiveMacro";
			this.btnActiveMacro.Size = new System.Drawing.Size(165, 42);
			this.btnActiveMacro.TabIndex = 29;
			this.btnActiveMacro.Text = "Steps";
			this.btnActiveMacro.Click += new System.EventHandler(this.btnActiveMacro_Click);
			// 
			// label3D7
			// 
			this.label3D7.BackColor = System.Drawing.Color.Transparent;
			this.label3D7.BorderColor = System.Drawing.Color.Black;
			this.label3D7.BorderWidth = 0;
			this.label3D7.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D7.ForeColor = System.Drawing.Color.Black;
			this.label3D7.HighlightColor = System.Drawing.Color.White;
			this.label3D7.Location = new System.Drawing.Point(73, 170);
			this.label3D7.Name = "label3D7";
			this.label3D7.Offset = 2;
			this.label3D7.Rotation = 0;
			this.label3D7.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D7.Size = new System.Drawing.Size(101, 30);
			this.label3D7.TabIndex = 32;
			this.label3D7.Text = "Inactive On";
			this.label3D7.TextPosition = TextAlignment.CenterLeft;
			this.label3D7.TextStyle = TextStyle.Flat;
			// 
			// btnInactiveOn
			// 
			this.btnInactiveOn.BackColor = System.Drawing.Color.Silver;
			this.btnInactiveOn.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnInactiveOn.Location = new System.Drawing.Point(76, 206);
			this.btnInactiveOn.Name = "btnInactiveOn";
			this.btnInactiveOn.Size = new System.Drawing.Size(157, 42);
			this.btnInactiveOn.TabIndex = 31;
			this.btnInactiveOn.Text = "Below";
			this.btnInactiveOn.Click += new System.EventHandler(this.btnInactiveOn_Click);
			// 
			// label3D8
			// 
			this.label3D8.BackColor = System.Drawing.Color.Transparent;
			this.label3D8.BorderColor = System.Drawing.Color.Black;
			this.label3D8.BorderWidth = 0;
			this.label3D8.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D8.ForeColor = System.Drawing.Color.Black;
			this.label3D8.HighlightColor = System.Drawing.Color.White;
			this.label3D8.Location = new System.Drawing.Point(236, 87);
			this.label3D8.Name = "label3D8";
			this.label3D8.Offset = 2;
			this.label3D8.Rotation = 0;
			this.label3D8.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D8.Size = new System.Drawing.Size(92, 30);
			this.label3D8.TabIndex = 34;
			this.label3D8.Text = "Weight";
			this.label3D8.TextPosition = TextAlignment.CenterLeft;
			this.label3D8.TextStyle = TextStyle.Flat;
			// 
			// btnWeight1
			// 
			this.btnWeight1.BackColor = System.Drawing.Color.Silver;
			this.btnWeight1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnWeight1.Location = new System.Drawing.Point(239, 123);
			this.btnWeight1.Name = "btnWeight1";
			this.btnWeight1.Size = new System.Drawing.Size(89, 42);
			this.btnWeight1.TabIndex = 33;
			this.btnWeight1.Text = "32640";
			this.btnWeight1.Click += new System.EventHandler(this.btnWeight1_Click);
			// 
			// label3D9
			// 
			this.label3D9.BackColor = System.Drawing.Color.Transparent;
			this.label3D9.BorderColor = System.Drawing.Color.Black;
			this.label3D9.BorderWidth = 0;
			this.label3D9.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D9.ForeColor = System.Drawing.Color.Black;
			this.label3D9.HighlightColor = System.Drawing.Color.White;
			this.label3D9.Location = new System.Drawing.Point(236, 170);
			this.label3D9.Name = "label3D9";
			this.label3D9.Offset = 2;
			this.label3D9.Rotation = 0;
			this.label3D9.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D9.Size = new System.Drawing.Size(92, 30);
			this.label3D9.TabIndex = 36;
			this.label3D9.Text = "Weight";
			this.label3D9.TextPosition = TextAlignment.CenterLeft;
			this.label3D9.TextStyle = TextStyle.Flat;
			// 
			// btnWeight3
			// 
			this.btnWeight3.BackColor = System.Drawing.Color.Silver;
			this.btnWeight3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnWeight3.Location = new System.Drawing.Point(239, 206);
			this.btnWeight3.Name = "btnWeight3";
			this.btnWeight3.Size = new System.Drawing.Size(89, 42);
			this.btnWeight3.TabIndex = 35;
			this.btnWeight3.Text = "12000";
			this.btnWeight3.Click += new System.EventHandler(this.btnWeight3_Click);
			// 
			// label3D10
			// 
			this.label3D10.BackColor = System.Drawing.Color.Transparent;
			this.label3D10.BorderColor = System.Drawing.Color.Black;
			this.label3D10.BorderWidth = 0;
			this.label3D10.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D10.ForeColor = System.Drawing.Color.Black;
			this.label3D10.HighlightColor = System.Drawing.Color.White;
			this.label3D10.Location = new System.Drawing.Point(427, 170);
			this.label3D10.Name = "label3D10";
			this.label3D10.Offset = 2;
			this.label3D10.Rotation = 0;
			this.label3D10.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D10.Size = new System.Drawing.Size(159, 30);
			this.label3D10.TabIndex = 38;
			this.label3D10.Text = "Inactive Macro";
			this.label3D10.TextPosition = TextAlignment.CenterLeft;
			this.label3D10.TextStyle = TextStyle.Flat;
			// 
			// btnInactiveMacro
			// 
			this.btnInactiveMacro.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.btnInactiveMacro.BackColor = System.Drawing.Color.Silver;
			this.btnInactiveMacro.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnInactiveMacro.Location = new System.Drawing.Point(427, 206);
			this.btnInactiveMacro.Name = "btnInactiveMacro";
			this.btnInactiveMacro.Size = new System.Drawing.Size(165, 42);
			this.btnInactiveMacro.TabIndex = 37;
			this.btnInactiveMacro.Text = "Steps";
			this.btnInactiveMacro.Click += new System.EventHandler(this.btnInactiveMacro_Click);
			// 
			// label3D11
			// 
			this.label3D11.BackColor = System.Drawing.Color.Transparent;
			this.label3D11.BorderColor = System.Drawing.Color.Black;
			this.label3D11.BorderWidth = 0;
			this.label3D11.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D11.ForeColor = System.Drawing.Color.Black;
			this.label3D11.HighlightColor = System.Drawing.Color.White;
			this.label3D11.Location = new System.Drawing.Point(367, 3);
			this.label3D11.Name = "label3D11";
			this.label3D11.Offset = 2;
			this.label3D11.Rotation = 0;
			this.label3D11.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D11.Size = new System.Drawing.Size(165, 30);
			this.label3D11.TabIndex = 40;
			this.label3D11.Text = "Remote Command";
			this.label3D11.TextPosition = TextAlignment.CenterLeft;
			this.label3D11.TextStyle = TextStyle.Flat;
			// 
			// btnCommand
			// 
			this.btnCommand.BackColor = System.Drawing.Color.Silver;
			this.btnCommand.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnCommand.Location = new System.Drawing.Point(367, 39);
			this.btnCommand.Name = "btnCommand";
			this.btnCommand.Size = new System.Drawing.Size(165, 42);
			this.btnCommand.TabIndex = 39;
			this.btnCommand.Text = "None";
			this.btnCommand.Click += new System.EventHandler(this.btnCommand_Click);
			// 
			// label3D12
			// 
			this.label3D12.BackColor = System.Drawing.Color.Transparent;
			this.label3D12.BorderColor = System.Drawing.Color.Black;
			this.label3D12.BorderWidth = 0;
			this.label3D12.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D12.ForeColor = System.Drawing.Color.Black;
			this.label3D12.HighlightColor = System.Drawing.Color.White;
			this.label3D12.Location = new System.Drawing.Point(196, 3);
			this.label3D12.Name = "label3D12";
			this.label3D12.Offset = 2;
			this.label3D12.Rotation = 0;
			this.label3D12.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D12.Size = new System.Drawing.Size(165, 30);
			this.label3D12.TabIndex = 42;
			this.label3D12.Text = "Scale Name";
			this.label3D12.TextPosition = TextAlignment.CenterLeft;
			this.label3D12.TextStyle = TextStyle.Flat;
			// 
			// btnScale
			// 
			this.btnScale.BackColor = System.Drawing.Color.Silver;
			this.btnScale.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnScale.Location = new System.Drawing.Point(196, 39);
			this.btnScale.Name = "btnScale";
			this.btnScale.Size = new System.Drawing.Size(165, 42);
			this.btnScale.TabIndex = 41;
			this.btnScale.Click += new System.EventHandler(this.btnScale_Click);
			// 
			// btnWeight2
			// 
			this.btnWeight2.BackColor = System.Drawing.Color.Silver;
			this.btnWeight2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnWeight2.Location = new System.Drawing.Point(334, 123);
			this.btnWeight2.Name = "btnWeight2";
			this.btnWeight2.Size = new System.Drawing.Size(89, 42);
			this.btnWeight2.TabIndex = 43;
			this.btnWeight2.Text = "32640";
			this.btnWeight2.Click += new System.EventHandler(this.btnWeight2_Click);
			// 
			// btnWeight4
			// 
			this.btnWeight4.BackColor = System.Drawing.Color.Silver;
			this.btnWeight4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.btnWeight4.Location = new System.Drawing.Point(334, 206);
			this.btnWeight4.Name = "btnWeight4";
			this.btnWeight4.Size = new System.Drawing.Size(89, 42);
			this.btnWeight4.TabIndex = 44;
			this.btnWeight4.Text = "32640";
			this.btnWeight4.Click += new System.EventHandler(this.btnWeight4_Click);
			// 
			// label3D13
			// 
			this.label3D13.BackColor = System.Drawing.Color.Transparent;
			this.label3D13.BorderColor = System.Drawing.Color.Black;
			this.label3D13.BorderWidth = 0;
			this.label3D13.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D13.ForeColor = System.Drawing.Color.Black;
			this.label3D13.HighlightColor = System.Drawing.Color.White;
			this.label3D13.Location = new System.Drawing.Point(335, 87);
			this.label3D13.Name = "label3D13";
			this.label3D13.Offset = 2;
			this.label3D13.Rotation = 0;
			this.label3D13.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D13.Size = new System.Drawing.Size(92, 30);
			this.label3D13.TabIndex = 45;
			this.label3D13.Text = "Weight";
			this.label3D13.TextPosition = TextAlignment.CenterLeft;
			this.label3D13.TextStyle = TextStyle.Flat;
			// 
			// label3D14
			// 
			this.label3D14.BackColor = System.Drawing.Color.Transparent;
			this.label3D14.BorderColor = System.Drawing.Color.Black;
			this.label3D14.BorderWidth = 0;
			this.label3D14.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label3D14.ForeColor = System.Drawing.Color.Black;
			this.label3D14.HighlightColor = System.Drawing.Color.White;
			this.label3D14.Location = new System.Drawing.Point(331, 171);
			this.label3D14.Name = "label3D14";
			this.label3D14.Offset = 2;
			this.label3D14.Rotation = 0;
			this.label3D14.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D14.Size = new System.Drawing.Size(92, 30);
			this.label3D14.TabIndex = 46;
			this.label3D14.Text = "Weight";
			this.label3D14.TextPosition = TextAlignment.CenterLeft;
			this.label3D14.TextStyle = TextStyle.Flat;
			// 
			// SetpointEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label3D14);
			this.Controls.Add(this.label3D13);
			this.Controls.Add(this.btnWeight4);
			this.Controls.Add(this.btnWeight2);
			this.Controls.Add(this.label3D12);
			this.Controls.Add(this.btnScale);
			this.Controls.Add(this.label3D11);
			this.Controls.Add(this.btnCommand);
			this.Controls.Add(this.label3D10);
			this.Controls.Add(this.btnInactiveMacro);
			this.Controls.Add(this.label3D9);
			this.Controls.Add(this.btnWeight3);
			this.Controls.Add(this.label3D8);
			this.Controls.Add(this.btnWeight1);
			this.Controls.Add(this.label3D7);
			this.Controls.Add(this.btnInactiveOn);
			this.Controls.Add(this.label3D6);
			this.Controls.Add(this.btnActiveMacro);
			this.Controls.Add(this.label3D5);
			this.Controls.Add(this.btnInactiveDelay);
			this.Controls.Add(this.label3D4);
			this.Controls.Add(this.btnActiveDelay);
			this.Controls.Add(this.label3D3);
			this.Controls.Add(this.label3D2);
			this.Controls.Add(this.label3D1);
			this.Controls.Add(this.btnActiveOn);
			this.Controls.Add(this.btnMode);
			this.Controls.Add(this.btnNumber);
			this.Name = "SetpointEditor";
			this.Size = new System.Drawing.Size(601, 374);
			this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.SetpointEditor_OnShown);
			this.ResumeLayout(false);

		}

		private SeltaTro.Controls.Label3D label3D3;
		private SeltaTro.Controls.Label3D label3D2;
		private SeltaTro.Controls.Label3D label3D1;
		private System.Windows.Forms.Button btnActiveOn;
		private System.Windows.Forms.Button btnMode;
		private System.Windows.Forms.Button btnNumber;
		private SeltaTro.Controls.Label3D label3D4;
		private System.Windows.Forms.Button btnActiveDelay;
		private SeltaTro.Controls.Label3D label3D5;
		private System.Windows.Forms.Button btnInactiveDelay;
		private SeltaTro.Controls.Label3D label3D6;
		private System.Windows.Forms.Button btnActiveMacro;
		private SeltaTro.Controls.Label3D label3D7;
		private System.Windows.Forms.Button btnInactiveOn;
		private SeltaTro.Controls.Label3D label3D8;
		private System.Windows.Forms.Button btnWeight1;
		private SeltaTro.Controls.Label3D label3D9;
		private System.Windows.Forms.Button btnWeight3;
		private SeltaTro.Controls.Label3D label3D10;
		private System.Windows.Forms.Button btnInactiveMacro;
		private SeltaTro.Controls.Label3D label3D11;
		private System.Windows.Forms.Button btnCommand;
		private SeltaTro.Controls.Label3D label3D12;
		private System.Windows.Forms.Button btnScale;
		private System.Windows.Forms.Button btnWeight2;
		private System.Windows.Forms.Button btnWeight4;
		private SeltaTro.Controls.Label3D label3D13;
		private SeltaTro.Controls.Label3D label3D14;
	}
}

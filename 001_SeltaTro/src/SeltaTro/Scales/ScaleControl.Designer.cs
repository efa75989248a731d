namespace SeltaTro.Scales
{
    partial class ScaleControl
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
			this.components = new System.ComponentModel.Container();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.label3D1 = new SeltaTro.Controls.Label3D();
			this.customKeyboard1 = new SeltaTro.Controls.CustomKeyboard();
			this.trafficLight1 = new SeltaTro.Controls.TrafficLight();
			this.SuspendLayout();
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 250;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// label3D1
			// 
			this.label3D1.BorderColor = System.Drawing.Color.Black;
			this.label3D1.BorderWidth = 0;
			this.label3D1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label3D1.Font = new System.Drawing.Font("Arial", 36F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3D1.ForeColor = System.Drawing.Color.Black;
			this.label3D1.HighlightColor = System.Drawing.Color.White;
			this.label3D1.Location = new System.Drawing.Point(92, 0);
			this.label3D1.Margin = new System.Windows.Forms.Padding(4);
			this.label3D1.Name = "label3D1";
			this.label3D1.Offset = 2;
			this.label3D1.Rotation = 0;
			this.label3D1.ShadowColor = System.Drawing.Color.DarkGray;
			this.label3D1.Size = new System.Drawing.Size(665, 128);
			this.label3D1.TabIndex = 2;
			this.label3D1.Text = "00 lb";
			this.label3D1.TextPosition = SeltaTro.Controls.TextAlignment.Center;
			this.label3D1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
			// 
			// customKeyboard1
			// 
			this.customKeyboard1.Columns = 1;
			this.customKeyboard1.Dock = System.Windows.Forms.DockStyle.Right;
			this.customKeyboard1.Location = new System.Drawing.Point(757, 0);
			this.customKeyboard1.Margin = new System.Windows.Forms.Padding(4);
			this.customKeyboard1.Name = "customKeyboard1";
			this.customKeyboard1.Radius = 8;
			this.customKeyboard1.Rows = 2;
			this.customKeyboard1.Size = new System.Drawing.Size(100, 128);
			this.customKeyboard1.Spacing = 2;
			this.customKeyboard1.TabIndex = 1;
			this.customKeyboard1.TechPassword = null;
			this.customKeyboard1.Text = "customKeyboard1";
			this.customKeyboard1.Timer = 0;
			this.customKeyboard1.UserPassword = null;
			this.customKeyboard1.OnKeyPreview += new SeltaTro.Controls.CustomKeyboard.KeyPreviewHandler(this.customKeyboard1_OnKeyPreview);
			// 
			// trafficLight1
			// 
			this.trafficLight1.BorderColor = System.Drawing.Color.Black;
			this.trafficLight1.Dock = System.Windows.Forms.DockStyle.Left;
			this.trafficLight1.ForeColor = System.Drawing.Color.Black;
			this.trafficLight1.Location = new System.Drawing.Point(0, 0);
			this.trafficLight1.Margin = new System.Windows.Forms.Padding(4);
			this.trafficLight1.Name = "trafficLight1";
			this.trafficLight1.Size = new System.Drawing.Size(92, 128);
			this.trafficLight1.State = SeltaTro.Controls.TrafficLight.LightState.Off;
			this.trafficLight1.Style = SeltaTro.Controls.TrafficLight.LightStyle.RedGreen;
			this.trafficLight1.TabIndex = 0;
			this.trafficLight1.Text = "trafficLight1";
			// 
			// ScaleControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.label3D1);
			this.Controls.Add(this.customKeyboard1);
			this.Controls.Add(this.trafficLight1);
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "ScaleControl";
			this.Size = new System.Drawing.Size(857, 128);
			this.ResumeLayout(false);

        }

        #endregion

        private SeltaTro.Controls.TrafficLight trafficLight1;
        private System.Windows.Forms.Timer timer1;
        private SeltaTro.Controls.CustomKeyboard customKeyboard1;
		private SeltaTro.Controls.Label3D label3D1;
	}
}

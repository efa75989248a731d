namespace zendalia.Panels
{
    partial class ucSimulator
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
            this.WatchDogTimer = new System.Windows.Forms.Timer(this.components);
            this.label3D1 = new SeltaTro.Controls.Label3D();
            this.trafficLight1 = new SeltaTro.Controls.TrafficLight();
            this.customKeyboard1 = new SeltaTro.Controls.CustomKeyboard();
            this.SuspendLayout();
            // 
            // WatchDogTimer
            // 
            this.WatchDogTimer.Interval = 250;
            this.WatchDogTimer.Tick += new System.EventHandler(this.WatchDog_Tick);
            // 
            // label3D1
            // 
            this.label3D1.BorderColor = System.Drawing.Color.Black;
            this.label3D1.BorderWidth = 0;
            this.label3D1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3D1.Font = new System.Drawing.Font("Arial", 64.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3D1.ForeColor = System.Drawing.Color.Black;
            this.label3D1.HighlightColor = System.Drawing.Color.White;
            this.label3D1.Location = new System.Drawing.Point(85, 0);
            this.label3D1.Margin = new System.Windows.Forms.Padding(4);
            this.label3D1.Name = "label3D1";
            this.label3D1.Offset = 1;
            this.label3D1.Rotation = 0;
            this.label3D1.ShadowColor = System.Drawing.Color.DimGray;
            this.label3D1.Size = new System.Drawing.Size(286, 180);
            this.label3D1.TabIndex = 6;
            this.label3D1.Text = "00 lb";
            this.label3D1.TextPosition = SeltaTro.Controls.TextAlignment.Center;
            this.label3D1.TextStyle = SeltaTro.Controls.TextStyle.Shadow;
            // 
            // trafficLight1
            // 
            this.trafficLight1.BorderColor = System.Drawing.Color.Black;
            this.trafficLight1.Dock = System.Windows.Forms.DockStyle.Left;
            this.trafficLight1.ForeColor = System.Drawing.Color.Black;
            this.trafficLight1.Location = new System.Drawing.Point(0, 0);
            this.trafficLight1.Margin = new System.Windows.Forms.Padding(4);
            this.trafficLight1.Name = "trafficLight1";
            this.trafficLight1.Size = new System.Drawing.Size(85, 180);
            this.trafficLight1.State = SeltaTro.Controls.TrafficLight.LightState.Off;
            this.trafficLight1.Style = SeltaTro.Controls.TrafficLight.LightStyle.RedGreen;
            this.trafficLight1.TabIndex = 5;
            this.trafficLight1.Text = "trafficLight1";
            this.trafficLight1.Visible = false;
            this.trafficLight1.Click += new System.EventHandler(this.trafficLight1_Click);
            // 
            // customKeyboard1
            // 
            this.customKeyboard1.Columns = 1;
            this.customKeyboard1.Dock = System.Windows.Forms.DockStyle.Right;
            this.customKeyboard1.Location = new System.Drawing.Point(371, 0);
            this.customKeyboard1.Margin = new System.Windows.Forms.Padding(4);
            this.customKeyboard1.Name = "customKeyboard1";
            this.customKeyboard1.Radius = 8;
            this.customKeyboard1.Rows = 2;
            this.customKeyboard1.Size = new System.Drawing.Size(80, 180);
            this.customKeyboard1.Spacing = 2;
            this.customKeyboard1.TabIndex = 4;
            this.customKeyboard1.TechPassword = null;
            this.customKeyboard1.Text = "customKeyboard1";
            this.customKeyboard1.Timer = 0;
            this.customKeyboard1.UserPassword = null;
            this.customKeyboard1.OnKeyPreview += new SeltaTro.Controls.CustomKeyboard.KeyPreviewHandler(this.customKeyboard1_OnKeyPreview);
            // 
            // ucSimulator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.label3D1);
            this.Controls.Add(this.trafficLight1);
            this.Controls.Add(this.customKeyboard1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ucSimulator";
            this.Size = new System.Drawing.Size(451, 180);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Timer WatchDogTimer;
        private SeltaTro.Controls.CustomKeyboard customKeyboard1;
        private SeltaTro.Controls.TrafficLight trafficLight1;
        private SeltaTro.Controls.Label3D label3D1;
    }
}

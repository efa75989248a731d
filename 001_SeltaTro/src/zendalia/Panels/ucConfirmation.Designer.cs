namespace zendalia.Panels
{
    partial class ucConfirmation
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.headerControl1 = new SeltaTro.Controls.HeaderControl();
            this.buttonBar1 = new SeltaTro.Controls.ButtonBar();
            this.dataGrid1 = new System.Windows.Forms.DataGrid();
            this.SuspendLayout();
            // 
            // headerControl1
            // 
            this.headerControl1.ArrowColor = System.Drawing.Color.Green;
            this.headerControl1.ArrowColorDisabled = System.Drawing.Color.DarkGray;
            this.headerControl1.ArrowColorPressed = System.Drawing.Color.Chartreuse;
            this.headerControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
            this.headerControl1.BorderColor = System.Drawing.Color.Black;
            this.headerControl1.BorderWidth = 0;
            this.headerControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerControl1.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Bold);
            this.headerControl1.ForeColor = System.Drawing.Color.White;
            this.headerControl1.HighlightColor = System.Drawing.Color.White;
            this.headerControl1.Icon = null;
            this.headerControl1.Location = new System.Drawing.Point(0, 0);
            this.headerControl1.Name = "headerControl1";
            this.headerControl1.Offset = 1;
            this.headerControl1.Orientation = SeltaTro.Controls.HeaderControl.ButtonBarOrientation.Horizontal;
            this.headerControl1.SelectedItemIndex = 0;
            this.headerControl1.ShadowColor = System.Drawing.Color.DimGray;
            this.headerControl1.ShowCloseButton = false;
            this.headerControl1.Size = new System.Drawing.Size(648, 67);
            this.headerControl1.TabIndex = 2;
            this.headerControl1.Text = "Please Confirm";
            this.headerControl1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // buttonBar1
            // 
            this.buttonBar1.ArrowColor = System.Drawing.Color.Green;
            this.buttonBar1.ArrowColorDisabled = System.Drawing.Color.DarkGray;
            this.buttonBar1.ArrowColorPressed = System.Drawing.Color.Chartreuse;
            this.buttonBar1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
            this.buttonBar1.BorderColor = System.Drawing.Color.Black;
            this.buttonBar1.BorderWidth = 0;
            this.buttonBar1.ButtonColorPressed = System.Drawing.Color.Empty;
            this.buttonBar1.ButtonsPerPage = 2;
            this.buttonBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonBar1.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
            this.buttonBar1.ForeColor = System.Drawing.Color.White;
            this.buttonBar1.HighlightColor = System.Drawing.Color.White;
            this.buttonBar1.Location = new System.Drawing.Point(0, 305);
            this.buttonBar1.Name = "buttonBar1";
            this.buttonBar1.Offset = 1;
            this.buttonBar1.Orientation = SeltaTro.Controls.ButtonBar.ButtonBarOrientation.Horizontal;
            this.buttonBar1.ShadowColor = System.Drawing.Color.DimGray;
            this.buttonBar1.Size = new System.Drawing.Size(648, 96);
            this.buttonBar1.TabIndex = 3;
            this.buttonBar1.Text = "buttonBar1";
            this.buttonBar1.TextColorPressed = System.Drawing.Color.Black;
            this.buttonBar1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            this.buttonBar1.ButtonClick += new SeltaTro.Controls.ButtonBar.ButtonClickEventHandler(this.buttonBar1_ButtonClick);
            // 
            // dataGrid1
            // 
            this.dataGrid1.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.dataGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGrid1.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Bold);
            this.dataGrid1.Location = new System.Drawing.Point(0, 67);
            this.dataGrid1.Name = "dataGrid1";
            this.dataGrid1.Size = new System.Drawing.Size(648, 238);
            this.dataGrid1.TabIndex = 4;
            // 
            // ucConfirmation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.dataGrid1);
            this.Controls.Add(this.buttonBar1);
            this.Controls.Add(this.headerControl1);
            this.Name = "ucConfirmation";
            this.Size = new System.Drawing.Size(648, 401);
            this.ResumeLayout(false);

        }

        #endregion

        private SeltaTro.Controls.HeaderControl headerControl1;
        private SeltaTro.Controls.ButtonBar buttonBar1;
        private System.Windows.Forms.DataGrid dataGrid1;
    }
}

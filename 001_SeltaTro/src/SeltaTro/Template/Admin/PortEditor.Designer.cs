namespace SeltaTro.Template.Admin
{
    partial class PortEditor
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private SeltaTro.Admin.PortSettings portSettings1;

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
        	this.portSettings1 = new SeltaTro.Admin.PortSettings();
        	this.SuspendLayout();
        	// 
        	// portSettings1
        	// 
        	this.portSettings1.BackColor = System.Drawing.Color.Gainsboro;
        	this.portSettings1.Baud = 0;
        	this.portSettings1.DataBits = 0;
        	this.portSettings1.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.portSettings1.Host = "";
        	this.portSettings1.Location = new System.Drawing.Point(0, 0);
        	this.portSettings1.Mode = 0;
        	this.portSettings1.Name = "portSettings1";
        	this.portSettings1.Parity = 0;
        	this.portSettings1.Port = 0;
        	this.portSettings1.Size = new System.Drawing.Size(398, 172);
        	this.portSettings1.TabIndex = 0;
        	// 
        	// PortEditor
        	// 
        	this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        	this.Controls.Add(this.portSettings1);
        	this.Name = "PortEditor";
        	this.Size = new System.Drawing.Size(398, 172);
        	this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.PortEditor_OnShown);
        	this.OnSave += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.PortEditor_OnSave);
        	this.ResumeLayout(false);
        }

        #endregion
    }
}

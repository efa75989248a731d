using System.Resources;
using System.Windows.Forms;

namespace zendalia.Panels
{
    partial class ucMacroRunner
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucMacroRunner));
            this.ucMessageBox1 = new zendalia.Panels.ucMessageBox();
            this.SuspendLayout();
            // 
            // ucMessageBox1
            // 
            this.ucMessageBox1.Caption = "headerControl1";
            this.ucMessageBox1.Location = new System.Drawing.Point(0, 0);
            this.ucMessageBox1.Margin = new System.Windows.Forms.Padding(4);
            this.ucMessageBox1.Name = "ucMessageBox1";
            this.ucMessageBox1.Size = new System.Drawing.Size(846, 540);
            this.ucMessageBox1.TabIndex = 0;
            // 
            // ucMacroRunner
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ucMacroRunner";
            this.Size = new System.Drawing.Size(1148, 695);
            this.ResumeLayout(false);

        }
        #endregion

        private ucMessageBox ucMessageBox1;
    }
}

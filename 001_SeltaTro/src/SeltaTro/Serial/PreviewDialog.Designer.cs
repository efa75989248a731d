namespace SeltaTro.Serial {
    partial class PreviewDialog {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.ticketPreview1 = new SeltaTro.Serial.TicketPreview();
            this.SuspendLayout();
            // 
            // ticketPreview1
            // 
            this.ticketPreview1.Copies = 0;
            this.ticketPreview1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ticketPreview1.Format = null;
            this.ticketPreview1.Image = null;
            this.ticketPreview1.Location = new System.Drawing.Point(0, 0);
            this.ticketPreview1.Name = "ticketPreview1";
            this.ticketPreview1.Printer = null;
            this.ticketPreview1.Size = new System.Drawing.Size(638, 455);
            this.ticketPreview1.TabIndex = 0;
            this.ticketPreview1.Variables = null;
            this.ticketPreview1.OnPrintClicked += new SeltaTro.Serial.TicketPreview.PreviewButtonClicked(this.ticketPreview1_OnPrintClicked);
            this.ticketPreview1.OnCloseClicked += new SeltaTro.Serial.TicketPreview.PreviewButtonClicked(this.ticketPreview1_OnCloseClicked);
            // 
            // PreviewDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.Controls.Add(this.ticketPreview1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "PreviewDialog";
            this.Text = "Ticket Preview";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }

        #endregion

        private TicketPreview ticketPreview1;     
    }
}

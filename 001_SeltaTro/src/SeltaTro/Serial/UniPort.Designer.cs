namespace SeltaTro.Serial
{
    partial class UniPort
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.backgroundWorker1 = new SeltaTro.Utility.BackgroundWorker(this.components);
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.InvokeThrough = null;
            this.backgroundWorker1.DoWork += new SeltaTro.Utility.BackgroundWorker.ThreadEventHandler(this.backgroundWorker1_DoWork);
            this.server.OnDataReceived += new SeltaTro.Serial.TcpServer.DataReceivedHandler(this.server_OnDataReceived);

        }

        private SeltaTro.Utility.BackgroundWorker backgroundWorker1;
    }
}

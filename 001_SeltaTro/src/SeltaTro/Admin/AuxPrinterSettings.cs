/*
 * Edits the auxiliary printer's settings, stored under the "AuxPrinter" section of LocalSettings.
 * When the panel is shown, it loads the model name and the port fields into its controls. On save,
 * it writes them back under the same keys. The model button lists the available driver names in a
 * gallery dialog. Any exception during load or save is shown in an error dialog rather than passed
 * on.
 */
using System;
using System.Data;
using System.Windows.Forms;

using SeltaTro.Forms;
using SeltaTro.Serial;
using SeltaTro.Template.Forms;
using SeltaTro.Utility;

namespace SeltaTro.Admin
{
    public class AuxPrinterSettings : SeltaTro.Controls.AdminPanel
    {
        /// <summary>
        /// Filled from Printer.GetDriverNames each time the panel is shown; the model button's
        /// choice indexes into it.
        /// </summary>
        private string[] Models;

        private System.ComponentModel.IContainer components;
        private SeltaTro.Controls.Label3D label3D1;
        private Button btnModel;
        private PortSettings portSettings1;

        public AuxPrinterSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds one row per option with its position as Value, e.g. {"A","B"} gives ("A",0) and
        /// ("B",1).
        /// </summary>
        private int PickIt(string Caption, String[] Options)
        {
            using (DataTable dt = new DataTable("Options"))
            {
                dt.Columns.Add("Caption", typeof(string));
                dt.Columns.Add("Value", typeof(int));
                int i = 0;
                foreach (String S in Options)
                    dt.Rows.Add(S, i++);

                // Each row's Value is the option's position in Options, so the returned value
                // indexes straight back into that array; -1 means nothing was picked.
                object result = frmDialog.Instance.ShowGallery(dt, Caption, "Caption", "Value");
                return result == null ? -1 : (int)result;
            }
        }

        private void PrinterSettings_OnShown()
        {
            try
            {
                Models = Printer.GetDriverNames();

                // Each read falls back to the given default when the key is absent; the model is
                // kept only as the button text, which save writes back.
                btnModel.Text = LocalSettings.ReadString("AuxPrinter", "Model", "VKP80II");
                portSettings1.Mode = LocalSettings.ReadInt("AuxPrinter", "Mode", 0);
                portSettings1.Port = LocalSettings.ReadInt("AuxPrinter", "Port", 2);
                portSettings1.Baud = LocalSettings.ReadInt("AuxPrinter", "Baud", 8);
                portSettings1.Parity = LocalSettings.ReadInt("AuxPrinter", "Parity", 0);
                // The key "Bits" maps to DataBits; load and save must use the same key names or
                // saved values are not read back.
                portSettings1.DataBits = LocalSettings.ReadInt("AuxPrinter", "Bits", 0);
                portSettings1.Host = LocalSettings.ReadString("AuxPrinter", "Host", string.Empty);
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        private void PrinterSettings_OnSave()
        {
            try
            {
                LocalSettings.WriteString("AuxPrinter", "Model", btnModel.Text);
                LocalSettings.WriteInt("AuxPrinter", "Mode", portSettings1.Mode);
                LocalSettings.WriteInt("AuxPrinter", "Port", portSettings1.Port);
                LocalSettings.WriteInt("AuxPrinter", "Baud", portSettings1.Baud);
                LocalSettings.WriteInt("AuxPrinter", "Parity", portSettings1.Parity);
                LocalSettings.WriteInt("AuxPrinter", "Bits", portSettings1.DataBits);
                LocalSettings.WriteString("AuxPrinter", "Host", portSettings1.Host);
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        private void btnModel_Click(object sender, EventArgs e)
        {
            // Picking the second listed model returns 1, so the text becomes Models[1]; a
            // cancelled pick leaves the text unchanged.
            int i = PickIt("Printer Model", Models);
            if (i < 0)
                return;
            btnModel.Text = Models[i];
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Also hooks OnShown and OnSave, which is the only way the load and save handlers get
        /// called.
        /// </summary>
        private void InitializeComponent()
        {
            this.label3D1 = new SeltaTro.Controls.Label3D();
            this.btnModel = new System.Windows.Forms.Button();
            this.portSettings1 = new SeltaTro.Admin.PortSettings();
            this.SuspendLayout();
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
            this.label3D1.TabIndex = 20;
            this.label3D1.Text = "Model";
            this.label3D1.TextPosition = SeltaTro.Controls.TextAlignment.CenterLeft;
            this.label3D1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // btnModel
            // 
            this.btnModel.BackColor = System.Drawing.Color.Silver;
            this.btnModel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.btnModel.Location = new System.Drawing.Point(3, 39);
            this.btnModel.Name = "btnModel";
            this.btnModel.Size = new System.Drawing.Size(183, 42);
            this.btnModel.TabIndex = 19;
            this.btnModel.Click += new System.EventHandler(this.btnModel_Click);
            // 
            // portSettings1
            // 
            this.portSettings1.BackColor = System.Drawing.Color.Gainsboro;
            this.portSettings1.Baud = 0;
            this.portSettings1.DataBits = 0;
            this.portSettings1.Host = "";
            this.portSettings1.Location = new System.Drawing.Point(0, 87);
            this.portSettings1.Mode = 0;
            this.portSettings1.Name = "portSettings1";
            this.portSettings1.Parity = 0;
            this.portSettings1.Port = 0;
            this.portSettings1.Size = new System.Drawing.Size(394, 175);
            this.portSettings1.TabIndex = 21;
            // 
            // AuxPrinterSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.portSettings1);
            this.Controls.Add(this.label3D1);
            this.Controls.Add(this.btnModel);
            this.Name = "PrinterSettings";
            this.OnShown += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.PrinterSettings_OnShown);
            this.OnSave += new SeltaTro.Controls.PopupPanel.AdminEventHandler(this.PrinterSettings_OnSave);
            this.ResumeLayout(false);

        }
    }
}

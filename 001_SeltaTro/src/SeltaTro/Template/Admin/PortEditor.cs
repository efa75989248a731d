/*
 * Edits one port record. When the panel is shown, it copies Host, Mode, Port, Baud, DataBits and
 * Parity from the bound DataRow into the settings control. On save, it writes the control's values
 * back into that same row. Only the row in memory changes; committing it is up to the caller.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace SeltaTro.Template.Admin
{
    public partial class PortEditor : SeltaTro.Controls.PopupPanel
    {
        /// <summary>
        /// Row being edited. Set it before the panel is shown, because its values are read at that
        /// moment.
        /// </summary>
        public DataRow Selected { get; set; }

        public PortEditor()
        {
            InitializeComponent();
        }

        void PortEditor_OnShown()
        {
            if (Selected != null)
            {
                portSettings1.Host = Selected["Host"].ToString();
                // Convert.ToInt32 throws on DBNull, so the numeric columns must hold values.
                portSettings1.Mode = Convert.ToInt32(Selected["Mode"]);
                portSettings1.Port = Convert.ToInt32(Selected["Port"]);
                portSettings1.Baud = Convert.ToInt32(Selected["Baud"]);
                portSettings1.DataBits = Convert.ToInt32(Selected["DataBits"]);
                portSettings1.Parity = Convert.ToInt32(Selected["Parity"]);
            }
        }

        void PortEditor_OnSave()
        {
            try
            {
                Selected["Host"] = portSettings1.Host;
                Selected["Mode"] = portSettings1.Mode;
                Selected["Port"] = portSettings1.Port;
                Selected["Baud"] = portSettings1.Baud;
                Selected["DataBits"] = portSettings1.DataBits;
                Selected["Parity"] = portSettings1.Parity;
            }
            catch (Exception ex)
            {
                SeltaTro.Forms.ErrorDialog.ShowException(ex);
            }
        }
    }
}

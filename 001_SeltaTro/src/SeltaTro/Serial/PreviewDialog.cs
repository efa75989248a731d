/*
 * Shows a maximized, borderless ticket preview for a printer, format and variables, returning OK
 * when print is clicked and Cancel on close. The open dialog lives in a static field so
 * ClosePreview can dispose it, and ShowPreview disposes it once ShowDialog returns or throws.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SeltaTro.Serial {
    public partial class PreviewDialog : Form {
        /// <summary>
        /// Holds one dialog at a time, so a new ShowPreview replaces this reference.
        /// </summary>
        private static PreviewDialog dialog;
        public PreviewDialog() {
            InitializeComponent();
        }

        private void ticketPreview1_OnCloseClicked(object sender) {
            // Setting DialogResult closes the modal form and becomes ShowDialog's return value.
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        public static void ClosePreview() {
            if (dialog != null)
            {
                dialog.Dispose();
                dialog = null;
            }
        }
        public static DialogResult ShowPreview(Printer printer, int Copies, string Format, Dictionary<string, object> Variables) {
            SeltaTro.Serial.PreviewDialog.dialog = new PreviewDialog();
            try {
                dialog.ticketPreview1.Printer = printer;
                dialog.ticketPreview1.Copies = Copies;
                dialog.ticketPreview1.Format = Format;
                dialog.ticketPreview1.Variables = Variables;
                // If rendering the image throws, the finally block still disposes the dialog.
                dialog.ticketPreview1.Image = printer.GetPreviewImage(Format, Variables);
                return dialog.ShowDialog();
            }
            finally {
                SeltaTro.Serial.PreviewDialog.ClosePreview();
            }
        }

        private void ticketPreview1_OnPrintClicked(object sender) {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }
    }
}

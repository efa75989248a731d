/*
 * Printer driver that keeps the base behaviour except PDF417 barcodes, which it only traces as
 * unsupported.
 */
using System.Diagnostics;

namespace SeltaTro.Serial
{
    public class Generic : PrinterDriver
    {
        public Generic(Printer printer) : base(printer)
        {
        }

        public override void PrintPDF417(string code, int mode, int h, int w, int cols, int rows, int error)
        {
            Trace.WriteLine("Not supported");
        }
    }
}

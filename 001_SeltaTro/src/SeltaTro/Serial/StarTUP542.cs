/*
 * Printer driver that runs the base end-of-print work, then sends a fixed escape sequence to the
 * printer.
 */
using SeltaTro.Utility;

namespace SeltaTro.Serial
{
    public class StarTUP542 : PrinterDriver
    {
        public StarTUP542(Printer printer)
            : base(printer)
        {
        }

        public override void EndPrint()
        {
            base.EndPrint();
            this.Printer.Send("\u001Bd1");
        }
    }
}

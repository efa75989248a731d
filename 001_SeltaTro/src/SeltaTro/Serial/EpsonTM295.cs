/*
 * Printer driver that sends ESC q after the base end-of-print handling.
 */
namespace SeltaTro.Serial
{
    public class EpsonTM295 : PrinterDriver
    {
        public EpsonTM295(Printer printer) : base(printer)
        {
        }

        public override void EndPrint()
        {
            base.EndPrint();
            Printer.Send(ESC + "q");
        }
    }
}

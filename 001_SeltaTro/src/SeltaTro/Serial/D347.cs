/*
 * Printer driver that sends ESC @ after the base BeginPrint and ESC m after the base EndPrint.
 */
namespace SeltaTro.Serial
{
    public class D347 : PrinterDriver
    {
        public D347(Printer printer) : base(printer)
        {
        }

        public override void BeginPrint()
        {
            base.BeginPrint();
            Printer.Send(ESC + "@");
        }

        public override void EndPrint()
        {
            base.EndPrint();
            Printer.Send(ESC + "m");
        }
    }
}

/*
 * Drives a receipt printer over a serial link by sending command strings through Printer.Send and
 * reading status replies back. Incoming characters arrive through ProcessCharacter, which fills a
 * six-byte buffer that CheckStatus clears, then busy-waits on for up to two seconds after sending
 * a status request. EndOfPage cuts the paper and then polls CheckStatus until the ticket is taken.
 * PrintPDF417 sends a run of GS ( k commands that store the data, set the symbol's layout and
 * print it.
 */
using System;

namespace SeltaTro.Serial
{
    public class VarRequestArguments {
        public String Name { get; set; }
        public Object Value { get; set; }
    }

    public class VKP80II : PrinterDriver
    {
        private const string CutCommand = "\x1Bi\u001De\x03\x0C";
        private int index = 0;
        /// <summary>
        /// Holds the six reply bytes; index is the next slot to fill, and ProcessCharacter drops
        /// any byte beyond the sixth.
        /// </summary>
        private byte[] received = new byte[6];

        public VKP80II(Printer printer)
          : base(printer)
        {

        }

        public override void BeginPrint()
        {
            base.BeginPrint();

            Printer.Send("\x1B@");
        }

        public override void EndPrint()
        {
            base.EndPrint();

            Printer.Send(CutCommand);
        }

        /// <summary>
        /// Sends the cut, pauses one second, then loops until the ticket flag clears; the loop only
        /// ends early if CheckStatus throws because no reply arrived.
        /// </summary>
        public override void EndOfPage() {
            base.EndPrint();

            Printer.Send(CutCommand);

            System.Threading.Thread.Sleep(1000);
            //Wait for tickets to be retreived
            do { CheckStatus(); } while (IsTicketPresent);
        }

        public override void ProcessCharacter(char c)
        {
            // The bounds check keeps stray or extra bytes from overflowing the buffer while still
            // passing every character to the base class.
            if (index >= 0 && index < received.Length) {
              received[index] = (byte)c;
              index++;
            }

            base.ProcessCharacter(c);
        }

        public override void CheckStatus()
        {
          base.CheckStatus();

          for (int i=0; i<6; i++) {
            received[i] = 0;
          } 

          DateTime timeout = DateTime.Now.AddSeconds(2);
          // Resetting index before the request is sent means only bytes from this reply count
          // toward the six.
          index = 0;
          // DLE EOT 20: the printer answers with its 6 status bytes.
          Printer.Send("\x10\x04\x14");

          while (DateTime.Now <= timeout) {
            if (index == 6) {
              IsOnline = true;

              // The third reply byte carries the paper and ticket flags; for example, 0x25 sets
              // paper out, paper low and ticket present.
              byte b = received[2];
              IsPaperOut = ((b & 1) == 1);
              IsPaperLow = ((b & 4) == 4);
              IsTicketPresent = ((b & 32) == 32);

              return;
            }
          }

       IsOnline = false;
       throw new Exception("Printer unplugged");
        }

        public override void PrintPDF417(string code, int mode, int h, int w, int cols, int rows, int error)
        {
            Printer.Send('\x1D');
            Printer.Send("(k");
            // The length counts the three bytes '0', 'P', '0' plus the data, so "ABC" gives 6.
            Printer.Send((char)(code.Length + 3));
            Printer.Send('\0');
            Printer.Send('0');
            Printer.Send('P');
            Printer.Send('0');
            Printer.Send(code);
            Printer.Send('\x1D');
            Printer.Send("(k");
            Printer.Send('\x03');
            Printer.Send('\0');
            Printer.Send('0');
            Printer.Send('A');
            Printer.Send((char)cols);
            Printer.Send('\x1D');
            Printer.Send("(k");
            Printer.Send('\x03');
            Printer.Send('\0');
            Printer.Send('0');
            Printer.Send('B');
            Printer.Send((char)rows);
            Printer.Send('\x1D');
            Printer.Send("(k");
            Printer.Send('\x03');
            Printer.Send('\0');
            Printer.Send('0');
            Printer.Send('C');
            Printer.Send((char)w);
            Printer.Send('\x1D');
            Printer.Send("(k");
            Printer.Send('\x03');
            Printer.Send('\0');
            Printer.Send('0');
            Printer.Send('D');
            Printer.Send((char)h);
            Printer.Send('\x1D');
            Printer.Send("(k");
            Printer.Send('\x04');
            Printer.Send('\0');
            Printer.Send('0');
            Printer.Send('E');
            Printer.Send('0');
            Printer.Send((char)error);
            Printer.Send('\x1D');
            Printer.Send("(k");
            Printer.Send('\x03');
            Printer.Send('\0');
            Printer.Send('0');
            Printer.Send('F');
            Printer.Send((char)mode);
            Printer.Send('\x1D');
            Printer.Send("(k");
            Printer.Send('\x03');
            Printer.Send('\0');
            Printer.Send('0');
            // The final command prints the symbol built from the settings above.
            Printer.Send('Q');
            Printer.Send('0');
        }
    }
}

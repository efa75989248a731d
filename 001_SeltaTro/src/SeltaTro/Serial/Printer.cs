/*
 * Turns ticket format text into printer output over the serial link inherited from BaseTransmit,
 * and also into bitmap previews. A caller picks a driver with SelectPrinter and then calls Print.
 * Print opens the port and checks paper state. It splits the format into lines, expands each
 * through ProcessLine and ProcessCommand, and hands the begin, page and end steps to the chosen
 * PrinterDriver. GetPreviewImage walks the same lines through PreviewLine and a PreviewDriver
 * instead of the port. Received characters are forwarded to the driver so it can track printer
 * status, and one static status dialog, shared by all instances, shows progress from any thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SeltaTro.Garvevo;

namespace SeltaTro.Serial
{
    public class Printer: BaseTransmit
    {
        /// <summary>
        /// Delegates used to re-invoke HideStatus and ShowStatus on the status dialog's UI thread.
        /// </summary>
        private delegate void HideStatusDelegate();
        private delegate void ShowStatusDelegate(string Status);
        
        private System.ComponentModel.IContainer components;
        
        public string PrinterName { get; set; } = String.Empty;
        
        /// <summary>
        /// Read-only view of the driver set by SelectPrinter. It is null until then, which makes
        /// Print throw and makes CheckStatus and received characters do nothing.
        /// </summary>
        public PrinterDriver Driver
        {
            get {
                return _Driver;
            }
        } PrinterDriver _Driver;
        
        /// <summary>
        /// Set for the duration of Print and cleared in its finally block; a Print call made while
        /// it is set returns without printing.
        /// </summary>
        public bool IsPrinting { get; protected set; }

        public Printer() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registers with the given designer container so that the container disposes this
        /// component along with its other components.
        /// </summary>
        public Printer(IContainer container) : base()
        {
            container.Add(this);

            InitializeComponent();
        }

        /// <summary>
        /// Keeps the current driver when its runtime class name equals DriverName, so reselecting
        /// the same name does no work; otherwise the old driver is disposed before the new one is
        /// created. Names must match the ones GetDriverNames returns, or this throws.
        /// </summary>
        public void SelectPrinter(string DriverName)
        {
            if ((_Driver != null) && (_Driver.GetType().Name == DriverName))
                return;
            
            if (_Driver != null)
                _Driver.Dispose();
            
            switch (DriverName)
            {
                case "D347": _Driver = new D347(this); break;
                case "EpsonTM295": _Driver = new EpsonTM295(this); break;
                case "Generic": _Driver = new Generic(this); break;
                case "StarTUP542": _Driver = new StarTUP542(this); break;
                case "VKP80II": _Driver = new VKP80II(this); break;
                default:
                    throw new Exception("Unsupported printer driver");
            }
        }

        /// <summary>
        /// Lists the names SelectPrinter accepts; a new driver has to be added both here and to
        /// that switch.
        /// </summary>
        public static string[] GetDriverNames()
        {
            return new List<string>
            {
                "D347",
                "EpsonTM295",
                "Generic",
                "StarTUP542",
                "VKP80II"
            }.ToArray();
        }

        /// <summary>
        /// A call from a non-UI thread is marshalled with Invoke, which re-enters this method on
        /// the dialog's thread and blocks until it returns. The dialog is shown on first use, and
        /// only its caption changes afterwards.
        /// </summary>
        void ShowStatus(string Status)
        {
            if (status_dialog == null)
                return;
            
            if (status_dialog.InvokeRequired)
            {
                status_dialog.Invoke(new ShowStatusDelegate(ShowStatus), Status);
                return;
            }
            
            status_dialog.Caption = Status;
            
            if (!status_dialog.Visible)
                status_dialog.Show();
        }

        /// <summary>
        /// Same marshalling as ShowStatus; Print calls it from its finally block so the dialog is
        /// hidden even when printing fails.
        /// </summary>
        void HideStatus()
        {
            if (status_dialog == null)
                return;
            
            if (status_dialog.InvokeRequired)
            {
                status_dialog.Invoke(new HideStatusDelegate( HideStatus ));
                return;
            }
            
            if (status_dialog != null)
                status_dialog.Hide();
        }

        public static void ClosePreview()
        {
            PreviewDialog.ClosePreview();
        }

        public DialogResult ShowPreview(int Copies, string Format, Dictionary<string, object> Variables)
        {
            return PreviewDialog.ShowPreview(this, Copies, Format, Variables);
        }

        /// <summary>
        /// Fills the given preview control with everything needed to print later, plus a rendered
        /// image; a null preview is ignored.
        /// </summary>
        public void ShowPreview(TicketPreview preview, int copies, string Format, Dictionary<string, object> Variables)
        {
            if (preview != null)
            {
                preview.Printer = this;
                preview.Copies = copies;
                preview.Format = Format;
                preview.Variables = Variables;
                preview.Image = GetPreviewImage(Format, Variables);
            }
        }

        /// <summary>
        /// A null or empty format gives a blank 100 by 400 bitmap. Otherwise line breaks are
        /// handled exactly as Print handles them: every \n is removed and the text is split on \r,
        /// so "A\r\nB" yields the lines A and B.
        /// </summary>
        public Image GetPreviewImage(string Format, Dictionary<string, object> Variables)
        {
            if (String.IsNullOrEmpty(Format))
                return new Bitmap(100, 400);
            
            using (var driver = new PreviewDriver(this))
            {
                string[] lines = Format.Replace("\n", string.Empty).Split('\r');
                
                driver.BeginPrint();
                
                foreach (var line in lines)
                    PreviewLine(driver, line, Variables);
                
                driver.EndPrint();
                
                // The rendered ticket is copied onto a new bitmap with a white background. The
                // copy is what is returned, so it stays usable after the PreviewDriver is disposed
                // at the end of the using block.
                var Bitmap = new Bitmap(driver.Ticket.Width, driver.Ticket.Height);
                using (var graphics = Graphics.FromImage(Bitmap))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawImage(driver.Ticket, 0, 0);
                }
                
                return Bitmap;
            }
        }

        /// <summary>
        /// Draws literal characters one by one and replaces each {command} with the text
        /// ParseCommand returns for it. A doubled {{ draws one { and skips the second. For "Total
        /// {Sum}" it draws the six characters of "Total ", then the parsed text for Sum, then
        /// continues after the closing brace. A { as the last character is drawn literally, and a {
        /// with no later } throws. Each line ends with a drawn \r.
        /// </summary>
        public void PreviewLine(PreviewDriver preview, string data, Dictionary<string, object> variables)
        {
            System.Diagnostics.Trace.WriteLine("PrintLine: " + data);
            
            for (int index = 0; index < data.Length; index++)
            {
                char c = data[index];
                if (((c == '{') && ((index + 1) < data.Length)))
                {
                    if (data[index + 1] == '{')
                    {
                        preview.DrawChar(c);
                        index++;
                    }
                    else
                    {
                        int commandstart = index + 1;
                        // The first } after the opening brace ends the command, so a command
                        // cannot itself contain }.
                        int commandend = data.IndexOf('}', index);
                        if (commandend == -1)
                            throw new Exception(string.Format("Unterminated command: {0}", data));
                        int commandlen = commandend - commandstart;
                        string command = data.Substring(commandstart, commandlen);
                        preview.DrawText(ParseCommand(command, variables));
                        // The loop's increment then moves past the closing brace.
                        index = commandend;
                    }
                }
                else
                    preview.DrawChar(c);
            }
            
            preview.DrawChar('\r');
        }

        /// <summary>
        /// Lets the driver see each character received from the port, after the base handling, so
        /// it can update its status flags.
        /// </summary>
        protected override void DoCharacterReceived(char c)
        {
            base.DoCharacterReceived(c);
            if (Driver != null)
                Driver.ProcessCharacter(c);
        }

        /// <summary>
        /// Adds a newline to each processed line. Any exception is traced and the line becomes
        /// empty, so one bad line is dropped from the output instead of stopping the whole job.
        /// </summary>
        public override string ProcessLine(string data, Dictionary<string, object> variables)
        {
            try
            {
                return base.ProcessLine(data, variables) + "\n";
            }
            catch (Exception exc)
            {
                System.Diagnostics.Trace.WriteLine(exc.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// Handles the two commands that need the driver and sends their data through it directly.
        /// They return an empty string so they add no text to the line; every other command goes to
        /// the base class.
        /// </summary>
        protected override string ProcessCommand(string cmd_name, string[] parameters, Dictionary<string, object> variables)
        {
            PrinterDriver driver = _Driver;
            
            switch (cmd_name)
            {
                case "IMAGE":
                    {
                        // The first parameter names either a variable holding a Bitmap or an image
                        // file. Exactly three parameters add a width and height to scale to, and
                        // any other nonzero count prints the image at its own size. Null or empty
                        // parameters do nothing.
                        if (parameters != null && parameters.Length > 0)
                        {
                            var param0 = parameters[0];
                            if (variables.ContainsKey(param0))
                            {
                                if (parameters.Length == 3)
                                    driver.PrintImage((System.Drawing.Bitmap)variables[param0], Convert.ToInt32(parameters[1]), Convert.ToInt32(parameters[2]));
                                else
                                    driver.PrintImage((System.Drawing.Bitmap)variables[param0]);
                            }
                            else
                            {
                                if (parameters.Length == 3)
                                    driver.PrintImage(parameters[0], Convert.ToInt32(parameters[1]), Convert.ToInt32(parameters[2]));
                                else
                                    driver.PrintImage(parameters[0]);
                            }
                        }

                        break;
                    }

                case "PDF417":
                    {
                        // Without parameters, the text PDF417(???) is returned in place of the
                        // barcode.
                        if (parameters == null || parameters.Length == 0)
                            return "PDF417(???)";

                        // Surrounding quotes are trimmed, then GetValue resolves the data against
                        // the variables.
                        string DataString = parameters[0].Trim(new char[] {'"'});

                        string code = GetValue(DataString, string.Empty, variables);

                        // Defaults for omitted trailing parameters. Parameters are positional, so
                        // giving Rows, for example, requires giving Mode, Height, Width and
                        // Columns first.
                        int Mode = 0;
                        int Height = 4;
                        int Width = 4;
                        int Columns = 0;
                        int Rows = 0;
                        int Error = 0;

                        if (parameters.Length > 1)
                            Mode = Convert.ToInt16(parameters[1]);
                        if (parameters.Length > 2)
                            Height = Convert.ToInt16(parameters[2]);
                        if (parameters.Length > 3)
                            Width = Convert.ToInt16(parameters[3]);
                        if (parameters.Length > 4)
                            Columns = Convert.ToInt16(parameters[4]);
                        if (parameters.Length > 5)
                            Rows = Convert.ToInt16(parameters[5]);
                        if (parameters.Length > 6)
                            Error = Convert.ToInt16(parameters[6]);
                        
                        driver.PrintPDF417(code, Mode, Height, Width, Columns, Rows, Error);

                        break;
                    }

                default: 
                    return base.ProcessCommand(cmd_name, parameters, variables);
            }

            return string.Empty;
        }

        public void CheckStatus()
        {
            if (Driver != null)
                Driver.CheckStatus();
        }

        /// <summary>
        /// A name without a directory part is looked up under TicketFormats in the external folder;
        /// a path with a directory is used as given. A missing file gives an empty string.
        /// </summary>
        string LoadFromFile(string filename)
        {
            var fullname = filename;
            if (String.IsNullOrEmpty(Path.GetDirectoryName(fullname)))
                fullname = string.Format(Path.Combine(ScaleManager.ExternFolder, @"TicketFormats\{0}"), fullname);
            
            if (File.Exists(fullname))
            {
                using (var Reader = new StreamReader(fullname))
                {
                    try
                    {
                        return Reader.ReadToEnd();
                    }
                    finally
                    {
                        Reader.Close();
                    }
                }
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Prints the format copies times in one job, calling EndOfPage between copies and EndPrint
        /// after the last. With copies 3, that is EndOfPage after copies 0 and 1 and EndPrint after
        /// copy 2. With copies 0, BeginPrint runs but no lines and no EndPrint are sent.
        /// </summary>
        public void Print(int copies, string data, Dictionary<string, object> variables)
        {
            if (IsPrinting)
                return;
            
            if (Driver == null)
                throw new Exception("Please select a printer driver");

            System.Diagnostics.Trace.WriteLine(string.Format("Print {0} copies to '{1}'", copies, Driver.GetType().Name));
            
            // If Open leaves the port closed, nothing is sent, but the finally block still clears
            // IsPrinting, hides the status and calls Close.
            Open();
            
            try
            {
                IsPrinting = true;
                ShowStatus("Printing...");
                
                if (this.IsOpen)
                {
                    // Paper out sends one email when switched on (mail failures ignored), then
                    // blocks this thread polling the driver until the paper is reloaded; there is
                    // no timeout. Paper low only emails, when switched on, and carries on.
                    if (Driver.IsPaperOut)
                    {
                        try
                        {
                            if (PrinterStatusEmail.EmailPaperOut)
                                ScaleManager.SendMail(PrinterStatusEmail.EmailList, "Paper Out", string.Format("The paper is Out at: {0}", PrinterStatusEmail.DeviceName), null);
                        }
                        catch {}
                        
                        while (Driver.IsPaperOut)
                        {
                            Driver.CheckStatus();
                        }
                    }
                    else
                    if (Driver.IsPaperLow && PrinterStatusEmail.EmailPaperLow)
                    {
                        try
                        {
                            ScaleManager.SendMail(PrinterStatusEmail.EmailList, "Paper Low", string.Format("The paper is Low at: {0}", PrinterStatusEmail.DeviceName), null);
                        }
                        catch {}
                    }
                    
                    Driver.BeginPrint();

                    // Same line split as GetPreviewImage; a trailing \r produces a final empty
                    // line that is still processed and sent.
                    string[] Lines = data.Replace("\n", string.Empty).Split('\r');
                    
                    for (int c = 0; c < copies; c++)
                    {
                        foreach (var line in Lines)
                            Send(ProcessLine(line, variables));
                        
                        if ((copies > 1) && (c < (copies - 1)))
                            Driver.EndOfPage();
                        else
                            Driver.EndPrint();
                    }
                }
            }
            finally
            {
                IsPrinting = false;
                HideStatus();
                Close();
            }
        }

        /// <summary>
        /// Static, so all Printer instances share one status dialog.
        /// </summary>
        static PrinterStatus status_dialog = new PrinterStatus();

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer-created components are disposed only on explicit disposal, not from a
            // finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}

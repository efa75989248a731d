using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;

namespace SeltaTro.Serial
{
    /// <summary>
    /// A port variant of the pattern matcher. Characters are interpreted first and then passed on
    /// to the base port handling.
    /// </summary>
    public class Interpreter : UniPort
    {
        private List<InterpreterString> _Strings = new List<InterpreterString>();
        public List<InterpreterString> Strings
        {
            get
            {
                return _Strings;
            }
        }
        public Interpreter()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one does not call the base constructor
        /// explicitly.
        /// </summary>
        public Interpreter(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        protected override void DoCharacterReceived(char c)
        {
            foreach (InterpreterString Item in Strings)
            {
                try
                {
                    ReceiveData(Item, c);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.ToString());
                }
            }
            base.DoCharacterReceived(c);
        }

        /// <summary>
        /// This copy never resets Started after a message. With a start marker, Started is
        /// recomputed on every character anyway.
        /// </summary>
        private void ReceiveData(InterpreterString Item, char c)
        {
            //Data is always Input into the buffer.
            //Start is used to reject everything until it appears
            //End is used to signify a complete set of data.
            //If End is not defined, then parsing will not occur.
            //  nobody does this because they have nothing to identify the carrige return.
            if (String.IsNullOrEmpty(Item.EndsWith))
                return;
            Item.Buffer = Item.Buffer + c.ToString();
            if (!String.IsNullOrEmpty(Item.StartsWith))
            {
                int x = Item.Buffer.IndexOf(Item.StartsWith);
                if (x > 0)
                {
                    Item.Buffer = Item.Buffer.Remove(0, x);
                }
                Item.Started = Item.Buffer.StartsWith(Item.StartsWith);
            }
            else
            {
                Item.Started = true;
            }

            if (Item.Buffer.EndsWith(Item.EndsWith))
            {
                try
                {
                    if (Item.Started)
                    {
                        ProcessString(Item);
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.ToString());
                }
                Item.Buffer = String.Empty;
            }
        }

        private void ProcessString(InterpreterString Item)
        {
            //Extract variables into values.
            //Start should be removed
            if (!String.IsNullOrEmpty(Item.StartsWith))
            {
                Item.Buffer = Item.Buffer.Remove(0, Item.StartsWith.Length);
            }
            //END should be removed
            Item.Buffer = Item.Buffer.Replace(Item.EndsWith, "");
            // Collects the stripped input and every captured variable, and the finally block
            // traces it even on early returns.
            StringBuilder sb = new StringBuilder();
            try
            {
                sb.AppendLine(Item.Buffer);
                sb.AppendLine("");
                if (String.IsNullOrEmpty(Item.Buffer))
                    return;

                int InStart = 0;
                int DataEnd = 0;
                for (int FormatCursor = 0; FormatCursor < Item.Format.Length;
                        FormatCursor++)
                {
                    // Format syntax: {name} captures, {{ is a literal brace, and any other
                    // character must match the input one for one.
                    if (Item.Format[FormatCursor] == '{')
                    {
                        if (((Item.Format.Length > (FormatCursor + 1))
                                && (Item.Format[FormatCursor + 1] == '{')))
                        {
                            if (Item.Buffer[InStart] != '{')
                            {
                                return;
                            }
                            InStart += 1;
                        }
                        else
                        {
                            DataEnd = Item.Format.IndexOf('}', FormatCursor);
                            if ((DataEnd < 0))
                            {
                                return;
                            }
                            string var = Item.Format.Substring((FormatCursor + 1),
                                    (DataEnd - (FormatCursor + 1)));
                            string value = string.Empty;
                            FormatCursor = DataEnd;
                            //Reached the end of the format, then take whats left.
                            if ((Item.Format.Length == (DataEnd + 1)))
                            {
                                value =
                                        Item.Buffer.Substring(InStart,
                                        (Item.Buffer.Length - InStart));
                            }
                            else
                            {
                                char next = Item.Format[(FormatCursor + 1)];
                                int val_end = Item.Buffer.IndexOf(next, InStart);
                                if ((val_end < 0))
                                {
                                    //Didnt find the end character
                                    return;
                                }
                                //Ok value goes from X, to val_end;
                                Trace.WriteLine(val_end);
                                value = Item.Buffer.Substring(InStart,
                                        (val_end - InStart));
                                // The cursor is left on the delimiter, which the next literal
                                // format character then skips.
                                InStart = val_end;
                            }
                            if (var != "*")
                            {
                                sb.AppendLine(String.Format("Variable '{0}' = {1}", var, value));
                                Template.Application.ZendaliaApplication.SetValue(var, value);
                            }
                        }
                    }
                    else
                    {
                        // A literal character must match the input at this position, or the
                        // macro is not run.
                        if (Item.Buffer[InStart] != Item.Format[FormatCursor])
                        {
                            return;
                        }
                        InStart += 1;
                        // Stops once the literals use up the input before the format ends, so the
                        // macro is not run.
                        if ((InStart >= Item.Buffer.Length) && ((FormatCursor + 1) < Item.Format.Length))
                        {
                            return;
                        }
                    }
                }
                if (Item.Macro != Guid.Empty)
                {
                    Template.Code.Sequence sequence = new Template.Code.Sequence();
                    sequence.Execute(Item.Macro);
                }
            }
            finally
            {
                Trace.WriteLine(sb.ToString());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        // NOTE: The following procedure is required by the Component Designer
        // It can be modified using the Component Designer.
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}

/*
 * Feeds every character from a serial port through a list of pattern definitions, and runs a macro
 * when one of them matches. Each InterpreterString keeps its own Buffer and Started flag.
 * Characters build up in that buffer until its EndsWith marker arrives. When StartsWith is set,
 * anything before that marker is dropped. A completed frame goes to ProcessString, which walks the
 * Format text, stores each {name} capture with the application's SetValue, and runs the item's
 * macro only if the whole format was consumed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace SeltaTro.Serial
{
    /// <summary>
    /// This class should replace delphi UserMac2 Scanner,
    /// Magtek and Input Interpreter objects
    /// </summary>
    public class InputInterpreter
    {
        #region Properties

        /// <summary>
        /// Patterns are checked in list order for every character. Each item is changed in place
        /// (Buffer, Started), so one item instance must not be shared between interpreters.
        /// </summary>
        private List<InterpreterString> _Strings = new List<InterpreterString>();
        public List<InterpreterString> Strings
        {
            get
            {
                return _Strings;
            }
        }

        private UniPort _Port = null;
        public UniPort Port
        {
            get
            {
                return _Port;
            }
            set
            {
                _Port = value;
                // The handler is subscribed inside the setter, so characters reach the patterns
                // only after a non-null port is assigned.
                if (_Port != null)
                {
                    _Port.OnCharacterReceived += OnCharacterReceived;
                }
            }
        }

        #endregion

        #region Methods

        private void OnCharacterReceived(char c)
        {
            // The try/catch is per item, so one pattern that throws does not stop the remaining
            // patterns from seeing the same character.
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
        }

        private void ReceiveData(InterpreterString Item, char c)
        {
            //Data is always Input into the buffer.
            //Start is used to reject everything until it appears
            //End is used to signify a complete set of data.
            //If End is not defined, then parsing will not occur.
            //  nobody does this because they have nothing to identify the carrige return.
            if (String.IsNullOrEmpty(Item.EndsWith))
                return;
            // The character is appended before any marker checks, so StartsWith and EndsWith can
            // be several characters long and still be recognised across successive calls.
            Item.Buffer = Item.Buffer + c.ToString();
            if (!String.IsNullOrEmpty(Item.StartsWith))
            {
                // Text before the first start marker is dropped. For example, with StartsWith "%"
                // and buffer "xy%A", x is 2 and the buffer becomes "%A". When the marker is absent
                // (x = -1), nothing is removed and Started stays false. The buffer then keeps
                // growing until EndsWith arrives and is thrown away unprocessed.
                int x = Item.Buffer.IndexOf(Item.StartsWith);
                if (x > 0)
                {
                    Item.Buffer = Item.Buffer.Remove(0, x);
                }
                // Started is recomputed on every character, not latched.
                Item.Started = Item.Buffer.StartsWith(Item.StartsWith);
            }
            else
            {
                // Without a start marker every character counts as started. The trace is written
                // only on the transition from not started to started.
                if (!Item.Started)
                {
                    Trace.WriteLine("Starting interpreter " + Item.Format);
                }
                Item.Started = true;
            }
            // The end of a frame resets Buffer and Started whether or not the frame was processed
            // or parsing threw, so leftovers never leak into the next frame.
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
                Item.Started = false;
                Item.Buffer = String.Empty;
            }
        }

        private void ProcessString(InterpreterString Item)
        {
            if (!String.IsNullOrEmpty(Item.StartsWith))
            {
                // The buffer begins with StartsWith here, because ProcessString is only reached
                // when Started is true.
                Item.Buffer = Item.Buffer.Remove(0, Item.StartsWith.Length);
            }
            // Replace removes every occurrence of EndsWith in the buffer, not just the trailing
            // one.
            Item.Buffer = Item.Buffer.Replace(Item.EndsWith, "");
            try
            {
                if (String.IsNullOrEmpty(Item.Buffer))
                    return;

                // InStart is the read position in Buffer, while FormatCursor walks Format. The two
                // advance independently.
                int InStart = 0;
                int DataEnd = 0;
                for (int FormatCursor = 0; FormatCursor < Item.Format.Length;
                        FormatCursor++)
                {
                    char c = Item.Format[FormatCursor];
                    if (c == '{')
                    {
                        if (((Item.Format.Length > (FormatCursor + 1))
                                && (Item.Format[FormatCursor + 1] == '{')))
                        {
                            if (Item.Buffer[InStart] != '{')
                            {
                                return;
                            }
                            InStart++;
                        }
                        else
                        {
                            // The capture name is the text between this '{' and the next '}'. A
                            // format with no closing brace abandons the frame without running the
                            // macro.
                            DataEnd = Item.Format.IndexOf('}', FormatCursor);
                            if ((DataEnd < 0))
                            {
                                return;
                            }
                            string var = Item.Format.Substring((FormatCursor + 1),
                                    (DataEnd - (FormatCursor + 1)));
                            string value = string.Empty;
                            // FormatCursor is left on the '}' so that the loop increment moves it
                            // to the character after the capture.
                            FormatCursor = DataEnd;
                            // A capture at the very end of the format takes the rest of the
                            // buffer. For example, Format "{id}" with buffer "123" gives id =
                            // "123".
                            if ((Item.Format.Length == (DataEnd + 1)))
                            {
                                value =
                                        Item.Buffer.Substring(InStart,
                                        (Item.Buffer.Length - InStart));
                            }
                            else
                            {
                                // Otherwise the value runs up to the first occurrence of the
                                // format character that follows '}'. InStart is left on that
                                // delimiter so the literal branch consumes it next. Trace for
                                // Format "{a},{b}" and buffer "12,34": for a, val_end is 2 and a =
                                // "12"; the ',' literal moves InStart to 3; b takes the rest,
                                // "34".
                                char next = Item.Format[(FormatCursor + 1)];
                                int val_end = Item.Buffer.IndexOf(next, InStart);
                                if ((val_end < 0))
                                {
                                    return;
                                }
                                Trace.WriteLine(val_end);
                                value = Item.Buffer.Substring(InStart,
                                        (val_end - InStart));
                                InStart = val_end;
                            }
                            // A "*" capture consumes input but stores nothing.
                            if (var != "*")
                            {
                                // Values are stored as soon as they are parsed, so a frame that
                                // fails later in the format still leaves its earlier captures set,
                                // even though the macro does not run.
                                Template.Application.ZendaliaApplication.SetValue(var, value);
                            }
                        }
                    }
                    else
                    {
                        // A literal format character must equal the buffer character at InStart,
                        // or the frame is rejected.
                        if (Item.Buffer[InStart] == c)
                        {
                            InStart++;
                            if (InStart > Item.Buffer.Length)
                            {
                                Trace.WriteLine(String.Format("interpreter '{0}' not a match", Item.Format));
                                return;
                            }
                        }
                        else
                        {
                            Trace.WriteLine(String.Format("interpreter '{0}' not a match", Item.Format));
                            return;
                        }
                    }
                }
                Trace.WriteLine(String.Format("Input {0}", Item.Buffer));

                // Reaching this point means the whole format was walked. Guid.Empty means the
                // pattern has no macro to run.
                if (Item.Macro != Guid.Empty)
                {
                    Template.Code.Sequence sequence = new Template.Code.Sequence();
                    sequence.Execute(Item.Macro);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
            }
        }

        #endregion
    }
}

/*
 * Expands text templates into output strings. FormatText splits a template on carriage returns and
 * passes each piece to ProcessLine. ProcessLine turns backslash escapes into control characters
 * and replaces each {…} block with the text of a command. ParseCommand splits a block into an
 * upper-cased name and a parameter array. It offers the command first to the shared list of
 * registered IPrintExtension objects, and otherwise to the built-in NOW, VAR and EMIT. VAR values
 * come from an OnVarNeeded handler when one supplies them, else from the caller's dictionary,
 * following dotted names through properties or DataRow columns.
 */
using SeltaTro.Serial;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace SeltaTro.Components
{
    public class StringFormatter : System.ComponentModel.Component
    {
        private System.ComponentModel.IContainer components;

        public StringFormatter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adding itself to the container makes the container's disposal dispose this component as
        /// well.
        /// </summary>
        public StringFormatter(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        public delegate void VarCmdHandler(VarRequestArguments args);

        /// <summary>
        /// Raised by the three-argument GetValue before any dictionary lookup; a handler that sets
        /// args.Value supplies the variable, while leaving it null falls back to the dictionary.
        /// </summary>
        public event VarCmdHandler OnVarNeeded;

        /// <summary>
        /// Returns null instead of throwing for a null row, an empty name or a column the row's
        /// table lacks, so GetValue can turn the miss into a "name?" marker.
        /// </summary>
        private object GetDataRowValue(DataRow row, String var_name)
        {
            if (row == null || string.IsNullOrEmpty(var_name) || row.Table.Columns.IndexOf(var_name) < 0)
            {
                return null;
            }

            return row[var_name];
        }

        /// <summary>
        /// Splits the text inside a command's parentheses on commas. Quoted items keep their inner
        /// text verbatim, commas included. Unquoted items run to the next comma with leading spaces
        /// trimmed but trailing ones kept, and an empty slot yields an empty string. Example:
        /// "Weight", N2, 8 gives Weight, N2 and 8.
        /// </summary>
        private string[] GetParameters(string param_list)
        {
            string list = param_list.Trim();
            List<string> param_values = new List<string>();
            while (list.Length > 0)
            {
                if (list[0] == '\"')
                {
                    list = list.Remove(0, 1);
                    int end_middle = list.IndexOf('\"');
                    // A quote with no closing partner raises instead of consuming the rest of the
                    // list.
                    if (end_middle < 0) throw new Exception(string.Format("Unterminated string literal: {0}", param_list));
                    if (end_middle > 0)
                    {
                        param_values.Add(list.Substring(0, end_middle));
                    }
                    else
                    {
                        param_values.Add(string.Empty);
                    }
                    // Text between the closing quote and the next comma is discarded; if no comma
                    // follows, that text is read as one more item on the next pass.
                    list = list.Remove(0, end_middle + 1);
                    int comma = list.IndexOf(',');
                    if (comma >= 0) list = list.Remove(0, comma + 1);
                }
                else
                {
                    int comma = list.IndexOf(',');
                    // A comma at index 0 is treated like no comma, so the branch below still runs
                    // and records an empty item for that slot before removing the comma.
                    if (comma < 1)
                    {
                        comma = list.Length;
                    }

                    if (comma > 0)
                    {
                        int end = list.IndexOf(',');
                        if (end >= 0)
                        {
                            param_values.Add(list.Substring(0, end));
                            list = list.Remove(0, end + 1);
                        }
                        else
                        {
                            param_values.Add(list);
                            list = string.Empty;
                        }
                    }
                    else
                    {
                        throw new Exception("Unterminated command");
                    }
                }
                // Trimming here drops the space after each comma before the next item is examined.
                list = list.Trim();
            }

            return param_values.ToArray();
        }

        /// <summary>
        /// Looks up a public property by exact name through reflection and returns null when the
        /// type has none, which callers report as "name?".
        /// </summary>
        private object GetPropertyValue(Object value, string name_part)
        {
            PropertyInfo pi = value.GetType().GetProperty(name_part);
            if (pi == null)
            {
                return null;
            }

            return pi.GetValue(value, null);
        }

        /// <summary>
        /// Resolves a name against the dictionary. A name with no dot, or with a dot at the start,
        /// is one direct key lookup. Otherwise the first segment is a key, later segments are
        /// properties, and the last segment is read as a column when the object reached is a
        /// DataRow. Example: "order.Customer.Name" reads variables["order"], then its Customer
        /// property, then Name. A missing property returns the segment plus "?"; a missing key
        /// throws from the dictionary indexer.
        /// </summary>
        public virtual object GetValue(string var_name, Dictionary<string, object> variables)
        {
            if (string.IsNullOrEmpty(var_name))
            {
                // An empty name yields empty text before the dictionary is checked, so it succeeds
                // even with a null dictionary.
                return string.Empty;
            }

            string list = var_name;
            if (variables == null) throw new Exception("Missing dictionary.");
            object return_value = null;
            int dot = list.IndexOf('.');
            if (dot < 1)
            {
                return_value = variables[list];
            }
            else
            {
                do
                {
                    string crumb = list.Substring(0, dot);
                    list = list.Remove(0, dot + 1);
                    // Only the first segment is read from the dictionary; once an object is in
                    // hand, the following segments are property names.
                    if (return_value == null)
                    {
                        return_value = variables[crumb];
                    }
                    else
                    {
                        return_value = GetPropertyValue(return_value, crumb);
                        if (return_value == null)
                        {
                            return string.Format("{0}?", crumb);
                        }
                    }

                    dot = list.IndexOf('.');
                    // The final segment is handled inside the loop because the loop stops as soon
                    // as no dot remains.
                    if (dot == -1 && return_value != null)
                    {
                        if (return_value is DataRow)
                        {
                            return_value = GetDataRowValue(return_value as DataRow, list);
                        }
                        else
                        {
                            return_value = GetPropertyValue(return_value, list);
                        }

                        if (return_value == null)
                        {
                            return string.Format("{0}?", list);
                        }
                    }
                }
                while (dot > 0);
            }
            // Reached when the resolved value is null, for example a direct key stored with a null
            // value; the name is traced before throwing.
            if (return_value == null)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("VAR '{0}' not found", var_name));
                throw new Exception(string.Format("VAR '{0}' not found", var_name));
            }

            return return_value;
        }

        /// <summary>
        /// Produces the text for one VAR command. The OnVarNeeded handler is asked first, its
        /// exceptions are only traced, and a null answer falls back to the dictionary overload. A
        /// non-empty format is spliced into a composite format item under the current culture, so
        /// "N2" and 3.14159 give "3.14".
        /// </summary>
        public virtual string GetValue(string var_name, string var_format, Dictionary<string, object> variables)
        {
            object return_value = null;
            if (OnVarNeeded != null)
            {
                try
                {
                    VarRequestArguments arg = new VarRequestArguments();
                    arg.Name = var_name;
                    arg.Value = null;
                    OnVarNeeded(arg);
                    return_value = arg.Value;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format("VAR '{0}': {1}", var_name, ex.ToString()));
                }
            }
            if (return_value == null)
            {
                return_value = GetValue(var_name, variables);
            }

            if (return_value == null)
            {
                throw new Exception(string.Format("VAR '{0}' not found", var_name));
            }

            if (string.IsNullOrEmpty(var_format))
            {
                return return_value.ToString();
            }

            return string.Format("{0:" + var_format + "}", return_value);
        }

        /// <summary>
        /// Static, so extensions registered through RegisterExtension apply to every formatter
        /// instance, subclasses included.
        /// </summary>
        protected static List<IPrintExtension> extensions = new List<IPrintExtension>();

        /// <summary>
        /// Turns one {…} block into text. The name is upper-cased and cut at the first '('. The
        /// parameter list is the text between that '(' and the first ')' in the block. Example:
        /// var("Weight",N2,8) gives VAR with Weight, N2 and 8. With no '(' or one at position 0,
        /// the whole upper-cased text is the name and parameters stay null.
        /// </summary>
        protected virtual string ParseCommand(string cmd, Dictionary<string, object> variables)
        {
            int start = cmd.IndexOf('(');
            string cmd_name = cmd.ToUpper();
            string[] parameters = null;
            if (start > 0)
            {
                cmd_name = cmd_name.Remove(start, cmd.Length - start);

                int end = cmd.IndexOf(")") - 1;
                string param_list = cmd.Substring(start + 1, end - start);

                parameters = GetParameters(param_list);
            }

            // Extensions are tried in registration order and the first that claims the name wins,
            // so an extension can replace a built-in such as VAR.
            foreach (IPrintExtension pe in extensions)
            {
                if (pe.ImplementsCommand(cmd_name))
                {
                    return pe.ProcessCommand(cmd_name, variables, parameters);
                }
            }
            return ProcessCommand(cmd_name, parameters, variables);
        }

        /// <summary>
        /// Parameters are null when the block had no parentheses, so each case checks before
        /// indexing.
        /// </summary>
        protected virtual string ProcessCommand(string cmd_name, string[] parameters, Dictionary<string, object> variables)
        {
            switch (cmd_name)
            {
                case "NOW":
                    {
                        if (parameters == null || parameters.Length == 0)
                        {
                            // With no format parameter the local time uses a fixed month/day/year,
                            // 12-hour layout.
                            return string.Format("{0:MM/dd/yyyy hh:mm tt}", DateTime.Now);
                        }
                        return string.Format("{0:" + parameters[0] + "}", DateTime.Now);
                    }

                case "VAR":
                    {
                        if (parameters == null || parameters.Length == 0)
                        {
                            return "VAR(???)";
                        }

                        String var_name = parameters[0].Trim('\"');
                        string var_format;
                        if (parameters.Length > 1)
                        {
                            var_format = parameters[1];
                        }
                        else
                        {
                            var_format = string.Empty;
                        }

                        String value = GetValue(var_name, var_format, variables);

                        // A third parameter is an alignment width: 8 turns "3.14" into "    3.14",
                        // and -8 pads on the right. An unparsable width is traced and the unpadded
                        // value is kept.
                        if (parameters.Length > 2)
                        {
                            try
                            {
                                value = string.Format("{0," + parameters[2] + "}", value);
                            }
                            catch (Exception ex)
                            {
                                System.Diagnostics.Trace.WriteLine(ex.ToString());
                            }
                        }

                        return value;
                    }

                case "EMIT":
                    {
                        if (parameters == null || parameters.Length == 0)
                        {
                            return string.Empty;
                        }

                        // Only the first parameter is emitted, after Regex.Unescape turns
                        // sequences such as \t into the characters they name. An unquoted comma
                        // splits the text, so only the part before it is emitted.
                        return Regex.Unescape(parameters[0]);
                    }


                // Unknown names are traced and expand to empty text instead of raising.
                default:
                    System.Diagnostics.Trace.WriteLine(string.Format("Unrecognized command {0}", cmd_name));
                    break;
            }

            return string.Empty;
        }

        /// <summary>
        /// Splits on '\r' only and drops those characters, so a CR LF break leaves its '\n' at the
        /// start of the next piece: "A\r\nB" becomes "A\nB". A null dictionary matters only when a
        /// VAR value is not supplied by OnVarNeeded.
        /// </summary>
        public string FormatText(string Template, Dictionary<string, object> variables = null)
        {
            string[] lines = Template.Split("\r".ToCharArray());
            StringBuilder sb = new StringBuilder();
            foreach (string line in lines)
            {
                sb.Append(ProcessLine(line, variables));
            }
            return sb.ToString();
        }

        public virtual string ProcessLine(string data, Dictionary<string, object> variables)
        {
            if (string.IsNullOrEmpty(data))
            {
                return string.Empty;
            }

            string output = string.Empty;
            for (int x = 0; x < data.Length; x++)
            {
                char c = data[x];
                if (c == '\\' && x < data.Length - 1)
                {
                    char next = data[x + 1];
                    switch (next)
                    {
                        case 'r':
                            output += "\r";
                            x++;
                            break;

                        case 'n':
                            output += "\n";
                            x++;
                            break;

                        case 's':
                            output += "\u0002";
                            x++;
                            break;

                        case 't':
                            output += "\t";
                            x++;
                            break;

                        default:
                            output += c;
                            break;
                    }
                }
                else if (c == '{' && x < data.Length - 1)
                {
                    if (data[x + 1] == '{')
                    {
                        output += "{";
                        x++;
                    }
                    else
                    {
                        int start = x + 1;
                        // Searching from x finds the first '}' after the brace, so braces cannot
                        // nest inside a command.
                        int end = data.IndexOf('}', x);

                        if (end == -1)
                        {
                            throw new Exception(string.Format("Unterminated command: {0}", data));
                        }

                        int len = (end - start);
                        string command = data.Substring(start, len);
                        output += ParseCommand(command, variables);
                        // Moving x to the closing brace lets the loop's increment resume just
                        // after the block.
                        x = end;
                    }
                }
                else
                {
                    output += c;
                }
            }

            return output;
        }


        /// <summary>
        /// Adds an extension unless the same instance, compared by reference, is already in the
        /// list.
        /// </summary>
        public static void RegisterExtension(IPrintExtension extension)
        {
            foreach (IPrintExtension ipe in extensions)
            {
                if (ipe == extension) return;
            }
            extensions.Add(extension);
        }

        /// <summary>
        /// The return straight after Remove stops the foreach before it would continue over a
        /// modified list.
        /// </summary>
        public static void UnregisterExtension(IPrintExtension extension)
        {
            foreach (IPrintExtension ipe in extensions)
            {
                if (ipe == extension)
                {
                    extensions.Remove(extension);
                    return;
                }
            }
        }

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion Component Designer generated code
    }
}

/*
 * Runs stored macros one step at a time against the application's shared variables. ExecuteMacro
 * loads a Macro and starts step 0, ExecuteStep dispatches on the step's action, and NextStep moves
 * on until the last step hands over to CompleteMacro. Steps that need an operator show a screen
 * through ucMacroRunner and stop there; the run resumes when that screen calls CompleteStep or
 * CompletePickList. Gosub, OnSuccess and OnFail push the running macro onto MacroStack and run a
 * sub-macro, and CompleteMacro saves the finished macro's variables to a table, prints its report
 * and pops the parent back. Print steps build text tickets for the serial or network printers from
 * Templates rows. Reset is reached on EAbort, on errors caught in CompleteStep and at the end of
 * the outermost macro, and it clears Current, the stack and all variables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Text;
using System.Drawing;
using System.IO;
using FastReport;
using SeltaTro.Template.Code;
using zendalia.Panels;

namespace Aurora.Template.Code
{
    /// <summary>
    /// Keeps the macro being run in Current and the macros that called it in MacroStack. Every step
    /// runs on the caller's thread. A run is suspended only while an operator screen is open.
    /// </summary>
    public class MacroRunner
    {
        #region private variables
        /// <summary>
        /// One printer object serves both PrintTemplate(DataRow) and AuxPrintTemplate. Each of them
        /// rewrites mode, host, port, baud, bits, parity and model from its own settings section
        /// before opening it, so neither depends on what the other left behind.
        /// </summary>
        private SeltaTro.Serial.Printer printer;
        #endregion

        /// <summary>
        /// Parent macros waiting for a sub-macro to finish. The top entry is the one resumed next,
        /// at the step that started the sub-macro.
        /// </summary>
        public Stack<Macro> MacroStack
        {
            get { return _MacroStack; }
        }
        /// <summary>
        /// Null when nothing is running, for example after Reset. Most step helpers read Current
        /// without a null check, so they may only run while a macro is loaded.
        /// </summary>
        public Macro Current { get; private set; }
        private Stack<Macro> _MacroStack = new Stack<Macro>();

        public MacroRunner()
        {
            printer = new SeltaTro.Serial.Printer();
            // Attached once for the object's lifetime. When the printer needs a variable's value
            // while filling ticket text, printer_OnVarNeeded supplies it from the application
            // variables.
            printer.OnVarNeeded += new SeltaTro.Components.StringFormatter.VarCmdHandler(printer_OnVarNeeded);
        }
        #region event handlers
        /// <summary>
        /// Answers the printer's request for a named variable with the application variable of that
        /// name.
        /// </summary>
        private static void printer_OnVarNeeded(SeltaTro.Serial.VarRequestArguments args)
        {
            args.Value = SeltaTro.Template.Application.ZendaliaApplication.GetValue(args.Name);
        }
        #endregion
        /// <summary>
        /// Reached from NextStep once StepIndex equals StepCount. The order matters: SaveRecord
        /// returns the table that PrintTemplate hands to the report, and both must run before
        /// Reset, because Reset clears the variables they read. If no macro is loaded, nothing
        /// happens.
        /// </summary>
        private void CompleteMacro() 
        {
            if (Current == null)
                return;
            if (String.IsNullOrEmpty(Current.Name))
                System.Diagnostics.Trace.WriteLine(String.Format("Complete Macro '{0}'", Current.InstanceId));
            else
                System.Diagnostics.Trace.WriteLine(String.Format("Complete Macro '{0}'", Current.Name));
            // Save the current macro's data
            DataTable Data = SaveRecord();
            // Print the current macro's template 
            PrintTemplate(Data);
            // If nested pop the parent macro off the stack
            if (MacroStack.Count > 0)
            {
                // The popped parent's StepIndex still points at the step that started the
                // sub-macro (a Gosub, Compare, Dialog or similar branch). NextStep therefore
                // resumes the parent at the step after that one instead of repeating it.
                Current = MacroStack.Pop();
                NextStep();
            }
            else
                Reset();
        }
        /// <summary>
        /// Save data entered during this macro to the database
        /// </summary>
        /// 
        private DataTable SaveRecord() 
        {
            // A macro without a SaveTo table saves nothing and gives the report no data table.
            if (Current == null || Current.SaveTo == Guid.Empty)
                return null;
            // SaveTo is the Oid of a row in the "Tables" metadata table, and that row's Name
            // column names the real data table to write.
            DataRow Table = SeltaTro.Template.Application.ZendaliaApplication.Session.FindRecord("Tables", "Oid", Current.SaveTo);
            if (Table == null)
                throw new Exception(String.Format("Table not found for sequence '{0}'", Current.Name));
            // The variable named like the table decides the operation. Null means no record is
            // loaded, so a new row is inserted. A DataRow, for example one stored by LookupRow, is
            // updated in place. Any other value saves nothing and returns null.
            object Value = SeltaTro.Template.Application.ZendaliaApplication.GetValue(Table["Name"].ToString()); // possible conflict
            if (Value == null)
                return InsertRow(Table);
            if (Value is DataRow)
            {
                DataRow Row = (DataRow)Value;
                UpdateRow(Row);
                return Row.Table;
            }
            return null;
        }
        private DataTable InsertRow(DataRow Table)
        {
            string Name = (string)Table["Name"];
            System.Diagnostics.Trace.WriteLine(String.Format("Inserting a new row into table '{0}'", Name));
            DataTable Columns = SeltaTro.Template.Application.ZendaliaApplication.Session.GetRecords("SELECT * FROM [Columns] WHERE [Table]=@Param1", Table["Oid"]);
            string cols = "[Oid],[IsActive]";
            string parms = "@Param1,@Param2";
            // Numbering starts at 3 because the Oid and IsActive values already hold the first two
            // slots.
            int Index = 3;
            List<object> Parameters = new List<object>();
            Guid NewOid = Guid.NewGuid();
            Parameters.Add(NewOid);
            object IsActive = SeltaTro.Template.Application.ZendaliaApplication.GetValue("ISACTIVE");
            // A set ISACTIVE variable is converted to an int; when it is unset, true is passed
            // instead.
            if (IsActive != null)
                Parameters.Add(Convert.ToInt32(IsActive));
            else
                Parameters.Add(true);
            System.Diagnostics.Trace.WriteLine("Adding columns");
            foreach (DataRow Row in Columns.Rows)
            {
                string ColName = Row["Name"].ToString();
                object val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(ColName); // conflict
                // Columns whose variable is unset or DBNull are left out of the column list
                // entirely, not written as NULL.
                if (val == null || val == DBNull.Value)
                    continue;
                System.Diagnostics.Trace.WriteLine(val.GetType().ToString());
                System.Diagnostics.Trace.WriteLine(String.Format("Add column '{0}' as param #{1}", ColName, Index));
                cols = String.Format("{0},[{1}]", cols, ColName);
                // The post-increment keeps each placeholder number equal to that value's position
                // in Parameters: the third value added is @Param3, the fourth @Param4, and so on.
                parms = String.Format("{0},@Param{1}", parms, Index++);
                if (val is DataRow)
                {
                    DataRow r = (DataRow)val;
                    // A row-valued variable is stored as its Oid in text form. This is how a
                    // foreign key to another record ends up in the new row.
                    Parameters.Add(r["Oid"].ToString());
                }
                else
                    Parameters.Add(val.ToString());
            }
            string SQL = String.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", Table["Name"], cols, parms);
            System.Diagnostics.Trace.WriteLine("Insert SQL: " + SQL);

            SeltaTro.Template.Application.ZendaliaApplication.Repository.session.ExecSQL(SQL, Parameters.ToArray());
            // The Oid generated above is the only way to find the inserted row again. If the read
            // fails, null is returned and the report gets no data.
            DataRow row = SeltaTro.Template.Application.ZendaliaApplication.Repository.session.FindRecord(Name, "Oid", NewOid);
            if (row == null)
                return null;
            return row.Table;
        }
        /// <summary>
        /// Writes variable values into a loaded row, then pushes the whole table back through
        /// ApplyUpdates. A column is touched only when a variable with the upper-cased column name
        /// exists, so matching relies on the variables being keyed in upper case. Row values become
        /// their Oid, and Int32 columns get a converted value. A failure on any column is rethrown
        /// with that column's name, and the rest of the row is not written.
        /// </summary>
        private void UpdateRow(DataRow Row)
        {
            foreach (DataColumn Column in Row.Table.Columns)
            {
                try
                {
                    string ColName = Column.ColumnName.ToUpper();
                    if (!SeltaTro.Template.Application.ZendaliaApplication.Variables.ContainsKey(ColName))
                        continue;
                    object val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(ColName); // conflict
                    if (val == null)
                        continue;
                    if (val is DataRow)
                        val = ((DataRow)val)["Oid"];
                    if (Column.DataType == typeof(Int32))
                        val = Convert.ToInt32(val);
                    // A null value was skipped above, so an unset variable never blanks an
                    // existing column.
                    Row[Column] = val;
                }
                catch (Exception e)
                {
                    throw new Exception(String.Format("Error setting column '{0}': {1}", Column.ColumnName, e.Message));
                }
            }
            SeltaTro.Template.Application.ZendaliaApplication.Repository.session.ApplyUpdates(Row.Table);
        }
        private void UpdateRow(DataRow Table, Guid Oid)
        {
            DataTable Columns = SeltaTro.Template.Application.ZendaliaApplication.Session.GetRecords("SELECT * FROM [Columns] WHERE [Table]=@Param1", Table["Oid"]);
            string SetClause = String.Empty;
            string WhereClause = String.Empty;
            int Index = 2;
            List<object> Parameters = new List<object>();
            Parameters.Add(Oid);
            foreach (DataRow Row in Columns.Rows)
            {
                string ColName = Row["Name"].ToString();
                if (SeltaTro.Template.Application.ZendaliaApplication.Variables.ContainsKey(ColName))
                {
                    object val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(ColName); // conflict
                    if (val != null)
                    {
                        if (val is DataRow)
                        {
                            DataRow r = (DataRow)val;
                            Parameters.Add(r["Oid"]);
                        }
                        else
                            Parameters.Add(val);
                        // The first entry opens the clause, and later ones are comma-joined.
                        // Example: with Weight and Customer set, this yields "SET
                        // [Weight]=@Param2,[Customer]=@Param3".
                        if (String.IsNullOrEmpty(SetClause))
                            SetClause = String.Format("SET [{0}]=@Param{1}", ColName, Index++);
                        else
                            SetClause = String.Format("{0},[{1}]=@Param{2}", SetClause, ColName, Index++);
                    }
                }
            }
            string name = "ISACTIVE";
            object IsActive = SeltaTro.Template.Application.ZendaliaApplication.GetValue(name);
            if (IsActive != null)
            {
                if (String.IsNullOrEmpty(SetClause))
                    SetClause = String.Format("SET [{0}]=@Param{1}", name, Index++);
                else
                    SetClause = String.Format("{0},[{1}]=@Param{2}", SetClause, name, Index++);
                Parameters.Add(Convert.ToInt32(IsActive));
            }
            string SQL = String.Format("UPDATE [{0}] {1} WHERE [Oid]=@Param1", Table["Name"], SetClause, WhereClause);
            SeltaTro.Template.Application.ZendaliaApplication.Repository.session.ExecSQL(SQL, Parameters.ToArray());
        }
        /// <summary>
        /// Shows the macro's report in a preview. The template row's Name picks an .frx file in the
        /// Applications folder for the current application, next to the program, and the method
        /// returns quietly if that row or file is missing. The saved data table and the table of
        /// every row-valued variable are registered as data sources. Scalar variables fill the
        /// report parameters of the same name.
        /// </summary>
        private void PrintTemplate(DataTable Data)
        {
            if (Current == null || Current.Template == Guid.Empty)
                return;
            DataRow Row = SeltaTro.Template.Application.ZendaliaApplication.Session.FindRecord("Templates", "Oid", Current.Template);
            if (Row == null || Row.IsNull("Template"))
                return;
            using (Report report = new Report())
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Applications", SeltaTro.Template.Application.ZendaliaApplication.Name);
                string name = (string)Row["Name"];
                string file_name = Path.Combine(path, Path.ChangeExtension(name, ".frx"));
                if (!File.Exists(file_name))
                    return;
                report.Load(file_name);
                DataSet Set = new DataSet();
                // Data is null when SaveRecord saved nothing; the report then sees only the tables
                // reached through variables.
                if (Data != null)
                    Set.Tables.Add(Data);
                foreach (KeyValuePair<String, Object> item in SeltaTro.Template.Application.ZendaliaApplication.Variables)
                {
                    if (item.Value is DataRow)
                    {
                        DataRow r = (DataRow)item.Value;
                        // Several variables can hold rows of one table. Adding that table twice
                        // would make DataSet.Tables.Add throw on the duplicate name, so only the
                        // first one is added.
                        if (Set.Tables.IndexOf(r.Table.TableName) < 0)
                            Set.Tables.Add(r.Table);
                    }
                    else
                    {
                        foreach (FastReport.Data.Parameter param in report.Parameters)
                        {
                            // Parameter names must match variable keys exactly; report parameters
                            // with no matching variable keep the value defined in the report file.
                            if (param.Name == item.Key)
                                param.Value = item.Value;
                        }
                    }
                }
                foreach (DataTable t in Set.Tables)
                {
                    report.RegisterData(t, t.TableName);
                }
                // The preview is shown only when the report prepares successfully. Otherwise the
                // step ends without any message.
                if (report.Prepare())
                {
                    report.ShowPrepared();
                }
            }
        }
        /// <summary>
        /// Sends a text ticket to the auxiliary printer, configured from the "AuxPrinter" settings
        /// section. The copy count comes from the Ticket/Copies setting (default 1) and is
        /// overridden by a TicketCopies variable. The ticket is the Header template, a blank line,
        /// the step's template, a blank line and the Footer template. Header and footer are left
        /// out, with their blank lines, when missing or empty.
        /// </summary>
        private void AuxPrintTemplate(DataRow template)
        {
            int copies = SeltaTro.Utility.LocalSettings.ReadInt("Ticket", "Copies", 1);
            object val = SeltaTro.Template.Application.ZendaliaApplication.GetValue("TicketCopies");
            if (val != null)
                copies = Convert.ToInt32(val);
            // The text is read now because the template parameter is reused for the Header and
            // Footer lookups below.
            string text = template["Template"].ToString();
            if (SeltaTro.Utility.LocalSettings.ReadInt("AuxPrinter", "Mode", 0) == 0)
                printer.Mode = SeltaTro.Serial.UniPort.PortMode.COM;
            else
                printer.Mode = SeltaTro.Serial.UniPort.PortMode.TCP;
            printer.Host = SeltaTro.Utility.LocalSettings.ReadString("AuxPrinter", "Host", String.Empty);
            printer.Port = SeltaTro.Utility.LocalSettings.ReadInt("AuxPrinter", "Port", 2);
            // The setting stores an index, not a rate: 0 is 300, then 600, 1200, 2400, 4800, 9600,
            // 19200 and 38400, the default 8 is 57600, and any other value gives 115200.
            switch (SeltaTro.Utility.LocalSettings.ReadInt("AuxPrinter", "Baud", 8))
            {
                case 0:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br300;
                    break;
                case 1:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br600;
                    break;
                case 2:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br1200;
                    break;
                case 3:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br2400;
                    break;
                case 4:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br4800;
                    break;
                case 5:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br9600;
                    break;
                case 6:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br19200;
                    break;
                case 7:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br38400;
                    break;
                case 8:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br57600;
                    break;
                default:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br115200;
                    break;
            }
            // Bits 0, the default, means 8 data bits; any other value means 7.
            if (SeltaTro.Utility.LocalSettings.ReadInt("AuxPrinter", "Bits", 0) == 0)
                printer.DataBits = SeltaTro.Serial.UniPort.DataWidth.db8;
            else
                printer.DataBits = SeltaTro.Serial.UniPort.DataWidth.db7;
            // Parity 1 is odd, 2 is even, and anything else is none.
            switch (SeltaTro.Utility.LocalSettings.ReadInt("AuxPrinter", "Parity", 0))
            {
                case 1:
                    printer.Parity = SeltaTro.Serial.Parity.odd;
                    break;
                case 2:
                    printer.Parity = SeltaTro.Serial.Parity.even;
                    break;
                default:
                    printer.Parity = SeltaTro.Serial.Parity.none;
                    break;
            }
            printer.SelectPrinter(SeltaTro.Utility.LocalSettings.ReadString("AuxPrinter", "Model", "VKP80II"));
            try
            {
                // A port below 1 disables this printer. The return still passes through the
                // finally, so Close is called without Open.
                if (printer.Port < 1)
                    return;
                printer.Open();
                StringBuilder ticket = new StringBuilder();
                // Add the Header 
                template = SeltaTro.Template.Application.ZendaliaApplication.Session.FindRecord("Templates", "Name", "Header");
                if (template != null && !template.IsNull("Template"))
                {
                    string headerText = template["Template"].ToString();
                    if (!String.IsNullOrEmpty(headerText))
                    {
                        ticket.AppendLine(headerText);
                        ticket.AppendLine(" ");
                    }
                }
                // Copy the template for the operation
                ticket.AppendLine(text);
                template = SeltaTro.Template.Application.ZendaliaApplication.Session.FindRecord("Templates", "Name", "Footer");
                // Add the Footer
                if (template != null && !template.IsNull("Template"))
                {
                    string footerText = template["Template"].ToString();
                    if (!String.IsNullOrEmpty(footerText))
                    {
                        ticket.AppendLine(" ");
                        ticket.AppendLine(footerText);
                    }
                }
                // The variable dictionary goes with the ticket text so the printer can fill in
                // values referenced in the templates.
                printer.Print(copies, ticket.ToString(), SeltaTro.Template.Application.ZendaliaApplication.Variables);
            }
            finally
            {
                printer.Close();
            }
        }
        /// <summary>
        /// Same ticket layout and copy count as AuxPrintTemplate, but the port settings come from
        /// the "Printer" section. Print calls this one after the auxiliary printer, outside any
        /// catch, so its errors reach the step runner.
        /// </summary>
        private void PrintTemplate(DataRow template)
        {
            int copies = SeltaTro.Utility.LocalSettings.ReadInt("Ticket", "Copies", 1);
            object val = SeltaTro.Template.Application.ZendaliaApplication.GetValue("TicketCopies");
            if (val != null)
                copies = Convert.ToInt32(val);
            string text = template["Template"].ToString();
            if (SeltaTro.Utility.LocalSettings.ReadInt("Printer", "Mode", 0) == 0)
                printer.Mode = SeltaTro.Serial.UniPort.PortMode.COM;
            else
                printer.Mode = SeltaTro.Serial.UniPort.PortMode.TCP;
            printer.Host = SeltaTro.Utility.LocalSettings.ReadString("Printer", "Host", String.Empty);
            printer.Port = SeltaTro.Utility.LocalSettings.ReadInt("Printer", "Port", 2);
            switch (SeltaTro.Utility.LocalSettings.ReadInt("Printer", "Baud", 8))
            {
                case 0:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br300;
                    break;
                case 1:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br600;
                    break;
                case 2:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br1200;
                    break;
                case 3:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br2400;
                    break;
                case 4:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br4800;
                    break;
                case 5:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br9600;
                    break;
                case 6:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br19200;
                    break;
                case 7:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br38400;
                    break;
                case 8:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br57600;
                    break;
                default:
                    printer.Baud = SeltaTro.Serial.UniPort.BaudRate.br115200;
                    break;
            }
            if (SeltaTro.Utility.LocalSettings.ReadInt("Printer", "Bits", 0) == 0)
                printer.DataBits = SeltaTro.Serial.UniPort.DataWidth.db8;
            else
                printer.DataBits = SeltaTro.Serial.UniPort.DataWidth.db7;
            switch (SeltaTro.Utility.LocalSettings.ReadInt("Printer", "Parity", 0))
            {
                case 1:
                    printer.Parity = SeltaTro.Serial.Parity.odd;
                    break;
                case 2:
                    printer.Parity = SeltaTro.Serial.Parity.even;
                    break;
                default:
                    printer.Parity = SeltaTro.Serial.Parity.none;
                    break;
            }
            printer.SelectPrinter(SeltaTro.Utility.LocalSettings.ReadString("Printer", "Model", "VKP80II"));
            try
            {
                // As with the auxiliary printer, a port below 1 skips printing but still closes
                // the printer in the finally.
                if (printer.Port < 1)
                    return;
                printer.Open();
                StringBuilder ticket = new StringBuilder();
                // Add the Header 
                template = SeltaTro.Template.Application.ZendaliaApplication.Session.FindRecord("Templates", "Name", "Header");
                if (template != null && !template.IsNull("Template"))
                {
                    string headerText = template["Template"].ToString();
                    if (!String.IsNullOrEmpty(headerText))
                    {
                        ticket.AppendLine(headerText);
                        ticket.AppendLine(" ");
                    }
                }
                // Copy the template for the operation
                ticket.AppendLine(text);
                template = SeltaTro.Template.Application.ZendaliaApplication.Session.FindRecord("Templates", "Name", "Footer");
                // Add the Footer
                if (template != null && !template.IsNull("Template"))
                {
                    string footerText = template["Template"].ToString();
                    if (!String.IsNullOrEmpty(footerText))
                    {
                        ticket.AppendLine(" ");
                        ticket.AppendLine(footerText);
                    }
                }
                printer.Print(copies, ticket.ToString(), SeltaTro.Template.Application.ZendaliaApplication.Variables);
            }
            finally
            {
                printer.Close();
            }
        }
        /// <summary>
        /// Entry point for the answer of an operator screen. A null Entry stores nothing and just
        /// advances. Keyboard, confirm and dialog answers go to their handlers, which advance the
        /// run themselves. Any other action stores Entry in the step's variable before NextStep.
        /// EAbort resets silently; any other exception, for example a Confirm answer that is not a
        /// DialogResult, shows an error and then resets.
        /// </summary>
        public void CompleteStep(object Entry)
        {
            try
            {
                System.Diagnostics.Trace.WriteLine(String.Format("Complete Entry {0} '{1}' = {2}", Current.Name, Current.InstanceId, Entry));
                if (Entry != null)
                {
                    switch (Current.Action)
                    {
                        case Actions.Keyboard:
                        case Actions.NumericKeyboard:
                            CompleteKeyboard(Entry);
                            return;
                        case Actions.Confirm:
                            CompleteConfirmation((DialogResult)Entry);
                            return;
                        case Actions.Dialog:
                            CompleteDialog(Entry.ToString());
                            return;
                        default:
                            // assign the Result of Gallery, Lookup, Picklist or DynamicGallery to the variable
                            SeltaTro.Template.Application.ZendaliaApplication.SetValue(Current.Variable, Entry);
                            break;
                    }
                }
                NextStep();
            }
            catch (EAbort)
            {
                Reset();
            }
            catch (Exception e)
            {
                SeltaTro.Forms.ErrorDialog.ShowError(e.Message);
                Reset();
            }
        }
        /// <summary>
        /// Handles a picklist answer. A null Value means the list was closed without a choice: it
        /// runs the OnSuccess macro when one is named, and otherwise throws EAbort to the caller,
        /// since there is no catch here. A chosen value is stored in the step's variable, and the
        /// method returns without advancing the sequence.
        /// </summary>
        public void CompletePickList(object Value)
        {
            // Returns Picklist based on ValueMember and Table of selected object
            // If Oid not found (Entry is null) the dialog was closed abnormally
            string OnSuccess = String.Empty;
            if (Current.OnSuccess != Guid.Empty)
                OnSuccess = GetMacroName(Current.OnSuccess);
            if (Value == null && !String.IsNullOrEmpty(OnSuccess))
                Success();
            else
            {
                if (Value != null)
                    SeltaTro.Template.Application.ZendaliaApplication.SetValue(Current.Variable, Value);
                else // abort aborted the dialog
                    throw new EAbort();
            }
        }
        /// <summary>
        /// Maps the pressed button caption back to the Items rows that MessageBox left on Current.
        /// A matching item stores its Value in the step's variable. It then runs the item's
        /// Sequence as a sub-macro, which resumes this macro after the dialog step, or simply
        /// advances. With no items, the dialog only advances.
        /// </summary>
        private void CompleteDialog(string Button)
        {
            if (Current == null || Current.Items == null || Current.Items.Rows.Count < 1)
            {
                NextStep();
                return;
            }
            foreach (DataRow Item in Current.Items.Rows)
            {
                // Captions are compared exactly, case included, against the text the button
                // showed.
                if (!Item.IsNull("Caption") && Button == (string)Item["Caption"])
                {
                    if (!String.IsNullOrEmpty(Current.Variable))
                    {
                        if (!Item.IsNull("Value"))
                            SeltaTro.Template.Application.ZendaliaApplication.SetValue(Current.Variable, Item["Value"]);
                    }
                    // Run a submacro here - not a nested macro
                    if (!Item.IsNull("Sequence"))
                        Gosub((Guid)Item["Sequence"]);
                    else
                        NextStep();
                }
            }
        }
        /// <summary>
        /// OK runs OnSuccess when one is set, and otherwise advances the sequence. Any other response
        /// runs OnFail when one is set and then always throws EAbort, which resets the run.
        /// </summary>
        private void CompleteConfirmation(DialogResult Response)
        {
            if (Response == DialogResult.OK)
            {
                if (Current.OnSuccess != Guid.Empty)
                    Success();
                else
                    NextStep();
            }
            else
            {
                if (Current.OnFail != Guid.Empty)
                    Fail();
                throw new EAbort();
            }
        }
        /// <summary>
        /// An accepted entry is stored as text for Keyboard and as a double for NumericKeyboard.
        /// For example, "12.5" becomes 12.5; text that does not parse throws, which CompleteStep
        /// turns into an error and a reset. A rejected entry runs the OnFail macro when one is set.
        /// Otherwise the variable is cleared and the same step runs again.
        /// </summary>
        private void CompleteKeyboard(Object Entry)
        {
            if (IsValidEntry(Entry))
            {
                if (Current.Action == Actions.Keyboard)
                    SeltaTro.Template.Application.ZendaliaApplication.SetValue(Current.Variable, Entry.ToString());
                else
                    SeltaTro.Template.Application.ZendaliaApplication.SetValue(Current.Variable, Convert.ToDouble(Entry));
                NextStep();
            }
            else
            {
                // Invalid entry
                if (Current.OnFail != Guid.Empty)
                    Fail();
                else
                {
                    // Clear the value and re-prompt
                    ClearValue(Current.Variable);
                    // Re-running the current index shows the keyboard again, now prefilled with
                    // nothing because the variable was just cleared.
                    ExecuteStep(Current.StepIndex);
                }
            }
        }
        /// <summary>
        /// Checks that the entry exists in the configured table's ValueMember column. Without a
        /// table or ValueMember, or when the table's metadata row is missing, any entry passes.
        /// Example: with table Trucks and ValueMember Plate, "AB123" is valid only if some Trucks
        /// row has that Plate; inactive rows count too, since this query has no ISACTIVE filter.
        /// </summary>
        private bool IsValidEntry(object Entry)
        {
            if (Current.Table == Guid.Empty || String.IsNullOrEmpty(Current.ValueMember))
                return true;
            DataRow Row = SeltaTro.Template.Application.ZendaliaApplication.Session.FindRecord("Tables", "Oid", Current.Table);
            if (Row == null)
                return true;
            string SQL = String.Format("SELECT * FROM [{0}] WHERE [{1}]=@Param1", Row["Name"], Current.ValueMember);
            DataTable Rows = SeltaTro.Template.Application.ZendaliaApplication.Repository.session.GetRecords(SQL, Entry);
            return Rows != null && Rows.Rows.Count > 0;
        }
        /// <summary>
        /// Replaces Current without touching MacroStack. A macro with no steps becomes Current but
        /// runs nothing and is not reset.
        /// </summary>
        public void ExecuteMacro(string Name)
        {
            Current = new Macro(Name);
            if (Current.StepCount < 1)
                return;
            System.Diagnostics.Trace.WriteLine(String.Format("Execute Macro: {0}", Name));
            ExecuteStep(0);
        }
        /// <summary>
        /// Same as the name overload, but loads the macro by its Sequences Oid. Goto uses it after
        /// clearing the stack.
        /// </summary>
        public void ExecuteMacro(Guid Oid) 
        {
            Current = new Macro(Oid);
            if (Current.StepCount < 1)
                return;
            if (String.IsNullOrEmpty(Current.Name))
                System.Diagnostics.Trace.WriteLine(String.Format("Execute Macro: {0}", Oid));
            else
                System.Diagnostics.Trace.WriteLine( String.Format("Execute Macro: {0}", Current.Name));
            ExecuteStep(0);
        }
        /// <summary>
        /// Runs the step at Index. Steps that open an operator screen (keyboards, confirm,
        /// galleries, picklist, dialog) and the branching steps (Gosub, Goto, GotoLine, Compare,
        /// Input, IsSet, IsStable, Return) return without calling NextStep; the screen's callback or
        /// the branch moves the sequence on. Every other step breaks out of the switch and falls
        /// through to NextStep.
        /// Each step calls the next one directly, so a long run of non-screen steps nests that many
        /// calls deep. An EAbort thrown anywhere in that chain ends here and resets the runner;
        /// other exceptions go on to the caller.
        /// </summary>
        private void ExecuteStep(int Index)
        {
            try
            {
                if (Current == null)
                    throw new Exception("Macro not loaded");
                // StepIndex is set before any of the step's fields are read, and NextStep later
                // counts on from this value.
                Current.StepIndex = Index;
                string name = String.IsNullOrEmpty(Current.Name) ? Current.InstanceId.ToString() : Current.Name;
                System.Diagnostics.Trace.WriteLine(String.Format("Macro '{0}' Step {1} Action {2} ({3})", name, Current.StepId, Actions.GetCaption(Current.Action), Current.Action));
                switch (Current.Action)
                {
                    case Actions.Abort:
                        throw new EAbort();
                    case Actions.Keyboard:
                        AlphaKeyboard(Current.Caption, Current.Variable);
                        return;
                    // Scale steps such as AutoTare, Gross, Net, Tare and Zero take the scale name
                    // from the step's Value. GetScale resolves it, so a variable holding a scale
                    // name also works.
                    case Actions.AutoTare:
                        AutoTare(Current.Value);
                        break;
                    case Actions.Confirm:
                        Confirmation(Current.Oid);
                        return;
                    case Actions.Clear:
                        ClearValue(Current.Variable);
                        break;
                    case Actions.DynamicGallery:
                        DynamicGallery();
                        return;
                    case Actions.Gallery:
                        Gallery();
                        return;
                    case Actions.GetId:
                        GetId(Current.Variable);
                        break;
                    case Actions.Gosub:
                        Gosub(Current.OnSuccess);
                        return;
                    case Actions.Goto:
                        Goto(Current.OnSuccess);
                        return;
                    case Actions.GotoLine:
                        GotoLine();
                        return;
                    case Actions.GoRed:
                        SeltaTro.Garvevo.ScaleManager.LightState = SeltaTro.Controls.TrafficLight.LightState.Red;
                        break;
                    case Actions.GoGreen:
                        GreenLight();
                        break;
                    case Actions.Gross:
                        Gross(Current.Value, Current.Variable);
                        break;
                    case Actions.HideWeight:
                        ucMacroRunner.Instance.HideWeight();
                        break;
                    case Actions.HiresNet:
                        HiresNet(Current.Value, Current.Variable);
                        break;
                    // The Input action is a branch: IsActive reads the digital input named in
                    // DisplayMember and goes on through Success or Fail.
                    case Actions.Input:
                        IsActive(Current.DisplayMember);
                        return;
                    case Actions.IsSet:
                        IsSet(Current.Variable);
                        return;
                    case Actions.IsStable:
                        IsStable(Current.Value);
                        return;
                    case Actions.Load:
                        // Load replaces the variable with whatever LoadValue returns for the same
                        // name.
                        SeltaTro.Template.Application.ZendaliaApplication.SetValue(Current.Variable, SeltaTro.Template.Application.ZendaliaApplication.LoadValue(Current.Variable));
                        break;
                    case Actions.ManualTare:
                        ManualTare(Current.Value, Current.Variable);
                        break;
                    case Actions.Print:
                        Print(Current.Value);
                        break;
                    // All arithmetic actions share MathFunctions: DisplayMember and ValueMember
                    // hold the two operands, and the result goes into the step's variable.
                    case Actions.Abs:
                    case Actions.Add:
                    case Actions.Divide:
                    case Actions.Max:
                    case Actions.Min:
                    case Actions.Multiply:
                    case Actions.Round:
                    case Actions.Subtract:
                        MathFunctions(Current.DisplayMember, Current.ValueMember, Current.Action, Current.Variable);
                        break;
                    case Actions.Compare:
                        Comparison(Current.Variable, Current.ValueMember, Current.CompareType);
                        return;
                    case Actions.Net:
                        Net(Current.Value, Current.Variable);
                        break;
                    case Actions.NumericKeyboard:
                        NumberKeyboard(Current.Caption, Current.Variable);
                        return;
                    case Actions.Picklist:
                        Picklist();
                        return;
                    case Actions.Lookup:
                        Lookup(Current.Variable);
                        break;
                    case Actions.LookupRow:
                        LookupRow(Current.Variable);
                        break;
                    case Actions.Dialog:
                        MessageBox(Current.Caption, Current.Variable);
                        return;
                    case Actions.Return:
                        ReturnFromSubroutine();
                        return;
                    case Actions.Save:
                        SeltaTro.Template.Application.ZendaliaApplication.SaveValue(Current.Variable);
                        break;
                    case Actions.SetId:
                        SetId(Current.Variable);
                        break;
                    case Actions.SetOutput:
                        SetOutput(Current.DisplayMember, Current.Value);
                        break;
                    case Actions.SelectScale:
                        SelectScale(Current.Variable);
                        break;
                    case Actions.Assign:
                        Assign(Current.Value, Current.Variable);
                        break;
                    case Actions.ShowWeight:
                        ucMacroRunner.Instance.ShowWeight();
                        break;
                    case Actions.Tare:
                        Tare(Current.Value, Current.Variable);
                        break;
                    case Actions.UpdateActive:
                    case Actions.UpdateInactive:
                        // One helper serves both set-point actions; the action code tells it
                        // whether to update the active or the inactive weight.
                        this.UpdateSetpoint(Current.DisplayMember, Current.ValueMember, Current.Value, Current.Action);
                        break;
                    case Actions.Zero:
                        Zero(Current.Value);
                        break;
                    // An unknown action code is not caught here, because only EAbort is. It goes
                    // back to whoever started this step, which may be CompleteStep's error
                    // handler.
                    default:
                        throw new Exception(String.Format("Macro {0}, step {1} action {2} not implemented", Current.Name, Current.StepId, Current.Action));
                }
                NextStep();
            }
            catch (EAbort)
            {
                Reset();
            }
        }

        /// <summary>
        /// The OnFail macro runs as a sub-macro, so once it finishes, this macro continues after
        /// the current step. Without one, the run just advances.
        /// </summary>
        private void Fail()
        {
            if (Current.OnFail != Guid.Empty)
            {
                System.Diagnostics.Trace.WriteLine("On Fail");
                Gosub(Current.OnFail);
            }
            else
                NextStep();
        }
        /// <summary>
        /// Mirror of Fail for the OnSuccess macro.
        /// </summary>
        private void Success()
        {
            if (Current.OnSuccess != Guid.Empty)
            {
                System.Diagnostics.Trace.WriteLine("On Success");
                Gosub(Current.OnSuccess);
            }
            else
                NextStep();
        }
        private DataTable GetData()
        {
            if (String.IsNullOrEmpty(Current.DisplayMember) || Current.Table == Guid.Empty)
                return null;
            DataRow row = SeltaTro.Template.Application.ZendaliaApplication.Session.FindRecord("Tables", "Oid", Current.Table);
            if (row == null)
                return null;
            string DisplayMember = Current.DisplayMember;
            string SQL = String.Format("SELECT * FROM [{0}]", row["Name"]);
            List<object> Parameters = new List<object>();
            string WhereClause = Current.Filter;
            if (String.IsNullOrEmpty(WhereClause))
            {
                SQL = String.Format("{0} WHERE [ISACTIVE]=1", SQL);
            }
            else
            {
                SubstituteParameters(ref WhereClause, Parameters);
                SQL = String.Format("{0} WHERE [ISACTIVE]=1 AND ({1})", SQL, WhereClause);
            }
            // GALLERY_SORT_ORDER set to 1 flips the order to descending.
            if (DescendingOrder())
                SQL = String.Format("{0} ORDER BY [{1}] DESC", SQL, DisplayMember);
            else
                SQL = String.Format("{0} ORDER BY [{1}]", SQL, DisplayMember);
            return SeltaTro.Template.Application.ZendaliaApplication.Repository.session.GetRecords(SQL, Parameters.ToArray());
        }
        /// <summary>
        /// Fetches the rows a Lookup or LookupRow step matches. The key column is DisplayMember, or
        /// Oid when that is empty. The key value comes from the step's variable when it exists;
        /// otherwise it comes from the variable named in Caption, reduced to its Oid if it holds a
        /// row. A row-valued key is reduced to its key column. The method returns null when there
        /// is no table or no key.
        /// </summary>
        private DataTable GetLookupData(string Variable)    
        {
            DataRow row = SeltaTro.Template.Application.ZendaliaApplication.Session.FindRecord("Tables", "Oid", Current.Table);
            if (row == null)
                return null;
            string KeyMember = "Oid"; // The default key
            if (!String.IsNullOrEmpty(Current.DisplayMember))
                KeyMember = Current.DisplayMember;
            object Key = null;
            if (SeltaTro.Template.Application.ZendaliaApplication.Variables.ContainsKey(Variable))
                Key = SeltaTro.Template.Application.ZendaliaApplication.GetValue(Variable);
            else
            {
                // Without the step's variable, Caption must name the variable to key from; a step
                // with neither is a configuration error.
                if (String.IsNullOrEmpty(Current.Caption))
                    throw new Exception("Key value not specified");
                Key = SeltaTro.Template.Application.ZendaliaApplication.GetValue(Current.Caption);
                if (Key is DataRow)
                    Key = ((DataRow)Key)["Oid"];
            }
            if (Key == null)
                return null;
            if (Key is DataRow)
                Key = ((DataRow)Key)[KeyMember];
            if (Key == null)
                return null;
            List<object> Parameters = new List<object>();
            Parameters.Add(Key);
            string SQL = String.Format("SELECT * FROM [{0}] WHERE [ISACTIVE]=1 AND [{1}]=@Param1", row["Name"], KeyMember);
            if (!String.IsNullOrEmpty(Current.Filter))
            {
                string Filter = Current.Filter;
                // The key already holds @Param1, so SubstituteParameters numbers the filter's
                // placeholders from @Param2 on.
                SubstituteParameters(ref Filter, Parameters);
                SQL = String.Format("{0} AND ({1})", SQL, Filter);
            }
            return SeltaTro.Template.Application.ZendaliaApplication.Repository.session.GetRecords(SQL, Parameters.ToArray()); ;
        }
        /// <summary>
        /// Treats Value as an Oid of the step's table and returns that record's DisplayMember
        /// column as text. Lists use this to preselect the current choice. Any missing piece yields
        /// an empty string, not null.
        /// </summary>
        private string GetDisplayMember(object Value)
        {
            if (Current.Table == Guid.Empty || String.IsNullOrEmpty(Current.DisplayMember) || Value == null)
                return String.Empty;
            DataRow Table = SeltaTro.Template.Application.ZendaliaApplication.Session.FindRecord("Tables", "Oid", Current.Table);
            if (Table == null)
                return String.Empty;
            string TableName = Table["Name"].ToString();
            string ColumnName = Current.DisplayMember;
            DataRow Row = SeltaTro.Template.Application.ZendaliaApplication.Repository.session.FindRecord(TableName, "Oid", Value); ;
            if (Row == null || Row.IsNull(ColumnName))
                return String.Empty;
            return Row[ColumnName].ToString();
        }
        /// <summary>
        /// Turns a variable into the text shown on the confirm screen. The name is upper-cased
        /// before lookup, and a missing variable gives null. A row shows the column named by
        /// DisplayField in the "Tables" metadata row for its table, or its Oid when there is no
        /// such field or the value is null. Dates use a month-first, 12-hour format with AM/PM.
        /// Everything else uses ToString, so the result is either a string or null.
        /// </summary>
        private object GetDisplayValue(string Variable)
        {
            if (String.IsNullOrEmpty(Variable))
                return null;
            object val = String.Empty;
            string varName = Variable.ToUpper();
            System.Diagnostics.Trace.WriteLine(String.Format("Get display value for '{0}'", varName));
            if (SeltaTro.Template.Application.ZendaliaApplication.Variables.ContainsKey(varName))
                val = SeltaTro.Template.Application.ZendaliaApplication.Variables[varName];
            else
            {
                System.Diagnostics.Trace.WriteLine(String.Format("No value assigned to '{0}'", varName));
                return null;
            }
            if (val is DataRow)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("Value for '{0}' is a DataRow", varName));
                DataRow r = (DataRow)val;
                DataRow tableInfo = SeltaTro.Template.Application.ZendaliaApplication.Session.FindRecord("Tables", "Name", r.Table.TableName);
                if (tableInfo == null || tableInfo.IsNull("DisplayField"))
                {
                    System.Diagnostics.Trace.WriteLine(String.Format("Use Oid of DataRow for '{0}'", varName));
                    val = r["Oid"];
                }
                else
                {
                    string Field = tableInfo["DisplayField"].ToString();
                    System.Diagnostics.Trace.WriteLine(String.Format("Use '{0}' for DataRow {1}", Field, varName));
                    if (String.IsNullOrEmpty(Field) || r.IsNull(Field))
                        val = r["Oid"];
                    else
                        val = r[Field];
                }
            }
            if (val == null)
                return null;
            if (val is DateTime)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("Value '{0}' is a DateTime", varName));
                return String.Format("{0:MM/dd/yyyy hh:mm tt}", (DateTime)val);
            }
            System.Diagnostics.Trace.WriteLine(String.Format("Convert '{0}' to a string", varName));
            return val.ToString();
        }
        /// <summary>
        /// Reads a macro's name from Sequences; an unknown Oid or a null name gives an empty
        /// string.
        /// </summary>
        private string GetMacroName(Guid Oid)
        {
            string name = String.Empty;
            DataRow row = SeltaTro.Template.Application.ZendaliaApplication.Session.FindRecord("Sequences", "Oid", Oid);
            if (row != null && !row.IsNull("Name"))
                name = row["Name"].ToString();
            return name;
        }
        private void SubstituteParameters(ref string SQL, List<object> Parameters)
        {
            string substr = SQL;
            string var;
            int ndx = Parameters.Count + 1;
            while (substr.IndexOf('@') > 0)
            {
                int end;
                int start = substr.IndexOf('@');
                // Fetch the variable name
                substr = substr.Substring(start + 1, substr.Length - start - 1);
                end = substr.IndexOf(' ');
                if (end < 0)
                    var = substr;
                else
                    var = substr.Substring(0, end);
                // fetch local variable
                object val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(var);
                if (val == null)
                    Parameters.Add(DBNull.Value);
                else if (val is DataRow)
                {
                    DataRow row = (DataRow)val;
                    Parameters.Add(row["Oid"]);
                }
                else
                    Parameters.Add(val);
                if (end < 0)
                    substr = String.Empty;
                else
                    substr = substr.Substring(end, substr.Length - var.Length);
                string Parameter = String.Format("@{0}", var);
                string Param = String.Format("@Param{0}", ndx++);
                // The replacement is applied to the whole statement, so later names are found in
                // what remains of substr while the statement itself is rewritten in place.
                SQL = SQL.Replace(Parameter, Param);
            }
        }
        /// <summary>
        /// Reads GALLERY_SORT_ORDER: 1 means descending. A value that does not convert is logged
        /// and treated as ascending, as is an absent variable.
        /// </summary>
        private bool DescendingOrder()
        {
            try
            {
                if (SeltaTro.Template.Application.ZendaliaApplication.Variables.ContainsKey("GALLERY_SORT_ORDER"))
                    return Convert.ToInt32(SeltaTro.Template.Application.ZendaliaApplication.GetValue("GALLERY_SORT_ORDER")) == 1;
            }
            catch (Exception x)
            {
                System.Diagnostics.Trace.WriteLine(x.ToString());
            }
            return false;
        }
        /// <summary>
        /// Expands a template's variable references with a throwaway StringFormatter. The handler
        /// is removed in the finally before the formatter is disposed. Removing a new delegate
        /// instance works because delegates compare equal when target and method match.
        /// </summary>
        private string FormatString(string Template)
        {
            using (SeltaTro.Components.StringFormatter formatter = new SeltaTro.Components.StringFormatter())
            {
                formatter.OnVarNeeded += new SeltaTro.Components.StringFormatter.VarCmdHandler(formatter_OnVarNeeded);
                try
                {
                    return formatter.FormatText(Template, null);
                }
                finally
                {
                    formatter.OnVarNeeded -= new SeltaTro.Components.StringFormatter.VarCmdHandler(formatter_OnVarNeeded);
                }
            }
        }
        private void formatter_OnVarNeeded(SeltaTro.Serial.VarRequestArguments args)
        {
            args.Value= SeltaTro.Template.Application.ZendaliaApplication.GetValue(args.Name);
        }
        /// <summary>
        /// A caption written as "[NAME]" shows the current value of variable NAME. If that variable
        /// is unset, the bracketed text itself is shown. Any other caption is returned unchanged.
        /// </summary>
        private string GetCaption(string Caption)
        {
            if (Caption.StartsWith("[")) // the display value of a variable
            {
                object val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(Caption.Trim("[]".ToCharArray()));
                if (val == null)
                    return Caption;
                return val.ToString();
            }
            return Caption;
        }
        /// <summary>
        /// Resolves a step's scale reference. An empty name or "SCALE?" uses the Scale/Selected
        /// local setting, default "A", which must be a valid scale or an exception is thrown. A
        /// valid scale name is used as given. Anything else is taken as a variable name whose value
        /// is the scale; if that variable is unset, an exception is thrown.
        /// </summary>
        private string GetScale(string ScaleName)
        {
            if (String.IsNullOrEmpty(ScaleName) || ScaleName.ToUpper() == "SCALE?")
            {
                string Scale = SeltaTro.Utility.LocalSettings.ReadString("Scale", "Selected", "A");
                if (SeltaTro.Garvevo.ScaleManager.IsValidName(Scale))
                    return Scale;
                throw new Exception(String.Format("Scale name '{0}' not valid.", Scale));
            }
            if (SeltaTro.Garvevo.ScaleManager.IsValidName(ScaleName))
                return ScaleName;
            object val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(ScaleName);
            if (val == null)
                throw new Exception("Scale name not set");
            return val.ToString();
        }
        /// <summary>
        /// Advances the current macro. When the index reaches the step count, the macro is
        /// finished: for example, with 5 steps, leaving index 4 makes it 5 and calls CompleteMacro.
        /// With no macro loaded, it does nothing.
        /// </summary>
        private void NextStep()
        {
            if (Current != null)
            {
                Current.StepIndex++;
                if (Current.StepIndex == Current.StepCount)
                    CompleteMacro();
                else
                {
                    System.Diagnostics.Trace.WriteLine(String.Format("Macro {2} '{0}' Next Step {1}", Current.InstanceId, Current.StepIndex, Current.Name));
                    ExecuteStep(Current.StepIndex);
                }
            }
        }
        /// <summary>
        /// Saves the running macro before Gosub replaces it, so CompleteMacro or
        /// ReturnFromSubroutine can bring it back.
        /// </summary>
        private void Push()
        {
            if (Current != null)
            {
                if (String.IsNullOrEmpty(Current.Name))
                    System.Diagnostics.Trace.WriteLine(String.Format("Push {2} '{0}' (Count: {1})", Current.InstanceId, MacroStack.Count, Current.Name));
                else
                    System.Diagnostics.Trace.WriteLine(String.Format("Push {2} '{0}' (Count: {1})", Current.InstanceId, MacroStack.Count, Current.Name));
                MacroStack.Push(Current);
            }
        }
        /// <summary>
        /// Restores the most recent caller. With an empty stack it returns false and leaves Current
        /// as it was.
        /// </summary>
        private bool Pop()
        {
            if (MacroStack.Count > 0)
            {
                Current = MacroStack.Pop();
                if (String.IsNullOrEmpty(Current.Name))
                    System.Diagnostics.Trace.WriteLine(String.Format("Pop '{0}' (Count: {1})", Current.InstanceId, MacroStack.Count));
                else
                    System.Diagnostics.Trace.WriteLine(String.Format("Pop '{0}' (Count: {1})", Current.InstanceId, MacroStack.Count));
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Ends any run: no current macro, no callers, all application variables cleared, and the
        /// main menu shown again.
        /// </summary>
        public void Reset()
        {
            Current = null;
            MacroStack.Clear();
            SeltaTro.Template.Application.ZendaliaApplication.ClearVariables();
            ucMacroRunner.Instance.MainMenu();
        }
        /// <summary>
        /// Opens the text keyboard prefilled with the variable's current value, or empty when
        /// unset. The typed text comes back through CompleteStep.
        /// </summary>
        private void AlphaKeyboard(string Caption, string Variable)
        {
            object val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(Variable);
            if (val == null)
                ucMacroRunner.Instance.AlphaKeyboard(Caption, String.Empty);
            else
                ucMacroRunner.Instance.AlphaKeyboard(Caption, val.ToString());
        }
        /// <summary>
        /// Sets a variable from a bracketed keyword, another variable or a literal. "[DATE]" gives
        /// today at midnight, "[NEWID]" a fresh Guid and "[NOW]" the current time; any other
        /// bracketed word stores "??". Otherwise Value is looked up as a variable and copied, or
        /// stored as literal text when no such variable exists. For example, "5" stores the string
        /// "5". A DBNull source leaves the target unchanged.
        /// </summary>
        private void Assign(string Value, string Variable)
        {
            if (String.IsNullOrEmpty(Value) || String.IsNullOrEmpty(Variable))
                return;
            if (Value.StartsWith("[") && Value.EndsWith("]"))
            {
                // Keywords are matched case-insensitively because the name is upper-cased after
                // the brackets are stripped.
                Value = Value.Trim(new char[] {'[',']'}).ToUpper();
                switch (Value)
                {
                    case "DATE":
                        SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, DateTime.Now.Date);
                        break;
                    case "NEWID":
                        SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, Guid.NewGuid());
                        break;
                    case "NOW":
                        SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, DateTime.Now);
                        break;
                    default:
                        SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, "??");
                        break;
                }
            }
            else
            {
                object val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(Value);
                if (val == DBNull.Value)
                    return; // don't reset the variable
                if (val == null) // may be a literal
                    SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, Value);
                else
                    SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, val);
            }
        }
        private void AutoTare(string ScaleName)
        {
            if (String.IsNullOrEmpty(ScaleName))
                return;
            SeltaTro.Garvevo.ScaleManager.AutoTare(GetScale(ScaleName));
        }
        /// <summary>
        /// Sets the in-memory value to null and deletes the stored row of that name from the
        /// Variables table.
        /// </summary>
        private void ClearValue(string Variable)
        {
            SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, null);
            SeltaTro.Template.Application.ZendaliaApplication.Repository.session.ExecSQL("DELETE FROM [Variables] WHERE [Name]=@Param1", Variable);
        }
        private void Comparison(string Variable, string CompareTo, int CompareType)
        {
            if (String.IsNullOrEmpty(CompareTo))
                throw new Exception("Missing Compare To Value");
            object val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(Variable);
            if (String.IsNullOrEmpty(Variable))
                throw new Exception(String.Format("'{0}' is not set", Variable));
            double lVal = Convert.ToDouble(val);
            double rVal = 0;
            val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(CompareTo);
            if (val == null)
                rVal = Convert.ToDouble(CompareTo);
            else
                rVal = Convert.ToDouble(val);
            bool result = false;
            switch (CompareType)
            {
                case Relational.LessThan:
                    result = lVal < rVal;
                    break;
                case Relational.LessThanEquals:
                    result = lVal <= rVal;
                    break;
                case Relational.GreaterThan:
                    result = lVal > rVal;
                    break;
                case Relational.GreaterThanEquals:
                    result = lVal >= rVal;
                    break;
                case Relational.NotEqual:
                    result = !(lVal == rVal);
                    break;
                default:
                    result = lVal == rVal;
                    break;
            }
            if (result)
                Success();
            else
                Fail();
        }
        /// <summary>
        /// Builds the confirm screen from the step's Items rows in Index order. Each Caption that
        /// names an existing variable with a displayable value adds a pair. The label is that
        /// variable's display value, and the caption is the item's Value text (via GetCaption) or
        /// the variable name. Items that fail these checks are skipped, so both arrays stay the
        /// same length. The operator's answer returns through CompleteStep as a DialogResult.
        /// </summary>
        private void Confirmation(Guid Oid)
        {
            List<string> Captions = new List<string>();
            List<string> Labels = new List<string>();
            DataTable tab = SeltaTro.Template.Application.ZendaliaApplication.Session.GetRecords("SELECT [Caption],[Value] FROM [Items] WHERE [Step]=@Param1 ORDER BY [Index]", Oid);
            foreach (DataRow Row in tab.Rows)
            {
                if (!Row.IsNull("Caption"))
                {
                    string _cap = Row["Caption"].ToString(); // should be a variable
                    if (SeltaTro.Template.Application.ZendaliaApplication.Variables.ContainsKey(_cap))
                    {
                        object label = GetDisplayValue(_cap);
                        if (label != null)
                        {
                            if (Row.IsNull("Value"))
                                Captions.Add(_cap);
                            else
                            {
                                object val = GetCaption(Row["Value"].ToString());
                                if (val == null)
                                    Captions.Add(_cap);
                                else
                                    Captions.Add(val.ToString());
                            }
                            if (label is DataRow)
                            {
                                DataRow r = (DataRow)label;
                                DataRow Type = SeltaTro.Template.Application.ZendaliaApplication.Session.FindRecord("Tables", "Name", _cap);
                                if (Type == null || Type.IsNull("DisplayField"))
                                    label = String.Empty;
                                else
                                {
                                    string Member = Type["DisplayField"].ToString();
                                    if (r.Table.Columns.IndexOf(Member) < 0)
                                        label = String.Empty;
                                    else
                                        label = r[Member].ToString();
                                }
                            }
                            if (label == null)
                                Labels.Add(String.Empty);
                            else
                                Labels.Add(label.ToString());
                        }
                    }
                }
            }
            // Without a step caption, the screen title falls back to "PLEASE CONFIRM".
            string caption = "PLEASE CONFIRM";
            if (!String.IsNullOrEmpty(Current.Caption))
                caption = Current.Caption;
            ucMacroRunner.Instance.ConfrimEntries(caption, Captions.ToArray(), Labels.ToArray());
        }
        /// <summary>
        /// Lets the operator pick a row from the step's data. Fewer rows than the Dynamic/Size
        /// setting (default 30) show a gallery; at or above it, a scrolling list is shown with the
        /// current choice's display text and the OnSuccess macro's name. Example: 12 rows give a
        /// gallery, and 30 rows give a list. No DisplayMember or no rows skips the step.
        /// </summary>
        private void DynamicGallery()
        {
            if (String.IsNullOrEmpty(Current.DisplayMember)) // Needs to be the column name
            {
                NextStep();
                return;
            }
            DataTable Entries = this.GetData();
            if (Entries == null || Entries.Rows.Count < 1)
            {
                NextStep();
                return;
            }
            string next_macro_name = String.Empty;
            if (Current.OnSuccess != Guid.Empty)
                next_macro_name = this.GetMacroName(Current.OnSuccess);
            object val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(Current.Variable);
            if (Entries.Rows.Count < SeltaTro.Utility.LocalSettings.ReadInt("Dynamic", "Size", 30))
                ucMacroRunner.Instance.ShowGallery(Entries, Current.Caption, Current.DisplayMember, null, val);
            else
            {
                string display = this.GetDisplayMember(val);
                ucMacroRunner.Instance.ShowList(Entries, Current.Caption, Current.DisplayMember, null, display, next_macro_name);
            }
        }
        /// <summary>
        /// Like DynamicGallery but always a gallery, with the variable's current value passed as
        /// the preselection. An empty table skips the step.
        /// </summary>
        private void Gallery()
        {
            if (String.IsNullOrEmpty(Current.DisplayMember)) // Needs to be the column name
                return;
            DataTable Entries = this.GetData();
            if (Entries == null || Entries.Rows.Count < 1)
            {
                NextStep();
                return;
            }
            object val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(Current.Variable);
            ucMacroRunner.Instance.ShowGallery(Entries, Current.Caption, Current.DisplayMember, null, val);
        }
        /// <summary>
        /// Stores the repository's next id for the counter named in ValueMember into the variable.
        /// SetId is the reverse operation.
        /// </summary>
        private void GetId(string Variable)
        {
            if (String.IsNullOrEmpty(Current.ValueMember) || String.IsNullOrEmpty(Variable))
                return;
            int val = SeltaTro.Template.Application.ZendaliaApplication.Repository.GetNextId(Current.ValueMember);
            SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, val);
        }
        /// <summary>
        /// Runs another macro as a subroutine. A macro with no steps is skipped and the caller
        /// simply advances. Otherwise the caller is pushed and the sub-macro starts at step 0. When
        /// it ends, CompleteMacro pops the caller and continues it after this step.
        /// </summary>
        private void Gosub(Guid Oid)
        {
            Macro sub = new Macro(Oid);
            if (sub.StepCount < 1)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("Skip '{0}' which has no steps", Oid));
                NextStep();
                return;
            }
            Push();
            if (String.IsNullOrEmpty(sub.Name))
                System.Diagnostics.Trace.WriteLine(String.Format("Gosub: {0}", Oid));
            else
                System.Diagnostics.Trace.WriteLine(String.Format("Gosub: {0}", sub.Name));
            Current = sub;
            ExecuteStep(0);
        }
        /// <summary>
        /// Abandons every waiting caller and starts the target macro as the only one, so its end
        /// resets the runner rather than resuming anything.
        /// </summary>
        private void Goto(Guid Oid)
        {
            MacroStack.Clear();
            ExecuteMacro(Oid);
        }
        /// <summary>
        /// Jumps within the current macro. The step's Value is a StepId, not a position. Example:
        /// Value "40" with steps numbered 10, 20, 30 and 40 runs position 3. A StepId that matches
        /// no step continues with the next step instead, and an empty Value throws.
        /// </summary>
        private void GotoLine()
        {
            if (String.IsNullOrEmpty(Current.Value))
                throw new Exception("Line number not specified in Goto Line");
            int target = Convert.ToInt32(Current.Value);
            for (int index = 0; index < Current.Steps.Rows.Count; index++)
            {
                if (Convert.ToInt32(Current.Steps.Rows[index]["StepId"]) == target)
                {
                    ExecuteStep(index);
                    return;
                }
            }
            NextStep();
        }
        private void GreenLight()
        {
            SeltaTro.Garvevo.ScaleManager.LightState = SeltaTro.Controls.TrafficLight.LightState.Green;
        }
        /// <summary>
        /// Gross, HiresNet, Net and Tare store the reading of the resolved scale into the variable
        /// and do nothing when either name is empty.
        /// </summary>
        private void Gross(string ScaleName, string Variable)
        {
            if (String.IsNullOrEmpty(ScaleName) || String.IsNullOrEmpty(Variable))
                return;
            string Name = GetScale(ScaleName);
            SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, SeltaTro.Garvevo.ScaleManager.Gross(Name));
        }
        private void HiresNet(string ScaleName, string Variable)
        {
            if (String.IsNullOrEmpty(ScaleName) || String.IsNullOrEmpty(Variable))
                return;
            string Name = GetScale(ScaleName);
            SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, SeltaTro.Garvevo.ScaleManager.HiResNet(Name));
        }
        /// <summary>
        /// Branches on a digital input: an active contact goes to Success, an inactive one to Fail,
        /// and an empty input name just advances.
        /// </summary>
        private void IsActive(string Input)
        {
            if (String.IsNullOrEmpty(Input))
            {
                NextStep();
                return;
            }
            bool Contact;
            Contact = SeltaTro.Garvevo.ScaleManager.ReadInput(Input);

            if (Contact)
                Success();
            else
                Fail();
        }
        /// <summary>
        /// Treats null and any value whose text is empty as unset, which goes to Fail. Anything
        /// else goes to Success.
        /// </summary>
        private void IsSet(string Variable)
        {
            object val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(Variable);
            if (val == null || val.ToString() == String.Empty)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("Variable '{0}' not set", Variable));
                Fail();
            }
            else
            {
                System.Diagnostics.Trace.WriteLine(String.Format("Variable '{0}' = {1}", Variable, val));
                Success();
            }
        }
        /// <summary>
        /// Branches on the resolved scale's stability. Without a scale name, the step just
        /// advances.
        /// </summary>
        private void IsStable(string ScaleName)
        {
            if (String.IsNullOrEmpty(ScaleName))
            {
                NextStep();
                return;
            }
            bool Stable = SeltaTro.Garvevo.ScaleManager.IsStable(GetScale(ScaleName));
            if (Stable)
                Success();
            else
                Fail();
        }
        /// <summary>
        /// Loads one value by key into the variable. No match stores nothing. More than one match
        /// shows an error and aborts the run. With no ValueMember, or one the result lacks, the
        /// whole row is stored. Otherwise only that column is stored, and a null column leaves the
        /// variable unchanged.
        /// </summary>
        private void Lookup(string Variable)
        {
            if (Current.Table == Guid.Empty)
                return;
            DataTable Entries = this.GetLookupData(Variable);
            if (Entries == null || Entries.Rows.Count < 1)
                return;
            if (Entries.Rows.Count > 1)
            {
                SeltaTro.Forms.ErrorDialog.ShowError(String.Format("Macro '{0}' step '{1}': Lookup returned more than one value", Current.Name, Current.StepId));
                throw new EAbort();
            }
            if (String.IsNullOrEmpty(Current.ValueMember))
            {
                SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, Entries.Rows[0]);
                return;
            }
            string ColumnToReturn = Current.ValueMember;
            if (Entries.Columns.IndexOf(ColumnToReturn) < 0)
            {
                SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, Entries.Rows[0]);
                return;
            }
            DataRow Row = Entries.Rows[0];
            if (!Row.IsNull(ColumnToReturn))
                SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, Row[ColumnToReturn]);
        }
        /// <summary>
        /// Like Lookup, but always stores the whole row. A row stored this way in the variable
        /// named after its table is what SaveRecord later updates in place.
        /// </summary>
        private void LookupRow(string Variable)
        {
            if (Current.Table == Guid.Empty)
                return;
            DataTable Entries = this.GetLookupData(Variable);
            if (Entries == null || Entries.Rows.Count < 1)
                return;
            if (Entries.Rows.Count > 1)
            {
                SeltaTro.Forms.ErrorDialog.ShowError(String.Format("Macro '{0}' step '{1}': Lookup returned more than one value", Current.Name, Current.StepId));
                throw new EAbort();
            }
            DataRow Row = Entries.Rows[0];
            SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, Row);
        }
        /// <summary>
        /// The variable holds the tare weight to apply; when it is unset, the scale is left
        /// untouched.
        /// </summary>
        private void ManualTare(string ScaleName, string Variable)
        {
            if (String.IsNullOrEmpty(ScaleName) || String.IsNullOrEmpty(Variable))
                return;
            string Scale = GetScale(ScaleName);
            object Tare = SeltaTro.Template.Application.ZendaliaApplication.GetValue(Variable);
            if (Tare != null)
                SeltaTro.Garvevo.ScaleManager.SetTareWeight(Scale, Convert.ToDouble(Tare));
        }
        /// <summary>
        /// Each operand is the value of the variable of that name, or the text itself parsed as a
        /// number. Abs uses only the left operand. Round uses the right operand as a number of
        /// decimals, truncated to int: 7.456 with 1 gives 7.5. Division by zero does not throw,
        /// because doubles give Infinity or NaN. Missing operands or a missing target throw before
        /// any value is read.
        /// </summary>
        private void MathFunctions(string Left, string Right, int Action, string Variable)
        {
            if (String.IsNullOrEmpty(Left))
                throw new Exception("Missing Operand 1");
            if (String.IsNullOrEmpty(Right) && Action != Actions.Abs)
                throw new Exception("Missing Operand 2");
            if (String.IsNullOrEmpty(Variable))
                throw new Exception("Missing variable name");
            double l = 0.0, r = 0.0;
            object val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(Left); // could be a literal
            if (val == null)
                l = Convert.ToDouble(Left);
            else
                l = Convert.ToDouble(val);
            if (Action != Actions.Abs)
            {
                val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(Right);
                if (val == null)
                    r = Convert.ToDouble(Right);
                else
                    r = Convert.ToDouble(val);
            }
            switch (Action)
            {
                case Actions.Abs:
                    SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, Math.Abs(l));
                    break;
                case Actions.Add:
                    SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, l + r);
                    break;
                case Actions.Divide:
                    SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, l / r);
                    break;
                case Actions.Max:
                    if (l > r)
                        SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, l);
                    else
                        SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, r);
                    break;
                case Actions.Min:
                    if (l < r)
                        SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, l);
                    else
                        SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, r);
                    break;
                case Actions.Multiply:
                    SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, l * r);
                    break;
                case Actions.Round:
                    SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, Math.Round(l, (int)r));
                    break;
                case Actions.Subtract:
                    SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, l - r);
                    break;
                default:
                    throw new Exception(String.Format("Unrecognized Math Action {0}", Action));
            }
        }
        private void MessageBox(string Caption, string Variable)
        {
            string sql = "SELECT * FROM [Items] WHERE [Step]=@Param1 ORDER BY [Index]";
            DataTable Rows = SeltaTro.Template.Application.ZendaliaApplication.Session.GetRecords(sql, Current.Oid);
            string Message = String.Empty;
            if (!String.IsNullOrEmpty(Current.Value))
                Message = Current.Value;
            DataRow Row = SeltaTro.Template.Application.ZendaliaApplication.Session.FindRecord("Templates", "Name", Message);
            if (Row == null)
            {
                foreach (string varName in SeltaTro.Template.Application.ZendaliaApplication.Variables.Keys)
                {
                    object val = SeltaTro.Template.Application.ZendaliaApplication.Variables[varName];
                    if (val != null)
                    {
                        string placeholder = String.Format("@{0}", varName);
                        Message = Message.Replace(placeholder, val.ToString());
                    }
                }
            }
            else if (Row.IsNull("Template"))
                Message = String.Format("Empty template '{0}'", Message);
            else
                Message = FormatString(Row["Template"].ToString());
            List<string> Buttons = new List<string>();
            foreach (DataRow item in Rows.Rows)
            {
                if (!item.IsNull("Caption"))
                    Buttons.Add(item["Caption"].ToString());
            }
            if (Buttons.Count < 1)
                Buttons.Add("OK");
            // CompleteDialog reads these rows after the screen answers, so they must be stored
            // before the message is shown.
            Current.Items = Rows;
            ucMacroRunner.Instance.ShowMessage(Caption, Message, Buttons.ToArray());
        }
        private void Net(string ScaleName, string Variable)
        {
            if (String.IsNullOrEmpty(ScaleName) || String.IsNullOrEmpty(Variable))
                return;
            string Name = GetScale(ScaleName);
            SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, SeltaTro.Garvevo.ScaleManager.Net(Name));
        }
        /// <summary>
        /// Numeric counterpart of AlphaKeyboard; the entry comes back through CompleteStep and is
        /// stored as a double.
        /// </summary>
        private void NumberKeyboard(string Caption, string Variable)
        {
            object val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(Variable);
            if (val == null)
                ucMacroRunner.Instance.NumberKeyboard(Caption, String.Empty);
            else
                ucMacroRunner.Instance.NumberKeyboard(Caption, val.ToString());
        }
        private void Picklist()
        {
            // Returns Picklist based on ValueMember and Table of selected object
            // If Oid not found (Entry is null) the dialog was closed abnormally
            if (String.IsNullOrEmpty(Current.DisplayMember))
                return;
            // No matching rows skips the step instead of showing an empty list.
            DataTable Entries = this.GetData();
            if (Entries == null || Entries.Rows.Count < 1)
            {
                NextStep();
                return;
            }
            object tmp = SeltaTro.Template.Application.ZendaliaApplication.GetValue(Current.Variable);
            string NextMacro = String.Empty;
            if (Current.OnSuccess != Guid.Empty)
                NextMacro = this.GetMacroName(Current.OnSuccess);
            // The list answers through CompleteStep, which stores the chosen row in the variable
            // and moves on, as DynamicGallery's list does.
            ucMacroRunner.Instance.ShowList(Entries, Current.Caption, Current.DisplayMember, null, this.GetDisplayMember(tmp), NextMacro);
        }
        /// <summary>
        /// Prints the named template as a text ticket, on the aux printer first (its errors are
        /// ignored) and then on the main printer, as Sequence's print step does.
        /// </summary>
        private void Print(string Name)
        {
            DataRow template = SeltaTro.Template.Application.ZendaliaApplication.Session.FindRecord("Templates", "Name", Name);
            if (template == null || template.IsNull("Template"))
                return;
            try
            {
                AuxPrintTemplate(template);
            }
            catch { }
            // Errors from the main printer are not caught here and reach the step runner.
            PrintTemplate(template);
        }
        /// <summary>
        /// Resumes the caller after the step that started this sub-macro. Unlike reaching the last
        /// step, this path neither saves nor prints the sub-macro's data. With no caller on the
        /// stack, Current stays as it is and simply advances.
        /// </summary>
        private void ReturnFromSubroutine()
        {
            Pop();
            NextStep();
        }
        /// <summary>
        /// Starts from the "SCALE?" variable, or "A" when it is unset, and lets the scale manager
        /// choose a scale. The result goes into the step's variable, or back into "SCALE?" when the
        /// step names none.
        /// </summary>
        private void SelectScale(string Variable)
        {
            string Scale = (string)SeltaTro.Template.Application.ZendaliaApplication.GetValue("SCALE?");
            if (Scale == null)
                Scale = SeltaTro.Garvevo.ScaleManager.SelectScale("A");
            else
                Scale = SeltaTro.Garvevo.ScaleManager.SelectScale(Scale);
            if (String.IsNullOrEmpty(Variable))
                SeltaTro.Template.Application.ZendaliaApplication.SetValue("SCALE?", Scale);
            else
                SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, Scale);
        }
        /// <summary>
        /// Writes the variable's value back as the next id of the counter named in ValueMember; an
        /// unset variable changes nothing.
        /// </summary>
        private void SetId(string Variable)
        {
            if (String.IsNullOrEmpty(Current.ValueMember) || String.IsNullOrEmpty(Variable))
                return;
            object val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(Variable);
            if (val != null)
                SeltaTro.Template.Application.ZendaliaApplication.Repository.SetNextId(Current.ValueMember, Convert.ToInt32(val));
        }
        /// <summary>
        /// Only the exact text "ON" switches the output on; any other non-empty state switches it
        /// off.
        /// </summary>
        private void SetOutput(string Output, string State)
        {
            if (String.IsNullOrEmpty(Output) || String.IsNullOrEmpty(State))
                return;
            SeltaTro.Garvevo.ScaleManager.SetOutput(Output, State == "ON");
        }
        private void Tare(string ScaleName, string Variable)
        {
            if (String.IsNullOrEmpty(ScaleName) || String.IsNullOrEmpty(Variable))
                return;
            string Name = GetScale(ScaleName);
            SeltaTro.Template.Application.ZendaliaApplication.SetValue(Variable, SeltaTro.Garvevo.ScaleManager.Tare(Name));
        }
        /// <summary>
        /// Changes a set-point's weights. Setpoint may name a variable holding the contact name;
        /// otherwise it is the contact name itself. Each weight is a variable's value or a literal
        /// number. Example: Setpoint "SP1" with no such variable, and weights "100" and "WMAX"
        /// where WMAX is 250, updates contact SP1 with 100 and 250.
        /// </summary>
        private void UpdateSetpoint(string Setpoint, string Weight1, string Weight2, int Action)
        {
            if (String.IsNullOrEmpty(Setpoint) || String.IsNullOrEmpty(Weight1) || String.IsNullOrEmpty(Weight2))
                return;
            string Contact = Setpoint;
            string Value = Weight1;
            object val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(Setpoint);
            if (val != null)
                Contact = val.ToString();
            val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(Value);
            if (val == null)
                val = Value;
            double RVal = Convert.ToDouble(val);
            Value = Weight2;
            val = SeltaTro.Template.Application.ZendaliaApplication.GetValue(Value);
            if (val == null)
                val = Value;
            double SVal = Convert.ToDouble(val);
            if (Action == Actions.UpdateActive)
                SeltaTro.Garvevo.ScaleManager.UpdateActiveWeight(Contact, RVal, SVal);
            else
                SeltaTro.Garvevo.ScaleManager.UpdateInactiveWeight(Contact, RVal, SVal);
        }
        /// <summary>
        /// Zeroes the resolved scale; an empty name does nothing.
        /// </summary>
        private void Zero(string ScaleName)
        {
            if (String.IsNullOrEmpty(ScaleName))
                return;
            SeltaTro.Garvevo.ScaleManager.Zero(GetScale(ScaleName));
        }
    }
}

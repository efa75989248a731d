/*
 * Runs a stored macro: a row in the Sequences table, found by name or Oid, whose Steps rows are
 * executed in StepId order until an End action or the last row is reached. Each step's integer
 * Action picks a handler that reads or writes the shared application variables through
 * ZendaliaApplication.GetValue and SetValue, drives scales, outputs and transmitters through
 * ScaleManager and Transmitter, or shows a modal dialog. Branching steps start a fresh Sequence
 * for the target Oid, so a nested macro has its own sequence row, step table and cursor while
 * sharing the static printer and the global variables. When the loop finishes normally, the
 * sequence may save its bound table record and then print its linked template. An exception from
 * any step, including EAbort, skips both and unwinds to the caller, passing through every
 * enclosing nested macro unless one of them catches it.
 */
using SeltaTro.Components;
using SeltaTro.Garvevo;
using SeltaTro.Forms;
using SeltaTro.Serial;
using SeltaTro.Template.Application;
using SeltaTro.Template.Data;
using SeltaTro.Template.Forms;
using SeltaTro.Utility;
using zendalia.Panels;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace SeltaTro.Template.Code
{
    public class Sequence
    {
        /// <summary>
        /// Subscribers receive the menu index and its new enabled state after ChangeItemState has
        /// written the Menu table.
        /// </summary>
        public delegate void MenuItemHandler(int Item, bool Enabled);
        /// <summary>
        /// Static, so a handler attached once is told about changes raised by every Sequence
        /// instance, including nested ones started by Gosub.
        /// </summary>
        public static event MenuItemHandler OnMenuItemCHange;

        /// <summary>
        /// Set from frmDialog.Instance in StartSequence. The entry handlers (numeric, string,
        /// gallery, picklist and fetch) call it directly, so they depend on StartSequence having
        /// run on this instance first.
        /// </summary>
        private frmDialog dialog = null;
        /// <summary>
        /// The Sequences row being executed. It is null until Execute finds a match, and Name,
        /// DoGoto, SaveRecord and PrintTemplate all read it.
        /// </summary>
        private DataRow sequence = null;
        /// <summary>
        /// Steps of the running sequence ordered by StepId. DoGotoLine searches this table for a
        /// StepId to move the cursor.
        /// </summary>
        private DataTable steps = null;
        /// <summary>
        /// Row position in steps, not a StepId. The main loop and DoGotoLine share it, so a jump
        /// changes which row the loop continues from.
        /// </summary>
        private int index = 0;

        /// <summary>
        /// Yields an empty string instead of null when no sequence is loaded or its Name is DBNull,
        /// so trace and error messages can format it directly.
        /// </summary>
        public string Name { get { return ((sequence == null) || (sequence.IsNull("Name"))) ? string.Empty : sequence["Name"].ToString(); } }

        /// <summary>
        /// Shared by all instances. Each print path sets mode, host, port, baud, data bits, parity
        /// and model on it before opening, so no port setting from the previous print is relied on.
        /// </summary>
        private static Printer printer = null;

        public Sequence()
        {
            // Only the first instance constructed creates the printer and attaches the variable
            // hook. Later instances reuse both, so the handler is attached once and not stacked
            // per instance.
            if (printer == null)
            {
                printer = new Printer();
                printer.OnVarNeeded += new StringFormatter.VarCmdHandler(printer_OnVarNeeded);
            }
        }

        /// <summary>
        /// Supplies template placeholders from the application variables. The printer asks by name
        /// and receives whatever GetValue returns, including null for an unknown name.
        /// </summary>
        private void printer_OnVarNeeded(VarRequestArguments args)
        {
            args.Value = ZendaliaApplication.GetValue(args.Name);
        }

        private delegate void ExecByNameDelegate(string Name);
        /// <summary>
        /// If called off the dialog's UI thread, Control.Invoke re-enters this overload on that
        /// thread and blocks until it returns, so the steps and their dialogs always run on the UI
        /// thread.
        /// </summary>
        public void Execute(string Name)
        {
            if (frmDialog.Instance.InvokeRequired)
            {
                frmDialog.Instance.Invoke(new ExecByNameDelegate(Execute), Name);
            }
            else
            {
                Trace.WriteLine(string.Format("Start Sequence '{0}'", Name));

                // Sequences are matched by their Name column. If no row matches, an exception is
                // thrown before any step runs and before the start/end trace pair is written.
                sequence = ZendaliaApplication.Session.FindRecord("Sequences", "Name", Name);
                if (sequence == null)
                {
                    throw new Exception(string.Format("Sequence '{0}' not found", Name));
                }

                StartSequence();
            }
        }

        private delegate void ExecDelegate(Guid Oid);
        /// <summary>
        /// Same UI-thread marshalling as the name overload. Gosub, DoIsSet and the message-box
        /// buttons start nested macros through this overload.
        /// </summary>
        public void Execute(Guid Oid)
        {
            if (frmDialog.Instance.InvokeRequired)
            {
                frmDialog.Instance.Invoke(new ExecDelegate(Execute), Oid);
            }
            else
            {
                // Lookup by primary key. The error message shows the Guid because no name is known
                // yet.
                sequence = ZendaliaApplication.Session.FindRecord("Sequences", "Oid", Oid);
                if (sequence == null)
                {
                    throw new Exception(string.Format("Sequence '{0}' not found", Oid));
                }

                StartSequence();
            }
        }

        /// <summary>
        /// Loads the steps for the current sequence row and runs them in order. It then saves the
        /// bound record and prints the linked template; both happen only if no step threw.
        /// </summary>
        private void StartSequence()
        {
            try
            {
                if (!string.IsNullOrEmpty(Name))
                {
                    Trace.WriteLine(string.Format(">{0}", Name));
                }
                dialog = frmDialog.Instance;
                // Steps are re-read from storage on every start, so edits to the Steps table take
                // effect the next time the macro runs. ORDER BY StepId, not insertion order,
                // defines the execution order.
                steps = ZendaliaApplication.Session.GetRecords("SELECT * FROM [Steps] WHERE [Sequence]=@Param1 ORDER BY [StepId]", sequence["Oid"]);
                index = 0;
                // A row with a null Action is skipped here without error. For example, with
                // StepIds 10, 20 (End) and 30, StepId 10 runs, the loop breaks at 20, and 30 never
                // runs.
                while (index < steps.Rows.Count)
                {
                    DataRow step = steps.Rows[index];
                    if (!step.IsNull("Action"))
                    {
                        // End is tested before dispatch, so it stops only this sequence. An
                        // enclosing macro that called it through Gosub carries on with its own
                        // next step.
                        if (Convert.ToInt32(step["Action"]) == Actions.End)
                        {
                            break;
                        }
                        DoStep(step);
                    }
                    // Incremented after DoStep. If DoGotoLine moved index to row i and already ran
                    // that row, the loop continues from row i+1.
                    index++;
                }
                // Reached only when the loop ends without an exception. An EAbort or any other
                // error from a step leaves the record unsaved and nothing printed.
                SaveRecord();
                PrintTemplate();
            }
            finally
            {
                // Pairs with the ">" trace at the start, so nested Gosub calls show up as nested
                // ">"/"<" markers in the trace output.
                if (!string.IsNullOrEmpty(Name))
                {
                    Trace.WriteLine(string.Format("<{0}", Name));
                }
            }
        }

        /// <summary>
        /// The step's Value column holds either a bracketed token or a source. A token is [DATE],
        /// [NOW] or [NEWID], matched without regard to case; any other bracketed token stores "??".
        /// A source is resolved as a variable name and falls back to the literal text. For example,
        /// Value "[now]" stores the current date and time, and Value "42" with no variable named 42
        /// stores the string "42".
        /// </summary>
        private void DoAssign(DataRow Step, string Variable)
        {
            string Target = string.Empty;
            object Value = null;
            try
            {
                // A missing Value or an empty target variable makes the step a no-op instead of an
                // error.
                if (Step == null || Step.IsNull("Value") || string.IsNullOrEmpty(Variable))
                {
                    return;
                }

                Target = Step["Value"].ToString();
                if (Target.StartsWith("[") && Target.EndsWith("]"))
                {
                    // Trim strips every leading and trailing bracket before upper-casing, so
                    // "[[date]]" is still read as DATE.
                    Target = Target.Trim(new char[] { '[', ']' }).ToUpper();
                    switch (Target)
                    {
                        case "DATE":
                            ZendaliaApplication.SetValue(Variable, DateTime.Now.Date);
                            break;

                        case "NEWID":
                            ZendaliaApplication.SetValue(Variable, Guid.NewGuid());
                            break;

                        case "NOW":
                            ZendaliaApplication.SetValue(Variable, DateTime.Now);
                            break;

                        default:
                            ZendaliaApplication.SetValue(Variable, "??");
                            break;
                    }
                }
                else
                {
                    Value = ZendaliaApplication.GetValue(Target);
                    // A DBNull result leaves the target variable unchanged. A null result means no
                    // variable has that name, so the text itself is stored as a literal.
                    if (Value != DBNull.Value)
                    {
                        if (Value == null)
                        {
                            ZendaliaApplication.SetValue(Variable, Target);
                        }
                        else
                        {
                            ZendaliaApplication.SetValue(Variable, Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the target variable and the source text, then rethrows so the sequence
                // still stops.
                Trace.WriteLine(string.Format("Assign Error: '{0}'={1}", Variable, Target));
                throw ex;
            }
        }

        /// <summary>
        /// Converts the step's Variable (A) and ValueMember (B) to double and compares them using
        /// the Relational code in Value. It then runs the OnSuccess or OnFail macro. For example,
        /// with WEIGHT = 12.5, ValueMember "10" and Value = GreaterThan, 12.5 &gt; 10 holds, so
        /// OnSuccess runs.
        /// </summary>
        private void DoMathComparison(DataRow Step, string Variable)
        {
            double A, B = 0;

            // Both the operand and the operator code are required; a missing one stops the
            // sequence with an exception.
            if ((Step.IsNull("ValueMember")) || (Step.IsNull("Value")))
            {
                throw new Exception("Missing Value");
            }

            object _value = ZendaliaApplication.GetValue(Variable);
            // The left operand must already be set. An unset variable throws instead of being
            // compared as zero.
            if (_value == null)
            {
                throw new Exception(string.Format("'{0}' is not set", Variable));
            }

            A = Convert.ToDouble(_value);

            var Member = Step["ValueMember"].ToString();
            _value = ZendaliaApplication.GetValue(Member);
            if (_value == null)
            {
                B = Convert.ToDouble(Member);
            }
            else
            {
                B = Convert.ToDouble(_value);
            }

            // Convert.ToInt32 accepts the column whether it is stored as a number or as numeric
            // text.
            int Test = Convert.ToInt32(Step["Value"]);

            switch (Test)
            {
                case Relational.LessThan:
                    if (A < B)
                    {
                        // True
                        OnSuccess(Step);
                    }
                    else
                    {
                        // False
                        OnFail(Step);
                    }
                    break;

                case Relational.LessThanEquals:
                    if (A <= B)
                    {
                        // True
                        OnSuccess(Step);
                    }
                    else
                    {
                        // False
                        OnFail(Step);
                    }
                    break;

                case Relational.GreaterThan:
                    if (A > B)
                    {
                        // True
                        OnSuccess(Step);
                    }
                    else
                    {
                        // False
                        OnFail(Step);
                    }
                    break;

                case Relational.GreaterThanEquals:
                    if (A >= B)
                    {
                        // True
                        OnSuccess(Step);
                    }
                    else
                    {
                        // False
                        OnFail(Step);
                    }
                    break;

                case Relational.NotEqual:
                    if (A != B)
                    {
                        // True
                        OnSuccess(Step);
                    }
                    else
                    {
                        // False
                        OnFail(Step);
                    }
                    break;

                // Every code not matched above, including an equality code, falls here and tests
                // exact double equality. Computed results such as 0.1 + 0.2 therefore do not equal
                // 0.3.
                default:
                    if (A == B)
                    {

                        // True
                        OnSuccess(Step);
                    }
                    else
                    {
                        // False
                        OnFail(Step);
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads two date-time variables, named by DisplayMember and ValueMember, and stores the
        /// absolute gap between them in whole seconds, as a double, in Variable.
        /// </summary>
        private void DoElapsedTime(DataRow Step, string Variable)
        {
            if (Step.IsNull("DisplayMember")) { throw new Exception("Missing Time 1"); }
            if (Step.IsNull("ValueMember")) { throw new Exception("Missing Time 2"); }

            object o = ZendaliaApplication.GetValue(Step["DisplayMember"].ToString());
            // A string value is parsed with DateTime.Parse under the current culture. Any other
            // non-DateTime value fails the cast below with InvalidCastException, and an unset
            // variable fails the unboxing with NullReferenceException.
            if (o is string)
            {
                o = DateTime.Parse((string)o);
            }

            DateTime Time1 = (DateTime)o;

            o = ZendaliaApplication.GetValue(Step["ValueMember"].ToString());
            if (o is string)
            {
                o = DateTime.Parse((string)o);
            }


            DateTime Time2 = (DateTime)o;

            TimeSpan span;
            // Subtracts the earlier time from the later one, so the result never depends on which
            // column holds the start time.
            if (Time2 > Time1)
            {
                span = Time2.Subtract(Time1);
            }
            else
            {
                span = Time1.Subtract(Time2);
            }

            // Sums the parts and drops the fraction of a second. For example, a span of 1 day, 2
            // h, 3 min and 4.9 s gives 4 + 180 + 7200 + 86400 = 93784 s. This equals TotalSeconds
            // truncated.
            double Seconds = span.Seconds + (span.Minutes * 60) + (span.Hours * 3600) + (span.Days * 86400);

            ZendaliaApplication.SetValue(Variable, Seconds);
        }


        /// <summary>
        /// Operand A comes from DisplayMember and operand B from ValueMember; Abs needs only A.
        /// Each operand is a variable name or a numeric literal, and the double result is stored in
        /// Variable.
        /// </summary>
        private void DoMath(DataRow Step, int Action, string Variable)
        {
            double A = 0, B = 0;

            if (Step.IsNull("DisplayMember")) { throw new Exception("Missing Operand 1"); }

            var Member = Step["DisplayMember"].ToString();
            object o = ZendaliaApplication.GetValue(Member);
            if (o == null)
            {
                // No variable by that name exists, so the text itself must parse as a number. For
                // example, "2.5" parses, while an unknown name throws a FormatException.
                A = Convert.ToDouble(Member);
            }
            else
            {
                A = Convert.ToDouble(o);
            }

            // Abs is the only unary operation, so it is the only one that does not require
            // ValueMember.
            if (Action != Actions.Math_Abs)
            {
                if (Step.IsNull("ValueMember")) { throw new Exception("Missing Operand 2"); }

                Member = Step["ValueMember"].ToString();
                o = ZendaliaApplication.GetValue(Member);
                if (o == null)
                {
                    B = Convert.ToDouble(Member);
                }
                else
                {
                    B = Convert.ToDouble(o);
                }
            }

            switch (Action)
            {
                case Actions.Math_Abs:
                    ZendaliaApplication.SetValue(Variable, Math.Abs(A));
                    break;

                case Actions.Math_Add:
                    ZendaliaApplication.SetValue(Variable, A + B);
                    break;

                case Actions.Math_Divide:
                    // Division by zero raises no exception with doubles: it stores Infinity, or
                    // NaN when A is also zero.
                    ZendaliaApplication.SetValue(Variable, A / B);
                    break;

                case Actions.Math_Max:
                    ZendaliaApplication.SetValue(Variable, A > B ? A : B);
                    break;

                case Actions.Math_Min:
                    ZendaliaApplication.SetValue(Variable, A < B ? A : B);
                    break;

                case Actions.Math_Multiply:
                    ZendaliaApplication.SetValue(Variable, A * B);
                    break;

                case Actions.Math_Round:
                    // B is truncated to an int digit count, and Math.Round rounds halves to even.
                    // For example, A = 2.5 and B = 0 give 2. A digit count outside 0 to 15 makes
                    // Math.Round throw ArgumentOutOfRangeException.
                    ZendaliaApplication.SetValue(Variable, Math.Round(A, (int)B));
                    break;

                case Actions.Math_Subtract:
                    ZendaliaApplication.SetValue(Variable, A - B);
                    break;

                // DoStep routes only the eight codes above to this method, so this branch fires
                // only if those two case lists differ.
                default:
                    throw new Exception(string.Format("Unrecognized Math Action {0}", Action));
            }
        }

        private string GetCaption(string Caption)
        {
            if (Caption.StartsWith("["))
            {
                object o = ZendaliaApplication.GetValue(Caption.Trim(new char[] { '[', ']' }));
                return (o == null) ? Caption : o.ToString();
            }
            else
            {
                return Caption;
            }
        }

        /// <summary>
        /// Resolves the step's caption and target variable once, then dispatches on Action. Each
        /// handler reads the other step columns (Value, DisplayMember, ValueMember, Filter, Table,
        /// OnSuccess, OnFail) in its own way.
        /// </summary>
        private void DoStep(DataRow Step)
        {
            // A missing action is reported in a dialog and the step is skipped. The sequence then
            // continues instead of stopping.
            if ((Step == null) || (Step.IsNull("Action")))
            {
                ErrorDialog.ShowError(string.Format("Action not defined in sequence '{0}', step {1}", Name, Step["StepId"]));
                return;
            }

            // StepId and Action must be convertible to int; a non-numeric value throws here and
            // stops the sequence.
            var StepId = Convert.ToInt32(Step["StepId"]);
            var Action = Convert.ToInt32(Step["Action"]);

            string Caption = string.Empty;
            string Variable = string.Empty;
            // Only the caption goes through GetCaption, so a caption such as "[PRODUCT]" shows the
            // variable's value. Variable is kept as raw text.
            if (!Step.IsNull("Caption")) { Caption = GetCaption(Step["Caption"].ToString()); }
            if (!Step.IsNull("Variable")) { Variable = Step["Variable"].ToString(); }

            Trace.WriteLine(string.Format("*Step {0}, Action {1}, Caption {2}, Variable {3}", StepId, Actions.GetCaption(Action), Caption, Variable));

            switch (Action)
            {
                // EAbort unwinds StartSequence, skipping the save and print, and passes through
                // every enclosing Gosub as well. DoPicklist is the one place that catches it from
                // its macro.
                case Actions.Abort:
                    throw new EAbort();

                case Actions.ActivateSetpoint:
                    DoSetpoint(Step, true);
                    break;

                case Actions.DeactivateSetpoint:
                    DoSetpoint(Step, false);
                    break;

                case Actions.AddAlpha:
                    DoStringEntry(Step, Caption, Variable);
                    break;

                case Actions.AutoTare:
                    DoAutoTare(Step);
                    break;

                case Actions.Confirm:
                    DoConfirmation(Step);
                    break;

                case Actions.DisableMenuItem:
                    ChangeItemState(Step, false);
                    break;

                case Actions.DisableTransmission:
                    SetTxStatus(Step, false);
                    break;

                case Actions.EnableMenuItem:
                    ChangeItemState(Step, true);
                    break;

                case Actions.EnableTransmission:
                    SetTxStatus(Step, true);
                    break;

                case Actions.ManualEntry:
                    DoNumericEntry(Step, Caption, Variable);
                    break;

                case Actions.Clear:
                    ClearValue(Variable);
                    break;

                case Actions.Fetch:
                    DoDynamicEntry(Step, Caption, Variable);
                    break;

                case Actions.ElapsedTime:
                    DoElapsedTime(Step, Variable);
                    break;

                case Actions.Gallery:
                    DoGallery(Step, Caption, Variable);
                    break;

                case Actions.GetId:
                    DoGetId(Step, Variable);
                    break;

                case Actions.Gosub:
                    DoGosub(Step);
                    break;

                case Actions.GreenON:
                    // The traffic light is a static ScaleManager setting, so the colour stays
                    // until another step or other code changes it.
                    ScaleManager.LightState = Controls.TrafficLight.LightState.Green;
                    break;

                case Actions.Goto:
                    DoGoto(Step);
                    break;

                case Actions.Gross:
                    DoGross(Step, Variable);
                    break;

                case Actions.HideMessage:
                    MsgDlg.Instance.HideMessage();
                    break;

                case Actions.HiresNet:
                    DoHiresNet(Step, Variable);
                    break;

                case Actions.IfActive:
                    DoIsActive(Step);
                    break;

                case Actions.IfSet:
                    DoIsSet(Step, Variable);
                    break;

                case Actions.IfStable:
                    DoIsStable(Step);
                    break;

                case Actions.Picklist:
                    DoPicklist(Step, Caption, Variable);
                    break;

                // Load copies the stored value for Variable back into the live variables. Save
                // below writes it out, and Clear removes the stored row.
                case Actions.Load:
                    ZendaliaApplication.SetValue(Variable, ZendaliaApplication.LoadValue(Variable));
                    break;

                case Actions.Lookup:
                    DoLookup(Step, Variable);
                    break;

                case Actions.LookupRow:
                    DoLookupRow(Step, Variable);
                    break;

                case Actions.ManualTare:
                    DoManualTare(Step, Variable);
                    break;

                case Actions.Math_Abs:
                case Actions.Math_Add:
                case Actions.Math_Divide:
                case Actions.Math_Max:
                case Actions.Math_Min:
                case Actions.Math_Multiply:
                case Actions.Math_Round:
                case Actions.Math_Subtract:
                    DoMath(Step, Action, Variable);
                    break;

                case Actions.Math_Comparison:
                    DoMathComparison(Step, Variable);
                    break;

                case Actions.MenuItems:
                    ShowMenu(Step, Variable);
                    break;

                case Actions.Message:
                    DoMessageBox(Step, Caption, Variable);
                    break;

                case Actions.Net:
                    DoNet(Step, Variable);
                    break;

                case Actions.Print:
                    DoPrint(Step);
                    break;

                case Actions.RedON:
                    ScaleManager.LightState = Controls.TrafficLight.LightState.Red;
                    break;

                // Persists the variable under its own name; a later Load step reads it back.
                case Actions.Save:
                    ZendaliaApplication.SaveValue(Variable);
                    break;

                case Actions.SetId:
                    DoSetId(Step, Variable);
                    break;

                case Actions.SelectScale:
                    DoSelectScale(Step, Variable);
                    break;

                case Actions.SendMail:
                    DoSendMail(Step);
                    break;

                case Actions.Transmit:
                    DoTransmit(Step);
                    break;

                case Actions.PowerOutput:
                    DoSetOutput(Step);
                    break;

                case Actions.Assign:
                    DoAssign(Step, Variable);
                    break;

                case Actions.ShowIdle:
                    ShowIdleMessage(Step, Variable);
                    break;

                case Actions.FormatString:
                    FormatString(Step, Variable);
                    break;

                case Actions.StrLength:
                    DoStrLength(Step, Variable);
                    break;

                case Actions.Substring:
                    DoSubstring(Step, Variable);
                    break;

                case Actions.Tare:
                    DoTare(Step, Variable);
                    break;

                case Actions.Zero:
                    DoZero(Step);
                    break;

                // Jumps within this same sequence by StepId, unlike Goto, which runs another
                // macro.
                case Actions.Macro_LineNum:
                    DoGotoLine(Step);
                    break;

                case Actions.UpdateSetpoint:
                case Actions.UpdateInactiveSetpoint:
                    UpdateSetpoint(Step, Action);
                    break;

                case Actions.HideLiveWeight:
                    ucMain.Instance.HideWeight(null);
                    break;

                case Actions.ShowLiveWeight:
                    ucMain.Instance.ShowWeight();
                    break;

                // Any code without a case throws, which stops this sequence and every enclosing
                // one.
                default:
                    throw new Exception($"Step Id {Action} not implemented");
            }
        }

        private void UpdateSetpoint(DataRow Step, int Action)
        {
            if ((Step.IsNull("DisplayMember")) || (Step.IsNull("ValueMember")) || (Step.IsNull("Value")))
            {
                return;
            }

            var Scale = Step["DisplayMember"].ToString();
            var Member = Step["ValueMember"].ToString();
            object o = ZendaliaApplication.GetValue(Scale);
            // A set variable takes priority for the scale name. This is the reverse of GetScale,
            // which tries the literal name first.
            if (o != null) { Scale = o.ToString(); }

            o = ZendaliaApplication.GetValue(Member);
            if (o == null) { o = Member; }
            double Target = Convert.ToDouble(o);

            Member = Step["Value"].ToString();
            o = ZendaliaApplication.GetValue(Member);
            if (o == null) { o = Member; }
            double Hysteresis = Convert.ToDouble(o);

            // The same inputs go to the active or the inactive weight, depending on which of the
            // two actions routed here.
            if (Action == Actions.UpdateSetpoint)
            {
                ScaleManager.UpdateActiveWeight(Scale, Target, Hysteresis);
            }
            else
            {
                ScaleManager.UpdateInactiveWeight(Scale, Target, Hysteresis);
            }
        }

        /// <summary>
        /// DisplayMember is passed literally as the setpoint name and is not resolved through the
        /// variables. A null column does nothing.
        /// </summary>
        private void DoSetpoint(DataRow Step, bool State)
        {
            if (Step.IsNull("DisplayMember")) { return; }

            var Name = Step["DisplayMember"].ToString();

            if (State)
            {
                ScaleManager.ActivateSetpoint(Name);
            }
            else
            {
                ScaleManager.DeactivateSetpoint(Name);
            }
        }

        /// <summary>
        /// Value names the scale through GetScale. The stability result picks the OnSuccess or
        /// OnFail macro, and a branch with no macro set does nothing.
        /// </summary>
        private void DoIsStable(DataRow Step)
        {
            if (Step.IsNull("Value")) { return; }

            bool Test = ScaleManager.IsStable(GetScale(Step["Value"].ToString()));
            Guid Macro = Guid.Empty;
            if (Test)
            {
                // The direct Guid cast requires the branch column to hold a Guid; any other stored
                // type throws InvalidCastException.
                if (!Step.IsNull("OnSuccess")) { Macro = (Guid)Step["OnSuccess"]; }
            }
            else
            {
                if (!Step.IsNull("OnFail")) { Macro = (Guid)Step["OnFail"]; }
            }

            if (Macro != Guid.Empty)
            {
                Gosub(Macro);
            }
        }

        /// <summary>
        /// Renders the named template line by line and mails it. Lines that fail to format are
        /// skipped. Filter and ValueMember are treated as variable names and resolved to their
        /// values when set; otherwise they are used literally. An empty recipient cancels the send.
        /// </summary>
        private void DoSendMail(DataRow Step)
        {
            if (Step.IsNull("Value")) { return; }
            StringBuilder SB = new StringBuilder();

            var Name = Step["Value"].ToString();
            var Template = ZendaliaApplication.Session.FindRecord("Templates", "Name", Name);
            if ((Template == null) || (Template.IsNull("Template"))) { return; }

            using (StringFormatter formatter = new StringFormatter())
            {
                formatter.OnVarNeeded += new StringFormatter.VarCmdHandler(printer_OnVarNeeded);
                // Splitting on carriage returns only leaves each line feed at the start of the
                // following piece, and Append adds no separator of its own.
                var Lines = Template["Template"].ToString().Split(new char[] { '\r' });
                foreach (var Line in Lines)
                {
                    try
                    {
                        var s = formatter.ProcessLine(Line, null);
                        SB.Append(s);
                    }
                    catch { }
                }
            }

            // Removes any carriage returns left in the formatted text, leaving the other
            // line-break characters as they are.
            var Body = SB.ToString().Replace("\r", "");

            // Recipient
            var Subject = string.Empty;
            var Recipient = string.Empty;
            if (!Step.IsNull("Filter"))
            {
                Recipient = Step["Filter"].ToString();
            }
            // The lookup uses the upper-cased Filter text. If no variable matches, the original
            // Filter text itself is used as the address.
            var v = ZendaliaApplication.GetValue(Recipient.ToUpper());
            if (v != null)
            {
                Recipient = v.ToString();
            }

            if (!Step.IsNull("ValueMember"))
            {
                Subject = Step["ValueMember"].ToString();
                v = ZendaliaApplication.GetValue(Subject.ToUpper());
                if (v != null)
                {
                    Subject = v.ToString();
                }
            }

            if (string.IsNullOrEmpty(Recipient)) { return; }

            ScaleManager.SendMail(Recipient, Subject, Body);
        }

        /// <summary>
        /// Finds the loaded step whose StepId equals Value, moves the cursor there and runs that
        /// step at once; the main loop then continues with the row after it. For example, with
        /// StepIds 10, 20, 30 and 40, a jump at 40 to 20 reruns 20, 30 and 40, which forms a loop.
        /// If no StepId matches, nothing happens.
        /// </summary>
        private void DoGotoLine(DataRow Step)
        {
            if ((Step.IsNull("Value")) || (string.IsNullOrEmpty(Step["Value"].ToString())))
            {
                throw new Exception("Line number not specified in Goto Line");
            }

            int Target = Convert.ToInt32(Step["Value"]);

            // The search is linear over the rows already loaded; StepIds added to storage after
            // the sequence started are not seen.
            for(int i = 0; i < steps.Rows.Count; i++)
            {
                if (Convert.ToInt32(steps.Rows[i]["StepId"]) == Target)
                {
                    index = i;
                    // The target step runs inside this call, so a target that is itself a jump
                    // recurses before control returns to the main loop.
                    DoStep(steps.Rows[i]);
                    return;
                }
            }
        }

        /// <summary>
        /// Renders the template named by Value one line at a time and stores the text in Variable,
        /// each line followed by a newline. A missing Value, template or template text stores an
        /// empty string.
        /// </summary>
        private void FormatString(DataRow Step, string Variable)
        {
            if (Step.IsNull("Value"))
            {
                ZendaliaApplication.SetValue(Variable, string.Empty);
                return;
            }

            StringBuilder SB = new StringBuilder();

            var Name = Step["Value"].ToString();
            var Template = ZendaliaApplication.Session.FindRecord("Templates", "Name", Name);
            if ((Template == null) || (Template.IsNull("Template")))
            {
                ZendaliaApplication.SetValue(Variable, string.Empty);
                return;
            }

            using (StringFormatter formatter = new StringFormatter())
            {
                formatter.OnVarNeeded += new StringFormatter.VarCmdHandler(printer_OnVarNeeded);
                var Lines = Template["Template"].ToString().Split(new char[] { '\r' });
                foreach (var Line in Lines)
                {
                    // Unlike DoSendMail, a formatting error here is not caught, so it stops the
                    // sequence.
                    var s = formatter.ProcessLine(Line, null);
                    SB.AppendLine(s);
                }
            }

            ZendaliaApplication.SetValue(Variable, SB.ToString());
        }

        /// <summary>
        /// Shows the Items attached to this step in a gallery, with Caption as the label and Value
        /// as the returned value. The choice is stored in Variable when one is named. Every item
        /// whose Value text equals the choice then has its Sequence run in turn. A cancelled
        /// gallery (null) does nothing.
        /// </summary>
        private void ShowMenu(DataRow Step, string Variable)
        {
            var Oid = (Guid)Step["Oid"];

            using (var Items = ZendaliaApplication.Session.GetRecords("SELECT * FROM [Items] WHERE [Step]=@Param1", Oid))
            {
                var Prompt = "SELECT ONE";
                if (!Step.IsNull("Caption")) { Prompt = Step["Caption"].ToString(); }

                // The prompt defaults to "SELECT ONE" when the step has no caption.
                object Selection = frmDialog.Instance.ShowGallery(Items, Prompt, "Caption", "Value");
                if (Selection != null)
                {
                    if (!string.IsNullOrEmpty(Variable))
                    {
                        ZendaliaApplication.SetValue(Variable, Selection);
                    }

                    // Find macro for selection
                    foreach (DataRow Item in Items.Rows)
                    {
                        // Items are compared as text, so several items with the same Value each
                        // run their macro, in the order the query returned them.
                        if ((!Item.IsNull("Value")) && (!Item.IsNull("Sequence")) && (Item["Value"].ToString() == Selection.ToString()))
                        {
                            var Seq = (Guid)Item["Sequence"];
                            Gosub(Seq);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A named Variable supplies the message text from its current value; otherwise Filter is
        /// shown literally. An empty result shows a fixed fallback message.
        /// </summary>
        private void ShowIdleMessage(DataRow Step, string Variable)
        {
            string Caption = string.Empty;

            if (string.IsNullOrEmpty(Variable))
            {
                if (!Step.IsNull("Filter"))
                {
                    Caption = Step["Filter"].ToString();
                }
            }
            else
            {
                Caption = Convert.ToString(ZendaliaApplication.GetValue(Variable));
            }

            if (string.IsNullOrEmpty(Caption))
            {
                MsgDlg.Instance.ShowMessage("Now this is just sad");
            }
            else
            {
                MsgDlg.Instance.ShowMessage(Caption);
            }
        }

        /// <summary>
        /// Upper-cases the name to look it up in Variables and returns null when it is absent. A
        /// DataRow value is shown through the DisplayField that the Tables row configures for its
        /// table, falling back to the row's Oid. A DateTime is formatted as month/day/year with
        /// 12-hour time, and anything else as ToString.
        /// </summary>
        private object GetDisplayValue(string Variable)
        {
            if (string.IsNullOrEmpty(Variable)) { return null; }

            {
                object o = string.Empty;
                // The Variables dictionary is checked directly with the upper-cased key, so only
                // keys stored in upper case are found here.
                var Caption = Variable.ToUpper();

                Trace.WriteLine(string.Format("Get display value for '{0}'", Caption));
                if (ZendaliaApplication.Variables.ContainsKey(Caption))
                {
                    o = ZendaliaApplication.Variables[Caption];
                }
                else
                {
                    Trace.WriteLine(string.Format("No value assigned to '{0}'", Caption));
                    return null;
                }

                // The table's display column is looked up by the DataRow's own TableName, which
                // must match a Name in the Tables table.
                if (o is DataRow)
                {
                    Trace.WriteLine(string.Format("Value for '{0}' is a DataRow", Caption));
                    DataRow R = (DataRow)o;
                    DataRow T = ZendaliaApplication.Session.FindRecord("Tables", "Name", R.Table.TableName);
                    if ((T == null) || (T.IsNull("DisplayField")))
                    {
                        Trace.WriteLine(string.Format("Use Oid of DataRow for '{0}'", Caption));
                        o = R["Oid"];
                    }
                    else
                    {
                        var Display = T["DisplayField"].ToString();
                        Trace.WriteLine(string.Format("Use '{0}' for DataRow {1}", Display, Caption));
                        if ((string.IsNullOrEmpty(Display)) || (R.IsNull(Display)))
                        {
                            o = R["Oid"];
                        }
                        else
                        {
                            o = R[Display];
                        }
                    }
                }

                if (o == null) { return null; }

                // This test runs after the DataRow branch, so a display column holding a DateTime
                // is formatted as well.
                if (o is DateTime)
                {
                    Trace.WriteLine(string.Format("Value '{0}' is a DateTime", Caption));
                    return string.Format("{0:MM/dd/yyyy hh:mm tt}", o);
                }
                else
                {
                    Trace.WriteLine(string.Format("Convert '{0}' to a string", Caption));
                    return o.ToString();
                }
            }
        }

        /// <summary>
        /// Builds matching caption and value arrays from this step's Items, ordered by Index. Each
        /// item's Caption names a variable; the item is skipped if the variable is undefined or has
        /// no display value. The label is the item's Value passed through GetCaption, or else the
        /// variable name. Confirming runs OnSuccess. Declining runs OnFail and then aborts.
        /// </summary>
        private void DoConfirmation(DataRow Step)
        {
            List<string> Captions = new List<string>();
            List<string> Values = new List<string>();

            var Oid = (Guid)Step["Oid"];

            // Items are linked to the step by its Oid and ordered by Index, which keeps the
            // confirmation rows in their configured order.
            var Items = ZendaliaApplication.Session.GetRecords("SELECT [Caption],[Value] FROM [Items] WHERE [Step]=@Param1 ORDER BY [Index]", Oid);
            foreach (DataRow Item in Items.Rows)
            {
                if (Item.IsNull("Caption")) { continue; }
                var Caption = Item["Caption"].ToString();

                // Is this variable defined?
                if (!ZendaliaApplication.Variables.ContainsKey(Caption)) { continue; }

                // Is there a value?
                object Value = GetDisplayValue(Caption);
                // GetDisplayValue returns null for a variable it cannot find under the upper-cased
                // name, so such items are left out of the list.
                if (Value == null) { continue; }

                // Is there a value to show?
                if (Item.IsNull("Value"))
                {
                    Captions.Add(Caption);
                }
                else
                {
                    var VariableName = Item["Value"].ToString();

                    // Is the variable name defined?
                    var Prompt = GetCaption(VariableName);
                    // GetCaption returns a bracketed name as-is when the variable is unset, so
                    // "[X]" shows literally instead of falling back to Caption.
                    if (Prompt == null)
                    {
                        Captions.Add(Caption);
                    }
                    else
                    {
                        Captions.Add(Prompt.ToString());
                    }
                }

                if (Value is DataRow)
                {
                    var R = (DataRow)Value;
                    var T = ZendaliaApplication.Session.FindRecord("Tables", "Name", Caption);
                    if ((T == null) || (T.IsNull("DisplayField")))
                    {
                        Value = string.Empty;
                    }
                    else
                    {
                        var Display = T["DisplayField"].ToString();
                        if (R.Table.Columns.IndexOf(Display) < 0)
                        {
                            Value = string.Empty;
                        }
                        else
                        {
                            Value = R[Display].ToString();
                        }
                    }
                }

                if (Value == null)
                {
                    Values.Add(string.Empty);
                }
                else
                {
                    Values.Add(Value.ToString());
                }
            }

            string title = string.Empty;
            if (!Step.IsNull("Caption"))
            {
                title = Step["Caption"].ToString();
            }
            
            // Shows the entries and blocks until the operator answers. The step title comes from
            // the raw Caption column, not from GetCaption.
            if (frmDialog.Instance.ConfrimEntries(title, Captions.ToArray(), Values.ToArray()))
            {
                // Yes
                OnSuccess(Step);
            }
            else
            {
                // No
                OnFail(Step);
                // Thrown after the fail macro has run, so the rest of this sequence is skipped and
                // its record is neither saved nor printed.
                throw new EAbort();
            }
        }
        /// <summary>
        /// Value is the menu index. The Menu table's IsEnabled flag is updated first, then the
        /// static event tells listeners. Any error is traced and swallowed, so the sequence
        /// continues; if the update throws, no event is raised.
        /// </summary>
        private void ChangeItemState(DataRow Step, bool State)
        {
            try
            {
                if (Step.IsNull("Value")) { return; }
                var Index = Convert.ToInt32(Step["Value"]);

                // Parameters bind in order: @Param1 takes State and @Param2 takes Index.
                ZendaliaApplication.Session.ExecSQL("UPDATE [Menu] SET [IsEnabled]=@Param1 WHERE [Index]=@Param2", State, Index);
                if (OnMenuItemCHange != null)
                {
                    OnMenuItemCHange(Index, State);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Value names the variable to measure and is not used as a literal. An unset variable
        /// stores 0, and a set one stores the length of its ToString text. For example, the double
        /// 12.5 becomes "12.5", giving 4.
        /// </summary>
        private void DoStrLength(DataRow Step, string Variable)
        {
            var _value = ZendaliaApplication.GetValue(Step["Value"].ToString());
            if (_value == null)
            {
                ZendaliaApplication.SetValue(Variable, 0);
            }
            else
            {
                ZendaliaApplication.SetValue(Variable, _value.ToString().Length);
            }
        }

        /// <summary>
        /// Returns 0 for a null column. The text is tried as a variable name first and otherwise
        /// converted itself. For example, "3" with no variable named 3 gives 3, while a non-numeric
        /// unknown name throws.
        /// </summary>
        private int GetIntValue(DataRow Step, string ColumnName)
        {
            if (Step.IsNull(ColumnName)) { return 0; }

            var _value = ZendaliaApplication.GetValue(Step[ColumnName].ToString());
            if (_value == null)
            {
                return Convert.ToInt32(Step[ColumnName]);
            }
            else
            {
                return Convert.ToInt32(_value);
            }
        }

        /// <summary>
        /// Value names the source variable, DisplayMember the zero-based start and ValueMember the
        /// length; both numbers go through GetIntValue. "?" is stored whenever the inputs cannot
        /// produce text. For example, "ABCDEFG" with start 4 and length 5 is clipped to length 3,
        /// giving "EFG".
        /// </summary>
        private void DoSubstring(DataRow Step, string Variable)
        {
            int Length, Start = 0;

            if ((Step.IsNull("DisplayMember")) || (Step.IsNull("ValueMember")) || (Step.IsNull("Value")))
            {
                ZendaliaApplication.SetValue(Variable, "?");
                return;
            }

            
            // A length below 1 stores "?" rather than an empty string.
            Length = GetIntValue(Step, "ValueMember");
            if (Length < 1)
            {
                ZendaliaApplication.SetValue(Variable, "?");
                return;
            }


            // A start at or past the end of the text also stores "?", as tested below.
            Start = GetIntValue(Step, "DisplayMember");


            var Name = Step["Value"].ToString();
            var _value = ZendaliaApplication.GetValue(Name);
            if (_value == null)
            {
                ZendaliaApplication.SetValue(Variable, "?");
                return;
            }

            var Text = _value.ToString();
            if ((string.IsNullOrEmpty(Text)) || (Start >= Text.Length))
            {
                ZendaliaApplication.SetValue(Variable, "?");
                return;
            }

            // A run past the end is clipped to the remaining characters instead of throwing.
            if ((Start + Length) > Text.Length)
            {
                Length = Text.Length - Start;
            }

            Text = Text.Substring(Start, Length);

            ZendaliaApplication.SetValue(Variable, Text);
        }

        /// <summary>
        /// Prints the template named by Value on the auxiliary printer first, ignoring any error
        /// there, and then on the main printer, where errors propagate. An unknown template name
        /// prints nothing.
        /// </summary>
        private void DoPrint(DataRow Step)
        {
            if (Step.IsNull("Value")) { return; }

            var Name = Step["Value"].ToString();
            var Template = ZendaliaApplication.Session.FindRecord("Templates", "Name", Name);
            if (Template == null) { return; }

            try
            {
                // This is the reverse of the end-of-sequence order, where the main printer goes
                // first and the auxiliary one runs in a finally block.
                AuxPrintTemplate(Template);
            }
            catch { }

            PrintTemplate(Template);
        }

        /// <summary>
        /// ValueMember names the transmission to send now; a null column skips the step.
        /// </summary>
        private void DoTransmit(DataRow Step)
        {
            if (Step.IsNull("ValueMember")) { return; }
            Transmitter.Execute(Step["ValueMember"].ToString());
        }

        /// <summary>
        /// Turns cyclic sending of the transmission named by ValueMember on or off.
        /// </summary>
        private void SetTxStatus(DataRow Step, bool State)
        {
            if (Step.IsNull("ValueMember")) { return; }
            Transmitter.SetCyclic(Step["ValueMember"].ToString(), State);
        }

        /// <summary>
        /// ValueMember names an id counter column. The repository's next id for it is stored in
        /// Variable.
        /// </summary>
        private void DoGetId(DataRow Step, string Variable)
        {
            if ((string.IsNullOrEmpty("ValueMember")) || (string.IsNullOrEmpty(Variable))) { return; }

            string ColumnName = Step["ValueMember"].ToString();

            // The repository hands out the id, so this step itself keeps no counter state.
            var NextID = ZendaliaApplication.Repository.GetNextId(ColumnName);
            ZendaliaApplication.SetValue(Variable, NextID);
        }

        /// <summary>
        /// Writes the variable's current value back as the counter's next id. An unset variable
        /// does nothing.
        /// </summary>
        private void DoSetId(DataRow Step, string Variable)
        {
            if ((string.IsNullOrEmpty("ValueMember")) || (string.IsNullOrEmpty(Variable))) { return; }

            string ColumnName = Step["ValueMember"].ToString();

            var v = ZendaliaApplication.GetValue(Variable);
            if (v != null)
            {
                // Convert.ToInt32 rounds a double to the nearest even integer on a tie, so 12.5
                // becomes 12 and 13.5 becomes 14.
                ZendaliaApplication.Repository.SetNextId(ColumnName, Convert.ToInt32(v));
            }
        }

        /// <summary>
        /// A variable that is unset or whose text is empty takes the OnFail branch; anything else,
        /// including 0 and false, takes OnSuccess. The chosen macro runs in a new Sequence, as
        /// Gosub does.
        /// </summary>
        private void DoIsSet(DataRow Step, string Variable)
        {
            var _value = ZendaliaApplication.GetValue(Variable);
            Guid Sequence = Guid.Empty;
            // The test uses the value's ToString text, so a value whose text is empty also counts
            // as unset.
            if ((_value == null) || (_value.ToString() == string.Empty))
            {
                if (!Step.IsNull("OnFail")) { Sequence = (Guid)Step["OnFail"]; }
            }
            else
            {
                if (!Step.IsNull("OnSuccess")) { Sequence = (Guid)Step["OnSuccess"]; }
            }

            if (Sequence != Guid.Empty)
            {
                // A separate instance keeps this sequence's steps and cursor intact while the
                // branch runs.
                Sequence Runner = new Sequence();
                Runner.Execute(Sequence);
            }
        }

        /// <summary>
        /// Value names the scale through GetScale; a null column skips the step.
        /// </summary>
        private void DoAutoTare(DataRow Step)
        {
            if (Step.IsNull("Value")) { return; }
            ScaleManager.AutoTare(GetScale(Step["Value"].ToString()));
        }

        /// <summary>
        /// Resolves a scale name in this order. Empty text or "SCALE?", in any case, reads the
        /// selected scale from the local settings (default "A"), which must be valid. Next, a valid
        /// literal name is used as-is. Finally, the text is treated as a variable whose value is
        /// returned without validation. An unset variable throws.
        /// </summary>
        private string GetScale(string ScaleName)
        {
            // ToUpper makes "scale?" and "Scale?" select the configured scale too.
            if ((string.IsNullOrEmpty(ScaleName)) || (ScaleName.ToUpper() == "SCALE?"))
            {
                var Selected = LocalSettings.ReadString("Scale", "Selected", "A");

                if (ScaleManager.IsValidName(Selected)) { return Selected; }

                throw new Exception(string.Format("Scale name '{0}' not valid.", Selected));
            }

            // A literal scale name wins over a variable with the same name.
            if (ScaleManager.IsValidName(ScaleName)) { return ScaleName; }

            // The last fallback returns the variable's text unchecked, so an invalid scale name
            // only fails inside the ScaleManager call that receives it.
            var o = ZendaliaApplication.GetValue(ScaleName);
            if (o == null)
            {
                throw new Exception("Scale name not set");
            }

            return o.ToString();
        }

        /// <summary>
        /// Stores the gross reading of the resolved scale in Variable. The step needs both a Value
        /// and a target variable, otherwise it is skipped.
        /// </summary>
        private void DoGross(DataRow Step, string Variable)
        {
            if ((Step.IsNull("Value")) || (string.IsNullOrEmpty(Variable))) { return; }

            var ScaleName = GetScale(Step["Value"].ToString());
            ZendaliaApplication.SetValue(Variable, ScaleManager.Gross(ScaleName));
        }

        private void DoHiresNet(DataRow Step, string Variable)
        {
            if ((Step.IsNull("Value")) || (string.IsNullOrEmpty(Variable))) { return; }

            var ScaleName = GetScale(Step["Value"].ToString());
            ZendaliaApplication.SetValue(Variable, ScaleManager.HiResNet(ScaleName));
        }

        /// <summary>
        /// DisplayMember names a digital input read as a bool. The result picks the OnSuccess or
        /// OnFail macro, and an unset branch does nothing.
        /// </summary>
        private void DoIsActive(DataRow Step)
        {
            if (Step.IsNull("DisplayMember")) { return; }

            bool Test = ScaleManager.ReadInput(Step["DisplayMember"].ToString());
            Guid Sequence = Guid.Empty;
            if (Test)
            {
                if (!Step.IsNull("OnSuccess")) { Sequence = (Guid)Step["OnSuccess"]; }
            }
            else
            {
                if (!Step.IsNull("OnFail")) { Sequence = (Guid)Step["OnFail"]; }
            }

            if (Sequence != Guid.Empty)
            {
                Gosub(Sequence);
            }
        }

        private void DoManualTare(DataRow Step, string Variable)
        {
            if ((Step.IsNull("Value")) || (string.IsNullOrEmpty(Variable))) { return; }

            var ScaleName = GetScale(Step["Value"].ToString());

            var _value = ZendaliaApplication.GetValue(Variable);
            if (_value != null)
            {
                ScaleManager.SetTareWeight(ScaleName, Convert.ToDouble(_value));
            }
        }

        /// <summary>
        /// Same pattern as DoGross, but stores the net reading.
        /// </summary>
        private void DoNet(DataRow Step, string Variable)
        {
            if ((Step.IsNull("Value")) || (string.IsNullOrEmpty(Variable))) { return; }

            var ScaleName = GetScale(Step["Value"].ToString());
            ZendaliaApplication.SetValue(Variable, ScaleManager.Net(ScaleName));
        }

        /// <summary>
        /// Lets the operator pick a scale, starting from the one stored in the "SCALE?" variable,
        /// or "A" when that variable is unset.
        /// </summary>
        private void DoSelectScale(DataRow Step, string Variable)
        {
            // The direct cast needs the stored value to be a string or unset; any other type
            // throws InvalidCastException.
            string CurrentScale = (string)ZendaliaApplication.GetValue("SCALE?");
            string NewScale;

            if (CurrentScale == null)
            {
                NewScale = ScaleManager.SelectScale("A");
            }
            else
            {
                NewScale = ScaleManager.SelectScale(CurrentScale);
            }

            // With no target variable, the choice is written back to "SCALE?", so the next
            // selection starts from it.
            if (string.IsNullOrEmpty(Variable))
            {
                ZendaliaApplication.SetValue("SCALE?", NewScale);
            }
            else
            {
                ZendaliaApplication.SetValue(Variable, NewScale);
            }
        }

        /// <summary>
        /// DisplayMember names the output, and Value must be exactly "ON" to switch it on. Any
        /// other text, including "on", switches it off.
        /// </summary>
        private void DoSetOutput(DataRow Step)
        {
            if ((Step.IsNull("DisplayMember")) || (Step.IsNull("Value"))) { return; }

            var Output = Step["DisplayMember"].ToString();
            var State = Step["Value"].ToString();

            ScaleManager.SetOutput(Output, (State == "ON"));
        }

        /// <summary>
        /// Stores the reading returned by ScaleManager.Tare for the resolved scale in Variable. The
        /// step needs both a Value and a target variable.
        /// </summary>
        private void DoTare(DataRow Step, string Variable)
        {
            if ((Step.IsNull("Value")) || (string.IsNullOrEmpty(Variable))) { return; }

            var ScaleName = GetScale(Step["Value"].ToString());
            ZendaliaApplication.SetValue(Variable, ScaleManager.Tare(ScaleName));
        }

        /// <summary>
        /// Zeroes the resolved scale; a null Value skips the step.
        /// </summary>
        private void DoZero(DataRow Step)
        {
            if (Step.IsNull("Value")) { return; }

            ScaleManager.Zero(GetScale(Step["Value"].ToString()));
        }

        /// <summary>
        /// Clears the live value and deletes any stored row of that name from the Variables table.
        /// </summary>
        private void ClearValue(string Variable)
        {
            ZendaliaApplication.SetValue(Variable, null);
            // The delete goes through the repository session, not ZendaliaApplication.Session as
            // most other queries here do.
            ZendaliaApplication.Repository.session.ExecSQL("DELETE FROM [Variables] WHERE [Name]=@Param1", Variable);
        }

        /// <summary>
        /// Offers the rows from GetData for selection, preselecting the current value. A short
        /// table shows as a gallery and a long one as a list, which can also offer the OnSuccess
        /// macro by name. There are three outcomes: a chosen value is stored, a null result with a
        /// macro configured runs OnSuccess, and a null result without one aborts.
        /// </summary>
        private void DoDynamicEntry(DataRow Step, string Caption, string Variable)
        {
            if (Step.IsNull("DisplayMember")) { return; }

            var Data = GetData(Step);
            if ((Data == null) || (Data.Rows.Count < 1)) { return; }

            string Macro = string.Empty;
            if (!Step.IsNull("OnSuccess"))
            {
                Macro = GetMacroName((Guid)Step["OnSuccess"]);
            }

            // Determine current selection, if any
            string DisplayField = Step["DisplayMember"].ToString();
            var Value = ZendaliaApplication.GetValue(Variable);

            // The threshold comes from the local setting Dynamic/Size, default 30. For example, 29
            // rows show a gallery and 30 rows show a list.
            if (Data.Rows.Count < LocalSettings.ReadInt("Dynamic", "Size", 30))
            {
                Value = dialog.ShowGallery(Data, Caption, DisplayField, null, Value);
            }
            else
            {
                Value = dialog.ShowList(Data, Caption, DisplayField, null, GetDisplayMember(Step, Value), Macro);
            }

            // In this method the dialog signals the macro choice with a null result. DoPicklist
            // signals it by returning the macro name itself.
            if ((Value == null) && (!string.IsNullOrEmpty(Macro)))
            {
                // Macro was selected
                OnSuccess(Step);
            }
            else if (Value != null)
            {
                // Selected a value
                ZendaliaApplication.SetValue(Variable, Value);
            }
            else
            {
                // Selection canceled, time to abort
                throw new EAbort();
            }
        }

        /// <summary>
        /// Like DoDynamicEntry but always a gallery with no macro option; cancelling aborts the
        /// sequence.
        /// </summary>
        private void DoGallery(DataRow Step, string Caption, string Variable)
        {
            if (Step.IsNull("DisplayMember")) { return; }

            var Data = GetData(Step);
            if ((Data == null) || (Data.Rows.Count < 1)) { return; }

            // Determine current selection, if any
            string DisplayField = Step["DisplayMember"].ToString();
            var Value = ZendaliaApplication.GetValue(Variable);

            // The current value is passed in for preselection, and the result replaces it only
            // when something is chosen.
            Value = dialog.ShowGallery(Data, Caption, DisplayField, null, Value);
            if (Value != null)
            {
                ZendaliaApplication.SetValue(Variable, Value);
            }
            else
            {
                // Selection canceled, time to abort
                throw new EAbort();
            }
        }

        /// <summary>
        /// Gosub is just an unconditional OnSuccess: the macro in the OnSuccess column runs and
        /// control returns to the next step.
        /// </summary>
        private void DoGosub(DataRow Step)
        {
            OnSuccess(Step);
        }

        /// <summary>
        /// Each nested macro gets a new instance, so its steps, cursor and sequence row are
        /// separate. Only the static printer, the menu event and the global variables are shared.
        /// </summary>
        private void Gosub(Guid Sequence)
        {
            Sequence S = new Sequence();
            S.Execute(Sequence);
        }

        /// <summary>
        /// A step with no OnFail macro makes failure a no-op.
        /// </summary>
        private void OnFail(DataRow Step)
        {
            if (Step.IsNull("OnFail")){ return; }

            Gosub((Guid)Step["OnFail"]);
        }

        /// <summary>
        /// A step with no OnSuccess macro makes success a no-op.
        /// </summary>
        private void OnSuccess(DataRow Step)
        {
            if (Step.IsNull("OnSuccess")) { return; }

            Gosub((Guid)Step["OnSuccess"]);
        }
        /// <summary>
        /// Saves the current record first if the sequence is bound to a table, then runs the target
        /// macro and aborts. This skips the rest of this sequence and its end-of-sequence save and
        /// print, and the abort also unwinds any enclosing sequence.
        /// </summary>
        private void DoGoto(DataRow Step)
        {
            // Saving happens before the target macro starts, so the target sees the record already
            // written.
            if ((sequence != null) && (!sequence.IsNull("Table")))
            {
                SaveRecord();
            }

            DoGosub(Step);
            // The abort is raised only after the target macro has returned; an exception inside
            // the target propagates instead.
            throw new EAbort();
        }

        /// <summary>
        /// Finds the Tables row whose Oid is in the step's Table column and queries that table for
        /// active rows whose key field equals a key value. The key field is DisplayMember, or Oid
        /// by default. The key is taken from Variable when that is defined, otherwise from the
        /// variable named in Caption. Returns null when no key can be found.
        /// </summary>
        private DataTable GetLookupData(DataRow Step, string Variable)
        {
            DataRow Table = ZendaliaApplication.Session.FindRecord("Tables", "Oid", Step["Table"]);
            if (Table == null) { return null; }

            // Determine the key field
            string KeyField = "Oid";
            // An empty DisplayMember also keeps Oid as the key field.
            if (!Step.IsNull("DisplayMember"))
            {
                var Field = Step["DisplayMember"].ToString();
                if (!string.IsNullOrEmpty(Field)) { KeyField = Field; }
            }

            // Determine the key value

            object Key = null;
            // The Variables dictionary is checked with the name exactly as given, not upper-cased.
            if (ZendaliaApplication.Variables.ContainsKey(Variable))
            {
                Key = ZendaliaApplication.GetValue(Variable);
            }
            else
            {
                if (Step.IsNull("Caption"))
                {
                    throw new Exception("Key value not specified");
                }
                // On the Caption path a DataRow is reduced to its Oid at once, so KeyField is not
                // applied to it.
                Key = ZendaliaApplication.GetValue(Step["Caption"].ToString());
                if (Key is DataRow)
                {
                    Key = (Key as DataRow)["Oid"];
                }
            }

            if (Key == null) { return null; }
            // On the Variable path a DataRow key is reduced to its KeyField column instead.
            if (Key is DataRow) { Key = ((DataRow)Key)[KeyField]; }
            if (Key == null) { return null; }

            List<object> Parameters = new List<object>();
            Parameters.Add(Key);
            // The key is @Param1, so SubstituteParameters numbers the filter placeholders from
            // @Param2. For example, filter "[Grade]=@GRADE" becomes "[Grade]=@Param2", bound to
            // the GRADE variable.
            string SQL = string.Format("SELECT * FROM [{0}] WHERE [ISACTIVE]=1 AND [{1}]=@Param1", Table["Name"], KeyField);
            if (!Step.IsNull("Filter"))
            {
                var Str = Step["Filter"].ToString();
                if (!string.IsNullOrEmpty(Str))
                {
                    // Substitute parameters in step filter
                    SubstituteParameters(ref Str, Parameters);
                    // The filter is ANDed in parentheses so that an OR inside it cannot widen the
                    // active/key condition.
                    SQL = string.Format("{0} AND ({1})", SQL, Str);
                }
            }

            // The query runs on the repository session with the key and filter values as
            // positional parameters.
            return ZendaliaApplication.Repository.session.GetRecords(SQL, Parameters.ToArray());
        }


        /// <summary>
        /// An empty result leaves Variable untouched, and more than one row reports an error and
        /// aborts. Otherwise it stores the ValueMember column, or the whole row when ValueMember is
        /// blank or not a column of the result.
        /// </summary>
        private void DoLookup(DataRow Step, string Variable)
        {
            if (Step.IsNull("Table")) { return; }

            var rows = GetLookupData(Step, Variable);
            if ((rows == null) || (rows.Rows.Count < 1)) { return; }

            // A lookup must be unique; two or more rows stop this sequence and unwind every
            // enclosing one too.
            if (rows.Rows.Count > 1)
            {
                ErrorDialog.ShowError(string.Format("Macro '{0}' step '{1}': Lookup returned more than one value", Name, Step["StepId"]));
                throw new EAbort();
            }

            // Determine result columns
            if ((Step.IsNull("ValueMember")) || (string.IsNullOrEmpty(Step["ValueMember"].ToString())))
            {
                ZendaliaApplication.SetValue(Variable, rows.Rows[0]);
            }
            else
            {
                var Column = Step["ValueMember"].ToString();
                // An unknown column name falls back to storing the whole row rather than throwing.
                if (rows.Columns.IndexOf(Column) < 0)
                {
                    ZendaliaApplication.SetValue(Variable, rows.Rows[0]);
                }
                else
                {
                    var R = rows.Rows[0];
                    // A DBNull column leaves the variable's previous value in place.
                    if (!R.IsNull(Column))
                    {
                        ZendaliaApplication.SetValue(Variable, R[Column]);
                    }

                }
            }
        }

        /// <summary>
        /// Same uniqueness rules as DoLookup, but always stores the whole matching row.
        /// </summary>
        private void DoLookupRow(DataRow Step, string Variable)
        {
            if (Step.IsNull("Table")) { return; }

            var rows = GetLookupData(Step, Variable);
            if ((rows == null) || (rows.Rows.Count < 1)) { return; }

            if (rows.Rows.Count > 1)
            {
                ErrorDialog.ShowError(string.Format("Macro '{0}' step '{1}': Lookup returned more than one value", Name, Step["StepId"]));
                throw new EAbort();
            }

            var R = rows.Rows[0];
            ZendaliaApplication.SetValue(Variable, R);
        }

        /// <summary>
        /// Formats a whole template in one FormatText call, with variables supplied by the handler
        /// below.
        /// </summary>
        private string FormatString(string Template)
        {
            using (StringFormatter formatter = new StringFormatter())
            {
                formatter.OnVarNeeded += new StringFormatter.VarCmdHandler(formatter_OnVarNeeded);
                try
                {
                    return formatter.FormatText(Template);
                }
                finally
                {
                    // Detaching works with a new delegate instance because delegates compare equal
                    // by target and method.
                    formatter.OnVarNeeded -= new StringFormatter.VarCmdHandler(formatter_OnVarNeeded);
                }
            }
        }

        private void formatter_OnVarNeeded(VarRequestArguments args)
        {
            args.Value = ZendaliaApplication.GetValue(args.Name);
        }

        private void DoMessageBox(DataRow Step, string Caption, string Variable)
        {
            DataTable Items = ZendaliaApplication.Session.GetRecords("SELECT * FROM [Items] WHERE [Step]=@Param1 ORDER BY [Index]", Step["Oid"]);

            string Body = string.Empty;
            if (!Step.IsNull("Value")) { Body = Step["Value"].ToString(); }

            // A body that matches a template name is always rendered as that template, even if it
            // is meant as literal text.
            DataRow Template = ZendaliaApplication.Session.FindRecord("Templates", "Name", Body);
            if (Template == null)
            {
                // Each non-null variable's "@KEY" is replaced. For example, "Net @NET kg" with NET
                // = 12.5 becomes "Net 12.5 kg".
                foreach (var Key in ZendaliaApplication.Variables.Keys)
                {
                    var Val = ZendaliaApplication.Variables[Key];
                    if (Val == null) { continue; }

                    Body = Body.Replace(string.Format("@{0}", Key), Val.ToString());
                }
            }
            else
            {
                if (Template.IsNull("Template"))
                {
                    // A template row with no text shows a notice naming it instead of an empty
                    // message.
                    Body = string.Format("Empty template '{0}'", Body);
                }
                else
                {
                    Body = FormatString(Template["Template"].ToString());
                }
            }

            List<string> Entries = new List<string>();
            foreach (DataRow R in Items.Rows)
            {
                if (!R.IsNull("Caption"))
                {
                    Entries.Add(R["Caption"].ToString());
                }
            }

            // Blocks until a button is pressed and returns the pressed caption text, which is
            // matched against the items below.
            var Pressed = frmDialog.Instance.ShowMessage(Caption, Body, Entries.ToArray());
            if (!string.IsNullOrEmpty(Variable))
            {
                // With duplicate captions, every match assigns in turn, so the last matching
                // item's Value wins.
                foreach (DataRow R in Items.Rows)
                {
                    if ((!R.IsNull("Caption")) && (!R.IsNull("Value")) && (R["Caption"].ToString() == Pressed))
                    {
                        ZendaliaApplication.SetValue(Variable, R["Value"].ToString());
                    }
                }
            }
            // See if any of the entries can be done as a macro
            foreach (DataRow R in Items.Rows)
            {
                // Macros run after the variable is set, so they can read the operator's choice.
                if ((!R.IsNull("Caption")) && (R["Caption"].ToString() == Pressed) && (!R.IsNull("Sequence")))
                {
                    Guid Seq = (Guid)R["Sequence"];
                    Sequence Runner = new Sequence();
                    Runner.Execute(Seq);
                }
            }
        }

        /// <summary>
        /// The entry box starts from the variable's current value, ignored if it is not numeric. A
        /// step default in Value replaces it as the starting value whenever present. Cancel aborts;
        /// otherwise the entered double is stored.
        /// </summary>
        private void DoNumericEntry(DataRow Step, string Caption, string Variable)
        {
            double Value = 0;

            var v = ZendaliaApplication.GetValue(Variable);
            if (v != null)
            {
                try
                {
                    Value = Convert.ToDouble(v);
                }
                catch { }
            }
            // The step default takes precedence even over a value already entered; DoStringEntry
            // uses the opposite precedence.
            if (!Step.IsNull("Value"))
            {
                Value = Convert.ToDouble(Step["Value"]);
            }

            // Value is passed by ref, so the dialog writes the operator's number straight into it.
            if (dialog.GetNumericValue(Caption, ref Value) == DialogResult.Cancel)
            {
                throw new EAbort();
            }

            ZendaliaApplication.SetValue(Variable, Value);
        }

        /// <summary>
        /// Shows the rows from GetData as a list with the current value preselected and the
        /// OnSuccess macro offered by name. A null result aborts, the macro choice runs OnSuccess,
        /// and any other result is stored in Variable.
        /// </summary>
        private void DoPicklist(DataRow Step, string Caption, string Variable)
        {
            if (Step.IsNull("DisplayMember")) { return; }

            var Data = GetData(Step);
            if ((Data == null) || (Data.Rows.Count < 1)) { return; }

            // Determine display field
            string DisplayField = Step["DisplayMember"].ToString();

            // Determine the current value
            var Value = ZendaliaApplication.GetValue(Variable);

            // Get optional macro name
            string Macro = string.Empty;
            if (!Step.IsNull("OnSuccess"))
            {
                Macro = GetMacroName((Guid)Step["OnSuccess"]);
            }

            // The dialog marks the macro choice by returning the very string instance passed as
            // Macro. The test below compares references, so a data value that merely has the same
            // text is stored as a normal value.
            Value = dialog.ShowList(Data, Caption, DisplayField, null, GetDisplayMember(Step, Value), Macro);
            if (Value == null)
            {
                // Nothing selected
                throw new EAbort();
            }
            else if (Value == (object)Macro)
            {
                // Macro
                try
                {
                    // An abort inside the chosen macro is caught and traced, so this sequence
                    // continues with its next step.
                    OnSuccess(Step);
                }catch(EAbort)
                {
                    Trace.WriteLine(string.Format("Aborted '{0}'", Macro));
                }
            }
            else
            {
                ZendaliaApplication.SetValue(Variable, Value);
            }
        }

        /// <summary>
        /// Returns the name of the sequence with that Oid, or an empty string if the sequence is
        /// missing or unnamed.
        /// </summary>
        private string GetMacroName(Guid Oid)
        {
            string S = string.Empty;
            var Macro = ZendaliaApplication.Session.FindRecord("Sequences", "Oid", Oid);
            if ((Macro != null) && (!Macro.IsNull("Name")))
            {
                S = Macro["Name"].ToString();
            }
            return S;
        }

        /// <summary>
        /// The text box starts from the variable's current text, or from the step's Value when the
        /// variable is unset. Cancel aborts.
        /// </summary>
        private void DoStringEntry(DataRow Step, string Caption, string Variable)
        {
            string Value = string.Empty;

            var o = ZendaliaApplication.GetValue(Variable);
            if (o == null)
            {
                if (!Step.IsNull("Value")) { Value = Step["Value"].ToString(); }
            }
            else
            {
                Value = o.ToString();
            }

            // Value is passed by ref, so the dialog writes the typed text straight into it.
            if (dialog.GetStringValue(Caption, ref Value) == DialogResult.Cancel)
            {
                throw new EAbort();
            }
            
            // An empty entry leaves the stored value unchanged, so clearing the box cannot erase a
            // variable.
            if (!string.IsNullOrEmpty(Value))
            {
                ZendaliaApplication.SetValue(Variable, Value);
            }
        }

        /// <summary>
        /// Turns the current value, taken as an Oid in the step's table, into the text of its
        /// DisplayMember column, which list dialogs use for preselection. Returns an empty string
        /// if anything is missing.
        /// </summary>
        private string GetDisplayMember(DataRow Step, object Value)
        {
            if ((Step.IsNull("Table")) || (Step.IsNull("DisplayMember")) || (Value == null)) { return string.Empty; }

            DataRow Table = ZendaliaApplication.Session.FindRecord("Tables", "Oid", Step["Table"]);
            if (Table == null) { return string.Empty; }
            
            var TableName = Table["Name"].ToString();
            var Member = Step["DisplayMember"].ToString();
            // The current value is matched against the target table's Oid column, so only an
            // Oid-like value finds a row.
            var R = ZendaliaApplication.Repository.session.FindRecord(TableName, "Oid", Value);
            if ((R == null) || (R.IsNull(Member))) { return string.Empty; }

            return R[Member].ToString();
        }

        /// <summary>
        /// The variable GALLERY_SORT_ORDER equal to 1 means descending order. A missing variable,
        /// any other number, or a value that fails to convert gives ascending order.
        /// </summary>
        private bool DescendingOrder()
        {
            try
            {
                if (ZendaliaApplication.Variables.ContainsKey("GALLERY_SORT_ORDER"))
                {
                    // A value that cannot convert to int throws and is caught below, which gives
                    // ascending order.
                    return Convert.ToInt32(ZendaliaApplication.GetValue("GALLERY_SORT_ORDER")) == 1;
                }
            }
            catch(Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
            return false;
        }

        private DataTable GetData(DataRow Step)
        {
            if ((Step.IsNull("Table")) || (Step.IsNull("DisplayMember"))) { return null; }

            // Find table
            var TableRef = Step["Table"];
            var Table = ZendaliaApplication.Session.FindRecord("Tables", "Oid", TableRef);
            if (Table == null) { return null; }

            // Get display member
            string Display = Step["DisplayMember"].ToString();

            // Build SQL            
            string SQL = string.Format("SELECT * FROM [{0}]", Table["Name"]);
            List<Object> Params = new List<object>();
            if (Step.IsNull("Filter"))
            {
                // A null or empty filter yields only the ISACTIVE condition.
                SQL = string.Format("{0} WHERE [ISACTIVE]=1", SQL);
            }
            else
            {
                var FilterString = Step["Filter"].ToString();
                if (string.IsNullOrEmpty(FilterString))
                {
                    SQL = string.Format("{0} WHERE [ISACTIVE]=1", SQL);
                }
                else
                {
                    // Substitute parameters in step filter
                    SubstituteParameters(ref FilterString, Params);
                    // Params starts empty, so the placeholders are numbered from @Param1.
                    SQL = string.Format("{0} WHERE [ISACTIVE]=1 AND ({1})", SQL, FilterString);
                }
            }

            // The display column name goes into ORDER BY in brackets, so it must be a real column
            // of the table.
            if (DescendingOrder())
            {
                SQL = string.Format("{0} ORDER BY [{1}] DESC", SQL, Display);
            }
            else
            {
                SQL = string.Format("{0} ORDER BY [{1}]", SQL, Display);
            }

            // Execute query
            return ZendaliaApplication.Repository.session.GetRecords(SQL, Params.ToArray());
        }

        private void SubstituteParameters(ref String SQL, List<Object> Parameters)
        {
            var Rest = SQL;
            // With one parameter already present, as in GetLookupData, the first placeholder
            // becomes @Param2.
            int i = Parameters.Count + 1;
            while (Rest.IndexOf('@') > 0)
            {
                var j = Rest.IndexOf('@');
                Rest = Rest.Substring(j + 1, Rest.Length - (j + 1));

                string ColumnName;
                j = Rest.IndexOf(' ');
                if (j < 0)
                {
                    ColumnName = Rest;
                }
                else
                {
                    ColumnName = Rest.Substring(0, j);
                }

                // Each token is looked up as a variable name, exactly as written after the @.
                var Value = ZendaliaApplication.GetValue(ColumnName);
                if (Value == null)
                {
                    Parameters.Add(DBNull.Value);
                }
                else if (Value is DataRow)
                {
                    DataRow R = (DataRow)Value;
                    Parameters.Add(R["Oid"]);
                }
                else
                {
                    Parameters.Add(Value);
                }

                if (j < 0)
                {
                    Rest = string.Empty;
                }
                else
                {
                    Rest = Rest.Substring(j, Rest.Length - ColumnName.Length);
                }

                // Replace changes every occurrence of that token, so a name used twice gets one
                // number.
                SQL = SQL.Replace(string.Format("@{0}", ColumnName), string.Format("@Param{0}", i++));
            }
        }

        /// <summary>
        /// Prints the template linked in the sequence's Template column on the main printer, then
        /// on the auxiliary printer. A sequence without a template, or a template without text,
        /// prints nothing.
        /// </summary>
        private void PrintTemplate()
        {
            if ((sequence == null) || (sequence.IsNull("Template"))) { return; }

            DataRow Template = ZendaliaApplication.Session.FindRecord("Templates", "Oid", sequence["Template"]);
            if ((Template == null) || (Template.IsNull("Template"))) { return; }
            try
            {
                // If the main print throws, the auxiliary print still runs in the finally block,
                // and the main error then propagates.
                PrintTemplate(Template);
            }
            finally
            {
                try
                {
                    // Errors on the auxiliary printer are only traced, so they never stop the
                    // sequence.
                    AuxPrintTemplate(Template);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Sends a template to the auxiliary printer. Port settings come from the AuxPrinter
        /// section, and the copy count comes from Ticket/Copies unless the TicketCopies variable
        /// overrides it. Header and Footer templates are added around the text, each separated by a
        /// blank line. The variables dictionary is passed along with the text.
        /// </summary>
        private void AuxPrintTemplate(DataRow template)
        {
            // The TicketCopies variable, when set, overrides this local default of one copy.
            int Copies = LocalSettings.ReadInt("Ticket", "Copies", 1);
            var o = ZendaliaApplication.GetValue("TicketCopies");
            if (o != null)
            {
                Copies = Convert.ToInt32(o);
            }

            var Output = template["Template"].ToString();

            // A Mode setting of 0 selects a serial port; any other value selects TCP.
            if (LocalSettings.ReadInt("AuxPrinter", "Mode", 0) == 0)
            {
                printer.Mode = UniPort.PortMode.COM;
            }
            else
            {
                printer.Mode = UniPort.PortMode.TCP;
            }

            printer.Host = LocalSettings.ReadString("AuxPrinter", "Host", string.Empty);
            printer.Port = LocalSettings.ReadInt("AuxPrinter", "Port", 2);

            // Setting indexes 0 to 8 map to 300 up to 57600 baud; any other value gives 115200.
            // The default index 8 gives 57600.
            switch (LocalSettings.ReadInt("AuxPrinter", "Baud", 8))
            {
                case 0: printer.Baud = UniPort.BaudRate.br300; break;
                case 1: printer.Baud = UniPort.BaudRate.br600; break;
                case 2: printer.Baud = UniPort.BaudRate.br1200; break;
                case 3: printer.Baud = UniPort.BaudRate.br2400; break;
                case 4: printer.Baud = UniPort.BaudRate.br4800; break;
                case 5: printer.Baud = UniPort.BaudRate.br9600; break;
                case 6: printer.Baud = UniPort.BaudRate.br19200; break;
                case 7: printer.Baud = UniPort.BaudRate.br38400; break;
                case 8: printer.Baud = UniPort.BaudRate.br57600; break;
                default: printer.Baud = UniPort.BaudRate.br115200; break;
            }

            if (LocalSettings.ReadInt("AuxPrinter", "Bits", 0) == 0)
            {
                printer.DataBits = UniPort.DataWidth.db8;
            }
            else
            {
                printer.DataBits = UniPort.DataWidth.db7;
            }

            switch (LocalSettings.ReadInt("AuxPrinter", "Parity", 0))
            {
                case 1:
                    printer.Parity = Parity.odd;
                    break;

                case 2:
                    printer.Parity = Parity.even;
                    break;

                default:
                    printer.Parity = Parity.none;
                    break;
            }

            // Selects the printer driver by the model name from the settings.
            printer.SelectPrinter(LocalSettings.ReadString("AuxPrinter", "Model", "VKP80II"));

            try
            {
                // A port below 1 means nothing is printed. Close in the finally block still runs
                // on the printer that was never opened.
                if (printer.Port < 1)
                {
                    //  Empty port (not connected) so no output
                    return;
                }

                printer.Open();
                System.Text.StringBuilder SB = new System.Text.StringBuilder();
                // The template parameter is reused for the Header and Footer rows; Output already
                // holds the text to print.
                template = ZendaliaApplication.Session.FindRecord("Templates", "Name", "Header");
                if ((template != null) && (!template.IsNull("Template")))
                {
                    var Header = template["Template"].ToString();
                    if (!string.IsNullOrEmpty(Header))
                    {
                        SB.AppendLine(Header);
                        SB.AppendLine(" ");
                    }
                }

                SB.AppendLine(Output);

                template = ZendaliaApplication.Session.FindRecord("Templates", "Name", "Footer");
                if ((template != null) && (!template.IsNull("Template")))
                {
                    var Footer = template["Template"].ToString();

                    if (!string.IsNullOrEmpty(Footer))
                    {
                        SB.AppendLine(" ");
                        SB.AppendLine(Footer);
                    }
                }



                // The raw template text and the variables dictionary go to the printer together.
                printer.Print(Copies, SB.ToString(), ZendaliaApplication.Variables);
            }
            finally
            {
                // Close always runs, whether printing succeeded or threw.
                printer.Close();
            }
        }

        /// <summary>
        /// Same steps as AuxPrintTemplate but with settings from the Printer section. Both use the
        /// one static printer, so each call sets every port setting again before opening.
        /// </summary>
        private void PrintTemplate(DataRow template)
        {
            int Copies = LocalSettings.ReadInt("Ticket", "Copies", 1);
            var o = ZendaliaApplication.GetValue("TicketCopies");
            if (o != null)
            {
                Copies = Convert.ToInt32(o);
            }

            var Output = template["Template"].ToString();

            // A Mode setting of 0 selects a serial port; any other value selects TCP.
            if (LocalSettings.ReadInt("Printer", "Mode", 0) == 0)
            {
                printer.Mode = UniPort.PortMode.COM;
            }
            else
            {
                printer.Mode = UniPort.PortMode.TCP;
            }

            printer.Host = LocalSettings.ReadString("Printer", "Host", string.Empty);
            printer.Port = LocalSettings.ReadInt("Printer", "Port", 2);

            switch (LocalSettings.ReadInt("Printer", "Baud", 8))
            {
                case 0: printer.Baud = UniPort.BaudRate.br300; break;
                case 1: printer.Baud = UniPort.BaudRate.br600; break;
                case 2: printer.Baud = UniPort.BaudRate.br1200; break;
                case 3: printer.Baud = UniPort.BaudRate.br2400; break;
                case 4: printer.Baud = UniPort.BaudRate.br4800; break;
                case 5: printer.Baud = UniPort.BaudRate.br9600; break;
                case 6: printer.Baud = UniPort.BaudRate.br19200; break;
                case 7: printer.Baud = UniPort.BaudRate.br38400; break;
                case 8: printer.Baud = UniPort.BaudRate.br57600; break;
                default: printer.Baud = UniPort.BaudRate.br115200; break;
            }

            if (LocalSettings.ReadInt("Printer", "Bits", 0) == 0)
            {
                printer.DataBits = UniPort.DataWidth.db8;
            }
            else
            {
                printer.DataBits = UniPort.DataWidth.db7;
            }

            switch (LocalSettings.ReadInt("Printer", "Parity", 0))
            {
                case 1:
                    printer.Parity = Parity.odd;
                    break;

                case 2:
                    printer.Parity = Parity.even;
                    break;

                default:
                    printer.Parity = Parity.none;
                    break;
            }

            printer.SelectPrinter(LocalSettings.ReadString("Printer", "Model", "VKP80II"));

            // As on the auxiliary path, a port below 1 skips output while Close still runs.
            try
            {
                if (printer.Port < 1)
                {
                    //  Empty port (not connected) so no output
                    return;
                }

                printer.Open();
                System.Text.StringBuilder SB = new System.Text.StringBuilder();
                template = ZendaliaApplication.Session.FindRecord("Templates", "Name", "Header");
                if ((template != null) && (!template.IsNull("Template")))
                {
                    var Header = template["Template"].ToString();
                    if (!string.IsNullOrEmpty(Header))
                    {
                        SB.AppendLine(Header);
                        SB.AppendLine(" ");
                    }
                }

                SB.AppendLine(Output);

                template = ZendaliaApplication.Session.FindRecord("Templates", "Name", "Footer");
                if ((template != null) && (!template.IsNull("Template")))
                {
                    var Footer = template["Template"].ToString();

                    if (!string.IsNullOrEmpty(Footer))
                    {
                        SB.AppendLine(" ");
                        SB.AppendLine(Footer);
                    }
                }



                // Errors here are not caught locally; they propagate to DoPrint or PrintTemplate.
                printer.Print(Copies, SB.ToString(), ZendaliaApplication.Variables);
            }
            finally
            {
                printer.Close();
            }
        }

        /// <summary>
        /// For a sequence bound to a table, the variable named after that table holds the working
        /// record. If it is unset, a new row is inserted from the column variables. If it holds a
        /// DataRow, that row is updated in place. Any other value saves nothing.
        /// </summary>
        private void SaveRecord()
        {
            // Add row to a table
            if ((sequence == null) || (sequence.IsNull("Table"))) { return; }

            // The direct Guid cast requires the Table column to hold a Guid; Guid.Empty means the
            // sequence is not bound.
            var TableReference = (Guid)sequence["Table"];
            if (TableReference == Guid.Empty) { return; }

            DataRow Table = ZendaliaApplication.Session.FindRecord("Tables", "Oid", TableReference);
            if (Table == null) { throw new Exception(string.Format("Table not found for sequence '{0}'", Name)); }

            // The table's Name is the variable name, so a Lookup or LookupRow into that variable
            // switches the save from insert to update.
            var Value = ZendaliaApplication.GetValue(Table["Name"].ToString());
            if (Value == null)
            {
                InsertRow(Table);
            }
            else if (Value is DataRow)
            {
                UpdateRow((DataRow)Value);
            }
        }

        private void InsertRow(DataRow Table)
        {
            Trace.WriteLine(string.Format("Inserting a new row into table '{0}'", Table["Name"]));

            var Columns = ZendaliaApplication.Session.GetRecords("SELECT * FROM [Columns] WHERE [Table]=@Param1", Table["Oid"]);

            // Columns whose variables are unset or DBNull are left out of the statement, so the
            // database fills them itself.
            var SQL = "[Oid],[IsActive]";
            var Subst = "@Param1,@Param2";
            int Param = 3;

            List<object> Values = new List<object>();
            Values.Add(Guid.NewGuid());

            var IsActive = ZendaliaApplication.GetValue("ISACTIVE");
            if (IsActive != null)
            {
                Values.Add(Convert.ToInt32(IsActive));
            }
            else
            {
                Values.Add(true);
            }

            Trace.WriteLine("Adding columns");

            // The column list comes from the Columns definitions, not from the physical table.
            foreach (DataRow col in Columns.Rows)
            {
                var Column = col["Name"].ToString();
                var v = ZendaliaApplication.GetValue(Column);
                if ((v != null) && (v != DBNull.Value))
                {
                    Trace.WriteLine(v.GetType().ToString());
                    Trace.WriteLine(string.Format("Add column '{0}' as param #{1}", Column, Param));
                    SQL = string.Format("{0},[{1}]", SQL, Column);
                    Subst = string.Format("{0},@Param{1}", Subst, Param++);
                    // A DataRow is stored as its Oid, and every value is sent as text, leaving the
                    // conversion to the database.
                    if (v is DataRow)
                    {
                        var R = (DataRow)v;
                        Values.Add(R["Oid"].ToString());
                    }
                    else
                    {
                        Values.Add(v.ToString());
                    }
                }
            }

            var stmt = string.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", Table["Name"], SQL, Subst);
            Trace.WriteLine("Insert SQL: " + stmt);
            // Runs on the repository session with the values bound in the order the placeholders
            // were numbered.
            ZendaliaApplication.Repository.session.ExecSQL(stmt, Values.ToArray());
        }

        /// <summary>
        /// Copies the matching upper-cased variables into the row's own columns and saves the whole
        /// table through ApplyUpdates. A DataRow value is stored as its Oid, and an Int32 column
        /// gets a converted int. Columns without a set variable keep their current value.
        /// </summary>
        private void UpdateRow(DataRow Row)
        {
            string ColumnName;
            var Table = Row.Table;

            foreach (DataColumn Col in Table.Columns)
            {
                try
                {
                    // Column names are upper-cased to match the variable keys, so a column named
                    // Net is filled from NET.
                    ColumnName = Col.ColumnName.ToUpper();

                    if (!ZendaliaApplication.Variables.ContainsKey(ColumnName)) { continue; }

                    var Value = ZendaliaApplication.GetValue(ColumnName);
                    if (Value == null) { continue; }

                    if (Value is DataRow)
                    {
                        Value = (Value as DataRow)["Oid"];
                    }

                    // Only Int32 columns are converted here; for other column types the DataRow
                    // column setter does any conversion.
                    if (Col.DataType == typeof(Int32))
                    {
                        Value = Convert.ToInt32(Value);
                    }

                    Row[Col] = Value;
                }
                catch (Exception ex)
                {
                    // Wraps the error with the column name; the loop stops and ApplyUpdates is
                    // never reached.
                    throw new Exception(string.Format("Error setting column '{0}': {1}", Col.ColumnName, ex.Message));

                }
            }

            // ApplyUpdates works on the row's whole DataTable, so other pending changes in that
            // table are written too.
            ZendaliaApplication.Repository.session.ApplyUpdates(Row.Table);
        }

        private void UpdateRow(DataRow Table, Guid Oid)
        {
            var Columns = ZendaliaApplication.Session.GetRecords("SELECT * FROM [Columns] WHERE [Table]=@Param1", Table["Oid"]);

            string Stmnt = string.Empty;
            string Record = string.Empty;
            // Numbering starts at 2 because @Param1 is the Oid in the WHERE clause.
            int Param = 2;

            List<object> Values = new List<object>();
            Values.Add(Oid);

            foreach (DataRow col in Columns.Rows)
            {
                var Column = col["Name"].ToString();

                if (!ZendaliaApplication.Variables.ContainsKey(Column)) { continue; }

                var v = ZendaliaApplication.GetValue(Column);
                if (v == null) { continue;  }

                if (v is DataRow)
                {
                    var R = (DataRow)v;
                    Values.Add(R["Oid"]);
                }
                else
                {
                    Values.Add(v);
                }

                if (string.IsNullOrEmpty(Stmnt))
                {
                    Stmnt = string.Format("SET [{0}]=@Param{1}", Column, Param++);
                }
                else
                {
                    Stmnt = string.Format("{0},[{1}]=@Param{2}", Stmnt, Column, Param++);
                }
            }

            // ISACTIVE is appended last, so its parameter number follows all the column
            // parameters.
            var IsActive = "ISACTIVE";
            var v1 = ZendaliaApplication.GetValue(IsActive);
            if (v1 != null)
            {
                if (string.IsNullOrEmpty(Stmnt))
                {
                    Stmnt = string.Format("SET [{0}]=@Param{1}", IsActive, Param++);
                }
                else
                {
                    Stmnt = string.Format("{0},[{1}]=@Param{2}", Stmnt, IsActive, Param++);
                }

                Values.Add(Convert.ToInt32(v1));
            }

            // The WHERE clause binds @Param1, the first value in the list, to the Oid passed in.
            var stmt = string.Format("UPDATE [{0}] {1} WHERE [Oid]=@Param1", Table["Name"], Stmnt, Record);
            ZendaliaApplication.Repository.session.ExecSQL(stmt, Values.ToArray());
        }
    }
}

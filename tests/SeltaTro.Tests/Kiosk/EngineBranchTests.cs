/*
 * Runs one scripted set of sequences through either prompt engine and checks the variables each
 * one leaves behind. Steps are built as flat column/value arrays by Step, Math and Assign, and
 * KioskApp inserts them with StepIds of 10, 20, 30 and so on, in order. Both engines run MAIN on
 * the shared UI thread until TARGET's dialog appears. There the variables are copied and the
 * dialog is dismissed. A second run, of ABORT, checks that a value saved before Abort persists and
 * one after it does not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SeltaTro.Template.Application;
using SeltaTro.Template.Code;
using zendalia.Panels;
using Xunit;

namespace SeltaTro.Tests.Kiosk
{
    /// <summary>
    /// The same steps through both engines: Sequence (modal prompts) and MacroRunner (the main
    /// screen's panels).
    /// </summary>
    public class EngineBranchTests
    {
        /// <summary>
        /// Puts the Action column first, followed by the caller's pairs; KioskApp.Sequence then
        /// adds the Sequence and StepId columns in front.
        /// </summary>
        static object[] Step(int action, params object[] pairs)
        {
            return new object[] { "Action", action }.Concat(pairs).ToArray();
        }

        /// <summary>
        /// The left operand goes in DisplayMember, the right in ValueMember, and the result in
        /// Variable; for example, Add with A = 7 and 3 gives SUM = 10.
        /// </summary>
        static object[] Math(int action, string left, string right, string variable)
        {
            return Step(action, "DisplayMember", left, "ValueMember", right, "Variable", variable);
        }

        static object[] Assign(string variable, string value)
        {
            return Step(Actions.Assign, "Variable", variable, "Value", value);
        }

        [Theory]
        [InlineData("Sequence")]
        [InlineData("MacroRunner")]
        public void MathCompareGosubGotoGotoLineAndAbortTakeTheirBranches(string engine)
        {
            using (var app = new KioskApp())
            {
                // Each branch target gets its own sequence, and only its Oid (index 0) is kept;
                // the step Oids are not needed.
                Guid yes = app.Sequence("YES", Assign("BIG", "YES"))[0];
                Guid no = app.Sequence("NO", Assign("SMALL", "NO"))[0];
                // PASTRETURN must stay unset: Return has to end SUB and go back to the caller
                // before the third step runs.
                Guid sub = app.Sequence("SUB", Assign("SUBRAN", "1"), Step(Actions.Return), Assign("PASTRETURN", "1"))[0];
                Guid target = app.Sequence("TARGET", Assign("JUMPED", "1"), Step(Actions.Dialog, "Caption", "DONE"))[0];
                // GotoLine "40" jumps to StepId 40, which is the Add step, so SKIPPED is never
                // assigned. Round 3.14159 to 2 places gives 3.14; Divide gives 7 / 2 = 3.5. BIG
                // and SMALL are both expected, so the two Compares must take different branches.
                // Goto leaves MAIN for good, so AFTERGOTO stays unset.
                Guid main = app.Sequence("MAIN",
                    Assign("A", "7"),
                    Step(Actions.GotoLine, "Value", "40"),
                    Assign("SKIPPED", "1"),
                    Math(Actions.Add, "A", "3", "SUM"),
                    Math(Actions.Subtract, "A", "3", "DIFF"),
                    Math(Actions.Multiply, "A", "3", "PRODUCT"),
                    Math(Actions.Divide, "A", "2", "QUOTIENT"),
                    Math(Actions.Min, "A", "3", "MIN"),
                    Math(Actions.Max, "A", "3", "MAX"),
                    Math(Actions.Round, "3.14159", "2", "ROUND"),
                    Math(Actions.Abs, "-4", null, "ABS"),
                    Step(Actions.Compare, "Variable", "SUM", "ValueMember", "5", "Value", "3", "OnSuccess", yes, "OnFail", no),
                    Step(Actions.Compare, "Variable", "SUM", "ValueMember", "A", "Value", "1", "OnSuccess", yes, "OnFail", no),
                    Step(Actions.Gosub, "OnSuccess", sub),
                    Step(Actions.Goto, "OnSuccess", target),
                    Assign("AFTERGOTO", "1"))[0];
                Guid abort = app.Sequence("ABORT",
                    Assign("X", "1"), Step(Actions.Save, "Variable", "X"),
                    Step(Actions.Abort),
                    Assign("Y", "1"), Step(Actions.Save, "Variable", "Y"))[0];

                ucMacroRunner runner = null;
                // When runner is null, the Sequence engine runs; the main form, and with it the
                // runner, only exists for the MacroRunner case.
                var form = engine == "MacroRunner" ? KioskApp.Start(out runner) : null;
                try
                {
                    // Each run stops on TARGET's dialog, where the variables are read.
                    Dictionary<string, object> seen = null;
                    Ui.Run(() =>
                    {
                        ZendaliaApplication.ClearVariables();
                        if (runner == null)
                        {
                            // The answer is registered before Execute because the modal dialog
                            // blocks Execute. The copy is taken while TARGET's dialog is showing,
                            // and then OK is pressed. This engine is expected to end with EAbort.
                            Ui.Answer(d => { seen = new Dictionary<string, object>(ZendaliaApplication.Variables); Panels.Press(d.Controls[0], "OK"); });
                            Assert.Throws<EAbort>(() => new Sequence().Execute(main));
                        }
                        else
                        {
                            // ExecuteMacro returns while TARGET's message box is still in front,
                            // so the variables can be read directly. An empty MacroStack shows
                            // that the Gosub's Return popped its frame and that Goto did not push
                            // one.
                            runner.Runner.ExecuteMacro(main);
                            seen = new Dictionary<string, object>(ZendaliaApplication.Variables);
                            Assert.Equal("TARGET", runner.Runner.Current.Name);
                            Assert.Empty(runner.Runner.MacroStack);
                            Panels.Press(Panels.Front<ucMessageBox>(runner), "OK");
                        }
                    });
                    // Assigned values stay strings ("7", "YES"), while every math result is a
                    // double.
                    var expected = new Dictionary<string, object>
                    {
                        { "A", "7" }, { "SUM", 10.0 }, { "DIFF", 4.0 }, { "PRODUCT", 21.0 }, { "QUOTIENT", 3.5 }, { "MIN", 3.0 },
                        { "MAX", 7.0 }, { "ROUND", 3.14 }, { "ABS", 4.0 }, { "BIG", "YES" }, { "SMALL", "NO" }, { "SUBRAN", "1" }, { "JUMPED", "1" },
                    };
                    // Both sides are sorted by key so that the comparison does not depend on
                    // dictionary order.
                    Assert.Equal(expected.OrderBy(p => p.Key), seen.OrderBy(p => p.Key));

                    // The variables are not cleared here; this run is checked only through saved
                    // values.
                    Ui.Run(() =>
                    {
                        if (runner == null)
                            Assert.Throws<EAbort>(() => new Sequence().Execute(abort));
                        else
                            runner.Runner.ExecuteMacro(abort);
                    });
                    Assert.Equal("1", ZendaliaApplication.LoadValue("X"));
                    // Y stays unsaved because Abort stops ABORT before its last two steps.
                    Assert.Null(ZendaliaApplication.LoadValue("Y"));
                }
                finally
                {
                    // Only the MacroRunner case opened a form, so only it has one to close.
                    if (form != null)
                        KioskApp.Close(form);
                }
            }
        }
    }
}

/*
 * Runs the kiosk end to end. Each test uses a KioskApp fixture to set up the configuration:
 * tables, columns, step sequences, items, and menu or admin entries. It then starts the UI, drives
 * its panels through the Ui and Panels helpers, and asserts on variables and on which panel is in
 * front. The first test walks a menu sequence step by step, then starts it again and cancels it
 * with Escape. The second runs a macro directly and reads the saved row back. The third runs an
 * admin item and answers its prompts in order with Ui.Answer.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SeltaTro.Forms;
using SeltaTro.Template.Application;
using SeltaTro.Template.Code;
using zendalia.Panels;
using Xunit;

namespace SeltaTro.Tests.Kiosk
{
    public class KioskStartTests
    {
        [Fact]
        public void AMenuItemRunsItsStepsOnTheRunnersPanelsAndEscapeGoesBackToTheMenu()
        {
            using (var app = new KioskApp())
            {
                Guid trucks = app.Insert("Tables", "Name", "TRUCKS", "DisplayField", "PLATE");
                app.Insert("Columns", "Table", trucks, "Name", "PLATE", "DataType", 0, "MaxLength", 20);
                // Sequence returns the new sequence's id at index 0 and each step's id after it,
                // so index 0 here is the HEAVY sequence itself, used below as a Compare branch
                // target.
                Guid heavy = app.Sequence("HEAVY", new object[] { "Action", Actions.Assign, "Value", "HEAVY", "Variable", "LOAD" })[0];
                Guid light = app.Sequence("LIGHT", new object[] { "Action", Actions.Assign, "Value", "LIGHT", "Variable", "LOAD" })[0];
                // weigh[1] to weigh[7] are the seven steps in the order given, so weigh[6] is the
                // Dialog step and weigh[7] the Confirm step.
                Guid[] weigh = app.Sequence("WEIGH",
                    new object[] { "Action", Actions.Assign, "Value", "HELLO", "Variable", "FRONT_LABEL" },
                    new object[] { "Action", Actions.NumericKeyboard, "Caption", "WEIGHT", "Variable", "WEIGHT" },
                    new object[] { "Action", Actions.Gallery, "Caption", "TRUCK", "Variable", "TRUCK", "Table", trucks, "DisplayMember", "PLATE" },
                    new object[] { "Action", Actions.Picklist, "Caption", "TRAILER", "Variable", "TRAILER", "Table", trucks, "DisplayMember", "PLATE" },
                    new object[] { "Action", Actions.Compare, "Variable", "WEIGHT", "ValueMember", "1000", "Value", "3", "OnSuccess", heavy, "OnFail", light },
                    new object[] { "Action", Actions.Dialog, "Caption", "TICKET", "Value", "@FRONT_LABEL @LOAD", "Variable", "CHOICE" },
                    new object[] { "Action", Actions.Confirm });
                // These items become the Dialog's buttons, and pressing PRINT stores its Value P
                // in CHOICE, which the confirmation shows as CHOICE=P.
                app.Insert("Items", "Step", weigh[6], "Index", 1, "Caption", "PRINT", "Value", "P");
                app.Insert("Items", "Step", weigh[6], "Index", 2, "Caption", "SKIP", "Value", "S");
                // The Confirm step lists these variables in this order, so TRAILER is left out of
                // the confirmation rows.
                string[] confirmed = { "WEIGHT", "TRUCK", "LOAD", "CHOICE" };
                for (int i = 0; i < confirmed.Length; i++)
                    app.Insert("Items", "Step", weigh[7], "Index", i, "Caption", confirmed[i]);
                byte[] icon;
                // Encodes a 4 by 4 PNG in memory to use as the tile icon, and the width of 4 is
                // checked once the menu is up.
                using (var bitmap = new Bitmap(4, 4))
                using (var png = new MemoryStream())
                {
                    bitmap.Save(png, ImageFormat.Png);
                    icon = png.ToArray();
                }
                app.Insert("Menu", "Caption", "Weigh", "Sequence", weigh[0], "Index", 1, "IsEnabled", true, "Icon", icon);
                // A disabled item, so the menu assertion expects only the Weigh tile.
                app.Insert("Menu", "Caption", "Hidden", "Sequence", light, "Index", 2, "IsEnabled", false);

                ucMacroRunner runner;
                // Start hands back both the form and, through the out parameter, the runner whose
                // panels the test drives.
                var form = KioskApp.Start(out runner);
                try
                {
                    // The result of Ui.Until is asserted true, so the test fails if the menu never
                    // shows exactly the enabled tile.
                    Assert.True(Ui.Until(() => KioskApp.Menu(runner).SequenceEqual(new[] { "Weigh" })));
                    // The tile's icon is still whole once the start has finished.
                    Ui.Run(() => Assert.Equal(4, Panels.Find<SeltaTro.Controls.GalleryControl>(runner).Items[0].Image.Width));
                    // The user table exists once the application has started.
                    foreach (string plate in new[] { "AB123", "CD456" })
                        app.Insert("TRUCKS", "IsActive", true, "PLATE", plate);

                    // Picking the tile runs the opening Assign step at once, so FRONT_LABEL is set
                    // before any input.
                    Ui.Run(() => Panels.Pick(Panels.Front<ucReMain>(runner), "Weigh"));
                    Assert.Equal("HELLO", KioskApp.Variable("FRONT_LABEL"));
                    Ui.Run(() =>
                    {
                        var keypad = Panels.Front<ucKeyboard>(runner);
                        Assert.Equal("WEIGHT", keypad.Caption);
                        Panels.Type(keypad, "1500");
                    });
                    // The typed text 1500 is stored as the number 1500.0, which is what the
                    // Compare step reads.
                    Assert.Equal(1500.0, KioskApp.Variable("WEIGHT"));
                    Ui.Run(() =>
                    {
                        var gallery = Panels.Front<ucGallery>(runner);
                        // The gallery lists the TRUCKS rows by PLATE in the order they were
                        // inserted.
                        Assert.Equal(new[] { "AB123", "CD456" }, Panels.Find<SeltaTro.Controls.GalleryControl>(gallery).Items.Select(i => i.Caption));
                        Panels.Pick(gallery, "CD456");
                    });
                    Ui.Run(() =>
                    {
                        var list = Panels.Front<ucList>(runner);
                        Panels.Find<ListBox>(list).SelectedIndex = 0;
                        Panels.Press(list, "OK");
                    });
                    // The picklist stores the selected DataRow rather than its text, hence the
                    // cast before reading PLATE.
                    Assert.Equal("AB123", ((DataRow)KioskApp.Variable("TRAILER"))["PLATE"]);
                    Assert.Equal("HEAVY", KioskApp.Variable("LOAD"));
                    Ui.Run(() =>
                    {
                        var message = Panels.Front<ucMessageBox>(runner);
                        // Each @name in the Dialog's Value is replaced by that variable, so
                        // "@FRONT_LABEL @LOAD" becomes "HELLO HEAVY".
                        Assert.Equal("HELLO HEAVY", message.Text);
                        Panels.Press(message, "PRINT");
                    });
                    Ui.Run(() =>
                    {
                        var confirmation = Panels.Front<ucConfirmation>(runner);
                        Assert.Equal(new[] { "WEIGHT=1500", "TRUCK=CD456", "LOAD=HEAVY", "CHOICE=P" },
                            confirmation.DataSource.Rows.Cast<DataRow>().Select(r => r["Caption"] + "=" + r["Value"]));
                        Panels.Press(confirmation, "OK");
                        // After OK the menu is back in front, no step is current, and every
                        // variable has been cleared.
                        Assert.IsType<ucReMain>(runner.Controls[0]);
                        Assert.Null(runner.Runner.Current);
                        Assert.Empty(ZendaliaApplication.Variables);
                    });

                    // Keys typed on the form reach the keypad; Escape cancels the run.
                    Ui.Run(() =>
                    {
                        Panels.Pick(Panels.Front<ucReMain>(runner), "Weigh");
                        // OnKeyDown is not public, so reflection finds it and invokes it on the
                        // started form to simulate key presses.
                        var keyDown = typeof(Aurora.Form1).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic);
                        // The new run has already passed its Assign step, so the keypad is in
                        // front and receives the digit.
                        keyDown.Invoke(form, new object[] { new KeyEventArgs(Keys.D4) });
                        Assert.Equal("4", Panels.Front<ucKeyboard>(runner).Entry);
                        keyDown.Invoke(form, new object[] { new KeyEventArgs(Keys.Escape) });
                        Assert.IsType<ucReMain>(runner.Controls[0]);
                        Assert.Null(runner.Runner.Current);
                    });
                }
                finally
                {
                    // Closing in finally keeps a failed assertion from leaving the form open.
                    KioskApp.Close(form);
                }
            }
        }

        [Fact]
        public void AMenuMacroSavesTheTimeIntoItsTableAndTheTableReadsBack()
        {
            using (var app = new KioskApp())
            {
                Guid loads = app.Insert("Tables", "Name", "LOADS", "DisplayField", "WHEN");
                app.Insert("Columns", "Table", loads, "Name", "WHEN", "DataType", 5, "MaxLength", 0);
                // The sequence is tied to LOADS, and the test expects one run to add one row there
                // built from its variables.
                Guid save = app.Insert("Sequences", "Name", "SAVE", "Table", loads);
                app.Insert("Steps", "Sequence", save, "StepId", 10, "Action", Actions.Assign, "Value", "[NOW]", "Variable", "WHEN");

                ucMacroRunner runner;
                var form = KioskApp.Start(out runner);
                try
                {
                    // The date is saved as its text, which holds whole seconds.
                    DateTime before = DateTime.Now.AddSeconds(-1);
                    Ui.Run(() => runner.Runner.ExecuteMacro(save));
                    // Single fails unless exactly one row was saved.
                    DataRow row = ZendaliaApplication.Session.GetAllRecords("LOADS").Rows.Cast<DataRow>().Single();
                    Assert.InRange((DateTime)row["WHEN"], before, DateTime.Now);
                }
                finally
                {
                    KioskApp.Close(form);
                }
            }
        }

        [Fact]
        public void AnAdminItemRunsItsSequenceWithModalPrompts()
        {
            using (var app = new KioskApp())
            {
                // count[0] is the sequence, and count[1] to count[3] are the entry, message and
                // confirm steps.
                Guid[] count = app.Sequence("COUNT",
                    new object[] { "Action", Actions.ManualEntry, "Caption", "COUNT", "Variable", "COUNT" },
                    new object[] { "Action", Actions.Message, "Caption", "COUNTED", "Value", "Counted @COUNT", "Variable", "CHOICE" },
                    new object[] { "Action", Actions.Confirm, "Caption", "SURE?" });
                app.Insert("Items", "Step", count[2], "Index", 1, "Caption", "AGAIN", "Value", "A");
                app.Insert("Items", "Step", count[2], "Index", 2, "Caption", "DONE", "Value", "D");
                app.Insert("Items", "Step", count[3], "Index", 1, "Caption", "COUNT");
                app.Insert("AdminItems", "Name", "Count", "Group", "Stock", "Macro", count[0], "Mode", 2);

                // These are filled inside the prompt handlers and checked only after Ui.Run
                // returns.
                string message = null, confirmation = null;
                Ui.Run(() =>
                {
                    using (var admin = new AdminDialog())
                    {
                        // The handlers answer the prompts in the order the sequence raises them:
                        // keypad, message, then confirmation.
                        Ui.Answer(
                            d => Panels.Type(Panels.Front<ucKeyboard>(d), "7"),
                            d => { message = Panels.Front<ucMessageBox>(d).Text; Panels.Press(d.Controls[0], "DONE"); },
                            d =>
                            {
                                var entries = Panels.Front<ucConfirmation>(d);
                                confirmation = entries.Caption + ": " + string.Join(",", entries.DataSource.Rows.Cast<DataRow>().Select(r => r["Caption"] + "=" + r["Value"]));
                                Panels.Press(entries, "OK");
                            });
                        // BeginInvoke queues the pick, so it runs from the message loop once the
                        // dialog is visible. The dialog is then closed so ShowSettings can return.
                        admin.VisibleChanged += (s, e) =>
                        {
                            if (admin.Visible)
                                admin.BeginInvoke((MethodInvoker)(() => { Panels.Pick(admin, "Count"); admin.Close(); }));
                        };
                        admin.ShowSettings(AdminGroup.Technician);
                    }
                });

                Assert.Equal("Counted 7", message);
                Assert.Equal("SURE?: COUNT=7", confirmation);
                // The manual entry 7 is stored as the number 7.0, while the message shows it as
                // "Counted 7".
                Assert.Equal(7.0, KioskApp.Variable("COUNT"));
                Assert.Equal("D", KioskApp.Variable("CHOICE"));
            }
        }
    }
}

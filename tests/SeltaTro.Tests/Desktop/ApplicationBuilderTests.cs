/*
 * Builds a small application file, opens it in the ApplicationBuilder form and edits macro steps
 * through its controls. It then reopens the file with a separate Session to check what was saved.
 * The constructor inserts Main (a Gosub step and a Compare step) and Second (one Assign step). It
 * then stops and closes the application, so the builder loads it from the file.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aurora.Desktop;
using SeltaTro.Data;
using SeltaTro.Template.Admin;
using SeltaTro.Template.Application;
using SeltaTro.Template.Code;
using SeltaTro.Utility;
using Xunit;

namespace SeltaTro.Tests.Desktop
{
	public class ApplicationBuilderTests : IDisposable
	{
		private readonly string name = "BuilderTest " + Guid.NewGuid().ToString("N");
		private readonly Guid main = Guid.NewGuid(), second = Guid.NewGuid(), gosub = Guid.NewGuid(), compare = Guid.NewGuid();

		public ApplicationBuilderTests()
		{
			LocalSettings.FileName = Path.Combine(Path.GetTempPath(), name + ".config");
			AppPicker.StartApplication = name;
			LocalSettings.WriteString("Database", "Catalog", name + ".sdf");
			// The application file the kiosk creates, with two macros.
			ZendaliaApplication.StartApplication(name);
			Session session = ZendaliaApplication.Session;
			session.ExecSQL("INSERT INTO [Sequences]([Oid],[Name]) VALUES(@Param1,@Param2)", main, "Main");
			session.ExecSQL("INSERT INTO [Sequences]([Oid],[Name]) VALUES(@Param1,@Param2)", second, "Second");
			string step = "INSERT INTO [Steps]([Oid],[Sequence],[StepId],[Action],[ValueMember]) VALUES(@Param1,@Param2,@Param3,@Param4,@Param5)";
			session.ExecSQL(step, gosub, main, 1, Actions.Gosub, null);
			session.ExecSQL(step, compare, main, 2, Actions.Compare, "5");
			session.ExecSQL(step, Guid.NewGuid(), second, 1, Actions.Assign, null);
			ZendaliaApplication.StopApplicatiion();
			ZendaliaApplication.CloseApplication();
		}

		public void Dispose()
		{
			// The constructor already closed the application, so only its files and the settings
			// file remain to delete.
			ZendaliaApplication.DeleteApplication(name);
			File.Delete(LocalSettings.FileName);
		}

		[Fact]
		public void EditsAGosubTargetAndTheBranchesOfACompareStep()
		{
			using (ApplicationBuilder builder = new ApplicationBuilder())
			{
				// As AppManager's "new builder" branch does.
				builder.LoadApplication(name);
				builder.Show();
				// Lets the form finish showing and fill its lists before they are read.
				Application.DoEvents();
				ListBox macros = builder.Controls.OfType<ListBox>().Single();
				MacroStepEditor editor = builder.Controls.OfType<MacroStepEditor>().Single();
				DataGridView grid = editor.Controls.OfType<DataGridView>().Single();
				Assert.Equal(new[] { "Main", "Second" }, macros.Items.Cast<DataRowView>().Select(r => (string)r["Name"]));
				// Main is selected first, so the step grid lists its two steps by action name.
				Assert.Equal(new[] { "Gosub", "Compare" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].FormattedValue as string));

				grid.CurrentCell = grid.Rows[0].Cells[0];
				// Choosing Second as the Gosub target is later found in that step's OnSuccess
				// column.
				editor.Controls.Find("GosubEditorControl", true).Single().Controls.OfType<ComboBox>().Single().Text = "Second";

				grid.CurrentCell = grid.Rows[1].Cells[0];
				Control branches = editor.Controls.Find("CompareEditorControl", true).Single();
				foreach (string button in new[] { "On True", "On False" })
				{
					branches.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
					MacroEditor branch = builder.OwnedForms.OfType<MacroEditor>().Single();
					// Each branch button opens an owned MacroEditor for a new branch macro, titled
					// after the macro, the step and the branch.
					Assert.Equal(string.Format("Macro Main Step 2 {0}", button == "On True" ? "On Success" : "On Fail"), branch.Text);
					((Button)branch.Controls.Find("btnAdd", true).Single()).PerformClick();
					// Closed and disposed before the next button, so OwnedForms.Single finds only
					// the new editor.
					branch.Close();
					branch.Dispose();
				}

				macros.SelectedIndex = 1;
				// Selecting Second in the list loads its steps into the editor.
				Assert.Equal(Actions.Assign, Convert.ToInt32(editor.Steps.Rows[0]["Action"]));
				builder.Close();
			}

			// A new Session on the application file shows what the builder wrote before it closed.
			using (Session session = new Session { Provider = Session.Providers.SQLCe, Catalog = Path.Combine(ZendaliaApplication.ApplicationFolder, name + ".sdf") })
			{
				Assert.Equal(second, session.FindRecord("Steps", "Oid", gosub)["OnSuccess"]);
				DataRow row = session.FindRecord("Steps", "Oid", compare);
				foreach (string branch in new[] { "OnSuccess", "OnFail" })
				{
					// Each branch points to its own sequence, which holds exactly one step,
					// numbered 1, the one btnAdd added.
					DataRow step = session.GetRecords("SELECT * FROM [Steps] WHERE [Sequence]=@Param1", row[branch]).Rows.Cast<DataRow>().Single();
					Assert.Equal(1, Convert.ToInt32(step["StepId"]));
				}
				Assert.NotEqual(row["OnSuccess"], row["OnFail"]);
			}
		}
	}
}

/*
 * Starts a uniquely named application before each test and deletes it afterwards. The tests check
 * that starting builds the application database, that the repository hands out per-name ids, and
 * that a report exports as CSV. xUnit makes a new class instance per test, so every test gets its
 * own application and settings file.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using SeltaTro.Template.Admin;
using SeltaTro.Template.Application;
using SeltaTro.Template.Reports;
using SeltaTro.Utility;
using Xunit;

namespace SeltaTro.Tests.Data
{
	public class RepositoryTests : IDisposable
	{
		private readonly string name = "DataTest " + Guid.NewGuid().ToString("N");

		public RepositoryTests()
		{
			LocalSettings.FileName = Path.Combine(Path.GetTempPath(), name + ".config");
			// As AppPicker does when it switches applications.
			AppPicker.StartApplication = name;
			LocalSettings.WriteString("Database", "Catalog", name + ".sdf");
			ZendaliaApplication.StartApplication(name);
		}

		public void Dispose()
		{
			ZendaliaApplication.StopApplicatiion();
			ZendaliaApplication.CloseApplication();
			ZendaliaApplication.DeleteApplication(name);
			File.Delete(LocalSettings.FileName);
		}

		[Fact]
		public void StartCreatesTheDefinitionTablesAndTheRepositoryInTheApplicationFile()
		{
			string file = Path.Combine(ZendaliaApplication.ApplicationFolder, name + ".sdf");
			Assert.True(File.Exists(file));
			// The loop asserts nothing itself; it passes only if GetAllRecords succeeds for every
			// listed table.
			foreach (string table in new[] { "Menu", "Sequences", "Steps", "Items", "Tables", "Columns", "Templates", "Reports",
				"Schedule", "AdminItems", "Setpoints", "Ports", "Scales", "Transmits", "Interpreters" })
				ZendaliaApplication.Session.GetAllRecords(table);
			Assert.Equal(file, ZendaliaApplication.Repository.session.Catalog);
			Assert.NotNull(ZendaliaApplication.Session.GetAllRecords("Sequences").Columns["Number"]);
			Assert.NotNull(ZendaliaApplication.Session.GetAllRecords("Schedule").Columns["Enabled"]);
		}

		[Fact]
		public void GetNextIdCountsPerName()
		{
			var repository = ZendaliaApplication.Repository;
			// Counters start at 1 for each name: Ticket gives 1 then 2, while Load starts its own
			// count at 1. SetNextId sets the value the next call returns.
			Assert.Equal(1, repository.GetNextId("Ticket"));
			Assert.Equal(2, repository.GetNextId("Ticket"));
			Assert.Equal(1, repository.GetNextId("Load"));
			repository.SetNextId("Ticket", 10);
			Assert.Equal(10, repository.GetNextId("Ticket"));
		}

		[Fact]
		public void ReportExportWritesHeaderAndQuotedRows()
		{
			var session = ZendaliaApplication.Repository.session;
			Guid oid = Guid.NewGuid(), report = Guid.NewGuid();
			session.ExecSQL("INSERT INTO [Variables] ([Oid],[Name],[Value]) VALUES (@Param1,@Param2,@Param3)", oid, "Plate", "A,\"1\"");
			session.ExecSQL("INSERT INTO [Reports] ([Oid],[Name],[SQL]) VALUES (@Param1,@Param2,@Param3)", report, "Vars", "SELECT [Name],[Value],[Oid] FROM [Variables]");

			using (MemoryStream stream = new MemoryStream())
			{
				Exporter.SilentExport(ZendaliaApplication.Session.FindRecord("Reports", "Oid", report), stream);
				// The value holds a comma and quotes, so it is wrapped in quotes with each inner
				// quote doubled. Lines end in CRLF, and the exact match also shows no byte-order
				// mark precedes the header.
				Assert.Equal(string.Format("Name,Value,Oid\r\nPlate,\"A,\"\"1\"\"\",{0}\r\n", oid), Encoding.UTF8.GetString(stream.ToArray()));
			}
		}
	}
}

/*
 * Runs a SQL CE Session against a fresh catalog in a per-test folder. The tests cover schema
 * creation and extension, typed round trips through parameterised SQL, DataTable updates, keyed
 * lookups and error handling. The constructor opens the session with KeepOpen and applies the base
 * schema. Dispose closes it and removes the folder, so each test starts from empty tables.
 */
using System;
using System.Data;
using System.IO;
using SeltaTro.Data;
using Xunit;

namespace SeltaTro.Tests.Data
{
	/// <summary>
	/// Used only as a parameter value, to show that an enum is stored as its number.
	/// </summary>
	public enum Mode { User, Technician }

	public class SessionTests : IDisposable
	{
		// Named like the kiosk's ExternFolder on Mono: a space and a backslash in one folder name.
		private readonly string folder = Path.Combine(Path.GetTempPath(), "data tests\\" + Guid.NewGuid().ToString("N"));
		private readonly Session session;

		public SessionTests()
		{
			Directory.CreateDirectory(folder);
			session = new Session();
			session.Provider = Session.Providers.SQLCe;
			session.Catalog = Path.Combine(folder, "Test.sdf");
			session.KeepOpen = true;
			session.Open();
			session.CreateUpdateSchema(Schema(false));
		}

		public void Dispose()
		{
			session.Dispose();
			Directory.Delete(folder, true);
		}

		// Shaped like ZendaliaApplication.CreateApplicationSchema: Guid key Oid, sized and long text.
		private static DataSet Schema(bool withNote)
		{
			DataSet schema = new DataSet();
			DataTable t = schema.Tables.Add("Items");
			t.PrimaryKey = new[] { t.Columns.Add("Oid", typeof(Guid)) };
			t.Columns.Add("Name", typeof(string)).MaxLength = 50;
			// A MaxLength of -1 leaves Value unsized, unlike the 50-character Name.
			t.Columns.Add("Value", typeof(string)).MaxLength = -1;
			t.Columns.Add("Step", typeof(Guid));
			t.Columns.Add("Index", typeof(int));
			t.Columns.Add("Weight", typeof(double));
			t.Columns.Add("Time", typeof(DateTime));
			t.Columns.Add("Icon", typeof(byte[]));
			// This default is what a row inserted without Ignore reads back.
			t.Columns.Add("Ignore", typeof(bool)).DefaultValue = false;
			if (withNote)
				t.Columns.Add("Note", typeof(string)).MaxLength = 100;
			DataTable s = schema.Tables.Add("Sequences");
			s.PrimaryKey = new[] { s.Columns.Add("Oid", typeof(Guid)) };
			s.Columns.Add("Name", typeof(string)).MaxLength = 50;
			return schema;
		}

		[Fact]
		public void SchemaCreatesTheFileAndTablesAndASecondCallAddsNewColumns()
		{
			Assert.True(File.Exists(session.Catalog));
			DataTable items = session.GetAllRecords("Items");
			Assert.Equal(typeof(byte[]), items.Columns["Icon"].DataType);
			Assert.Null(items.Columns["Note"]);

			// Applying the schema again with Note must add that column to the existing Items
			// table.
			session.CreateUpdateSchema(Schema(true));

			Assert.Equal(typeof(string), session.GetAllRecords("Items").Columns["Note"].DataType);
			Assert.Empty(session.GetAllRecords("Sequences").Rows);
		}

		[Fact]
		public void ExecSQLRowsComeBackTyped()
		{
			Guid oid = Guid.NewGuid(), step = Guid.NewGuid();
			DateTime time = new DateTime(2024, 5, 6, 7, 8, 9);
			// @Param1 to @Param8 bind the following arguments in order, and the null argument is
			// stored as a database null.
			session.ExecSQL("INSERT INTO [Items] ([Oid],[Name],[Step],[Index],[Weight],[Time],[Icon],[Value]) VALUES (@Param1,@Param2,@Param3,@Param4,@Param5,@Param6,@Param7,@Param8)",
				oid, "a,b", step, Mode.Technician, 12.5, time, new byte[] { 1, 2 }, null);

			// Mode.Technician is 1, the value the row was inserted with, so the filter matches it.
			DataTable t = session.GetRecords("SELECT * FROM [Items] WHERE [Index]=@Param1", Mode.Technician);

			Assert.Equal("Items", t.TableName);
			Assert.Equal("Oid", t.PrimaryKey[0].ColumnName);
			DataRow r = (DataRow)Assert.Single(t.Rows);
			Assert.Equal(oid, (Guid)r["Oid"]);
			Assert.Equal(step, (Guid)r["Step"]);
			Assert.Equal(1, (int)r["Index"]);
			Assert.Equal(12.5, (double)r["Weight"]);
			Assert.Equal(time, (DateTime)r["Time"]);
			Assert.Equal(new byte[] { 1, 2 }, (byte[])r["Icon"]);
			// Ignore was not in the INSERT, yet it must read as false rather than null.
			Assert.False((bool)r["Ignore"]);
			Assert.True(r.IsNull("Value"));
		}

		[Fact]
		public void ApplyUpdatesWritesAddedChangedAndDeletedRows()
		{
			DataTable t = session.GetAllRecords("Items");
			Guid a = Guid.NewGuid(), b = Guid.NewGuid();
			t.Rows.Add(a, "a");
			t.Rows.Add(b, "b");
			// The second ApplyUpdates must send an update and a delete rather than re-insert both
			// rows, which the single remaining row confirms.
			session.ApplyUpdates(t);
			t.Rows.Find(a)["Name"] = "changed";
			t.Rows.Find(a)["Ignore"] = true;
			t.Rows.Find(b).Delete();
			session.ApplyUpdates(t);

			DataRow r = (DataRow)Assert.Single(session.GetAllRecords("Items").Rows);
			Assert.Equal("changed", r["Name"]);
			Assert.True((bool)r["Ignore"]);
		}

		[Fact]
		public void FindRecordMatchesKeysConvertedToTheColumnTypes()
		{
			Guid step = Guid.NewGuid();
			session.ExecSQL("INSERT INTO [Items] ([Oid],[Name],[Step]) VALUES (@Param1,@Param2,@Param3)", Guid.NewGuid(), "x", step);
			session.ExecSQL("INSERT INTO [Items] ([Oid],[Name],[Step]) VALUES (@Param1,@Param2,@Param3)", Guid.NewGuid(), "y", step);

			// Key columns are separated by ';' and matched to the values in order. The Guid passed
			// as a string is converted to the Step column's type.
			DataRow r = session.FindRecord("Items", "Step;Name", step.ToString(), "y");

			Assert.Equal("y", r["Name"]);
			Assert.Equal("Items", r.Table.TableName);
			// A key with no match gives null rather than an exception.
			Assert.Null(session.FindRecord("Items", "Step;Name", step, "z"));
			Assert.Null(session.FindRecord("Items", "Oid", Guid.NewGuid()));
		}

		[Fact]
		public void BadSqlAndTheRemoteProviderRaiseErrorsAndTheSessionGoesOn()
		{
			Assert.ThrowsAny<Exception>(() => session.ExecSQL("INSERT INTO [Missing] ([Oid]) VALUES (@Param1)", Guid.NewGuid()));
			Assert.ThrowsAny<Exception>(() => session.GetRecords("SELEC * FROM [Items]"));
			// After both failures the session still answers queries.
			Assert.Empty(session.GetAllRecords("Items").Rows);

			Session remote = new Session();
			remote.Provider = Session.Providers.Remote;
			// A Remote provider fails at Open with a NotSupportedException whose message names it.
			Assert.Contains("Remote", Assert.Throws<NotSupportedException>(() => remote.Open()).Message);
		}
	}
}

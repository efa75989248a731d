using System;
using System.Data;
using System.IO;

using SeltaTro.Data;
using SeltaTro.DataControls;
using SeltaTro.Template.Admin;
using SeltaTro.Template.Application;
using SeltaTro.Utility;

namespace SeltaTro.Template.Data
{
	/// <summary>
	/// The application's data tables and counters, reached through the Database settings. A SQL CE
	/// catalog is a file in the application folder, by default the application's own file.
	/// </summary>
	public class Repository
	{
		/// <summary>The open connection, or null before Open and after Close.</summary>
		public Session session;

		public void Open()
		{
			Close();
			Session s = new Session();
			s.Provider = DbSettings.Provider;
			s.Catalog = LocalSettings.ReadString("Database", "Catalog", Path.ChangeExtension(AppPicker.StartApplication, ".sdf"));
			if (s.Provider == Session.Providers.SQLCe)
				s.Catalog = Path.Combine(ZendaliaApplication.ApplicationFolder, s.Catalog);
			s.DataSource = DbSettings.DataSource;
			s.Port = DbSettings.Port;
			s.UserID = DbSettings.UserID;
			s.Password = DbSettings.Password;
			s.KeepOpen = true;
			s.Open();
			session = s;
		}

		public void Close()
		{
			if (session == null)
				return;
			session.Close();
			session.Dispose();
			session = null;
		}

		/// <summary>
		/// Hands out the next number of the counter Name, kept in Sequences.Number; a new counter
		/// starts at 1.
		/// </summary>
		public int GetNextId(string Name)
		{
			lock (this)
			{
				DataRow r = session.FindRecord("Sequences", "Name", Name);
				int id = (r == null || r.IsNull("Number")) ? 1 : Convert.ToInt32(r["Number"]);
				SetNextId(Name, id + 1);
				return id;
			}
		}

		/// <summary>Sets the number that GetNextId hands out next.</summary>
		public void SetNextId(string Name, int Value)
		{
			lock (this)
			{
				DataRow r = session.FindRecord("Sequences", "Name", Name);
				if (r == null)
					session.ExecSQL("INSERT INTO [Sequences] ([Oid],[Name],[Number]) VALUES (@Param1,@Param2,@Param3)", Guid.NewGuid(), Name, Value);
				else
					session.ExecSQL("UPDATE [Sequences] SET [Number]=@Param1 WHERE [Oid]=@Param2", Value, r["Oid"]);
			}
		}
	}
}

// Stand-in for SQL Server Compact's SqlCeEngine (System.Data.SqlServerCe): creates the database file,
// an SQLite file made by Mono.Data.Sqlite.
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeEngine : IDisposable
	{
		private readonly string connectionString;

		public SqlCeEngine(string connectionString)
		{
			this.connectionString = connectionString;
		}

		/// <summary>Creates the file named by Data Source; like SQL CE, fails if it exists.</summary>
		public void CreateDatabase()
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = this.connectionString;
			string file = (string)builder["Data Source"];
			if (File.Exists(file))
				throw new IOException(string.Format("The database file already exists: {0}", file));
			SqliteConnection.CreateFile(file);
		}

		public void Dispose()
		{
		}
	}
}

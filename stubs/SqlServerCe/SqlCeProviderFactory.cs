// Stand-in for SQL Server Compact's ADO.NET provider (System.Data.SqlServerCe), which exists only on Windows.
// Its connections, commands, parameters, data adapters and command builders are Mono.Data.Sqlite's.
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeProviderFactory : DbProviderFactory
	{
		public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

		/// <summary>
		/// SQL CE turns date text written into a DATETIME column into that date; SQLite keeps the text, and
		/// Mono.Data.Sqlite reads it back only in its ISO 8601 forms (its one list of them, a private field).
		/// The current culture's general date forms, a date's ToString text, are added to that list.
		/// </summary>
		static SqlCeProviderFactory()
		{
			FieldInfo formats = typeof(SqliteConvert).GetField("_datetimeFormats", BindingFlags.NonPublic | BindingFlags.Static);
			formats.SetValue(null, ((string[])formats.GetValue(null)).Concat(CultureInfo.CurrentCulture.DateTimeFormat.GetAllDateTimePatterns('G')).ToArray());
		}

		public override DbConnection CreateConnection()
		{
			return new SqliteConnection();
		}

		public override DbDataAdapter CreateDataAdapter()
		{
			return new SqliteDataAdapter();
		}

		public override DbCommandBuilder CreateCommandBuilder()
		{
			return new SqliteCommandBuilder();
		}
	}
}

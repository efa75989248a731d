// Stand-in for SQL Server Compact's ADO.NET provider (System.Data.SqlServerCe), which exists only on Windows.
// Its connections, commands, parameters, data adapters and command builders are Mono.Data.Sqlite's.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeProviderFactory : DbProviderFactory
	{
		public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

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

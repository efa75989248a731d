using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SeltaTro.Data
{
	/// <summary>
	/// Database connection of an application: a SQL CE file, a SQL Server database or a remote
	/// server. Parameters are bound positionally as @Param1..@ParamN. Worker threads use it too, so
	/// every call runs under the session's lock.
	/// </summary>
	public class Session : Component
	{
		public enum Providers
		{
			SQL,
			SQLCe = 1,
			Remote
		}

		private readonly object sync = new object();
		private DbConnection connection;

		public Session()
		{
		}

		public Session(IContainer container)
		{
			container.Add(this);
		}

		public Providers Provider { get; set; }

		/// <summary>The database file (SQL CE) or the database name (SQL Server).</summary>
		public string Catalog { get; set; }

		/// <summary>The server (SQL Server) or host (Remote).</summary>
		public string DataSource { get; set; }

		public string Password { get; set; }

		public int Port { get; set; }

		public string UserID { get; set; }

		/// <summary>When false, each call opens the connection and closes it again.</summary>
		public bool KeepOpen { get; set; }

		/// <summary>Set by designers; nothing reads it.</summary>
		public object Dictionary { get; set; }

		private DbProviderFactory Factory
		{
			get
			{
				switch (this.Provider)
				{
					case Providers.SQL:
						return SqlClientFactory.Instance;
					case Providers.SQLCe:
						return SqlCeProviderFactory.Instance;
					default:
						throw new NotSupportedException(string.Format("The {0} provider is not available: no protocol for a remote database server is known.", this.Provider));
				}
			}
		}

		private string ConnectionString
		{
			get
			{
				if (this.Provider == Providers.SQL)
				{
					SqlConnectionStringBuilder sql = new SqlConnectionStringBuilder();
					sql.DataSource = this.Port > 0 ? string.Format("{0},{1}", this.DataSource, this.Port) : (this.DataSource ?? string.Empty);
					sql.InitialCatalog = this.Catalog ?? string.Empty;
					sql.UserID = this.UserID ?? string.Empty;
					sql.Password = this.Password ?? string.Empty;
					return sql.ConnectionString;
				}
				DbConnectionStringBuilder ce = new DbConnectionStringBuilder();
				ce["Data Source"] = this.Catalog;
				if (!string.IsNullOrEmpty(this.Password))
					ce["Password"] = this.Password;
				return ce.ConnectionString;
			}
		}

		/// <summary>
		/// Opens the connection. A missing SQL CE file is created first.
		/// </summary>
		public void Open()
		{
			lock (this.sync)
			{
				if (this.connection != null && this.connection.State == ConnectionState.Open)
					return;
				DbProviderFactory factory = this.Factory;
				string connectionString = this.ConnectionString;
				if (this.Provider == Providers.SQLCe && !File.Exists(this.Catalog))
				{
					using (SqlCeEngine engine = new SqlCeEngine(connectionString))
						engine.CreateDatabase();
				}
				if (this.connection == null)
				{
					this.connection = factory.CreateConnection();
					this.connection.ConnectionString = connectionString;
				}
				this.connection.Open();
			}
		}

		public void Close()
		{
			lock (this.sync)
			{
				if (this.connection != null)
				{
					this.connection.Dispose();
					this.connection = null;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				this.Close();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Runs a SELECT. The result is named after the table in its FROM clause and keyed by Oid,
		/// so ApplyUpdates can write it back.
		/// </summary>
		public DataTable GetRecords(string sql, params object[] args)
		{
			return this.Run(delegate
			{
				DataTable table = new DataTable(TableName(sql));
				using (DbCommand command = this.CreateCommand(sql, args))
				using (DbDataAdapter adapter = this.Factory.CreateDataAdapter())
				{
					adapter.SelectCommand = command;
					adapter.Fill(table);
				}
				DataColumn oid = table.Columns["Oid"];
				if (oid != null)
					table.PrimaryKey = new DataColumn[] { oid };
				return table;
			});
		}

		public DataTable GetAllRecords(string table)
		{
			return this.GetRecords(string.Format("SELECT * FROM [{0}]", table));
		}

		/// <summary>
		/// Finds the first row whose key columns ("Oid", or a list such as "Table;Name") hold the
		/// keys, or null. Keys are converted to the columns' types, so a Guid given as text matches.
		/// </summary>
		public DataRow FindRecord(string table, string keyColumns, params object[] keys)
		{
			lock (this.sync)
			{
				DataTable shape = this.GetRecords(string.Format("SELECT * FROM [{0}] WHERE 1=0", table));
				string[] columns = keyColumns.Split(';');
				object[] values = new object[columns.Length];
				StringBuilder sql = new StringBuilder(string.Format("SELECT * FROM [{0}] WHERE ", table));
				for (int i = 0; i < columns.Length; i++)
				{
					if (i > 0)
						sql.Append(" AND ");
					sql.AppendFormat("[{0}]=@Param{1}", columns[i], i + 1);
					DataColumn column = shape.Columns[columns[i]];
					values[i] = column == null ? keys[i] : KeyValue(keys[i], column.DataType);
				}
				DataTable found = this.GetRecords(sql.ToString(), values);
				return found.Rows.Count > 0 ? found.Rows[0] : null;
			}
		}

		public void ExecSQL(string sql, params object[] args)
		{
			this.Run(delegate
			{
				using (DbCommand command = this.CreateCommand(sql, args))
					return command.ExecuteNonQuery();
			});
		}

		/// <summary>
		/// Writes the added, changed and deleted rows of a table back to the table it is named
		/// after, keyed by its primary key (Oid).
		/// </summary>
		public void ApplyUpdates(DataTable table)
		{
			this.Run(delegate
			{
				using (DbCommand select = this.CreateCommand(string.Format("SELECT * FROM [{0}]", table.TableName), null))
				using (DbDataAdapter adapter = this.Factory.CreateDataAdapter())
				using (DbCommandBuilder builder = this.Factory.CreateCommandBuilder())
				{
					adapter.SelectCommand = select;
					builder.DataAdapter = adapter;
					builder.ConflictOption = ConflictOption.OverwriteChanges;
					return adapter.Update(table);
				}
			});
		}

		/// <summary>
		/// Creates the tables of the schema that the database lacks and adds the columns that its
		/// tables lack, with the SQL CE types of the columns' data types.
		/// </summary>
		public void CreateUpdateSchema(DataSet schema)
		{
			this.Run(delegate
			{
				DataTable existing = this.connection.GetSchema("Columns");
				foreach (DataTable table in schema.Tables)
				{
					DataRow[] found = existing.Select(string.Format("TABLE_NAME='{0}'", table.TableName.Replace("'", "''")));
					if (found.Length == 0)
					{
						StringBuilder sql = new StringBuilder(string.Format("CREATE TABLE [{0}] (", table.TableName));
						foreach (DataColumn column in table.Columns)
							sql.AppendFormat("{0}, ", ColumnDefinition(column));
						if (table.PrimaryKey.Length > 0)
							sql.AppendFormat("PRIMARY KEY ([{0}]), ", string.Join("],[", Array.ConvertAll(table.PrimaryKey, c => c.ColumnName)));
						sql.Length -= 2;
						sql.Append(")");
						this.Execute(sql.ToString());
						continue;
					}
					foreach (DataColumn column in table.Columns)
					{
						if (Array.Find(found, r => string.Equals(r["COLUMN_NAME"].ToString(), column.ColumnName, StringComparison.OrdinalIgnoreCase)) == null)
							this.Execute(string.Format("ALTER TABLE [{0}] ADD {1}", table.TableName, ColumnDefinition(column)));
					}
				}
				return 0;
			});
		}

		private T Run<T>(Func<T> action)
		{
			lock (this.sync)
			{
				this.Open();
				try
				{
					return action();
				}
				finally
				{
					if (!this.KeepOpen)
						this.Close();
				}
			}
		}

		private void Execute(string sql)
		{
			using (DbCommand command = this.CreateCommand(sql, null))
				command.ExecuteNonQuery();
		}

		private DbCommand CreateCommand(string sql, object[] args)
		{
			DbCommand command = this.connection.CreateCommand();
			command.CommandText = sql;
			if (args != null)
			{
				for (int i = 0; i < args.Length; i++)
				{
					DbParameter parameter = command.CreateParameter();
					parameter.ParameterName = string.Format("@Param{0}", i + 1);
					if (args[i] == null)
						parameter.Value = DBNull.Value;
					else if (args[i] is Enum)
						parameter.Value = Convert.ToInt32(args[i]);
					else
						parameter.Value = args[i];
					command.Parameters.Add(parameter);
				}
			}
			return command;
		}

		private static string TableName(string sql)
		{
			Match m = Regex.Match(sql, @"\bFROM\s+\[?([^\]\s,;()]+)", RegexOptions.IgnoreCase);
			return m.Success ? m.Groups[1].Value : string.Empty;
		}

		private static object KeyValue(object key, Type type)
		{
			if (key == null || key == DBNull.Value || type.IsInstanceOfType(key))
				return key;
			if (type == typeof(Guid))
				return new Guid(key.ToString());
			if (type == typeof(string))
				return key.ToString();
			return Convert.ChangeType(key, type, CultureInfo.InvariantCulture);
		}

		private static string ColumnDefinition(DataColumn column)
		{
			string type;
			if (column.DataType == typeof(Guid))
				type = "UNIQUEIDENTIFIER";
			else if (column.DataType == typeof(string))
				type = column.MaxLength > 0 && column.MaxLength <= 4000 ? string.Format("NVARCHAR({0})", column.MaxLength) : "NTEXT";
			else if (column.DataType == typeof(bool))
				type = "BIT";
			else if (column.DataType == typeof(int))
				type = "INT";
			else if (column.DataType == typeof(double))
				type = "FLOAT";
			else if (column.DataType == typeof(DateTime))
				type = "DATETIME";
			else if (column.DataType == typeof(byte[]))
				type = "IMAGE";
			else
				throw new NotSupportedException(string.Format("Column [{0}] has type {1}, which has no database type.", column.ColumnName, column.DataType));
			if (column.DefaultValue is bool)
				return string.Format("[{0}] {1} DEFAULT {2}", column.ColumnName, type, (bool)column.DefaultValue ? 1 : 0);
			return string.Format("[{0}] {1}", column.ColumnName, type);
		}
	}
}

/*
 * Only DataTable export works here. The file overload resolves and checks the path, creates or
 * truncates the file, and hands its stream to the stream overload. That overload writes UTF-8
 * without a byte-order mark through WriteLine and leaves the caller's stream open. The list
 * overloads and both import overloads throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;

namespace SeltaTro.Data
{
	/// <summary>
	/// Writes a table as comma-separated values: a header of the column names when IncludeHeader,
	/// then one line a row. Values holding a comma, quote or line break are quoted.
	/// </summary>
	public class CSVExport : BaseExport
	{
		public override bool ExportData(DataTable table, Stream stream)
		{
			// The last argument, true, keeps the stream open when the writer is disposed, and
			// disposing flushes the 1024-character buffer into it.
			using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false), 1024, true))
			{
				List<string> fields = new List<string>();
				if (this.IncludeHeader)
				{
					foreach (DataColumn column in table.Columns)
						fields.Add(column.ColumnName);
					WriteLine(writer, fields);
				}
				foreach (DataRow row in table.Rows)
				{
					// Reading ItemArray of a deleted row throws, so deleted rows are left out of
					// the output.
					if (row.RowState == DataRowState.Deleted)
						continue;
					fields.Clear();
					foreach (object value in row.ItemArray)
						fields.Add(Convert.ToString(value, CultureInfo.InvariantCulture));
					WriteLine(writer, fields);
				}
			}
			return true;
		}

		public override bool ExportData(DataTable table, string filename)
		{
			filename = this.CheckFilePath(filename);
			// When ValidateDestination returns false, this returns false before any file is
			// created.
			if (!this.ValidateDestination(filename))
				return false;
			using (FileStream stream = new FileStream(filename, FileMode.Create))
				return this.ExportData(table, stream);
		}

		public override bool ExportData<T>(List<T> data, Stream stream)
		{
			throw new NotSupportedException("CSV export of object lists is not supported.");
		}

		public override bool ExportData<T>(List<T> data, string filename)
		{
			throw new NotSupportedException("CSV export of object lists is not supported.");
		}

		public override bool ImportData<T>(Session session, Stream stream)
		{
			throw new NotSupportedException("CSV import is not supported.");
		}

		public override bool ImportData<T>(Session session, string filename)
		{
			throw new NotSupportedException("CSV import is not supported.");
		}

		private static void WriteLine(TextWriter writer, List<string> fields)
		{
			for (int i = 0; i < fields.Count; i++)
			{
				if (i > 0)
					writer.Write(',');
				string field = fields[i];
				// A field that needs quoting is wrapped in quotes and its quotes are doubled: a"b
				// becomes "a""b", and x,y becomes "x,y".
				if (field.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0)
					field = "\"" + field.Replace("\"", "\"\"") + "\"";
				writer.Write(field);
			}
			// Every line ends in CR LF, on any platform.
			writer.Write("\r\n");
		}
	}
}

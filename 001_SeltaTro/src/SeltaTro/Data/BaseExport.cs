/*
 * Abstract base for classes that export lists of objects or DataTables to files or streams and
 * import them back through a Session. Subclasses implement the six abstract methods, and the base
 * supplies reflection helpers. GetColumns builds a sorted column list from VisibleInExport and
 * ExportList attributes on public instance properties. GetImportKeys reads key property names from
 * an ImportKey attribute on the type, and FindObject matches items by those keys through
 * GetProperty. GetProperty and SetProperty turn TimeSpan values into seconds as a double and back.
 * CheckFilePath and ValidateDestination resolve and check a target path.
 */
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SeltaTro.Template.Forms;
using SeltaTro.Garvevo;

namespace SeltaTro.Data
{
	public abstract class BaseExport : IDisposable
	{
		#region ***** Destructors *****
		/// <summary>
		/// Set by Dispose(bool); once true, Dispose() skips the call, so repeated disposal does
		/// nothing.
		/// </summary>
		private bool disposed;

		public abstract bool ExportData<T>(List<T> data, string filename);
		public abstract bool ExportData<T>(List<T> data, Stream stream);
		public abstract bool ExportData(DataTable table, string filename);
		public abstract bool ExportData(DataTable table, Stream stream);
		public abstract bool ImportData<T>(Session session, Stream stream);
		public abstract bool ImportData<T>(Session session, string filename);

		public void Dispose()
		{
			if (!this.disposed)
			{
				this.Dispose(true);
			}
		}

		/// <summary>
		/// An override that does not call this base leaves the flag unset, so Dispose() would run
		/// it again.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			this.disposed = true;
		}
		#endregion

		protected List<ExportColumn> Columns
		{
			get;
			set;
		}

		private bool _IncludeHeader = true;
		public bool IncludeHeader
		{
			get
			{
				return this._IncludeHeader;
			}
			set
			{
				this._IncludeHeader = value;
			}
		}

		/// <summary>
		/// Searches a list of ExportColumn objects for the specified column.
		/// </summary>
		/// <param name="columns">The ExportColumn list to search.</param>
		/// <param name="ColumnName">The name of the column.</param>
		/// <returns>An index corresponding to the ExportColumn object or -1 if no such ExportColumn object was found.</returns>
		protected int ColumnIndex(List<ExportColumn> columns, string ColumnName)
		{
			// Uses exact, case-sensitive string equality; with duplicate captions the first match
			// wins.
			for (var n = 0; n < columns.Count; n++)
			{
				if (columns[n].Caption == ColumnName)
					return n;
			}
			return -1;
		}

		protected int GetMaxColumnIndex(List<ExportColumn> columns)
		{
			// Starts at -1 so an empty list returns -1; for indexes 2, -1 and 5 the result is 5.
			var maxIndex = -1; 
			foreach (var column in columns)
			{
				if (column.ColumnIndex > maxIndex)
					maxIndex = column.ColumnIndex;
			}
			return maxIndex;
		}

		protected string[] GetImportKeys<T>()
		{
			// Looks up ImportKey including inherited attributes; null means the type declares no
			// keys, which FindObject treats as no match.
			var attr = typeof(T).GetCustomAttributes(typeof(ImportKey), true).FirstOrDefault() as ImportKey;
			if (attr == null)
				return null;
			return attr.Keys;
		}
		protected List<ExportColumn> GetColumns<T>()
		{
			var props = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public);
			var lst = new List<ExportColumn>();
			foreach (var pi in props)
			{
				// A property with both attributes yields two columns, one from each block.
				if (Attribute.IsDefined(pi, typeof(VisibleInExport)))
				{
					var attributes = pi.GetCustomAttributes(typeof(VisibleInExport), true);
					if (attributes != null && attributes.Length > 0)
					{
						var col = new ExportColumn();
						var attr = (VisibleInExport)attributes[0];
						// An empty caption falls back to the property name, e.g. a property Weight
						// becomes column "Weight".
						if (string.IsNullOrEmpty(attr.Caption))
							col.Caption = pi.Name;
						else
							col.Caption = attr.Caption;

						col.ColumnIndex = attr.ColumnIndex;
						col.DataFormat = attr.DataFormat;
						col.pi = pi;
						lst.Add(col);
					}
				}
				if (Attribute.IsDefined(pi, typeof(ExportList)))
				{
					var attributes = pi.GetCustomAttributes(typeof(ExportList), true);
					if (attributes != null && attributes.Length > 0)
					{
						var col = new ExportColumn();
						var attr = (ExportList)attributes[0];
						col.Caption = attr.DisplayMember;
						// Index -1 sorts these columns before any VisibleInExport column with a
						// non-negative index.
						col.ColumnIndex = -1;
						col.DataFormat = attr.DisplayFormat;
						col.pi = pi;
						col.ValueMember = attr.ValueMember;
						lst.Add(col);
					}
				}
			}
			// LINQ orderby is stable, so columns with equal indexes keep the order in which they
			// were added.
			return new List<ExportColumn>(from p in lst
										  orderby p.ColumnIndex
										  select p);
		}

		/// <summary>
		/// Only bare filenames are redirected: "data.csv" goes to the USB drive if it exists, else
		/// "\Storage Card\data.csv", else ExternFolder; a path with a directory is returned
		/// unchanged.
		/// </summary>
		protected string CheckFilePath(string filename)
		{
			var ret = filename;
			// check to see if there's a directory involved in the path or if it just a plain filename
			if (string.IsNullOrEmpty((Path.GetDirectoryName(filename))))
			{
				if (Directory.Exists(ScaleManager.USBDrive))
				{	// USB Drive
					ret = Path.Combine(ScaleManager.USBDrive, ret);
				}
				else if (Directory.Exists("\\Storage Card"))
				{	// Storage card
					ret = Path.Combine("\\Storage Card\\", ret);
				}
				else
				{	// Guess
					ret = Path.Combine(ScaleManager.ExternFolder, ret);
				}
			}
			return ret;
		}

		protected T FindObject<T>(List<T> items, string [] KeyColumns, params object [] keys)
		{
			// Keys are matched by position against KeyColumns, so keys needs at least as many
			// entries; an empty KeyColumns array matches nothing.
			if (items == null || items.Count < 1 || KeyColumns == null || keys == null)
				return default(T);
			foreach (var item in items)
			{
				var match = KeyColumns.Length > 0;
				for (int i = 0; i < KeyColumns.Length; i++)
					if (!object.Equals(GetProperty(item, KeyColumns[i]), keys[i]))
						match = false;
				if (match)
					return item;
			}
			return default(T);
		}

		protected virtual object GetProperty(object item, string Name)
		{
			if (item == null)
				return null;
			var pi = item.GetType().GetProperty(Name);
			if (pi == null)
				return null;
			// A TimeSpan of 1:30 is returned as 90.0, the form FindObject and SetProperty expect.
			if (pi.PropertyType == typeof(TimeSpan))
				return ((TimeSpan)pi.GetValue(item, null)).TotalSeconds;
			return pi.GetValue(item, null);
		}

		protected virtual void SetProperty(object item, string name, object value)
		{
			if (item == null)
				return;
			var pi = item.GetType().GetProperty(name);
			if (pi != null)
			{
				if (pi.PropertyType == typeof(TimeSpan))
				{
					// Only a double is converted, e.g. 90.0 becomes 1 minute 30 seconds; any other
					// value goes straight to SetValue.
					if (value is double)
					{
						pi.SetValue(item, TimeSpan.FromSeconds((double)value), null);
						return;
					}
				}
				pi.SetValue(item, value, null);
			}
		}

		protected bool ValidateDestination(string filename)
		{
			var path = Path.GetDirectoryName(filename);
			// Any answer other than "Cancel" retries the check, so the loop ends only when the
			// directory appears or the user cancels.
			while (!Directory.Exists(path))
			{
				const string sCaption = "Not Found";
				const string sMessage = "The specified path could not be found. If you just inserted the USB Flash Drive or SD card please wait a moment and try again.";
				var result = frmDialog.Instance.ShowMessage(sCaption, sMessage, new[] { "OK", "Cancel" });
				if (result == "Cancel")
					return false;
			}

			return true;
		}
	}
}

using System;
using System.Reflection;

namespace SeltaTro.Data
{
	/// <summary>
	/// One column of an export, built by BaseExport.GetColumns from a property's export attribute.
	/// </summary>
	public class ExportColumn
	{
		public string Caption;
		public int ColumnIndex;
		public string DataFormat;
		public PropertyInfo pi;
		public string ValueMember;
	}

	/// <summary>Exports a property as a column, at ColumnIndex, under Caption (default: its name).</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class VisibleInExport : Attribute
	{
		public string Caption { get; set; }
		public int ColumnIndex { get; set; }
		public string DataFormat { get; set; }
	}

	/// <summary>Exports a property that holds a list entry: DisplayMember is shown, ValueMember is its value.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ExportList : Attribute
	{
		public string DisplayMember { get; set; }
		public string DisplayFormat { get; set; }
		public string ValueMember { get; set; }
	}

	/// <summary>The properties that identify an imported record.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ImportKey : Attribute
	{
		public ImportKey(params string[] Keys)
		{
			this.Keys = Keys;
		}

		public string[] Keys { get; private set; }
	}
}

using System;
using System.Data;
using System.Reflection;

namespace SeltaTro.Data
{
	/// <summary>
	/// Record object of a session. A new object gets AfterConstruction; one made from a row takes
	/// the row's values into the properties of the same names.
	/// </summary>
	public class SimpleObject
	{
		public SimpleObject(Session Session)
		{
			this.Session = Session;
			this.AfterConstruction();
		}

		public SimpleObject(Session Session, DataRow row)
		{
			this.Session = Session;
			foreach (PropertyInfo pi in this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				if (pi.CanWrite && row.Table.Columns.Contains(pi.Name) && !row.IsNull(pi.Name))
					pi.SetValue(this, row[pi.Name], null);
			}
		}

		public Session Session { get; private set; }

		public virtual void AfterConstruction()
		{
		}
	}

	/// <summary>Marks the property that holds a record's key.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class PrimaryKey : Attribute
	{
	}
}

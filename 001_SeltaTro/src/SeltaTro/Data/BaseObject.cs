using System;
using System.Data;
using SeltaTro;

namespace SeltaTro.Data
{
	/// <summary>
	/// Record base that adds a Guid primary key to SimpleObject.
	/// </summary>
	public class BaseObject : SimpleObject
	{
		public BaseObject(Session Session)
			: base(Session)
		{
		}

		public BaseObject(Session Session, DataRow row)
			: base(Session, row)
		{
		}

		/// <summary>
		/// Whenever a new object is constructed the AfterConstruction method is automatically called.
		/// A new OID is generated for this record.
		/// </summary>
		public override void AfterConstruction()
		{
			// The base logic runs first. A fresh Guid is then assigned so every newly constructed
			// record has its own primary key.
			base.AfterConstruction();
			this.Oid = Guid.NewGuid();
		}

		private Guid m_Oid;
		[PrimaryKey]
		public Guid Oid
		{
			get
			{
				return this.m_Oid;
			}
			set
			{
				this.m_Oid = value;
			}
		}
	}
}

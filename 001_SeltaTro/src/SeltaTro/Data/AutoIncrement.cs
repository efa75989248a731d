/*
 * Property attribute holding an integer seed and step, both 1 unless the two-argument constructor
 * or the setters supply other values.
 */
using System;

namespace SeltaTro.Data
{
	[AttributeUsage(AttributeTargets.Property)]
	public class AutoIncrement : Attribute
	{
		public AutoIncrement()
		{
		}

		public AutoIncrement(int seed, int step)
		{
			this._Seed = seed;
			this._Step = step;
		}

		private int _Seed = 1;
		public int Seed
		{
			get
			{
				return this._Seed;
			}
			set
			{
				this._Seed = value;
			}
		}

		private int _Step = 1;
		public int Step
		{
			get
			{
				return this._Step;
			}
			set
			{
				this._Step = value;
			}
		}
	}
}

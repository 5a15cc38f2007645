/*
 * Holds a name, a VallaraDomain and an index, fixed at construction and exposed only through
 * read-only properties.
 */
using System;

namespace Valdera.Kernel.Meta
{
	public sealed class VallaraCacheParameter
	{
		private readonly string _name;
		private readonly VallaraDomain _domain;
		private readonly int _index;

		/// <summary>
		/// Stores the arguments as given, without checks on null or negative values.
		/// </summary>
		public VallaraCacheParameter(string name, VallaraDomain domain, int index)
		{
			_name = name;
			_domain = domain;
			_index = index;
		}

		public string Name { get { return _name; } }

		public VallaraDomain Domain { get { return _domain; } }

		public int Index { get { return _index; } }
	}
}

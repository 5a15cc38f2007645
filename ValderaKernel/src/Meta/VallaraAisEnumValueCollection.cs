/*
 * Presents a kernel collection of enum values as a non-generic ICollection whose elements are
 * VallaraAisEnumValue wrappers. A new wrapper is created for each element on every enumeration or
 * copy. Count comes straight from the wrapped collection.
 */
using System;
using System.Collections;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// The values of a kernel enum domain, read as shared meta model enum values.
	/// </summary>
	internal class VallaraAisEnumValueCollection : ICollection
	{
		private readonly VallaraSharedMeta _metaModel;
		private readonly VallaraCollection _values;

		internal VallaraAisEnumValueCollection(VallaraSharedMeta metaModel, VallaraCollection values)
		{
			_metaModel = metaModel;
			_values = values;
		}

		public int Count
		{
			get { return _values.Count; }
		}

		public object SyncRoot
		{
			get { return this; }
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		/// <summary>
		/// Fills the array from index onward, one slot per element. An array too short to hold
		/// Count elements from index makes SetValue throw, and so does an element that is not a
		/// VallaraEnum, in the foreach cast.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			foreach (VallaraEnum value in _values)
				array.SetValue(new VallaraAisEnumValue(value), index++);
		}

		public IEnumerator GetEnumerator()
		{
			foreach (VallaraEnum value in _values)
				yield return new VallaraAisEnumValue(value);
		}
	}
}

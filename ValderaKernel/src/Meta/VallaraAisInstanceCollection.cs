/*
 * Presents a kernel collection as a non-generic ICollection whose elements are wrapped through the
 * meta model's mapping of the collection's element domain. When that mapping is a
 * VallaraAisDomain, its WrapValue is applied to each element; otherwise elements pass through
 * unchanged.
 */
using System;
using System.Collections;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// A kernel collection of instances, read as shared meta model instances.
	/// </summary>
	internal class VallaraAisInstanceCollection : ICollection
	{
		private readonly VallaraSharedMeta _metaModel;
		private readonly VallaraCollection _collection;

		internal VallaraAisInstanceCollection(VallaraSharedMeta metaModel, VallaraCollection collection)
		{
			_metaModel = metaModel;
			_collection = collection;
		}

		internal VallaraCollection Wrapped
		{
			get { return _collection; }
		}

		private object _wrap(object element)
		{
			// The domain is mapped again for every element, so each wrap uses the mapping current
			// at that moment. The as cast gives null for any other kind of mapping, which leaves
			// the element as it is.
			VallaraAisDomain domain = _metaModel.MapDomain(_collection.ElementDomain) as VallaraAisDomain;
			return domain == null ? element : domain.WrapValue(element);
		}

		public int Count
		{
			get { return _collection.Count; }
		}

		public object SyncRoot
		{
			get { return this; }
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public void CopyTo(Array array, int index)
		{
			foreach (object element in _collection)
				array.SetValue(_wrap(element), index++);
		}

		public IEnumerator GetEnumerator()
		{
			foreach (object element in _collection)
				yield return _wrap(element);
		}
	}
}

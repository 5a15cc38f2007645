using System;
using System.Collections;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Collections
{
	/// <summary>
	/// A VallaraOrderedMap (a.k.a 'Hybrid') has maintains the natural order of its entries
	/// that is as entered. Interface includes the map interface and an index based getter
	/// which allows fore iteration without going through an enumerator.
	/// </summary>
	public sealed class VallaraOrderedMap : VallaraMap, IEnumerable	{
		//~~~ nested classes
		public new sealed class Builder : VallaraMap.Builder, IEnumerable {
			public object this[int index] {
				get {
					// Only the upper bound is checked; a negative index goes straight to the
					// vector.
					if (index >= _vector.Count) {
						throw new VallaraException("item index is invalid in VallaraOrderedMap: " +
														"value=" + index +
														"  max=" + _vector.Count);
					}
					return _vector[index];
				}
			}

			public void Remove(string key) {
				// The vector is searched by value, so when values are duplicated an equal value at
				// another position may be removed instead.
				Unalias();
				_vector.Remove(Lookup(key));
				base.Remove(key);
			}

			public VallaraArrayList GetVector() {return _vector;}
			//~~~ constructors
			/// <summary>
			/// Creates a Builder for OrderedMaps.
			/// </summary>
			/// <param name="domain">the domain for the OrderedMap type this builder will construct</param>
			public Builder(VallaraMap.Domain domain)
				: base(domain) {
				// Shares the builder's sync root so the vector and hashtable lock on the same
				// object.
				_vector = new VallaraArrayList(this.SyncRoot);
			}

			/// <summary>
			/// Create a SyncroRoot Builder for OrderedMaps.
			/// </summary>
			/// <param name="domain"></param>
			/// <param name="syncRoot">Either a handle on a barrier used to synchronize between operations
			///	on this builder, or, if null or omitted, the object itself will be the syncRoot</param>
			public Builder(VallaraMap.Domain domain, object syncRoot)
				: base(domain, syncRoot) {
				_vector = new VallaraArrayList(syncRoot);
			}

			//~~~ methods
			/// <summary>
			/// Remove the value stored using the given key. Return previously related 
			/// value. Store the given value with the given key.  
			/// Return the value which was replaced (potentially null).
			/// If no value was initially associated with the key, this method
			/// behaves like an <CODE>StoreValue()</CODE> operation.
			/// </summary>
			/// <param name="key">key for the value to store</param>
			/// <param name="val">value to store, or null to remove an existing value</param>
			public override object Replace(object key, object val) {
				Unalias();
				// The base call already unaliases the hashtable; the override's own Unalias also
				// clones the vector, and it must run first.
				object existingVal = base.Replace(key, val);
				if (existingVal != null) {
					// A replaced key's old value is removed and the new one appended, so a rewrite
					// moves the entry to the end.
					_vector.Remove(existingVal);
				}
				// Null values are added to the vector as null, while the hashtable holds the
				// sentinel.
				_vector.Add(val);
				return existingVal;
			}

			public override object ReplaceSorted(object key, object val) {
				Unalias();
				object existingVal = base.ReplaceSorted(key, val);
				if (existingVal != null) {
					_vector.Remove(existingVal);
				}
				// Inserts at the sorted position instead of appending.
				_vector.AddSorted(val);
				return existingVal;
			}

			protected internal override void Unalias() {
				if (_aliased) {
					// The base clears the flag too; the flag is checked here first so the vector
					// is cloned in the same pass.
					base.Unalias();
					_vector = (VallaraArrayList)_vector.Clone();
					_aliased = false;
				}
			}

			public override VallaraMap Snapshot {
				get {
					_aliased = true;
					// Hashtable and vector are shared with the new map and both become read-only
					// there.
					return new VallaraOrderedMap(_domain, _hash, _vector);
				}
			}

			public override void Clear() {
				Unalias();
				_vector.Clear();
				base.Clear();
			}

			public override IEnumerator GetEnumerator() {
				// Enumerates values in insertion order; use GetMapEnumerator for the underlying
				// hashtable entries.
				return _vector.GetEnumerator();
			}

			public IEnumerator GetMapEnumerator() {
				return base.GetEnumerator();
			}

			//~~~ variables

			private VallaraArrayList _vector;
		}

		/// <summary>
		/// Domains for lists are serializable, so that they are capable to come "by
		/// copy" with remote messages.
		/// </summary>
		[Serializable()]
		public new class Domain : VallaraMap.Domain {
			//~~~ constructors

			public Domain(string key, VallaraDomain keyDomain, VallaraDomain valueDomain, bool isBuilder)
				: base(key, keyDomain, valueDomain, isBuilder) {
			}

			//~~~ methods

			public override VallaraMap.Builder NewBuilder() {
				return new Builder(this);
			}
		}

		//~~~ constructors
		public VallaraOrderedMap(VallaraMap.Domain domain, VallaraHashtable hash, VallaraArrayList vector)
			: base(domain, hash) {
			_vector = vector;
			_vector.SetReadOnly();
		}

		//~~~ methods

		// Make VallaraOrderedMaps as an index based indefinitely long vector - read only

		public object this[int index] {
			get {
				// Only the upper bound is checked; a negative index goes straight to the vector.
				if (index >= _vector.Count) {
					throw new VallaraException("item index is invalid in VallaraOrderedMap: " +
													"value=" + index +
													"  max=" + _vector.Count);
				}
				return _vector[index];
			}
		}

		public IEnumerator GetEnumerator() {
			return _vector.GetEnumerator();
		}

		public static void Main(string[] args) {
			// String x String
			VallaraMap.Domain domain = MakeDomain(VallaraString.DefaultDomain, VallaraString.DefaultDomain, true);

			// test builder for ordered enums
			Builder builder = new Builder(domain);
			// Keys are added out of order; the index loops print them in this insertion order.
			builder.Add("script2", "value script2");
			builder.Add("script4", "value script4");
			builder.Add("script1", "value script1");
			builder.Add("script5", "value script5");
			builder.Add("script3", "value script3");
			builder.Add("script7", "value script7");
			builder.Add("script9", "value script9");
			
			// display contents of map built
			for(int i = 0; i < builder.Count; i ++) Console.WriteLine("i:"+i + "  ==> "+ builder[i]);

			// snapshot builder map as map for later 
			VallaraOrderedMap map = (VallaraOrderedMap) builder.Snapshot;
			
			// display contents of snapshot map built
			
			for(int i = 0; i < map.Count; i ++) Console.WriteLine("i:"+i + "  ==> "+ map[i]);

			// look for specific entries
			string res = (string) map.Lookup("script7");

			Console.WriteLine("result:" + res);
		}
		//~~~ variables
		private readonly VallaraArrayList _vector;
	}
}

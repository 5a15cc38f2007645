using System;
using System.Collections;
using System.Text;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Collections
{

	/// <summary>
	/// Immutable keyed map over a hashtable that the constructor marks read-only; it is normally
	/// produced by Builder.Snapshot, which shares the builder's storage instead of copying it.
	/// </summary>
	public class VallaraMap : VallaraValue
	{
		//~~~ nested classes

		/// <summary>
        /// Builder for a Map.  Builder is <i>not</i> frozen.  Builders 
        /// provide too capabilities: functional manipulation of the 
        /// underlying collection via Add() and Remove() methods, and
        /// synchronized writability via the SyncRoot property.
        /// Builders are lightweight.
		/// </summary>
		public class Builder : VallaraObject, IEnumerable {
			//~~~ constructors
			/// <summary>
			/// Constructs a Builder of a given <see cref="Domain"/>.
			/// </summary>
			public Builder(Domain domain) {
				_domain = domain;
				// Each builder owns its storage until Snapshot hands it to a map; from then on the
				// next write clones it through Unalias.
				_hash = new VallaraHashtable();
			}

			/// <summary>
			/// Constructs a Builder of a given Domain, using a
			/// supplied syncRoot object on which to synchronize access (read and write)
			/// by clients, if required.
			/// </summary>
			/// <param name="domain">The element domain</param>
			/// <param name="syncRoot">The object on which to synchronize access, if needed</param>
			public Builder(Domain domain, object syncRoot) {
				_domain = domain;
				_hash = new VallaraHashtable(syncRoot);
			}

			//~~~ methods

			/// <summary>
			/// Gets the number of elements in this Map.
			/// </summary>
			public int Count {
				get {return _hash.Count;}
			}

			public virtual IEnumerator GetEnumerator() {
				return _hash.GetEnumerator();
			}

			/// <summary>
			/// Remove the value stored using the given key.  
			/// If no value had been associated with the key, this method has no effect.
			/// </summary>
			/// <param name="key"> key for the value to remove</param>
			public void Remove(object key) {
				// Clone the storage first when a snapshot shares it, so the snapshot keeps its
				// contents.
				Unalias();
				_hash.Remove(_in(key));
			}

			/// <summary>
			/// Return the value stored using the given key.
			/// </summary>
			/// <param name="key"> key for the value stored</param>
			public object Lookup(object key) {
				// Null keys and values are held as the _NULL_OBJ sentinel, and the sentinel comes
				// back as null; a key that is absent and a key stored with null both return null.
				return _out(_hash[_in(key)]);
			}

			/// <summary>
			/// Return the value stored using the given key, excepting if not found.
			/// </summary>
			/// <param name="key"> key for the value stored</param>
			public object Find(object key) {
				object val = Lookup(key);
				// A key explicitly stored with a null value is reported as not found, the same as
				// an absent key.
				if (val == null) throw new VallaraException("key not found: " + key);
				return val;
			}

            /// <summary>
            /// Add an array of objects to this map builder.  If builder 
            /// has existing contents they are kept. Added objects need be in the same order 
            /// users want them to be in the map.
            /// </summary>
            /// <param name="objs">the array of objects to add</param>
			public void Add(object[] objs) {
				// Clone the storage first when a snapshot shares it, so the snapshot keeps its
				// contents.
				Unalias();
				for (int i=0; i < objs.Length; i++) {
					// Keys are the positions 0..n-1, so a second call overwrites the first call's
					// entries at the same indexes rather than appending after them.
					_hash[VallaraInteger.Box(i)] = _in(objs[i]);
				}
			}

			/// <summary>
			/// Return the array of string values ordered per the as obtained for keys mapped to integers
			/// within this dictionary.
			/// </summary>
			public string[] StringArray {
				get {
					// Only maps whose value domain is string can be read this way.
					Type t = _domain.ValueDomain.Type;
					if (t != typeof(string))
						throw VallaraCore.InternalError("bad value domain for VallaraMap.StringArray: " + t.FullName);
					string[] strings = new string[_hash.Count];
					foreach (object keyObj in _hash.Keys) {
						object valObj = _hash[keyObj];
						int index = VallaraInteger.Unbox(keyObj);
						// Every key must be an integer below Count, so the keys have to form a
						// dense 0..n-1 range; a map built with Add(object[]) meets this. Negative
						// keys are not checked here.
						if (index >= _hash.Count)
							throw VallaraCore.InternalError("bad index in VallaraMap.StringArray: " + index);
						
						// Hashtable enumeration order is arbitrary, so each value is placed by its
						// key rather than by its position in the enumeration.
						strings[index] = (string)_out(valObj);
					}
					return strings;
				}
			}

			/// <summary>
			/// Remove the value stored using the given key. Return previously related 
			/// value. Store the given value with the given key.  
			/// Return the value which was replaced (potentially null).
			/// If no value was initially associated with the key, this method
			/// behaves like an <CODE>StoreValue()</CODE> operation.
			/// </summary>
			/// <param name="key">key for the value to store</param>
			/// <param name="val">value to store, or null to remove an existing value</param>
			public virtual object Replace(object key, object val) {
				Unalias();
				// Null values are stored as the sentinel, not removed, so they still count toward
				// Count.
				return _hash.Replace(_in(key), _in(val));
			}

			/// <summary>
			/// In this class it behaves exactly like Replace; only the ordered subclass sorts.
			/// </summary>
			public virtual object ReplaceSorted(object key, object val) {
				Unalias();
				return _hash.Replace(_in(key), _in(val));
			}

			/// <summary>
			/// Store the given value with the given key.  It is legal 
			/// to store null, meaning no value is present.  Storing null 
			/// is idempotent.
			/// </summary>
			/// <param name="key">key for the value to store</param>
			/// <param name="val">value to store, or null to remove an existing value</param>
			public void Add(object key, object val) {
				Replace(key, val);
			}

			public void AddSorted(object key, object val) {
				ReplaceSorted(key, val);
			}

			/// <summary>
			/// Helper method for unaliasing internal map storage when the map has
			/// been snapshotted.  Unaliasing occurs if the builder is reused after
			/// calling Snapshot.
			/// </summary>
			protected internal virtual void Unalias() {
				if (_aliased) {
					// Clone the hashtable so later writes stop changing the snapshot; the flag is
					// cleared so one snapshot leads to at most one copy.
					_hash = (VallaraHashtable)_hash.Clone();
					_aliased = false;
				}
			}

			/// <summary>
			/// Return a snapshot of the of this builder as a readonly map. Snapshots
			/// are lightweight and do not copy.
			/// </summary>
			public virtual VallaraMap Snapshot {
				get {
					// Setting the flag before sharing ensures the next mutating call copies
					// instead of writing through to the returned map.
					_aliased = true;
					return new VallaraMap(_domain, _hash);
				}
			}

			public VallaraCollection Keys {
				get {
					VallaraCollection keys = _domain.KeyDomain.NewCollection();
					keys.AddEnumeration(_hash.Keys.GetEnumerator());
					return keys.Freeze();
				}
			}

			/// <summary>
			/// Removes all key value mappings from the Map.
			/// </summary>
			public virtual void Clear() {
				// Clone the storage first when a snapshot shares it, so the snapshot keeps its
				// contents.
				Unalias();
				_hash.Clear();
			}

			public override string ToString() {
				StringBuilder sb = new StringBuilder();				
				foreach (object keyObj in _hash.Keys) {
					// Raw stored objects are printed, so null values show as the sentinel object
					// rather than as null.
					sb.Append("key:" + keyObj + 
								"  ==> " + _hash[keyObj] + " \n");
				}
				return sb.ToString();
			}

			/// <summary>
			/// Get the natural <i>SyncRoot</i> of this Builder.  Use it
			/// to lock the Builder by user code, if it is constructed with 
			/// a synchronization context that requires it.  (Otherwise,
			/// Builder methods will lock and unlock automatically for
			/// individual method calls.)
			/// </summary>
			public object SyncRoot {
				// With the one-argument constructor this is whatever default root the hashtable
				// chooses; with the two-argument one it is the supplied object.
				get {return _hash.SyncRoot;}
			}

			//~~~ variables

			protected internal Domain _domain;
			protected internal VallaraHashtable _hash;
			protected internal bool _aliased;
		}

        /// <summary>
        /// Domains for lists are serializable, so that they are capable to come "by
        /// copy" with remote messages.
        /// </summary>
        [Serializable()]
		public class Domain : VallaraGenericDomain<VallaraMap>	{
			//~~~ constructors

			public Domain(string key, VallaraDomain keyDomain, VallaraDomain valueDomain, bool isBuilder)
				: base(19, 
						isBuilder? typeof(Builder): typeof(VallaraMap), 
						key, 
						false) {
				_keyDomain = keyDomain;
				_valueDomain = valueDomain; }

			//~~~ methods

			public VallaraDomain KeyDomain {
				get {return _keyDomain;}
			}

			public VallaraDomain ValueDomain {
				get {return _valueDomain;}
			}

			public override int CompareValues(object val1, object val2) {
				// Maps are compared only through Equals; domain-level ordering always throws.
				throw VallaraCore.InternalError("cannot compare, instances are not values!");
			}

			public override string GetSqlTypeString(Sql.PrinoraSqlDialect dialect) {
				throw VallaraCore.InternalError("SQL mapping not supported!");
			}

			public override object GetSqlValue(VallaraCache cache, 
												Sql.PrinoraSqlDialect dialect, 
												Sql.VallaraSqlResultSet rs, 
												int colIndex) {
				throw VallaraCore.InternalError("SQL mapping not supported!");
			}

			public override object ParseValue(string s) {
				throw VallaraCore.InternalError("XML mapping not supported!");
			}

			public override object ConvertValue(object val) {
				// Null passes through unchanged; any other non-map value is rejected.
				if (val != null && !(val is VallaraMap))
					throw VallaraCore.InternalError("Cannot convert to map: " + val);
				return val;
			}

			public override void WriteXmlValue(System.Xml.XmlElement elt, 
										string name, 
										object val,
										bool forceXmlElement) {
				throw VallaraCore.InternalError("XML mapping not supported!");
			}

			public override object ReadXmlValue(VallaraBaseWorld world, object parent, 
												System.Xml.XmlElement elt, 
												string name,
												bool forceXmlElement) {
				throw VallaraCore.InternalError("XML mapping not supported!");
			}

			public virtual Builder NewBuilder() {
				return new Builder(this);
			}

			public Domain BuilderDomain() {
				// Registered domains are reused: an existing builder domain for the same key and
				// value domains is returned.
				return MakeDomain(_keyDomain, _valueDomain, true);
			}
			//~~~ variables

			private VallaraDomain _keyDomain;
			private VallaraDomain _valueDomain;
		}

		//~~~ constructors

		public VallaraMap(Domain domain, VallaraHashtable hash) {
			_domain = domain;
			_hash = hash;
			// Storage becomes read-only here, which is why a builder must clone before writing
			// after Snapshot.
			_hash.SetReadOnly();
		}


		//~~~ methods
		private static object _in(object obj) { return (obj == null)? _NULL_OBJ: obj; }
		private static object _out(object obj) { return (obj == _NULL_OBJ)? null: obj; }

		/// <summary>
		/// Return the value stored using the given key.
		/// </summary>
		/// <param name="key">key for the value stored</param>
		public object Lookup(object key) {
			return _out(_hash[_in(key)]);
		}

		/// <summary>
		/// Return the value stored using the given key, excepting if not found.
		/// </summary>
		/// <param name="key"> key for the value stored</param>
		public object Find(object key) {
			object val = Lookup(key);
			if (val == null) throw new VallaraException("key not found: " + key);
			return val;
		}

		/// <summary>
		/// Get the count of entries in this map.
		/// </summary>
		public int Count {
			get {return _hash.Count;}
		}

		public override string ToString() {
			StringBuilder sb = new StringBuilder();				
			foreach (object keyObj in _hash.Keys) {
				sb.Append("key:" + keyObj + 
							"  ==> " + _hash[keyObj] + " \n");
			}
			return sb.ToString();
		}

		public VallaraDomain GetDomain() {
			return _domain;
		}

		public VallaraDomain KeyDomain {
			get {return _domain.KeyDomain;}
		}

		public VallaraDomain ValueDomain {
			get {return _domain.ValueDomain;}
		}

		public VallaraCollection Keys {
			get {
				VallaraCollection keys = _domain.KeyDomain.NewCollection();
				keys.AddEnumeration(_hash.Keys.GetEnumerator());
				return keys.Freeze();
			}
		}

		public override bool Equals(object obj) {
			VallaraMap other = obj as VallaraMap;
			// Cast to VallaraValue so the null test does not go through an overloaded == operator.
			if (other == null) return false;
			VallaraHashtable otherHash = other._hash;
			int count = _hash.Count;
			if (count != otherHash.Count) return false;
			foreach (object key in _hash.Keys) {
				// Missing keys read as null, so with equal counts this compares every entry; raw
				// entries are compared, sentinel included.
				if (!VallaraCore.AreEqual(_hash[key], otherHash[key])) return false;
			}
			return true;
		}

		public override int GetHashCode() {
			// Entry count keeps equal maps at equal hash codes without hashing contents, but all
			// maps of the same size collide.
			return _hash.Count;
		}

		private static Domain _makeDomain(VallaraDomain keyDomain, VallaraDomain valueDomain, bool isBuilder) {
			// The key combines the instance type with both registration keys, for example
			// ".../K/V" separated by a slash.
			string key = VallaraDomain.MakeKey(isBuilder? typeof(Builder): typeof(VallaraMap), 
							false, keyDomain.RegistrationKey + "/" + valueDomain.RegistrationKey);
			Domain domain = (Domain) VallaraDomain.Lookup(key);
			
			// Reuses a registered domain for this key; otherwise a new one is constructed.
			if (domain == null) domain = new Domain(key, keyDomain, valueDomain, isBuilder);
			
			return domain;
		}

		public static Domain MakeDomain(VallaraDomain keyDomain, VallaraDomain valueDomain, bool isBuilder) {
			return _makeDomain(keyDomain, valueDomain, isBuilder);
		}
		//~~~ variables
		private static readonly object _NULL_OBJ = new object();
		private readonly Domain _domain;
		private readonly VallaraHashtable _hash;
	}
}

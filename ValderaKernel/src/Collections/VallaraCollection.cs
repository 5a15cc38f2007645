/*
 * Keeps values of one element domain in a growable array with an explicit count. The array can be
 * held in order by sort expressions with per-key direction bits, and restricting values can be
 * tied to the leading keys. A slot may hold an unresolved marker: reads through the indexer
 * resolve markers page by page through the marker resolver under a lock on the collection, while
 * raw accessors and comparators read a marker's stored key values. Most members first call
 * _checkThreading, which Detach turns off. The nested Domain converts collections to and from XML
 * text for SQL columns and XML documents and to remote form; KeyComparator and ValueComparator
 * drive lookups and sorting.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Reflection;
using System.Threading;
using System.Xml;

using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Meta.Marker;
using Valdera.Kernel.Reflection;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Xml;

using Sage.Shared.Core;

namespace Valdera.Kernel.Collections {
    /// <summary>
    /// <p>
    /// A collection is an array of objects, all of which are instances of the same domain.
    /// The collection object maintains this array, as well as sort expressions associated
    /// with the array (see Sorting, below)
    /// </p>
    /// 
    /// <p>
    /// THREAD SAFETY: operations on readonly collections are thread-safe.  So are operations on collections that
    /// are accessed only from a single thread.  All
    /// other operations use no synchronization.  Although some of these operations
    /// may seem atomic, such as the Add method, it is possible for two threads to
    /// conflict such as in the following scenario:
    /// </p>
    /// 
    /// <ul>
    /// <li>Thread 1 enters <code>Add(x)</code></li>
    /// <li>Thread 2 enters <code>Add(y)</code></li>
    /// <li>Thread 1 reads <code>_count</code> (e.g. 0, meaning that the collection is empty)</li>
    /// <li>Thread 2 also reads <code>_count</code> (0, same situation)</li>
    /// <li>Thread 1 stores x in <code>_contents[0]</code> and increments <code>_count</code> (making it 1)</li>
    /// <li>Thread 2 stores y in <code>_contents[0]</code>, overwriting the value written by thread 1,
    /// and then increments <code>_count</code> (making it 1 - oops!)</li>
    /// </ul>
    /// 
    /// <p>
    /// Accesses to a collection are checked against the thread on which the collection was created.
    /// You can <code>Detach</code> a collection; <code>Detached</code> collections will not be
    /// subjected to thread checking.
    /// </p>
    /// 
    /// <h3>Sorting</h3>
    /// <p>
    /// Sort expressions are evaluated on the elements of the collection, and sorting is with respect
    /// to the values they return.  Typically, the sort expression is a single element, whose property is
    /// the key property of the class domain.
    /// </p>
    /// </summary>
    [Serializable]
    public class VallaraCollection : IComparable, VallaraDatasource, VallaraScriptable, IListSource, IBindingList, IList, ICollection, IEnumerable, ITypedList, IPrinoraCollectionThreadSafe {
        /// <inheritdoc />
        [Serializable]
        public sealed class Domain : VallaraDomain {
            /// <summary>
            /// Element domain that this collection domain delegates to for Signature, DisplayName,
            /// per-item XML formatting and the assignability check in FillBuilder.
            /// </summary>
            readonly VallaraDomain _eltDomain;
            /// <summary>
            /// Selects Builder or the looked-up collection type as this domain's runtime type, and
            /// picks which cast CompareValues applies.
            /// </summary>
            readonly bool _isBuilder;
            /// <summary>
            /// The base receives Builder as the runtime type for builder domains, and otherwise
            /// whatever _getType finds for the element domain. _makeDomain passes the key only
            /// after a lookup of that key has failed.
            /// </summary>
            internal Domain(VallaraDomain eltDomain, string key, bool isBuilder): base(16, isBuilder ? typeof(Builder) : _getType(eltDomain), key, false) {
                _eltDomain = eltDomain;
                _isBuilder = isBuilder;
            }
            /// <summary>
            /// Looks for a type named after the element type with the suffix "Collection" added. If
            /// none is found, VallaraCollection is used.
            /// </summary>
            static Type _getType(VallaraDomain eltDomain) {
                // Builds the candidate type name. For an interface domain named Foo whose CLR type
                // is in namespace A.B, the name is A.B.FooCollection; for a class whose full name
                // is A.B.Bar, it is A.B.BarCollection.
                Type type = eltDomain.Type;
                string typeName;
                if (eltDomain is VallaraInterface)
                    typeName = type.Namespace + "." + ((VallaraInterface) eltDomain).Name + "Collection";
                else
                    typeName = type.FullName + "Collection";
                // When no type of that name is found, plain VallaraCollection serves as the
                // runtime type, so a dedicated collection subclass is optional.
                Type typeFound = VallaraReflect.LookupType(typeName);
                return typeFound == null ? typeof(VallaraCollection) : typeFound;
            }
			
			/// <summary>
			/// The type of elements in this collection
			/// </summary>
            public VallaraDomain ElementDomain {
                get  {
                    return _eltDomain;
                }
            }
            /// <summary>
            /// 是否构造器
            /// </summary>
            public bool IsBuilder {
                get {
                    return _isBuilder;
                }
            }
            /// <inheritdoc />
            public override int CompareValues(object val1, object val2) {
                // Identical references, including two nulls, are equal; a single null orders
                // before any collection. Builder derives from VallaraCollection, so both branches
                // end in the same CompareTo, which compares contents slot by slot; the cast only
                // checks the runtime type.
                if (val1 == val2)
                    return 0;
                if (val1 == null)
                    return -1;
                if (val2 == null)
                    return +1;
                if (_isBuilder)
                    return ((VallaraCollection.Builder) val1).CompareTo((VallaraCollection.Builder) val2);
                else
                    return ((VallaraCollection) val1).CompareTo((VallaraCollection) val2);
            }

            /// <inheritdoc />
            public override String Signature {
                get  {
                    // For an element signature S the result is collection[S], so the signatures of
                    // nested collection domains nest their brackets.
                    return "collection[" + _eltDomain.Signature + "]";
                }
            }
            
            /// <summary>
            /// Returns the type sting which is in the database.
            /// Collection is stored as XML in DB, because there is no collection type.
            /// </summary>
            /// <inheritdoc />
            public override String GetSqlTypeString(PrinoraSqlDialect dialect) {
                // Only collections of base-object factory elements are persisted as columns; the
                // column uses the dialect's XML type because the value is stored as the text
                // written by FormatValue.
                VallaraCore.Assert(_eltDomain is VallaraBaseObject.Factory);
                return dialect.XmlTypeString;
            }
     
            /// <inheritdoc />
            public override Object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex) {
                VallaraCore.Assert(_eltDomain is VallaraBaseObject.Factory);
                VallaraBaseObject.Factory eltDomain = (VallaraBaseObject.Factory) _eltDomain;
                // A null or empty column string reads back as a null collection. FormatValue
                // always writes a Collection root element, so a stored empty collection is
                // non-empty text and reads back as an empty collection.
                String s = rs.GetString(colIndex);
                if (s == null || s.Length == 0)
                    return null;

                VallaraCollection coln = NewCollection();

                XmlDocument doc = VallaraXml.ParseXml(s);
                XmlElement root = doc.DocumentElement;
                XmlNodeList nl = root.ChildNodes;
                // Only element children are used; text, whitespace and comment nodes are skipped.
                // Each element is built by the element factory with the cache's world and no
                // parent, then added with Add, so a sorted collection places it by its keys rather
                // than by document order.
                for (int i = 0; i < nl.Count; i++) {
                    XmlElement elt = nl.Item(i) as XmlElement;
                    if (elt == null)
                        continue;

                    VallaraBaseObject v = (VallaraBaseObject) eltDomain.CreateFromXmlElement(cache.World, elt, null);
                    coln.Add(v);
                }
                return coln;
            }
        
            /// <inheritdoc />
            protected internal override bool NeedsSqlEscape() {
                // Always true for collections: the SQL form of the value is the XML text produced
                // by FormatValue.
                return true;
            }
        
            /// <inheritdoc />
            public override String FormatValue(Object val) {
                // There is no null check here; the value must be a collection, and its XML string
                // from ToXmlString is the SQL form that GetSqlValue parses back.
                return ((VallaraCollection) val).ToXmlString();
            }
            
            /// <inheritdoc />
            public override Object ParseValue(String s) {
                // Collections cannot be built from a plain string; they are read only through the
                // XML and SQL paths of this domain.
                throw VallaraCore.InternalError("Cannot parse as collection: " + s);
            }
        
            /// <inheritdoc />
            public override Object ConvertValue(Object val) {
                // No conversion is done, only a type check; a null value is rejected as well,
                // because null is never a VallaraCollection.
                if (!(val is VallaraCollection))
                    throw VallaraCore.InternalError("Cannot convert to collection: " + val);
                return val;
            }
            
            /// <inheritdoc />
            public override void WriteXmlValue(XmlElement elt, String name, Object val, bool forceXmlElement) {
                // A null collection writes no child element. ReadXmlValue then finds no child of
                // that name and returns null, so null survives a round trip.
                if (val == null)
                    return;
                VallaraCollection coln = (VallaraCollection) val;
                XmlElement colnElt = elt.OwnerDocument.CreateElement(name);
                elt.AppendChild(colnElt);
                for (int i = 0; i < coln.Count; i++) {
                    Object elt2 = coln[i];
                    // Class instances are written under their own factory's name, not the element
                    // domain's, so a collection that mixes subclasses keeps each concrete class
                    // when FillBuilder looks the domain up by element name.
                    if (elt2 is VallaraClassInstance) {
                        VallaraClassInstance instance = (VallaraClassInstance) coln[i];
                        VallaraClass domain = instance.GetFactory();
                        XmlElement itemElt = elt.OwnerDocument.CreateElement(domain.Name);
                        colnElt.AppendChild(itemElt);
                        domain.WriteXmlProperties(itemElt, instance);
                    }
                    else {
                        // Other values are written as text under the element domain's name.
                        // System.String is shortened to string, which FillBuilder maps back to the
                        // default string domain regardless of case.
                        String name2 = coln._eltDomain.Name;
                        if (name2.Equals("System.String"))
                            name2 = "string";
                        XmlElement itemElt = elt.OwnerDocument.CreateElement(name2);
                        colnElt.AppendChild(itemElt);
                        String item = coln._eltDomain.FormatValue(elt2);
                        XmlText valueElt = elt.OwnerDocument.CreateTextNode(item);
                        itemElt.AppendChild(valueElt);
                    }
                }
            }

            /// <summary>
            /// 将element里面的东西写入builder
            /// </summary>
            public void FillBuilder(VallaraBaseWorld world, Object parent, XmlElement elt, VallaraCollection builder) {
                // Reads each child element into builder. The domain comes from the element name:
                // string selects the default string domain; otherwise, without a world, the local
                // factory registry is searched, and with a world, world.FindDomain. The
                // serializable-object registry is the last fallback.
                for (XmlNode node = elt.FirstChild; node != null; node = node.NextSibling) {
                    XmlElement subElt = node as XmlElement;
                    if (subElt == null)
                        continue;

                    VallaraDomain domain = node.Name.Equals("string", StringComparison.InvariantCultureIgnoreCase) ? VallaraString.DefaultDomain : (world == null ? VallaraBaseObject.LookupLocalFactory(node.Name) : world.FindDomain(node.Name));
                    if (domain == null)
                        domain = VallaraSerializableObject.FindFactory(node.Name);

                    // A child whose domain type is not assignable to the element type aborts the
                    // read. Elements of a subclass are accepted when the element domain is their
                    // base class.
                    if (!_eltDomain.Type.IsAssignableFrom(domain.Type))
                        throw new VallaraException("bad XML structure: got " + domain.Name + " instead of " + _eltDomain.Name);
                                            
                    Object v = domain.CreateFromXmlElement(world, parent, subElt);
                    // Add lets a sorted builder position each item by its sort keys, so the result
                    // does not depend on the order of the XML children.
                    builder.Add(v);
                }
            }

            /// <inheritdoc />
            public override Object ReadXmlValue(VallaraBaseWorld world, Object parent, XmlElement elt, String name, bool forceXmlElement) {
                // The collection is stored under the child element with the given name; when that
                // child is absent the property reads as null, mirroring WriteXmlValue for a null
                // value.
                XmlElement subElt = VallaraXml.SelectChildElement(elt, name);
                if (subElt != null) {
                    VallaraCollection coln = NewCollection();
                    FillBuilder(world, parent, subElt, coln);
                    return coln;
                }
                else {
                    return null;
                }
            }

            /// <inheritdoc />
            public override Object CreateFromXmlElement(VallaraBaseWorld world, Object parent, XmlElement elt) {
                // A null element yields a null collection; otherwise the element's children become
                // the items, exactly as in ReadXmlValue.
                if (elt == null)
                    return null;
                VallaraCollection ret = NewCollection();
                FillBuilder(world, parent, elt, ret);
                return ret;
            }

            /// <inheritdoc />
            protected internal override Object ToRemote(Object val) {
                // A null value stays null; otherwise the collection is turned into the remote
                // transfer form built by ToRemoteCollection.
                return val == null ? null : ((VallaraCollection) val).ToRemoteCollection();
            }
               
            /// <inheritdoc />
            protected internal override Object FromRemote(PrinoraRemoteAgent agent, Object val) {
                // Turning a remote collection back into a local one is left to the agent, which is
                // required here and must not be null.
                VallaraCore.Assert(agent != null);
                return agent.ResolveRemoteCollection((VallaraRemoteCollection) val);
            }

            /// <inheritdoc />
            public override VallaraDomain ResolveThunk() {
                // If the element domain resolves to itself, this domain is already resolved and is
                // returned unchanged; otherwise the collection domain for the resolved element is
                // fetched through MakeDomain.
                VallaraDomain elementDomain = _eltDomain.ResolveThunk();
                if (elementDomain == _eltDomain)
                    return this;
                else {
                    return VallaraCollection.MakeDomain(elementDomain);
                }
            }

            /// <inheritdoc />
            public override string DisplayName  {
                get {
                    // Display names wrap the element's display name in square brackets, for
                    // example [X] for elements displayed as X.
                    return "[" + _eltDomain.DisplayName + "]";
                }
            }
        }

        private readonly VallaraDomain _eltDomain;		// type of the elements in the collection
        
        private object[] _contents;		// array of the elements themselves
        /// <summary>
        /// Slots at or beyond _count are spare capacity from _ensureCapacity; _removeAt and
        /// _setCount reset freed slots to null.
        /// </summary>
        private int _count;				// number of non-empty slots in _contents

		/// <summary>
		/// Starts true but every constructor overwrites it. It also drives IsSynchronized,
		/// IsFixedSize, AllowEdit, AllowNew, AllowRemove and SupportsSorting, and is passed to the
		/// thread check.
		/// </summary>
		bool _isReadOnly = true;
        /// <summary>
        /// Set only by Detach. Once set, _checkThreading returns at once, the sort-setting methods
        /// throw, and _lookupKey does a plain lookup without the sort comparator.
        /// </summary>
        bool _isDetached = false;
        
        [NonSerialized]
        VallaraExpression[] _sortExpressions;	// list of Expression objects, in increasing order of significance
        /// <summary>
        /// Example: sortBits 2 (binary 10) sorts the first key ascending and the second descending;
        /// KeyComparator and ValueComparator test bit i for key i.
        /// </summary>
        private int _sortBits;				// bottom bit encodes direction of the first sort key; next bit, of the second; and so forth, 0 is ascending

        /// <summary>
        /// Values matched by position against the leading sort expressions. _insert writes them
        /// into each inserted element, and Accepts and FillFrom test elements against them.
        /// </summary>
        object[] _restrictingValues;
        /// <summary>
        /// Captured from the constructing thread when the instance is created and exposed through
        /// OwnerThreadId.
        /// </summary>
        private readonly long _threadId = VallaraCurrentThread.ThreadId;

        [NonSerialized]
        VallaraIndex _indexOrigin;

        public static readonly Domain DefaultDomain;

        /// <summary>
        /// Null means no explicit setting. Both NewCollection overloads copy it onto every
        /// collection derived from this one.
        /// </summary>
        bool? _multiThreadAccessChecking;
        long _tick;

        internal IPrinoraMarkerResolver MarkerResolver {
            get {
                return _markerResolver;
            }
            // The same monitor is taken by _getObjectAt, ResolveMarkers and ResolveAllMarkers, so
            // a swap of the resolver cannot interleave with a page resolution.
            set {  // we need synchronization, e.g. in _loadPage, or we might lose some resolutions
				VallaraCollection locker;
				Monitor.Enter(locker = this);
                try {
					_markerResolver = value;
				} finally { Monitor.Exit(locker); }
            }
        }        [NonSerialized]
        IPrinoraMarkerResolver _markerResolver;
        /// <summary>
        /// Carried over to the copies made by ShallowCopy, MakeWriteable and MakeReadOnly; other
        /// derived collections start at zero.
        /// </summary>
        int _pagingTotalCount = 0;

        internal int PagingTotalCount {
            get {
                return _pagingTotalCount;
            }
            set {
                _pagingTotalCount = value;
            }
        }

        /// <summary>
        /// The count is taken from the full array length, so every slot of contents counts as an
        /// element. A null array gives an empty collection with no array; the first add then
        /// allocates at least eight slots.
        /// </summary>
        protected internal VallaraCollection(VallaraDomain eltDomain, object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly) {
            _eltDomain = eltDomain;

            if (contents == null) {
                _contents = null;
                _count = 0;
            }
            else {
                // Because the array is adopted as is, writes through this collection appear in the
                // caller's array, and the caller's later writes appear here.
                _contents = contents; // do NOT clone - builder collection actually reuse the array...
                _count = (contents == null ? 0 : contents.Length);
            }
            _sortExpressions = sortExpressions;
            _sortBits = sortBits;
            _restrictingValues = restrictingValues;
            _isReadOnly = readOnly;
        }

		/// <summary>
		/// Kept for existing callers; it creates a read-only collection.
		/// </summary>
		[Obsolete("use alternate constructor with boolean readOnly parameter at the end")]
		public VallaraCollection(VallaraDomain eltDomain, object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues) :
				this(eltDomain, contents, sortExpressions, sortBits, restrictingValues, true) { }
		
        /// <summary>
        /// The element domain comes from the argument rather than from coln, so a copy can be given
        /// a different domain. Sort expressions, restricting values, resolver and detached state
        /// are taken from coln, and the arrays are shared by reference.
        /// </summary>
        protected internal VallaraCollection(VallaraDomain eltDomain, VallaraCollection coln) {
            _eltDomain = eltDomain;
            _contents = VallaraArray.Clone(coln._contents);
            _count = coln._count;
            _sortExpressions = coln._sortExpressions;
            _sortBits = coln._sortBits;
            _restrictingValues = coln._restrictingValues;
            _isReadOnly = coln._isReadOnly;
            _markerResolver = coln._markerResolver;
            _isDetached = coln.IsDetached;
        }

        /// use this method for *internal* read-only uses only
        internal Object GetRawValueAt(int index) {
            // Reads the slot as stored, so a marker comes back unresolved. There is no thread
            // check, and no check against _count: an index in the spare capacity returns that
            // slot's content.
            return _contents[index];
        }
        
        /// <summary>
        /// Under the collection's lock, a marker slot is resolved through _loadPage, which may also
        /// fill neighbouring slots from the same page. When no resolver is set, the marker itself
        /// is returned.
        /// </summary>
        Object _getObjectAt(int index) {
			VallaraCollection locker;
			Monitor.Enter(locker = this); 
            try {
                if (_contents[index] is PrinoraMarker) {
                    if (_markerResolver != null) {
                        _loadPage(index); // internally synchronized
                        VallaraCore.Assert(!(_contents[index] is PrinoraMarker));
                    }
                }
				return _contents[index];
			} finally { Monitor.Exit(locker); }
        }
        
        void _setObjectAt(int index, object value) {
            // Plain slot store: restricting values are not applied and the sort order is not
            // rechecked, so callers decide where the value may go.
            _contents[index] = value;
        }
        
        void _setInstance(int index, VallaraBaseObject instance) {
            _contents[index] = instance;
        }
        
        /// <summary>
        /// Detached collections skip the check. Otherwise the helper gets the read-only flag and
        /// whether the call modifies, so reads and writes can be treated differently.
        /// </summary>
        void _checkThreading(bool modifies) {
            if (_isDetached)
                return;            
            PrinoraCollectionHelper.CheckThreading(this, _isReadOnly, modifies);
        }
        
        /// <inheritdoc />
        public override bool Equals(Object obj) {
            // Collections are equal when they share the same element domain reference and count,
            // and their restricting values, sort expressions and first _count slots match value by
            // value. Slots are compared as stored, so markers are not resolved first.
            _checkThreading(false);
            if (obj == this)
                return true;
            VallaraCollection p = obj as VallaraCollection;
            if (p == null)
                return false;
            return (_eltDomain == p._eltDomain && _count == p._count &&
                    VallaraArray.AreValuesEqual(_restrictingValues, p._restrictingValues) &&
                    VallaraArray.AreValuesEqual(_sortExpressions, p._sortExpressions) &&
                    VallaraArray.AreValuesEqual(_contents, p._contents, 0, _count));
        }

        /// <inheritdoc />
        public override int GetHashCode() {
            _checkThreading(false);
            // Sums hashes of the same parts Equals compares, so collections that are equal produce
            // equal hashes.
            return (_eltDomain.GetHashCode() +
                        VallaraArray.ValuesHashCode(_restrictingValues) +
                        VallaraArray.ValuesHashCode(_sortExpressions) +
                        VallaraArray.ValuesHashCode(_contents, 0, _count)
                    );
        }

        /// <inheritdoc />
        public override string ToString() {
            // Reads only the element domain name and count, for example Foo[3]. It neither checks
            // the thread nor resolves markers.
            return _eltDomain.Name + "[" + _count + "]";
        }
        
		/// <summary>
		/// 是否分离
		/// </summary>
        internal bool IsDetached {
            get {
                return _isDetached;
            }
        }
		
		/// <summary>
		/// Get the domain of the elements in this collection.
		/// 元素DOMAIN
		/// </summary>
        public VallaraDomain ElementDomain {
            get  {
                _checkThreading(false);
                return _eltDomain;
            }
        }
		
		/// <summary>
		/// Get the domain for this value (which is a collection domain!)
		/// </summary>
        public VallaraDomain GetDomain() {
            _checkThreading(false);
            // Always the non-builder collection domain of the element domain, also when called on
            // a Builder.
            return MakeDomain(_eltDomain);
        }

        // DON'T make public unless we do something about private member'use.
        // Compiler will have to burn in anyway.
        internal VallaraExpression[] SortExpressions {
            get  {
                _checkThreading(false);
                return _sortExpressions;
            }
        }

        internal VallaraIndex IndexOrigin  {
            get  {
                _checkThreading(false);                
                return _indexOrigin;
            }
        }
        // DON'T make public unless we do something about private member'use.
        // Compiler will have to burn in anyway.
        internal int SortBits {
            get  {
                _checkThreading(false);                
                return _sortBits;
            }
        }

        // DON'T make public unless we do something about private member'use.
        // Compiler will have to burn in anyway.
        internal object[] RestrictingValues {
            get  {
                _checkThreading(false);                
                return _restrictingValues;
            }
        }
        
		/// <summary>
		/// 是否空
		/// </summary>
        public bool IsEmpty {
            get  {
                _checkThreading(false);                
                return _count == 0;
            }
        }
        
		/// <summary>
		/// Returns the collection element at the given (0-based) index.  If the _eltDomain is VallaraBaseObject (i.e. the collection contains Class instances as well
		/// as managed strings and other things), the object  returned may be a "marker" object which resolves to a Class instance.    If so, the
		/// contents of this collection will be updated to reflect this resolution (causing it to be different from any resolution result previously
		/// returned when using a class domain - we don't use the cache for this - we don't know the class we're trying to resolve to!)
		/// </summary>
        [Obsolete("use indexer instead")]
        public Object ObjectAt(int index) {
            return this[index];
        }
        
		/// <summary>
		/// Like FirstElement() but it checks that there is only one element left -
		/// useful when elements are unique i.e. key queries
		/// </summary>
        public object UniqueElement  {
            // More than one element throws; exactly one returns slot 0 resolved through
            // _getObjectAt; none returns null. A single stored null also comes back as null.
            get {
                _checkThreading(false);                
                if (_count > 1)
                    throw VallaraCore.InternalError("Collection " + this + " contains more than one object");
                if (_count == 1)
                    return _getObjectAt(0);
                return null;
            }
        }
        
		/// <summary>
		/// Return the collection's (sorted) first element
		/// </summary>
        public object FirstElement  {
            get {
                _checkThreading(false);                
                if (_count == 0) 
                    return null;
                return _getObjectAt(0);
            }
        }

		/// <summary>
		/// Returns the last element
		/// </summary>
        public object LastElement  {
            get {
                _checkThreading(false);                
                if (_count == 0)
                    return null;
                // The last used slot, not the last slot of the array, resolved if it holds a
                // marker.
                return _getObjectAt(_count - 1);
            }
        }

        public bool IsPartialResult {
            get {
                return false;
            }
        }
		
		/// <summary>
		/// Makes this VallaraCollection read-only and returns it.
		/// </summary>
		public VallaraCollection Freeze() {
            // Changes this instance in place, so everyone holding it now sees a read-only
            // collection. Spare capacity is trimmed too: an array of 16 slots holding 5 elements
            // is replaced by one of 5.
            _checkThreading(false);
			_isReadOnly = true;
            if (_contents != null && _contents.Length != _count) {
                object[] x = new object[_count];
                Array.Copy(_contents, 0, x, 0, _count);
                _contents = x;
            }
			return this;
		}

        /// shrink the array so that _contents.Length == _count
        internal void Compact() {
            // Same trimming as Freeze but leaves the read-only flag alone; a null array stays
            // null.
            _checkThreading(false);
            if (_contents != null && _contents.Length != _count) {
                object[] x = new object[_count];
                Array.Copy(_contents, 0, x, 0, _count);
                _contents = x;
            }
        }

        /// <summary>
        /// Replaces the sort expressions without reordering, so the caller must already have the
        /// contents in that order or later keyed lookups and inserts will misplace elements.
        /// </summary>
        public void SetIndexInfo(VallaraExpression[] sortExpressions) {
            if (_isDetached)
                throw new VallaraException("This method can't be invoked on detached collections");
            _checkThreading(true);
            _sortExpressions = sortExpressions;
        }
        
        /// <summary>
        /// Installs the full index description at once and does not reorder; the contents must
        /// already follow these expressions and bits.
        /// </summary>
        public void SetIndexInfo(VallaraIndex index, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues) {
            if (_isDetached)
                throw new VallaraException("This method can't be invoked on detached collections");
            _checkThreading(true);
            _indexOrigin = index;
            _sortExpressions = sortExpressions;
            _sortBits = sortBits;
            _restrictingValues = restrictingValues;
        }
        
        /// <summary>
        /// Markers are resolved first so each slot holds a real element that the new expressions
        /// can evaluate. The criteria string is parsed into expressions plus direction bits, and
        /// the array is then sorted in place.
        /// </summary>
        public void SetSortCriteria(string criteria) {
            if (_isDetached)
                throw new VallaraException("This method can't be invoked on detached collections");
            _checkThreading(true);
            ResolveAllMarkers();            
            VallaraArrayList al = new VallaraArrayList();
            _sortBits = _eltDomain.ParseSortExpressions(criteria, al);
            _sortExpressions = new VallaraExpression[al.Count];
            al.CopyTo(_sortExpressions);
            _sort();
        }
        
		/// <inheritdoc />
		public int CompareTo(object obj) {
            // Anything that is not a collection, null included, makes this collection compare
            // greater. Otherwise only the used slots are compared, ignoring domains and sort
            // settings.
            _checkThreading(false);
			VallaraCollection coln = obj as VallaraCollection;
			if (coln == null)
				return 1;
			return VallaraArray.CompareValues(_contents, _count, coln._contents, coln._count);
		}
		
        // interface IList 

        /// <inheritdoc />
        public int Count {
            get {
                _checkThreading(false);                
                return _count;
            }
        }

		/// <inheritdoc />
		public bool IsSynchronized {
			// Read-only collections report themselves as synchronized, in line with the class rule
			// that only read-only or single-thread use is thread-safe.
			get  {
                _checkThreading(false);                
				return _isReadOnly;
			}
		}

		/// <inheritdoc />
		public object SyncRoot {
			get  {
				// The collection itself, which is also the monitor that marker resolution locks.
				return this;
			}
		}
        
		/// <summary>
		/// Like CopyTo(), but you can choose to keep the VallaraMarkers if you want
		/// </summary>
		/// <param name="array">the target array</param>
		/// <param name="index">the starting index</param>
        /// <param name="keepMarkers">whether unresolved markers are copied as they are</param>
        internal void CopyTo(Array array, int index, bool keepMarkers) {
            // Without keepMarkers each slot is read through _getObjectAt, so markers are resolved,
            // and null slots are skipped without using a target position. At most min(count, room
            // left) items are written. Example: 4 elements, target length 5, index 3 gives 2
            // copies, into positions 3 and 4.
            _checkThreading(false);
            if (!keepMarkers) {
                int lenn = Math.Min(_count, array.Length - index);
                int j = index;
                int i = 0;
                while (lenn > 0) {
                    if (i >= Count)
                        break;
                    if (j >= array.Length)
                        break;
                    
                    object elem = _getObjectAt(i);
                    if (elem == null) {
                        ++i;
                        continue;
                    }

                    array.SetValue(elem, j);
                    ++i; ++j; --lenn;
                }
            }
            else {
                // With keepMarkers the used slots are block-copied as stored, markers included; a
                // null array is first replaced by the shared empty array so Array.Copy has a
                // source.
                if (_contents == null)
                    _contents = VallaraArray.Empty;
                Array.Copy(_contents, 0, array, index, Math.Min(_count, array.Length - index));
            }
        }

        // interface IList 
        /// <inheritdoc />
        public void CopyTo(Array array, int index) {
            CopyTo(array, index, false);
        }

		/// <inheritdoc />
        public bool IsReadOnly {
            get  {
                _checkThreading(false);                
                return _isReadOnly;
            }
        }
        
        /// <inheritdoc />
        public bool IsFixedSize {
            get  {
                _checkThreading(false);                
                return _isReadOnly;
            }
        }
       
        /// <inheritdoc />
        public object this[int i] {
            get {
                _checkThreading(false);                
                return _getObjectAt(i);
            }
            set {
                // Stores directly: restricting values are not applied and a sorted collection is
                // not reordered.
                _checkThreading(true);                
                _setObjectAt(i, value);
            }
        }

        /// <inheritdoc />
        public int Add(object element) {
            _checkThreading(true);
            // Duplicates are allowed here. A sorted collection inserts at the position its keys
            // give; an unsorted one appends.
            return _add(null, element, false);
        }

        /// <inheritdoc />
        public void Clear() {
            _checkThreading(true);
            // The shared empty array replaces the contents rather than each slot being cleared;
            // the next add grows it to one slot and then doubles.
            _contents = VallaraArray.Empty;
            _count = 0;
        }

        /// <inheritdoc />
        public bool Contains(object element) {
            _checkThreading(false);                
            // _lookupObject uses the sort comparator when sort expressions exist, so any stored
            // element with equal sort keys counts as contained.
            return _lookupObject(element) >= 0;
        }
        /// <inheritdoc />
        public int IndexOf(object element) {
            _checkThreading(false);                
            return _lookupObject(element);
        }
        /// <inheritdoc />
        public void Insert(int index, object element) {
            _checkThreading(true);        
            _insert(index, element);
        }
        
        /// <inheritdoc />
        public void Remove(object element) {
            _checkThreading(true);                
            // A missing element throws instead of being ignored.
            int i = _lookupObject(element);
            if (i == -1)
                throw VallaraCore.InternalError("Cannot remove object " + element + " from collection " + this);
            // With restricting values the element at the found index is still removed, but only a
            // warning is logged.
            if (_restrictingValues != null && _restrictingValues.Length > 0) {
                // because we may have removed a different object (the result of this
                // error may be transitory though)
                VallaraLog.Warning("REMOVE_FROM_COLLECTION", "element '" + element + "' has probably not been removed from collection due to restricting values");
            }
            _removeAt(i);
        }

        /// <inheritdoc />
        public void RemoveAt(int index) {
            _checkThreading(true);                
            _removeAt(index);
        }

        /// IListSource   
        /// <inheritdoc />
        bool IListSource.ContainsListCollection {
            get  {
                _checkThreading(false);                
                return false;
            }
        }

        /// <inheritdoc />
        /// <remarks>
        /// Returns a writeable copy of this collection.
        /// </remarks>
        IList IListSource.GetList() {
            // Data binding receives a writable copy without restricting values, so edits made
            // through the binding never reach this collection.
            _checkThreading(false);
            return MakeWriteable();
        }

        // INTERFACE IBINDINGLIST
        /// <inheritdoc />
        public bool AllowEdit {
            get  {
                _checkThreading(false);                
                return !_isReadOnly;
            }
        }

        /// <inheritdoc />
        public bool AllowNew {
            get  {
                _checkThreading(false);                
                return !_isReadOnly;
            }
        }

        /// <inheritdoc />
        public Object AddNew() {
            _checkThreading(true);                
            // Only serializable-object factories can create new items. The object is created with
            // a null argument and placed through Add, so a sorted collection positions it by its
            // keys.
            if (!(_eltDomain is VallaraSerializableObject.Factory))
                throw new VallaraException("cannot add new: bad factory!");
            VallaraSerializableObject.Factory f = (VallaraSerializableObject.Factory) _eltDomain;
            VallaraSerializableObject v = f.CreateObject(null);
            Add(v);
            return v;
        }

        /// <inheritdoc />
        public bool AllowRemove {
            get  {
                _checkThreading(false);                
                return !_isReadOnly;
            }
        }

        /// <inheritdoc />
        public bool SupportsSearching {
            get  {
                _checkThreading(false);                
                return true;
            }
        }

        /// <inheritdoc />
        public int Find(PropertyDescriptor property, Object key) {
            _checkThreading(false);                
			// Linear scan through the indexer, so markers met before a match are resolved. The
			// first index whose property value equals key is returned, otherwise -1.
			for (int i = 0; i < Count; i++) {
				Object item = this[i];
				if (VallaraCore.AreEqual(property.GetValue(item), key))
					return i;
			}
            return -1;
        }
		
        /// <inheritdoc />
        public void AddIndex(PropertyDescriptor property) {
        }
        
        /// <inheritdoc />
        public void RemoveIndex(PropertyDescriptor property) {}

        /// <inheritdoc />
        public bool SupportsSorting {
            get  {
                _checkThreading(false);                
                return !_isReadOnly;
            }
        }

        /// <inheritdoc />
        public bool IsSorted {
            get  {
                _checkThreading(false);                
                return _sortExpressions.Length > 0;
            }
        }

        /// <inheritdoc />
        public ListSortDirection SortDirection {
            get  {
                _checkThreading(false);                
                // Only bit 0 is read: sortBits 1 reports Descending, 0 or 2 report Ascending.
                return ((_sortBits & 1) == 0) ? ListSortDirection.Ascending : ListSortDirection.Descending;
            }
        }
        
        /// <inheritdoc />
        public PropertyDescriptor SortProperty {
            get {
                _checkThreading(false);                
                // Only the first sort key is exposed to data binding; an unsorted collection
                // reports null.
                return _sortExpressions.Length == 0 ? null :
                     _sortExpressions[0].PropertyDescriptor;
            }
        }

        /// <inheritdoc />
        public void ApplySort(PropertyDescriptor property, ListSortDirection direction) {
            // Markers are resolved first. The property name is parsed as an expression of the
            // element domain and becomes the only sort key, and bit 0 is set for a descending
            // direction before the in-place sort.
            if (_isDetached)
                throw new VallaraException("This method can't be invoked on detached collections");
            _checkThreading(true);                
            ResolveAllMarkers();            
            VallaraExpression expression = _eltDomain.ParseExpression(property.Name);
            _sortExpressions = new VallaraExpression[] { expression };
            _sortBits = (direction == ListSortDirection.Ascending) ? 0 : 1;
            _sort();
        }

        /// <inheritdoc />
        public void RemoveSort() {
            // Only checks the thread; the current sort expressions and element order stay as they
            // are.
            _checkThreading(true);                
        }

        /// <inheritdoc />
        public bool SupportsChangeNotification {
            get  {
                _checkThreading(false);                
                return false;
            }
        }

        /// <inheritdoc />
        public event ListChangedEventHandler ListChanged {
            // Handlers are neither stored nor raised, in line with SupportsChangeNotification
            // being false.
            add {
            }
            remove {}
        }

        /// ITypedList interface
        /// <inheritdoc />
        PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors) {
            _checkThreading(false);                
            // Non-class element domains use the browsable CLR properties of the element type.
            // Class domains use the domain's own property descriptors: all of them when no
            // accessors are given, otherwise one per accessor looked up by name, for example two
            // descriptors for accessors Name and Age.
            if (!(_eltDomain is VallaraClass)) {
                PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(_eltDomain.Type,
                        new Attribute[] { new BrowsableAttribute(true) });
                return pdc;
            }
            VallaraClass who = (VallaraClass) _eltDomain;
            VallaraProperty[] props = who.Properties;
            PropertyDescriptor[] des = new PropertyDescriptor[(listAccessors == null || listAccessors.Length == 0) ? props.Length : listAccessors.Length];
            for (int i = 0; i < des.Length; i++) {
                VallaraProperty prop = (listAccessors == null || listAccessors.Length == 0) ? props[i] : who.FindPropertyByName(listAccessors[i].Name);
                des[i] = prop.Descriptor;
            }
            return new PropertyDescriptorCollection(des);
        }

        /// <inheritdoc />
        public string GetListName(PropertyDescriptor[] listAccessors) {
            _checkThreading(false);                
            return "collection of " + _eltDomain.Name;
        }

        /// <summary>
        /// Create a string of the form [ e1 ; e2 ; ... ]
        /// </summary>
        public string ToDebugString() {
            // Formats the used slots as stored, so markers appear unresolved and no thread check
            // is made.
            return VallaraArray.Format(_contents, "[", ",", "]", 0, _count);
        }
		
		/// <summary>
		/// Returns true if the collection is null or empty.
		/// </summary>
		public static bool IsEmptyOrNull(VallaraCollection col) {
			// Reads _count directly, so no thread check happens for this static helper.
			return col == null || col._count == 0;
		}
		
		/// <summary>
		/// If the collection is null or empty, return null; otherwise, return the input
		/// </summary>
		public static VallaraCollection NullIfEmpty(VallaraCollection col) {
			return (col == null || col._count <= 0) ? null : col;
		}
		
        /// <inheritdoc />
        public void CopyTo(Object[] array) {
            CopyTo(array, 0, false);
        }

        internal void CopyTo(Object[] array, bool keepMarkers) {
            CopyTo(array, 0, keepMarkers);
        }
        
		/// <summary>
		/// Return a new VallaraArrayList which is a clone of the list of objects in this.  At the moment, this
		/// is implemented using a clone, but this is subject to change.  Note that the clone resulting
		/// is an array list, not a collection.
		/// </summary>
		public VallaraArrayList NewVector() {
            // Markers are resolved before the list is built from the used slots, so it holds real
            // elements.
            _checkThreading(false);
            ResolveAllMarkers();
            return new VallaraArrayList(_contents, _count);
		}
		
		/// <summary>
		/// Makes this collection equivalent to a sort/restricting values-null collection.
		/// </summary>
		public void Detach() {
            // Afterwards the collection is writable, unsorted and unrestricted: Add appends, key
            // lookups no longer use the comparator, the thread check is skipped, and the
            // sort-setting methods throw.
            _restrictingValues = null;
            _sortExpressions = new VallaraExpression[0];
            _sortBits = 0;
            _isReadOnly = false; // we're owning this now
            _isDetached = true;          
		}
        
        /// <summary>
        /// KeyComparator reads a marker's stored values by position against whatever expressions it
        /// is given, so markers are resolved first unless the expressions are the collection's own.
        /// </summary>
        KeyComparator _createComparer(PrinoraContext ctx, VallaraExpression[] expressions, int sortBits) {
            if (expressions != _sortExpressions)
                ResolveAllMarkers();
            return new KeyComparator(ctx, expressions, sortBits);
        }
        
        KeyComparator _createComparer() {
            return _createComparer(null, _sortExpressions, _sortBits);
        }
        
        KeyComparator _createComparer(VallaraExpression[] expressions, int sortBits) {
            return _createComparer(null, expressions, sortBits);
        }
        
        KeyComparator _createComparer(PrinoraContext ctx) {
            return _createComparer(ctx, _sortExpressions, _sortBits);
        }
        
		int _lookupKey(object[] key) {
            return _lookupKey(null, key);
		}
		
		/// <summary>
		/// Detached collections compare keys without the sort comparator; all others build a
		/// comparator on the current sort expressions, which must therefore exist.
		/// </summary>
		int _lookupKey(PrinoraContext context, object[] key) {
            if (_isDetached) {
                return VallaraArray.Lookup(_contents, _count, key);
            }
            else {
                using (KeyComparator x = _createComparer(context)) {
                    return VallaraArray.Lookup(_contents, _count, key, x);
                }
            }
		}		
		
        /// <inheritdoc />
        public int LookupSorted(Object element) {
            // Always uses the sort comparator, even for a collection that has no sort expressions.
            _checkThreading(false);                
            using (KeyComparator x = _createComparer()) {
                return VallaraArray.Lookup(_contents, _count, element, x);
            }
        }
        
		/// <summary>
		/// Sorted collections use the sort comparator; others fall back to a plain lookup. A
		/// negative result encodes the insertion point, which _add decodes as -(i+1).
		/// </summary>
		int _lookupObject(PrinoraContext context, object element) {
            if (_sortExpressions.Length > 0) {
                using (KeyComparator x = _createComparer(context)) {
                    return VallaraArray.Lookup(_contents, _count, element, x);
                }
            }
            else
                return VallaraArray.Lookup(_contents, _count, element);
        }
        
        int _lookupObject(object element) {
            return _lookupObject(null, element);
        }

        /// <inheritdoc />
        public int LookupObject(VallaraExpression predicate, PrinoraContext context) {
            _checkThreading(false);                
            // Linear scan that resolves markers while walking; context must not be null because
            // its query context is read for every element.
            for (int i = 0; i < _count; i++) {
                if (predicate.EvalPredicate(context.QueryContext, _getObjectAt(i)))
                    return i;
            }
            return -1;
        }
        
        /// <inheritdoc />
        public int MatchObject(VallaraExpression keyExp, VallaraEvaluationContext evalContext, String str, bool ignoreCase) {
            _checkThreading(false);
            // With ignoreCase the key is upper-cased, and for string domains str is also
            // upper-cased before conversion.
            String key = ignoreCase ? str.ToUpper() : str;
            int matched = 0;
            bool first = true;

            bool isString = false;
            VallaraDomain domain = keyExp.Domain;
            if (domain is VallaraString.Domain)
                isString = true;
            
            if (ignoreCase && isString)
                str = str.ToUpper(); // prepare for comparison
                
            // The converted value is used only by the non-string branch, where it is compared
            // through the key domain.
            object testValue = domain.ConvertValue(str);
            
            using (PrinoraContext ctx = PrinoraContext.FromExpressionContext(evalContext)) {
                for (int i = 0; i < _count; i++) {
                    // Walks the elements, compares each non-null key value with the search string,
                    // and returns the first index where the clamped comparison sign differs from
                    // the previous one. Example: values A, B, D against C give -1, -1, +1, so the
                    // result is 2.
                    Object value = keyExp.GetValue(ctx, _getObjectAt(i));
                    if (value != null) {
                        int cmp = 0;
                        if (isString) {
                            String valueString = ignoreCase ? value.ToString().ToUpper() : value.ToString();    
                            cmp = valueString.CompareTo(key);
                        }
                        else
                            cmp = domain.CompareValues(value, testValue);
                        // Clamping to -1, 0 or +1 lets a sign change be spotted by comparing with
                        // the previous result.
                        if (cmp > 0)
                            cmp = +1;
                        else if (cmp < 0)
                            cmp = -1;
                        if (cmp != matched && !first)
                            return i;
                        matched = cmp;
                        first = false;
                    }
                }
            }

            // With no sign change, the result is _count when every value compared greater and 0
            // otherwise, including when every value was null.
            if (matched > 0)
                return _count;

            return 0;
        }
		
        /// <inheritdoc />
        public object GetObjectAtKey(object[] key) {
            _checkThreading(false);                
            // A miss returns null; a hit is read through the indexer, so a marker at that position
            // is resolved.
            int index = _lookupKey(key);
            return index >= 0 ? this[index] : null;
        }
		
		/// <summary>
		/// GetObjectAtKey() but you pass the values directly rather than passing an array.
		/// </summary>
        public object GetObjectAtValue(params object[] values) {
            _checkThreading(false);                
            return GetObjectAtKey(values);
        }

        /// <inheritdoc />
        public object FindObjectAtKey(object[] key) {
            _checkThreading(false);                
            // Also throws when the key is found but the slot holds null, since both cases look the
            // same here.
            object ret = GetObjectAtKey(key);
            if (ret == null)
                throw VallaraCore.InternalError("Key " + VallaraArray.Format(key) + " not found in collection " + this);
            return ret;
        }

		/// <summary>
		/// FindObjectAtKey() but you pass values directly rather than an array of values
		/// </summary>
        public object FindObjectAtValue(params object[] values) {
            _checkThreading(false);                
            return FindObjectAtKey(values);
        }
		
        /// <inheritdoc />
        public object LookupObject(object element) {
            _checkThreading(false);                
            // Returns the stored element, which may be a different instance from the argument when
            // the sort keys compare equal.
            int index = _lookupObject(element);
            return index >= 0 ? this[index] : null;
        }
        
        /// <inheritdoc />
		public int LookupKey(object[] key) {
            return LookupKey(null, key);
		}

        /// <inheritdoc />
		internal int LookupKey(PrinoraContext context, object[] key) {
            _checkThreading(false);                
            return _lookupKey(context, key);
		}		
		
        /// <inheritdoc />
        public IEnumerator GetEnumerator() {
            _checkThreading(false);                
            return new VallaraCollectionIterator(this);
        }

        /// <inheritdoc />
        public VallaraCollectionIterator GetCollectionIterator(object element) {
            _checkThreading(false);
            // A null element starts the iterator at -1; a missing element passes on the negative
            // insertion code from _lookupObject.
            int index = (element == null) ? -1 : _lookupObject(element);
            return new VallaraCollectionIterator(this, index);
        }

        // interface IPrinoraCollection
        internal IEnumerable GetRawEnumerable() {
            // The thread check is deferred to enumeration time, when the raw enumerable's
            // GetEnumerator runs.
            return new PrinoraRawCollectionEnumerable(this);
        }

        public VallaraCollectionIterator GetRawCollectionIterator() {
            _checkThreading(false);
            return new VallaraCollectionIterator(this, true);
        }
                
        public IEnumerator GetPageIterator(int startPage, int pageLength, int lastPageLength) {
            _checkThreading(false);
            return new VallaraCollectionIterator(this, "", startPage, pageLength, lastPageLength);
        }

        public IEnumerator GetPageIterator(int maximumRows, int startRowIndex) {
            _checkThreading(false);
            // Integer division picks the page: 10 rows per page and start row 25 give page 2, and
            // the remainder is dropped. A maximumRows of zero throws DivideByZeroException.
            int startPage = startRowIndex / maximumRows;
            return new VallaraCollectionIterator(this, "", startPage, maximumRows, maximumRows);
        }
        
        public VallaraIterator NewPageIterator(string name, int startPage, int pageLength, int lastPageLength) {
            _checkThreading(false);
            return new VallaraCollectionIterator(this, name, startPage, pageLength, lastPageLength);
        }

        VallaraBaseObject _tryResolveMarkerInCache(PrinoraMarker marker) {
            // Starts from the resolver's class map and switches to the cache's map for the
            // marker's factory when they differ, then looks the primary key up while holding the
            // cache's memory lock. A null result makes _loadPage ask the resolver.
            VallaraClassMap cm = _markerResolver.ClassMap;
            VallaraCache cache = cm.Cache;
            if (cm.Factory != marker.Factory)
                cm = cache.GetClassMap(marker.Factory);
            using (new PrinoraLocker(cache.MemorySyncRoot, false)) {
                return cm.BizlogGetObjectAtKey(marker.PrimaryKeyValues);
            }
        }
        
        int _loadPage(int index) {
            return _loadPage(index, false);
        }
        
        /// <summary>
        /// Merges a resolved batch into the slots starting at index and returns how many slots it
        /// moved past. A null or empty batch clears that one slot and counts as 1. Example: slots
        /// M1, M2, X with batch o1, o2 matching the two markers give o1, o2, X and return 2.
        /// </summary>
        internal int ResolveMarkers(int index, VallaraBaseObject[] result)  {
            lock (this) {
				if (result == null || result.Length == 0) {
                    _contents[index] = null;
                    return 1;
                }
                VallaraCollection.KeyComparator mc = _createComparer();
                using (mc) {
                    int j = 0;
                    int start = index;
                    // Contents and batch are walked together with the sort comparator; the walk
                    // stops at the end of either the batch or the array.
                    while (j < result.Length && index < _contents.Length) {
                        VallaraBaseObject instance = result[j];
                        int cmp = mc.Compare(_contents[index], instance);
                        if (cmp == 0) {
                            _contents[index] = instance;
                            ++index; ++j;
                        }
                        else if (cmp > 0) {
							// The slot sorts after this batch item, so the item has no slot here
							// and is skipped.
							++j;
						}
                        else { // compare < 0 - happens in Find
                            // The slot sorts before the current batch item, so the batch holds
                            // nothing for it.
                            if (_contents[index] is PrinoraMarker) { 
                                PrinoraMarker marker = (PrinoraMarker) _contents[index];
                                // A marker is tried in the cache while still on the first batch
                                // item or when it has the same factory as the item; otherwise the
                                // walk stops early.
                                if (j == 0 || marker.Factory == instance.GetFactory()) {
                                    _contents[index] = _tryResolveMarkerInCache((PrinoraMarker) _contents[index]);								
                                }
                                else {
                                    break; // no point carrying one by in case this collection
                                           // contains this marker twice in a row...
                                }
							}
                            ++index;
                        }
                }
                return index - start;
                }
            } // synchronized
        }

        int _loadPage(int index, bool tryToAllResolve) {
            // A single cache hit fills just this slot and counts as 1. Otherwise the resolver
            // returns a batch, tryToAllResolve is passed along, and ResolveMarkers merges it.
            VallaraCore.Assert(_markerResolver != null);
            VallaraBaseObject obj = _tryResolveMarkerInCache((PrinoraMarker) _contents[index]);
            if (obj != null) {
                _contents[index] = obj;
                return 1;
            }

            VallaraBaseObject[] result = _markerResolver.ResolveMarker(this, (PrinoraMarker) _contents[index], tryToAllResolve);
            return ResolveMarkers(index, result);
        }
        
        /// <summary>
        /// Under the collection's lock, slots are walked and each marker page is resolved, skipping
        /// forward by the count each page reports. The resolver is then dropped, so later reads no
        /// longer try to resolve. Without a resolver nothing happens and markers stay in place.
        /// </summary>
        internal void ResolveAllMarkers() {
            VallaraCollection locker;
            Monitor.Enter(locker = this);
            try {
                if (_markerResolver != null) {
                    // don't use _markerResolver beyond below or along _loadPage - could have been set
                    // to null in between!!
                    int index = 0;
                    while (index < _count) {
                        if (GetRawValueAt(index) is PrinoraMarker)
                            index += _loadPage(index, true);
                        else
                            index++;
                    }
                    _markerResolver = null;
                }
            }
            finally { Monitor.Exit(locker); }
        }
  
        /// <summary>
        /// Returns whether a real sort is needed. A single index expression naming _indexOrigin, or
        /// the same expressions array, only needs a sort when the bits differ. Example: current
        /// keys Name, Age and requested key Name on the same property with equal bits gives false,
        /// and markers are not resolved. Anything else resolves all markers and returns true.
        /// </summary>
        bool _prepareSort(VallaraExpression[] expressions, int sortBits) {
            if (expressions.Length == 1 && expressions[0] is VallaraIndexExpression) {
                VallaraIndex index = ((VallaraIndexExpression) expressions[0]).Index;
                if (index == _indexOrigin) {
                    return sortBits != _sortBits;
                }
            }
            if (expressions == _sortExpressions)
                return sortBits != _sortBits;

            if (_sortExpressions != null && expressions.Length <= _sortExpressions.Length) {
                int j = 0;
                while (j < expressions.Length) {
                    if (expressions[j] is VallaraPropertyExpression) {
                        VallaraProperty property = ((VallaraPropertyExpression) expressions[j]).Property;
                        if (_sortExpressions[j] is VallaraPropertyExpression) {
                            if (property == ((VallaraPropertyExpression) _sortExpressions[j]).Property) {
                                ++j;
                                continue;
                            }
                        }
                    }
                    break;
                }
                if (j == expressions.Length) {
                    // no point resolving all markers if the "new" sort keys are the first few
                    // "old" ones (with the same property info)
                    return sortBits != _sortBits;
                }
            }
            ResolveAllMarkers();
            return true;
        }
        
        void _sortArray(PrinoraContext context) {
            _sortArray(context, _contents, _count, _sortExpressions, _sortBits);
        }

        /// <summary>
        /// Compares precomputed key tuples instead of elements, so each sort expression is
        /// evaluated once per element rather than once per comparison.
        /// </summary>
        class ValueComparator: IComparer {
            VallaraExpression[] _expressions;
            int _sortBits;
            object[] _source;
            
            public ValueComparator(object[] source, VallaraExpression[] exprs, int sortBits) {
                _source = source;
                _expressions = exprs;
                _sortBits = sortBits;
            }
            
            /// <summary>
            /// The array argument is not used; the same two positions are swapped in _source,
            /// keeping the element array aligned with the key array being sorted.
            /// </summary>
            public void SwapValue(object[] array, int p, int q) {
                object temp = _source[p];
                _source[p] = _source[q];
                _source[q] = temp;
            }
            
            public int Compare(object x, object y) {
                object[] xx = (object[]) x;
                object[] yy = (object[]) y;
                // Null key tuples, which come from null elements, order before all others.
                if (xx == null)
                    return yy == null ? 0 : -1;
                if (yy == null)
                    return +1;
                for (int i = 0; i < _expressions.Length; i++) {
                    // have to use domain compare here, cos keys just contain values of the property we use, not our owner!!
                    int cmp = _expressions[i].Domain.CompareValues(xx[i], yy[i]);
                    if (cmp != 0) {
                        // Bit i of _sortBits flips key i: with sortBits 2 a difference on the
                        // second key is negated, making that key descending.
                        return ((_sortBits & (1 << i)) == 0) ? cmp : -cmp;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Builds one key tuple per used slot: a marker supplies its stored values, any other
        /// element has each expression evaluated, and a null element keeps a null key. Sorting the
        /// keys then reorders source through SwapValue.
        /// </summary>
        static void _sortArray(PrinoraContext context, object[] source, int count, VallaraExpression[] sortExpressions, int sortBits) {
            object[] key = new object[count]; // the sort keys
            
            for (int i = 0; i < count; i++) {				
                Object el = source[i];
                if (el == null)
                    continue;
                if (el is PrinoraMarker) {
                    key[i] = ((PrinoraMarker) el).Values;
                }
                else {
                    object[] values = new object[sortExpressions.Length];
                    for (int j = 0; j < sortExpressions.Length; j++) 
                        values[j] = sortExpressions[j].GetValue(context, el);
                    key[i] = values;
                }                
            }
            
            ValueComparator comparator = new ValueComparator(source, sortExpressions, sortBits);
            VallaraArray.Sort(key, comparator, new VallaraArray.SwapDelegate(comparator.SwapValue));
        }
        
        /// <inheritdoc />
        [return: LikeThis]
        public VallaraCollection Sorted(VallaraExpression[] expressions, int sortBits) {
            // Only the copy is sorted; this collection keeps its order, though _prepareSort may
            // resolve its markers. The result carries the requested expressions and bits, no
            // restricting values, and this collection's read-only flag, resolver and index origin.
            _checkThreading(false);                            
            object[] contents;
            bool needSort = _prepareSort(expressions, sortBits);
            
            if (_count > 1) {
                contents = new object[_count];
                Array.Copy(_contents, 0, contents, 0, _count);
                if (needSort) {
                    using (PrinoraContext ctx = PrinoraContext.FromLazyScopeEvaluator()) {
                        _sortArray(ctx, contents, _count, expressions, sortBits);
                    }
                }
            }
            else {
                // With zero or one element no sort can change the order, so the used slots are
                // cloned as they are.
                contents = VallaraArray.Clone(_contents, 0, _count);
            }
            return NewCollection(contents, expressions, sortBits, null, _isReadOnly, _markerResolver, _indexOrigin); // don't clone - the array is reused not the elements
        }
        
        /// <inheritdoc />
        [return: LikeThis]
        public VallaraCollection Sorted(VallaraExpression expression) {
            _checkThreading(false);
            return Sorted(new VallaraExpression[] { expression }, 0);
        }
        
        /// <inheritdoc />
        [return: LikeThis]
        public VallaraCollection Sorted(VallaraProperty prop) {
            _checkThreading(false);
            return Sorted(prop.Expression);
        }
        
        /**
        * @return a clone of the list of objects sorted by a comma-delimited list of expressions,
        * with each expression being in the current class.
        */
        /// <inheritdoc />
        [return: LikeThis]
        public VallaraDatasource SortedBy(String expressionsStr) {
            _checkThreading(false);
            // An empty expression string or at most one element returns _smartClone, which is this
            // collection itself when it is read-only.
            if (string.IsNullOrEmpty(expressionsStr))
                return _smartClone();
            if (_count <= 1)
                return _smartClone();
            
            var vec = new VallaraArrayList();
            int sortBits = _eltDomain.ParseSortExpressions(expressionsStr, vec);
            VallaraExpression[] expressions = new VallaraExpression[vec.Count];
            vec.CopyTo(expressions);

            return Sorted(expressions, sortBits);
        }
    
        /// <inheritdoc />
        public VallaraDatasource SortedBy(IComparer comparator) {
            // Markers are resolved and the used slots are sorted with the caller's comparer. The
            // result has no sort expressions and no resolver, so it cannot be searched by keys.
            _checkThreading(false);
            if (comparator == null)
                return _smartClone();
            if (_count <= 1)
                return _smartClone();
            ResolveAllMarkers();
            object[] result = new object[_count];
            Array.Copy(_contents, 0, result, 0, _count);
            VallaraArray.Sort(result, comparator);
            return NewCollection(result, null, 0, null, _isReadOnly);
        }

        /**
        * Sorts a collection again in the event that the values of sort fields have changed.
        */
        void _sort() {
            // Sorts this collection's own array in place by its current sort settings, with a
            // fresh lazy-scope context.
            _checkThreading(true);
            using (PrinoraContext ctx = PrinoraContext.FromLazyScopeEvaluator()) {
                _sortArray(ctx);
            }
        }

        void _sort(PrinoraContext ctx) {
            _checkThreading(true);
            _sortArray(ctx);
        }

        /// <inheritdoc />
        public void SortAgain() {
            _checkThreading(true);
            _sort();
        }
        
        /// <inheritdoc />
        internal void SortAgain(PrinoraContext ctx) {
            _checkThreading(true);
            _sort(ctx);
        }
        
        /// <inheritdoc />
        public void CheckSorted() {
            // Compares each pair of neighbouring slots as stored, so markers are compared by their
            // stored key values, and throws on the first pair out of order, naming both elements
            // and the sort expressions.
            using (PrinoraContext ctx = PrinoraContext.FromLazyScopeEvaluator()) {
                CheckSorted(ctx);
            }
        }
        
        /// <inheritdoc />
        internal void CheckSorted(PrinoraContext context) {
            _checkThreading(false);
            using (KeyComparator x = _createComparer(context)) {
                for (int i = 1; i < _count; ++i) {
                    object curr = GetRawValueAt(i);
                    if (x.Compare(GetRawValueAt(i-1), curr) > 0)
                        throw new VallaraException("collection out of order: " + GetRawValueAt(i-1) + " > " + curr + " (sortedBy=" + VallaraArray.Format(_sortExpressions) + ")");
                }
            }
        }
        
        /// <inheritdoc />
        public void Reverse() {
            _checkThreading(true);
            // Swaps mirrored pairs; with an odd count the middle slot stays put.
            for (int e = _count / 2, i = 0; i < e; ++i) {
                int j = _count - i - 1;
                Object t = GetRawValueAt(i);
                _setObjectAt(i, _getObjectAt(j));
                _setObjectAt(j, t);
            }
            // assume that sort order has also been inverted.
            if (_sortExpressions != null) {
                // The bitwise complement flips every key's direction: bits 0 become all ones, so
                // every key turns descending.
                _sortBits = ~_sortBits;
            }
        }        
        
        // Do not even try to use CLS compliant signature here, cast will throw errors
        // Please test thoroughly before changing signature.
        // Other availabe signatures are deprecated.
        /// <inheritdoc />
        [return: LikeThis]
        public VallaraCollection SuchThat(VallaraExpression expression) {
            return SuchThat(expression, -1);
        }

        // Same Here, please use this signature only.
        /// <inheritdoc />
        public VallaraCollection SuchThat(VallaraExpression expression, int maxRows) {
            return SuchThat(null, expression, maxRows);
        }

        /// <inheritdoc />
        internal VallaraCollection SuchThat(PrinoraContext ctx, VallaraExpression expression) {
            return SuchThat(ctx, expression, -1);
        }
        
        /// <inheritdoc />
        internal VallaraCollection SuchThat(PrinoraContext context, VallaraExpression expression, int maxRows) {
            _checkThreading(false);
            // An empty collection or null predicate returns _smartClone. maxRows below 1 means no
            // limit; otherwise the scan stops after maxRows matches, for example at most 3 of 10
            // elements for maxRows 3.
            if (_count == 0 || expression == null)
                return _smartClone();
            
            int vecCount = maxRows < 1 ? _count : Math.Min(_count, maxRows);
            object[] vec = new object[vecCount];
            int vecIndex = 0;
            // a context may not be required since in the case of a PrinoraProperty (Field) that is not lazily initialized on Class,
            // no resolution into another Class will be done.
            // However, it is safer to assume that the context will be used and non null in most cases.
            using (PrinoraContext ctx = PrinoraContext.FromSourceContext(context, false)) {
                for (int i = 0; i < _count; i++) {
                    Object element = _getObjectAt(i);
                    // Null elements are skipped before the predicate runs; matches keep their
                    // relative order.
                    if (element != null && expression.EvalPredicate(ctx.QueryContext, element)) {
                        vec[vecIndex++] = element;
                        if (vecIndex == vecCount) 
                            break; // because there maybe more objects in the collection than what was requested.
                    }
                }
            }
            
            object[] contents;
            // When every slot matched and the array has no spare capacity, the result shares this
            // collection's array; otherwise the matched prefix is copied into an exact-size array.
            if (vecIndex != _count || vecIndex != _contents.Length) {
                contents = new object[vecIndex];
                Array.Copy(vec, 0, contents, 0, vecIndex);
            }
            else {
                if (_contents.Length == _count)
                    contents = _contents;
                else
                    contents = VallaraArray.Clone(_contents, 0, _count);
            }
            // The result keeps the sort expressions and bits but drops restricting values.
            return NewCollection(contents, _sortExpressions, _sortBits, null, _isReadOnly);
        }
        
        /// <inheritdoc />
        [return: LikeThis]
        public VallaraCollection SuchThat(String expressionStr) {
            return SuchThat(expressionStr, -1);
        }

        /// <inheritdoc />
        public VallaraCollection SuchThat(String expressionStr, int maxRows) {
            _checkThreading(false);
            if (_count == 0 || expressionStr == null)
                return _smartClone();

            // The string is parsed as a predicate on the element domain, so its names refer to
            // element properties.
            VallaraExpression expression = _eltDomain.ParsePredicate(expressionStr);
            return SuchThat(expression, maxRows);
        }
		
        /// <inheritdoc />
        public object FirstElementSuchThat(VallaraExpression predicate) {
            _checkThreading(false);
            
            using (PrinoraContext ctx = PrinoraContext.FromLazyScopeEvaluator()) {
                // Returns the first element, resolved if needed, for which the predicate holds;
                // null elements are passed to the predicate too. Null means no match.
                for (int i = 0; i < _count; i++) {
                    object element = _getObjectAt(i);
                    if (predicate.EvalPredicate(ctx.QueryContext, element))
                        return element;
                }
            }
			return null;
        }
        
        /// <inheritdoc />
		public object FirstElementSuchThat(String expressionStr) {
            _checkThreading(false);
            if (_count == 0 || expressionStr == null)
                return null;
            
            VallaraExpression predicate = _eltDomain.ParsePredicate(expressionStr);
            return FirstElementSuchThat(predicate);
        }     
		
        /// <inheritdoc />
        internal static bool Matches(object element, VallaraExpression[] expressions, object[] values) {
            using (PrinoraContext ctx = PrinoraContext.FromLazyScopeEvaluator()) {
                for (int j = 0; j < values.Length; j++) {
                    VallaraExpression expression = expressions[j];
                    // A null value for a non-nullable key acts as a wildcard and is skipped.
                    // values may be shorter than expressions, matching only the leading keys:
                    // values 5, null with a non-nullable second key compare only the first.
                    if (values[j] == null && !expression.Domain.IsNullable)
                        continue;
                        
                    // VERY important to use expression's domain here - because it may be a BaseObject domain when used
                    // by ClassMap.p_lookupForeignObjectMultipleValue, for example.
                    if (expression.Domain.CompareValues(values[j], expression.GetValue(ctx, element)) != 0)
                        return false;
                }
            }
			return true;
        }

        bool _matches(Object element, object[] values) {
            return Matches(element, _sortExpressions, values);
        }

        /// <inheritdoc />
        [return: LikeThis]
        public VallaraCollection DistinctOn(VallaraExpression[] expressions) {
            _checkThreading(false);
            if (expressions == null || expressions.Length == 0)
                return _smartClone();
            if (_count <= 1)
                return _smartClone();
            VallaraExpression expression;
            // Several keys are combined into one VallaraHashKey expression, so that a single hashtable
            // can spot duplicate tuples.
            if (expressions.Length == 1) {
                expression = expressions[0];
            }
            else {
                Type objectArrayType = typeof(object[]);
                MethodInfo method = VallaraReflect.GetStaticMethod(typeof(VallaraHashKey), "Make", new Type[] { objectArrayType });
                VallaraDomain domain = VallaraDomain.ForType(typeof(VallaraHashKey));
                VallaraExpression arrayExp = new VallaraArrayExpression(VallaraDomain.ForType(objectArrayType), expressions);
                expression = new VallaraJavaMethodExpression(null, method, new VallaraExpression[] { arrayExp }, domain);
            }

            return DistinctOn(expression);
        }
        
        /// <inheritdoc />
        [return: LikeThis]
        public VallaraCollection DistinctOn(VallaraExpression expression) {
            _checkThreading(false);
            if (_count <= 1)
                return _smartClone();
            
            // Keeps the first element for each distinct value in order. All elements whose value
            // is null collapse into the first such element, and null elements are dropped.
            object[] vec = new object[_count];
            int vecIndex = 0;
            VallaraHashtable keys = new VallaraHashtable();
            bool containNull = false;
            using (PrinoraContext ctx = PrinoraContext.FromLazyScopeEvaluator()) {
                for (int i = 0; i < _count; i++) {
                    Object element = _getObjectAt(i);
                    if (element == null)
                        continue;
                    Object value = expression.GetValue(ctx, element);
                    if (value == null) {
                        if (!containNull) {
                            vec[vecIndex++] = element;
                            containNull = true;
                        }
                    }
                    else {
                        if (keys[value] == null) {
                            vec[vecIndex++] = element;
                            keys[value] = element;
                        }
                    }
                }
            }
            
            object[] contents;
            // When nothing was dropped the result shares this collection's array; otherwise the
            // kept prefix is copied. Sort expressions and bits carry over, restricting values do
            // not.
            if (vecIndex != _count) {
                contents = new object[vecIndex];
                Array.Copy(vec, 0, contents, 0, vecIndex);
            }
            else {
                contents = _contents;
            }
            return NewCollection(contents, _sortExpressions, _sortBits, null, _isReadOnly);
        }

        /// <inheritdoc />
        [return: LikeThis]
        public VallaraCollection DistinctOn(string expressionsStr) {
            _checkThreading(false);
            if (string.IsNullOrEmpty(expressionsStr))
                return _smartClone();
            if (_count <= 1)
                return _smartClone();
            // The string is parsed into expressions of the element domain before the tuple-based
            // overload runs.
            VallaraExpression[] expressions = _eltDomain.ParseExpressions(expressionsStr);
            return DistinctOn(expressions);
        }

		/// <summary>
		/// A missing array gets at least 8 slots; a full one grows to the larger of the requested
		/// size and double its length. Example: 8 slots, all used, and one more add gives 16.
		/// </summary>
		void _ensureCapacity(int capacity) {
            if (_contents == null) {
                _contents = new object[capacity < 8 ? 8 : capacity];
            }
            else if (_contents.Length < capacity) {
                int x = Math.Max(capacity, 2 * _contents.Length);
                object[] y = new object[x];
                Array.Copy(_contents, 0, y, 0, _contents.Length);
                _contents = y;
            }
        }
        
		/// <summary>
		/// Restricting values are written into the element first, then the tail moves right one
		/// slot. Example: inserting x at 1 into a, c gives a, x, c.
		/// </summary>
		void _insert(int i, object element) {
            if (_restrictingValues != null)
                _applyRestrictingValues(element);
			_ensureCapacity(_count + 1);
			Array.Copy(_contents, i, _contents, i + 1, _count - i);
			_setObjectAt(i, element);
			_count++;
		}
		
		/// <summary>
		/// Restricting value i is written through sort expression i with a null evaluation context,
		/// so the inserted element carries the restricted leading keys.
		/// </summary>
		void _applyRestrictingValues(object element) {
            for (int i = 0; i < _restrictingValues.Length; i++)
				// set value to the restricting value
                _sortExpressions[i].SetValue((VallaraEvaluationContext)null, element, _restrictingValues[i]);
        }

        /// <summary>
        /// Sorted collections decode a negative lookup into an insertion point: -3 becomes 2. With
        /// addIsNew an element whose keys are already present is refused and -1 returned. Unsorted
        /// collections append without going through _insert, so restricting values are not written
        /// on that path.
        /// </summary>
        int _add(PrinoraContext context, object element, bool addIsNew) {
            if (_sortExpressions != null && _sortExpressions.Length > 0) {

                int i = _lookupObject(context, element);
                if (i < 0)
                    i = -(i + 1); // key was not found.
                else if (addIsNew)
                    return -1;
                _insert(i, element);
                return i;
            }
            else {
                if (addIsNew) {
                    if (_lookupObject(context, element) >= 0)
                        return -1;
                }
                _ensureCapacity(_count + 1);
                _setObjectAt(_count, element);
                ++_count;
                return _count - 1;
            }
        }

        /**
        * Add the object to the sorted list - if an equal object (we use equals, not ==) is
        * found, then the new object replaces the old one.
        * @return the index of the added object.
        */
        int _addOrReplaceSorted(PrinoraContext context, object element) {
            // An element with equal keys is overwritten in place through the indexer; otherwise it
            // is inserted at the decoded point. The raw lookup code is returned, so after an
            // insert at position 2 the caller gets -3.
            int i = _lookupObject(context, element);
            if (i >= 0) {
                this[i] = element;
            }
            else {
                _insert(-(i+1), element);
            }
            return i;
        }

        /// <inheritdoc />
        public void AddIfNew(object element) {
            _checkThreading(true);            
            _add(null, element, true);
        }

        /// <summary>
        /// Each element goes through _add with addIsNew set, so ones whose keys are already present
        /// are skipped and duplicates inside the source are added only once.
        /// </summary>
        internal void AddIfNewFromCollection(PrinoraContext context, IEnumerable enumerable) {
            _checkThreading(true);
            foreach (var element in enumerable)
                _add(context, element, true);
        }

        /// <inheritdoc />
        public void AddIfNewFromCollection(IEnumerable enumerable) {
            AddIfNewFromCollection(null, enumerable);
        }

        /// <inheritdoc />
        public void InsertCollection(IEnumerable enumerable) {
            _checkThreading(true);
            // Each element goes through the public Add, so duplicates are kept and the thread is
            // checked per element.
            foreach (var element in enumerable)
                Add(element);
        }
        
        internal void AddEnumeration(PrinoraContext context, IEnumerator enumer) {
            _checkThreading(true);
            // Adds every remaining item of the enumerator, duplicates included; items already
            // consumed before the call are not added.
            while (enumer.MoveNext()) {
                _add(context, enumer.Current, false);
            }
        }
                
        /// <inheritdoc />
        public void AddEnumeration(IEnumerator enumer) {
            AddEnumeration(null, enumer);
        }
        
        /// <inheritdoc />
        public void AddArrayList(VallaraArrayList v) {
            _checkThreading(true);            
            // Appends or inserts each list item through Add in list order, keeping duplicates.
            for (int i = 0; i < v.Count; i++) {
                Add(v[i]);
			}
        }

        internal int AddOrReplaceObject(PrinoraContext context, object element) {
            _checkThreading(true);            
			return _addOrReplaceSorted(context, element);
		}
		
		/// <inheritdoc />
		public int AddOrReplaceObject(object element) {
            _checkThreading(true);            
			return _addOrReplaceSorted(null, element);
		}
		
		/// <inheritdoc />
        public void AddOrReplaceFromCollection(IEnumerable enumerable) {
            _checkThreading(true);            
            // Each element either replaces the stored element with equal keys or is inserted, so
            // later duplicates in the source win.
            foreach (var element in enumerable)
				_addOrReplaceSorted(null, element);
        }
        
        /// <inheritdoc />
        public void FillFrom(IEnumerable enumerable) {
            _checkThreading(true);            
            foreach (var element in enumerable) {
                // Without restricting values every element is added; otherwise only elements whose
                // leading keys match them.
                if (_restrictingValues == null || Matches(element, _sortExpressions, _restrictingValues))
                    Add(element);
            }
        }

        /// <summary>
        /// Shifts the tail left and clears the freed last slot so it no longer references the
        /// element. Example: removing index 1 from a, b, c leaves a, c.
        /// </summary>
        void _removeAt(int i) {
            Array.Copy(_contents, i + 1, _contents, i, _count - (i + 1));
			_count--;
			_contents[_count] = null;
        }

        void _setCount(int len) {
			// Clears each slot being cut off before lowering the count.
			for (int i = _count - 1; i >= len; i--)
				_contents[i] = null;
            _count = len;			
        }

        /// <inheritdoc />
        public void Replace(object originalObject, object newObject) {
            _checkThreading(true);            
            // The replacement goes in at the old index and is not repositioned by its sort keys;
            // _insert still writes restricting values into it.
            int index = IndexOf(originalObject);
            if (index == -1)
                throw VallaraCore.InternalError("Object not exist in collection builder " + originalObject);
            Remove(originalObject);
            Insert(index, newObject);
        }

        /** @return the removed object or null if the index is out of bounds. */
        public object RemoveObjectAt(int i) {
            _checkThreading(true);            
            // An out-of-range index returns null instead of throwing. The value is read through
            // the indexer, so a marker is resolved before removal.
            if (i < 0 || i >= _count)
                return null;
            object value = this[i];
            _removeAt(i);
            return value;
        }

        internal object TryRemoveObject(PrinoraContext context, object element) {
            _checkThreading(true);            
            // A miss gives a negative lookup code, which RemoveObjectAt treats as out of range and
            // answers with null.
            int i = _lookupObject(context, element);
            return RemoveObjectAt(i);
        }

        public object TryRemoveObject(object element) {
            return TryRemoveObject(null, element);
        }

        public void TruncateAt(int index) {
            _checkThreading(true);            
            // Keeps the first index elements and clears the rest.
            _setCount(index);
        }

        [return: LikeThis]
        public VallaraCollection CompactMerge(VallaraCollection col2) {
            return CompactMerge(null, col2);
        }
        
        /// <inheritdoc />
        internal VallaraCollection CompactMerge(PrinoraContext context, VallaraCollection col2) {
            /**
            * Merge two collections together intelligently, with a view to allowing sharing of underlying array
            * at least in the optimal cases.  
            */
            int len1 = _count;
            int len2 = col2._count;
            // An empty receiver returns col2 itself, not a copy; an empty col2 returns a copy of
            // this, or this itself when read-only.
            if (len1 == 0)
                return (col2);
            if (len2 == 0)
                return (_smartClone());
            VallaraCollection.KeyComparator cmp = _createComparer(context);
            using (cmp) {
                Object startValue = col2.GetRawValueAt(0);
                Object endValue = col2.GetRawValueAt(len2 - 1);
                int i = 0;
                while (i < len1 && cmp.Compare(startValue, GetRawValueAt(i)) > 0)
                    ++i;
                int j = len1;
                while (j > 0 && cmp.Compare(endValue, GetRawValueAt(j-1)) < 0)
                    --j;
                // col2's range covers every element of this collection, so col2 replaces it
                // entirely.
                if (i == 0 && j == len1) {
                    // we have exactly the same set of tuples as this collection
                    return (col2._smartClone());
                }
                else if (i > 0 && j < len1) {
                    // the two collections overlap irregularly.  make a new collection out of the two.
                    object[] result = new object[len2 + i + (len1 - j)];
                    // Prefix of this below col2, then all of col2, then the suffix of this above
                    // col2's last key.
                    Array.Copy(_contents, 0, result, 0, i);
                    Array.Copy(col2._contents, 0, result, i, len2);
                    Array.Copy(_contents, j, result, i + len2, len1 - j);
                    return (NewCollection(result, _sortExpressions, _sortBits, null, _isReadOnly, _markerResolver, _indexOrigin));
                }
                else { // one of the two is empty
                    // reuse existing arrays if we can
                    object[] result = new object[len2 + i + (len1 - j)];
                    if (i > 0)
                        Array.Copy(_contents, 0, result, 0, i);
                    Array.Copy(col2._contents, 0, result, i, len2);
                    if (j < len1)
                        Array.Copy(_contents, j, result, i + len2, len1 - j);
                    return NewCollection(result, _sortExpressions, _sortBits, null, _isReadOnly, _markerResolver, _indexOrigin);
                }
            }            
        }

        /// <inheritdoc />
        [return: LikeThis]
        public VallaraCollection MergedWith(IEnumerable enumerable) { 
            _checkThreading(false);
            IEnumerator enumerator = enumerable.GetEnumerator();
			// An enumerable with no items leaves this collection unchanged. Otherwise the
			// enumerator is reset and replayed into a writable copy, so the enumerator must
			// support Reset.
			if (!enumerator.MoveNext())
                return _smartClone();
			enumerator.Reset();
            VallaraCollection newtons = MakeWriteable();
            newtons.AddEnumeration(enumerator);
			return newtons;
        }

        /// <inheritdoc />
        [return: LikeThis]
        public VallaraCollection ExtractRange(int index, int len) {
            // The whole range returns _smartClone; otherwise len slots starting at index are
            // copied, keeping sort settings, restricting values, resolver and index origin.
            _checkThreading(false);
            if (index == 0 && len == _count)
                return _smartClone();
            object[] contents = new object[len];
            Array.Copy(_contents, index, contents, 0, len);
            return NewCollection(contents, _sortExpressions, _sortBits, _restrictingValues, _isReadOnly, _markerResolver, _indexOrigin);
        }

        /// <inheritdoc />
        [return: LikeThis]
        public VallaraCollection Clone(VallaraObjectBuilder builder, bool forEdit) {
            _checkThreading(false);
            // Each element must be a VallaraTransactable and is cloned through the builder's
            // mapping context, which must be a cache mapping context. The result is writable
            // whatever this collection's flag.
            object[] contents = new object[_count];
            using (PrinoraContext ctx = PrinoraContext.FromLazyScopeEvaluator()) {
                for (int i = 0; i < _count; i++) {
                    VallaraTransactable value = (VallaraTransactable) this[i];
                    var mctx = (VallaraCacheMappingContext) builder.MappingContext;
                    value = mctx.Clone(ctx, value, forEdit);
                    contents[i] = value;
                }
            }
            return NewCollection(contents, _sortExpressions, _sortBits, _restrictingValues, false);
        }
		
		/// <summary>
		/// Un-clone this collection, using the mapping context of the objects.
		/// Much more efficient than going through mapping engine for this.
		/// </summary>
        [return: LikeThis]
        internal VallaraCollection UnClone() {
            _checkThreading(false);
            // Only the first element is checked: when it is on the proxy layer, the whole
            // collection is returned unchanged.
            if (_count > 0) {
                VallaraBaseObject first = FirstElement as VallaraBaseObject;
                if (first != null && first.Layer == VallaraBaseObject.LayerEnum.Proxy) {
                    return this;
                }
            }
            object[] contents = new object[_count];
            // Elements that were cloned are replaced by their current cache version; the others
            // are kept as they are.
            for (int i = 0; i < _count; i++) {
                VallaraBaseObject v = (VallaraBaseObject) this[i];
                if (v.Context.ClonedFrom == null)
                    contents[i] = v;
                else
                contents[i] = v.BizlogContext.CurrentInCache;
            }
            return NewCollection(contents, _sortExpressions, _sortBits, _restrictingValues, false);
        }        
		
        internal bool Accepts(object element, object[] restrictingValues) {
            _checkThreading(false);
            // Null restrictions accept every element; otherwise the leading sort keys must match
            // as in Matches.
            return restrictingValues == null || Matches(element, _sortExpressions, restrictingValues);
        }

        internal bool Accepts(object element) {
            return Accepts(element, _restrictingValues);
        }

        /// <inheritdoc />
        public XmlDocument ToXmlDocument() {
            // Each element must be a VallaraBaseObject. With the abstract factory as element
            // domain, each instance is written under its own factory's name; otherwise the element
            // domain's factory writes every item.
            _checkThreading(false);
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Collection");
            root.SetAttribute("elementType", _eltDomain.Name);
            doc.AppendChild(root);
			for (int i = 0; i < Count; i++) {
				VallaraBaseObject instance = (VallaraBaseObject) this[i];
				VallaraBaseObject.Factory domain = _eltDomain == VallaraBaseObject.AbstractFactory ? instance.GetFactory() : (VallaraBaseObject.Factory) _eltDomain;
				
				XmlElement instanceElt = doc.CreateElement(domain.Name);
				root.AppendChild(instanceElt);
				domain.WriteXmlProperties(instanceElt, instance);
            }
            return doc;
        }
        
        /// <inheritdoc />
        public String ToXmlString() {
            _checkThreading(false);
            return ToXmlDocument().OuterXml;
        }

        public VallaraRemoteCollection ToRemoteCollection() {
            _checkThreading(false);
            // Slots are sent as stored, markers included, each converted by the element domain.
            // Sort expressions travel as formatted strings, and the index name is taken from
            // _indexOrigin, else from the primary key for base-object factories.
            Object[] values = new Object[_count];
            for (int i = 0; i < values.Length; ++i) {
                Object keyValue = _contents[i];
                values[i] = _eltDomain.ToRemote(keyValue);
            }
            string[] exprs = _sortExpressions == null ? null : new string[_sortExpressions.Length];
            if (_sortExpressions != null) {
                for (int i = 0; i < _sortExpressions.Length; i++)
                    exprs[i] = _sortExpressions[i].Format(true);
            }
            string indexName = _indexOrigin != null ? _indexOrigin.Name : (_eltDomain is VallaraBaseObject.Factory ? ((VallaraBaseObject.Factory) _eltDomain).PrimaryKey.Name : null);
            VallaraRemoteCollection clone= new VallaraRemoteCollection(_eltDomain.Name, indexName, values, exprs, _sortBits,
                    _restrictingValues);
            return clone;
        }

        internal VallaraCollection ShallowCopy() {
            _checkThreading(false);
            // A writable copy that keeps restricting values, resolver, index origin and the paging
            // total.
            VallaraCollection ret = NewCollection(VallaraArray.Clone(_contents, 0, _count), _sortExpressions, _sortBits, _restrictingValues, false, _markerResolver, _indexOrigin);
            ret.PagingTotalCount = _pagingTotalCount;
            return ret;
        }
		
        /// <inheritdoc />
        public VallaraCollection MakeWriteable() {
            _checkThreading(false);
            // A writable copy without restricting values, keeping sort settings, resolver, index
            // origin and the paging total.
            VallaraCollection ret = NewCollection(VallaraArray.Clone(_contents, 0, _count), _sortExpressions, _sortBits, null, false, _markerResolver, _indexOrigin);
            ret._indexOrigin = IndexOrigin;
            ret.PagingTotalCount = _pagingTotalCount;
            return ret;
        }
        
        /// <inheritdoc />
        public VallaraCollection MakeReadOnly() {
            _checkThreading(false);
            // Already read-only collections are returned as they are; otherwise a read-only copy
            // keeps restricting values and sort settings.
            if (_isReadOnly)
                return this;
            VallaraCollection ret = NewCollection(VallaraArray.Clone(_contents, 0, _count), _sortExpressions, _sortBits, _restrictingValues, true, _markerResolver, _indexOrigin);
            ret._indexOrigin = IndexOrigin;
            ret.PagingTotalCount = _pagingTotalCount;
            return ret;
        }

        /// <inheritdoc />
        public VallaraCollection MakeEmpty(bool sorted) {
            _checkThreading(false);
            VallaraExpression[] sortExpressions = VallaraExpression.EmptyArray;
            // Sorted empty collections of base-object factories are ordered by the primary key
            // expressions, all ascending; others get no sort keys.
            if (sorted && _eltDomain is VallaraBaseObject.Factory)
                sortExpressions = ((VallaraBaseObject.Factory) _eltDomain).PrimaryKey.Expressions;
            return NewCollection(VallaraArray.Empty, sortExpressions, 0, null, false);
        }
        
        /// <inheritdoc />
        public static VallaraCollection MakeEmptyForDomain(VallaraDomain eltDomain, bool sorted) {
            // Same as MakeEmpty, but created through the element domain so a domain-specific
            // collection type can be used.
            VallaraExpression[] sortExpressions = VallaraExpression.EmptyArray;
            if (sorted) {
                VallaraBaseObject.Factory factory = eltDomain as VallaraBaseObject.Factory;
                if (factory != null)
                    sortExpressions = factory.PrimaryKey.Expressions;
            }
            return eltDomain.NewCollection(VallaraArray.Empty, sortExpressions, 0, null, false);
        }

        internal static VallaraCollection ForDomain(VallaraDomain eltDomain, VallaraExpression[] sortExpressions, int sortBits) {
            return eltDomain.NewCollection(VallaraArray.Empty, sortExpressions, sortBits, null, false);
        }

        public static VallaraCollection ForDomain(VallaraDomain eltDomain) {
            return ForDomain(eltDomain, VallaraExpression.EmptyArray, 0);
        }

        virtual protected VallaraCollection NewCollection() {
            return _eltDomain.NewCollection();
        }
        
        internal VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions,
                int sortBits, object[] restrictingValues, bool readOnly, IPrinoraMarkerResolver markerResolver, VallaraIndex indexOrigin) {
            // Adds the resolver, index origin and thread-check setting onto a collection from the
            // five-argument overload.
            VallaraCollection ret = NewCollection(contents, sortExpressions, sortBits, restrictingValues, readOnly);
            ret._markerResolver = markerResolver;
            ret._indexOrigin = indexOrigin;
            ret._multiThreadAccessChecking = _multiThreadAccessChecking;
            return ret;
        }

        virtual protected VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions,
                int sortBits, object[] restrictingValues, bool readOnly) {
            // The element domain creates the instance, so a subclass registered for it is used;
            // only the thread-check setting is copied here.
            VallaraCollection coln = _eltDomain.NewCollection(contents, sortExpressions, sortBits, restrictingValues, readOnly);
            coln._multiThreadAccessChecking = _multiThreadAccessChecking;
            return coln;
        }

        /// use MakeWriteable instead
        [Obsolete("use MakeWriteable instead")]
        public Builder NewFilledBuilder() {
            _checkThreading(false);
            return new Builder(this, false); // the copy constructor
        }

        [Obsolete("use MakeEmpty instead")]
        public Builder NewEmptyBuilder(bool sorted) {
            _checkThreading(false);
            return _eltDomain.NewCollectionBuilder(sorted);
        }

        static Domain _makeDomain(VallaraDomain eltDomain, bool isBuilder) {
            // The key is made from the collection or builder type plus the element's registration
            // key; an existing domain under that key is reused.
            string key = VallaraDomain.MakeKey(isBuilder ? typeof(Builder) : typeof(VallaraCollection), false, eltDomain.RegistrationKey);
            Domain domain = (Domain) VallaraDomain.Lookup(key);
            if (domain == null)
                domain = new Domain(eltDomain, key, isBuilder);
            return domain;
        }

        /// <summary>
        /// Returns the collection domain for the given element domain.
        /// </summary>
        public static Domain MakeDomain(VallaraDomain eltDomain) {
            return _makeDomain(eltDomain, false);
        }

        [Obsolete("Use MakeDomain instead")]
        public static Domain MakeBuilderDomain(VallaraDomain eltDomain) {
            return _makeDomain(eltDomain, true);
        }

        public int HashCode2() {
            _checkThreading(false);
            // Depends only on the element domain, so every collection of the same element domain
            // has the same value.
            return _eltDomain.GetHashCode();
        }

        VallaraCollection _smartClone() {
            // A read-only collection is returned itself; a writable one is copied with its sort
            // settings, restricting values, resolver and index origin.
            if (IsReadOnly)
                return this;
            return NewCollection(VallaraArray.Clone(_contents, 0, _count), _sortExpressions, _sortBits, _restrictingValues, false, _markerResolver, _indexOrigin);
        }

        /// <summary>
        /// Deletes every element of this collection.
        /// </summary>
        public void Delete() {
            // Each element must be a VallaraTransactable; the elements are deleted but the
            // collection keeps them as its contents.
            for (int i = 0; i < _count; i++) {
                VallaraTransactable value = (VallaraTransactable) this[i];
                value.Delete();
            }
        }

        internal long Tick {
            get {
                return _tick;
            }
            set {
                _tick = value;
            }
        }

        public long OwnerThreadId {
            get {
                return _threadId;
            }
        }

        public bool? MultiThreadAccessChecking {
            get {
                return _multiThreadAccessChecking;
            }
            set {
                _multiThreadAccessChecking = value;
            }
        }
        
        [Serializable]
        public class Builder: VallaraCollection {
            [Obsolete("Use VallaraCollection.ForDomain instead")]
            public Builder(VallaraDomain eltDomain, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues): base(eltDomain, VallaraArray.Empty, sortExpressions, sortBits, restrictingValues, false) {}

            [Obsolete("Use VallaraCollection.ForDomain instead")]
            public Builder(VallaraDomain eltDomain, VallaraExpression[] sortExpressions, int sortBits): this(eltDomain, sortExpressions, sortBits, null) {}

            /// <summary>
            /// Use domain.NewCollection() instead - the contents of this collection instance could be changed anytime...
            /// </summary>
            [Obsolete("Use domain.NewCollection() instead")]
            public Builder(VallaraDomain eltDomain): this(eltDomain, VallaraExpression.EmptyArray, 0, null) {} 

            /// <summary>
            /// Tries to avoid recollection inMEs.  Important that our actual domain is kept, otherwise we will generate
            /// an expensive recollection every time we getValue()
            /// </summary>
            [Obsolete("Use coln.MakeWriteable(keepRestrictingValues) instead")]
            public Builder(VallaraCollection coln, bool keepRestrictingValues): 
                    // VERY IMPORTANT to clone the array here - that's the whole point of a "copy" constructor!!!!!
                    base(coln._eltDomain, VallaraArray.Clone(coln._contents, 0, coln._count), coln._sortExpressions, coln._sortBits, keepRestrictingValues ? coln._restrictingValues : null, false) {}

            /// <summary>
            /// Copies without restricting values.
            /// </summary>
            [Obsolete("Use coln.MakeWriteable() instead")]
            public Builder(VallaraCollection coln): this(coln, false) {}

            /// Accessors
            [Obsolete("call Freeze(), MakeReadOnly() or use this instead")]
            public VallaraCollection Collection {
                get {
                    return GetValue();
                }
            }

            [Obsolete("call Freeze(), MakeReadOnly() or use this instead")]
            public VallaraCollection GetValue() {
                // Returns a read-only copy, so later changes to this builder do not show in it.
                return MakeReadOnly();
            }
        }
        
        /// <summary>
        /// Wraps a collection so that each enumeration yields raw slots, checking the thread only
        /// when an enumerator is requested.
        /// </summary>
        internal class PrinoraRawCollectionEnumerable: IEnumerable {
            private VallaraCollection _collection;
            public PrinoraRawCollectionEnumerable(VallaraCollection col) {
                _collection = col;
                
            }
            public IEnumerator GetEnumerator() {
                _collection._checkThreading(false);
                return new VallaraCollectionIterator(_collection, true);
            }
            
        }

        /// <summary>
        /// Compares elements, markers and key tuples by the given expressions and direction bits.
        /// The context is disposed only when this comparator created it, so callers wrap it in
        /// using.
        /// </summary>
        class KeyComparator: IComparer, IDisposable {
            VallaraExpression[] _expressions;
            int _sortBits;
            PrinoraContext _context;
            bool _isNewContext;
            
            public void Dispose() {
                if (_isNewContext)
                    _context.Dispose();
                _context = null;
            }

            internal KeyComparator(VallaraExpression[] expressions, int sortBits): this(null, expressions, sortBits) {}
            
            internal KeyComparator(PrinoraContext context, VallaraExpression[] expressions, int sortBits) {
                _expressions = expressions;
                _sortBits = sortBits;
                if (context != null)
                    _context = context;
                else {
                    _context = PrinoraContext.FromLazyScopeEvaluator();
                    _isNewContext = true;
                }
            }
            
            /// <summary>
            /// Key tuples and markers supply the value at the given position directly; any other
            /// object has that expression evaluated in the comparator's context.
            /// </summary>
            object _readValue(object valueHolder, int propertyIndex) {
                if (valueHolder is object[]) {
                    return ((object[]) valueHolder)[propertyIndex];
                }
                else if (valueHolder is PrinoraMarker)
                    return ((PrinoraMarker) valueHolder).Values[propertyIndex];
                else
                    return _expressions[propertyIndex].GetValue(_context, valueHolder);
            }

            public int Compare(object o1, object o2) {
                if (o1 == o2)
                    return 0;
                // Nulls order last here, unlike ValueComparator, where null keys come first.
                if (o1 == null)
                    return 1;
                if (o2 == null)
                    return -1;
                object[] a1 = null;
                int len1;
                // Tuples from sorting and markers may hold fewer values than there are
                // expressions; only those values are compared.
                if (o1 is object[]) { // from sort 
                    a1 = (object[]) o1;
                    len1 = a1.Length;
                }
                else if (o1 is PrinoraMarker) {
                    a1 = ((PrinoraMarker) o1).Values;
                    len1 = a1.Length;
                }
                else {
                    len1 = _expressions.Length;
                }
                if (a1 != null) {
                    VallaraCore.Assert((_expressions.Length >= a1.Length));
                }
                for (int i = 0; i < len1; i++) {
                    Object val1 = _readValue(o1, i);
                    Object val2 = _readValue(o2, i);
                    int cmp = _expressions[i].Domain.CompareValues(val1, val2);
                    if (cmp != 0) {
                        // Bit i of _sortBits negates key i's comparison, making that key
                        // descending.
                        return ((_sortBits & (1 << i)) == 0) ? cmp : -cmp;
                    }
                }
                if (a1 != null) {
                    // When o1 is a shorter key tuple or marker that ties on every value it holds,
                    // it orders after o2; a full-length tie is equal.
                    if (_expressions.Length != len1)
                        return +1;
                    else
                        return 0;
                }
                else {
                    // if o1 was an object[] then we don't want the below to happen
                    if (o2 is PrinoraMarker) {
                        // An element tying on all keys with a marker counts as equal, so a marker
                        // can be matched to its resolved element; other ties fall back to the
                        // default comparison.
                        if (_expressions.Length == len1) {
                            return 0;
                        }
                    }
                    return (VallaraCore.DefaultCompare(o1, o2));
                }
            }
        }
    }
}

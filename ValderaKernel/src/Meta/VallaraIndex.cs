/*
 * Describes one index of a declaring class as an ordered list of properties, and uses that order
 * for key extraction, key comparison, object lookup and SQL text generation. Each constructor that
 * takes a property array registers the new index with its factory. A unique index is also
 * registered with each of its properties, while a non-unique one gets a unique companion from
 * MakeUnique. GetFirstThat, EvalObject and EvalCollection put the index and its values into a
 * PrinoraContext query context, then route by the main manager's layer: Bizlog to a mapping
 * context or cache, Proxy to the remote relay with per-scope key patching, and Azure for
 * collections only. The position of each property in _properties is the position of its value in
 * every key array this class builds or compares.
 */
#region Imports

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta.Marker;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Sql.MonitorService;
using Valdera.Proxy.Main;
using Valdera.Kernel.Diagnostics.MonitorService;
#endregion

namespace Valdera.Kernel.Meta
{
	public sealed class VallaraIndex : VallaraMetaObject, IPrinoraPropertyContainer
	{
		/// <summary>
		/// Appended to the name of the companion index that MakeUnique builds, so an index named
		/// "ByName" yields a companion named "ByName@1".
		/// </summary>
		internal static string SuffixForUniqueIndex = "@1";

		string _name;
		string _statisticsItemName;
		string _statisticsItemNameDb;
		/// <summary>
		/// Kept alongside _properties; the copy constructor rebuilds _properties from these names
		/// against the target factory.
		/// </summary>
		string[] _propertyNames;
		bool _isPrimaryKey;
		bool _isSecondaryKey;
		bool _isUnique;
		readonly string _nativeId;
		// native ID.  Formerly only used with Oracle indices but now used with many other
		// databases as well.
		VallaraProperty[] _properties;
		string _className;
		VallaraBaseObject.Factory _declaringClass;
		/// <summary>
		/// Cached result of MakeUnique: this index itself when it is already unique or the class
		/// has no primary key, otherwise a separately built unique companion.
		/// </summary>
		VallaraIndex _unique;
        bool _hasAtLeastOneHistorizedProperty;
        bool _isCreatedByMakeUnique;
        /// <summary>
        /// Maps each primary-key position to the position of the same property in this index; it
        /// stays null when no such mapping exists.
        /// </summary>
        int[] _mapPrimaryKeyIndexes;
        /// <summary>
        /// Set before the search runs, so the search happens at most once even when it finds no
        /// mapping and _mapPrimaryKeyIndexes stays null.
        /// </summary>
        bool _isComputedMapPrimaryKeyIndexes;
        bool _isSqlIndex = true;
		readonly bool _useAscendingSortOrder = true;
		
        public static readonly VallaraIndex[] EmptyArray = new VallaraIndex[] { };

		#region constructor

		/// <summary>
		/// _properties is assigned before the unique/non-unique branch because MakeUnique reads it
		/// to build the companion. For a non-unique index on a class with a primary key, MakeUnique
		/// constructs a second index, which registers itself with the same factory, so the factory
		/// gains two indices.
		/// </summary>
		public VallaraIndex(VallaraBaseObject.Factory factory, string name, VallaraProperty[] props, bool isUnique, bool isSqlIndex, string nativeId, bool useAscendingSortOrder)
		{
			this._className = factory.Name;
			this._declaringClass = factory;
			this._useAscendingSortOrder = useAscendingSortOrder;
			this._name = name;
			// With class "Customer" and index "ByName" these become
			// "VallaraIndex(Customer.ByName)" and "VallaraIndex(Customer.ByNameDb)"; the Db suffix
			// goes inside the parentheses.
			_statisticsItemName = "VallaraIndex(" + _className + "." + _name + ")";
			_statisticsItemNameDb = "VallaraIndex(" + _className + "." + _name + "Db)";
			this._propertyNames = VallaraProperty.GetNames(props);
			this._isUnique = isUnique;
			this._isSqlIndex = isSqlIndex;
			this._properties = props;
			this._nativeId = nativeId;
			factory.AddIndex(this);
			// With false, the flags on the index are left alone, and only each property's
			// index-membership flag is set to false.
			SetIsPrimaryKey(false);
			if (this._isUnique)
			{
				foreach (var vallaraProperty in _properties)
				{
					vallaraProperty.RegisterIndex(this);
				}
			}
			else
			{
				MakeUnique();
			}
		}

		/// <summary>
		/// The shorter overloads fill in defaults in a chain: nativeId "", ascending sort order,
		/// and, when they are omitted, isSqlIndex false and isUnique true.
		/// </summary>
		public VallaraIndex(VallaraBaseObject.Factory factory, string name, VallaraProperty[] props, bool isUnique, bool isSqlIndex, string nativeId) : this(factory, name, props, isUnique, isSqlIndex, nativeId, true)	// nativeId
		{
		}

		public VallaraIndex(VallaraBaseObject.Factory factory, string name, VallaraProperty[] props, bool isUnique, bool isSqlIndex) : this(factory, name, props, isUnique, isSqlIndex, "", true) // nativeId
		{
		}

		public VallaraIndex(VallaraBaseObject.Factory factory, string name, VallaraProperty[] props, bool isUnique) : this(factory, name, props, isUnique, false, "", true) // nativeId
		{
		}

		public VallaraIndex(VallaraBaseObject.Factory factory, string name, VallaraProperty[] props) : this(factory, name, props, true, false, "", true) //nativeId
		{
		}

		/// <summary>
		/// Clones an index onto another factory by copying names and flags and resolving properties
		/// by name through _initProperties. Unlike the other constructors, it does not call
		/// AddIndex, does not register with the properties, does not call MakeUnique, and leaves
		/// _unique unset. It is also the only constructor that computes
		/// _hasAtLeastOneHistorizedProperty.
		/// </summary>
		public VallaraIndex(VallaraBaseObject.Factory factory, VallaraIndex idx)
		{
			this._className = factory.Name;
			this._declaringClass = factory;
			this._name = idx._name;
			_statisticsItemName = "VallaraIndex(" + _className + "." + _name + ")";
			_statisticsItemNameDb = "VallaraIndex(" + _className + "." + _name + "Db)";
			_propertyNames = new string[idx._propertyNames.Length];
			Array.Copy(idx._propertyNames, 0, _propertyNames, 0, idx._propertyNames.Length);
			this._isPrimaryKey = idx.IsPrimaryKey;
			this._isSecondaryKey = idx.IsSecondaryKey;
			this._isUnique = idx.IsUnique;
			this._isSqlIndex = idx.IsSqlIndex;
			this._nativeId = idx._nativeId;
			this._useAscendingSortOrder = idx._useAscendingSortOrder;

			_initProperties();
		}
		#endregion

		#region public methods
		/// <summary>
		/// The optimized unique lookup runs only when the configuration flag is on and the manager
		/// is in the Bizlog layer; every other case goes through EvalObject.
		/// </summary>
		public VallaraBaseObject GetFirstThat(VallaraBaseObject mainManager, object[] suchThatValues)
		{
			if ((PrinoraCacheConfigContainer.UseOptimizedGetFirstThat) &&
				(mainManager.Layer == VallaraBaseObject.LayerEnum.Bizlog))
			{
				return _bizlogQueryUniqueIndex(mainManager, suchThatValues);
			}
			else
			{
				return EvalObject(mainManager, suchThatValues);
			}
		}

		#endregion

		#region internal methods
		internal VallaraCollection QueryCollection(PrinoraContext context, bool unique, bool forEdit)
		{
			return QueryCollectionWithPartialProperties(context, unique, forEdit);
		}

		/// <summary>
		/// Requires a transaction scope and throws VallaraException without one. The scope
		/// builder's mapping context must be a VallaraCacheMappingContext, because the cast fails
		/// on any other type.
		/// </summary>
		internal VallaraCollection QueryCollectionWithPartialProperties(PrinoraContext context, bool unique, bool forEdit)
		{
			VallaraTransactionScope scope = context.Scope;
			if (scope == null)
				throw new VallaraException("cannot query index : transactionScope is missing");
			return ((VallaraCacheMappingContext)scope.Builder.MappingContext).QueryIndex(context, unique, forEdit);
		}

		internal bool IsCreatedByMakeUnique
		{
			get
			{
				return _isCreatedByMakeUnique;
			}
			private set
			{
				_isCreatedByMakeUnique = value;
			}
		}

		public bool HasAtLeastOneHistorizedProperty 
		{
			get { return _hasAtLeastOneHistorizedProperty; }
		}

		/// <summary>
		/// Volatile properties are rejected because their values cannot serve as stable key
		/// components.
		/// </summary>
		VallaraProperty _findProperty(string propName)
		{
			VallaraProperty prop = DeclaringClass.FindPropertyByName(propName);
			if (prop.IsVolatile)
			{
				throw VallaraCore.InternalError("Volatile property not allowed in index");
			}
			return prop;
		}

	    void _initProperties()
	    {
            // Reset first so a stale true cannot survive when none of the resolved properties is
            // historized.
            _hasAtLeastOneHistorizedProperty = false;
            _properties = new VallaraProperty[_propertyNames.Length];
            for (int i = 0; i < _propertyNames.Length; i++)
            {
                _properties[i] = _findProperty(_propertyNames[i]);
                if (_properties[i].IsHistorized)
                    _hasAtLeastOneHistorizedProperty = true;
            }
        }

	    /// <summary>
	    /// Orders two objects by their property values, taking properties in index order and
	    /// returning the first non-zero domain comparison. For properties (A,B), objects (1,5) and
	    /// (1,3) tie on A, so the result is the positive delta from B. A marker on either side
	    /// decides the result on its own; when only obj2 is a marker, its comparison is negated so
	    /// the sign still reads from obj1's side.
	    /// </summary>
	    public int CompareObjects(object obj1, object obj2)
		{
			if (obj1 is PrinoraMarker)
                return ((PrinoraMarker)obj1).CompareTo(obj2);

            if (obj2 is PrinoraMarker)
                return -((PrinoraMarker)obj2).CompareTo(obj1);

            VallaraKernelObject vallaraObj1 = (VallaraKernelObject)obj1;
			VallaraKernelObject vallaraObj2 = (VallaraKernelObject)obj2;
			for (int i = 0; i < _properties.Length; i++)
			{
				VallaraProperty prop = _properties[i];
				int delta = prop.Domain.CompareValues(vallaraObj1.GetPropertyValue(prop), vallaraObj2.GetPropertyValue(prop));
				if (delta != 0)
					return delta;
			}
			return 0;
		}

		/// <summary>
		/// Opens a context from the lazy scope evaluator for the call and disposes it when the key
		/// has been built.
		/// </summary>
		public object GetObjectKey(VallaraKernelObject obj)
		{
			using (PrinoraContext context = PrinoraContext.FromLazyScopeEvaluator())
			{
				return GetObjectKey(context, obj);
			}
		}

		internal object GetObjectKey(PrinoraContext context, VallaraKernelObject obj)
		{
			// A single-property index yields the normalized value itself, not an array, so callers
			// must build lookup keys with the same property count to get matching shapes.
			if (_properties.Length == 1)
                return VallaraHashKey.Normalize(obj.GetPropertyValue(context, _properties[0]));

            object[] v = new object[_properties.Length];
			for (int i = 0; i < v.Length; i++)
				v[i] = obj.GetPropertyValue(context, _properties[i]);
			return VallaraHashKey.Make(v);
		}

		/// <summary>
		/// Goes through the bizlog variant, so obj must be in the Bizlog layer, or
		/// AssertBizlogLayer fails.
		/// </summary>
		internal object[] GetObjectKeyValues(PrinoraContext context, VallaraBaseObject obj)
		{
            return BizlogGetObjectKeyValues(context, obj, null, null);
        }

        internal object[] BizlogGetObjectKeyValues(VallaraTransactionScope scope, VallaraBaseObject obj)
        {
            using (PrinoraContext context = PrinoraContext.FromScope(scope))
            {
                return BizlogGetObjectKeyValues(context, obj, null, null);
            }
        }

        // forces the returned values to be valueToForce if the property is propertyToForce (if is not null)
        internal object[] BizlogGetObjectKeyValues(PrinoraContext context, VallaraBaseObject bizlogInstance, VallaraProperty propertyToForce, object valueToForce)
        {
            // Values come from the instance's BizlogContext, which is why the Bizlog layer is
            // asserted first.
            bizlogInstance.AssertBizlogLayer();

            object[] v = new object[_properties.Length];
            for (int i = 0; i < v.Length; i++)
            {
                VallaraProperty prop = _properties[i];
                // The object casts make this a reference-identity test that bypasses any
                // overloaded equality. For index (A,B), forcing B to 7 returns [value of A, 7].
                if (propertyToForce != null && ((object)prop == (object)propertyToForce))
                {
                    v[i] = valueToForce;
                    continue;
                }
                v[i] = bizlogInstance.BizlogContext.GetPropertyValue(context, _properties[i]);
            }

            return v;
        }

		public override string ToString()
		{
			return FullName;
		}

		public string Name
		{
			get {return _name;}
		}

		public string StatisticsItemName
		{ 
			get { return _statisticsItemName; }
		}

		public string StatisticsItemNameDb
		{ 
			get { return _statisticsItemNameDb; }
		}

		public string[] PropertyNames
		{
			get {return _propertyNames;}
		}

		public bool IsPrimaryKey
		{
			get {return _isPrimaryKey;}
		}

		public bool IsSecondaryKey
		{
			get {return _isSecondaryKey;}
		}

		public bool IsUnique
		{
			get {return _isUnique;}
		}

		public bool IsSqlIndex
		{
			get {return _isSqlIndex;}
		}

		public string NativeId
		{
			get { return _nativeId; }
		}

		public bool UseAscendingSortOrder
		{
			get { return _useAscendingSortOrder; }
		}

		#endregion

		
		#region internal methods
		/// <summary>
		/// True turns on both the primary-key and SQL-index flags; false leaves the index flags
		/// unchanged. In both cases each property's membership flag is set to val.
		/// </summary>
		internal void SetIsPrimaryKey(bool val)
		{
			if (val)
			{
				_isPrimaryKey = true;
				_isSqlIndex = true; //20050318: ALWAYS TRUE
			}
			for (int i = 0; i < _properties.Length; i++ )
				_properties[i].SetBelongsToIndex(val);
		}


		/// <summary>
		/// One-way: nothing in this class clears the secondary-key flag.
		/// </summary>
		internal void SetIsSecondaryKey()
		{
            this._isSecondaryKey = true;
        }

		#endregion

		
		#region SQL and query
		
		#region other meta attributes
		
		#region public

		public VallaraBaseObject.Factory DeclaringClass
		{
			get {return _declaringClass;}
		}

		public string FullName
		{
			get { return DeclaringClass.Name + "." + _name; }
		}

		public VallaraProperty[] Properties
		{
			get {return _properties;}
		}

		/// <summary>
		/// Builds a new array on each call, with one expression per property in index order.
		/// </summary>
		public VallaraExpression[] Expressions
		{
			get
			{
				VallaraExpression[] result = new VallaraExpression[_properties.Length];
				for (int i = 0; i < _properties.Length; i++)
					result[i] = _properties[i].Expression;
				return result;
			}
		}
		#endregion
		
		#region Sql Strings
		
		/// <summary>
		/// Produces text of the form CREATE [UNIQUE] INDEX name ON table (col1, col2). UNIQUE is
		/// emitted only when the index is unique and the dialect allows unique indices.
		/// </summary>
		public string GetSqlCreateString(PrinoraSqlDialect dialect, VallaraCache cache)
		{
			if (DeclaringClass == null)
			{
				throw new VallaraException("Invalid declaring class type");
			}
			StringBuilder sbuf = new StringBuilder();
			sbuf.Append("CREATE");
			if (_isUnique && dialect.AllowsUniqueIndex())
				sbuf.Append(" UNIQUE");
			sbuf.Append(" INDEX ");
			// Without a cache, the index's own Name is bracketed but the table name is emitted as
			// is; with a cache, both names come from the cache and both are bracketed.
			if (cache == null)
			{
				sbuf.Append(dialect.BracketName(Name));
			}
			else
				sbuf.Append(dialect.BracketName(cache.GetIndexName(this, dialect.HasExtraColumns())));
			sbuf.Append(" ON ");
			if (cache == null)
			{
				sbuf.Append(DeclaringClass.TableName);
			}
			else
				sbuf.Append(dialect.BracketName(cache.GetTableName(DeclaringClass, dialect.HasExtraColumns())));
			sbuf.Append(" (");
			sbuf.Append(GetPropertiesString(dialect));
			sbuf.Append(")");
			return sbuf.ToString();
		}

        /// <summary>
        /// Unlike GetSqlCreateString, this dereferences cache unconditionally, so cache must be
        /// non-null. Neither name is bracketed.
        /// </summary>
        public string GetSqlDropString(PrinoraSqlDialect dialect, VallaraCache cache)
		{
			if (DeclaringClass == null)
			{
				throw new VallaraException("Invalid declaring class type");
			}
			StringBuilder sbuf = new StringBuilder();
			sbuf.Append("DROP INDEX ");
			// The Microsoft SQL dialect takes the form DROP INDEX table.index, so the table name
			// and a dot come first.
			if (dialect is PrinoraMicrosoftSqlDialect){              
				sbuf.Append(cache.GetTableName(DeclaringClass, dialect.HasExtraColumns()));
				sbuf.Append(".");
			}
			sbuf.Append(cache.GetIndexName(this, dialect.HasExtraColumns()));
			return sbuf.ToString();
		}

		/// <summary>
		/// Joins the column names with ", " in index order, giving the column list for CREATE
		/// INDEX.
		/// </summary>
		public string GetPropertiesString(PrinoraSqlDialect dialect)
		{
			StringBuilder sbuf = new StringBuilder();
			for (int i = 0; i < _properties.Length; i++)
			{
				VallaraProperty prop = _properties[i];
				if (i > 0) sbuf.Append(", ");
				prop.AppendSqlColumnName(dialect, null, false, sbuf); // colDef
			}
			return sbuf.ToString();
		}

		#endregion // Sql Strings
		
		#endregion //  other meta attributes

		#region compare / query
		
		/// <summary>
		/// Compares a key array to an object's property values; the result is negative when the key
		/// sorts first. The loop runs over key.Length, so when the length check is skipped, a
		/// shorter key compares only as a prefix.
		/// </summary>
		internal int Compare(PrinoraContext context, object[] key, VallaraKernelObject obj, bool skipArrayLengthVerification)
		{
			if (!skipArrayLengthVerification)
			{ // dangerous
				VallaraCore.Assert(key.Length == _properties.Length);
			}

            VallaraBaseObject vallaraObj = obj as VallaraBaseObject;
            // Bizlog-layer objects are read through the VallaraBaseObject reference and all others
            // through the VallaraKernelObject reference; the comparison itself is the same in both
            // branches.
            if ((vallaraObj != null) && (vallaraObj.Layer == VallaraBaseObject.LayerEnum.Bizlog))
            {
                for (int i = 0; i < key.Length; i++)
                {
                    VallaraProperty prop = _properties[i];
                    object k = key[i];
                    object k2 = vallaraObj.GetPropertyValue(context, prop);
                    int delta = prop.Domain.CompareValues(k, k2);
                    if (delta != 0)
                        return delta;
                }
            }
            else
            {
                for (int i = 0; i < key.Length; i++)
                {
                    VallaraProperty prop = _properties[i];
                    object k = key[i];
                    object k2 = obj.GetPropertyValue(context, prop);
                    int delta = prop.Domain.CompareValues(k, k2);
                    if (delta != 0)
                        return delta;
                }
            }
			return 0;
		}

		/// <summary>
		/// Null sorts after any non-null key. Without partial matching, a shorter key that matches
		/// on all shared positions sorts last: (1,2) &lt; (1), so the empty key sorts above every key.
		/// </summary>
		int _compareKeys(object[] key1, object[] key2, bool matchPartial)
		{
			if (key1 == key2)	// replace equals by ==
				return 0;
			else if (key1 == null)
				return 1;
			else if (key2 == null)
				return -1;
			// Each shared position uses the domain of _properties[i], so keys must be no longer
			// than the property list.
			int size = Math.Min(key1.Length, key2.Length);
			for (int i = 0; i < size; i++)
			{
				object k1 = key1[i];
				object k2 = key2[i];
				int delta = _properties[i].Domain.CompareValues(k1, k2);
				if (delta != 0)
					return delta;
			}
			if (!matchPartial)
			{
				if (size < key1.Length)
					return -1;
				else if (size < key2.Length)
					return 1;
			}
			return 0;
		}

		/// <summary>
		/// Exact ordering: a key that is a strict prefix of another sorts after it.
		/// </summary>
		internal int CompareKeys(object[] key1, object[] key2)
		{
			return _compareKeys(key1, key2, false);
		}

		/// <summary>
		/// Prefix matching: (1) and (1,2) compare as equal, because only shared positions count.
		/// </summary>
		internal int ComparePartialKeys(object[] key1, object[] key2)
		{
			return _compareKeys(key1, key2, true);
		}

		/// <summary>
		/// Compares the instance's own values, placed first, against vals, checking only the first
		/// min(property count, vals.Length) positions.
		/// </summary>
		internal int ComparePartialKeys(PrinoraContext context, VallaraBaseObject bizlogInstance, object[] vals)
		{
			bizlogInstance.AssertBizlogLayer();
			int size = Math.Min(_properties.Length, vals.Length);
			var bizContext = bizlogInstance.BizlogContext;
			for (int i = 0; i < size; i++)
			{
				VallaraProperty prop = _properties[i];
				object k1 = bizContext.GetPropertyValue(context, prop);
				int delta = prop.Domain.CompareValues(k1, vals[i]);
				if (delta != 0)
					return delta;
			}
			return 0;
		}

		/// <summary>
		/// The result is computed once under a lock on this index and then reused. For a non-unique
		/// index (Name) on a class whose primary key is (Id), the companion is (Name, Id): the
		/// index's properties followed by primary-key properties added through AddIfNew. It is
		/// named Name@1, is unique, is not an SQL index, and keeps this index's sort order.
		/// </summary>
		internal VallaraIndex MakeUnique()
		{
			lock (this)
			{
				if (_unique == null)
				{
					if (_isUnique)
					{
						_unique = this;
					}
					else
					{
						VallaraIndex pk = _declaringClass.PrimaryKey;
						if (pk == null)
						{
							_unique = this;
						}
						else
						{
							VallaraArrayList list = new VallaraArrayList(_properties, _properties.Length);
							VallaraProperty[] pkp = pk.Properties;
							foreach (VallaraProperty t in pkp)
								list.AddIfNew(t);
							VallaraProperty[] newProps = new VallaraProperty[list.Count];
							list.CopyTo(newProps);
							_unique = new VallaraIndex(_declaringClass, _name + SuffixForUniqueIndex, newProps, true, false, "", UseAscendingSortOrder);
							// Set after construction because the companion's constructor has no
							// parameter for this flag.
							_unique.IsCreatedByMakeUnique = true;
						}
					}
				}
			}
			return _unique;
		}

		/// <summary>
		/// Wraps the index and its argument expressions in an index expression node.
		/// </summary>
		public VallaraExpression MakeExpression(VallaraExpression[] args)
		{
			return new VallaraIndexExpression(this, args);
		}

		#endregion	// SQL and query

		#region bizlog and query
		/// <summary>
		/// Resolves a unique lookup for a Bizlog instance. When a transaction scope exists for the
		/// cache's main manager, that scope's builder replaces the instance's own builder. With a
		/// builder, the lookup goes through its mapping context; without one, it falls back to an
		/// Equal-position lookup on the cache.
		/// </summary>
		VallaraBaseObject _bizlogQueryUniqueIndex(VallaraBaseObject bizlogFromInstance, object[] vals)
		{
			bizlogFromInstance.AssertBizlogLayer();
			VallaraObjectBuilder builder = bizlogFromInstance.ObjectBuilder;
			VallaraCache cache = bizlogFromInstance.BizlogContext.Cache; // here we have a cache even if bizlog has no cache, but we cannot use it directly
			VallaraTransactionScope scope = VallaraTransactionScope.GetScope(cache.IdentityManager.VallaraMainManager);
            if (cache != null && scope != null)
                builder = scope.Builder;

            if (builder != null)
                return ((VallaraCacheMappingContext)builder.MappingContext).LookupObject(scope, this, cache, vals, true);
            else
    			return cache.BizlogLookupObject(this, VallaraBaseObject.PositionEnum.Equal, vals, true);
		}
		#endregion //	bizlog and query
		
		/// <summary>
		/// The main manager is set on the context to the cache's manager before context.Scope is
		/// read. When a scope exists, its builder takes precedence. forEdit is true exactly when
		/// the root instance's context has BeforeUpdates.
		/// </summary>
		VallaraCollection _bizlogQueryCollection(PrinoraContext context, bool unique)
		{
            VallaraBaseObject.BizlogContextClass bizlogContext = context.QueryContext.RootInstance.BizlogContext;
			VallaraObjectBuilder builder = bizlogContext.ObjectBuilder; // the builder is valid under a system, but is null when we have no scope
			VallaraCache cache = bizlogContext.Cache; // here we have a cache even if bizlog has no cache, but we cannot use it directly
            context.SetMainManager(cache.MainManager);
            VallaraTransactionScope scope = context.Scope;
            if (cache != null && scope != null)
                builder = scope.Builder;

			if (builder != null)
			{
                return ((VallaraCacheMappingContext)builder.MappingContext).QueryIndex(context, unique, bizlogContext.BeforeUpdates != null);
			}
			else
			{
				// The cache fallback reads the index from the query context, so it is set here
				// explicitly before QueryIndex runs.
				context.QueryContext.SetIndexToQuery(this);
				return cache.QueryIndex(context, unique);
			}
		}

		/// <summary>
		/// Fetches the matching remote identities from the relay, then lets each scope in the chain
		/// returned for the main factory patch them. Scopes are popped from the stack, so the top
		/// scope is applied first. Keys that patching adds are collected in patchedKeysToAdd for
		/// the caller to merge.
		/// </summary>
		VallaraRemoteCollection _proxyQueryCollection(PrinoraBaseMainManager mainManager, PrinoraContext context, bool unique, List<VallaraRemoteKey> patchedKeysToAdd)
		{
			VallaraBaseObject.Factory mainFactory = DeclaringClass;

			VallaraRemoteCollection result = mainManager.ProxyContext.Relay.GetIdentities(mainFactory, context.QueryContext, unique);

			// all agent for this mainFactory :
			VallaraTransactionScope scope = mainManager.Context.ScopeToUse;
			if (scope != null)
			{
				Stack<VallaraTransactionScope> scopeChain = VallaraBaseObject.AbstractContext.GetScopesToUpdateFrom(-1L, scope, mainFactory);
				while (scopeChain.Count > 0)
				{
					scope = scopeChain.Pop();
					((VallaraProxyMappingContext)scope.Builder.MappingContext).PatchRemoteKeys(mainFactory, result, Expressions, patchedKeysToAdd);
				}
            }
			return result;
		}
        
        /// <summary>
        /// Only a non-primary unique index with at least as many properties as the primary key can
        /// map. For an index (Name, Id) with primary key (Id), the mapping is [1], so lookup values
        /// ("x", 42) give primary-key values [42]. This path reads _declaringClass.PrimaryKey, so
        /// the class must have one whenever the index is unique and not the primary key.
        /// </summary>
        int[] MappingPrimaryKeyIndexes
        {
            get
            {
                if (!_isComputedMapPrimaryKeyIndexes)
                {
                    _isComputedMapPrimaryKeyIndexes = true;

                    if (!_isPrimaryKey && _isUnique)
                    {
                        if (!(_declaringClass.PrimaryKey.Properties.Length > this.Properties.Length))
                        {
                            int[] a = new int[_declaringClass.PrimaryKey.Properties.Length];

                            int i;
                            for (i = 0; i < a.Length; i++)
                            {
                                int j;
                                for (j = 0; j < this.Properties.Length; j++)
                                {
                                    if (this.Properties[j] == _declaringClass.PrimaryKey.Properties[i])
                                    {
                                        a[i] = j;
                                        break;
                                    }
                                }
                                // When the inner search ends without a match, the primary-key
                                // property is not in this index, and the early break leaves i
                                // below a.Length, so no mapping is stored.
                                if (j == Properties.Length)
                                {
                                    break;
                                }
                            }
                            if (i == a.Length)
                            {
                                // we have found a mapping index for the primary key !
                                _mapPrimaryKeyIndexes = a;
                            }
                        }
                    }
                }
                // this index may or may not have a Mapping PrimaryKeyIndexes (a mapping index match the index)
                return _mapPrimaryKeyIndexes;
            }
        }

        /// <summary>
        /// True when a lookup on this index can be answered directly from the class map, either as
        /// the primary key or through the position mapping.
        /// </summary>
        internal bool CanQueryClassMap
        {
            get { return _isPrimaryKey || (MappingPrimaryKeyIndexes != null); }
        }

        /// <summary>
        /// Returns null when vals has the wrong length or the index cannot be turned into a
        /// primary-key lookup. Otherwise, it reads the class map at the primary key, reordering
        /// vals through the mapping when needed.
        /// </summary>
        internal VallaraBaseObject QueryClassMap(VallaraCache cache, object[] vals)
        {
            // dangerous verif
            if (vals.Length != this.Properties.Length)
                return null;

            VallaraClassMap classMap = cache.GetClassMap(_declaringClass);

            if (_isPrimaryKey)
            {
                return classMap.BizlogGetObjectAtKey(vals);
            }

            if (this.MappingPrimaryKeyIndexes != null)
            {
                object[] pkVal = new object[MappingPrimaryKeyIndexes.Length];
                for (int i = 0; i < MappingPrimaryKeyIndexes.Length; i++)
                {
                    pkVal[i] = vals[MappingPrimaryKeyIndexes[i]];
                }
                return classMap.BizlogGetObjectAtKey(pkVal);
            }

            return null; // index cannot be resolved by a classMap directly
        }

		/// <summary>
		/// Fills the query context with the index, the values, the main factory and the root
		/// instance, evaluates, and then disposes the context.
		/// </summary>
		public VallaraBaseObject EvalObject(VallaraBaseObject fromInstance, params object[] vals)
		{
			using (PrinoraContext context = PrinoraContext.FromMainManager(fromInstance.MainManager))
            {
                context.QueryContext.SetIndexToQuery(this).SetValuesForIndex(vals).SetMainFactory(DeclaringClass).SetRootInstance(fromInstance);
                return EvalObject(context);
            }
		}

        /// <summary>
        /// The Bizlog layer queries a unique collection and returns its first element, or null. The
        /// Proxy layer takes the first relay key, otherwise the first patched key, and returns null
        /// when there are neither. The Azure layer and any other layer throw here.
        /// </summary>
        internal VallaraBaseObject EvalObject(PrinoraContext context)
        {
            PrinoraMonitorCk monitor = null;
            if (PrinoraCacheConfigContainer.MonitorCacheRequestsExtended)
                monitor = PrinoraCacheMonitorService.Instance.StartMonitorSection();
            try
            {
                PrinoraBaseMainManager mgr = (PrinoraBaseMainManager)context.MainManager;
                if (mgr.Layer == VallaraBaseObject.LayerEnum.Bizlog)
                {
                    VallaraCollection col = _bizlogQueryCollection(context, true);
                    if (col.Count == 0)
                        return null;
                    return (VallaraBaseObject)col[0];
                }
                else if (mgr.Layer == VallaraBaseObject.LayerEnum.Proxy)
                {
                    List<VallaraRemoteKey> patchedKeysToAdd = new List<VallaraRemoteKey>();
                    VallaraRemoteCollection remoteKeys = _proxyQueryCollection(mgr, context, true, patchedKeysToAdd);
                    VallaraRemoteKey remoteKey;

                    if (remoteKeys.Count > 0)
                        remoteKey = (VallaraRemoteKey)remoteKeys.Values[0];

                    else if (patchedKeysToAdd.Count > 0)
                        remoteKey = patchedKeysToAdd[0];
                    else
                        remoteKey = null;

                    if (remoteKey == null)
                        return null;

                    return mgr.ProxyContext.Relay.GetProxy(remoteKey);
                }
                else
                {
                    throw new VallaraException(VallaraMetaStrings.InvalidBaseObjectLayer(mgr.Layer));
                }
            }
            finally
            {
                // When extended monitoring is on, one timing section is recorded twice: once under
                // this index and once under the shared IndexResolution item.
                if (PrinoraCacheConfigContainer.MonitorCacheRequestsExtended)
                {
                    // bench perf : store in two times
                    PrinoraCacheMonitorService.Instance.EndMonitorSection(
                        monitor,
                        this,
                        1);

                    PrinoraCacheMonitorService.Instance.EndMonitorSection(
                        monitor,
                        PrinoraCacheMonitorService.Instance.IndexResolution,
                        1);
                }
            }
        }

		/// <summary>
		/// Fills the root instance, values and index into the query context and disposes the
		/// context after evaluation; no main factory is set here.
		/// </summary>
		public VallaraCollection EvalCollection(VallaraBaseObject fromInstance, object[] vals)
		{
			using (PrinoraContext context = PrinoraContext.FromMainManager(fromInstance.MainManager))
            {
                context.QueryContext.SetRootInstance(fromInstance).SetValuesForIndex(vals).SetIndexToQuery(this);
                return EvalCollection(context);
            }
		}

        /// <summary>
        /// Bizlog queries the cache without uniqueness. Proxy turns the relay keys into proxies,
        /// then builds a second remote collection that copies the first one's metadata but holds
        /// the patched keys, and appends those proxies. Azure delegates to its context, and any
        /// other layer throws.
        /// </summary>
        internal VallaraCollection EvalCollection(PrinoraContext context)
        {
            PrinoraMonitorCk monitor = null;
            if (PrinoraCacheConfigContainer.MonitorCacheRequestsExtended)
                monitor = PrinoraCacheMonitorService.Instance.StartMonitorSection();

            try
            {
                PrinoraBaseMainManager mgr = (PrinoraBaseMainManager)context.MainManager;

                if (mgr.Layer == VallaraBaseObject.LayerEnum.Bizlog)
                    return _bizlogQueryCollection(context, false);

                if (mgr.Layer == VallaraBaseObject.LayerEnum.Proxy)
                {
                    List<VallaraRemoteKey> patchedKeysToAdd = new List<VallaraRemoteKey>();
                    VallaraRemoteCollection remoteKeys = _proxyQueryCollection(mgr, context, false, patchedKeysToAdd);
                    VallaraCollection result = mgr.ProxyContext.Relay.GetProxies(remoteKeys);
                    if (patchedKeysToAdd != null && patchedKeysToAdd.Count > 0)
                    {
                        VallaraRemoteCollection remoteCollection = new VallaraRemoteCollection(
                            remoteKeys.DomainName,
                            remoteKeys.IndexName,
                            patchedKeysToAdd.ToArray(),
                            remoteKeys.SortStrings,
                            remoteKeys.SortBits,
                            remoteKeys.RestrictingValues);

                        VallaraCollection additionalCollection = mgr.ProxyContext.Relay.GetProxies(remoteCollection);
                        foreach (object val in additionalCollection)
                            result.Add(val);
                    }
                    return result;
                }

                if (mgr.Layer == VallaraBaseObject.LayerEnum.Azure)
                {
                    return mgr.AzureContext.GetCollection(this);
                }

                throw new VallaraException(VallaraMetaStrings.InvalidBaseObjectLayer(mgr.Layer));
            }
            finally
            {
                if (PrinoraCacheConfigContainer.MonitorCacheRequestsExtended)
                {
                    // bench perf : store in two times
                    PrinoraCacheMonitorService.Instance.EndMonitorSection(
                        monitor,
                        this,
                        1);

                    PrinoraCacheMonitorService.Instance.EndMonitorSection(
                        monitor,
                        PrinoraCacheMonitorService.Instance.IndexResolution,
                        1);
                }
            }
        }
		#endregion //  end query / compare
			
		#region Sql predicates

		/// <summary>
		/// Returns null for no values. Otherwise, it pairs the first vals.Length properties with
		/// the values, giving for (A,B) and (1,"x") the text A=&lt;1 formatted&gt; AND B=&lt;"x"
		/// formatted&gt;. Column names are not bracketed.
		/// </summary>
		public string GetSqlPredicate(PrinoraSqlDialect dialect, object[] vals)
		{
			if (vals.Length == 0)
				return null;
			StringBuilder sbPredicate = new StringBuilder();
			for (int i = 0; i < vals.Length; i++)
			{
				VallaraProperty prop = _properties[i];
				if (i > 0) 
                    sbPredicate.Append(" AND ");
				sbPredicate.Append(prop.ColumnName);
				sbPredicate.Append("=");
				sbPredicate.Append(prop.FormatSqlValue(dialect, vals[i]));
			}
			return sbPredicate.ToString();
		}
		
		/// <summary>
		/// Replaces values that fall outside their property's SQL domain range with the
		/// OutOfUpperBound or OutOfLowerBound sentinels. It returns the original array when nothing
		/// changed and the new copy otherwise. Null values and values whose SQL domain is neither
		/// decimal nor integer pass through unchanged.
		/// </summary>
		public object[] FixedValues(object[] values)
		{
			object[] fixedValues = new object[values.Length];
			bool at_least_one_bound = false;
			for (int i = 0; i < values.Length; i++)
			{
				object val = values[i];
				if (val == null)
				{
					fixedValues[i] = val;
				}
				else
				{
					fixedValues[i] = val;
					VallaraDomain dom = Properties[i].Domain;
					VallaraDomain domain = dom.SqlDomain;

					VallaraDecimal.Domain decDom = domain as VallaraDecimal.Domain;
					if (decDom != null)
					{
						// With precision 5 and scale 2, the bound is 10^3 = 1000, so 999.99 is
						// kept, 1000 becomes OutOfUpperBound and -1000 becomes OutOfLowerBound.
						// The comparison uses the property's own domain, not the SQL domain.
						decimal upperBound = VallaraDecimal.GetPowerOf10(decDom.Precision - decDom.Scale);
						decimal lowerBound = -upperBound;
						if (dom.CompareValues(val, upperBound) >= 0)
							fixedValues[i] = OutOfUpperBound;
						else if (dom.CompareValues(val, lowerBound) <= 0)
							fixedValues[i] = OutOfLowerBound;
					}
					else
					{
						VallaraInteger.Domain intDom = domain as VallaraInteger.Domain;
						if (intDom != null)
						{
							// A range whose maximum is below its minimum disables the check, and
							// the value stays as copied.
							if (intDom.MaxValue < intDom.MinValue)
								continue;
							long intVal;

						    // Only boxed short, int and long values are range-checked; other
						    // numeric types skip the check and keep their value.
						    if (val is short) {
						        intVal = VallaraInteger.UnboxShort(val);
						    }
						    else if (val is int) {
						        intVal = VallaraInteger.Unbox(val);
						    }
						    else if (val is long) {
						        intVal = VallaraInteger.UnboxLong(val);
						    }
						    else {
						        continue;
						    }
						    if (intVal > intDom.MaxValue)
								fixedValues[i] = OutOfUpperBound;
							else if (intVal < intDom.MinValue)
								fixedValues[i] = OutOfLowerBound;
						}
					}
					// A reference test: a sentinel is a different object from val, so any
					// replacement marks the array as changed.
					at_least_one_bound |= (fixedValues[i] != val);
				}
			}
			return at_least_one_bound ? fixedValues : values;
		}

		/// <summary>
		/// The sentinels are identified by reference, and each is a single static instance shared
		/// by all indices.
		/// </summary>
		internal static readonly object OutOfUpperBound = "OutOfUpperBound";
		internal static readonly object OutOfLowerBound = "OutOfLowerBound";


		/// <summary>
		/// Returns null for null or empty values. Otherwise, it asserts one operator per value and
		/// delegates the SQL text to PrinoraSqlBuilder.
		/// </summary>
		internal static string GetSqlPositionPredicate(VallaraCache cache, VallaraProperty[] properties, PrinoraSqlDialect dialect, object[] vals, int[] ops, string tableAlias)
		{
			if ((vals == null) || (vals.Length == 0))
				return null;

			VallaraCore.Assert(ops.Length == vals.Length);
			return PrinoraSqlBuilder.GetSqlPositionPredicate(cache, properties, dialect, vals, ops, tableAlias);
		}


		/// <summary>
		/// Repeats the single operator once per value, then builds the predicate without a table
		/// alias.
		/// </summary>
		internal static string GetSqlPositionPredicate(VallaraCache cache, VallaraProperty[] properties, PrinoraSqlDialect dialect, object[] vals, int op)
		{
			if ((vals == null) || (vals.Length == 0))
				return null;

			int[] ops = new int[vals.Length];
			for (int i = 0; i < ops.Length; ++i)
				ops[i] = op;
			return PrinoraSqlBuilder.GetSqlPositionPredicate(cache, properties, dialect, vals, ops, null);
		}

		
		#endregion // Sql predicates

		#region column names

		/// <summary>
		/// Properties loaded on demand are skipped. k counts only the columns actually emitted, so
		/// commas appear only between them. When orderByStr is given, each column is followed by
		/// it, so "DESC" over (A,B) gives A DESC,B DESC, and the column writer is told that the
		/// list is for ordering.
		/// </summary>
		public void AppendSqlColumnNames(PrinoraSqlDialect dialect, string tablePrefix, string orderByStr, StringBuilder sbuf)
		{
			int k = 0;
			for (int i = 0; i < _properties.Length; i++)
			{
				VallaraProperty prop = _properties[i];
				if (prop.ShouldBeLoadedOnDemand)
					continue;
				if (k > 0) sbuf.Append(",");
				prop.AppendSqlColumnName(dialect, tablePrefix, orderByStr != null, sbuf);
                if (orderByStr != null) // also return order by property
				    sbuf.Append(" " + orderByStr);
				k++;
			}
		}
		
		/// <summary>
		/// Builds the same list without a table prefix and returns it as a string.
		/// </summary>
		public string GetSqlColumnNames(PrinoraSqlDialect dialect, string orderByStr)
		{
			StringBuilder sbuf = new StringBuilder();
			AppendSqlColumnNames(dialect, null, orderByStr, sbuf);
			return sbuf.ToString();
		}
		#endregion //	Column names

	}
}

/*
 * Caches query results in a bounded list that evicts oldest first, and describes queries with a
 * chainable settings object. PrinoraQueryCache pairs a linked list, which holds insertion order
 * and evicts from the head, with a dictionary that finds each node by key; every removal path goes
 * through ListLink.Remove, so both structures drop an entry together. PrinoraQueryContext stores
 * the query settings, and its setters refuse changes once a read-only parent PrinoraContext is
 * attached. Query, Count and Delete hand the context to the main manager's cache or to an index.
 * The nested Serializable class keeps only the factory, the index and the index values so a
 * context can be rebuilt against another main manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
/// <summary>
/// Keeps recent query results keyed by query key, case-insensitively under the current culture.
/// Entries live in a doubly linked list ordered by insertion; the oldest entry sits at the head and
/// is evicted first once the list reaches PrinoraCacheConfigContainer.QueryCacheSize. All public
/// members take _resultsSyncLock, so the list and dictionary change together.
/// </summary>
internal class PrinoraQueryCache
{
    /// <summary>
    /// Private doubly linked list of cached references, tied to its owning cache so that unlinking
    /// a node also drops its dictionary key.
    /// </summary>
    private class ListLink
    {
        /// <summary>
        /// One list entry; Value is the cached reference and Key is read from it, so Key turns null
        /// once Value is cleared.
        /// </summary>
        internal class NodeLink
        {
            private NodeLink _prev;
            private NodeLink _next;
            private VallaraCollectionReference _value;

            internal NodeLink PrevNode
                {
                get
                    {
                    return _prev;
                    }
                set
                    {
                    _prev = value;
                    }
                }

            internal NodeLink NextNode
                {
                get
                    {
                    return _next;
                    }
                set
                    {
                    _next = value;
                    }

                }

            internal VallaraCollectionReference Value
                {
                get
                    {
                    return _value;
                    }
                set
                    {
                    _value = value;
                    }
                }

            /// <summary>
            /// Dictionary removal uses this key, so it has to be read before Remove(ListLink) nulls
            /// Value.
            /// </summary>
            internal string Key
                {
                get
                    {
                    return Value != null ? Value.QueryKey : null;
                    }
                }

            /// <summary>
            /// A node that is alone in its list has neither neighbour, so this is false for it as
            /// well as for a node already removed; ListLink.Remove also checks for the head to tell
            /// these apart.
            /// </summary>
            internal bool HasLink()
                {
                return PrevNode != null || NextNode != null;
                }

            /// <summary>
            /// Joins the two neighbours to each other, releases the reference, then clears every
            /// field so the node cannot be unlinked a second time; the head and tail pointers are
            /// the list's job and are not touched here.
            /// </summary>
            internal void Remove(ListLink list)
                {
                if(NextNode != null)
                    NextNode.PrevNode = PrevNode;

                if(PrevNode != null)
                    PrevNode.NextNode = NextNode;

                if(Value != null)
                    Value.Release();

                Value = null;
                PrevNode = null;
                NextNode = null;
                }
            }

        /// <summary>
        /// Head is the oldest entry, tail the newest; _count is the number of linked nodes and
        /// drives both eviction and Clear.
        /// </summary>
        private NodeLink _first;
        private NodeLink _last;
        private int _count;
        private PrinoraQueryCache _requestCache;

        internal ListLink(PrinoraQueryCache rc)
            {
            _requestCache = rc;
            }

        /// <summary>
        /// A node that has no links and is not the head has already been removed, so it is skipped
        /// and the count is not lowered twice. Head and tail move before the node is cut out, and
        /// the dictionary entry is removed before node.Remove clears Value, because after that Key
        /// is null and the entry could not be found.
        /// </summary>
        internal void Remove(NodeLink node)
            {
            if(node.HasLink() || node == _first)
                {
                _count--;

                if(node == _first)
                    _first = node.NextNode;

                if(node == _last)
                    _last = node.PrevNode;

                _requestCache._removeDicoEntry(node.Key);
                node.Remove(this);
                }
            }

        /// <summary>
        /// Removing the head again and again releases every reference and also empties the owner's
        /// dictionary, one entry per pass.
        /// </summary>
        internal void Clear()
            {
            while(_count > 0)
                Remove(_first);
            }

        /// <summary>
        /// Evicts from the head until there is room, then adds the new node at the tail. Example
        /// with QueryCacheSize 3 and three entries: the oldest is removed (count 2), the new node
        /// is linked (count 3). With a size of 0 or less the _count &gt; 0 guard stops the loop on
        /// an empty list, so at most one entry is kept.
        /// </summary>
        internal NodeLink Add(VallaraCollectionReference colRef)
            {
            while(_count > 0 && _count >=  PrinoraCacheConfigContainer.QueryCacheSize)
                {
                Remove(_first);
                }

            // The new node's PrevNode is the old tail, which is null on an empty list, so a first
            // node gets no links and HasLink is false for it.
            NodeLink node = new NodeLink {PrevNode = _last, NextNode = null, Value = colRef};

            if(_count == 0)
                _first = node;
            else
                _last.NextNode = node;

            _last = node;
            _count++;

            return node;
            }
        }


    /// <summary>
    /// Maps each key to its list node; written only under _resultsSyncLock, together with _list.
    /// </summary>
    private Dictionary<string, ListLink.NodeLink> _dico;
    private ListLink _list;

    private VallaraLock _resultsSyncLock = new VallaraLock();

    private VallaraCache _cache;

    internal PrinoraQueryCache(VallaraCache cache)
        {
        _cache = cache;
        _list = new ListLink(this);
        // Keys compare case-insensitively under the current culture, so "Orders" and "ORDERS"
        // share one entry.
        _dico = new Dictionary<string, ListLink.NodeLink>(StringComparer.CurrentCultureIgnoreCase);
        }

    /// <summary>
    /// Returns null on a miss. On a hit whose collection is null or detached, the entry is dropped
    /// from the list and dictionary and null is returned, so the next Set stores a fresh one.
    /// </summary>
    internal VallaraCollection Get(string key)
        {
        using(new PrinoraLocker(_resultsSyncLock))
            {
            ListLink.NodeLink node = null;

            if(_dico.TryGetValue(key, out node))
                {
                VallaraCollection collection = node.Value.GetCollection(true);

                if(collection == null || collection.IsDetached)
                    {
                    _list.Remove(node);
                    return null;
                    }

                return collection;
                }
            else
                return null;
            }
        }

    /// <summary>
    /// A missing key is ignored; otherwise the node is unlinked, its reference released and its
    /// dictionary entry removed.
    /// </summary>
    internal void Remove(string key)
        {
        using(new PrinoraLocker(_resultsSyncLock))
            {
            ListLink.NodeLink node = null;

            if(_dico.TryGetValue(key, out node))
                {
                _list.Remove(node);
                }
            }
        }

    internal void Clear()
        {
        using(new PrinoraLocker(_resultsSyncLock))
            {
            _list.Clear();
            }
        }

    /// <summary>
    /// Called by ListLink.Remove while the caller still holds _resultsSyncLock. A null key, from a
    /// node whose Value is gone, removes nothing and returns false.
    /// </summary>
    private bool _removeDicoEntry(string key)
        {
        if(key == null)
            return false;

        return _dico.Remove(key);
        }

    /// <summary>
    /// An existing entry under the same key is removed before the new one is added, which keeps the
    /// Dictionary.Add below from throwing on a duplicate key. The replaced entry's reference is
    /// released, and the new entry goes to the tail as the newest.
    /// </summary>
    internal void Set(string key, VallaraCollection col)
        {
        using(new PrinoraLocker(_resultsSyncLock))
            {
            VallaraCollectionReference colRef = new VallaraCollectionReference(_cache, col, key);

            ListLink.NodeLink node = null;

            if(_dico.TryGetValue(key, out node))
                {
                _list.Remove(node);
                }

            // Add may evict older entries first, and their dictionary keys go with them before the
            // new key is inserted.
            node = _list.Add(colRef);

            _dico.Add(key, node);
            }
        }
    }

/// <summary>
/// Fluent description of one query: target factories, filters, ordering, paging, caching choices
/// and where to read from. When attached to a read-only parent PrinoraContext, most setters throw.
/// </summary>
public sealed class PrinoraQueryContext
{
//############################################################################
//Data
//############################################################################

        //#######################################################################
        //Settings
        

    private PrinoraContext _parentContext;
    /// <summary>
    /// Main and extra factories name the classes queried; a null main factory is filled in by
    /// Query&lt;InstanceType&gt; from the type name.
    /// </summary>
    private VallaraBaseObject.Factory _mainFactory = null;
    private VallaraBaseObject.Factory[] _extraFactories = null;
    private PrinoraBaseMainManager _mainManager;
    /// <summary>
    /// -1 means not set for both paging values; the setters turn any negative value into -1.
    /// </summary>
    private int _maxResultCount = -1;
    private int _startResultPos = -1;
    private string _sqlOrderByClause = null;
    private string _sqlWhereClause = null;
    private string _whereExpressionAsString = null;
    private Valdera.Kernel.Expressions.VallaraExpression _whereTreeExpression;
    private string _distinctOnExpressionAsString = null;
    private string _orderByExpressionAsString = null;
    /// <summary>
    /// Cache and collection flags default to true and go back to true on Clear.
    /// </summary>
    private bool _useQueryCache = true;
    private bool _useInstanceCache = true;
    private bool _patchCollection = true;
    private VallaraProperty[] _propertiesToQuery;
    private bool _relationsAreAllowed = true;
    /// <summary>
    /// Auto target and Select mode are the defaults; Delete() switches the mode and leaves it
    /// switched.
    /// </summary>
    private PrinoraQueryContext.QueryTargetEnum _queryTarget = PrinoraQueryContext.QueryTargetEnum.Auto;
    private PrinoraQueryContext.QueryModeEnum _queryMode = PrinoraQueryContext.QueryModeEnum.Select;
    /// <summary>
    /// Set through SetDontUseMarkers and carried over by CopyFrom; no code in this class reads it
    /// beyond its getter.
    /// </summary>
    private bool _dontUseMarkers = false;

    internal PrinoraQueryContext()
        {
        }

    //#######################################################################################
    //#######################################################################################
    //#######################################################################################

    internal static PrinoraQueryContext FromContext(PrinoraContext parentContext)
        {
        // Shares the parent's main manager, if any; the factory and filters stay at their defaults
        // until set.
        PrinoraQueryContext ctx = new PrinoraQueryContext();

        ctx._parentContext = parentContext;

        if(parentContext != null)
            ctx._mainManager = (PrinoraBaseMainManager)parentContext.MainManager;

        return ctx;
        }

    //#######################################################################################
    //#######################################################################################
    //#######################################################################################

    public PrinoraQueryContext(VallaraMainManager mainManager)
        :this(mainManager, (VallaraBaseObject.Factory)null)
        {
        }

    /// <summary>
    /// A standalone context with no parent, so _checkReadOnly never rejects its setters.
    /// </summary>
    public PrinoraQueryContext(VallaraMainManager mainManager, VallaraBaseObject.Factory mainFactory)
        {
        _parentContext = null;
        _mainManager = (PrinoraBaseMainManager)mainManager;
        _mainFactory = mainFactory;
        }

    /// <summary>
    /// The name is resolved at construction through the manager's World; the cast throws if
    /// mainManager is not a PrinoraBaseMainManager.
    /// </summary>
    public PrinoraQueryContext(VallaraMainManager mainManager, string mainFactoryName)
        :this(mainManager, ((PrinoraBaseMainManager)mainManager).World.FindFactory(mainFactoryName))
        {
        }

    //#######################################################################################
    //#######################################################################################
    //#######################################################################################

    internal PrinoraQueryContext Clear()
        {
        // Fails on a read-only parent before anything is reset. The parent's main manager is
        // cleared as well, so the two stay matched.
        _checkReadOnly();

        if(_parentContext != null)
            _parentContext.SetMainManager(null);

        _mainManager = null;
        _mainFactory = null;
        _extraFactories = null;
        _maxResultCount = -1;
        _startResultPos = -1;
        _sqlOrderByClause = null;
        _sqlWhereClause = null;
        _whereExpressionAsString = null;
        _whereTreeExpression = null;
        _distinctOnExpressionAsString = null;
        _orderByExpressionAsString = null;
        _useQueryCache = true;
        _useInstanceCache = true;
        _patchCollection = true;
        _propertiesToQuery = null;
        _relationsAreAllowed = true;
        _queryTarget = PrinoraQueryContext.QueryTargetEnum.Auto;
        _queryMode = PrinoraQueryContext.QueryModeEnum.Select;
        _filterValuesForIndex = null;
        _indexToQuery = null;
        _valuesForIndex = null;
        _rootInstance = null;
        _connectionInfo = null;
        return this;
        }

    /// <summary>
    /// Copies field by field with no read-only check and without the parent link. Arrays and the
    /// parsed expression are shared, not copied, so changing an element of ExtraFactories or
    /// ValuesForIndex in one context shows in the other.
    /// </summary>
    internal PrinoraQueryContext CopyFrom(PrinoraQueryContext src)
        {
        _mainManager = src._mainManager;
        _mainFactory = src._mainFactory;
        _extraFactories = src._extraFactories;
        _maxResultCount = src._maxResultCount;
        _startResultPos = src._startResultPos;
        _sqlOrderByClause = src._sqlOrderByClause;
        _sqlWhereClause = src._sqlWhereClause;
        _whereExpressionAsString = src._whereExpressionAsString;
        _whereTreeExpression = src._whereTreeExpression;
        _distinctOnExpressionAsString = src._distinctOnExpressionAsString;
        _orderByExpressionAsString = src._orderByExpressionAsString;
        _useQueryCache = src._useQueryCache;
        _useInstanceCache = src._useInstanceCache;
        _patchCollection = src._patchCollection;
        _propertiesToQuery = src._propertiesToQuery;
        _relationsAreAllowed = src._relationsAreAllowed;
        _queryTarget = src._queryTarget;
        _queryMode = src._queryMode;
        _filterValuesForIndex = src._filterValuesForIndex;
        _indexToQuery = src._indexToQuery;
        _valuesForIndex = src._valuesForIndex;
        _rootInstance = src._rootInstance;
        _computePagingTotalCount = src._computePagingTotalCount;
        _connectionInfo = src._connectionInfo;
        _dontUseMarkers = src._dontUseMarkers;
        _useDistributedCache = src._useDistributedCache;

        return this;
        }

    public PrinoraQueryContext SetDontUseMarkers(bool bUse)
        {
        _checkReadOnly();
        _dontUseMarkers = bUse;
        return this;
        }

    public bool DontUseMarkers
        {
        get
            {
            return _dontUseMarkers;
            }
        }

    /// <summary>
    /// The new context is attached to ctx and takes ctx's current query settings.
    /// </summary>
    internal PrinoraQueryContext CloneFromParent(PrinoraContext ctx)
        {
        PrinoraQueryContext newCtx = new PrinoraQueryContext();

        newCtx._parentContext = ctx;
        
        newCtx.CopyFrom(ctx.QueryContext);
        
        return newCtx;
        }

    /// <summary>
    /// With a parent, the whole parent is cloned and its query context returned, so the clone gets
    /// its own parent. Without one, a parentless copy is made.
    /// </summary>
    internal PrinoraQueryContext Clone()
        {
        if(_parentContext != null)
            {
            return _parentContext.Clone().QueryContext;
            }

        PrinoraQueryContext ctx = new PrinoraQueryContext();
        return ctx.CopyFrom(this);
        }

    //#######################################################################################
    //#######################################################################################
    //#######################################################################################

    internal PrinoraQueryContext SetMainManager(VallaraMainManager mainManager)
        {
        // Sets the manager only when none is set, so later calls never replace it; there is no
        // read-only check. The value is also passed to the parent so both use the same manager.
        if(_mainManager == null && mainManager != null)
            {
            _mainManager = (PrinoraBaseMainManager)mainManager;

            if(_parentContext != null)
                _parentContext.SetMainManager(mainManager);
            }

        return this;
        }

    public PrinoraQueryContext SetMainFactory(VallaraBaseObject.Factory mainFactory)
        {
        _checkReadOnly();
        _mainFactory = mainFactory;

        return this;
        }

    /// <summary>
    /// Looks up the factory by the type's simple Name, without namespace; a main manager has to be
    /// set or _getCache throws.
    /// </summary>
    public PrinoraQueryContext SetMainFactory<InstanceType>()
        where InstanceType : VallaraTransactable
        {
        _checkReadOnly();
        return SetMainFactory(typeof(InstanceType).Name);
        }

    public PrinoraQueryContext SetMainFactory(string mainFactoryName)
        {
        _checkReadOnly();
        return SetMainFactory(_getCache(true).World.FindFactory(mainFactoryName));
        }

    public PrinoraQueryContext SetExtraFactories(params VallaraBaseObject.Factory[] extraFactories)
        {
        _checkReadOnly();
        _extraFactories = extraFactories;

        return this;
        }

    /// <summary>
    /// Each name is resolved in order through the cache's World, so the result has the same length
    /// and order as the input; a main manager must be set.
    /// </summary>
    public PrinoraQueryContext SetExtraFactories(params string[] extraFactories)
        {
        _checkReadOnly();

        VallaraBaseObject.Factory[] factories = new VallaraBaseObject.Factory[extraFactories.Length];

        VallaraCache cache = _getCache(true);

        for(int i = 0 ; i < extraFactories.Length ; i++)
            factories[i] = cache.World.FindFactory(extraFactories[i]);

        return SetExtraFactories(factories);
        }

    /// <summary>
    /// Example: -5 becomes -1 (no limit), while 0 is kept as 0, which CanResultsBeCached treats as
    /// a set limit.
    /// </summary>
    public PrinoraQueryContext SetMaxResultCount(int maxResultCount)
        {
        _checkReadOnly();
        _maxResultCount = maxResultCount < 0 ? -1 : maxResultCount;

        return this;
        }

    public PrinoraQueryContext SetStartResultPos(int startResultPos)
        {
        _checkReadOnly();
        _startResultPos = startResultPos < 0 ? -1 : startResultPos;

        return this;
        }

    /// <summary>
    /// Unlike the two setters above, this also asks for a total row count next to the page.
    /// </summary>
    internal PrinoraQueryContext SetPaging(int startResultPos, int maxResultCount)
        {
        _checkReadOnly();
        _computePagingTotalCount = true;
        _maxResultCount = maxResultCount < 0 ? -1 : maxResultCount;
        _startResultPos = startResultPos < 0 ? -1 : startResultPos;

        return this;
        }

    /// <summary>
    /// Clears paging and the total-count request without the read-only check.
    /// </summary>
    internal PrinoraQueryContext ResetPaging()
        {
        _maxResultCount = -1;
        _startResultPos = -1;
        _computePagingTotalCount = false;

        return this;
        }

    internal PrinoraQueryContext SetSqlOrderByClause(string sqlOrderByClause)
        {
        _checkReadOnly();
        _sqlOrderByClause = sqlOrderByClause;

        return this;
        }

    public PrinoraQueryContext SetSqlWhereClause(string sqlWhereClause)
        {
        _checkReadOnly();
        _sqlWhereClause = sqlWhereClause;

        return this;
        }

    /// <summary>
    /// The parsed tree is dropped so WhereTreeExpression parses the new string on its next read.
    /// </summary>
    public PrinoraQueryContext SetWhereExpression(string whereExpression)
        {
        _checkReadOnly();
        
        _whereExpressionAsString = whereExpression;
        _whereTreeExpression = null;

        return this;
        }

    /// <summary>
    /// The string form comes from Format(true) on the tree, so WhereExpression and the tree always
    /// match; null clears both.
    /// </summary>
    internal PrinoraQueryContext SetWhereTreeExpression(Valdera.Kernel.Expressions.VallaraExpression expression)
        {
        _checkReadOnly();

        _whereTreeExpression = expression;
        _whereExpressionAsString = _whereTreeExpression == null ? null : _whereTreeExpression.Format(true);

        return this;
        }

    public PrinoraQueryContext SetDistinctOnExpression(string distinctOnExpression)
        {
        _checkReadOnly();
        _distinctOnExpressionAsString = distinctOnExpression;
        
        return this;
        }

    public PrinoraQueryContext SetOrderByExpression(string orderByExpression)
        {
        _checkReadOnly();
        _orderByExpressionAsString = orderByExpression;

        return this;
        }

    public PrinoraQueryContext SetUseQueryCache(bool useQueryCache)
        {
        _checkReadOnly();
        _useQueryCache = useQueryCache;

        return this;
        }

    public PrinoraQueryContext SetUseInstanceCache(bool useInstanceCache)
        {
        _checkReadOnly();
        _useInstanceCache = useInstanceCache;

        return this;
        }

    internal PrinoraQueryContext SetPatchCollection(bool patchCollection)
        {
        _checkReadOnly();
        _patchCollection = patchCollection;
        
        return this;
        }

    private PrinoraSqlConnectionInfo _connectionInfo;

    public PrinoraQueryContext SetConnectionInfo(PrinoraSqlConnectionInfo cnxInfo)
        {
        _checkReadOnly();
        _connectionInfo = cnxInfo;

        return this;
        }
    
    /// <summary>
    /// A value set here wins. Otherwise the cache's connection info is used when a main manager is
    /// set, and null is returned when none is.
    /// </summary>
    public PrinoraSqlConnectionInfo ConnectionInfo
        {
        get
            {
            if(_connectionInfo == null)
                {
                VallaraCache cache = _getCache(false);

                if(cache != null)
                    return cache.ConnectionInfo;
                }

            return _connectionInfo;
            }
        }

    internal PrinoraQueryContext SetPropertiesToQuery(VallaraProperty[] propertiesToQuery)
        {
        _checkReadOnly();
        _propertiesToQuery = propertiesToQuery;

        return this;
        }

    public PrinoraQueryContext SetRelationsAreAllowed(bool relationsAreAllowed)
        {
        _checkReadOnly();
        _relationsAreAllowed = relationsAreAllowed;

        return this;
        }

    private bool _useDistributedCache;

    /// <summary>
    /// Has no read-only check. While a main manager with a cache is set, UseDistributedCache reads
    /// the cache's setting and this value is not used.
    /// </summary>
    internal PrinoraQueryContext SetUseDistributedCache(bool useDistributedCache)
		{
		_useDistributedCache = useDistributedCache;

		return this;
		}

    public PrinoraQueryContext SetQueryTarget(PrinoraQueryContext.QueryTargetEnum target)
        {
        _checkReadOnly();
        _queryTarget = target;

        return this;
        }

    public PrinoraQueryContext SetIndexToQuery(VallaraIndex indexToQuery)
        {
        _checkReadOnly();
        _indexToQuery = indexToQuery;

        return this;
        }

    public PrinoraQueryContext SetValuesForIndex(object[] valuesForIndex)
        {
        _checkReadOnly();
        _valuesForIndex = valuesForIndex;

        return this;
        }

    internal PrinoraQueryContext SetRootInstance(VallaraBaseObject rootInstance)
        {
        _checkReadOnly();
        _rootInstance = rootInstance;

        return this;
        }

    /// <summary>
    /// True only after SetPaging, until ResetPaging or Clear.
    /// </summary>
    internal bool ComputePagingTotalCount
        {
        get
            {
            return _computePagingTotalCount;
            }
        }

    //#######################################################################################
    //#######################################################################################
    //#######################################################################################
        //#######################################################################
        

    private bool _computePagingTotalCount;
    private VallaraIndex _indexToQuery;
    private object[]
         _valuesForIndex;
    private VallaraBaseObject
         _rootInstance;

    //###########################################################################

    internal PrinoraContext Context
        {
        // Creates a parent context from this one on first use, so the first read attaches a parent
        // and from then on the parent's IsReadOnly applies to every setter.
        get
            {
            if(_parentContext == null)
                _parentContext = PrinoraContext.FromQueryContext(this);

            return _parentContext;
            }
        }

    //###########################################################################
    //###########################################################################
    //###########################################################################

    public PrinoraBaseMainManager MainManager
        {
        get
            {
            return _mainManager;
            }
        }

    public VallaraBaseObject.Factory MainFactory
        {
        get
            {
            return _mainFactory;
            }
        }

    public VallaraBaseObject.Factory[] ExtraFactories
        {
        get
            {
            return _extraFactories;
            }
        }

    public int MaxResultCount
        {
        get
            {
            return _maxResultCount;
            }
        }

    public int StartResultPos
        {
        get
            {
            return _startResultPos;
            }
        }

    internal string SqlOrderByClause
        {
        get
            {
            return _sqlOrderByClause;
            }
        }

    public string SqlWhereClause
        {
        get
            {
            return _sqlWhereClause;
            }
        }

    public string WhereExpression
        {
        get
            {
            return _whereExpressionAsString;
            }
        }

    internal Valdera.Kernel.Expressions.VallaraExpression WhereTreeExpression
        {
        get
            {
            // Parsed once from the string through MainFactory and then kept until
            // SetWhereExpression or SetWhereTreeExpression replaces it; a non-empty string with no
            // main factory throws.
            if(_whereTreeExpression == null)
                {
                if(!string.IsNullOrEmpty(_whereExpressionAsString))
                    {
                    if(_mainFactory == null)
                        throw new VallaraException("MainFactory must bet set to parse WhereExpression");

                    _whereTreeExpression = MainFactory.ParseExpression(_whereExpressionAsString);
                    }
                }

            return _whereTreeExpression;
            }
        }

    public string DistinctOnExpression
        {
        get
            {
            return _distinctOnExpressionAsString;
            }
        }

    public string OrderByExpression
        {
        get
            {
            return _orderByExpressionAsString;
            }
        }

    public bool UseQueryCache
        {
        get
            {
            return _useQueryCache;
            }
        }

    public bool UseInstanceCache
        {
        get
            {
            return _useInstanceCache;
            }
        }

    internal bool PatchCollection
        {
        get
            {
            return _patchCollection;
            }
        }

    internal VallaraProperty[] PropertiesToQuery
        {
        get
            {
            return _propertiesToQuery;
            }
        }

    public bool RelationsAreAllowed
        {
        get
            {
            return _relationsAreAllowed;
            }
        }

    public PrinoraQueryContext.QueryTargetEnum QueryTarget
        {
        get
            {
            return _queryTarget;
            }
        }

    public PrinoraQueryContext.QueryModeEnum QueryMode
        {
        get
            {
            return _queryMode;
            }
        }

    public VallaraIndex IndexToQuery
        {
        get
            {
            return _indexToQuery;
            }
        }

    public object[] ValuesForIndex
        {
        get
            {
            return _valuesForIndex;
            }
        }

    internal VallaraBaseObject RootInstance
        {
        get
            {
            return _rootInstance;
            }
        }

    //#######################################################################################
    //#######################################################################################
    //#######################################################################################

    internal bool CanResultsBeCached
        {
        // Results are cacheable only when there is no where expression, no result limit and no
        // order-by expression. Example: MaxResultCount 0 is not -1, so the result is false.
        get
            {
            if(!string.IsNullOrEmpty(WhereExpression))
                return false;

            if(MaxResultCount != -1)
                return false;

            if(!string.IsNullOrEmpty(OrderByExpression))
                return false;

            return true;
            }
        }

    internal bool UseDistributedCache
		{
		get
			{
            // While a main manager and its cache are set, the cache's setting overrides the local
            // flag.
            if(MainManager != null && MainManager.Cache != null)
				return MainManager.Cache.UseDistributedCache;
            else
				return _useDistributedCache;
			}
		}

    //#######################################################################################
    //#######################################################################################
    //#######################################################################################
    public Valdera.Kernel.Collections.VallaraCollection Query()
        {
        // In the Bizlog layer the cache runs the query through Context, which may create the
        // parent context. Otherwise an index can be evaluated directly; with neither available, an
        // exception is thrown.
        if(_mainManager != null && _mainManager.Layer == VallaraBaseObject.LayerEnum.Bizlog)
            return _mainManager.Cache.Query(Context);
        else
            if(_indexToQuery != null)
                return _indexToQuery.EvalCollection(this.Context);
            else
                throw new VallaraException("Not enough informations to perform the query");
        }

    public int Count()
        {
        // With no where expression, SQL where clause, distinct expression or index values, the
        // count comes from the class map's RowCount, whatever QueryTarget is set to. This branch
        // throws when no main manager is set.
        if(String.IsNullOrEmpty(_whereExpressionAsString) &&
           String.IsNullOrEmpty(_sqlWhereClause) &&
           String.IsNullOrEmpty(_distinctOnExpressionAsString) &&
           (_valuesForIndex == null || _valuesForIndex.Length == 0))
            {
            VallaraClassMap classMap = _getCache(true).GetClassMap(_mainFactory);
            return classMap.RowCount;
            }
        else if(QueryTarget == QueryTargetEnum.Database)
            return PrinoraSqlBuilder.SelectCount(this);
        else
            {
            // Otherwise the full result is fetched through the cache and counted, which needs a
            // main manager.
            VallaraCollection col = _mainManager.Cache.Query(this.Context);
            return col.Count;
            }
        }

    public void Delete()
        {
        // The mode change stays on this context, so a later Query() on it also runs as a Delete.
        _queryMode = PrinoraQueryContext.QueryModeEnum.Delete;

        if(_mainManager != null && _mainManager.Layer == VallaraBaseObject.LayerEnum.Bizlog)
            _mainManager.Cache.Query(this.Context);
        else
            {
            // Outside the Bizlog layer a delete is not performed; an index gives a more specific
            // exception.
            if(_indexToQuery != null)
                throw new VallaraException("IndexToQuery is not supported for now on Delete request");

            throw new VallaraException("Not enough informations to perform the query");
            }
        }

    //#######################################################################################
    //#######################################################################################
    //#######################################################################################

    private object[] _filterValuesForIndex;
    /// <summary>
    /// The sequence is copied into an array at once, so later changes to the source have no effect;
    /// null clears the filter. There is no read-only check.
    /// </summary>
    internal PrinoraQueryContext SetFilterValuesForIndex(IEnumerable indexValues)
        {
        if(indexValues == null)
            {
            _filterValuesForIndex = null;
            }
        else
            {
            ArrayList list = new ArrayList();
            
            foreach(object val in indexValues)
                {
                list.Add(val);
                }

            _filterValuesForIndex = list.ToArray();
            }

        return this;
        }

    internal Object[] FilterValuesForIndex
        {
        get
            {
            return _filterValuesForIndex;
            }
        }

    //##################################################################################
    //##################################################################################
    //##################################################################################

    public Valdera.Kernel.Collections.VallaraList<InstanceType> Query<InstanceType>()
        where InstanceType : VallaraTransactable
        {
        // A missing main factory is looked up by the type's simple name, first in the main
        // manager's World, then in the World of the index's declaring class.
        if(_mainFactory == null)
            {
            if(_mainManager != null)
                SetMainFactory(_mainManager.Cache.World.FindFactory(typeof(InstanceType).Name));
            else if(_indexToQuery != null)
                SetMainFactory(_indexToQuery.DeclaringClass.WorldObject.FindFactory(typeof(InstanceType).Name));
            else
                throw new VallaraException("Not enough informations to perform the query");
            }

        // An explicit cast, so a result that is not a VallaraList<InstanceType> throws
        // InvalidCastException.
        return (VallaraList<InstanceType>)Query();
        }

    //##################################################################################
    //##################################################################################
    //##################################################################################

    private VallaraCache _getCache(bool bThrowException)
        {
        // Callers choose how a missing manager is handled: true throws, false returns null.
        if(_mainManager == null)
            {
            if(bThrowException)
                throw new VallaraException("Main manager is not set");

            return null;
            }

        return _mainManager.Cache;
        }

    private void _checkReadOnly()
        {
        // Only a parent marked read-only blocks changes; a parentless context can always be
        // changed until Context creates a parent.
        if(_parentContext != null && _parentContext.IsReadOnly)
            throw new Exception("PrinoraContext readonly");
        }

    //###########################################################################
    //###########################################################################
    //###########################################################################
    //###########################################################################
    [Serializable()]
    public class Serializable
        {
        /// <summary>
        /// Only the factory name, the index name and the index values are kept; every other setting
        /// is lost in serialization.
        /// </summary>
        private string _factoryName;
        private string _indexName;
        private object[] _valuesForIndex;
        
        private Serializable()
            {
            }

        internal static Serializable FromQueryContext(PrinoraQueryContext sourceContext)
            {
            Serializable sCtx = new Serializable();

            // The factory name comes from the main factory, or else from the index's declaring
            // class, so an index-only context can still be rebuilt.
            if(sourceContext.MainFactory != null)
                sCtx._factoryName = sourceContext.MainFactory.Name;
            else if(sourceContext.IndexToQuery != null)
                sCtx._factoryName = sourceContext.IndexToQuery.DeclaringClass.Name;

            if(sourceContext.IndexToQuery != null)
                sCtx._indexName = sourceContext.IndexToQuery.Name;

            sCtx._valuesForIndex = sourceContext.ValuesForIndex;

            return sCtx;
            }

        internal PrinoraQueryContext ToQueryContext(PrinoraBaseMainManager mainManager)
            {
            PrinoraQueryContext ctx = new PrinoraQueryContext(mainManager);

            // Without a factory name the result has only the main manager; the index and its
            // values are not restored.
            if(_factoryName != null)
                {
                // Resolved through LookupFactory on the given manager, so the rebuilt context uses
                // that manager's factories.
                ctx.SetMainFactory(mainManager.LookupFactory(_factoryName));

                if(!string.IsNullOrEmpty(_indexName))
                    ctx.SetIndexToQuery(ctx.MainFactory.GetIndexByName(_indexName));

                ctx.SetValuesForIndex(_valuesForIndex);
                }

            return ctx;
            }
        }

    public enum QueryModeEnum
        {
        Select,
        Delete,
        Insert,
        Update
        }

    public enum QueryTargetEnum
        {
        /// <summary>
        /// Query the cache only
        /// </summary>
        Cache,

        /// <summary>
        /// Query the db only
        /// </summary>
        Database,

        /// <summary>
        /// Different behavior for layers
        /// </summary>
        Auto
        }
    }
}

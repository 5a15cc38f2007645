/*
 * Holds the per-site state for compiling prog and script expressions. That state is an expression
 * compiler with imported packages, the resolved primitive domains, a stack of 'this' frames, and a
 * two-level cache of compiled expressions. Callers push a this type before compiling code that
 * belongs to a resource or domain and pop it afterwards. The cache key and name resolution both
 * read the top frame, so pushes and pops must stay balanced. Compile checks the cache under the
 * shared lock; on a miss it asks the expression compiler, which resolves names and types through
 * ResolveName and ResolveType. Resources are loaded on demand through the resource manager and may
 * be compiled right after loading.
 */
using System;
using System.Collections;
using System.Xml;
using System.Text;

using Valdaza.Kernel.Tools;
using Valdaza.Kernel.Tools.Config;
using Valdaza.Kernel.Tools.Error;

using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.ResourceManager;
using Valdaza.Kernel.Core.CoreElements;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

using Valdera.Kernel.Diagnostics;
using Valdaza.Kernel.Core.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;


/*-----------------------------------------------------------------------------------------------*/
/*--                                                                                           --*/
/*--                 ProgCompileContext  :  progs/scripts precompile context.                  --*/
/*--                                                                                           --*/
/*-----------------------------------------------------------------------------------------------*/


namespace Valdaza.Kernel.Core.Compiler
{
  /* ---------------------------------------------------------------------------- */
  public sealed class ProgCompileContext : VallaraCompilationContext
  {
    /// <summary>
    /// Copied by reference into contexts built with the copy constructor, so all of them compile
    /// through the same compiler instance.
    /// </summary>
    private VallaraValdazaExpressionCompiler _compiler;
    private ValdazaServer _server;
    private VallaraDomain _voidType;
    private VallaraDomain _stringType;
    private VallaraDomain _integerType;
    private VallaraDomain _booleanType;
    /// <summary>
    /// Stack of ThisInfo frames. The bottom frame holds a null value, and PopThisType throws rather
    /// than let the stack become empty.
    /// </summary>
    private VallaraStack _thisInfoStack;

    /// <summary>
    /// One lock object is given to both cache tables and the this stack, so they all synchronize on
    /// the same object.
    /// </summary>
    private VallaraLock _lock = new VallaraLock();
    /// <summary>
    /// Always the frame on top of _thisInfoStack. Key, ThisDomain and ResolveName read it directly
    /// instead of peeking the stack.
    /// </summary>
    private ThisInfo _currentThisInfo;
    /// <summary>
    /// Outer key is the Key string (top this frame plus scope key); each value is an inner table
    /// from expression text to compiled VallaraExpression.
    /// </summary>
    private VallaraHashtable _compileCache;
    private bool _ignoreBinding;
    private ValdazaResourceManager _resourceManager;
    private string _siteName;
    private bool _isDomainRegistered;
    private bool _isVariableRegistered;
    /// <summary>
    /// Consulted last by ResolveName. It is frozen read-only by its setter.
    /// </summary>
    private VallaraHashtable _compileContextExtender;
    private ValdazaCounter _counter;

    /* ---------------------------------------------------------------------------- */
    public ProgCompileContext(ValdazaServer valdazaServer, ValdazaResourceManager resourceManager, string siteName)
    {
      // The cache and stack must exist before the root frame is pushed below.
      _compileCache = new VallaraHashtable(_lock);
      _thisInfoStack = new VallaraStack(_lock);
      _server = valdazaServer;
      _compiler = new VallaraValdazaExpressionCompiler();
      _resourceManager = resourceManager;

      _compiler.AddImportedPackage("Valdaza.Kernel.Core.Server");
      _compiler.AddImportedPackage("Valdaza.Kernel.Core.State");
      _compiler.AddImportedPackage("Valdera.Kernel.Http");

      _siteName = siteName;

      // ResolveType calls _compiler, so these lookups must stay after its creation. An unknown
      // name throws and aborts construction.
      _voidType = ResolveType("void");
      _stringType = ResolveType("string");
      _integerType = ResolveType("integer");
      _booleanType = ResolveType("boolean");

      // Root frame with no parent and no value. It gives Key a defined value before any push and
      // lets PopThisType detect an unbalanced pop.
      _currentThisInfo = new ThisInfo(null, null);

      lock (_lock)
      {
        _thisInfoStack.Push(_currentThisInfo);
      }

      ValdazaServer.DisplayValdazaStateLn("");

      _compileContextExtender = null;
    }


    /* ---------------------------------------------------------------------------- */
    public ProgCompileContext(ProgCompileContext cx)
    {
      // Shares the compiler, server, domains, extenders, resource manager, site name and
      // registration flags of cx. It gets its own lock, cache, stack and root frame, so compiled
      // results and this frames are not shared. With a null cx those shared fields stay null or
      // false.
      _compileCache = new VallaraHashtable(_lock);
      _thisInfoStack = new VallaraStack(_lock);

      if (cx != null)
      {
        _compiler = cx._compiler;
        _server = cx._server;
        _voidType = cx._voidType;
        _stringType = cx._stringType;
        _integerType = cx._integerType;
        _booleanType = cx._booleanType;
        _compileContextExtender = cx._compileContextExtender;
        _resourceManager = cx._resourceManager;
        _siteName = cx._siteName;
        _isDomainRegistered = cx._isDomainRegistered;
        _isVariableRegistered = cx._isVariableRegistered;
      }

      _currentThisInfo = new ThisInfo(null, null);

      lock (_lock)
      {
        _thisInfoStack.Push(_currentThisInfo);
      }
    }

    public ValdazaCounter CounterAcc
    {
      set { _counter = value; }
      get { return _counter; }
    }

    public VallaraLock Lock
    {
      get { return _lock; }
    }

    public VallaraHashtable CompileContextExtender
    {
      set
      {
        // The assigned table is frozen right away, so extenders cannot be added or removed
        // afterwards.
        _compileContextExtender = value;
        // no more modif
        _compileContextExtender.SetReadOnly();
      }
    }

    public IEnumerator CompileContextExtendersEnumerator
    {
      get
      {
        // Returns null rather than an empty enumerator when no extender table was set, so callers
        // must check before iterating.
        return (_compileContextExtender == null) ? null : _compileContextExtender.Values.GetEnumerator();
      }
    }

    public bool IsDomainRegistered
    {
      get { return _isDomainRegistered; }
      set { _isDomainRegistered = value; }
    }

    public bool IsVariableRegistered
    {
      get { return _isVariableRegistered; }
      set { _isVariableRegistered = value; }
    }



    /* --------------------------------------------------------------------------- */
    public ValdazaResourceManager ResourceManager
    {
      get { return _resourceManager; }
    }

    /* --------------------------------------------------------------------------- */
    public ValdazaResource GetResource(string type, string name)
    {
      return GetResource(type, name, true);
    }

    public ValdazaResource GetResource(string type, string name, bool searchExternal)
    {
      // A null type returns null without asking the manager. Otherwise the lookup is scoped to
      // this context's site name, and searchExternal is passed on unchanged.
      if (type == null)
      {
        return null;
      }

      return _resourceManager.GetResource(type, name, _siteName, searchExternal);
    }

    public void EnsureLoad(object obj)
    {
      EnsureLoad(obj, false);
    }

    /* --------------------------------------------------------------------------- */
    // If _delayLoad = true then resource is not loaded and then ensure the resource has been loaded
    // Attention le re-chargement peut complétement invalider certaines informations
    // invalid resource recording in progCompileCache, so have a care on progCompileContext cache flush
    public void EnsureLoad(object obj, bool ignoreCompile)
    {
      // Does nothing when delayed loading is off, when obj is not a resource, or when the resource
      // is not marked for delayed load. In those cases the method is a cheap no-op.
      if (!ValdazaEnvironment.DelayedLoadEnabled)
      {
        return;
      }

      if (!(obj is ValdazaResource))
      {
        return;
      }

      ValdazaResource resource = (ValdazaResource)obj;

      if (!resource.DelayLoad)
      {
        return;
      }

      _resourceManager.EnsureLoad(resource);

      // Compiling right after the load happens only when the resource allows direct post-load, the
      // caller did not ask to skip it, and precompilation is enabled.
      if (resource.MayDoDirectPostLoad() && (!ignoreCompile) && (ValdazaEnvironment.PrecompileEnabled))
      {
        resource.Compile(this, false);
      }
    }

    public void MakeLoad(object obj)
    {
      MakeLoad(obj, false);
    }

    /* --------------------------------------------------------------------------- */
    public void MakeLoad(object obj, bool ignoreCompile)
    {
      // Unlike EnsureLoad, there is no type check and no delay-load test. obj must be a
      // ValdazaResource or the cast throws, and the load always goes through the manager.
      ValdazaResource resource = (ValdazaResource)obj;

      _resourceManager.MakeLoad(resource);

      if (resource.MayDoDirectPostLoad() && !ignoreCompile && ValdazaEnvironment.PrecompileEnabled)
      {
        resource.Compile(this, false);
      }
    }

    /* --------------------------------------------------------------------------- */
    public string Key
    {
      get {
        // Only the top frame contributes, not its parents. Example: a frame whose value prints as
        // X (not IResolve) with scope key 7 gives "/X/7". The root frame's null value gives "//7".
        int currentScopeKey = base.Scope.Key;

        if (_currentThisInfo != null)
        {
          return _currentThisInfo.Key + "/" + currentScopeKey;
        }
        else
        {
          return "" + currentScopeKey;
        }
      }
    }

    /* --------------------------------------------------------------------------- */
    public void PushThisType(object thisType)
    {
      lock (_lock)
      {
        // Resources, domains and IResolve objects are stored as they are. Any other object is
        // replaced by the type the expression compiler reports for it.
        if (thisType is IResolve || thisType is ValdazaResource || thisType is VallaraDomain)
        {
          // The new frame links to the previous one as its parent, forming the chain that
          // ResolveName walks.
          _currentThisInfo = new ThisInfo(_currentThisInfo, thisType);
        }
        else
        {
          _currentThisInfo = new ThisInfo(_currentThisInfo, _compiler.GetObjectType(thisType));
        }

        _thisInfoStack.Push(_currentThisInfo);
      }
    }

    /* --------------------------------------------------------------------------- */
    public void PopThisType()
    {
      lock (_lock)
      {
        // Pops first, then throws if that emptied the stack. Each PushThisType must therefore be
        // matched by exactly one call here, and the root frame cannot be removed.
        _thisInfoStack.Pop();
        if (_thisInfoStack.Count == 0)
        {
          throw ErrorHelper.GetValdazaError(null, EngineLocalizedStrings.ERR_INVALID_THIS_STACK);
        }
        _currentThisInfo = (ThisInfo)_thisInfoStack.Peek();
      }
    }

    /* --------------------------------------------------------------------------- */
    public VallaraDomain ThisDomain
    {
      get
      {
        // Only the top frame is checked. A resource or IResolve on top yields null even when a
        // parent frame holds a domain.
        object terminalThis = _currentThisInfo.Value;
        if (terminalThis is VallaraDomain)
        {
          return (VallaraDomain)terminalThis;
        }
        else
        {
          return null;
        }
      }
    }

    /* --------------------------------------------------------------------------- */
    public VallaraValdazaExpressionCompiler ExpressionCompiler
    {
      get { return _compiler; }
    }

    /* --------------------------------------------------------------------------- */
    public ThisInfo ThisInfoAcc
    {
      get { return _currentThisInfo; }
    }

    /* --------------------------------------------------------------------------- */
    public sealed class ThisInfo
    {
      /// <summary>
      /// Immutable frame: the value is fixed at construction, and frames form a singly linked chain
      /// toward the root through _parent.
      /// </summary>
      private object _thisVal;
      private ThisInfo _parent;

      public ThisInfo(ThisInfo parent, object thisVal)
      {
        _parent = parent;
        _thisVal = thisVal;
      }

      public object Value
      {
        get { return _thisVal; }
      }

      public ThisInfo Parent
      {
        get { return _parent; }
      }

      public string Key
      {
        get {
          // Builds '/' plus the value's string form. An IResolve value adds a second '/' and its
          // own key; a null value gives just "/".
          StringBuilder keyBuffer = new StringBuilder();

          keyBuffer.Append('/');
          keyBuffer.Append(_thisVal);

          if (_thisVal is IResolve)
          {
            keyBuffer.Append('/');
            keyBuffer.Append(((IResolve)_thisVal).Key);
          }

          return keyBuffer.ToString();
        }
      }
    }


    private class _cacheEntry
    {
      protected VallaraExpression _compileResult;
      protected VallaraHashtable _expressionDependency;
    }

    /* ---------------------------------------------------------------------------- */
    public override VallaraExpression Compile(string expression)
    {
      VallaraExpression exp = null;
      // The key is read once, before locking, so the bucket used matches the this frame and scope
      // current at entry.
      string currentKey = this.Key;

      if (_counter != null)
      {
        // The site name picks the counter event: "_global" counts as master, any other site counts
        // as site.
        if (_siteName.Equals("_global"))
        {
          _counter.DoGlobalEvent(ValdazaCounter.EVT_DO_COMPILE_EXP_CACHE_HIT_MASTER);
        }
        else
        {
          _counter.DoGlobalEvent(ValdazaCounter.EVT_DO_COMPILE_EXP_CACHE_HIT_SITE);
        }
      }
      VallaraValdazaPerfMonitor.IncrementCompileExpCacheHit(_siteName);

      VallaraHashtable currentKeyCache = null;

      lock (_lock)
      {
        // A missing bucket for this key is created and stored while the lock is held, so callers
        // with the same key share one bucket.
        currentKeyCache = (VallaraHashtable)_compileCache[currentKey];
        if (currentKeyCache == null)
        {
          currentKeyCache = new VallaraHashtable(_lock);
          _compileCache[currentKey] = currentKeyCache;
        }

        // Lookup is by exact expression text; a cached result returns at once after its counters
        // are bumped.
        exp = (VallaraExpression)currentKeyCache[expression];

        if (exp != null)
        {
          if (_counter != null)
          {
            if (_siteName.Equals("_global"))
            {
              _counter.DoGlobalEvent(ValdazaCounter.EVT_DO_COMPILE_EXP_CACHE_HIT_MASTER);
            }
            else
            {
              _counter.DoGlobalEvent(ValdazaCounter.EVT_DO_COMPILE_EXP_CACHE_HIT_SITE);
            }
          }
          VallaraValdazaPerfMonitor.IncrementCompileExpCacheHit(_siteName);

          return exp;
        }
      }

      if (_counter != null)
      {
        if (_siteName.Equals("_global"))
        {
          _counter.DoGlobalEvent(ValdazaCounter.EVT_DO_COMPILE_EXP_CACHE_MISS_MASTER);
        }
        else
        {
          _counter.DoGlobalEvent(ValdazaCounter.EVT_DO_COMPILE_EXP_CACHE_MISS_SITE);
        }
      }
      VallaraValdazaPerfMonitor.IncrementCompileExpCacheMiss(_siteName);
      
      // The compiler runs outside the lock. If two callers miss on the same expression, both
      // compile it and the later store replaces the earlier result.
      exp = _compiler.Compile(this, expression);

      lock (_lock)
      {
        currentKeyCache[expression] = exp;
      }

      return exp;
    }

    /* ---------------------------------------------------------------------------- */
    public void InvalidateCompileCache(string expression)
    {
      lock (_lock)
      {
        // The same text may be cached under several this/scope keys, so it is removed from every
        // bucket. The buckets themselves stay, even when emptied.
        foreach (VallaraHashtable script in _compileCache.Values)
        {
          if (script[expression] != null)
          {
            script.Remove(expression);
          }
        }
      }
    }

    /* ---------------------------------------------------------------------------- */
    public void InvalidateCompileCache()
    {
      lock (_lock)
      {
        // Drops every bucket, so the next Compile for any key recompiles from scratch.
        _compileCache.Clear();
      }
    }


    /* ---------------------------------------------------------------------------- */
    public override object ResolveName(string name)
    {
      //Compile this resolution accord Resolution scheme.
      //
      //this resolution contains these resolvers:
      //
      //1- Kernel Context in VallaraCompilationContext named context
      //2- progParsingContext for Application Server directive for Prog Processor
      //3- a script resolver named this that resolve dynamically by side effect the current object in instantiation

      // Resolver n° 1
      VallaraExpression exp = base.Scope.LookupLocalVariable(name);
      // A local variable of the current scope shadows 'this', members found through the this
      // chain, and extender results.
      if (exp != null)
      {
        return exp;
      }

      // Resolver n° 2
      // this resolver is contains in Prog Processor : progsstream ==> Trunk hors Do.

      // Resolver N° 3  : 'this' resolves to the current this type
      if (name.Equals("this"))
      {
        // 'this' looks only at the top frame. A domain yields a this-expression typed by it, and
        // an IResolve is returned as is. Anything else falls through to the chain search with the
        // literal name "this".
        object thisVal = _currentThisInfo.Value;
        if (thisVal is VallaraDomain)
        {
          return new VallaraThisExpression((VallaraDomain)thisVal);
        }
        else if (thisVal is IResolve)
        {
          return (IResolve)(thisVal);
        }
      }


      // Resolver N° 4 : Valdera domain instrospection async. the this evaluated is in object instantiation scope is unable to instrospect suitably an xml domain
      for (ThisInfo info = _currentThisInfo; info != null; info = info.Parent)
      {
        // Walks from the top frame to the root. The first IResolve that resolves the name wins, so
        // inner frames shadow outer ones.
        object thisVal = info.Value;
        if (thisVal is IResolve)
        {
          exp = ((IResolve)thisVal).ResolveName(name);
          if (exp != null)
          {
            return exp;
          }
        }

        if (thisVal is VallaraDomain)
        {
          Type type = ((VallaraDomain)thisVal).GetType();
          Type xmlElementInterface = typeof(XmlElement);

          // A domain frame whose runtime class derives from XmlElement ends the search with a
          // VallaraXmlExpression for any name. Other domain frames are skipped.
          if (xmlElementInterface.IsAssignableFrom(type))
          {
            return new VallaraXmlExpression(name);
          }
        }
      }

      // Resolver N° 5
      if (_compileContextExtender != null)
      {
        // Extenders are tried in the table's value order; the first non-null result is returned.
        foreach (ICompileContextExtender extender in _compileContextExtender.Values)
        {
          VallaraExpression res = extender.ResolveName(this, name);
          
          if (res != null)
          {
              return res;
          }
        }
      }

      // Null tells the caller that no local, this frame or extender knows the name.
      return null;
    }

    /* ---------------------------------------------------------------------------- */
    public void CompileResource(ValdazaResource resource)
    {
      // Precompile all script and descendants
      ValdazaResource currentScript = resource;
      // Compiles the resource, then each following sibling reached through NextNode, until null.
      // Every node in the chain must be a ValdazaResource or the cast throws.
      while (currentScript != null)
      {
        currentScript.Compile(this, false);
        currentScript = (ValdazaResource)currentScript.NextNode;
      }
    }


    /* ---------------------------------------------------------------------------- */
    public VallaraDomain VoidType
    {
      get { return _voidType; }
    }

    /* ---------------------------------------------------------------------------- */
    public VallaraDomain StringType
    {
      get { return _stringType; }
    }

    /* ---------------------------------------------------------------------------- */
    public VallaraDomain IntegerType
    {
      get { return _integerType; }
    }

    /* ---------------------------------------------------------------------------- */
    public VallaraDomain BooleanType
    {
      get { return _booleanType; }
    }

    public VallaraDomain ResolveType(string name)
    {
      // Maps alternative spellings to lowercase domain names; for example, 'int' and 'Integer'
      // both become 'integer'. Names not listed pass through unchanged.
      if (name.Equals("int")) { name = "integer"; }
      else if (name.Equals("string")) { name = "string"; }
      else if (name.Equals("Boolean")) { name = "boolean"; }
      else if (name.Equals("Byte")) { name = "byte"; }
      else if (name.Equals("Short")) { name = "short"; }
      else if (name.Equals("Integer")) { name = "integer"; }
      else if (name.Equals("Long")) { name = "long"; }
      else if (name.Equals("Float")) { name = "float"; }
      else if (name.Equals("Double")) { name = "double"; }

      // A null result from the compiler becomes a localized invalid-type error naming the mapped
      // name, so this method never returns null.
      VallaraDomain type = _compiler.ResolveType(name);
      if (type != null)
      {
        return type;
      }

      throw ErrorHelper.GetValdazaError(null, VallaraString.Format(EngineLocalizedStrings.ERR_INVALID_TYPE, name));
    }

    /* ---------------------------------------------------------------------------- */
    public string DebugString()
    {
      return "progCompileContext:" + Key;
    }


    /* ---------------------------------------------------------------------------- */
    public bool IgnoreBinding
    {
      get { return _ignoreBinding; }
      set { _ignoreBinding = value; }
    }

    /* ---------------------------------------------------------------------------- */
    public string GetProperties(string pName)
    {
      // Only the site-name property is answered, with "_global"; every other name returns null.
      if (pName.Equals(ValdazaResourceStrings.SITENAME))
      {
        return "_global";
      }
      return null;
    }

    /* ---------------------------------------------------------------------------- */
    public string VariantKey
    {
      get { return "_global"; }
    }

    public string SiteName
    {
      get { return _siteName; }
      set { _siteName = value; }
    }

    /* ---------------------------------------------------------------------------- */
    public void Clean()
    {
      // Empties the cache and drops the references to the compiler, server, this stack, resource
      // manager and site. Later compile, push or resource calls on this context then fail on the
      // null fields. Contexts copied from this one keep their own references.
      lock (_compileCache.SyncRoot)
      {
        _compileCache.Clear();
      }
      _compiler = null;
      _server = null;
      _thisInfoStack = null;
      _currentThisInfo = null;
      _resourceManager = null;
      _siteName = null;
    }

    /* ---------------------------------------------------------------------------- */
    public VallaraArrayList GetCompletion(ValdazaCompletionModeEnum completionMode, string prefix)
    {
      VallaraArrayList completeSet = new VallaraArrayList();

      // TagPrefix ignores prefix and lists the resource prefix of every registered resource
      // factory, in map order.
      if (completionMode == ValdazaCompletionModeEnum.TagPrefix)
      {
        VallaraOrderedMap resFactories = _server.World.ResourceFactories;

        for (int i = 0; i < resFactories.Count; i++)
        {
          ValdazaResourceFactory ele = (ValdazaResourceFactory)resFactories[i];
          completeSet.Add(ele.ResourcePrefix);
        }
      }
      else if (completionMode == ValdazaCompletionModeEnum.TagSuffix)
      {
        // TagSuffix returns the tag name of each domain factory whose tag prefix contains prefix
        // as a substring. The match uses culture-sensitive IndexOf, so an empty prefix matches
        // all.
        ValdazaWorld world = _resourceManager.Server.World;

        foreach (ValdazaElement.Factory factory in world.Domains)
        {
          if (factory.ValdazaTagPrefix.IndexOf(prefix) >= 0)
          {
            completeSet.Add(factory.ValdazaTagName);
          }
        }
      }
      else if (completionMode == ValdazaCompletionModeEnum.TagAttribute)
      {
        ValdazaWorld world = _resourceManager.Server.World;
        // TagAttribute ignores prefix and lists the property column names of one fixed domain. It
        // returns nothing if that domain is not registered.
        VallaraSerializableObject.Factory ele = (VallaraSerializableObject.Factory)world.LookupDomain("valdaza-render:label");
        if (ele != null)
        {
          foreach (VallaraProperty prop in ele.Properties)
          {
            completeSet.Add(prop.ColumnName);
          }
        }
      }

      // Any other mode returns an empty list.
      return completeSet;
    }
  }
}

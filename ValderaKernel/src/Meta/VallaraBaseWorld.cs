using System;
using System.Collections;
using System.Data;
using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Meta.Information;
using Valdera.Kernel.Diagnostics;


using System.Collections.Generic;
using Sage.Common.Tools.Services;

namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// The abstract class of all business worlds.
	/// </summary>
	public class VallaraBaseWorld : VallaraMetaObject, IComparable, ISctServiceContainerProvider
  {
    #region members
    string							_name;
		string							_version;
		VallaraArrayList					_domains = new VallaraArrayList();
		VallaraHashtable					_domainsByName = new VallaraHashtable();
    VallaraHashtable          _factoriesByTableName = new VallaraHashtable();
		VallaraArrayList					_cacheParameters = new VallaraArrayList();
		VallaraArrayList					_importedPackages = new VallaraArrayList();
    List<VallaraBaseWorld>    _importedWorlds = new List<VallaraBaseWorld>();
    List<VallaraBaseWorld>    _modulesWorlds = new List<VallaraBaseWorld>();
    bool                  _throwExceptionOnAbstractSubobject = true;
    bool								_autoCreateSubObjects;
    bool                  _allowsNullInIndexes = true;
    int                   _bizlogMetaModelVersion;
    readonly int          _frameworkMetaModelVersion = 3;
    bool                  _useScopeMode;
    VallaraErrorMessageProvider _errorMessageProvider;
    VallaraDetailedMessageProvider _detailedMessageProvider;
    internal VallaraInformationManager.Factory          _informationManagerFactory;
    internal VallaraDomainDescriptorManager.Factory     _domainDescriptorManagerFactory;
		internal VallaraExportManagerObject.Factory				_exportManagerFactory;
    internal VallaraSequenceManagerObject.Factory       _sequenceManagerFactory;
    internal PrinoraDiagnosticsManager.Factory          _prinoraDiagnosticsManager;
    #endregion members
    #region constructors
    /// <summary>
    /// Creates a VallaraBaseWorld
    /// </summary>
    /// <param name="clas">The world Type</param>
    public VallaraBaseWorld(Type clas)
    {
      // The type name must end with "World"; that suffix is cut to give the world name, e.g.
      // "Acme.V2.SalesWorld" gives name "Sales".
      string fullName = clas.FullName;
      int i = fullName.LastIndexOf('.');
      string className = fullName.Substring(i + 1);
      VallaraCore.Assert(className.EndsWith("World"));
      className = className.Substring(0, className.Length - 5);
      fullName = fullName.Substring(0, i);
      i = fullName.LastIndexOf('.');
      // A trailing ".main" namespace segment is skipped so the version is read from the segment
      // before it, e.g. "Acme.V2.Main.SalesWorld" still gives version "2".
      if (fullName.EndsWith(".main", StringComparison.InvariantCultureIgnoreCase))
      {
        fullName = fullName.Substring(0, fullName.Length - 5);
        i = fullName.LastIndexOf('.');
      }
      string versionName = fullName.Substring(i + 1);

      // The leading "v" is stripped, e.g. "V2" gives "2"; when there is no "v" the default "1.0"
      // set here is overwritten just below by the segment name itself.
      if (!versionName.StartsWith("v",StringComparison.InvariantCultureIgnoreCase))
        _version = "1.0";
      else
        versionName = versionName.Substring(1);
      _name = className;
      _version = versionName;
      _commonInitializations();
    }

    public VallaraBaseWorld(string name, string version)
    {
      _name = name;
      _version = version;
      _commonInitializations();
    }
    #endregion constructors

    private void _commonInitializations()
    {
      _informationManagerFactory = new VallaraInformationManager.Factory(this);
    }

    protected void EnableDiagnosticsSupport()
    {
      if (_prinoraDiagnosticsManager != null)
        return;
      _prinoraDiagnosticsManager = new PrinoraDiagnosticsManager.Factory(this);
    }

    protected internal PrinoraDiagnosticsManager.Factory PrinoraDiagnosticsManagerFactory
    {
      get
      {
        return _prinoraDiagnosticsManager;
      }
    }

    protected void EnableExportsSupport()
    {
      // Exports need the sequence manager, so it is created first and only on the server side.
      VallaraCore.Assert(VallaraCore.IsServerSide);
      if (_exportManagerFactory != null)
        return;
      CreateSequenceManagerFactory();
      _exportManagerFactory = new VallaraExportManagerObject.Factory(this);
    }

    protected internal VallaraExportManagerObject.Factory ExportManagerFactory
    {
      get
      {
        return _exportManagerFactory;
      }
    }


    protected void CreateSequenceManagerFactory()
    {
      if (_sequenceManagerFactory != null)
        return;
      _sequenceManagerFactory = new VallaraSequenceManagerObject.Factory(this);
    }


    protected internal VallaraSequenceManagerObject.Factory SequenceManagerFactory
    {
      get
      {
        return _sequenceManagerFactory;
      }
    }

    public virtual void InitializeSequences(VallaraCache cache)
    {
    }


    protected internal VallaraErrorMessageProvider ErrorMessageProvider
    {
      get
      {
        if (_errorMessageProvider == null)
          _errorMessageProvider = new VallaraErrorMessageProvider(this);
        return _errorMessageProvider;
      }
    }

    protected internal VallaraDetailedMessageProvider DetailedMessageProvider
    {
      get
      {
        if (_detailedMessageProvider == null)
          _detailedMessageProvider = new VallaraDetailedMessageProvider();
        return _detailedMessageProvider;
      }
      protected set
      {
        _detailedMessageProvider = value;
      }
    }

    internal VallaraInformationManager.Factory InformationManagerFactory
    {
      get
      {
        return _informationManagerFactory;
      }
    }

    /// <summary>
    /// Gets or sets the business meta model version.
    /// </summary>
    /// <value>The business meta model version.</value>
    public int BizlogMetaModelVersion
    {
      get
      {
        return _bizlogMetaModelVersion;
      }
      protected set
      {
        _bizlogMetaModelVersion = value;
      }
    }

    public int FrameworkMetaModelVersion
    {
      get
      {
        return _frameworkMetaModelVersion;
      }
    }

    [Obsolete("Use SctServiceContainer.Instance instead",false)]
    public ISctServiceContainer ServiceContainer
    {
      get { return SctServiceContainer.Instance; }
    }

    public virtual bool UseVirtualFileSupport
    {
      get
      {
        return false;
      }
    }

    public virtual VallaraProperty[] VirtualFileProperties
    {
      get
      {
        return null;
      }
    }

    protected internal bool UseScopeMode
    {
      get
      {
        return _useScopeMode;
      }
      set
      {
        _useScopeMode = value;
      }
    }

    protected void EnablePolymorphicDomainsSupport()
    { 
      // The sequence manager is created only on the server side, while the descriptor factory is
      // created on both sides.
      if (VallaraCore.IsServerSide)
      { 
        CreateSequenceManagerFactory();
      }
      _domainDescriptorManagerFactory = new VallaraDomainDescriptorManager.Factory(this);
    }

    internal VallaraDomainDescriptorManager.Factory DomainDescriptorManagerFactory
    {
      get
      {
        return _domainDescriptorManagerFactory;
      }
    }

    /// <summary>
    /// Does this world support polymorphism through domains ?
    /// </summary>
    public bool SupportsPolymorphicDomains
    {
      get
      {
        return _domainDescriptorManagerFactory != null;
      }
    }

    public int ClassCount
    {
      get
      {
        int classCount = 0;
        for (int i = 0; i < _domains.Count; i++)
        {
          if (_domains[i] is VallaraBaseObject.Factory)
            classCount++;
        }
        return classCount;
      }
    }
    /// <summary>
    /// Initializes a subobject that doest not have any concrete class.
    /// </summary>
		protected internal bool ThrowExceptionOnAbstractSubobject
		{
			get
			{
				return _throwExceptionOnAbstractSubobject;
			}
			protected set
			{
				_throwExceptionOnAbstractSubobject = value;
			}
		}

    public bool AutoCreateSubObjects
    {
      get
      {
        return _autoCreateSubObjects;
      }
      set
      {
        _autoCreateSubObjects = value;
      }
    }

    /// <summary>
    /// true if null values are to be inserted in indexes, false otherwise.
    /// 
    /// By default, null values are inserted to get accurate index ordering.
    /// 
    /// When true, be aware that DISTINCT and JOIN operations cannot be used correctly since 
    /// all null values are distinct and can join multiple times. SQL Server cannot distinct null 
    /// values or index them without ordering them.
    ///  
    /// As a rule of thumb, directly retrieving instances or values by iterating smoothly the indexes
    /// produce better results as long as the scale is not the entire table (eg. not retrieving many 
    /// instances when the table contains only few instances).
    /// </summary>
    public bool AllowsNullInIndexes
    {
      get
      {
        return _allowsNullInIndexes;
      }
      set
      {
        _allowsNullInIndexes = value;
      }
    }

    public int DomainCount
    {
      get
      {
        return _domains.Count;
      }
    }

		/// <summary>
		/// Adds a class to a world
		/// </summary>
		/// <param name="clas"></param>
		public void AddClass(VallaraClass clas)
		{
			AddDomain(clas);
		}

		/// <summary>
		/// Gets an additional list of classes to examine during the initialization process.
		/// </summary>
		public virtual List<VallaraBaseObject.Factory> ImportantClasses
		{
			get
			{
				return new List<VallaraBaseObject.Factory>();
			}
		}

		/// <summary>
		/// Gets the name of the world
		/// </summary>
		public string Name
		{
			get
			{
				return _name;
			}
		}

		/// <summary>
		/// Gets the version of the world
		/// </summary>
		public string Version
		{
			get
			{
				return _version;
			}
		}

		/// <summary>
		/// Gets an array of all the configured classes in this world.
		/// </summary>
		public VallaraArrayList Classes
		{
			get
			{
				VallaraArrayList classesArray=new VallaraArrayList();
				for (int i=0;i<_domains.Count;i++)
				{
					VallaraDomain d = (VallaraDomain)_domains[i];
					if (d is VallaraBaseObject.Factory)
						classesArray.Add(d);
				}
				return classesArray;            
			}
		}

		/// <summary>
		/// Finds a class factory in this world or raises an exception
		/// </summary>
		/// <returns></returns>
		public VallaraBaseObject.Factory FindFactory<InstanceType>() where InstanceType : VallaraTransactable
    {
      return FindFactory(typeof(InstanceType).Name);
    }

    /// <summary>
    /// Finds a class factory in this world or raises an exception
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public VallaraBaseObject.Factory FindFactory(string name)
		{
			VallaraBaseObject.Factory res = LookupFactory(name);
			if (res == null)
				throw(VallaraCore.InternalError("class not found: "+name));
			return res;
		}

		/// <summary>
		/// Finds a class factory in this world or returns nil 
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public VallaraBaseObject.Factory LookupFactory(string name)
		{
			return (LookupDomain(name) as VallaraBaseObject.Factory);
		}

		/// <summary>
		/// Finds a class factory given its remote name.
		/// </summary>
		public VallaraBaseObject.Factory FindFactoryByExternalName(string externalName)
		{
			VallaraBaseObject.Factory res = LookupFactoryByExternalName(externalName);
			if (res == null)
				throw(VallaraCore.InternalError("Could not resolve factory from its external name '"+externalName+"'"));
			return res;
		}

		/// <summary>
		/// Finds a class factory given its remote name or return nil.
		/// </summary>
		public VallaraBaseObject.Factory LookupFactoryByExternalName(string externalName)
		{
      VallaraBaseObject.Factory res;
			foreach (VallaraDomain domain in _domains)
      {
        res = domain as VallaraBaseObject.Factory;
        if (res == null)
          continue;
        if (res.ExternalName == externalName)
					return res;
      }

      foreach (VallaraBaseWorld searchedWorld in _modulesWorlds)
      {
        res = searchedWorld.LookupFactoryByExternalName(externalName);
        if (res != null)
          return res;
      }
      foreach (VallaraBaseWorld searchedWorld in _importedWorlds)
      {
        res = searchedWorld.LookupFactoryByExternalName(externalName);
        if (res != null)
          return res;
      }
      return null;
		}

    /// <summary>
    /// Finds a factory given a table name or raises an exception.
    /// </summary>
    public VallaraBaseObject.Factory FindFactoryByTableName(string name)
    {
      VallaraBaseObject.Factory res = LookupFactoryByTableName(name);
      if (res == null)
        throw (VallaraCore.InternalError("table not found: " + name));
      return res;
    }

    /// <summary>
    /// Finds a class factory given its table name or returns nil
    /// </summary>

    public VallaraBaseObject.Factory LookupFactoryByTableName(string name)
    {
      return (VallaraBaseObject.Factory)_factoriesByTableName[name];
    }

		/// <summary>
		/// Finds an interface in this world or returns null 
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public VallaraInterface LookupInterface(string name)
		{
			return (LookupDomain(name) as VallaraInterface);
		}

		/// <summary>
		/// Finds an interface in this world or raises an exception
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
    public VallaraInterface FindInterface(string name)
		{
			VallaraInterface res = LookupInterface(name);
			if (res == null)
				throw( VallaraCore.InternalError("interface not found: "+name));
			return res;
		}

		/// <summary>
		/// Adds an interface to a world
		/// </summary>
		public void AddInterface(VallaraInterface intf)
		{
			AddDomain(intf);
		}

		/// <summary>
		/// Finds a domain given its remote name or raises an exception.
		/// </summary>
		public VallaraDomain FindDomainByRemoteName(string name)
		{
			return FindDomain(name);
		}

		public VallaraDomain LookupDomainByRemoteName(string name)
		{
			return LookupDomain(name);
		}


    /// <summary>
    /// Does this world use a lock manager to prevent deadlocks ?
    /// When generating a world, answer true if one of the clauses "lock before generating events into the corresponding log." is 
    /// present in the definition of one of the logs of this world.
    /// </summary>
    public virtual bool UseLockManager
    {
      get
      {
        return false;
      }
    }

		/// <summary>
		/// Finds a domain in this world or in a module world or returns null.
		/// This method does not look in collection domains.
		/// </summary>
    public VallaraDomain LookupDomain(string name)
		{
      return _lookupDomain(name, new List<VallaraBaseWorld>());
		}

    /// <summary>
    /// processedWorlds breaks cycles: AddImportedWorld links both ways (module and imported), so a
    /// world is reachable from the worlds it imports and recursion would otherwise never end.
    /// </summary>
    private VallaraDomain _lookupDomain(string name , List<VallaraBaseWorld> processedWorlds)
    {
      if (processedWorlds.Contains(this))
        return null;
      processedWorlds.Add(this);

      // A name ending in "Collection" is resolved as "<base>Interface" and wrapped as a collection
      // domain, e.g. "OrderCollection" looks up "OrderInterface"; it falls back to a plain lookup
      // when no such interface exists.
      if (name.EndsWith("Collection"))
      {
        VallaraDomain refDomain = _lookupDomain(name.Substring(0, name.Length - "Collection".Length) + "Interface", new List<VallaraBaseWorld>());
        if (refDomain != null)
          return VallaraCollection.MakeDomain(refDomain);
      }
      // Names are stored lower-cased by AddDomain and AddAlias, so lookups ignore case.
      VallaraDomain ret = (VallaraDomain)_domainsByName[name.ToLower()];
      if (ret != null)
        return ret;
      // Search order is this world, then module worlds, then imported worlds; the first match
      // wins.
      foreach (VallaraBaseWorld searchedWorld in _modulesWorlds)
      {
        if ((ret = searchedWorld._lookupDomain(name,processedWorlds)) != null)
          return ret;
      }
      foreach (VallaraBaseWorld searchedWorld in _importedWorlds)
      {
        if ((ret = searchedWorld._lookupDomain(name,processedWorlds)) != null)
          return ret;
      }
      return null;
    }
    /// <summary>
    /// Finds a domain in this world or raises an exception.
    /// </summary>
    public VallaraDomain FindDomain(string name)
    {
      VallaraDomain dom = LookupDomain(name);
      if (dom == null)
        throw (VallaraCore.InternalError("domain not found: " + name));
      return dom;
    }

		/// <summary>
		/// Adds a domain to a world
		/// </summary>
		/// <param name="domain"></param>
		public void AddDomain(VallaraDomain domain)
		{
			// The first domain added under a name wins; a later one with the same case-insensitive
			// name is silently ignored.
			string domainName=domain.Name.ToLower();
			if (_domainsByName[domainName] != null)
				return;
			_domainsByName[domainName]=domain;
			_domains.Add(domain);
		}

		/// <summary>
		/// Adds a domain alias in itself or one of its modules worlds.
		/// </summary>
		public void AddAlias(VallaraDomain domain, string alias)
		{
			// Unlike AddDomain, an alias overwrites any existing entry with the same name, and is
			// not added to the domain list.
			_domainsByName[alias.ToLower()]=domain;
		}

		/// <summary>
		/// Gets an interface given its internal id
		/// </summary>
		public VallaraInterface GetInterfaceByInternalId(int id)
		{
			// The id is a position in the domain list, which also holds classes; a position that
			// holds a class makes this cast throw.
			return (VallaraInterface)_domains[id];
		}

		/// <summary>
		/// Initializes all the database tables of a world (creates and modifies them if needed)
		/// </summary>
    internal void InitTables(VallaraSqlConnection cnx, VallaraCache cache,
      Dictionary<VallaraBaseObject.Factory, List<VallaraProperty>> preCreatedColumnsByFactory, PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate offLineCommandsLauncher, 
      PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate onLineCommandsLauncher)
    {
      List<VallaraBaseWorld> processedWorlds = new List<VallaraBaseWorld>();
      if (cnx == null)
      {
        // A connection allocated here is disposed when done; a connection passed in is left open
        // for the caller.
        using (cnx = cache.AllocDbConnection())
        {
          _initTables(cnx, cache, preCreatedColumnsByFactory, offLineCommandsLauncher, onLineCommandsLauncher, processedWorlds);
        }
      }
      else
      {
        _initTables(cnx, cache, preCreatedColumnsByFactory, offLineCommandsLauncher, onLineCommandsLauncher, processedWorlds);
      }


      // Scale parameter holders are created after every reached world has configured its tables,
      // and in the order the worlds were first visited.
      _instantiateScaleParametersHolders(cache, processedWorlds);
    }
    /// <summary>
    /// Create all instances of ScaleParamretersHolders (including those created in modules worlds).
    /// </summary>
    /// <param name="cache"></param>
    private void _instantiateScaleParametersHolders(VallaraCache cache, List<VallaraBaseWorld> processedWorlds)
    {
      foreach (VallaraBaseWorld w in processedWorlds)
        w.InstantiateScaleParametersHolders(cache);
    }

    private void _initTables(VallaraSqlConnection cnx, VallaraCache cache, 
      Dictionary<VallaraBaseObject.Factory, List<VallaraProperty>> preCreatedColumnsByFactory, PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate offLineCommandsLauncher,
      PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate onLineCommandsLauncher, List<VallaraBaseWorld> processedWorlds)
    {
      // The flag is true when verification is to be skipped, and it is read before the visited
      // check, so it is queried again for a world already processed.
      bool checkSchemaSignature = cache.ShouldSkipSchemaVerification(cnx, this);
      if (checkSchemaSignature)
        VallaraLog.Info("TABLE_FIX", "The schema of the database for world '"+Name+"' will not be verified (The bizlog meta is up-to-date)");


      // Each world's tables are configured once even when it is reached through several module or
      // import links.
      if (processedWorlds.Contains(this))
        return;
      processedWorlds.Add(this);

      // Module and imported worlds get no pre-created columns; only the world that starts
      // InitTables passes its map on.
      foreach (VallaraBaseWorld w in _modulesWorlds)
        w._initTables(cnx, cache, null, offLineCommandsLauncher, onLineCommandsLauncher ,processedWorlds);

      foreach (VallaraBaseWorld w in _importedWorlds)
        w._initTables(cnx, cache, null, offLineCommandsLauncher, onLineCommandsLauncher, processedWorlds);

      foreach (VallaraDomain domain in _domains)
      {
        VallaraBaseObject.Factory factory = domain as VallaraBaseObject.Factory;
        if (factory == null || !factory.HasTable)
          continue;
        if (cache != null && cache.HasAlreadyBeenConfigured(factory))
        {
          // This table has already been initialized with cache.ConfigureForServer.
          continue;
        }
        List<VallaraProperty> preCreatedColumns;
        if (preCreatedColumnsByFactory == null || ! preCreatedColumnsByFactory.TryGetValue(factory, out preCreatedColumns))
          preCreatedColumns = null;

        PrinoraSqlSchemaUpgrader.ConfigureTable(cnx, cache, factory, checkSchemaSignature, preCreatedColumns, offLineCommandsLauncher, onLineCommandsLauncher);
      }
    }
    /// <summary>
    /// Creates all ScaleParamretersHolders for a given world.
    /// </summary>
    /// <param name="cache"></param>
    protected internal virtual void InstantiateScaleParametersHolders(VallaraCache cache)
    {
    }

    /// <summary>
    /// Creates all database tables of a world
    /// </summary>
    internal void CreateTables(VallaraSqlConnection cnx, VallaraCache cache, PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate offLineCommandsLauncher)
    {
      PrinoraSqlSchemaUpgrader.CreateTables(this, cnx, cache, offLineCommandsLauncher, new List<VallaraBaseWorld>());
    }

    internal void InitSchemas(VallaraSqlConnection cnx, VallaraCache cache)
    {
      
      string[] schemas = GetAllSchemaNames(cache.ConnectionInfo);
      cnx.ConnectionInfo.SetAllSchemaNames(schemas);
      foreach (string schema in cnx.ConnectionInfo.AllSchemaNames)
      {
        if (!cnx.ConnectionInfo.Dialect.ExistSchema(cnx, schema))
          cnx.ConnectionInfo.Dialect.CreateSchema(cnx, schema);
      }
    }

    internal string[] GetAllSchemaNames(PrinoraSqlConnectionInfo connectionInfo)
    {
      Dictionary<string, string> schemas = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
      _collectSchemaNames(new List<VallaraBaseWorld>(), schemas);
      string[] returnValue = new string[schemas.Count];
      schemas.Keys.CopyTo(returnValue, 0);
      return returnValue;
    }

    private void _collectSchemaNames(List<VallaraBaseWorld> processedWorlds,Dictionary<string,string> schemas)
    {
      if (processedWorlds.Contains(this))
        return;
      processedWorlds.Add(this);

      foreach (VallaraBaseWorld w in _modulesWorlds)
        w._collectSchemaNames(processedWorlds,schemas);
      foreach (VallaraBaseWorld w in _importedWorlds)
        w._collectSchemaNames(processedWorlds,schemas);
      foreach (VallaraDomain domain in _domains)
      {
        VallaraBaseObject.Factory factory = domain as VallaraBaseObject.Factory;
        if (factory == null || !factory.HasTable)
          continue;
        string[] split=factory.TableName.Split(new char[]{'.'});
        // Only dotted table names carry a schema, e.g. "sales.Order" gives schema "sales"; the
        // dictionary ignores case so "Sales" and "sales" count once.
        if (split.Length > 1 && !schemas.ContainsKey(split[0]))
          schemas.Add(split[0], split[0]);
      }
    }
		/// <summary>
		/// Builds thetable that maps a table name to a domain
		/// </summary>
		void _fillFactoriesByTableName()
		{
			for (int i=0;i<_domains.Count;i++)
			{
				VallaraDomain domain=(VallaraDomain)_domains[i];
				VallaraBaseObject.Factory factory = domain as VallaraBaseObject.Factory;
        if (factory == null)
          continue;
        string tableName = factory.TableName;
        // When two factories share a table name the later one in the domain list wins.
        if (tableName != null)
          _factoriesByTableName[tableName] = domain;
			}
      // The table map is frozen after it is filled, so it must be built only once, from
      // EndWorldDefinition.
      _factoriesByTableName.SetReadOnly();
		}

		/// <summary>
		/// Configures the parent factory of the class factories according to the inheritance declarations they hold.
		/// </summary>
    private void _setParentFactories()
    {
      // Classes builds a new list, so filling it with module and imported classes does not touch
      // this world's own domains.
      VallaraArrayList _subDomains = Classes;
      foreach (VallaraBaseWorld w in _modulesWorlds)
        _subDomains.FillFrom(w.Classes);
      foreach (VallaraBaseWorld w in _importedWorlds)
        _subDomains.FillFrom(w.Classes);

      VallaraHashtable randomAccess = new VallaraHashtable();
      int count = _subDomains.Count;
      for (int i = 0; i < count; i++)
      {
        VallaraBaseObject.Factory factory = (VallaraBaseObject.Factory)_subDomains[i];
        // Only abstract factories can be parents; a class whose direct base type is concrete or
        // unknown gets no parent factory.
        if (!factory.IsAbstract)
          continue;
        randomAccess[factory.Type] = factory;
      }

      for (int i = 0; i < count; i++)
      {
        VallaraBaseObject.Factory factory = (VallaraBaseObject.Factory)_subDomains[i];
        VallaraBaseObject.Factory parentFactory = null;
        if (factory.Type.BaseType != null)
          parentFactory = (VallaraBaseObject.Factory)randomAccess[factory.Type.BaseType];
        if (parentFactory != null)
          factory.SetParentClass(parentFactory);
      }
    }

		/// <summary>
		/// Declares that the world definition is done and performs some final processing.
		/// </summary>
		public void EndWorldDefinition()
		{
			// Collections are frozen first, so any AddDomain, AddAlias or AddCacheParameter after
			// this point hits a read-only collection.
			_domains.SetReadOnly();
			_domainsByName.SetReadOnly();
			_cacheParameters.SetReadOnly();
			_importedPackages.SetReadOnly();

			_fillFactoriesByTableName();
			_setParentFactories();

			// Aliases repeat a domain under several names, so a class may be reached, and frozen,
			// more than once.
			foreach(VallaraDomain domain in _domainsByName.Values)
			{
				VallaraClass c = domain as VallaraClass;
        if (c == null)
          continue;
				c.Freeze();
			}
		}

		/// <summary>
		/// Verifies that all properties of all classes are valid
		/// </summary>
		public void Verify()
		{
			foreach (VallaraDomain domain in _domainsByName.Values)
			{
				try
				{
					domain.Verify();
				}
				catch (Exception ex)
				{
					throw new VallaraException(ex, "verification failed for " + domain.Name);
				}
			}
			// Verification ends the definition, so calling EndWorldDefinition again afterwards
			// would refill the frozen table map.
			EndWorldDefinition();
		}

		/// <summary>
		/// Compares a world with another world using the natural order of worlds with possibly several versions.
		/// </summary>
		public int CompareTo(Object comp)
		{
			VallaraBaseWorld wcomp = comp as VallaraBaseWorld;
			// Anything that is not a world sorts before this world.
			if (wcomp == null)
				return 1;
			int compName=_name.CompareTo(wcomp._name);
			if (compName != 0)
				return compName;
			string v1 =_version;
			string v2=wcomp._version;
			// One-character versions are padded before the ordinal string compare, e.g. "2"
			// becomes "2.00" so it sorts against "2.10"; longer versions compare as plain strings,
			// so "10.0" sorts before "9.50".
			v1=v1.Length==1 ? v1 + ".00" : v1;
			v2=v2.Length==1 ? v2 + ".00" : v2;
			return v1.CompareTo(v2);
		}

    /// <summary>
    /// Does this world use SQL cascade delete within the aggregate behaviors ?
    /// This does not affect non-aggregate relationships.
    /// </summary>
    protected internal virtual bool UsesSqlCascadeDelete
    {
      get
      {
        return false;
      }
    }

    public System.Collections.ICollection Domains
    {
      get
      {
        return _domains;
      }
    }

		/// <summary>
		/// Adds a cache parameter to this world.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="domain"></param>
    /// <returns></returns>
    public VallaraCacheParameter AddCacheParameter(string name, VallaraDomain domain)
    {
      // The parameter's index is its position in the list, so parameters are numbered 0, 1, 2 in
      // the order added.
      VallaraCacheParameter p = new VallaraCacheParameter(name, domain, _cacheParameters.Count);
      _cacheParameters.Add(p);
      return p;
    }

    internal ICollection CacheParameters
    {
      get
      {
        return _cacheParameters;
      }
    }

    #region world visibility management
		/// <summary>
		/// Gets this world module's worlds.
		/// </summary>
    public IEnumerable<VallaraBaseWorld> ModuleWorlds
		{
			get
			{
        return _modulesWorlds;
			}
		}

    private void _addModuleWorld(VallaraBaseWorld moduleWorld)
    {
      _modulesWorlds.Add(moduleWorld);
    }

		/// <summary>
		/// Adds a package to this world users.
		/// </summary>
		public void AddImportedPackage(string fullPackageName)
		{
			_importedPackages.Add(fullPackageName);
		}

		/// <summary>
		/// Imports a world into this world (which will use classes of the imported world).
		/// </summary>
		public void AddImportedWorld(VallaraBaseWorld importedWorld)
		{
			// Importing also registers this world as a module of the imported one, so lookups can
			// go both ways.
			_importedWorlds.Add(importedWorld);
      importedWorld._addModuleWorld(this);
		}

		/// <summary>
		/// Gets the packages imported by this world.
		/// </summary>
		public ICollection ImportedPackages
		{
			get
			{
				return _importedPackages;
			}
		}

		/// <summary>
		/// Gets the world imported by this world.
		/// </summary>
		public IEnumerable<VallaraBaseWorld> ImportedWorlds
		{
			get
			{
				return _importedWorlds;
			}
		}

		/// <summary>
		/// Is the parameter world is imported (transitively or not) by this world.
		/// </summary>
    /// <param name="world"></param>
    /// <returns></returns>
    public bool ImportsWorld(VallaraBaseWorld world)
		{
			// The recursion has no visited set, so an import cycle would recurse without end.
			if (_importedWorlds.Contains(world))
				return true;
			foreach (VallaraBaseWorld importedWorld in _importedWorlds)
			{
				if (importedWorld.ImportsWorld(world))
					return true;
			}
			return false;
		}
    internal IEnumerable<VallaraBaseWorld> GetAllWorlds()
    {
      List<VallaraBaseWorld> worlds = new List<VallaraBaseWorld>();
      // Only direct modules and imports are listed, not those reached transitively.
      worlds.Add(this);
      worlds.AddRange(ModuleWorlds);
      worlds.AddRange(ImportedWorlds);
      return worlds;
    }

    #endregion

    /// <summary>
    /// Allows an world to alter the schema of its tables in its bdd before any check of the schema
    /// is made by the framework . 
    /// Tables that have an PRINORA_HasBeenDeleted column do not have a unique constraint on Name+Scope, 
    /// a non UNIQUE index is set instead due to SQL Server limitations. This method restores thoses
    /// unique constraints.
    /// </summary>
    /// <param name="cnx"></param>
    protected internal virtual void InitializeTables(VallaraSqlConnection cnx, VallaraCache cache)
    {
    }

    protected internal virtual void InitializeSecurityItems(VallaraCache cache)
    {
    }

    /// <summary>
    /// Called after the creation of tables located in WharfDB
    /// </summary>
    /// <param name="schemaHasBeenModified">If the function adds a !AlreadyCreated! comment in a dump file, then schemaHasBeenModified st to true</param>
    protected internal virtual void ExecuteUpgradeDatabaseSQLScriptsAfterCreateTable(
      VallaraCache cache, int bizlogVersionFromDB, 
      VallaraSqlConnection cnx,out bool schemaHasBeenModified)
    {
      schemaHasBeenModified = false;
    }

    /// <summary>
    /// Called before the creation of tables located in WharfDB
    /// </summary>
    /// <param name="schemaHasBeenModified">If the function adds a !AlreadyCreated! comment in a dump file, then schemaHasBeenModified st to true</param>
    protected internal virtual void ExecuteUpgradeDatabaseSQLScriptsBeforeCreateTable(
      VallaraCache cache, int bizlogVersionFromDB, 
      VallaraSqlConnection cnx, out bool schemaHasBeenModified)
    {
      schemaHasBeenModified = false;
    }

    /// <summary>
    /// Converts all property guid values from string format <c>B7F30900C7644bbeBECD156F5991CE94</c> to new format <c>b/UnetDRAEGB2z1WuRk743Q</c>.
    /// </summary>
    /// <param name="cache">your application cacheInstance object.</param>
    public void ConvertGuids(VallaraCache cache)
    {
      PrinoraSqlDialect dialect = cache.ConnectionInfo.Dialect;

      string id="GUID_UPDATE";
      int cnt=0;

      try
      {
      #region Test if conversion is necessary
      // Any exception in the conversion is logged and rethrown by the outer catch; the restart
      // exception below is thrown only when the conversion ends normally and at least one table
      // was converted (cnt > 0).
      using (VallaraSqlConnection cnx = new VallaraSqlConnection(cache.ConnectionInfo))
      {

        int version=-1;
        string tableName=cache.GetTableName(cache.World.InformationManagerFactory.InformationFactory,dialect.HasExtraColumns());
        try
        {
          // The query fails when the information table does not exist yet, the exception is
          // swallowed and version stays -1, which is treated as an empty base with nothing to
          // convert.
          using (VallaraSqlResultSet rs = cnx.ExecuteQuery("SELECT "
            +VallaraInformationObject.Factory.FrameworkMetaModelVersionColumnName
            +" FROM "+tableName))
          {
            if (rs.MoveNext())
              version=dialect.GetInt(rs,0);
          }
        }
        catch {}
        if (version == -1)
        {
          VallaraLog.Info(id,"Base is empty : nothing to convert, dialect = "+dialect.Url);
          return;
        }
        VallaraLog.Info(id,"Version of framework  = "+version+", dialect = "+dialect.Url);
      
        // Only bases whose framework meta model version is below 2 are migrated, so running this
        // method again after a successful run only logs and returns.
        if (version >= 2)
          return;
      #endregion
        VallaraLog.Info(id,"Starting migration to framework version 2, dialect = "+dialect.Url);
      
        // Only concrete factories that use a guid primary key are converted; abstract factories
        // have no rows of their own.
        foreach (VallaraDomain domain in Domains)
        {
          VallaraBaseObject.Factory factory=domain as VallaraBaseObject.Factory;
          if (factory == null)
            continue;
                    
          if (!factory.UseGuidAsPK)
            continue;
          if (factory.IsAbstract)
            continue;
          // step 1 : find all guid fields.
          PrinoraSqlDialect.TableSchema tableSchema=cache.GetDbSchema(cnx)[factory.TableName];
        
          List<VallaraProperty> guidProps=new List<VallaraProperty>();
          foreach (VallaraProperty prop in factory.Properties)
          {
            // Volatile guid properties have no stored column, and properties whose column is
            // missing from the live schema are skipped too.
            if (prop.Domain is VallaraGuid.Domain && !prop.IsVolatile)
            {
              PrinoraSqlDialect.ColumnSchema columnSchema=tableSchema[prop.ColumnName];
              if (columnSchema != null)
                guidProps.Add(prop);          
            }
          }
        
          // A table with no guid column to convert is not counted and gets no temporary column.
          if (guidProps.Count == 0)
            continue;
          cnt++;
          VallaraProperty[] props=guidProps.ToArray();

          VallaraLog.Info(id,"  Converting table "+factory.TableName+" ("+props.Length+" columns to convert)");
          // step 3 : create a temporary id
          VallaraProperty temporaryId=new VallaraProperty(factory, "xxxxxxxTmpId", VallaraGuid.NullableDomain);

          List<string> commands=new List<string>();
          // The temporary column must exist before the rows are read, because the UPDATE
          // statements built while reading write into it.
          dialect.AddSqlCommandAddColumn(factory.TableName,temporaryId, commands);
          foreach (string v in commands) 
            cnx.ExecuteNonQuery(v);
          VallaraLog.Info(id,"    Temp instanceId created");
          // step 4 : retrieve all rows and create needed SQL commands to create guids
          List<Guid?[]> instances=new List<Guid?[]>();
          string q="SELECT InstanceId";
          for (int i = 0; i < props.Length; i++)
            q+=", "+props[i].ColumnName;

          q+=" FROM "+factory.TableName;
          VallaraLog.Info(id,"    "+q);
          List<string> updateTempGuids=new List<string>();

          // Every row is loaded into memory before any column is dropped; once the old columns are
          // removed their string values are gone, so this list is the only copy of the data.
          using (VallaraSqlResultSet rs=cnx.ExecuteQuery(q))
          {
            while (rs.MoveNext())
            {
              Guid?[] inst=new Guid?[props.Length+1];
              // convert instanceId
              string instId=dialect.GetString(rs,0);
              // InstanceId is read as a string and converted with VallaraGuid.FromString26; a row
              // whose id cannot be converted stops the migration of the whole base.
              inst[0]=VallaraGuid.FromString26(instId);
              for (int i = 0; i < props.Length; i++)
              {
                string s=dialect.GetString(rs,i+1);
                // A null column value stays null and is skipped in step 7, so the re-created
                // column keeps its null for that row.
                if (s == null)
                  inst[i+1]=null;
                else
                  inst[i+1]= VallaraGuid.FromString26(s);
              }
              instances.Add(inst);
              // The temporary id is written per row with a WHERE on the old string InstanceId; one
              // UPDATE per row, so the cost grows with the row count.
              updateTempGuids.Add("UPDATE "+factory.TableName+" SET "+temporaryId.Name+" = "
                +dialect.FormatGuid(inst[0].Value)+" WHERE InstanceId = "
                +dialect.FormatString(instId)
                );               
            }
          }

          VallaraLog.Info(id,"      "+updateTempGuids.Count+" lines to convert");
          foreach (string v in updateTempGuids) 
            cnx.ExecuteNonQuery(v);
                
          // step 6 : remove existing columns and create new ones
          List<string> removeCommands=new List<string>();
          List<string> addCommands=new List<string>();
          // Both command lists are built from the schema read before the temporary column was
          // added; all drops run before any add so a re-created column never meets its old
          // namesake.
          for (int i = 0; i < props.Length; i++)
          {
            dialect.AddSqlCommandRemoveColumn(factory.TableName,tableSchema[props[i].ColumnName],removeCommands);
            dialect.AddSqlCommandAddColumn(factory.TableName,props[i],addCommands);
          }

          VallaraLog.Info(id,"    "+props.Length+" columns to drop");
          foreach (string v in removeCommands) 
          {
            VallaraLog.Info(id,"      "+v);
            cnx.ExecuteNonQuery(v);
          }

          VallaraLog.Info(id,"    "+props.Length+" columns to create");
          foreach (string v in addCommands)
          {
            VallaraLog.Info(id,"      "+v);
            cnx.ExecuteNonQuery(v); 
          }

          // step 7 : update guids for each instance

          foreach (Guid?[] row in instances)
          {
            // build the query
            string updateQuery="UPDATE "+dialect.BracketName(factory.TableName)+" SET ";
            bool hasValues=false;
            for (int i = 0; i < props.Length; i++)
            {
              if (row[i+1] == null)
                continue;
              if (hasValues)
                updateQuery+=", ";
              hasValues=true;
              updateQuery=updateQuery+props[i].ColumnName+"="+dialect.FormatGuid(row[i+1].Value);
            }
            // A row with only null guid values needs no update and is skipped.
            if (!hasValues)
              continue;
            updateQuery=updateQuery+" WHERE "+dialect.BracketName(temporaryId.Name)+" = "
              +dialect.FormatGuid(row[0].Value);
            cnx.ExecuteNonQuery(updateQuery);
          }
          // The temporary column is dropped last, after every row has been rewritten through it.
          cnx.ExecuteNonQuery("ALTER TABLE "+dialect.BracketName(factory.TableName)+" DROP COLUMN "+dialect.BracketName(temporaryId.Name));                
          VallaraLog.Info(id,"  Table "+factory.TableName+" converted");
        }
        VallaraLog.Info(id,"Migration is over, "+cnt+" tables converted");
        // The version is raised to 2 only after all tables are done, so a failure part way leaves
        // the version below 2 and the migration is attempted again on the next run.
        cnx.ExecuteNonQuery("UPDATE "+VallaraInformationObject.Factory.Tablename
          +" SET "+VallaraInformationObject.Factory.FrameworkMetaModelVersionColumnName+"= 2 WHERE "
          +VallaraInformationObject.Factory.FrameworkMetaModelVersionColumnName+" < 2");
        cnx.Close();
      }
      }
      catch (Exception ex)
      {
        VallaraLog.Exception(ex);
        throw;
      }
      // Throwing here forces a restart because the in-memory schema no longer matches the
      // converted tables.
      if (cnt > 0)
      {
        string message="Schema has been converted. Application must be restarted";
        VallaraLog.Info(id,message);
        throw new Exception(message);
      }
    }


    /// <summary>
    /// This method is designed to fix the issue in BIZLOG 6.3.0.6000 meta model in which property 
    /// defaut values are all false !
    /// </summary>
    /// <remarks>If the application is upgrading from bizlog 6.3.5 to 6.3.6, then fix is necessary.
    /// Else the fix is not necessary.</remarks>
    protected internal virtual bool CompatibleTableFix
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Returns the factory of the root instance of a website generated with bwiz.
    /// </summary>
    protected internal virtual PrinoraBaseMainManager.Factory RootFactory
    {
      get
      {
        throw new VallaraException("world does not have any root factory");
      }
    }

    protected internal virtual object DeserializeFromXml(System.Xml.XmlElement elt)
    {
      string eltName = elt.Name;
      // Unknown element names fall back to a local factory; if that is null too, the call below
      // fails.
      VallaraDomain domain = LookupDomain(eltName);
      if (domain == null)
      {
        domain = VallaraBaseObject.FindLocalFactory(eltName);
      }
      return domain.CreateFromXmlElement(this, null, elt);
    }

    public virtual bool NeedDirtyObjectsFeature()
    {
      return false;
    }

  }
}

/*
 * Holds the database settings for one world and builds its main manager lazily, on the first read
 * of BaseMainManager. The private _init method runs once under a lock and records server-mode
 * flags. When multi-server mode is configured and the subclass supports it, _init first tries to
 * reach a proxy server, then falls back to the configured Bizlog, Proxy or Azure data layer, and
 * raises the static DataLayerInit event. Subclasses supply the world and the default dialect. Two
 * nested services keep registries: one of main managers keyed by type and context id, one of
 * relays keyed by type.
 */
#region Using directives
using System;
using System.Diagnostics;
using System.Reflection;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Sage.Common.Tools;
using Sage.Common.Tools.Services;
using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Meta;
using Valdera.Proxy.Main;
using Valdera.Kernel.Proxy;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.Services;
using Valdera.Kernel.Sql.Drivers;
#endregion//using

namespace Valdera.Kernel.Meta
{
  /// <summary>
  /// One base for each Data Layer. Well more like one for everything.
  /// One per world. It allow every Data Layer to call a different backend,
  /// although its clearly a hint that this class must be split in many subclass
  /// ones for each native backends and another more abstract divining which one to load.
  /// </summary>
  public abstract class PrinoraCacheContainer
  {  
    #region Delegates and events
    /// <summary>
    /// Signature of the event DataLayerInit.
    /// </summary>
    public delegate void DataLayerInitDelegate(PrinoraCacheContainer container, Guid id);
    /// <summary>
    /// The Event called when the data layer of a container has been initialized
    /// </summary>
    public static DataLayerInitDelegate DataLayerInit;
    #endregion

    /// <summary>
    /// Static and shared by every container in the AppDomain. _init reads it only during
    /// initialization, so changing it afterwards affects ServerMode only after Invalidate or Reset.
    /// </summary>
    private static bool _isAppContainer = false;
    /// <summary>
    /// Filled by the data-layer init methods, by the protected BaseMainManager setter or by
    /// SetExternalCache/SetExternalMainManager. Legacy Bizlog and proxy initialization reuse a
    /// non-null value instead of creating a new root.
    /// </summary>
    private VallaraMainManager _mainManager;
    /// <summary>
    /// A null setting here means "take it from the dialect": BuildConnectionInfo and
    /// InitAzureDataLayer fill it in and store it back.
    /// </summary>
    private string _dbUrl;
    private string _dbLogin;
    private string _dbPass;
    /// <summary>
    /// Starts as an empty string, not null, so BuildConnectionInfo passes it through untouched;
    /// Reset does not clear it.
    /// </summary>
    private string _dbTablePrefix;
    private string _dbDialectName;
    private string _dbSchemaName;
    /// <summary>
    /// Once set by SetBypassUpgradeTable, InitializeTables is skipped on every path. No method in
    /// this class clears it, including Reset.
    /// </summary>
    private bool _dbBypassSchemaUpgrade;
    /// <summary>
    /// Bit flags that _init only ever ORs into; Invalidate and Reset leave them. A second
    /// initialization therefore sees the flags of the first, which can trigger the mono/multi
    /// conflict exceptions or skip the proxy attempt.
    /// </summary>
    private PrinoraServerModeEnum _serverMode;

    /// <summary>
    /// Returned by the base GetCacheName. With no cache provider, it is the only cache name
    /// _getBaseMainManager accepts.
    /// </summary>
    internal static string DEFAULT_CACHENAME = "Default";
    /// <summary>
    /// _init sets this before doing any work. If initialization throws, it stays true, and later
    /// reads return the current _mainManager without retrying until Invalidate or Reset.
    /// </summary>
    private bool _isInit = false;

    /// <summary>
    /// Serializes only _init; the setters and the Invalidate, Reset and SetExternal* methods write
    /// fields without taking it.
    /// </summary>
    VallaraLock _initLock = new VallaraLock();

    /// <summary>
    /// Constructor. Lets the cache provider, if any, initialize itself with this container.
    /// </summary>
    protected PrinoraCacheContainer()
    {
      // The cache provider's Init receives this object while a subclass constructor body has not
      // yet run, so subclass fields are still at their defaults during that call.
      VallaraLog.Debug("in PrinoraCacheContainer");
      _dbTablePrefix = "";
      IPrinoraCacheProviderService cacheProvider = PrinoraServiceContainer.Instance.GetService<IPrinoraCacheProviderService>();
      if (cacheProvider != null)
        cacheProvider.Init(this);
    }

    /// <summary>
    /// Tell if the cache is independant of the tenants or not. Return true by default.
    /// </summary>
    public virtual bool TenantIndependantCache { get { return true; } }

    /// <summary>
    /// Tell if the app container support multi cache or not. Subclass that support
    /// multi cache must return true. Return false by default.
    /// </summary>
    public virtual bool MultiCache { get { return false; } }

    /// <summary>
    /// Returns the main manager attached to this application container, if any.
    /// </summary>
    public VallaraMainManager BaseMainManager
    {
      get
      {
        // In multicache mode, managers come from cache names through GetBaseMainManager, not from
        // this single field.
        if (MultiCache)
          throw new VallaraException("You can't use this property to get a MainManager in multicache mode. The mainManager is produced from a cache name.");
        // The first read triggers data-layer creation; later reads return at once because _isInit
        // is already true.
        _init();
        return _mainManager;
      }
      
      protected set
      {
        // Assigning before the first initialization lets _init build around this manager: legacy
        // Bizlog wraps it in a new cache and proxy attaches the relay to it. The cache-provider
        // and Azure paths overwrite it.
        _mainManager = value;
        _init();
      }
    }

    /// <summary>
    /// Returns the server mode of current cache container (depends on the mode of the
    /// container and of its DataLayer).
    /// </summary>
    public PrinoraServerModeEnum ServerMode
    {
      // Reads zero (no flags) until _init has run, since nothing else writes the field.
      get { return _serverMode; }
    }

    /// <summary>
    /// Property shortcut to see if the current appDomain is our app (a "Facade"
    /// domain or any domain calling our app).
    /// </summary>
    public static bool IsAppContainer
    {
      get { return _isAppContainer; }
      set { _isAppContainer = value; }
    }

    /// <summary>
    /// Returns the table prefix.
    /// </summary>
    public string DbTablePrefix
    {
      get { return _dbTablePrefix; }
      set { _dbTablePrefix = value; }
    }

    /// <summary>
    /// Returns the table schema
    /// </summary>
    public string DbSchemaName
    {
      get { return _dbSchemaName; }
      set { _dbSchemaName = value; }
    }

    /// <summary>
    /// Returns the host url of the container database server.
    /// </summary>
    public string DbUrl
    {
      get { return _dbUrl; }
      set { _dbUrl = value; }
    }

    /// <summary>
    /// Returns the dialect name for this cache container
    /// </summary>
    public string DbDialectName
    {
      get { return _dbDialectName; }
      set { _dbDialectName = value; }
    }

    /// <summary>
    /// Login on server peripheral.
    /// </summary>
    public string DbLogin
    {
      get { return _dbLogin; }
      set { _dbLogin = value; }
    }

    /// <summary>
    /// Password to login on server peripheral.
    /// </summary>
    public string DbPass
    {
      get { return _dbPass; }
      set { _dbPass = value; }
    }
    #region Protected properties

    /// <summary>
    /// _init reads PrinoraCacheConfigContainer.DataAccessLayer directly, so overriding this
    /// property does not change which layer _init builds.
    /// </summary>
    protected internal virtual VallaraBaseObject.LayerEnum DataAccessLayer { get { return PrinoraCacheConfigContainer.DataAccessLayer; } }

    /// <summary>
    /// Subclasses return true so that _init tries a proxy server first whenever the configuration
    /// enables multi-server mode.
    /// </summary>
    public virtual bool MultiServerModeSupport { get { return false; } }

    #endregion
    #region Public methods

    /// <summary>
    /// Flow: take the layer from configuration, set flags, and optionally try the proxy. The switch
    /// then builds the local layer, raises DataLayerInit, and for Bizlog finishes the cache.
    /// Example: multi-server configured and supported, layer Bizlog, proxy unreachable. The flags
    /// end as MultiServerConfigured | MonoInstance, plus AppContainer if set.
    /// </summary>
    void _init()
    {
      lock(_initLock)
      {
        if (_isInit)
          return;

        _isInit = true;

        VallaraBaseObject.LayerEnum act = PrinoraCacheConfigContainer.DataAccessLayer;
        IPrinoraMainManagerProviderService mainManagerProviderService = PrinoraServiceContainer.Instance.GetService<IPrinoraMainManagerProviderService>();
        // The Bizlog, Proxy and Azure init calls below fetch the same service again rather than
        // reusing this local.
        VallaraCore.Assert(mainManagerProviderService != null);

        if (_isAppContainer)
          _serverMode |= PrinoraServerModeEnum.AppContainer;

        if (PrinoraCacheConfigContainer.MultiServerMode && MultiServerModeSupport)
        {
          // MonoServerConfigured can only be present here from an earlier initialization of this
          // container.
          if ((_serverMode & PrinoraServerModeEnum.MonoServerConfigured) != 0)
            throw new VallaraException("Please verify your config : server can't be configure as MonoServer &  MultiServer mode at the same time!");
          
          _serverMode |= PrinoraServerModeEnum.MultiServerConfigured;

          // A MonoInstance flag left by an earlier initialization makes _init skip the proxy
          // attempt and go straight to the switch.
          if ((_serverMode & PrinoraServerModeEnum.MonoInstance) == 0)
          {
            try
            {
              // The base CreateProxyRelay throws PrinoraFatalException; the catch below logs it
              // and falls through. If _mainManager was assigned before relay.Connect threw, it
              // stays set and the local layer init receives it.
              this.InitProxyDataLayer(mainManagerProviderService);
              // The attempt counts as a success only when a manager exists after the call.
              if (_mainManager != null)
              {
                _serverMode |= PrinoraServerModeEnum.MultiInstance;

                // Handlers receive the relay's ClientId on the proxied path and Guid.Empty on the
                // local path, which lets them tell the two apart.
                if (DataLayerInit != null)
                  DataLayerInit(this, PrinoraRelay.ClientId);
                
                // Returns without running the switch or CacheInitialized.
                return;
              }
            }
            catch(Exception e)
            {
              VallaraLog.Exception(e);
              VallaraLog.Info("SERVICE_START", "Platform main server could not be contact, launch a new one");
            }
            
            // When the configured layer is Proxy there is nothing local to fall back to, so a
            // failed contact becomes an exception here.
            if (act == VallaraBaseObject.LayerEnum.Proxy)
            {
              throw new VallaraException("Proxy mode set in configuration, but can't contact any server!");
            }
          }
        }
        else
        {
          // Reached when multi-server mode is off or the subclass does not support it.
          if ((_serverMode & PrinoraServerModeEnum.MultiServerConfigured) != 0)
            throw new VallaraException("Please verify your config : server can't be configure as MultiServer & MonoServer mode at the same time!");
          
          _serverMode |= PrinoraServerModeEnum.MonoServerConfigured;
        }

        switch (act)
        {
          case VallaraBaseObject.LayerEnum.Bizlog:
            this.InitBizlogDataLayer(PrinoraServiceContainer.Instance.GetService<IPrinoraMainManagerProviderService>());
            _serverMode |= PrinoraServerModeEnum.MonoInstance;
            break;
          case VallaraBaseObject.LayerEnum.Proxy:
            // This proxy call has no catch, so connection failures propagate to the reader of
            // BaseMainManager.
            this.InitProxyDataLayer(PrinoraServiceContainer.Instance.GetService<IPrinoraMainManagerProviderService>());
            _serverMode |= PrinoraServerModeEnum.MultiInstance;
            break;
          case VallaraBaseObject.LayerEnum.Azure:
            this.InitAzureDataLayer(PrinoraServiceContainer.Instance.GetService<IPrinoraMainManagerProviderService>());
            _serverMode |= PrinoraServerModeEnum.MonoInstance;
            break;
          default:  //Not supported
            // _isInit is already true, so later reads of BaseMainManager return a null manager
            // without retrying.
            throw new PrinoraFatalException(null, "Could not initialize : invalid data layer '" + act + "'");
        }

        // Runs before CacheInitialized, so handlers see a cache that has had
        // BeforeCacheInitialized and table setup but not yet CacheInitialized.
        if (DataLayerInit != null)
          DataLayerInit(this, Guid.Empty);

        // Both Bizlog paths leave CacheInitialized to this step. It reads BaseMainManager, so in
        // MultiCache mode this throws.
        if (act == VallaraBaseObject.LayerEnum.Bizlog)
          ((PrinoraBaseMainManager)this.BaseMainManager).Cache.CacheInitialized();
      }
    }

    /// <summary>
    /// Exact, case-sensitive matching: "SqlServer" and "SqlServer2005" give the same instance,
    /// while "sqlserver" throws. A null name throws NullReferenceException because Equals is called
    /// on it.
    /// </summary>
    public static PrinoraSqlDialect GetDefaultDialect(string dialectName)
    {
      if (dialectName.Equals("SqlServer") || dialectName.Equals("SqlServer2005"))
        return PrinoraSqlServerDialect.Instance;
      if (dialectName.Equals("SqlServerCompact"))
        return PrinoraSqlServerCompactDialect.Instance;
      if (dialectName.Equals("MySql"))
        return PrinoraMySqlDialect.Instance;
      if (dialectName.Equals("Access"))
        return PrinoraAccessDialect.Instance;
      // Azure and SQLite dialects come from the driver manager and are cast, not taken from a
      // static Instance.
      if (dialectName.Equals("Azure"))
        return (PrinoraSqlDialect)PrinoraSqlDriversManager.Instance.Azure.GetDialect();
      if (dialectName.Equals("SQLite"))
        return (PrinoraSqlDialect)PrinoraSqlDriversManager.Instance.SQLite.GetDialect();
      else
        throw new VallaraException("Unknown dialect name : " + dialectName);
    }

    /// <summary>
    /// Allows dialectName to be multiBase-AppDomain specific. By default, returns the default dialect for the name.
    /// </summary>
    public virtual PrinoraSqlDialect GetDialect(string dialectName)
    {
      return (PrinoraCacheContainer.GetDefaultDialect(dialectName));
    }

    /// <summary>
    /// Forces the container to initialize again on next access to its main manager.
    /// </summary>
    public void Invalidate()
    {
      // Clears only the flag. The settings, _mainManager and ServerMode stay, so the next
      // initialization may reuse the current manager.
      _isInit = false;
    }

    /// <summary>
    /// Clears the connection settings and the manager, but not the table prefix, the bypass flag or
    /// ServerMode. It also empties the shared main-manager registry, which affects every container
    /// using that service.
    /// </summary>
    public void Reset()
    {
      _isInit = false;
      _mainManager = null;
      _dbUrl = null;
      _dbLogin = null;
      _dbPass = null;
      _dbSchemaName = null;
      _dbDialectName = null;
      IPrinoraMainManagerProviderService mainManagerProviderService = PrinoraServiceContainer.Instance.GetService<IPrinoraMainManagerProviderService>();
      mainManagerProviderService.Reset();
    }

    /// <summary>
    /// Marks the container initialized, so _init never runs: ServerMode stays unset and
    /// DataLayerInit is not raised. Dialect and schema stay as they were; BuildConnectionInfo fills
    /// them later if null.
    /// </summary>
    public void SetExternalCache(PrinoraSqlConnectionInfo connectionInfo, VallaraMainManager mainManager)
    {
      _mainManager = mainManager;
      _dbLogin = connectionInfo.Login;
      _dbPass = connectionInfo.Password;
      _dbUrl = connectionInfo.Url;
      _isInit = true;
    }

    /// <summary>
    /// Same as SetExternalCache without touching connection settings.
    /// </summary>
    public void SetExternalMainManager(VallaraMainManager mainManager)
    {
      _mainManager = mainManager;
      _isInit = true;
    }

    /// <summary>
    /// Override this in your URL factory
    /// </summary>
    protected virtual string GetCacheDisplayName(PrinoraSqlConnectionInfo connectionInfo) { return null; }
    /// <summary>
    /// Override this in your URL factory
    /// </summary>
    protected virtual string GetCacheName(PrinoraSqlConnectionInfo connectionInfo) { return DEFAULT_CACHENAME; }

    /// <summary>
    /// Takes effect only if called before the initialization that would run InitializeTables.
    /// </summary>
    public void SetBypassUpgradeTable()
    {
      _dbBypassSchemaUpgrade = true;
    }

    /// <summary>
    /// If you use the Cache provider service, must be called by CacheProvider.GetMainManager because
    /// the MainManager typing step must be done after the instance has been rooted within the MainManager.
    /// So use the cacheProvider.GetCache() method instead of the container's GetMainManager().
    /// </summary>
    /// <param name="cacheName">Name of the cache that has been created by CacheProvider.CreateCache()</param>
    protected VallaraMainManager GetBaseMainManager(string cacheName)
    {
      // initCache is true here, so a newly created cache goes through BeforeCacheInitialized,
      // InitializeTables and CacheInitialized inside this call.
      IPrinoraCacheProviderService cacheProvider = PrinoraServiceContainer.Instance.GetService<IPrinoraCacheProviderService>();
      return _getBaseMainManager(cacheName, cacheProvider, true);
    }

    /// <summary>
    /// Returns the root of a cache found or created through the provider, or, with no provider, of
    /// a single new cache built from BuildConnectionInfo. Non-fatal errors are wrapped in
    /// VallaraException.
    /// </summary>
    private VallaraMainManager _getBaseMainManager(string cacheName, IPrinoraCacheProviderService cacheProvider, bool initCache)
    {
      VallaraCore.Assert(PrinoraCacheConfigContainer.DataAccessLayer == VallaraBaseObject.LayerEnum.Bizlog);

      VallaraMainManager mainManager = null;
      try
      {
        VallaraCache cache = null;

        if (cacheProvider != null)
        {
          // A cache is identified by the pair of this container's world and the name.
          PrinoraCacheId cacheId = new PrinoraCacheId(this.GetWorld(), cacheName);
          cache = cacheProvider.GetCache(cacheId);
          if (cache != null)
          {
            // An existing cache is returned as is, with no initialization steps repeated.
            initCache = false;
          }
          else
          {
            cache = cacheProvider.CreateCache(cacheId, false);
            // Creating a new cache also creates a tenant under the same name.
            cacheProvider.CreateTenant(cacheName);
          }
          mainManager = cache.RootObject;
        }
        else
        {
          PrinoraSqlConnectionInfo connectionInfo = BuildConnectionInfo();

          // Without a provider, only one cache can exist: the one named by GetCacheName, and only
          // while no manager is set. Example: the base name is "Default", so asking for "Other"
          // throws here, and the catch below wraps it.
          if (!String.Equals(cacheName, GetCacheName(connectionInfo)) || _mainManager != null)
          {
            throw new Exception("Can't create secondary cache on the world " + GetWorld().Name);
          }
          cache = new VallaraCache(connectionInfo, GetWorld(), GetCacheName(connectionInfo),
            GetCacheDisplayName(connectionInfo));
          mainManager = cache.RootObject;
        }

        if (initCache)
        {
          cache.BeforeCacheInitialized();

          // With bypass set, the schema is left as found but CacheInitialized still runs.
          if (!_dbBypassSchemaUpgrade)
            cache.InitializeTables();

          cache.CacheInitialized();
        }
      }
      catch(PrinoraFatalException e)
      {
        VallaraLog.Exception(e);
        // Fatal errors are rethrown as they are; any other error is logged and wrapped in a
        // VallaraException.
        throw e;
      }
      catch(Exception e)
      {
        VallaraLog.Exception(e);
        throw new VallaraException(e, e.Message);
      }

      return (mainManager);
    }

    /// <summary>
    /// Creates a connection info from configuration.
    /// </summary>
    public virtual PrinoraSqlConnectionInfo BuildConnectionInfo()
    {
      // Explicitly set values win. Null ones come from the dialect named by
      // VallaraCache.DatabaseDialect and are stored back. Example: with only DbUrl set, login,
      // password and schema come from that dialect, and later calls and the properties return
      // them.
      if (_dbDialectName == null)
        _dbDialectName = VallaraCache.DatabaseDialect;

      // Goes through the virtual GetDialect(string), so subclasses can map a name to a different
      // dialect.
      PrinoraSqlDialect dialect = GetDialect(_dbDialectName);

      if (_dbUrl == null)
        _dbUrl = dialect.Url;

      if (_dbLogin == null)
        _dbLogin = dialect.Login;

      if (_dbPass == null)
        _dbPass = dialect.Password;

      if (_dbSchemaName == null)
        _dbSchemaName = dialect.SchemaName;

      return new PrinoraSqlConnectionInfo(dialect, _dbUrl, _dbLogin, _dbPass,
				_dbSchemaName, _dbTablePrefix);
    }

    /// <summary>
    /// The cache name comes from GetCacheName(null), so overrides must accept a null connection
    /// info. initCache is false, so this method runs only BeforeCacheInitialized and table setup;
    /// _init calls CacheInitialized later.
    /// </summary>
    protected virtual void _initBizlogDataLayerWithCacheProvider(IPrinoraCacheProviderService cacheProvider)
    {
      try
      {
        _mainManager = _getBaseMainManager(GetCacheName(null), cacheProvider, false);
        
        // The cast requires the provider's root object to be a PrinoraBaseMainManager.
        VallaraCache cache = ((PrinoraBaseMainManager)_mainManager).Cache;

        cache.BeforeCacheInitialized();
        // On this path BuildConnectionInfo has not run, so tables are initialized only if DbUrl
        // was set to a non-empty value other than the literal "<missing>".
        if (_dbUrl != null && _dbUrl.Length > 0 && !_dbUrl.Equals("<missing>"))
        {
          if (!_dbBypassSchemaUpgrade)
            cache.InitializeTables();
        }
      }
      catch (PrinoraFatalException e)
      {
        VallaraLog.Exception(e);
        throw e;
      }
      catch (Exception e)
      {
        VallaraLog.Exception(e);
        throw new VallaraException(e, e.Message);
      }
    }

    protected virtual void _initBizlogDataLayerLegacy(IPrinoraMainManagerProviderService mainManagerProviderService)
    {
      try
      {
        // Fills any null settings, so _dbUrl is populated before the URL check below.
        PrinoraSqlConnectionInfo connectionInfo = BuildConnectionInfo();
        VallaraBaseWorld world = this.GetWorld();

        VallaraCache cache;
        if (_mainManager == null)
        {
          cache = new VallaraCache(connectionInfo, world, GetCacheName(connectionInfo),
            GetCacheDisplayName(connectionInfo));
          _mainManager = cache.RootObject;
        }
        else
        {
          // Wraps the existing manager, coming from the setter, an earlier proxy attempt or a
          // previous initialization, instead of creating a new root.
          cache = new VallaraCache(connectionInfo, (PrinoraBaseMainManager)_mainManager, GetCacheName(connectionInfo),
            GetCacheDisplayName(connectionInfo));
        }

        cache.BeforeCacheInitialized();
        if (_dbUrl != null && _dbUrl.Length > 0 && !_dbUrl.Equals("<missing>"))
        {
          if (!_dbBypassSchemaUpgrade)
            cache.InitializeTables();
        }
      }
      catch(PrinoraFatalException e)
      {
        VallaraLog.Exception(e);
        throw e;
      }
      catch(Exception e)
      {
        VallaraLog.Exception(e);
        throw new VallaraException(e, e.Message);
      }
    }

    protected virtual void InitBizlogDataLayer(IPrinoraMainManagerProviderService mainManagerProviderService)
    {
      IPrinoraCacheProviderService cacheProvider = PrinoraServiceContainer.Instance.GetService<IPrinoraCacheProviderService>();
      // The presence of a registered cache provider service decides between the provider path and
      // the legacy path.
      if (cacheProvider != null)
      {
        _initBizlogDataLayerWithCacheProvider(cacheProvider);
      }
      else
      {
        _initBizlogDataLayerLegacy(mainManagerProviderService);
      }
    }

    /// <summary>
    /// Creates the relay and points it at the proxy host. It then creates a root through the
    /// world's RootFactory, or reuses _mainManager, and links the relay to that manager before
    /// Connect. Connect failures are not caught here.
    /// </summary>
    protected virtual void InitProxyDataLayer(IPrinoraMainManagerProviderService mainManagerProviderService)
    {
      PrinoraRelay relay = this.CreateProxyRelay();
      relay.SetConnectionInfo(this.GetProxyServerHostname());
      VallaraBaseWorld world = this.GetWorld();

      if (_mainManager == null)
      {
        _mainManager = (VallaraMainManager)world.RootFactory.NewInstance(relay, null);
        relay.VallaraMainManager = _mainManager;
      }
      else
      {
        relay.VallaraMainManager = _mainManager;
      }
      relay.Connect();
    }

    protected virtual PrinoraRelay CreateProxyRelay()
    {
      // Subclasses that support the proxy layer must override this; _init logs this exception when
      // trying multi-server mode.
      throw new PrinoraFatalException(null, "Invalid call : proxy layer is not implemented");
    }

    protected virtual string GetProxyServerHostname()
    {
      return PrinoraCacheConfigContainer.ProxyServerHostName;
    }

    /// <summary>
    /// Uses the parameterless GetDialect, not DbDialectName or BuildConnectionInfo, and builds the
    /// connection info without schema or prefix. It always replaces _mainManager and creates tables
    /// through the world on one connection, disposed by the using block.
    /// </summary>
    protected virtual void InitAzureDataLayer(IPrinoraMainManagerProviderService mainManagerProviderService)
    {
      try
      {
        PrinoraSqlDialect dialect = this.GetDialect();
        VallaraBaseWorld world = this.GetWorld();

        if (_dbUrl == null)
          _dbUrl = dialect.Url;

        if (_dbLogin == null)
          _dbLogin = dialect.Login;

        if (_dbPass == null)
          _dbPass = dialect.Password;

        PrinoraSqlConnectionInfo connectionInfo = new PrinoraSqlConnectionInfo(
          dialect, _dbUrl, _dbLogin, _dbPass, null);

        PrinoraAzureContext cache = new PrinoraAzureContext(world, connectionInfo);
        _mainManager = (VallaraMainManager)cache.RootObject;

        PrinoraBaseMainManager mm = (PrinoraBaseMainManager)_mainManager;
        VallaraBaseWorld w = mm.World;

        using(VallaraSqlConnection connection = connectionInfo.AllocDbConnection())
        {
          w.InitTables(connection, null, null, null, null);
          w.InitializeTables(connection, null);
        }

        // With a usable URL and no bypass, this path only logs a debug message; no schema upgrade
        // step runs.
        if (_dbUrl != null && _dbUrl.Length > 0 && !_dbUrl.Equals("<missing>"))
        {
          if (!_dbBypassSchemaUpgrade)
            VallaraLog.Debug("Missing upgrade!");
        }
      }
      catch(PrinoraFatalException e)
      {
        VallaraLog.Exception(e);
        throw e;
      }
      catch(Exception e)
      {
        VallaraLog.Exception(e);
        throw new VallaraException(e, e.Message);
      }
    }

    #endregion

    #region Subclassed methods

    /// <summary>
    /// Returns the world necessary to create the Caches.
    /// </summary>
    public abstract VallaraBaseWorld GetWorld();

    /// <summary>
    /// Returns the default dialect for this cache container.
    /// </summary>
    public abstract PrinoraSqlDialect GetDialect();

    #endregion

    /// <summary>
    /// Keeps main managers by type and by context id. Each manager is registered under its own type
    /// and under every interface assignable to VallaraMainManager, so it can be found by either.
    /// </summary>
    internal class MainManagerProviderService : IPrinoraMainManagerProviderService, ISctService
    {
      /// <summary>
      /// Outer key: the registration type; inner key: the context id. Each pair holds one manager,
      /// and a later registration overwrites an earlier one.
      /// </summary>
      private Dictionary<Type, Dictionary<string, VallaraMainManager>> _mainManagersByType =
        new Dictionary<Type, Dictionary<string, VallaraMainManager>>();

      #region IPrinoraMainManagerProviderService Members
      /// <summary>
      /// An empty context id is stored as "DEFAULT". The manager is stored under its concrete type
      /// and under each interface assignable to VallaraMainManager; base classes are not keys, so
      /// looking up by a base class finds nothing.
      /// </summary>
      public void RegisterMainManager(PrinoraBaseMainManager mainManager)
      {
        string contextId = mainManager.ContextId;

        if (string.IsNullOrEmpty(contextId))
          contextId = "DEFAULT";

        // register as self
        _registerMainManagerWithType(mainManager.GetType(), mainManager, contextId);

        // register by interfaces
        foreach (Type registrationType in mainManager.GetType().GetInterfaces())
        {
          if (!typeof (VallaraMainManager).IsAssignableFrom(registrationType))
            continue;
          _registerMainManagerWithType(registrationType, mainManager, contextId);
        }
      }

      /// <summary>
      /// Removes whatever manager sits under each type and context pair, even if it is not the one
      /// passed in.
      /// </summary>
      public void UnRegisterMainManager(PrinoraBaseMainManager mainManager)
      {
        string contextId = mainManager.ContextId;

        if (string.IsNullOrEmpty(contextId))
          contextId = "DEFAULT";

        // unregister as self
        _unregisterMainManagerWithType(mainManager.GetType(), mainManager, contextId);

        // unregister by interfaces
        foreach (Type registrationType in mainManager.GetType().GetInterfaces())
        {
          if (!typeof (VallaraMainManager).IsAssignableFrom(registrationType))
            continue;
          _unregisterMainManagerWithType(registrationType, mainManager, contextId);
        }
      }

      public void ClearRegisteredMainManagers()
      {
        _mainManagersByType.Clear();
      }

      private void _registerMainManagerWithType(Type registrationType, PrinoraBaseMainManager mainManager,
        string contextId)
      {
        Dictionary<string, VallaraMainManager> byContextList = _getDictionaryByContextId(registrationType,
          true);
        byContextList[contextId] = mainManager;
      }

      private void _unregisterMainManagerWithType(Type registrationType, PrinoraBaseMainManager mainManager,
        string contextId)
      {
        // Passing true creates an empty entry for a type never registered, after which
        // IsRegistered reports true for that type.
        Dictionary<string, VallaraMainManager> byContextList = _getDictionaryByContextId(registrationType,
          true);
        byContextList.Remove(contextId);
      }

      public void Reset()
      {
        _mainManagersByType.Clear();
      }


      public bool IsRegistered<MainManagerType>()
        where MainManagerType : VallaraMainManager
      {
        // Checks only for the type key, so it returns true even when the inner dictionary is
        // empty.
        return _mainManagersByType.ContainsKey(typeof (MainManagerType));
      }

      /// <summary>
      /// With exactly one context registered and that manager a singleton, it returns that manager
      /// whatever the instance. Otherwise it needs an instance whose non-empty ContextId matches.
      /// Example: a non-singleton manager registered with an empty context sits under "DEFAULT" and
      /// is found only for an instance whose ContextId is "DEFAULT".
      /// </summary>
      public MainManagerType GetMainManager<MainManagerType>(VallaraBaseObject instance)
        where MainManagerType : VallaraMainManager
      {
        Dictionary<string, VallaraMainManager> dict =
          _getDictionaryByContextId(typeof (MainManagerType), false);

        if (dict == null)
          return default(MainManagerType);

        VallaraMainManager foundManager = null;

        // manual search on each context
        if ( dict.Count == 1 )
        {
          foreach (VallaraMainManager manager in dict.Values)
          {
            if (((PrinoraBaseMainManager)manager).IsSingleton)
            {
              return (MainManagerType) manager;
            }
          }
        }

        if (instance != null)
        {
          string instanceContextId = instance.ContextId;

          if ( ! string.IsNullOrEmpty(instanceContextId) )
          {
            if (dict.TryGetValue(instanceContextId, out foundManager))
              return (MainManagerType) foundManager;
          }
        }

        return default(MainManagerType);
      }

      /// <summary>
      /// Unlike the generic overload, this one has no singleton shortcut; a null instance or an
      /// empty ContextId always gives null.
      /// </summary>
      public VallaraMainManager GetMainManager(Type mainManagerType, VallaraBaseObject instance)
      {
        Dictionary<string, VallaraMainManager> dict =
          _getDictionaryByContextId(mainManagerType, false);

        if (dict == null)
          return null;

        VallaraMainManager foundManager = null;

        if (instance != null)
        {
          string instanceContextId = instance.ContextId;

          if (!string.IsNullOrEmpty(instanceContextId))
          {
            if (dict.TryGetValue(instanceContextId, out foundManager))
              return (foundManager);
          }
        }

        return null;
      }

      #endregion

      /// <summary>
      /// Gets the service name for the console
      /// </summary>
      public string ServiceName
      {
        get { return "Main manager provider service"; }
      }

      /// <summary>
      /// With createIfMissing false, an unknown type gives null instead of adding an entry.
      /// </summary>
      private Dictionary<string, VallaraMainManager> _getDictionaryByContextId(Type mainManagerType,
        bool createIfMissing)
      {
        Dictionary<string, VallaraMainManager> result = null;
        if (!_mainManagersByType.TryGetValue(mainManagerType, out result))
        {
          if (!createIfMissing)
            return null;

          result = new Dictionary<string, VallaraMainManager>();
          _mainManagersByType[mainManagerType] = result;
        }
        return result;
      }
    }

    internal class RelayProviderService : IPrinoraRelayProviderService, ISctService
    {
      /// <summary>
      /// One relay per exact runtime type.
      /// </summary>
      private Dictionary<Type, PrinoraRelay> _relaysByType =
        new Dictionary<Type, PrinoraRelay>();

      #region IPrinoraRelayProviderService Members
      public void RegisterRelay(PrinoraRelay relay)
      {
        // Replaces any relay already registered with the same runtime type.
        _relaysByType[relay.GetType()] = relay;
      }

      public RelayType GetRelay<RelayType>()
        where RelayType : PrinoraRelay
      {
        PrinoraRelay relay = null;
        // The key is the exact type argument, so asking for a base relay type returns null unless
        // a relay of exactly that type was registered.
        if (!_relaysByType.TryGetValue(typeof(RelayType), out relay))
          return default(RelayType);

        return relay as RelayType;
      }

      #endregion

      /// <summary>
      /// Gets the service name for the console
      /// </summary>
      public string ServiceName
      {
        get { return "Relay provider service"; }
      }
    }
  }
}

/*
 * Base class for main managers, which route each operation either to the local bizlog cache or to
 * the proxy relay depending on `Layer`. Each manager keeps two maps of related managers. The sub
 * map holds the managers it created or fetched through `RegisterSubMainManager`. The module map
 * holds the managers that registered it as a sub, so every link is recorded in both directions.
 * Managers register themselves with the provider service when built from a cache, when `Init` runs
 * and when the proxy relay connects. Lookups, transaction checks, init cascades and data-layer
 * resolution then walk these maps.
 */
using System;
using System.Collections.Generic;

using Valdera.Kernel;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Services;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Threading;

using Sage.Common.Tools;
using Sage.Common.Tools.Services;

using System.Diagnostics;

namespace Valdera.Kernel.Meta
{
   [Serializable]
   [DebuggerDisplay("MainManager {DisplayName}")]
   public abstract class PrinoraBaseMainManager : VallaraBaseObject, VallaraMainManager, ISctServiceContainerProvider
   {
      private bool _scriptsAllowedForVariants = false;
      /// <summary>
      /// Set before the cascade in `InitMainManager`, so a manager reached again through the sub
      /// links is skipped instead of being initialized twice.
      /// </summary>
      private bool _initMainManagerDone;
      private bool _isBoundToDataLayer = false;
      /// <summary>
      /// Cached result of the `DataLayerBoundMainManager` search. Once it is non-null it is never
      /// recomputed; a null result is searched again on the next call.
      /// </summary>
      private PrinoraBaseMainManager _dataLayerBoundMainManager;
      /// <summary>
      /// Keyed by the generic type requested in `RegisterSubMainManager`, which may differ from the
      /// runtime type of the stored manager.
      /// </summary>
      private Dictionary<Type, VallaraMainManager> _subMainManagersByType = new Dictionary<Type, VallaraMainManager>();
      /// <summary>
      /// Keyed by the runtime type of each registering manager, so a later registrant of the same
      /// type replaces an earlier one.
      /// </summary>
      private Dictionary<Type, VallaraMainManager> _moduleMainManagersByType = new Dictionary<Type, VallaraMainManager>();
      /// <summary>
      /// Built on first use and reused afterwards.
      /// </summary>
      private PrinoraContext _contextWithNullScope;

      [Serializable]
      public abstract class Factory : VallaraBaseObject.Factory
      {
         protected Factory(VallaraBaseWorld world, Type type, string name)
            : base(world, type, name)
         {
            // Marks the factory as a manager; `DeleteAllDBData` skips such factories, so manager
            // classes never get their tables emptied.
            SetIsManager();
         }
      }

      /// <summary>
      /// Called by `RegisterSubMainManager` only when the provider service returns no existing
      /// manager of that type.
      /// </summary>
      protected delegate MainManagerType MainManagerCreatorDelegate<MainManagerType>()
         where MainManagerType : PrinoraBaseMainManager;

      /// <summary>
      /// Unlike the cache overload, this constructor does not register the instance with the
      /// provider service.
      /// </summary>
      protected PrinoraBaseMainManager(Factory factory, VallaraMainManager mainMng)
         : base(factory, mainMng)
      {
      }

      protected PrinoraBaseMainManager(Factory factory, VallaraCache cache)
         : base(factory, cache)
      {
         _registerToServiceContainer();
      }

      internal override void Init(VallaraCache cache)
      {
         base.Init(cache);
         // Registration runs after the base init, so the manager is registered with its cache
         // attached; together with the constructor it may register more than once.
         _registerToServiceContainer();
      }

      internal void ProxyRelayIsConnected()
      {
         // Re-registers the manager once a proxy relay connection exists.
         _registerToServiceContainer();
      }

      #region VallaraMainManager Membres

      /// <summary>
      /// Effectue la validation et l'enregistrement d'un objet métier.
      /// </summary>
      /// <param name="builder"></param>
      /// <param name="acceptWarnings"></param>
      public VallaraTransactable ProcessObjectBuilder(VallaraObjectBuilder builder, VallaraErrorContainer errorContainer, bool acceptWarnings)
      {
         return Context.ProcessObjectBuilder(builder, errorContainer, acceptWarnings);
      }

      public IVallaraMappingContext CreateMappingContext(VallaraObjectBuilder builder, bool trackModified)
      {
         return Context.CreateMappingContext(builder, trackModified);
      }

      #endregion

      /// <summary>
      /// Retourne le gestionnaire d'export configuré pour cette instance.
      /// </summary>
      public IVallaraExportManager ExportManager
      {
         get
         {
            // Exports exist only on the bizlog layer; a proxy-layer manager throws here.
            if (Layer == LayerEnum.Bizlog)
               return BizlogContext.Cache.ExportManager;
            else
               throw new VallaraException("Exports are not managed on proxy layer");
         }
      }

      /// <summary>
      /// Retourne true si une transaction est en cours.
      /// </summary>
      public bool IsInTransaction
      {
         get
         {
            if (Context.IsInTransaction)
            {
               return true;
            }
            // A manager also reports a transaction when any manager that registered it as a sub
            // does, checked through their own `IsInTransaction`.
            foreach (PrinoraBaseMainManager mainManager in _moduleMainManagersByType.Values)
            {
               if (mainManager.IsInTransaction)
               {
                  return true;
               }
            }

            return false;
         }
      }

      /// <summary>
      /// Returns the IVallaraDomainParameterValueManager
      /// </summary>
      public IVallaraDomainParameterValueManager DomainParameterValueManager
      {
         get
         {
            // On the bizlog layer the cache itself acts as the value manager; on the proxy layer
            // the relay does.
            if (Layer == LayerEnum.Bizlog)
               return BizlogContext.Cache;
            else
               return ProxyContext.Relay;
         }
      }

      /// <summary>
      /// Retourne le gestionnaire des schémas de données.
      /// </summary>
      public IVallaraDomainDescriptorManager DomainDescriptorManager
      {
         get
         {
            if (Layer == LayerEnum.Bizlog)
               return Cache.DomainDescriptorManager;
            else
               return ProxyContext.Relay.DomainDescriptorManager;
         }
      }

      public bool ScriptsAllowedForVariants
      {
         get { return _scriptsAllowedForVariants; }
         set { _scriptsAllowedForVariants = value; }
      }

      /// <summary>
      /// Returns the displayName of the database
      /// </summary>
      public string DisplayName
      {
         get 
         {
            if (Layer == LayerEnum.Bizlog)
               return Cache.DisplayName;
            else
               return ProxyContext.Relay.DisplayName; 
         }
      }

      private void _registerModuleMainManager(PrinoraBaseMainManager moduleMainManager)
      {
         // The map is keyed by runtime type, so each concrete manager type keeps only its latest
         // registrant.
         _moduleMainManagersByType[moduleMainManager.GetType()] = moduleMainManager;
      }

      public MainManagerType GetMainManager<MainManagerType>() 
         where MainManagerType : VallaraMainManager
      {
         // Only an exact runtime type match returns this instance; asking for a base type of this
         // manager falls through to the maps.
         if (typeof(MainManagerType) == this.GetType())
         {
            return (MainManagerType)(object)this;
         }

         VallaraMainManager mainManager;
         Type mainManagerType = typeof(MainManagerType);
         // Sub managers are searched before module managers. On a miss, the default of a reference
         // type is null.
         if (_subMainManagersByType.TryGetValue(mainManagerType, out mainManager))
            return (MainManagerType)(object)mainManager;
         else if(_moduleMainManagersByType.TryGetValue(mainManagerType, out mainManager))
            return (MainManagerType)(object)mainManager;

         return default(MainManagerType);
      }

      protected MainManagerType RegisterSubMainManager<MainManagerType>(MainManagerCreatorDelegate<MainManagerType> creator)
         where MainManagerType : PrinoraBaseMainManager
      {
         // The provider is asked first, with this manager passed in, for an existing instance, so
         // registering a sub can reuse an instance the provider already has instead of creating a
         // new one.
         IPrinoraMainManagerProviderService mainManagerProvider = PrinoraServiceContainer.Instance.GetService<IPrinoraMainManagerProviderService>();
         MainManagerType subMainManager = mainManagerProvider.GetMainManager<MainManagerType>(this);
         if (subMainManager == null)
         {
            subMainManager = creator();
         }
         // The manager is registered even when it came from the provider, then linked both ways:
         // stored in this sub map and given this as a module.
         mainManagerProvider.RegisterMainManager(subMainManager);
         _subMainManagersByType[typeof(MainManagerType)] = subMainManager;
         subMainManager._registerModuleMainManager(this);

         return subMainManager;
      }

      public bool IsBoundToDataLayer
      {
         get { return _isBoundToDataLayer; }
         // Changing this after `DataLayerBoundMainManager` has found a result does not update that
         // cached result.
         protected internal set { _isBoundToDataLayer = value; }
      }

      [Obsolete("Use SctServiceContainer.Instance instead")]
      public ISctServiceContainer ServiceContainer
      {
         get { return SctServiceContainer.Instance; }
      }

      internal PrinoraBaseMainManager DataLayerBoundMainManager
      {
         get
         {
            // Search order is this manager, then module managers, then sub managers. Only direct
            // neighbours are checked, and the first match in dictionary enumeration order wins.
            if (_dataLayerBoundMainManager == null)
            {
               if (_isBoundToDataLayer)
                  _dataLayerBoundMainManager = this;
               else
               {
                  foreach (PrinoraBaseMainManager mainManager in _moduleMainManagersByType.Values)
                  {
                     if (mainManager.IsBoundToDataLayer)
                     {
                        _dataLayerBoundMainManager = mainManager;
                        break;
                     }
                  }

                  if (_dataLayerBoundMainManager == null)
                  {
                     foreach (PrinoraBaseMainManager mainManager in _subMainManagersByType.Values)
                     {
                        if (mainManager.IsBoundToDataLayer)
                        {
                           _dataLayerBoundMainManager = mainManager;
                           break;
                        }
                     }
                  }
               }
            }

            return _dataLayerBoundMainManager;
         }
      }

      internal PrinoraContext ContextWithNullScope
      {
         get
         {
            if (_contextWithNullScope == null)
            {
               // Uses a null scope with this as the main manager. The context is made read-only so
               // callers sharing the cached instance cannot change it.
               _contextWithNullScope = PrinoraContext.FromScope(null).SetMainManager(this);
               _contextWithNullScope.SetReadOnly();
            }
            return _contextWithNullScope;
         }
      }

      internal IEnumerable<PrinoraBaseMainManager> ModuleMainManagers
      {
         get
         {
            foreach (VallaraMainManager mainManager in _moduleMainManagersByType.Values)
            {
               // The cast holds because entries are only added by `_registerModuleMainManager`,
               // which takes a `PrinoraBaseMainManager`.
               yield return (PrinoraBaseMainManager)mainManager;
            }
         }
      }

      internal IEnumerable<PrinoraBaseMainManager> GetAllReferencedMainManagers()
      {
         List<PrinoraBaseMainManager> mainManagers = new List<PrinoraBaseMainManager>();

         // Depth-first walk that starts with this manager and follows both sub and module links.
         _populateListOfReferencedMainManager(this, mainManagers);

         return mainManagers;
      }

      /// <summary>
      /// If a mainmanager is cross-cluster, it's cache cannot be destroyed
      /// if a slave node needs to refresh it's cache
      /// </summary>
      protected internal virtual bool SkipCacheInvalidationFromStrategy
      {
         get { return false; }
      }

      /// <summary>
      /// Init done
      /// </summary>
      public virtual void InitMainManager()
      {
         // Only sub managers are cascaded into, not module managers.
         _initMainManagerDone = true;
         foreach (PrinoraBaseMainManager mm in _subMainManagersByType.Values)
         {
            if (mm._initMainManagerDone)
               continue;
            mm.InitMainManager();
         }
      }

      #region VallaraBaseObject Membres

      /// <summary>
      /// Returns the cache of the client context
      /// </summary>
      public override VallaraCache Cache
      {
         get
         {
            // If this manager's context has no cache, the first sub manager with one lends it.
            // `Init` then attaches it and re-registers this manager; if no cache is found, the
            // assertion fails.
            AssertBizlogLayer();
            VallaraCache cache = BizlogContext.Cache;
            if (cache == null)
            {
               foreach (PrinoraBaseMainManager mm in _subMainManagersByType.Values)
               {
                  VallaraCache cacheToCheck = mm.BizlogContext.Cache;
                  if (cacheToCheck != null)
                  {
                     cache = cacheToCheck;
                     break;
                  }
               }

               if (cache != null)
                  Init(cache);
            }

            VallaraCore.Assert(cache != null);
            return cache;
         }
      }

      #endregion

      #region methodes

      public PrinoraQueryContext CreateQueryContext()
      {
         return new PrinoraQueryContext(this);
      }

      public PrinoraQueryContext CreateQueryContext<InstanceType>()
         where InstanceType : VallaraTransactable
      {
         // Same as the untyped overload, with the main factory preset to the given transactable
         // type.
         return new PrinoraQueryContext(this).SetMainFactory<InstanceType>();
      }

      public int GetRowCount<InstanceType>()
         where InstanceType : VallaraTransactable
      {
         return GetRowCount(World.FindFactory<InstanceType>());
      }

      public int GetRowCount(VallaraBaseObject.Factory factory)
      {
         // Factories without a table report 0 without consulting either layer.
         if (!factory.HasTable)
            return 0;

         // On the bizlog layer this is the class map row count. On the proxy layer it is the relay
         // identity count, the same value `GetCachedInstanceCount` returns there.
         if (Layer == LayerEnum.Bizlog)
            return Cache.GetClassMap(factory).RowCount;
         else if (Layer == LayerEnum.Proxy)
            return ProxyContext.Relay.GetIdentityCount(factory);

         throw new VallaraException("Invalid layer : " + Layer);
      }

      public int GetCachedInstanceCount<InstanceType>()
         where InstanceType : VallaraTransactable
      {
         return GetCachedInstanceCount(World.FindFactory<InstanceType>());
      }

      public int GetCachedInstanceCount(VallaraBaseObject.Factory factory)
      {
         if (!factory.HasTable)
            return 0;

         if (Layer == LayerEnum.Bizlog)
            return Cache.GetClassMap(factory).CachedInstanceCount;
         else if (Layer == LayerEnum.Proxy)
            return ProxyContext.Relay.GetIdentityCount(factory);

         throw new VallaraException("Invalid layer : " + Layer);
      }

      public bool DeleteAllDBData()
      {
         try
         {
            // `Cache` already asserts the bizlog layer, so a proxy-layer call fails before the
            // connection is allocated.
            using (VallaraSqlConnection cnx = Cache.AllocDbConnection())
            {
                AssertBizlogLayer();
                foreach (VallaraDomain domi in World.Classes)
                {
                    VallaraBaseObject.Factory fact = domi as VallaraBaseObject.Factory;
                    if (fact == null)
                        continue;

                    // Abstract, manager, system and SQL view factories are skipped, so only
                    // concrete tables are emptied.
                    if (fact.IsAbstract || fact.IsManager || fact.IsSystem || fact.IsSqlView)
                    {
                        continue;
                    }

                    cnx.DeleteAll(Cache, fact);
                }
            }
            // The result is whether the cache could be invalidated after the rows were deleted;
            // any error in the process is wrapped in a VallaraException.
            return Cache.TryToInvalidate();
         }
          catch (Exception localException)
          {
              // Any failure, including a failed layer assertion, is rethrown wrapped with this
              // message.
              throw new VallaraException(localException, "Error during DeleteAllDBData");
          }
      }

      public VallaraProgressThreadStatus GetProgressStatus(long threadId)
      {
         // Bizlog jobs are tracked in the in-process `VallaraProgressThread` status table; proxy
         // jobs are queried through the relay.
         if(Layer == LayerEnum.Bizlog)
            return VallaraProgressThread.GetProgressStatus(threadId);
         else if (Layer == LayerEnum.Proxy)
            return ProxyContext.Relay.GetProgressThreadStatus(threadId);

         throw new VallaraException("NIY");
      }
      public void CancelAsyncJob(long threadId)
      {
         // On the bizlog layer cancellation only sets the status to `CancelRequested`; no thread
         // is stopped in this method.
         if (Layer == LayerEnum.Bizlog)
            VallaraProgressThread.UpdateProgressStatus(threadId, VallaraProgressThreadStatus.JobStatusEnum.CancelRequested);
         else if (Layer == LayerEnum.Proxy)
            ProxyContext.Relay.CancelAsyncJob(threadId);
         else
            throw new VallaraException("NIY");
      }

      #endregion

      protected internal virtual bool IsSingleton
      {
         get
         {
             // Defaults to true; derived managers can override it.
             return true;
         }
      }

      private void _populateListOfReferencedMainManager(PrinoraBaseMainManager rootMainManager, List<PrinoraBaseMainManager> mainManagers)
      {
         // The membership check stops the walk from looping, since sub and module links point at
         // each other.
         if (mainManagers.Contains(rootMainManager))
            return;

         mainManagers.Add(rootMainManager);

         foreach (PrinoraBaseMainManager mm in rootMainManager._subMainManagersByType.Values)
         {
            _populateListOfReferencedMainManager(mm, mainManagers);
         }
         foreach (PrinoraBaseMainManager mm in rootMainManager._moduleMainManagersByType.Values)
         {
            _populateListOfReferencedMainManager(mm, mainManagers);
         }
      }

      private void _registerToServiceContainer()
      {
         // Uses the same provider service that `RegisterSubMainManager` queries for existing
         // managers.
         PrinoraServiceContainer.Instance.GetService<IPrinoraMainManagerProviderService>().RegisterMainManager(this);
      }
   }
}

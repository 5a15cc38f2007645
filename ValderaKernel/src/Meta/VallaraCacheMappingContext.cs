/*
 * Tracks everything one object builder's transaction does to instances of a shared cache: it
 * clones cached instances for editing, records each instance's transaction state, and keeps the
 * modified instances in an ordered list, in per-factory lists and in per-factory bit masks of
 * modified properties. Add, Update, Delete and AutoTrackUpdate all end in _trackObject, the state
 * machine that checks each transition and registers the instance as modified. A nested context
 * merges into its parent through UpdateFromNestedMappingContext. Index queries made during the
 * transaction are patched with the pending changes of each scope level, so readers see their own
 * writes. For client transactions, inserts, updates and deletes are also stamped and counted per
 * class for CommitHook. With a distributed cache, SyncCheckDistributedConflicts compares modified
 * instances against version records written by other servers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Diagnostics.MonitorService;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta.Marker;
using Valdera.Kernel.Security;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Sql.MonitorService;

namespace Valdera.Kernel.Meta {
  /// <summary>
  /// The debugger label shows the per-process sequence id and the current number of modified
  /// objects, which reads 0 when modification tracking is off.
  /// </summary>
  [DebuggerDisplay("CacheMappingContext #{_id}, {ModifiedObjectsCount} modifications")]
  public sealed class VallaraCacheMappingContext : VallaraBaseMappingContext {
    /*--------------------------------------- ctor --------------------------------------*/

    internal VallaraCacheMappingContext(VallaraCache cache, VallaraObjectBuilder builder, bool trackModified)
      : base(builder) {

      // Each context takes the next value of the static counter, so ids rise in creation order;
      // the id feeds the debugger label above.
      _id = _nextId++;
      _cache = cache;
      _clones = new VallaraHashtable();
      // When trackModified is false, all four tracking collections stay null.
      // ModifiedObjectsCount, Reset, CleanupAfterTransaction, ValidateSlaveObjects and
      // _trackObject test for that. Add and Delete with a next object,
      // SyncCheckDistributedConflicts, RunPostChecks and the modified-property methods use the
      // collections directly, so they need a tracking context.
      if (trackModified) {
        _modifiedObjects = new VallaraArrayList();
        _unorderedModifiedObjects = new Dictionary<VallaraBaseObject, bool>();
        _modifiedObjectsByFactory = new Dictionary<VallaraBaseObject.Factory, List<VallaraBaseObject>>();
        _modifiedPropertiesByFactory = new Dictionary<VallaraBaseObject.Factory, BitArray>();
      }
      else {
        _modifiedObjects = null;
        _unorderedModifiedObjects = null;
        _modifiedObjectsByFactory = null;
        _modifiedPropertiesByFactory = null;
      }
      // The clone table and the query-result cache exist whatever trackModified says, so cloning
      // and patched queries also work in a non-tracking context.
      _cachedCollections = new VallaraHashtable();
      // Only a distributed cache records the last commit tick here. SyncCheckDistributedConflicts
      // treats it as the tick this transaction started from; otherwise it stays 0.
      if (cache.UseDistributedCache)
        _transactionTickAtInit = cache.LastCommitTick;
    }

    /*----------------------------------------------------------------------------------*/

    #region FIELDS
    private readonly VallaraCache _cache;
    /// <summary>
    /// Maps an instance's local key to the clone this context owns for it. Clone, LookupClone,
    /// _buildCollection and the nested merge all go through this table.
    /// </summary>
    private VallaraHashtable _clones;
    /// <summary>
    /// Same instances as _modifiedObjects, grouped by factory; its keys decide which class maps
    /// SyncCheckDistributedConflicts examines.
    /// </summary>
    private Dictionary<VallaraBaseObject.Factory, List<VallaraBaseObject>> _modifiedObjectsByFactory;
    /// <summary>
    /// Ordered list of modified instances; Add and Delete with a next object move entries inside
    /// it, so its order is the order of the pending changes.
    /// </summary>
    private VallaraArrayList _modifiedObjects;
    /// <summary>
    /// Passed together with the ordered list and the per-factory lists to the base helpers that
    /// register and unregister modified instances.
    /// </summary>
    private Dictionary<VallaraBaseObject, bool> _unorderedModifiedObjects;
    /// <summary>
    /// First instance added or cloned into this context; ValidateSlaveObjects only does work when
    /// validation starts from this instance.
    /// </summary>
    private VallaraBaseObject _firstBizlogClone;
    /// <summary>
    /// Query results already patched for this context, keyed by index plus lookup values through
    /// _collectionKey; cleared by Reset and CleanupAfterTransaction.
    /// </summary>
    private VallaraHashtable _cachedCollections;
    /// <summary>
    /// Created on the first cascade delete and keyed by primary key; IsCascadeDeleted treats a null
    /// table as empty.
    /// </summary>
    private VallaraHashtable _cascadeDeleted;
    /// <summary>
    /// Set by CleanupAfterTransaction; once true, any further tracking attempt throws.
    /// </summary>
    private bool _closed;
    private static int _nextId;
    private int _id;
    /// <summary>
    /// Client-transaction counters per factory, created lazily with _deletedObjs by _ensureInit.
    /// </summary>
    private VallaraHashtable _perClassInfos;
    /// <summary>
    /// Client-transaction deletions of this transaction keyed by primary key, so a later insert of
    /// the same key can be turned into an update of the deleted row.
    /// </summary>
    private VallaraHashtable _deletedObjs;
    /// <summary>
    /// Class-map transaction tick seen when the context was created; stays 0 without a distributed
    /// cache.
    /// </summary>
    private long _transactionTickAtInit;
    /// <summary>
    /// One bit array per factory, one bit per property value offset, set when that property was
    /// changed in this context.
    /// </summary>
    private Dictionary<VallaraBaseObject.Factory, BitArray> _modifiedPropertiesByFactory;
    #endregion FIELDS

    /*-------------------------------- PRIVATE ROUTINES --------------------------------*/

    private void _ensureInit() {
      // A non-null _perClassInfos is the "initialised" flag; both tables are always created
      // together, so _deletedObjs is ready whenever this returns.
      if (_perClassInfos != null)
        return;

      _perClassInfos = new VallaraHashtable();
      _deletedObjs = new VallaraHashtable();
    }

    /// <summary>
    /// Handles an insertion in a client transaction. If a row with the same primary key was
    /// deleted, the insert is turned into an update that replaces it. Its creation stamp is set one
    /// second before the server stamp, so a later delete of it passes the
    /// creation-not-after-server-stamp test in _trackClientDeletion. Example: server stamp T gives
    /// creation T minus 1000 ms.
    /// </summary>
    private VallaraBaseObject _trackClientInsertion(VallaraBaseObject bizlogInstance, VallaraBaseObject.StateEnum state) {
      if (!_needClientTracking)
        return bizlogInstance;

      VallaraClassMap parentMap = bizlogInstance.Cache.GetClassMap(bizlogInstance.GetFactory());
      object primKey = bizlogInstance.BizlogContext.PrimaryKey;
      // The class map's record of deleted objects is checked first, then the deletions made
      // earlier in this same transaction.
      VallaraBaseObject deletedObj = parentMap.BizlogGetDeletedObj(primKey);
      if (deletedObj == null)
        deletedObj = (VallaraBaseObject)_deletedObjs[primKey];

      // Every client insertion, replaced or not, gets the replication stamp and is counted as an
      // insertion, even when its state ends up Updated.
      _setModificationStamp(bizlogInstance, Builder.SourceScope.ReplicationStamp);
      _getPerClassInfo(bizlogInstance)._insertedCount++;
      if (deletedObj == null) {
        // An instance that already carries a creation stamp keeps it; only a missing one is filled
        // with the replication stamp.
        if (bizlogInstance.CreationTimestamp == null)
          _setCreationStamp(bizlogInstance, Builder.SourceScope.ReplicationStamp);
        bizlogInstance.BizlogContext.TransactionState = VallaraBaseObject.StateEnum.Inserted;
        return bizlogInstance;
      }

      // The stamp is read per factory, so each class uses its own server stamp for the
      // replacement.
      VallaraTimestamp stamp = Builder.SourceScope.ClientTransactionHelper.GetServerStamp(bizlogInstance.GetFactory());
      bizlogInstance.BizlogContext.ReplacedDeletedInstance = deletedObj;
      _setCreationStamp(bizlogInstance, stamp.MinusMillis(1000));
      bizlogInstance.BizlogContext.TransactionState = VallaraBaseObject.StateEnum.Updated;
      // The pairing is consumed, so a second insert of the same key in this transaction is not
      // matched to the same deletion again.
      _deletedObjs.Remove(primKey);
      return bizlogInstance;
    }

    /// <summary>
    /// Returns null to tell _trackObject to leave the state unchanged and skip its transition
    /// rules. That happens for an instance created no later than the server stamp. The instance
    /// gets LongAgo as creation stamp, the replication stamp, an entry in _deletedObjs and a delete
    /// count. It is then not added to the modified list by _trackObject.
    /// </summary>
    private VallaraBaseObject.StateEnum? _trackClientDeletion(VallaraBaseObject bizlogInstance, VallaraBaseObject.StateEnum state) {
      if (!_needClientTracking)
        return state;

      VallaraTimestamp creationStamp = bizlogInstance.CreationTimestamp;
      VallaraTimestamp serverStamp = Builder.SourceScope.ClientTransactionHelper.GetServerStamp(bizlogInstance.GetFactory());
      // Creation at or before the server stamp is the test that sends the delete down the
      // client-tracking path; a later creation falls through and returns the state unchanged.
      if (creationStamp.CompareTo(serverStamp) <= 0) {
        VallaraBaseObject.StateEnum initialState = bizlogInstance.BizlogContext.TransactionState;
        _setCreationStamp(bizlogInstance, VallaraTimestamp.LongAgo);
        _setModificationStamp(bizlogInstance, Builder.SourceScope.ReplicationStamp);
        _deletedObjs[bizlogInstance.BizlogContext.PrimaryKey] = bizlogInstance;
        _getPerClassInfo(bizlogInstance)._deletedCount++;
        return null;
      }

      return state;
    }

    /// <summary>
    /// Dispatches on the instance's current state: Updated and Inserted get client stamping and
    /// counting, any other state is returned untouched. An insertion may come back with its state
    /// switched to Updated.
    /// </summary>
    internal VallaraBaseObject TrackClientObject(VallaraBaseObject bizlogInstance) {
      VallaraBaseObject.StateEnum state = bizlogInstance.BizlogContext.TransactionState;
      switch (state) {
        case VallaraBaseObject.StateEnum.Updated:
          return _trackClientUpdate(bizlogInstance, state);
        case VallaraBaseObject.StateEnum.Inserted:
          return _trackClientInsertion(bizlogInstance, state);
        default:
          return bizlogInstance;
      }
    }

    /// <summary>
    /// Updates only get a fresh modification stamp and a count; the state is left as it is.
    /// </summary>
    private VallaraBaseObject _trackClientUpdate(VallaraBaseObject bizlogInstance, VallaraBaseObject.StateEnum state) {
      if (_needClientTracking) {
        _setModificationStamp(bizlogInstance, Builder.SourceScope.ReplicationStamp);
        _getPerClassInfo(bizlogInstance)._updatedCount++;
      }
      return bizlogInstance;
    }

    /// <summary>
    /// Reading this property has a side effect: the first true result initialises the
    /// client-tracking tables, so every caller that gets true can use _perClassInfos and
    /// _deletedObjs.
    /// </summary>
    private bool _needClientTracking {
      get {
        if (Builder != null && Builder.SourceScope != null && Builder.SourceScope.IsClientTransaction) {
          _ensureInit();
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// The base parent is cast to this type, so a parent of any other mapping-context type raises
    /// InvalidCastException here.
    /// </summary>
    internal VallaraCacheMappingContext ParentMappingContext {
      get {
        return (VallaraCacheMappingContext)base.ParentMappingContext;
      }
    }
    
    /// <summary>
    /// Reports 0 instead of failing when the context was built without modification tracking.
    /// </summary>
    public override int ModifiedObjectsCount {
      get {
        if (_modifiedObjects == null)
          return 0;
        return _modifiedObjects.Count;
      }
    }

    /*---------------------------------- MappingContext METHODS ------------------------------------------------------------*/

    public override VallaraTransactable CreateObject(VallaraInterface interf) {
      // Resolves the factory through the domain registered under the interface's remote name, then
      // builds and initialises an instance bound to this context's cache and builder; the
      // insertion itself is registered through Add.
      VallaraBaseObject.Factory factory = (VallaraBaseObject.Factory)_cache.World.FindDomainByRemoteName(interf.Name);
      VallaraBaseObject bizlogInstance = factory.NewInstance(_cache.MainManager);
      bizlogInstance.Init(_cache, Builder);
      return bizlogInstance;
    }

    /// <summary>
    /// Manager and root factories are edited in place; every other instance goes through
    /// LookupClone.
    /// </summary>
    internal override VallaraTransactable LookupEditClone(PrinoraContext context, VallaraTransactable transactable) {
      VallaraBaseObject objToEdit = (VallaraBaseObject)transactable;

      //On ne fait pas de clone à l'édition pour les objets du Dictionnaire
      VallaraBaseObject.Factory factory = objToEdit.GetFactory();
      if (factory.IsManager || factory.IsRoot)
        return objToEdit;

      // Unlike Clone, this never creates a clone: it returns null when the instance has not yet
      // been cloned into this context.
      return LookupClone(context, objToEdit);
    }

    public override VallaraTransactable CloneForEdit(VallaraTransactable objToClone) {
      // The public overload creates a context for the call and disposes it afterwards; the
      // internal overload below reuses the caller's context.
      using (PrinoraContext context = PrinoraContext.FromLazyScopeEvaluator()) {
        return Clone(context, objToClone, true);
      }
    }

    internal override VallaraTransactable CloneForEdit(PrinoraContext context, VallaraTransactable objToClone) {
      return Clone(context, objToClone, true);
    }

    /// <summary>
    /// After Add appends obj, it is moved to sit just before nextObj. Example: list [A, B, C],
    /// Add(D, B) gives [A, B, C, D], then D is removed, B is found at 1 and D is inserted there,
    /// giving [A, D, B, C]. nextObj must already be in the list, which the assert checks.
    /// </summary>
    public override void Add(VallaraTransactable obj, VallaraTransactable nextObj) {
      Add((VallaraBaseObject)obj);
      if (nextObj != null)
      {
        _modifiedObjects.Remove(obj);
        int index = _modifiedObjects.IndexOf(nextObj);
        VallaraCore.Assert(index >= 0);
        _modifiedObjects.Insert(index, obj);
      }
    }

    /// <summary>
    /// Only instances attached to a builder can be updated; cached originals must first be cloned.
    /// </summary>
    public override void Update(VallaraTransactable obj) {
      VallaraBaseObject bizlogInstance = (VallaraBaseObject)obj;

      bizlogInstance.AssertBizlogLayer();
      VallaraBaseObject.BizlogContextClass bizlogContext = bizlogInstance.BizlogContext;
      if (bizlogContext.ObjectBuilder == null)
        throw new VallaraException("invalid attempt to update cached object, you should clone it first");
      // Only an UpToDate instance moves to Updated here; Created, Inserted, Updated and Deleted
      // instances are left as they are.
      if (bizlogContext.TransactionState == VallaraBaseObject.StateEnum.UpToDate)
        TrackObject(bizlogInstance, VallaraBaseObject.StateEnum.Updated);
    }

    /// <summary>
    /// Same reordering as in Add: the deleted instance is placed directly before nextTransactable.
    /// </summary>
    internal override void Delete(PrinoraContext context, VallaraTransactable transactable, VallaraTransactable nextTransactable, bool skipHistoryManagement) {
      Delete(context, transactable, skipHistoryManagement);
      if (nextTransactable != null)
      {
        _modifiedObjects.Remove(transactable);
        int index = _modifiedObjects.IndexOf(nextTransactable);
        VallaraCore.Assert(index >= 0);
        _modifiedObjects.Insert(index, transactable);
      }
    }

    /// <summary>
    /// Runs two passes. The first refreshes the class map of every factory with modified instances
    /// from the distributed cache. The second, per class, loads every version written since the
    /// oldest tick this transaction relies on. It then checks each instance for remote creations,
    /// deletions and updates of the same properties. A missing version or unloadable version items
    /// stop the whole check with one error.
    /// </summary>
    internal void SyncCheckDistributedConflicts(VallaraErrorContainer errors) {
      // With verification on, the cache-wide lock must be free while each class map's own lock
      // must be held.
      if (PrinoraCacheConfigContainer.VerifySynchronization) {
        _cache.CheckLockIsNotAcquired();
      }

      List<VallaraClassMap> classMaps = new List<VallaraClassMap>();
      VallaraClassMap classMap;
      // All class maps are refreshed before any check, so every later comparison uses the newest
      // distributed state.
      foreach (VallaraBaseObject.Factory factory in _modifiedObjectsByFactory.Keys) {
        classMap = _cache.GetClassMap(factory);
        if (PrinoraCacheConfigContainer.VerifySynchronization)
          classMap.CheckLockIsAcquired();

        classMap.PatchFromDistributedCacheIfNeededEvenWhenLocked(true);
        classMaps.Add(classMap);
      }

      //We iterate over all modified objects
      foreach (VallaraClassMap parentCacheMap in classMaps) {
        classMap = parentCacheMap;
        List<VallaraBaseObject> instancesOfClass = _modifiedObjectsByFactory[classMap.Factory];
        // The map's tick after the refresh is the newest version; if it still equals the tick at
        // creation, nobody committed this class since the transaction started and the class is
        // skipped.
        long localInitialVersionTick = classMap.TransactionTick;
        long lastCheckedTick = _transactionTickAtInit;
        if (lastCheckedTick == localInitialVersionTick)
          continue;

        long currentVersionTick = localInitialVersionTick;

        // Updated and Deleted instances may have been read before the transaction began. Their own
        // tick lowers the start of the walk. Example: tick at creation 10, an updated instance
        // read at tick 8, so versions above 8 are loaded.
        foreach (VallaraBaseObject modifiedInstance in instancesOfClass) {
          VallaraBaseObject.StateEnum modifiedState = modifiedInstance.BizlogContext.TransactionState;
          if ((modifiedState == VallaraBaseObject.StateEnum.Updated || modifiedState == VallaraBaseObject.StateEnum.Deleted)
            && modifiedInstance.BizlogContext.TransactionTick < lastCheckedTick)
            lastCheckedTick = modifiedInstance.BizlogContext.TransactionTick;
        }

        //We check if all version infos are available in the cache
        SortedDictionary<long, VallaraClassMap.DistributedVersionInfo> versionInfos = new SortedDictionary<long, VallaraClassMap.DistributedVersionInfo>();
        VallaraClassMap.DistributedVersionInfo versionInfo;
        // Walks the version chain backwards through FromTick, from the current tick down to the
        // oldest tick to check. For example, ticks 7 -> 5 -> 3 with start tick 3 load versions 7 and
        // 5. A missing link ends the whole check, because later classes cannot be verified either.
        while (currentVersionTick > lastCheckedTick) {
          versionInfo = classMap.ReadDistributedVersionInfo(currentVersionTick);
          if (versionInfo == null) {
            errors.AddError(null, (string)null, "Not all the versions are available in the distributed cache (at least version " + classMap.Factory.Name + "." + currentVersionTick + " is missing)");
            return;
          }
          versionInfos[currentVersionTick] = versionInfo;
          currentVersionTick = versionInfo.FromTick;
        }

        //We need to check if there is some update to be done before our initial version
        foreach (VallaraClassMap.DistributedVersionInfo distantInfo in versionInfos.Values) {
          versionInfo = distantInfo;
          // Every loaded version must also load its item details; the first failure ends the whole
          // check, not just this class.
          if (!versionInfo.LoadItems()) {
            errors.AddError(null, (string)null, "Could not synchronize version '" + classMap.Factory.Name + "." + versionInfo + "' with the distributed cache ... infos are missing");
            return;
          }
        }

        //We read the PKs of all modified instances .. if there is an instance deleted and we are still using it, we have an error
        //We store the pks of modified fields for each instance
        foreach (VallaraBaseObject instance in instancesOfClass) {
          // The primary key values select this instance's entry in each version record.
          object[] pkValues = instance.BizlogContext.PrimaryKeyValues;

          // New instances are checked against versions since the transaction started, Updated and
          // Deleted ones since their own read tick; instances in any other state are skipped.
          switch (instance.BizlogContext.TransactionState) {
            case VallaraBaseObject.StateEnum.Created:
            case VallaraBaseObject.StateEnum.Inserted:
              lastCheckedTick = _transactionTickAtInit;
              break;
            case VallaraBaseObject.StateEnum.Updated:
            case VallaraBaseObject.StateEnum.Deleted:
              lastCheckedTick = instance.BizlogContext.TransactionTick;
              break;
            default:
              continue;
          }

          // Each instance walks again from the newest tick down to its own lower bound, collecting
          // overlapping properties afresh.
          currentVersionTick = localInitialVersionTick;
          List<VallaraProperty> modifiedPropertiesThatNeedToBeChecked = new List<VallaraProperty>();
          // versionInfos holds every tick above the oldest read tick of this class's instances.
          // This walk relies on every tick it reaches being in that dictionary.
          while (currentVersionTick > lastCheckedTick) {
            versionInfo = versionInfos[currentVersionTick];
            currentVersionTick = versionInfo.FromTick;
            // A null item means that version did not touch this primary key.
            VallaraClassMap.DistributedVersionInfo.InfoItem item = versionInfo[pkValues];
            if (item == null)
              continue;
            // A remote creation only conflicts with a local creation or insertion; a local update
            // of a remotely created key is accepted.
            if (item.ModificationType == VallaraClassMap.DistributedVersionInfo.InfoItem.ModificationTypeEnum.Creation) {
              if (instance.BizlogContext.TransactionState == VallaraBaseObject.StateEnum.Created || instance.BizlogContext.TransactionState == VallaraBaseObject.StateEnum.Inserted) {
                errors.AddError(instance, (string)null, "An instance with the same PK has already been created by another server");
              } else {
                //we are updating the instance ... we don't care if it has been modified on another server
              }
            } else if (item.ModificationType == VallaraClassMap.DistributedVersionInfo.InfoItem.ModificationTypeEnum.Update) {
              // A remote update conflicts only on properties changed both here and there. Example:
              // local bits {1, 3} and remote bits {3, 4} give property 3. Properties are collected
              // without duplicates across all versions in the walk.
              VallaraTransactionScope scope = Builder.SourceContext.Scope;
              BitArray modifiedProperties = instance.BizlogContext.GetModifiedPropertiesIndices(scope, _cache.ConnectionInfo.Dialect);

              for (int i = 0; i < modifiedProperties.Count; i++) {
                if (!modifiedProperties[i])
                  continue;
                if (item.UpdatedProperties[i]) {
                  VallaraProperty property = classMap.Factory.GetPropertyByIndex(i);
                  if (!modifiedPropertiesThatNeedToBeChecked.Contains(property))
                    modifiedPropertiesThatNeedToBeChecked.Add(property);
                }
              }
            } else if (item.ModificationType == VallaraClassMap.DistributedVersionInfo.InfoItem.ModificationTypeEnum.Deletion) {
              // A remote deletion is always an error for this instance, and the walk still
              // continues through older versions.
              errors.AddError(instance, (string)null, "This instance has been deleted by another server");
            }
          }

          // No overlapping property means no database read for this instance.
          if (modifiedPropertiesThatNeedToBeChecked.Count == 0)
            continue;

          {
            // The query reads the primary key properties first, then each overlapping property
            // once.
            VallaraIndex pk = instance.GetFactory().PrimaryKey;
            List<VallaraProperty> modifiedPropertiesThatNeedToBeCheckedIncludingPK = new List<VallaraProperty>();
            modifiedPropertiesThatNeedToBeCheckedIncludingPK.AddRange(pk.Properties);
            foreach (VallaraProperty property in modifiedPropertiesThatNeedToBeChecked) {
              if (modifiedPropertiesThatNeedToBeCheckedIncludingPK.Contains(property))
                continue;
              modifiedPropertiesThatNeedToBeCheckedIncludingPK.Add(property);
            }


            VallaraCollection collection;
            // The row is read straight from the database by primary key, with instance cache,
            // query cache and collection patching all off. It is limited to one row, so neither
            // cached nor pending values are mixed in.
            using (PrinoraContext context = PrinoraContext.FromMainManager(instance.MainManager)) {
              PrinoraQueryContext queryContext = context.QueryContext
              .SetMainFactory(instance.GetFactory())
              .SetPropertiesToQuery(modifiedPropertiesThatNeedToBeCheckedIncludingPK.ToArray())
              .SetIndexToQuery(pk).SetValuesForIndex(instance.BizlogContext.PrimaryKeyValues);
              queryContext = queryContext
              .SetQueryTarget(PrinoraQueryContext.QueryTargetEnum.Database)
              .SetUseInstanceCache(false)
              .SetUseQueryCache(false);
              queryContext = queryContext.SetPatchCollection(false);
              queryContext = queryContext.SetMaxResultCount(1);
              collection = queryContext.Query();
            }
            // No row back means the instance can no longer be compared, which is reported as an
            // error.
            if (collection.Count == 0) {
              errors.AddError(instance, (string)null, "The instance has been updated on another server but could not be refreshed from the database");
            } else {
              VallaraBaseObject dbInstance = (VallaraBaseObject)collection[0];
              foreach (VallaraProperty property in modifiedPropertiesThatNeedToBeChecked) {
                object v1 = instance.BizlogContext.ReadBasicValue(property);
                object v2 = dbInstance.BizlogContext.ReadBasicValue(property);
                // Equal values mean the remote update wrote what this transaction also wants, so
                // that property is no conflict.
                if (property.RawDomain.CompareValues(v2, v1) == 0)
                  continue;

                // On the first differing property the instance gets an error, its cached copy is
                // patched from the database row for all overlapping properties, and the event is
                // logged. The loop then stops, so each instance reports at most one property
                // error.
                errors.AddError(instance, property, "The property '" + property + "' of the instance '" + instance + "' has already been updated by another server");
                instance.BizlogContext.CurrentInCache.BizlogContext.PatchFromDbInstance(dbInstance.BizlogContext, modifiedPropertiesThatNeedToBeChecked.ToArray());
                string msg = "DISTRIBUTED_CONFLICT";
                VallaraLog.Info(msg, "The instance '" + instance.ToString() + "' has been refreshed from the database (tick was " + lastCheckedTick + ", refreshed to " + localInitialVersionTick + ")");
                break;
              }
            }
          }
        }
      }
    }

    /*------------------------- ROUTINES NEEDED BY VallaraWebObjectBuilder ---------------*/

    public override System.Collections.ICollection ModifiedObjects {
      // Null when the context was built without modification tracking.
      get { return _modifiedObjects; }
    }

    internal Dictionary<VallaraBaseObject.Factory, List<VallaraBaseObject>> ModifiedObjectsByFactory {
      get { return _modifiedObjectsByFactory; }
    }

    /// <summary>
    /// TryGetValue leaves the out value null on a miss, so null means no property of this factory
    /// was marked modified here.
    /// </summary>
    internal BitArray GetModifiedProperties(VallaraBaseObject.Factory factory) {
      BitArray modifiedProperties = null;
      _modifiedPropertiesByFactory.TryGetValue(factory, out modifiedProperties);
      return modifiedProperties;
    }

    internal void TrackModifiedProperty(VallaraBaseObject.Factory factory, VallaraProperty prop) {
      BitArray modifiedProperties = null;

      //We don't track modifications for volatile properties
      if (prop.IsVolatile)
        return;

      // The bit array is sized to the factory's property count on first use and reused afterwards.
      if (!_modifiedPropertiesByFactory.TryGetValue(factory, out modifiedProperties)) {
        modifiedProperties = new BitArray(factory.Properties.Length, false);
        _modifiedPropertiesByFactory.Add(factory, modifiedProperties);
      }

      // Bits are indexed by value offset, the same indexing that GetModifiedPropertiesIndices
      // results and InfoItem.UpdatedProperties are read with in the conflict check.
      modifiedProperties.Set(prop.ValueOffset, true);
    }

    /// <summary>
    /// Merges another mask into this factory's mask by OR; bits already set are never cleared. src
    /// must not be longer than the factory's property count, or the BitArray indexer throws.
    /// </summary>
    internal void TrackModifiedProperties(VallaraBaseObject.Factory factory, BitArray src) {
      BitArray modifiedProperties = null;

      if (!_modifiedPropertiesByFactory.TryGetValue(factory, out modifiedProperties)) {
        modifiedProperties = new BitArray(factory.Properties.Length, false);
        _modifiedPropertiesByFactory.Add(factory, modifiedProperties);
      }

      for (int i = 0; i < src.Length; i++) {
        if (src[i])
          modifiedProperties[i] = true;
      }
    }


    /*------------------ ROUTINES NEEDED BY VallaraPersBizlobVmt ---------------*/

    public override VallaraTransactable Submit(VallaraErrorContainer errorContainer, bool acceptWarnings) {
      // Without a primary object there is nothing to submit and null is returned.
      VallaraBaseObject bizlogInstance = (VallaraBaseObject)PrimaryObject;
      if (bizlogInstance == null)
        return bizlogInstance;

      // Only the primary object is validated here; ValidateSlaveObjects covers the other modified
      // objects when validation starts from the first clone.
      bizlogInstance.Validate(null, errorContainer);
      if (!errorContainer.IsAccepted(acceptWarnings))
        return null;

      // Once validation errors, or warnings when not accepted, are cleared, the whole builder is
      // handed to the main manager for processing.
      return bizlogInstance.MainManager.ProcessObjectBuilder(Builder, errorContainer, acceptWarnings);
    }

    /*------------------ ROUTINES NEEDED BY VallaraCacheObjectBuilder ---------------*/

    internal IList ModifiedObjectsAsList {
      // Exposes the same mutable list as ModifiedObjects, so changes made through it change this
      // context's pending order.
      get { return _modifiedObjects; }
    }

    /// <summary>
    /// Nested contexts always track modifications, whatever this context was built with.
    /// </summary>
    protected override VallaraBaseMappingContext CreateMappingContext(VallaraObjectBuilder builder) {
      return new VallaraCacheMappingContext(_cache, builder, true);
    }

    internal override VallaraBaseMappingContext Clone(VallaraObjectBuilder builder) {
      //We don't clone the cloned object ... we only clone the parent context ... 
      VallaraCacheMappingContext newVal = (VallaraCacheMappingContext)base.Clone(builder);
      return newVal; // Modifieds objects are cloned when the nested mapping context is added to a parent mapping context
    }

    /// <summary>
    /// Merges a finished nested context into this one: its tick, modified factories and modified
    /// property masks are taken over. Each of its non-forgotten modified objects is then either
    /// copied into this context's existing clone or adopted as this context's own modified object.
    /// </summary>
    internal override void UpdateFromNestedMappingContext(VallaraBaseMappingContext nestedMappingCtx, bool isolatedMode) {
      VallaraCacheMappingContext nestedMappingContext = (VallaraCacheMappingContext)nestedMappingCtx;
      // The nested tick replaces this context's tick, and nested factory ticks overwrite any
      // entries for the same factory.
      _lastModificationTick = nestedMappingContext._lastModificationTick;
      foreach (KeyValuePair<VallaraBaseObject.Factory, long> modifiedFactory in nestedMappingContext._modifiedFactories) {
        _modifiedFactories[modifiedFactory.Key] = modifiedFactory.Value;
      }
      // One context is created from the first object's main manager and reused for all objects;
      // with no modified objects none is created.
      PrinoraContext context = null;
      foreach (VallaraBaseObject bizlogInstance in nestedMappingContext._modifiedObjects) {
        if (context == null)
          context = PrinoraContext.FromMainManager(bizlogInstance.MainManager);

        VallaraBaseObject.BizlogContextClass nestedMappingContextBizlobbsContext = bizlogInstance.BizlogContext;
        // Forgotten objects were cancelled inside the nested context and are not carried up.
        if (nestedMappingContextBizlobbsContext.TransactionState == VallaraBaseObject.StateEnum.Forgotten)
          continue;
 
        // A clone this context already owns for the same key takes the nested values instead of
        // the nested object being adopted.
        VallaraBaseObject local = LookupClone(context, bizlogInstance);
        // In isolated mode, nested insertions are dropped, and so are deletions of objects this
        // context never cloned.
        if (isolatedMode) {
          if (nestedMappingContextBizlobbsContext.TransactionState == VallaraBaseObject.StateEnum.Inserted) {
            continue;
          }
          if (nestedMappingContextBizlobbsContext.TransactionState == VallaraBaseObject.StateEnum.Deleted && local == null) {
            continue;
          }
        }

        // Only updates carry their property mask up; inserts and deletes have no per-property
        // record.
        if (nestedMappingContextBizlobbsContext.TransactionState == VallaraBaseObject.StateEnum.Updated) {
          BitArray modifiedProperties;
          if (nestedMappingContext._modifiedPropertiesByFactory.TryGetValue(bizlogInstance.GetFactory(), out modifiedProperties)) {
            TrackModifiedProperties(bizlogInstance.GetFactory(), modifiedProperties);
          }
        }

        // New objects are moved to this context's builder before any other step.
        if (bizlogInstance.IsNew) {
          nestedMappingContextBizlobbsContext.SetObjectBuilder(Builder);
        }


        // The existing clone gets the nested values and goes through the state machine, so for
        // example an Inserted clone receiving Updated stays Inserted.
        if (local != null) {
          local.BizlogContext.CopyContextValues(bizlogInstance.BizlogContext);
          TrackObject(context, local, bizlogInstance.BizlogContext.TransactionState);
        }
        else {
          // Without a local clone, the nested object itself becomes modified here, is owned by
          // this builder, is entered in the clone table and becomes primary if there is none yet.
          _addModifiedObject(bizlogInstance);
          bizlogInstance.BizlogContext.SetObjectBuilder(Builder);
          _clones[nestedMappingContextBizlobbsContext.GetLocalKey(context)] = bizlogInstance;
          if (PrimaryObject == null) {
            _firstBizlogClone = bizlogInstance;
            PrimaryObject = bizlogInstance;
          }
        }
      }
      if (context != null) context.Dispose();
    }

    /// <summary>
    /// Both helpers key the clone table by the instance's local key in the given context, the same
    /// key Clone and LookupClone use.
    /// </summary>
    internal void RemoveFromClones(PrinoraContext context, VallaraBaseObject bizlogInstance) {
      _clones.Remove(bizlogInstance.BizlogContext.GetLocalKey(context));
    }

    internal void AddToClones(PrinoraContext context, VallaraBaseObject bizlogInstance) {
      _clones[bizlogInstance.BizlogContext.GetLocalKey(context)] = bizlogInstance;
    }

    /// <summary>
    /// Empties clones, modified factories, cached queries and the primary object. The tracking
    /// collections are recreated only if tracking was on, so a non-tracking context stays
    /// non-tracking. _closed, the client-tracking tables and the cascade-delete table are left as
    /// they are.
    /// </summary>
    internal void Reset() {
      _clones = new VallaraHashtable();
      ResetModifiedFactories();
      if (_modifiedObjects != null) {
        _modifiedObjects = new VallaraArrayList();
        _unorderedModifiedObjects = new Dictionary<VallaraBaseObject, bool>();
        _modifiedObjectsByFactory = new Dictionary<VallaraBaseObject.Factory, List<VallaraBaseObject>>();
        _modifiedPropertiesByFactory = new Dictionary<VallaraBaseObject.Factory, BitArray>();
      }
      _firstBizlogClone = null;
      PrimaryObject = null;
      _cachedCollections = new VallaraHashtable();
    }

    /// <summary>
    /// Thin wrappers that pass this context's own collections to the shared base helpers.
    /// </summary>
    private void _addModifiedObject(VallaraBaseObject bizlogInstance) {
      AddModifiedKey(bizlogInstance, bizlogInstance.GetFactory(), _modifiedObjects, _unorderedModifiedObjects, _modifiedObjectsByFactory);
    }

    private IEnumerable<VallaraBaseObject> _getReadOnlyModifiedObjectsByFactory(VallaraBaseObject.Factory factory) {
      return GetReadOnlyModifiedObjectsByFactory(factory, _modifiedObjectsByFactory);
    }

    private List<VallaraBaseObject> _getWritableModifiedObjectsByFactory(VallaraBaseObject.Factory factory, bool createIfNotExist) {
      return GetWritableModifiedObjectsByFactory(factory, createIfNotExist, _modifiedObjectsByFactory);
    }

    /// <summary>
    /// Returns null for instances whose context is not a bizlog context and when the clone table is
    /// empty; it never creates a clone.
    /// </summary>
    internal VallaraBaseObject LookupClone(PrinoraContext context, VallaraBaseObject bizlogInstance) {
      if (!(bizlogInstance.Context is VallaraBaseObject.BizlogContextClass))
        return null;
      if (_clones.IsEmpty) return null;

      return (VallaraBaseObject)_clones[bizlogInstance.BizlogContext.GetLocalKey(context)];
    }

    /// <summary>
    /// Looks the clone up by the marker's stored local key, without a context.
    /// </summary>
    internal VallaraBaseObject LookupClone(PrinoraMarker marker) {
      return (VallaraBaseObject)_clones[marker.LocalKey];
    }


    /// <summary>
    /// Returns this context's clone of the instance, creating it if needed. An instance already
    /// owned by this builder is returned unchanged. Read-only instances and instances from another
    /// cache are rejected.
    /// </summary>
    internal VallaraTransactable Clone(PrinoraContext context, VallaraTransactable objToClone, bool forEdit) {
      if (objToClone == null)
        return null;
      VallaraBaseObject bizlogInstance = (VallaraBaseObject)objToClone;
      if (bizlogInstance.IsReadOnly)
        throw VallaraCore.InternalError("Invalid attempt to clone a read-only instance");
      bizlogInstance.AssertBizlogLayer();
      VallaraBaseObject.BizlogContextClass bizlobbsContext = bizlogInstance.BizlogContext;
      VallaraCore.Assert(bizlobbsContext.Cache == _cache);
      if (bizlobbsContext.ObjectBuilder == Builder) {
        return objToClone;
      }

      VallaraBaseObject alreadyExisting = null;
      // The context takes the instance's scope when it cannot supply one itself, because the
      // parent-scope search below needs a scope.
      if (!context.CanReturnScope)
        context.SetScope(bizlogInstance.Context.ScopeToUse);

      // Walks up the non-isolated parent scopes for a clone of the same key made there; if found,
      // the new clone is taken from it, so nested edits start from the parent's pending values.
      // The walk stops at the first isolated scope.
      if (context.Scope != null) {
        VallaraTransactionScope parentScope = context.Scope.ParentScope;
        object localKey = bizlobbsContext.GetLocalKey(context);
        while (parentScope != null) {
          if (parentScope.IsIsolated)
            break;
          VallaraCacheMappingContext mappingContext = (VallaraCacheMappingContext)parentScope.Context.Builder.MappingContext;
          alreadyExisting = (VallaraBaseObject)mappingContext._clones[localKey];
          if (alreadyExisting != null)
            break;
          parentScope = parentScope.ParentScope;
        }
      }

      // With no parent clone, the instance itself is the source.
      if (alreadyExisting == null)
        alreadyExisting = bizlogInstance;
      object key = alreadyExisting.BizlogContext.GetLocalKey(context);
      // A clone already made in this context for the source's key is reused, so each key has at
      // most one clone per context.
      if (_clones.ContainsKey(key)) {
        return (VallaraBaseObject)_clones[key];
      }

      // Real transactions lock the source before cloning it.
      if (Builder.IsRealTransaction)
        Builder.AutoLock(alreadyExisting);


      bizlogInstance = alreadyExisting.Clone(Builder, forEdit);
      _clones[key] = bizlogInstance;
      // The first clone made becomes _firstBizlogClone and, when none is set, the primary object.
      if (_firstBizlogClone == null)
        _firstBizlogClone = bizlogInstance;

      if (PrimaryObject == null)
        PrimaryObject = bizlogInstance;
      return bizlogInstance;
    }

    internal VallaraBaseObject Clone(PrinoraContext context, VallaraTransactable objToClone) {
      return (VallaraBaseObject)Clone(context, objToClone, false);
    }

    /// <summary>
    /// Scans only this factory's modified list for a Deleted instance whose primary key equals the
    /// given one; returns null when the factory has no modified list or nothing matches.
    /// </summary>
    internal VallaraTransactable LookupDeletedObject(VallaraBaseObject.Factory factory, object primaryKey) {
      List<VallaraBaseObject> instancesForFactory = _getWritableModifiedObjectsByFactory(factory, false);
      if (instancesForFactory == null)
        return null;

      foreach (VallaraBaseObject obj in instancesForFactory) {
        VallaraBaseObject.BizlogContextClass bizlobbsContext = obj.BizlogContext;
        if (bizlobbsContext.TransactionState != VallaraBaseObject.StateEnum.Deleted)
          continue;
        if (obj.GetFactory() != factory)
          continue;
        if (bizlobbsContext.PrimaryKey.Equals(primaryKey))
          return obj;
      }
      return null;
    }

    internal void Delete(PrinoraContext context, VallaraTransactable transactable, bool skipHistoryManagement) {
      VallaraBaseObject bizlogInstance = (VallaraBaseObject)transactable;
      // Instances on the Azure layer are ignored without any permission check.
      if (bizlogInstance.Layer == VallaraBaseObject.LayerEnum.Azure)
        return;
      bizlogInstance.AssertBizlogLayer();
      VallaraBaseObject.BizlogContextClass bizlobbsContext = bizlogInstance.BizlogContext;
      VallaraBaseObject.Factory factory = bizlogInstance.GetFactory();

      using (VallaraAccessControlGate gate = VallaraAccessControlGate.GetAccessControlGate(factory)) {
        // The delete permission is demanded before anything is changed.
        VallaraAccessControlGate.Demand(gate, factory == null ? null : factory.DeletePermission, this);

        // this method serves as a general-machinery for cascade-deletes and deletes induced by management of
        // intervals (historization, see SetBounds())   / ex: DeleteObject for a historized (UP2GV6)

        if (!skipHistoryManagement && bizlobbsContext.SupportsHistorization) {
          // Unless history handling is skipped, a historized instance is only deleted when its
          // minimum time equals the cache's history validity time. Otherwise its maximum time is
          // set to that time and the method returns, closing the interval instead of deleting.
          if (bizlobbsContext.HistoryMinTime == bizlobbsContext.Cache.HistoryValidityTime) {
            // fall through : this object dies of its own fate
          }
          else {
            bizlobbsContext.HistoryMaxTime = bizlobbsContext.Cache.HistoryValidityTime;
            return;
          }
        }

        VallaraBaseObject objectToDelete = null;
        // A cached instance is cloned first, because _trackObject rejects cached instances on the
        // server side.
        if (bizlobbsContext.IsCached)
        {
            objectToDelete = Clone(context, bizlogInstance);
        }
        else
        {
            objectToDelete = bizlogInstance;
        }
        // Counted before tracking, so it also counts deletes that _trackObject then ignores.
        VallaraCachePerfMonitor.IncrementDeletedCacheObjects();

        TrackObject(context, objectToDelete, VallaraBaseObject.StateEnum.Deleted);

        // The state read here is the original instance's, not the clone's. Sub-objects are marked
        // deleted when the builder is not a real transaction or the original is Forgotten.
        if (!Builder.IsRealTransaction || bizlobbsContext.TransactionState == VallaraBaseObject.StateEnum.Forgotten)
          _markVitalDeleted(context, objectToDelete);
      }
    }

    private void _markVitalDeleted(PrinoraContext context, VallaraBaseObject bizlogInstance) {
      // Sub-objects are only marked when the cache relies on SQL cascade delete.
      if (bizlogInstance.BizlogContext.Cache.UsesSqlCascadeDelete)
        bizlogInstance.BizlogContext.MarkSubObjectsDeleted(context, Builder);
    }

    /// <summary>
    /// The first added object becomes the primary object and first clone. It is tracked as Inserted
    /// before its sub-objects are created.
    /// </summary>
    public void Add(VallaraBaseObject bizlogInstance) {
      if (PrimaryObject == null) {
        PrimaryObject = bizlogInstance;
        _firstBizlogClone = bizlogInstance;
      }
      TrackObject(bizlogInstance, VallaraBaseObject.StateEnum.Inserted);
      VallaraErrorContainer errors = new VallaraErrorContainer();
      // Vital sub-objects are created locally unless the builder is for remote operations.
      if (bizlogInstance.World.AutoCreateSubObjects) {
        if (Builder.IsForRemoteOperations) {
          // No need to do it here ... it will be transfered to the destination server
        }
        else
          bizlogInstance.CreateVitalSubObjects(Builder, errors);
      }

      // Warnings are accepted here; only errors abort the add with the global message.
      if (!errors.IsAccepted(true))
        throw new VallaraException(errors.GlobalMessage);

      // AfterAdd is also skipped for remote operations.
      if (Builder.IsForRemoteOperations){
      }
      else {
        bizlogInstance.AfterAdd();
      }
    }

    /// <summary>
    /// For client transactions, writes one extraction-state row per class. Updates and insertions
    /// are summed and deletions passed separately. Example: 2 inserted, 1 updated and 3 deleted
    /// give counts 3 and 3.
    /// </summary>
    public void CommitHook(VallaraSqlConnection sqlCnx) {
      if (_needClientTracking) {
        if (_perClassInfos == null)
          throw new VallaraException("internal error in VallaraCacheMappingContext : _perClassInfos==null");
        foreach (VallaraBaseObject.Factory clas in _perClassInfos.Keys) {
          PerClassInfo perClassInfo = (PerClassInfo)_perClassInfos[clas];

          Builder.SourceScope.ClientTransactionHelper.SetTableExtractionState(
            sqlCnx, clas.Name, Builder.SourceScope.ReplicationStamp,
            perClassInfo._updatedCount + perClassInfo._insertedCount, perClassInfo._deletedCount
          );
        }
      }
    }

    /// <summary>
    /// Cancels a pending change. An instance owned by this builder is removed from every modified
    /// collection and from the clone table and becomes Forgotten. Any other instance is cloned: the
    /// clone becomes Forgotten if the original is cached, otherwise Deleted, and stays in the clone
    /// table.
    /// </summary>
    private VallaraBaseObject _forget(PrinoraContext context, VallaraBaseObject bizlogInstance) {
      bool objectBelongToBuilder;
      VallaraBaseObject newObj;
      VallaraBaseObject.StateEnum newTransactionState = VallaraBaseObject.StateEnum.Forgotten;
      if (bizlogInstance.ObjectBuilder == Builder) {
        newObj = bizlogInstance;
        objectBelongToBuilder = true;
      }
      else {
        if (bizlogInstance.IsCached) {
        }
        else {
          newTransactionState = VallaraBaseObject.StateEnum.Deleted;
        }
        newObj = Clone(context, bizlogInstance);
        objectBelongToBuilder = false;
      }
      if (objectBelongToBuilder) {
        UnregisterKey(newObj.GetFactory(), newObj, _modifiedObjects, _unorderedModifiedObjects, _modifiedObjectsByFactory);
        _clones.Remove(newObj.BizlogContext.GetLocalKey(context));
      }

      // The state is written directly, bypassing _trackObject's transition rules.
      newObj.BizlogContext.TransactionState = newTransactionState;
      return newObj;
    }

    /// <summary>
    /// Remembers the instance by primary key; a pending insertion is cancelled through _forget
    /// rather than being followed by a delete.
    /// </summary>
    internal void AddCascadeDeleted(PrinoraContext context, VallaraBaseObject bizlogInstance) {
      if (_cascadeDeleted == null)
        _cascadeDeleted = new VallaraHashtable();

      VallaraBaseObject.BizlogContextClass bizlobbsContext = bizlogInstance.BizlogContext;
      _cascadeDeleted[bizlobbsContext.PrimaryKey] = bizlogInstance;

      if (bizlobbsContext.TransactionState == VallaraBaseObject.StateEnum.Inserted) {
        _forget(context, bizlogInstance);
      }
    }

    /// <summary>
    /// False when no cascade delete has happened yet, since the table is only created on first use.
    /// </summary>
    internal bool IsCascadeDeleted(object primKey) {
      return _cascadeDeleted != null && _cascadeDeleted[primKey] != null;
    }

    /// <summary>
    /// Changes to the primary key are not auto-tracked as updates, and nothing is tracked unless
    /// the builder has auto-add enabled.
    /// </summary>
    public void AutoTrackUpdate(VallaraBaseObject bizlogInstance, bool primKeyModified) {
      if (!primKeyModified && Builder.AutoAddEnabled)
        TrackObject(bizlogInstance, VallaraBaseObject.StateEnum.Updated);
    }

    /// <summary>
    /// IndexOf matches by equality, so a hit on a different instance that compares equal to obj is
    /// a clash; finding obj itself is not.
    /// </summary>
    internal bool HasKeyClash(VallaraBaseObject obj) {
      int index = _modifiedObjects.IndexOf(obj);
      return (index >= 0 && !ReferenceEquals(_modifiedObjects[index], obj));
    }

    /// <summary>
    /// Creates and disposes a context for the call; the overload below reuses the caller's.
    /// </summary>
    internal void TrackObject(VallaraBaseObject bizlogInstance, VallaraBaseObject.StateEnum state) {
      using (PrinoraContext context = PrinoraContext.FromMainManager(bizlogInstance.MainManager)) {
        _trackObject(context, bizlogInstance, state);
      }
    }

    internal void TrackObject(PrinoraContext context, VallaraBaseObject bizlogInstance, VallaraBaseObject.StateEnum state) {
      _trackObject(context, bizlogInstance, state);
    }

    /// <summary>
    /// The state machine behind every tracking call. Example: an UpToDate clone updated becomes
    /// Updated and is registered. A later delete makes it Deleted without registering it again, and
    /// a further update then throws.
    /// </summary>
    private void _trackObject(PrinoraContext context, VallaraBaseObject bizlogInstance, VallaraBaseObject.StateEnum state) {
      if (_closed)
        throw VallaraCore.InternalError("invalid reuse of closed object builder");

      VallaraBaseObject.BizlogContextClass bizlobbsContext = bizlogInstance.BizlogContext;

      // On the server side cached originals can never enter a transaction; they must be cloned
      // first.
      if (bizlobbsContext.IsCached && VallaraCore.IsServerSide)
        throw VallaraCore.InternalError("invalid object for transaction: " + bizlogInstance.GetType().FullName + " (cached objects must be cloned before being used in transactions)");

      VallaraBaseObject.StateEnum currentState = bizlobbsContext.TransactionState;

      // A repeated delete is a no-op; any other change to a deleted instance throws. Otherwise a
      // request for the current state is a no-op.
      if (currentState == VallaraBaseObject.StateEnum.Deleted) {
        if (state == VallaraBaseObject.StateEnum.Deleted)
          return;
        else {
          throw new VallaraException("Invalid attempt to change the state of a deleted instance.");
        }
      }
      else if (currentState == state)
        return;

      // Sequences are assigned when an instance is inserted, except for remote operations.
      if (state == VallaraBaseObject.StateEnum.Inserted) {
        if (Builder.IsForRemoteOperations) {
        }
        else {
          if (bizlobbsContext != null) bizlobbsContext.SetSequences();
        }
      }
      VallaraBaseObject.StateEnum? newState = state;

      // Without modification tracking, the state is set directly and no transition is checked.
      if (_modifiedObjects != null) {
        // A client-tracked deletion may return null, and the factory is marked modified even then.
        if (state == VallaraBaseObject.StateEnum.Deleted) {

          newState = _trackClientDeletion(bizlogInstance, state);

          MarkFactoryAsModified(bizlobbsContext.Factory);
        }

        // Null newState, set only by client deletion, passes every case without registering or
        // throwing.
        switch (currentState) {
          case VallaraBaseObject.StateEnum.Created:
            if (newState == VallaraBaseObject.StateEnum.Inserted) {
              // originally, this line below is after the Add()
              // since PK of instance can be modified until then, we cannot use it at that point.
              // moving to this place works well in whatever the tests do.
              object key = "unknow";
              if (bizlobbsContext != null) key = bizlobbsContext.GetLocalKey(context);

              // A Created instance becomes modified when inserted, updated or deleted; only an
              // insertion also enters the clone table.
              _addModifiedObject(bizlogInstance);
              _clones[key] = bizlogInstance;
            }
            else if (newState == VallaraBaseObject.StateEnum.Updated || newState == VallaraBaseObject.StateEnum.Deleted) {
              _addModifiedObject(bizlogInstance);
            }
            else if (newState != null) {
              throw new VallaraException("bad state transition " + newState + " : object may only be inserted, updated or deleted");
            }
            break;

          case VallaraBaseObject.StateEnum.Inserted:
            if (newState == VallaraBaseObject.StateEnum.Deleted) {
              // Deleting a pending insertion cancels it; only a clone that _forget marks Deleted
              // is registered. The early return skips the final state write, because _forget
              // already set the state.
              VallaraBaseObject newObj = _forget(context, bizlogInstance);
              if (newObj.BizlogContext.TransactionState == VallaraBaseObject.StateEnum.Deleted) {
                _addModifiedObject(newObj);
              }
              return;
            }
            else if (newState == VallaraBaseObject.StateEnum.Updated) {
              // don't bother logging the update to an inserted object
              newState = VallaraBaseObject.StateEnum.Inserted;
            }
            else if (newState != null)
              throw new VallaraException("bad state transition " + newState + " : inserted object may only be updated or deleted");
            break;

          // An UpToDate clone is registered on its first update or delete.
          case VallaraBaseObject.StateEnum.UpToDate:
            if (newState == VallaraBaseObject.StateEnum.Updated || newState == VallaraBaseObject.StateEnum.Deleted)
              _addModifiedObject(bizlogInstance);
            else if (newState != null)
              throw new VallaraException("bad state transition " + newState + " : clone of cache object may only be updated or deleted");
            break;

          // An updated instance is already registered, so a delete only changes its state.
          case VallaraBaseObject.StateEnum.Updated:
            if (newState == VallaraBaseObject.StateEnum.Deleted) {
            }
            else if (newState != null)
              throw new VallaraException("bad state transition: updated object may only be deleted");
            break;

          case VallaraBaseObject.StateEnum.Deleted:
            if (newState != null)
              throw new VallaraException("bad state transition " + newState + " : deleted object may not change state");
            break;

          // Deleting a forgotten instance is a no-op and leaves it Forgotten.
          case VallaraBaseObject.StateEnum.Forgotten:
            if (newState == VallaraBaseObject.StateEnum.Deleted) {
              return;
            }
            else if (newState != null)
              throw new VallaraException("bad state transition " + newState + " : forgotten object may not change state");
            break;

          default:
            throw new VallaraException("bad state transition " + newState + " : old state=" + currentState);
        }
      }
      // A null newState leaves the transaction state as it was.
      if (bizlobbsContext != null && newState != null)
        bizlobbsContext.TransactionState = newState.Value;

    }

    /// <summary>
    /// Requires a tracking context. One context built from the first object's main manager serves
    /// all checks.
    /// </summary>
    internal void RunPostChecks(VallaraErrorContainer errors) {
      if (_modifiedObjects.Count == 0)
        return;

      using (PrinoraContext context = PrinoraContext.FromMainManager(((VallaraBaseObject)_modifiedObjects[0]).MainManager)) {
        // Count is read on every pass, so objects appended during the checks are checked too.
        for (int i = 0; i < _modifiedObjects.Count; i++) {
          VallaraBaseObject bizlogInstance = (VallaraBaseObject)_modifiedObjects[i];
          bizlogInstance.RunPostChecks(context, errors);
        }
      }
    }
    /// <summary>
    /// Validates every modified object except the first clone. It only runs when validation starts
    /// from the first clone, which callers validate on their own. Without rules, it also refreshes
    /// every UpToDate clone from the cache.
    /// </summary>
    internal void ValidateSlaveObjects(VallaraBaseObject startObj, VallaraEvaluationContext evalContext, VallaraErrorContainer errors, bool doRules) {
      if (_modifiedObjects == null)
        return;
      if (!ReferenceEquals(startObj, _firstBizlogClone))
        return;

      for (int i = 0; i < _modifiedObjects.Count; i++) {
        VallaraBaseObject bizlogInstance = (VallaraBaseObject)_modifiedObjects[i];
        if (!ReferenceEquals(bizlogInstance, _firstBizlogClone)) {
          if (doRules)
            bizlogInstance.ValidateRules(errors);
          else
            bizlogInstance.Validate(evalContext, errors);
        }
      }

      if (!doRules) {
        VallaraBaseObject.BizlogContextClass bizlobbsContext;
        foreach (VallaraBaseObject obj in _clones.Values) {
          bizlobbsContext = obj.BizlogContext;
          if (bizlobbsContext.TransactionState == VallaraBaseObject.StateEnum.UpToDate)
            bizlobbsContext.RefreshFromCache();
        }
      }
    }

    /// <summary>
    /// After this, tracking throws because the context is closed. Modified lists, factory masks and
    /// cached queries are emptied; clones and the primary object stay.
    /// </summary>
    internal void CleanupAfterTransaction() {
      _closed = true;
      ResetModifiedFactories();
      if (_modifiedObjects != null) {
        _modifiedObjects = new VallaraArrayList();
        _modifiedObjectsByFactory = new Dictionary<VallaraBaseObject.Factory, List<VallaraBaseObject>>();
        _modifiedPropertiesByFactory = new Dictionary<VallaraBaseObject.Factory, BitArray>();
      }

      _cachedCollections = new VallaraHashtable();
    }

    private static object _collectionKey(VallaraIndex index, object[] vals) {
      object[] key = new object[vals.Length + 1];
      key[0] = index;
      Array.Copy(vals, 0, key, 1, vals.Length);
      return VallaraHashKey.Make(key);
    }

    /// <summary>
    /// Adds to builder each element of list that belongs to the index's class, is in one of the
    /// given states and matches the lookup values. Markers are resolved through the clone table; a
    /// marker with no clone is added unresolved.
    /// </summary>
    private void _buildCollection(VallaraIndex index, object[] vals, IEnumerable list, VallaraCollection builder, VallaraTransactionScope currentScope, bool unique, params VallaraBaseObject.StateEnum[] states) {
      VallaraBaseObject resultObj;
      bool useCachedInstancesFirst = (currentScope != null);
      using (PrinoraContext context = PrinoraContext.FromScope(currentScope)) {
        foreach (object elem in list) {
          VallaraBaseObject bizlogInstance = elem as VallaraBaseObject;
          if (bizlogInstance == null) {
            VallaraBaseObject cloned = (VallaraBaseObject)_clones[((PrinoraMarker)elem).LocalKey];
            if (cloned == null) {
              builder.Add(elem);
              continue;
            }
            bizlogInstance = cloned;
          }

          VallaraBaseObject.BizlogContextClass bizlobbsContext = bizlogInstance.BizlogContext;

          // Instances of classes not convertible to the index's declaring class are skipped.
          if (!index.DeclaringClass.IsConvertibleFrom(bizlogInstance.GetFactory()))
            continue;

          // In the pass over the shared collection, an element whose clone here is no longer
          // UpToDate is skipped. The modified clone is considered in the second pass instead.
          if (useCachedInstancesFirst && states[0] == VallaraBaseObject.StateEnum.Cached) {
            VallaraBaseObject cloned = (VallaraBaseObject)_clones[bizlobbsContext.GetLocalKey(context)];
            if (cloned != null && cloned.BizlogContext.TransactionState != VallaraBaseObject.StateEnum.UpToDate) {
              // This object has been modified in the transaction
              // so we ignore the cached one.
              continue;
            }
          }

          // check transaction state
          bool stateAccepted = false;
          // States are matched in the order given; any match accepts the element.
          foreach (VallaraBaseObject.StateEnum acceptedState in states) {
            if (bizlobbsContext.TransactionState == acceptedState) {
              stateAccepted = true;
              break;
            }
          }

          if (!stateAccepted)
            continue;


          // UpToDate clones are refreshed from the cache before their key is compared.
          if (bizlobbsContext.TransactionState == VallaraBaseObject.StateEnum.UpToDate)
            bizlobbsContext.RefreshFromCache();

          // check dependencies
          if (index.ComparePartialKeys(context, bizlogInstance, vals) == 0) {
            resultObj = bizlogInstance;
            // The result is the root of the ClonedFrom chain, not the clone itself.
            while (resultObj.Context.ClonedFrom != null) {
              resultObj = resultObj.Context.ClonedFrom;
            }
            builder.Add(resultObj);
            // For unique lookups, the first match ends the pass.
            if (unique && builder.Count > 0) {
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Builds a new collection from the base one in two passes: base elements in Cached, Inserted
    /// or UpToDate state, then this context's modified objects of the class in Inserted, Updated or
    /// Cached state. Deleted is never accepted, so deletions drop out.
    /// </summary>
    private VallaraCollection _computeCollection(VallaraTransactionScope scope, VallaraCache cache, VallaraIndex index, object[] vals, bool unique, VallaraCollection coln) {
      VallaraCollection newColn = VallaraCollection.ForDomain(index.DeclaringClass, coln.SortExpressions, coln.SortBits);
      // Example: base [A, B] with A and B cached and matching, B's clone here Deleted and C
      // inserted. Pass one keeps A and skips B, pass two adds C and rejects B's clone, giving [A,
      // C].
      _buildCollection(index, vals, coln.GetRawEnumerable(), newColn, scope, unique, VallaraBaseObject.StateEnum.Cached, VallaraBaseObject.StateEnum.Inserted, VallaraBaseObject.StateEnum.UpToDate);
      // A unique lookup already satisfied by the base collection skips the modified objects.
      if (!unique || newColn.Count == 0) {
        IEnumerable<VallaraBaseObject> modifiedObjects = _getReadOnlyModifiedObjectsByFactory(index.DeclaringClass);
        _buildCollection(index, vals, modifiedObjects, newColn, scope, unique, VallaraBaseObject.StateEnum.Inserted, VallaraBaseObject.StateEnum.Updated, VallaraBaseObject.StateEnum.Cached);
      }
      // The new collection keeps the base collection's index origin, sort and restricting values,
      // plus its marker resolver.
      newColn.SetIndexInfo(coln.IndexOrigin, coln.SortExpressions, coln.SortBits, coln.RestrictingValues);
      newColn.MarkerResolver = coln.MarkerResolver;

      return newColn;
    }

    /// <summary>
    /// Answers an index query for this context, keyed by index and values.
    /// </summary>
    internal VallaraCollection QueryIndex(PrinoraContext context, bool unique, bool forEdit) {
      VallaraTransactionScope scope = context.Scope;
      object collnKey = _collectionKey(context.QueryContext.IndexToQuery, context.QueryContext.ValuesForIndex);
      VallaraCollection cachedColl = (VallaraCollection)_cachedCollections[collnKey];
      // On a miss the shared cache is queried. With a scope the result is shallow-copied; without
      // one it is cloned for this builder.
      if (cachedColl == null) {
        cachedColl = context.QueryContext.MainManager.Cache.QueryIndex(context, unique);
        if (scope != null) {
          cachedColl = cachedColl.ShallowCopy();
        }
        else
          cachedColl = cachedColl.Clone(Builder, forEdit);
      }

      // Cached or fresh, the result is patched with changes newer than its tick, then stamped with
      // the current modification tick and stored.
      cachedColl = _patchCollectionIfNeeded(cachedColl, scope, context.QueryContext.IndexToQuery, context.QueryContext.MainManager.Cache, context.QueryContext.ValuesForIndex, unique);
      cachedColl.Tick = _lastModificationTick;
      _cachedCollections[collnKey] = cachedColl;
      return cachedColl;
    }

    /// <summary>
    /// The query counts as unique when it asks for at most one result.
    /// </summary>
    internal VallaraCollection PatchCollectionIfNeeded(PrinoraContext context, VallaraCollection coln) {
      return _patchCollectionIfNeeded(coln, context.Scope, context.QueryContext.IndexToQuery, _cache, context.QueryContext.ValuesForIndex, context.QueryContext.MaxResultCount == 1);
    }

    /// <summary>
    /// With no scope there is nothing to patch and the collection is returned as is.
    /// </summary>
    private VallaraCollection _patchCollectionIfNeeded(VallaraCollection coln, VallaraTransactionScope currentScope, VallaraIndex index, VallaraCache cache, object[] vals, bool unique) {
      if (currentScope == null) return coln;

      VallaraTransactionScope scope = currentScope;

      // The stack holds the scopes with changes to this class after the collection's tick; with
      // none, the collection is already current.
      Stack<VallaraTransactionScope> scopesToUpdateFrom = VallaraBaseObject.AbstractContext.GetScopesToUpdateFrom(coln.Tick, currentScope, index.DeclaringClass);
      if (scopesToUpdateFrom.Count <= 0)
        return coln;


      PrinoraMonitorCk ck = PrinoraCacheMonitorService.Instance.StartMonitorSection();

      // process all Clones
      while (scopesToUpdateFrom.Count > 0) {
        // Each popped scope recomputes the collection from the previous result through its own
        // context, so the result carries every level's pending changes.
        scope = scopesToUpdateFrom.Pop();
        VallaraCacheMappingContext cacheMappingContext = (VallaraCacheMappingContext)scope.Context.Builder.MappingContext;
        VallaraCollection newColn = cacheMappingContext._computeCollection(scope, cache, index, vals, unique, coln);
        coln = newColn;
      }
      PrinoraCacheMonitorService.Instance.EndMonitorSection(ck, PrinoraCacheMonitorService.Instance.PatchCollection, 1);

      return coln;

    }

    /// <summary>
    /// Looks a single object up by index, using this context's cached query result if there is one.
    /// </summary>
    internal VallaraBaseObject LookupObject(VallaraTransactionScope scope, VallaraIndex index, VallaraCache cache, object[] vals, bool disablePredictiveFeature) {
      object key = _collectionKey(index, vals);
      VallaraCollection cachedColl = (VallaraCollection)_cachedCollections[key];
      if (cachedColl == null) {
        // Without a cached collection, the lookup goes to the shared cache and nothing is patched
        // here.
        return cache.BizlogLookupObject(index, VallaraBaseObject.PositionEnum.Equal, vals, disablePredictiveFeature);
      }

      // A cached collection is patched as a unique lookup, restamped and stored again; its first
      // element is the answer, or null when empty.
      cachedColl = _patchCollectionIfNeeded(cachedColl, scope, index, cache, vals, true);
      cachedColl.Tick = _lastModificationTick;
      _cachedCollections[key] = cachedColl;

      if (cachedColl == null || cachedColl.IsEmpty)
        return null;
      return (VallaraBaseObject)cachedColl[0];
    }

    /// <summary>
    /// Both stamp methods delegate to the shared cache.
    /// </summary>
    public VallaraTimestamp AllocTransactionStamp(string fullName) {
      return _cache.AllocTransactionStamp(fullName);
    }

    public void ReleaseTransactionStamp(VallaraTimestamp stamp) {
      _cache.ReleaseTransactionStamp(stamp);
    }

    /// <summary>
    /// Creates the counters for a factory on first use; callers reach this only after
    /// _needClientTracking has initialised the table.
    /// </summary>
    private PerClassInfo _getPerClassInfo(VallaraBaseObject obj) {
      VallaraBaseObject.Factory factory = obj.GetFactory();
      PerClassInfo perObjInfo = (PerClassInfo)_perClassInfos[factory];
      if (perObjInfo == null) {
        perObjInfo = new PerClassInfo(factory);
        _perClassInfos[factory] = perObjInfo;
      }
      return perObjInfo;
    }

    /// <summary>
    /// Setting the modification stamp also marks the instance's replication state as extracted.
    /// </summary>
    private void _setModificationStamp(VallaraBaseObject obj, VallaraTimestamp stamp) {
      obj.ModificationTimestamp = stamp;
      obj.ReplicationState = VallaraBaseObject.STATE_EXTRACTED;
    }

    private void _setCreationStamp(VallaraBaseObject obj, VallaraTimestamp stamp) {
      obj.CreationTimestamp = stamp;
    }

    /// <summary>
    /// Counters for one factory, filled by the client-tracking methods and read by CommitHook.
    /// </summary>
    private sealed class PerClassInfo {
      internal VallaraBaseObject.Factory _clas;
      internal int _insertedCount = 0;
      internal int _updatedCount = 0;
      internal int _deletedCount = 0;

      internal PerClassInfo(VallaraBaseObject.Factory clas) {
        _clas = clas;
      }
    }
  }
}

/*
 * Keeps the in-memory instances of one class for a cache. Live instances are keyed by primary key
 * and held either strongly or through weak references, deleted instances sit in a separate table,
 * and there is one index map per unique index. CommitObjects is the main write path: it propagates
 * index changes, moves committed instances between the live and dead tables, advances the
 * transaction tick up through the parent maps, adjusts the cached row count and raises
 * ClassMapUpdated. With a distributed cache, each commit also publishes a DistributedInfo with the
 * latest tick and a DistributedVersionInfo describing the changes, and other processes replay that
 * chain in _patchFromDistributedCacheIfNeededEvenWhenLocked. Most mutators require the per-map
 * database lock, which CheckLockIsAcquired verifies only when synchronization verification is on.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Security.Permissions;
using System.Collections;
using System.Collections.Generic;
using Valdera.Kernel.Core;
using Valdera.Kernel;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta; 
using Valdera.Kernel.Meta.Marker;
using Valdera.Kernel.Meta.AppFabric;
using Valdera.Kernel.Diagnostics;

namespace Valdera.Kernel.Meta
{
	using DateTime = System.DateTime;
	///<summary>Contain all the <see cref="VallaraObject">VallaraObjects</see> from the same <see cref="VallaraClass">VallaraClass</see></summary>
	[DebuggerDisplay("{_labelForDebug}")]
	public sealed partial class VallaraClassMap : 
		VallaraObject,
		IComparable,
		IPrinoraAppFabricLockable,
		IPrinoraAppFabricDistributable
	{
		VallaraCache _cache;
		VallaraBaseObject.Factory _factory;
		/// <summary>
		/// Both tables share the cache's memory sync root; live entries hold whatever _newRef
		/// produced, while dead entries hold the instance itself.
		/// </summary>
		readonly VallaraHashtable _liveInstances, _deadInstances;
		/// <summary>
		/// When true, live entries are the instances themselves and are never collected; otherwise
		/// they are WeakReferences whose lost targets PurgeDeadReferences clears.
		/// </summary>
		bool _isStrong;
		public delegate void ClassMapUpdatedEventHandler(VallaraClassMap updatedClassMap);
		/// <summary>
		/// Backing delegate for ClassMapUpdated, invoked at the end of CommitObjects.
		/// </summary>
		ClassMapUpdatedEventHandler eh;
		public event ClassMapUpdatedEventHandler ClassMapUpdated {
			// Adds a handler without a lock: the combined delegate is published only if eh still
			// holds the value that was read, otherwise the loop rereads and retries, so concurrent
			// subscriptions are not lost.
			add {
				ClassMapUpdatedEventHandler oldeh;
				ClassMapUpdatedEventHandler neweh;
				do {
					oldeh = eh;
					neweh = (ClassMapUpdatedEventHandler)Delegate.Combine(oldeh,value);
				} while (Interlocked.CompareExchange<ClassMapUpdatedEventHandler>(ref eh,neweh,oldeh) != oldeh);
			}
			// Same compare-and-swap retry as add; removing a handler that was never added leaves
			// the delegate unchanged.
			remove {
				ClassMapUpdatedEventHandler oldeh;
				ClassMapUpdatedEventHandler neweh;
				do {
					oldeh = eh;
					neweh = (ClassMapUpdatedEventHandler)Delegate.Remove(oldeh,value);
				} while (Interlocked.CompareExchange<ClassMapUpdatedEventHandler>(ref eh,neweh,oldeh) != oldeh);
			}
		}

		/// <summary>
		/// Filled by _buildListOfPropertiesToDistribute: for the primary key and the unique form of
		/// each other index, the positions in _distributedProperties of that index's properties, in
		/// index order.
		/// </summary>
		Dictionary<VallaraIndex, int[]> _offsetsOfDistributedPropertiesByUniqueIndex = new Dictionary<VallaraIndex, int[]>();
		/// <summary>
		/// The deduplicated properties whose values every distributed InfoItem carries, in the same
		/// order as InfoItem.AllValues.
		/// </summary>
		VallaraProperty[] _distributedProperties;

		readonly VallaraHashtable _indexMaps;
		List<VallaraSequenceObject> _sequences = new List<VallaraSequenceObject>();
		VallaraClassChangeTracker _changeTracker;
		/// <summary>
		/// _transactionTick is the last commit tick this map reflects; _rowCountTick is the tick at
		/// which _rowCount was last known, and -1 means the count is unknown.
		/// </summary>
		long _firstTransactionTick, _transactionTick, _rowCountTick = -1;
		int _rowCount;
		VallaraLockManager.Lock _rootLock;
		VallaraLock _dbSyncRoot;
		readonly VallaraClassMap _parent;
		/// <summary>
		/// Set after the first BIG_QUERY warning, so CheckQueryThreshold logs at most once per map.
		/// </summary>
		bool _warnedAboutThreshold;
		/// <summary>
		/// Version token returned by the distributed driver for this map's DistributedInfo; null
		/// means it has not been read in this context yet, which makes _readDistributedInfo do a
		/// full first read.
		/// </summary>
		object _currentDistributedInfoVersion;
		/// <summary>
		/// Time of the last distributed read, used to skip rereads within the resynchronization
		/// period.
		/// </summary>
		DateTime _lastReadDistributedInfoDateTime;

		internal VallaraClassMap(VallaraCache cache,VallaraBaseObject.Factory factory)
		{
			// The per-map database lock gets lock level 1, and its name includes the cache and
			// class so locking-violation messages identify it.
			_dbSyncRoot = new VallaraLock(this,"ClassMap("+ cache.Name + "." + factory.Name+")");
			_dbSyncRoot.LockLevel = 1;
			_cache = cache;
			_factory = factory;
			_liveInstances = new VallaraHashtable(cache.MemorySyncRoot,false);
			_deadInstances = new VallaraHashtable(cache.MemorySyncRoot,false);
			_indexMaps = new VallaraHashtable(cache.MemorySyncRoot,false);
			// Classes whose factory is named VallaraSite or PfSite keep strong references, so
			// their cached instances are never collected.
			_isStrong = _factory.Name.Equals("VallaraSite") || _factory.Name.Equals("PfSite");
			VallaraBaseObject.Factory parentFactory = (VallaraBaseObject.Factory)_factory.ParentClass;
				if (parentFactory == null) {
					_parent = null;
				} else {
					// The parent class's map is fetched through the cache so invalidation can be
					// forwarded up the class hierarchy.
					_parent = _cache.GetClassMap(parentFactory,false,true);
				}
			// Starts at the cache's last commit tick; the first RowCount read still queries the
			// database because _rowCountTick starts at -1.
			_transactionTick = cache.LastCommitTick;
			if (Cache.UseDistributedCache) {
				// The offsets must exist before any commit builds InfoItems or any patch reads
				// them.
				_buildListOfPropertiesToDistribute();
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string _labelForDebug { get { return "ClassMap " + _factory.Name + "(tick = "+_transactionTick+")"; } }

		/// <summary>
		/// Invalidate all the instances of this class : loose all instances and start from scratch.  
		/// Should be called only by the cache when cache has no transaction in progress.
		/// </summary>
		public void InvalidateAll(long tick)
		{
			// Both tables are dropped and every index map is invalidated, so the next lookups
			// start from the database again.
			_deadInstances.Clear();
			_liveInstances.Clear();
			foreach (VallaraIndexMap map in _indexMaps.Values) {
				map.Invalidate();
			}
			_firstTransactionTick = tick;
			_transactionTick = tick;
			_rowCount = 0;
			// -1 marks the row count unknown, so RowCount requeries and _updateRowCount ignores
			// deltas until then.
			_rowCountTick = -1;
			_rootLock = null;
			// The parent map is cleared as well, recursively up to the root class, with the same
			// tick.
			if (_parent != null) _parent.InvalidateAll(tick);
			// With a change tracker present, every instance is recorded as changed at the new
			// tick.
			if (_changeTracker != null) _changeTracker.TrackAllInstances(_transactionTick);
		}
		internal long TransactionTick { get { return _transactionTick; } }

		///<summary>The <see cref="VallaraClass">VallaraClass</see> on which this instance was created</summary>
		///<remarks> Never <see langword="null"/></remarks>
		public VallaraBaseObject.Factory Factory { get { return _factory; } }
		internal VallaraCache Cache{ get { return _cache; } }
		///<summary>the number of instances of the class in the database</summary>
		public int RowCount {
			get {
				// An abstract class has no rows of its own; its count is the sum over its direct
				// subclasses, each resolved the same way, so subclasses with 3 and 4 rows give 7.
				if (_factory.IsAbstract) {
                    int n = 0;
					foreach (VallaraBaseObject.Factory subclass in _factory.Subclasses) n+= Cache.GetClassMap(subclass).RowCount;
					return n;
				} else {
					lock (this) {
						// Requeries only when the count was stamped at a tick other than the
						// current one; since the setter stamps with _transactionTick, a map with
						// no commit since the last query reuses the cached value.
						if (_rowCountTick != _transactionTick) RowCount = _cache.GetSelectCount(_factory,null);
						return _rowCount;
					}
				}
			}
			set {
				// Assigning stamps the value with the current tick, making it valid until the next
				// commit or invalidation.
				_rowCount = value;
				_rowCountTick = _transactionTick;
			}
		}
		/// <summary>
		/// Applies a commit's net creation count without a query: a count of 10 known at some tick
		/// plus a delta of 2 gives 12, stamped with the current tick.
		/// </summary>
		void _updateRowCount(int delta) {
			string message,detail;
			lock (this) {
				if (_rowCountTick == -1) {
					// already uknown => do not update
					return;
				}
				message = "Row count["+Factory.Name+"] was updated from "+_rowCount+" to ";
				detail = "ref tick : "+_rowCountTick+" -> ";
				_rowCount += delta;
				_rowCountTick = _transactionTick;
				message += _rowCount;
				detail += _rowCountTick+", delta = "+delta;
				VallaraLog.Info(VallaraLog.LogDomains.ClassMaps, "UPDATE_ROWCOUNT", message+", "+detail);
			}
		}
		/// <summary>
		/// Allocated lazily and only when asked; InvalidateAll drops it, so a later call creates a
		/// new one.
		/// </summary>
		internal VallaraLockManager.Lock GetRootLock(bool allocate) {
			if (_rootLock == null && allocate) _rootLock = new VallaraLockManager.Lock(this);
			return _rootLock;
		}
		internal void AddSequence(VallaraSequenceObject val) {
			_sequences.Add(val);
		}
		/// <summary>
		/// Get a <see cref="VallaraSequenceObject">VallaraSequence</see> that 's configured for this class, based on its name.
		/// </summary>
		/// <param name="name">The name of the sequence, as defined in the valdera.config file.</param>
		/// <returns>the sequence or null if none was found</returns>
		internal VallaraSequenceObject GetSequence(string name) {
			// Linear search by exact name; the first match wins when names repeat.
			foreach (VallaraSequenceObject o in _sequences) {
				if (o.Name == name) return o;
			}
			return null;
		}
		/// <summary>The sync root for database requests.</summary>
		internal VallaraLock DbSyncRoot { get { _cache.CheckLockIsNotAcquired(); return _dbSyncRoot; } }
		internal void CheckLockIsAcquired() {
			// Both checks do nothing unless synchronization verification is enabled in
			// configuration; they only test the state of _dbSyncRoot and never acquire it.
			if (!PrinoraCacheConfigContainer.VerifySynchronization) return;
			if (!_dbSyncRoot.IsAcquired) throw new VallaraException("Locking strategy violation : lock "+_dbSyncRoot.Name+" should be acquired !!!");
		}
		internal void CheckLockIsNotAcquired()
		{
			if (!PrinoraCacheConfigContainer.VerifySynchronization) return;
			if (_dbSyncRoot.IsAcquired) throw new VallaraException("Locking strategy violation : lock "+_dbSyncRoot.Name+" should **NOT** be acquired !!!");
		}
		#region IComparable Members
		public int CompareTo(Object obj)
		{
			// Compares the other map's factory name with this one's, so a sort orders maps by
			// descending name; a null or non-VallaraClassMap argument makes this map sort after
			// it.
			VallaraClassMap o = obj as VallaraClassMap;
			if (o == null) return 1;
			return o._factory.Name.CompareTo(_factory.Name);
		}
		#endregion
		/// <summary>
		/// Take a collection and flatten it, i.e. replace all existing instances in memory, and remove the deleted instances
		/// </summary>
		internal void Intern(VallaraCollection builder) {
			CheckLockIsAcquired();
			using (PrinoraContext context = PrinoraContext.FromScope(null)) {
				// The index advances only when an entry is kept; when InternInstance returns null,
				// the entry is removed and the same index then holds the next element.
				for (int i = 0; i < builder.Count; ) {
					VallaraBaseObject instance = (VallaraBaseObject)builder[i];
					// Each element is replaced by the instance its own context's InternInstance
					// returns for this map.
					instance = instance.BizlogContext.InternInstance(context,this);
					if (instance != null) {
						builder[i] = instance;
						i++;
					} else {
						builder.RemoveObjectAt(i);
					}
				}
			}
		}
		/// <summary>
		/// All the known (non-virtual) instances in the database.  Each time you execute this method, a new <see cref="PrinoraCollection">PrinoraCollection</see> is created.
		/// </summary>
		public VallaraCollection GetAllInstances() {
			// Abstract classes are rejected; the primary-key index map is looked up with an empty
			// key array.
			VallaraCore.Assert(!_factory.IsAbstract);
			VallaraIndexMap map = GetIndexMap(_factory.PrimaryKey);
			return map.BizlogLookupObjects(VallaraArray.Empty);
		}
		/// <summary>
		/// Turns a stored live-table entry back into an instance: strong maps store the instance,
		/// weak maps a WeakReference whose Target becomes null once collected, so callers must
		/// handle null.
		/// </summary>
		VallaraBaseObject _deref(object reference) {
			if (reference == null) return null;
            if (_isStrong) {
				return (VallaraBaseObject)reference;
			} else {
				WeakReference r = (WeakReference)reference;
				return (VallaraBaseObject)r.Target;
			}
		}
		object _newRef(VallaraBaseObject bizlogInstance) {
			if (_isStrong) return bizlogInstance;
			else return new WeakReference(bizlogInstance);
		}
		/// <summary>
		/// All the instances that are currently cached.
		/// </summary>
		public VallaraCollection CachedInstances { get {
			// Filled under the memory sync root, skipping collected weak entries, and frozen
			// before it is returned.
			VallaraCollection bag = _factory.NewSortedCollection();
			using (new PrinoraLocker(_cache.MemorySyncRoot, _cache.ShouldSetDistributedLock))
			foreach (object reference in _liveInstances.Values) {
				VallaraBaseObject o = _deref(reference);
				if (o != null) bag.Add(o);
			}
			return bag.Freeze();
		} }
		/// <summary>
		/// Counts table entries, including weak references that were collected but not yet purged,
		/// so it can exceed CachedInstances.Count.
		/// </summary>
		public int CachedInstanceCount { get { return _liveInstances.Count; } }
		/// <summary>
		/// Get an instance in this <see cref="VallaraClassMap">class map</see> by its primary key.  
		/// This method never queries the database.
		/// </summary>
		/// <param name="vals">The actual values.  Must follow the sort order as defined in the config file</param>
		/// <returns>An existing object or <see langword="null"/></returns>
		internal VallaraBaseObject BizlogGetObjectAtKey(object[] vals) {
			// A collected weak entry yields null, just like a missing key.
			object key = VallaraHashKey.Make(vals);
			return _deref(_liveInstances[key]);
		}
		public VallaraBaseObject BizlogGetDeletedObj(object key) {
			using (new PrinoraLocker(_cache.MemorySyncRoot, _cache.ShouldSetDistributedLock))
			return (VallaraBaseObject)_deadInstances[key];
		}
		/// <summary>
		/// Check for an instance in the deleted caches
		/// </summary>
		bool _isDead(VallaraBaseObject bizlogInstance)
		{
			// Dead entries are keyed by the instance's primary key and store the instance
			// directly.
			return null != _deadInstances[bizlogInstance.BizlogContext.PrimaryKey];
		}
		internal void AddInstance(VallaraBaseObject bizlogInstance) {
			CheckLockIsAcquired();
			using (PrinoraContext context = PrinoraContext.FromMainManager(bizlogInstance.MainManager)) {
				AddInstance(context,bizlogInstance);
			}
		}
		internal void AddInstance(PrinoraContext context, VallaraBaseObject bizlogInstance) {
			CheckLockIsAcquired();
			bizlogInstance.AssertBizlogLayer();
			object key = bizlogInstance.BizlogContext.GetPrimaryKey(context);
			// Deleted instances go to the dead table and others to the live table; the other table
			// is not touched here.
			if (bizlogInstance.ECommerceIsDeleted) {
				_deadInstances[key] = bizlogInstance;
			} else {
				_liveInstances[key] = _newRef(bizlogInstance);;
			}
		}
		public void TryRemoveObject(VallaraBaseObject bizlogInstance) {
			CheckLockIsAcquired();
			if (bizlogInstance != null) bizlogInstance.AssertBizlogLayer();
			// Only the live table is affected; any dead-table entry for this key stays.
			object key = _factory.PrimaryKey.GetObjectKey(bizlogInstance);
			_liveInstances.Remove(key);
		}
		internal void CommitObjects(PrinoraContext context, List<VallaraBaseObject> modifiedInstances,long tick) {
			CheckLockIsAcquired();
			// first : compute modified indices
			Dictionary<VallaraIndex, List<VallaraBaseObject>> indicesToBeUpdated = new Dictionary<VallaraIndex, List<VallaraBaseObject>>();
			Dictionary<object,VallaraBaseObject> newOrDeletedObjectsByKey = new Dictionary<object,VallaraBaseObject>();
			int objectCount = 0;
			foreach (VallaraBaseObject instance in modifiedInstances) {
				VallaraBaseObject bizlogInstance = instance;
				VallaraBaseObject.StateEnum state = bizlogInstance.BizlogContext.TransactionState;
				if (state == VallaraBaseObject.StateEnum.Forgotten || state == VallaraBaseObject.StateEnum.Inserted) {
						// IGNORE
				} else if (bizlogInstance.BizlogContext.CachedIndexValues.Count > 0) {
					foreach (VallaraIndex index in bizlogInstance.BizlogContext.CachedIndexValues.Keys) {
						List<VallaraBaseObject> indexInstances;
						if (!indicesToBeUpdated.TryGetValue(index,out indexInstances)) {
							indexInstances = new List<VallaraBaseObject>();
							indicesToBeUpdated[index] = indexInstances;
						}
						indexInstances.Add(bizlogInstance);
					}
				}
			}
			if (indicesToBeUpdated.Count > 0) {
				foreach (KeyValuePair<VallaraIndex,List<VallaraBaseObject>> pair in indicesToBeUpdated) {
					// GetIndexMap creates the map if it does not exist yet before the modified
					// instances are propagated.
					VallaraIndexMap map = GetIndexMap(pair.Key);
					map.PropagateModifiedIndex(pair.Value);
				}
			}
			DistributedVersionInfo versionInfo = null;
			// The version info spans from this map's current tick to the commit tick, so readers
			// can chain versions by following FromTick.
			if (Cache.UseDistributedCache) {
				versionInfo = new DistributedVersionInfo();
				versionInfo.SetClassMap(this);
				versionInfo.FromTick = TransactionTick;
				versionInfo.ToTick = tick;
			}
			// Net number of rows added: +1 for each inserted or created instance and -1 for each
			// deletion, later passed to _updateRowCount.
			int creations = 0;
			foreach (VallaraBaseObject instance in modifiedInstances) {
				VallaraBaseObject bizlogInstance = instance;
				VallaraBaseObject.StateEnum state = bizlogInstance.BizlogContext.TransactionState;
				if (state == VallaraBaseObject.StateEnum.Forgotten) {
						// IGNORE
				} else if (state == VallaraBaseObject.StateEnum.Cached) {
					// A Cached state in the modified list aborts the commit at this instance.
					throw new VallaraException("A cached object cannot be committed.");
				} else if (state == VallaraBaseObject.StateEnum.Inserted || state == VallaraBaseObject.StateEnum.Created) {
					creations++;
					// A created instance may be a clone; the instance it was cloned from, or else
					// the instance itself, is what gets recorded and cached.
					VallaraBaseObject boClonedFrom = bizlogInstance.BizlogContext.ClonedFrom;
					if (boClonedFrom == null) boClonedFrom = bizlogInstance;
					if (Cache.UseDistributedCache) {
						versionInfo.Items.Add(new DistributedVersionInfo.InfoItem(context,versionInfo,boClonedFrom,DistributedVersionInfo.InfoItem.ModificationTypeEnum.Creation,null));
					}
					bizlogInstance = boClonedFrom;
				} else if (state == VallaraBaseObject.StateEnum.Deleted) {
					creations--;
					bizlogInstance = instance;
					if (Cache.UseDistributedCache) {
						versionInfo.Items.Add(new DistributedVersionInfo.InfoItem(context,versionInfo,bizlogInstance,DistributedVersionInfo.InfoItem.ModificationTypeEnum.Deletion,null));
					}
				} else if (state == VallaraBaseObject.StateEnum.Updated) {
					bizlogInstance = instance;
					if (Cache.UseDistributedCache) {
						BitArray modifiedPropertyIndices = bizlogInstance.BizlogContext.GetModifiedPropertiesIndices(context.Scope,null);
						versionInfo.Items.Add(new DistributedVersionInfo.InfoItem(context,versionInfo,bizlogInstance,DistributedVersionInfo.InfoItem.ModificationTypeEnum.Update,modifiedPropertyIndices));
					}
				} else {
					// Any other state is left out of caching and out of the change notifications.
					continue;
				}
				// then : update status and communicate to my map for admin caching
				VallaraBaseObject.BizlogContextClass bizlogContext = bizlogInstance.BizlogContext;
				object key = _factory.PrimaryKey.GetObjectKey(bizlogInstance);
				// The change tracker records the key's hash with the commit tick.
				if (_changeTracker != null) _changeTracker.Track(key.GetHashCode(),tick);
				// The master is the instance currently cached for this key, provided its reference
				// is still alive.
				VallaraBaseObject bizlogMasterInstance = _deref(_liveInstances[key]);
				if (bizlogContext.TransactionState != VallaraBaseObject.StateEnum.Deleted) {
					// A non-deleted transaction state with ECommerceIsDeleted set means an update
					// marked the object deleted: the cached master, if any, takes the new values
					// and then moves from the live table to the dead table.
					if (bizlogInstance.ECommerceIsDeleted) {
						// UPDATED > DELETED
						if (bizlogMasterInstance != null) {
							bizlogMasterInstance.BizlogContext.UpdateFrom(bizlogInstance,tick);
							bizlogInstance = bizlogMasterInstance;
						}
						_deadInstances[key] = bizlogInstance;
						_liveInstances.Remove(key);
						newOrDeletedObjectsByKey[key] = bizlogInstance;
						objectCount++;
					} else {
						_deadInstances.Remove(key);
						// With no cached master, the committed instance itself becomes the cached
						// one after PrepareForCache; otherwise the master is updated in place, so
						// existing references see the new values.
						if (bizlogMasterInstance == null) {
                            bizlogContext.PrepareForCache(tick);
							_liveInstances[key] = _newRef(bizlogInstance);
							newOrDeletedObjectsByKey[key] = bizlogInstance;
						} else {
							bizlogMasterInstance.BizlogContext.UpdateFrom(bizlogInstance,tick);
							newOrDeletedObjectsByKey[key] = bizlogMasterInstance;
						}
					}
				} else {
					// OBJECT WAS DELETED
					_deadInstances.Remove(key);
					if (bizlogMasterInstance == null) {
						// The instance was loaded and dirty but not be present in the memory cache
						bizlogMasterInstance = bizlogContext.CurrentInCache;
					}
					// The master is updated, forced into the Deleted state and removed from the
					// live table; if no master is found, the committed instance itself is reported
					// as deleted.
					if (bizlogMasterInstance != null) {
						// DELETED
						_liveInstances.Remove(key);
						bizlogMasterInstance.BizlogContext.UpdateFrom(bizlogInstance,tick);
						bizlogMasterInstance.BizlogContext.TransactionState = VallaraBaseObject.StateEnum.Deleted;
						bizlogInstance = bizlogMasterInstance;
					}
					newOrDeletedObjectsByKey[key] = bizlogInstance;
					objectCount++;
				}
			}
			// Ticks are advanced on this map and its ancestors before the row count is adjusted,
			// so _updateRowCount stamps the count with the commit tick.
			_unsyncFinishCommit(tick);
			_updateRowCount(creations);
			if (Cache.UseDistributedCache) {
				// The DistributedInfo is built after the tick update, so it publishes the commit
				// tick as the latest version, and the version info for that tick is written
				// alongside it.
				_writeDistributedInfo(new DistributedInfo(this));
				_writeDistributedVersionInfo(versionInfo);
			}
			foreach (VallaraIndexMap map in _indexMaps.Values) {
				// Every index map receives the same set; objectCount counts only deletions,
				// including updates that turned into deletions, not additions or in-place updates.
				map.SetNewOrDeletedObjects(newOrDeletedObjectsByKey.Values, objectCount);
			}
			// Handlers run synchronously on the committing thread, after all tables are updated.
			if (eh != null) eh(this);
		}
		/// <summary>
		/// Runs without taking any locks; it recurses up the class hierarchy, so each ancestor's
		/// index maps are checked and its tick is set to the commit tick.
		/// </summary>
		void _unsyncFinishCommit(long tick) {
			foreach (VallaraIndexMap map in _indexMaps.Values) {
				map.InvalidateIfNeeded();
			}
			_transactionTick = tick;
			VallaraBaseObject.Factory parent = _factory.ParentClass as VallaraBaseObject.Factory;
			if (parent != null) {
				Cache.GetClassMap(parent)._unsyncFinishCommit(tick);
			}
		}
		internal bool IsDead(VallaraBaseObject bizlogInstance)
		{
			return _isDead(bizlogInstance);
		}
		internal VallaraIndexMap GetIndexMap(VallaraIndex index) {
			return GetIndexMap(index,true);
		}
		internal VallaraIndexMap GetIndexMap(VallaraIndex index,bool bforceCreate)
		{
			// Maps are stored under the unique form of the index, so an index and its unique form
			// share one map, which is built with the index that was passed in.
			VallaraIndex uniqueIndex = index.MakeUnique();
			using (PrinoraLocker syncLocker = new PrinoraLocker(_cache.MemorySyncRoot, false)) {
				VallaraIndexMap o = (VallaraIndexMap)_indexMaps[uniqueIndex];
				if (o == null && bforceCreate) {
					if (Cache.UseDistributedCache) {
						// Rechecks under the distributed lock because another caller may have
						// created the map between the first lookup and acquiring that lock.
						using (System.IDisposable distLocker = syncLocker.CreateDistributedLocker(false)) {
							o = (VallaraIndexMap)_indexMaps[uniqueIndex];
							if (o == null) o = _syncCreateNewIndexMap(index,uniqueIndex);
						}
					} else o = _syncCreateNewIndexMap(index,uniqueIndex);
				}
				return o;
			}
		}
		VallaraIndexMap _syncCreateNewIndexMap(VallaraIndex index,VallaraIndex uniqueIndex) {
			VallaraIndexMap map = new VallaraIndexMap(this,index);
			_indexMaps[uniqueIndex] = map;
			return map;
		}
		internal void CheckQueryThreshold() {
			// Warns only when a positive threshold is configured and the row count exceeds it;
			// reading RowCount may query the database.
			if (!_warnedAboutThreshold
				&& PrinoraCacheConfigContainer.QueryWarningThreshold > 0 && RowCount > PrinoraCacheConfigContainer.QueryWarningThreshold
				) {
				VallaraLog.Warning("BIG_QUERY","query all instances on "+_factory.Name+": RowCount="+RowCount);
				_warnedAboutThreshold = true;
			}
		}
		internal int PurgeDeadReferences() {
            // Strong maps never lose targets, so there is nothing to purge.
            if (_isStrong) return 0;
			// Keys of collected entries are gathered first and removed only after the enumeration
			// ends, so the table is not changed during the scan.
			VallaraArrayList deadReferences = new VallaraArrayList();
			IDictionaryEnumerator iter = _liveInstances.GetEnumerator();
			while (iter.MoveNext()) {
				if (_deref(iter.Value) == null) deadReferences.Add(iter.Key);
			}
			for (int i = 0; i < deadReferences.Count; i++) _liveInstances.Remove(deadReferences[i]);
			foreach (VallaraIndexMap map in _indexMaps.Values) {
				map.PurgeDeadReferences();
			}
			// Returns only the number of live-table entries removed; purges inside the index maps
			// are not counted.
			return deadReferences.Count;
		}
		internal void InitializeChangeTracker()
		{
			// May be called only once per map, and abstract classes get no tracker.
			VallaraCore.Assert(_changeTracker == null);
			if (_factory.IsAbstract) return;
			// Table size follows the row count scaled by the fill-factor percentage, at least 1
			// and at most ChangeTrackerLimit: 5000 rows at a factor of 50 give 2500, cut down to
			// the limit if the limit is lower.
			int rowCount = RowCount, hashSize = Math.Max(1,rowCount * PrinoraCacheConfigContainer.ChangeTrackerFillFactor / 100);
			hashSize = Math.Min(hashSize,PrinoraCacheConfigContainer.ChangeTrackerLimit);
			_changeTracker = new VallaraClassChangeTracker(this,hashSize);
		}

		#region Distributed cache part 

		void _buildListOfPropertiesToDistribute()
		{
			List<VallaraProperty> propertiesToDistribute = new List<VallaraProperty>();
			
			List<VallaraIndex> indices = new List<VallaraIndex>();
			// The primary key comes first, so its properties take the first offsets.
			indices.Add(Factory.PrimaryKey);
			
			foreach (VallaraIndex index in Factory.Indices) {
				VallaraIndex i = index;
				if (i.IsPrimaryKey) continue;
				// Other indices are registered under their unique form, which is the key later
				// lookups through GetValuesFromDistributedInfoItem are made with.
				indices.Add(i.MakeUnique());
			}

			foreach (VallaraIndex index in indices) {
				VallaraIndex i = index;
				List<int> offsets = new List<int>();

				foreach (VallaraProperty property in i.Properties) {
					// Each property is kept once: with a primary key on (Id) and an index on
					// (Code, Id), the list is [Id, Code], the key gets offsets [0] and the index
					// gets [1, 0].
					int offset = propertiesToDistribute.IndexOf(property);
					if (offset < 0) {
						propertiesToDistribute.Add(property);
						offset = propertiesToDistribute.Count - 1;
					}
					offsets.Add(offset);
				}
				
				_offsetsOfDistributedPropertiesByUniqueIndex[i] = offsets.ToArray();
			}

			_distributedProperties = propertiesToDistribute.ToArray();
		}

		internal object[] GetValuesFromDistributedInfoItem(DistributedVersionInfo.InfoItem infoItem, VallaraIndex uniqueIndex)
		{
			// Throws if the index was not registered by _buildListOfPropertiesToDistribute; values
			// come back in the index's property order.
			int[] offsets = _offsetsOfDistributedPropertiesByUniqueIndex[uniqueIndex];
			object[] values = new object[offsets.Length];
			for (int iOffset = 0; iOffset < offsets.Length; iOffset++)
				values[iOffset] = infoItem.AllValues[offsets[iOffset]];
			return values;
		}

		public static string[] BuildDataCacheTags(string factoryName)
		{
			// The same tag format is used when version infos are written in
			// _writeDistributedVersionInfo.
			return new string[] { "F:" + factoryName };
		}

		internal string DistributedKey
		{
			// Key of this map's DistributedInfo; version infos append /tick to it, and their item
			// fragments append a further /fragment.
			get { return Cache.Name + "/" + Factory.Name; }
		}
		
		internal string DistributedRegionName
		{
			get { return PrinoraAppFabricHelper.Driver.GetRegionName(Cache, PrinoraAppFabricObjectTypeEnum.ClassMap); }
		}
		
		internal bool ShouldBeDistributed
		{
			get {
				return true;
			}
		}

		internal void ResetDistributedInfos()
		{
			_currentDistributedInfoVersion = null;
			VallaraLog.Info(VallaraLog.LogDomains.DistributedCache, "RESET", "DistributedInfo of classmap '" + _factory.Name + "' has been reset");
		}

		void _writeDistributedInfo(DistributedInfo info)
		{
			// Keeps the version token the driver returns, so the next GetIfNewer compares against
			// this write.
			_currentDistributedInfoVersion = PrinoraAppFabricHelper.Driver.Put(
				PrinoraAppFabricHelper.Driver.GetRegionName(Cache, PrinoraAppFabricObjectTypeEnum.ClassMap),
				DistributedKey, info, "VallaraClassMap._writeDistributedInfo(" + info.TransactionTick + ")"
			);
		}

		DistributedInfo _readDistributedInfo(bool forceResynchronization,bool skipTimestampsVerification)
		{
			// The first read in a context always fetches; later reads are skipped within the
			// resynchronization period unless forced, and otherwise fetch only when newer than the
			// stored version token.
			if (_currentDistributedInfoVersion == null) {
				// First read on this classmap in the current context
				DistributedInfo result = PrinoraAppFabricHelper.Driver.Get<DistributedInfo>(
					PrinoraAppFabricHelper.Driver.GetRegionName(Cache, PrinoraAppFabricObjectTypeEnum.ClassMap),
					DistributedKey,	out _currentDistributedInfoVersion, "VallaraClassMap._readDistributedInfo (first sync)"
				);
				if (result == null) {
					// This is a new synchronized zone on appfabric => write the information
					result = new DistributedInfo(this);
					_writeDistributedInfo(result);

					// A first version info covering ticks 0 up to the current tick is written with
					// it, so a reader starting at any earlier tick finds a chain that ends here.
					DistributedVersionInfo versionInfo = new DistributedVersionInfo();
					versionInfo.SetClassMap(this);
					versionInfo.FromTick = 0;
					versionInfo.ToTick = TransactionTick;
					_writeDistributedVersionInfo(versionInfo);
				}
				_lastReadDistributedInfoDateTime = DateTime.UtcNow;
				return result;
			} else {
				if (! forceResynchronization) {
					if (!skipTimestampsVerification) {
						if (_wasRecentlySynchronizedWithDistributedCache()) {
							// Within the period the local tick is returned, so the caller sees
							// nothing to patch.
							return new DistributedInfo(this);
						}
					}
				}
				_lastReadDistributedInfoDateTime = DateTime.UtcNow;
				DistributedInfo result = PrinoraAppFabricHelper.Driver.GetIfNewer<DistributedInfo>(
					PrinoraAppFabricHelper.Driver.GetRegionName(Cache, PrinoraAppFabricObjectTypeEnum.ClassMap),
					DistributedKey,
					ref _currentDistributedInfoVersion,  					
					"VallaraClassMap._readDistributedInfo(check if newer, force = " + forceResynchronization + ")"
				);
				if (result == null) {
					// already up to date
					result = new DistributedInfo(this);
				}
				return result;
			}
		}

		internal string GetDistributedKeyForVersionInfo(long toTick) {
			// For example, tick 42 appended to a map key C/Item gives C/Item/42.
			return DistributedKey + "/" + toTick;
		}

		void _writeDistributedVersionInfo(DistributedVersionInfo versionInfo)
		{
			PrinoraAppFabricHelper.Driver.Put(
				PrinoraAppFabricHelper.Driver.GetRegionName(Cache, PrinoraAppFabricObjectTypeEnum.ClassMapTickVersion),
				GetDistributedKeyForVersionInfo(versionInfo.ToTick), versionInfo,
				new TimeSpan(0,0,0,0,PrinoraAppFabricHelper.Driver.VersionInfosTimeToLiveInMillis),
				new string[] { "F:" + Factory.Name },
				"VallaraClassMap._writeDistributedVersionInfo(" + versionInfo.ToString() + ")"
			);
			// The items go to separate fragment keys, because the version info's own serialization
			// carries only its two ticks.
			versionInfo.WriteItems();
		}
		
		internal DistributedVersionInfo ReadDistributedVersionInfo(long tick)
		{
			string versionInfoKey = GetDistributedKeyForVersionInfo(tick);
			object objVersion;
			DistributedVersionInfo versionInfo = PrinoraAppFabricHelper.Driver.Get<DistributedVersionInfo>(
				PrinoraAppFabricHelper.Driver.GetRegionName(Cache, PrinoraAppFabricObjectTypeEnum.ClassMapTickVersion),
				versionInfoKey, out objVersion, "VallaraClassMap.ReadDistributedVersionInfo (" + tick + ")"
			);
			// A freshly read version info has no class map and no items; the class map is attached
			// here, and LoadItems fetches the items later.
			if (versionInfo != null) versionInfo.SetClassMap(this);
			return versionInfo;
		}

		internal void PatchFromDistributedCacheIfNeeded(bool forceResynchronization)
		{
			// cf. bzReadCachedItemFromDistributedStore, could benefit from merging 
			if (_dbSyncRoot.IsAcquired) return; // We'll sync when we're outside exclusivelock
			// **PERF** Try to skip DistributedCache Readonly case:
			if (!forceResynchronization && _wasRecentlySynchronizedWithDistributedCache()) {
				return;
			}
			// Takes the map's database lock; timestamp verification is skipped inside because it
			// was already done just above, unless the call was forced.
			using (new PrinoraLocker(DbSyncRoot, true)) {
				_patchFromDistributedCacheIfNeededEvenWhenLocked(forceResynchronization, true);
			}
		}

		bool _wasRecentlySynchronizedWithDistributedCache()
		{
			// Compares the UTC time since the last distributed read with the driver's
			// resynchronization period; before any read, the stored time is DateTime's default, so
			// the result is false.
			double elapsedTimeInMillis = (DateTime.UtcNow - _lastReadDistributedInfoDateTime).TotalMilliseconds;
			return elapsedTimeInMillis < PrinoraAppFabricHelper.Driver.ClassMapResynchronizationPeriodInMillis;
		}

		internal void PatchFromDistributedCacheIfNeededEvenWhenLocked(bool forceResynchronization)
		{
			// For callers already holding the lock: timestamp verification stays on, so a recent
			// read can skip the fetch.
			_patchFromDistributedCacheIfNeededEvenWhenLocked(forceResynchronization, false);
		}

		void _patchFromDistributedCacheIfNeededEvenWhenLocked(bool forceResynchronization, bool skipTimestampsVerification)
		{
			CheckLockIsAcquired();
			DistributedInfo newInfo = _readDistributedInfo(forceResynchronization, skipTimestampsVerification);
			// Equal ticks mean no other process has committed since this map was last brought up
			// to date.
			if (newInfo.TransactionTick == _transactionTick) return; // no need to resynchronize
			long unavailableVersion;
			// Collects the version chain from the remote tick back to the local one.
			List<VallaraClassMap.DistributedVersionInfo> versionInfos = ReadDistributedInfos(_transactionTick, newInfo.TransactionTick, out unavailableVersion);
			if (unavailableVersion != -1) {
				// Pb : a version info was missing, so invalidate the cache in this context
				InvalidateAll(newInfo.TransactionTick);
				VallaraLog.Info(
					VallaraLog.LogDomains.ClassMaps,
					"DISTRIBUTED_PATCH",
					"Classmap " + Factory.Name + " has been invalidated (version " + unavailableVersion + " was missing)"
				);
				return;
			}
			// Remove obsolete instances from the memory cache
			foreach (VallaraClassMap.DistributedVersionInfo versionInfo in versionInfos) {
				// Items of every version are loaded before any is applied, so a missing fragment
				// invalidates the map instead of leaving it partly patched.
				if (!versionInfo.LoadItems()) {
					// The items for the current version were missing => invalidate all
					InvalidateAll(newInfo.TransactionTick);
					VallaraLog.Info(
						VallaraLog.LogDomains.ClassMaps,
						"DISTRIBUTED_PATCH",
						"Classmap " + Factory.Name + " has been invalidated (items for " + versionInfo.ToString() + " were missing)"
					);
					return;
				}
			}
			PrinoraDateTimeStack dts = new PrinoraDateTimeStack();
			List<object> removedInstances = new List<object>();
			// Each index map applies the versions and reports the instances or markers it dropped;
			// the marker's local key, or else the instance's primary key, is then removed from the
			// live table.
			foreach (VallaraIndexMap map in _indexMaps.Values) map.ApplyVersionInfos(versionInfos, dts, removedInstances);
			foreach (object instance in removedInstances) {
				object key;
				PrinoraMarker marker = instance as PrinoraMarker;
				if (marker != null) {
					key = marker.LocalKey;
				} else {
					key = _factory.PrimaryKey.GetObjectKey((VallaraBaseObject)instance);
				}
				// Remove the obsolete instance from the memory cache if present, keep cache consistent
				_liveInstances.Remove(key);
			}
			dts.AddStep();
			VallaraLog.Info(
				VallaraLog.LogDomains.ClassMaps,
				"DISTRIBUTED_PATCH",
				"Classmap " + Factory.Name + " has been patched (" + _transactionTick + " -> " + newInfo.TransactionTick + "), duration = " + dts.WholeDurationInMillis + " ms, cache = " + Cache.LastCommitTick
			);
			// Both ticks jump to the remote tick, and the row count is marked unknown because the
			// applied changes carry no count.
			_firstTransactionTick = newInfo.TransactionTick;
			_transactionTick = newInfo.TransactionTick;
			VallaraLog.Info(
				VallaraLog.LogDomains.ClassMaps,
				"DISTRIBUTED_PATCH", 
				"RowCount(" + Factory.Name + ") has been invalidated, tick = " + _transactionTick
			);
			_rowCountTick = -1; // => row count will be invalidated
		}

		internal List<DistributedVersionInfo> ReadDistributedInfos(long fromTick, long toTick, out long unavailableVersionTick)
		{
			List<DistributedVersionInfo> result = new List<DistributedVersionInfo>();
			long previousTick = toTick;
			// Walks backwards: with a local tick of 100 and a remote tick of 130, where version
			// 130 spans from 120 and version 120 from 100, two versions are returned, newest
			// first; any missing tick stops the walk and returns null.
			while (previousTick > fromTick) {
				DistributedVersionInfo versionInfo = ReadDistributedVersionInfo(previousTick);
				if (versionInfo == null) {
					// Pb!
					unavailableVersionTick = previousTick;
					return null;
				}
				result.Add(versionInfo);
				previousTick = versionInfo.FromTick;
			}
			unavailableVersionTick = -1;
			return result;
		}
		#region Implementation of IPrinoraAppFabricDistributable and IPrinoraAppFabricLockable
		/// <summary>
		/// These explicit interface members forward to the internal properties and to the cache's
		/// settings.
		/// </summary>
		string IPrinoraAppFabricDistributable.DistributedKey
		{
			get { return DistributedKey; }
		}
		
		string IPrinoraAppFabricDistributable.DistributedRegionName
		{
			get { return DistributedRegionName; }
		}

		bool IPrinoraAppFabricDistributable.ShouldBeDistributed
		{
			get { return ShouldBeDistributed; }
		}

		string IPrinoraAppFabricLockable.LockCacheName
		{
			get { return Cache.Name; }
		}

		string IPrinoraAppFabricLockable.LockDistributedKey
		{
			get { return DistributedKey; }
		}

		bool IPrinoraAppFabricLockable.UseDistributedCache
		{
			get { return Cache.UseDistributedCache; }
		}

		bool IPrinoraAppFabricLockable.ShouldSetDistributedLock
		{
			get { return Cache.ShouldSetDistributedLock; }
		}

		/// <summary>
		/// No action is taken when the distributed lock is acquired.
		/// </summary>
		void IPrinoraAppFabricLockable.OnDistributedLockAcquired()
		{
		}
		#endregion // Implementation of IPrinoraAppFabricDistributable and IPrinoraAppFabricLockable
		#endregion Distributed cache part 

		#region Statistics
		internal void ResetStats()
		{
			foreach (VallaraIndexMap map in _indexMaps.Values)
			{
				map.ResetStats();
			}
		}
		#endregion // Statistics
	}

}

/*
 * This is the central object of the persistence layer. It binds one world (data model) to a
 * database connection, keeps one class map of cached instances per factory name, and answers
 * queries from those maps or from SQL. Initialization runs upgrade scripts and creates missing
 * tables and columns, then builds the information, sequence, export and diagnostics managers; a
 * failure is stored and rethrown on later use. Commit ticks and a session id version the cache.
 * Invalidation locks every class map's DbSyncRoot in turn, invalidates them under one new tick and
 * releases memory. A static registry of weak references lets a purger thread and configured
 * invalidation-strategy threads walk all live caches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Diagnostics.MonitorService;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.IO;
using Valdera.Kernel.Meta.AppFabric;
using Valdera.Kernel.Meta.Information;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Sql.MonitorService;

namespace Valdera.Kernel.Meta
{
	using DateTime = System.DateTime;

	[DebuggerDisplay("Cache {DisplayString}")]
	public partial class VallaraCache : VallaraObject, IVallaraRemotingResolver,
		IVallaraDomainParameterValueManager, IPrinoraAppFabricLockable,
        IPrinoraAppFabricDistributable
	{
		#region Totals

        /// <summary>
        /// Serializes updates to the three static collection counters (load, reload, cache hit).
        /// </summary>
        private static readonly VallaraLock _totalsSyncRoot = new VallaraLock();

		/// <summary>
		/// Process-wide registry. Each cache is stored twice, under its Id and under its Name, as a
		/// WeakReference, so the registry alone does not keep a cache alive.
		/// </summary>
		private static readonly VallaraHashtable _cachesById = new VallaraHashtable();

		#region Class DomainParametersTable

		/// <summary>
		/// Maps a domain parameter name to an integer value; through GetDomainParameterValue a name
		/// that was never set reads as 0.
		/// </summary>
		public class DomainParametersTable : Dictionary<string, int> 
		{
			#region Constructors

			public DomainParametersTable() 
			{
			}

			#endregion
		}

		#endregion

        #region Class DistributedInfo

        /// <summary>
        /// Snapshot kept in the distributed store under this cache's key; the last commit tick is
        /// the only value it carries.
        /// </summary>
        [Serializable]
        public class DistributedInfo : IPrinoraAppFabricSerializationInfo
        {
            #region Constructors

            /// <summary>
            /// Built from the cache's local tick, so a fresh instance stands for the local view
            /// whenever the store has nothing newer.
            /// </summary>
            internal DistributedInfo(VallaraCache cache)
            {
                LastCommitTick = cache._lastCommitTick;
            }

            #endregion Constructors

            #region Properties

            public long LastCommitTick;

            #endregion Properties
        }

        #endregion

        #endregion
		#region Database configuration

		#region Properties

		/// <summary>
		/// All connection settings are static and forwarded to PrinoraCacheConfigContainer, so
		/// every cache in the process shares them; only the dialect can be set here.
		/// </summary>
		public static string DatabaseDialect
		{
			get { return PrinoraCacheConfigContainer.DatabaseDialect; }
			set { PrinoraCacheConfigContainer.DatabaseDialect = value; }
		}

		public static string DatabaseUrl
		{
			get { return PrinoraCacheConfigContainer.DatabaseUrl; }
		}

		public static string DatabaseLogin
		{
			get { return PrinoraCacheConfigContainer.DatabaseLogin; }
		}

		public static string DatabasePassword
		{
			get { return PrinoraCacheConfigContainer.DatabasePassword; }
		}

		public static string DatabaseSchema
		{
			get { return PrinoraCacheConfigContainer.DatabaseSchema; }
		}

		#endregion Properties

		#endregion
		#region Custom data columns

		#region Variables

		/// <summary>
		/// Maps a table name to its list of custom column descriptors; created in the constructor
		/// and bound to the memory lock.
		/// </summary>
		private readonly VallaraHashtable _customDataColumnsDescriptors;

		#endregion Variables

		#region Methods

		/// <summary>
		/// Returns the stored list itself, or null when no descriptor was ever added for the table.
		/// </summary>
		public VallaraArrayList GetColumnDescriptors(string tableName)
		{
			using (new PrinoraLocker(MemorySyncRoot, false))
			{
				if (!_customDataColumnsDescriptors.ContainsKey(tableName)) return null;
				return (VallaraArrayList)_customDataColumnsDescriptors[tableName];
			}
		}

		/// <summary>
		/// Appends to the table's list and creates the list on first use. Nothing checks for
		/// duplicates, so adding the same descriptor twice stores it twice.
		/// </summary>
		public void AddColumnDescriptors(VallaraColumnDescriptor columnDescriptor)
		{
			using (new PrinoraLocker(MemorySyncRoot, false))
			{
				VallaraArrayList descriptors = null;
				if (_customDataColumnsDescriptors.ContainsKey(columnDescriptor.TableName))
					descriptors = (VallaraArrayList)_customDataColumnsDescriptors[columnDescriptor.TableName];

				if (descriptors == null) descriptors = new VallaraArrayList();

				descriptors.Add(columnDescriptor);
				_customDataColumnsDescriptors[columnDescriptor.TableName] = descriptors;
			}
		}

		#endregion Methods

		#endregion
		#region Connection data

		#region Properties

        private PrinoraSqlConnectionInfo _connectionInfo;

        /// <summary>
        /// Set in the constructor to VallaraSqlConnectionPool.Instance, so all caches share one
        /// pool and pass their own connection info on each allocation.
        /// </summary>
        private readonly VallaraSqlConnectionPool _pool;

        /// <summary>
        /// Returns the current connection information.
        /// This object contains the connection parameters (database url, login, pwd and schema name ...) to the database.
        /// </summary>
        /// <returns></returns>
        public PrinoraSqlConnectionInfo ConnectionInfo
        {
            get { return _connectionInfo; }
            internal set { _connectionInfo = value; }
        }



		#endregion Properties

		#region Methods

		#region AllocDbConnection

		/// <summary>
		/// The caller owns the returned connection and must dispose it; every use in this class
		/// does so in a using block.
		/// </summary>
		public VallaraSqlConnection AllocDbConnection()
		{
			return _pool.AllocDbConnection(ConnectionInfo);
		}

		#endregion

		#endregion

		#endregion
		#region World

		#region Properties

        private VallaraBaseWorld _world;

        /// <summary>
        /// Returns the world configured for this instance.
        /// The world contains the complete datamodel used in Bizlog, comprising tables and classes refers to World item in the MSDN documentation
        /// </summary>
        public VallaraBaseWorld World
        {
            get { return _world; }
            set { _world = value; }
        }

		#endregion Properties

		#region Methods

		/// <summary>
		/// The diagnostics manager is optional; it is created for the main manager only when the
		/// world defines a factory for it.
		/// </summary>
		private void _createDiagnosticManager(PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate offLineCommandsLauncher,
											PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate onLineCommandsLauncher)
		{
			if (_world.PrinoraDiagnosticsManagerFactory == null) return;

			_diagnosticManager = (PrinoraDiagnosticsManager)_world.PrinoraDiagnosticsManagerFactory.NewInstance(MainManager);
		}
		#endregion

		#endregion
		#region Read Only

		#region Properties

        private bool _isReadOnly;
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set { _isReadOnly = value; }
        }

		#endregion Properties

		#endregion
		#region Design Mode

		#region Properties

        private bool _isDesignMode;
        public bool IsDesignMode
        {
            get { return _isDesignMode; }
            set { _isDesignMode = value; }
        }

		#endregion Properties

		#endregion
		#region LockManager

		#region Variables

        private VallaraLockManager _lockManager;

		#endregion Variables

		#region Properties

        /// <summary>
        /// Created lazily under the memory lock on first access. Returns null whenever the world
        /// has UseLockManager off, even if a manager was created earlier.
        /// </summary>
        public VallaraLockManager LockManager
        {
            get
            {
                using (new PrinoraLocker(MemorySyncRoot))
                {
                    if (!_world.UseLockManager) return null;

                    if (_lockManager == null) _lockManager = new VallaraLockManager(this);
                    return _lockManager;
                }
            }
        }

		#endregion Properties

		#endregion

		#region Root object

		#region Variables

        /// <summary>
        /// Set either by the main-manager constructor or lazily by the RootObject getter.
        /// </summary>
        private PrinoraBaseMainManager _rootObject;

		#endregion Variables

		#region Properties

        /// <summary>
        /// This method returns the root object for this instance.<br/>
        /// In the context of Bizlog, one and only one instance is possible for any class, the role of this object is to provide access to each instance.
        /// </summary>
        public PrinoraBaseMainManager RootObject
        {
            get
            {
                // A stored initialization failure is rethrown on every access, so a cache whose
                // table initialization failed never hands out its root.
                if (_fatalException != null)
                {
                    throw _fatalException;
                }

                // Lazy creation: instantiate the world's root factory, bind it to this cache,
                // initialize it as main manager and register monitoring items. The whole step is
                // timed as one CacheInit monitor section.
                if (_rootObject == null)
                {
                    PrinoraMonitorCk key = PrinoraCacheMonitorService.Instance.StartMonitorSection();
                    _rootObject = (PrinoraBaseMainManager)_world.RootFactory.NewInstance();
                    // Init runs before InitMainManager, the same order the main-manager
                    // constructor uses.
                    _rootObject.Init(this);
                    _rootObject.InitMainManager();
                    _rootObject.IsBoundToDataLayer = true;
                    _registerStatsItem(_world);
                    PrinoraCacheMonitorService.Instance.EndMonitorSection(key, PrinoraCacheMonitorService.Instance.CacheInit, 1);
                }
                return _rootObject;
            }

            internal set { _rootObject = value; }
        }
		
		/// <summary>
		/// Indicates whether if the cache instance has a root object.
		/// </summary>
		public bool HasRootObject
		{
            get { return _rootObject != null; }
        }

        /// <summary>
        /// Every MainManager access goes through RootObject, so it can create the root or rethrow a
        /// stored initialization failure.
        /// </summary>
        public VallaraMainManager MainManager
        {
            get { return RootObject; }
        }

		#endregion Properties

		#endregion
		#region Managers table

		#region Variables

        /// <summary>
        /// Manager instances keyed by their runtime type name; the constructor replaces this table
        /// with a new empty one.
        /// </summary>
        private VallaraHashtable _managerTable = new  VallaraHashtable();

		#endregion Variables

		#region Methods

        /// <summary>
        /// Keyed by type name, so registering a second manager of the same type replaces the first.
        /// </summary>
        public void RegisterManager(VallaraManager manager)
		{
			_managerTable[manager.GetType().Name] = manager;
		}

		#endregion Methods

		#endregion
		#region Event handling

		#region Methods

		#region CacheInitialized

		/// <summary>
		/// Freezes the manager table first, then notifies each registered manager, then each main
		/// manager reachable from the root.
		/// </summary>
		public void CacheInitialized()
		{
			_managerTable.SetReadOnly();
			foreach( VallaraManager manager in _managerTable.Values )
                ((VallaraManagerObject )manager).CacheInitialized();

			foreach( PrinoraBaseMainManager mainManager in RootObject.GetAllReferencedMainManagers() )
				mainManager.CacheInitialized();
		}

		#endregion

		#region BeforeCacheInitialized

		/// <summary>
		/// Same notification order as CacheInitialized, but the manager table stays writable.
		/// </summary>
		public void BeforeCacheInitialized()
		{
			foreach( VallaraManager manager in _managerTable.Values )
                ((VallaraManagerObject )manager).BeforeCacheInitialized();

			foreach( PrinoraBaseMainManager mainManager in RootObject.GetAllReferencedMainManagers() )
				mainManager.BeforeCacheInitialized();
		}

		#endregion

		#endregion

		#endregion
		#region Synchronization

		#region Variables

        /// <summary>
        /// Per-cache lock named after the cache, with lock level 3. It guards class map creation,
        /// collection references, custom columns and commit ticks.
        /// </summary>
        private readonly VallaraLock _memorySyncRoot;

		#endregion Variables

		#region Properties

        internal VallaraLock MemorySyncRoot
        {
            get { return _memorySyncRoot; }
        }

        /// <summary>
        /// Debug checks that run only with VerifySynchronization; otherwise both methods return at
        /// once.
        /// </summary>
        internal void CheckLockIsAcquired()
        {
            if (!PrinoraCacheConfigContainer.VerifySynchronization) return;

            // Throws when a caller that must hold the memory lock does not hold it.
            if (!_memorySyncRoot.IsAcquired) throw new VallaraException("Locking strategy violation : lock " + _memorySyncRoot.Name + " should be acquired !!!");
        }

        internal void CheckLockIsNotAcquired()
        {
            if (!PrinoraCacheConfigContainer.VerifySynchronization) return;

            // GetClassMap calls this so that a class map is not fetched while the memory lock is
            // held, unless skipSynchronization is set.
            if (_memorySyncRoot.IsAcquired) throw new VallaraException("Locking strategy violation : lock " + _memorySyncRoot.Name + " should **NOT** be acquired !!!");
        }

		#endregion Properties

		#endregion

		#region Totals

		#region Variables

        private readonly VallaraLock _statsSyncRoot = new VallaraLock();

		#endregion Variables

        #region Properties

        public VallaraLock StatsSyncRoot
        {
            get { return _statsSyncRoot; }
        }

		#endregion Properties

		#endregion

		#region Query Cache

		#region Variables

        /// <summary>
        /// Used as a set of registered collection references; each key maps to itself.
        /// </summary>
        private Dictionary<VallaraCollectionReference, VallaraCollectionReference> _collectionReferences = new Dictionary<VallaraCollectionReference, VallaraCollectionReference>();
        /// <summary>
        /// References waiting to be removed from _collectionReferences. It is filled under its own
        /// monitor and drained by _syncPurgeDeadReferences while the memory lock is held.
        /// </summary>
        private List<VallaraCollectionReference> _collectionReferencesToUnregister = new List<VallaraCollectionReference>();

		#endregion Variables

		#region Methods

        /// <summary>
        /// Registration takes the memory lock; removal is deferred through
        /// UnregisterCollectionReference.
        /// </summary>
        internal void RegisterCollectionReference(VallaraCollectionReference collectionReference)
        {
            using (new PrinoraLocker(MemorySyncRoot))
            {
                _collectionReferences[collectionReference] = collectionReference;
            }
        }

        /// <summary>
        /// Drops the reference's cached query result at once but only queues the reference itself.
        /// The actual removal from _collectionReferences waits for the next purge.
        /// </summary>
        internal void UnregisterCollectionReference(VallaraCollectionReference collectionReference)
        {
            lock (_collectionReferencesToUnregister)
            {
                // A reference without a query key has no query-cache entry to remove.
                if (!string.IsNullOrEmpty(collectionReference.QueryKey))
                    QueryCache.Remove(collectionReference.QueryKey);

                _collectionReferencesToUnregister.Add(collectionReference);
            }
        }

		#endregion Methods

		#endregion

		#region Invalidation

		#region Variables

        private DateTime? _lastAccessDate = null; // contains null if inactive

		#endregion Variables

		#region Properties

		// null if never accessed
        internal TimeSpan? LastAccessAge
		{
			// Age is UtcNow minus the last access. An inactive cache gives null, and comparing
			// null with > is false in the strategy threads.
			get
			{
				if (!IsActive) return null;
                return DateTime.UtcNow - _lastAccessDate;
			}
		}

		#endregion Properties

		#region Methods

        /// <summary>
        /// Marks the cache active; GetClassMap calls this on every access.
        /// </summary>
        internal void UpdateLastAccessDate()
        {
            _lastAccessDate = DateTime.UtcNow;
        }

        public bool TryToInvalidate()
        {
            return TryToInvalidate(true);
        }

        /// <summary>
        /// Logs the caller's stack trace under CacheInvalidation, then invalidates. Returns false
        /// when a transaction involves the main manager.
        /// </summary>
        public bool TryToInvalidate(bool closeConnections)
        {
            VallaraLog.Info(VallaraLog.LogDomains.CacheInvalidation, "FORCED INVALIDATION", Environment.StackTrace);
            return _tryToInvalidate(closeConnections);
        }

        #region CreateSnapShot

        /// <summary>
        /// This method make a snapshot of the database with default name
        /// This method is SQL-SERVER/MSDE specific !!!
        /// </summary>
        public void CreateSnapShot()
        {
            // The default snapshot name is the database name plus _Snap01; for a database Sales
            // that is Sales_Snap01. Restore and drop use the same default.
            CreateSnapShot(ConnectionInfo.DbName + "_Snap01");
        }

        /// <summary>
        /// This method make a snapshot of the database with specified name
        /// This method is SQL-SERVER/MSDE specific !!!
        /// </summary>
        public void CreateSnapShot(String snapName)
        {
            using (VallaraSqlConnection cnx = AllocDbConnection())
            {
                CreateSnapShot(cnx, snapName);
            }
        }

        /// <summary>
        /// This method make a snapshot of the database with specified name
        /// This method is SQL-SERVER/MSDE specific !!!
        /// </summary>
        public static void CreateSnapShot(VallaraSqlConnection cnx, String snapName)
        {
            // All snapshot work is delegated to the connection's dialect.
            cnx.Dialect.CreateSnapShot(cnx, snapName);
        }

        #endregion

        #region RestoreSnapShot

        /// <summary>
        /// This mehod restore a snapshot of the database with default name
        /// This method is SQL-SERVER/MSDE specific !!!
        /// </summary>
        public void RestoreSnapShot()
        {
            RestoreSnapShot(ConnectionInfo.DbName + "_Snap01");
        }

        /// <summary>
        /// This mehod restore a snapshot of the database with specified name
        /// This method is SQL-SERVER/MSDE specific !!!
        /// </summary>
        public void RestoreSnapShot(String snapName)
        {
            // The invalidation lock is held across both invalidations and the restore, so no other
            // invalidation of this cache runs in between.
            lock (_invalidationSyncRoot)
            {
                // The first pass closes pooled connections and drops cached instances before the
                // database is replaced. The second pass drops anything loaded in between and
                // closes connections again.
                _tryToInvalidate(true);

                using (VallaraSqlConnection cnx = AllocDbConnection())
                {
                    RestoreSnapShot(cnx, snapName);
                }

                _tryToInvalidate(true);
            }
        }

        /// <summary>
        /// This mehod restore a snapshot of the database with specified name
        /// This method is SQL-SERVER/MSDE specific !!!
        /// </summary>
        public static void RestoreSnapShot(VallaraSqlConnection cnx, String snapName)
        {
            // Restoring runs entirely in the dialect on the given connection; cached instances are
            // not touched here.
            cnx.Dialect.RestoreSnapShot(cnx, snapName);
        }

        #endregion

        #region DropSnapShot

        /// <summary>
        /// This mehod drop a snapshot of the database with default name
        /// This method is SQL-SERVER/MSDE specific !!!
        /// </summary>
        public void DropSnapShot()
        {
            DropSnapShot(ConnectionInfo.DbName + "_Snap01");
        }

        /// <summary>
        /// This mehod drop a snapshot of the database with specified name
        /// This method is SQL-SERVER/MSDE specific !!!
        /// </summary>
        public void DropSnapShot(String snapName)
        {
            using (VallaraSqlConnection cnx = AllocDbConnection())
            {
                DropSnapShot(cnx, snapName);
            }
        }

        /// <summary>
        /// This mehod drop a snapshot of the database with specified name
        /// This method is SQL-SERVER/MSDE specific !!!
        /// </summary>
        public static void DropSnapShot(VallaraSqlConnection cnx, String snapName)
        {
            cnx.Dialect.DropSnapShot(cnx, snapName);
        }

        #endregion

        /// <summary>
        /// Serialized by _invalidationSyncRoot, which RestoreSnapShot also holds while calling
        /// this; C# lock is re-entrant on the same thread.
        /// </summary>
        private bool _tryToInvalidate(bool closeConnections)
        {
            lock (_invalidationSyncRoot)
            {
                // A cache involved in a running transaction is left untouched: a warning is logged
                // and false returned.
                if (VallaraTransactionScope.IsInvolvedInTransaction(MainManager))
                {
                    VallaraLog.Warning("CACHE", "The cache '" + DisplayString + "' could not be invalidated (it was currently involved in a transaction), stackTrace = " + Environment.StackTrace);
                    return false;
                }

                VallaraClassMap l_sequencesClassMap = null;
                List<VallaraClassMap> classMapsToInvalidate = new List<VallaraClassMap>();
                // The class maps are snapshotted under the memory lock so the recursive locking
                // below works on a fixed list.
                using (new PrinoraLocker(MemorySyncRoot, false))
                {
                    // Build the reference array of class maps to invalidate, and extract the sequence one.
                    foreach (VallaraClassMap classMap in _classMaps.Values)
                    {
                        // The sequence manager's class map is kept out of the locking and of
                        // InvalidateAll, and is passed separately to the collection-reference
                        // invalidation.
                        if (_sequenceManager != null &&
                            _sequenceManager.SequenceFactory == classMap.Factory)
                        {
                            l_sequencesClassMap = classMap;
                        }
                        else
                            classMapsToInvalidate.Add(classMap);
                    }
                }

                // Starts the recursive lock acquisition at index 0; the invalidation itself runs
                // only once every DbSyncRoot is held.
                _syncTryToInvalidate(classMapsToInvalidate, 0, closeConnections, l_sequencesClassMap);

                return true;
            }
        }

        /// <summary>
        /// Each level takes the DbSyncRoot of classMapsToInvalidate[lockIndex] and recurses. With
        /// maps A, B and C, the work runs inside all three locks, and they are released in reverse
        /// order on return.
        /// </summary>
        private void _syncTryToInvalidate(List<VallaraClassMap> classMapsToInvalidate, int lockIndex, bool closeConnections, VallaraClassMap sequencesClassMap)
        {
            if (lockIndex < classMapsToInvalidate.Count)
            {
                using (new PrinoraLocker(classMapsToInvalidate[lockIndex].DbSyncRoot))
                {
                    _syncTryToInvalidate(classMapsToInvalidate, lockIndex + 1, closeConnections, sequencesClassMap);
                }
            }
            else
            {
                // One tick serves the whole invalidation and is shared by every class map.
                long l_sessionId = NextCommitTick();

                foreach (VallaraClassMap classMap in classMapsToInvalidate)
                {
                    classMap.InvalidateAll(l_sessionId);
                }

                // Query results are dropped and SessionId goes up by one; GetChangeInfo reports
                // the new session id.
                _resetCachedResults();
                SessionId++;

                // Closing pooled connections is optional; the online transition of IsOffLine
                // passes false.
                if (closeConnections)
                    _pool.CloseAllConnections(ConnectionInfo);

                // Marks the cache inactive and decrements the active-cache counter; the next
                // GetClassMap increments it again.
                if (IsActive)
                {
                    _lastAccessDate = null;
                    VallaraCachePerfMonitor.DecrementNumberOfCachesCount();
                }

                // Each manager that exists releases its memory; managers that were never created
                // are skipped.
                if (_sequenceManager != null)
                    _sequenceManager.ReleaseMemory();

                if (_informationManager != null)
                    _informationManager.ReleaseMemory();

                if (_exportManager != null)
                    _exportManager.ReleaseMemory();

                if (_sequenceManager != null)
                    _sequenceManager.ReleaseMemory();

                if (_domainDescriptorManager != null)
                    ((VallaraBaseObject)_domainDescriptorManager).ReleaseMemory();

                // Collection references are invalidated and forgotten under the memory lock; the
                // sequence class map excluded above is passed along to that invalidation.
                using (new PrinoraLocker(MemorySyncRoot))
                {
                    // Invalidate query dependencies and referencies.
                    VallaraCollectionReference.InvalidateCollectionReferences(_collectionReferences.Keys, sequencesClassMap);
                    _collectionReferences.Clear();
                }

                ((VallaraBaseObject)MainManager).ReleaseMemory();

                // Outstanding transaction stamps are discarded, so ImportTimestamp falls back to
                // ReferenceTimestamp until new stamps are allocated.
                _clearTransactionStamps();
            }
        }

        /// <summary>
        /// Invalidates the class map of the specified factory, marking its instances as deleted so that they are reloaded from the database when referenced again.<br/>
        /// Returns false when no class map exists yet for this factory.
        /// </summary>
        public bool InvalidateCache(VallaraBaseObject.Factory factory)
        {
            // The tick is allocated before the search, so one is consumed even when no class map
            // matches.
            long l_sessionId = NextCommitTick();

            foreach( VallaraClassMap classMap in _classMaps.Values )
            {
                if( factory == classMap.Factory )
                {
                    classMap.InvalidateAll( l_sessionId );
                    return true;
                }
            }

            return false;
        }

		#endregion Methods

		#endregion

		#region Class Maps

		#region Properties

        /// <summary>
        /// Returns the dictionary's live Values collection, not a copy.
        /// </summary>
        internal ICollection GetClassMaps()
        {
            return _classMaps.Values;
        }

        /// <summary>
        /// Returns true if the specified factory has already been initialized
        /// </summary>
        internal bool HasClassMap(VallaraBaseObject.Factory factory)
        {
            // Class maps are keyed by factory name, so factories with equal names share one class
            // map.
            return _classMaps.ContainsKey(factory.Name);
        }

		#endregion Properties

		#region Methods

        public VallaraClassMap GetClassMap(VallaraBaseObject.Factory factory)
        {
            return GetClassMap(factory, false, false);
        }

        /// <param name="skipSynchronization">
        ///  this parameter is used to handle lock management (to resolve some deadlock situation) with distributed cache
        /// </param>
        internal VallaraClassMap GetClassMap(VallaraBaseObject.Factory factory, bool forceResynchronization, bool skipSynchronization)
        {
            // With VerifySynchronization, a caller must not hold the memory lock unless
            // skipSynchronization is set.
            if (PrinoraCacheConfigContainer.VerifySynchronization)
            {
                if (!skipSynchronization) CheckLockIsNotAcquired();
            }

            // An inactive cache (never accessed, or invalidated since) becomes active here.
            // Activation increments the performance counter, logs a message and raises
            // CacheActivated on the main manager.
            bool firstAccess = false;
            if (!IsActive)
            {
                firstAccess = true;
            }

            UpdateLastAccessDate();

            if (firstAccess)
            {
                VallaraCachePerfMonitor.IncrementNumberOfCachesCount();
                VallaraLog.Info("CACHE", "Cache '" + DisplayString + "' is active.");

                // Cache active envent handling
                ((VallaraBaseObject)MainManager).CacheActivated();
            }

            VallaraClassMap classMap;
            // Fast path: a lookup under a locker whose second argument is false. The create path
            // repeats the lookup before creating, so a map added between the two lookups is
            // returned instead of being replaced.
            using (new PrinoraLocker(MemorySyncRoot, false)) classMap = _syncGetClassMap(factory);
            if (classMap == null)
            {
                using (new PrinoraLocker(MemorySyncRoot))
                {
                    classMap = _syncGetClassMap(factory);
                    if (classMap == null)
                    {
                        classMap = _syncCreateNewClassMap(factory);
                    }
                }
            }

            // In distributed mode the class map is patched from the shared store;
            // forceResynchronization is passed through, and skipSynchronization skips the patch.
            if(UseDistributedCache && !skipSynchronization )
                classMap.PatchFromDistributedCacheIfNeeded(forceResynchronization);

            return classMap;
        }

        /// <summary>
        /// Called only inside the memory locker in GetClassMap; registers the new map under
        /// factory.Name.
        /// </summary>
        private VallaraClassMap _syncCreateNewClassMap(VallaraBaseObject.Factory factory)
        {
            VallaraClassMap classMap = new VallaraClassMap(this, factory);
            _classMaps[factory.Name] = classMap;
            return classMap;
        }

        private VallaraClassMap _syncGetClassMap(VallaraBaseObject.Factory factory)
        {
            VallaraClassMap classMap;
            if (_classMaps.TryGetValue(factory.Name, out classMap)) return classMap;
            return null;
        }

        /// <summary>
        /// True from the first class-map access until the next invalidation clears _lastAccessDate.
        /// </summary>
        public bool IsActive
		{
			get
			{
				return _lastAccessDate.HasValue;
			}
		}
        
		#endregion Methods

		#endregion

		#region Cached results

		#region Variables

        /// <summary>
        /// The constructor creates it through _resetCachedResults; later resets only clear it.
        /// </summary>
        private PrinoraQueryCache _queryCache;

		#endregion Variables

        #region Properties
        internal PrinoraQueryCache QueryCache
        {
            get { return _queryCache; }
            private set { _queryCache = value; }
        }
        #endregion Properties

		#region Methods

        /// <summary>
        /// Creates the query cache on the first call and clears it on every later one.
        /// </summary>
        private void _resetCachedResults()
        {
            if (QueryCache == null)
                QueryCache = new PrinoraQueryCache(this);
            else
                QueryCache.Clear();
        }

		#endregion Methods

		#endregion

		#region Querying

		#region Methods

		#region HasRow

		/// <summary>
		/// Returns true if there is at least an entry in the database for this class.
		/// </summary>
		public bool HasRow(String className) 
		{
			// Finds the class by name in the world and counts matching rows in the database, not
			// in the cache.
			VallaraBaseObject.Factory factory = _world.FindFactory(className);
			return HasRow(factory, null);
		}

		/// <summary>
		/// Returns true if there is at least an entry in the database for this class that satisfy the $suchThat condition.
		/// </summary>
		public bool HasRow(String className, string where) 
		{
			VallaraBaseObject.Factory factory = _world.FindFactory(className);
			return HasRow(factory, where);
		}

		/// <summary>
		/// Returns true if there is at least an entry in the database for this class.
		/// </summary>
		public bool HasRow(VallaraBaseObject.Factory factory) 
		{
			// Any positive count returned by GetSelectCount counts as having a row.
			return GetSelectCount(factory, null) > 0;
		}

		/// <summary>
		/// Returns true if there is at least an entry in the database for this class that satisfy the $suchThat condition.
		/// </summary>
		public bool HasRow(VallaraBaseObject.Factory factory, String where) 
		{
			return GetSelectCount(factory, where) > 0;
		}

		#endregion

		#region QueryInstances

		/// <summary>
		/// This method calls specified query.
		/// </summary>
		public VallaraCollection QueryInstances(PrinoraQueryContext query)
		{
			return query.Query();
		}


		/// <summary>
		/// This method returns all the instances of the specified class (such as : cache.QueryInstances("OrgaNode")) <br/>
		/// The result is stored in a locked collection <br/>
		/// Any changes to this object is prohibited and will raise an VallaraException.
		/// </summary>
		public VallaraCollection QueryInstances(string factoryName)
		{
			return QueryInstances(World.FindFactory(factoryName));
		}

		/// <summary>
		/// This method returns all the instances of the specified class (such as : cache.QueryInstances("OrgaNode", "Parent is null","ParentOrgaId, KindRefId, Label")) <br/>
		/// The result is stored in a locked collection <br/>
		/// Any changes to this object is prohibited and will raise an VallaraException.
		/// </summary>
		public VallaraCollection QueryInstances(string factoryName, String suchThat, int max)
		{
            return QueryInstances(World.FindFactory(factoryName), suchThat, max);
		}

		/// <summary>
		/// This method returns all the instances of the specified class (such as : cache.QueryInstances("OrgaNode", "Parent is null")) <br/>
		/// The result is stored in a locked collection <br/>
		/// Any changes to this object is prohibited and will raise an VallaraException.
		/// </summary>
		public VallaraCollection QueryInstances(string factoryName, String suchThat)
		{
            return QueryInstances(World.FindFactory(factoryName), suchThat);
		}

		/// <summary>
		/// This method returns all the instances of the specified class <br/>
		/// The result is stored in a locked collection <br/>
		/// Any changes to this object is prohibited and will raise an VallaraException.
		/// </summary>
		public VallaraCollection QueryInstances(VallaraBaseObject.Factory factory)
		{
            // Unlike the other overloads, this one leaves the query-cache and instance-cache flags
            // at the context's defaults.
            using (PrinoraContext vallaraContext = PrinoraContext.FromMainManager(MainManager))
            {
                return vallaraContext.QueryContext.SetMainFactory(factory).Query();
            }
		}

		/// <summary>
		/// This method returns all the instances of the specified class that satisfy the $suchThat condition <br/>
		/// The result is stored in a locked collection <br/>
		/// Any changes to this object is prohibited and will raise an VallaraException.
		/// </summary>
		public VallaraCollection QueryInstances(VallaraBaseObject.Factory factory, String suchThat, String orderBy, int max)
		{
            using (PrinoraContext vallaraContext = PrinoraContext.FromMainManager(MainManager))
            {
                // Both caches enabled; suchThat, orderBy and max go unchanged into the context.
                PrinoraQueryContext vallaraQueryContext = vallaraContext.QueryContext
                    .SetMainFactory(factory)
                    .SetUseQueryCache(true)
                    .SetUseInstanceCache(true)
                    .SetWhereExpression(suchThat)
                    .SetOrderByExpression(orderBy)
                    .SetMaxResultCount(max);

                return vallaraQueryContext.Query();
            }
		}

		/// <summary>
		/// This method returns all the instances of the specified class that satisfy the $suchThat condition <br/>
		/// The result is stored in a locked collection <br/>
		/// Any changes to this object is prohibited and will raise an VallaraException.
		/// </summary>
		public VallaraCollection QueryInstances(VallaraBaseObject.Factory factory, String suchThat, int max)
		{
            using (PrinoraContext vallaraContext = PrinoraContext.FromMainManager(MainManager))
            {
                PrinoraQueryContext vallaraQueryContext = vallaraContext.QueryContext
                    .SetMainFactory(factory)
                    .SetUseQueryCache(true)
                    .SetUseInstanceCache(true)
                    .SetWhereExpression(suchThat)
                    .SetMaxResultCount(max);

                return vallaraQueryContext.Query();
            }
		}

        /// <summary>
        /// Same as the suchThat-and-max overload, but also forces the given index as the index to
        /// query.
        /// </summary>
        internal VallaraCollection QueryInstances(VallaraBaseObject.Factory factory, String suchThat, int max, VallaraIndex index)
        {
            using (PrinoraContext vallaraContext = PrinoraContext.FromMainManager(MainManager))
            {
                PrinoraQueryContext vallaraQueryContext = vallaraContext.QueryContext
                    .SetMainFactory(factory)
                    .SetUseQueryCache(true)
                    .SetUseInstanceCache(true)
                    .SetWhereExpression(suchThat)
                    .SetIndexToQuery(index)
                    .SetMaxResultCount(max);

                return vallaraQueryContext.Query();
            }
        }

		/// <summary>
		/// This method returns all the instances of the specified class that satisfy the $suchThat condition <br/>
		/// The result is stored in a locked collection <br/>
		/// Any changes to this object is prohibited and will raise an VallaraException.
		/// </summary>
		public VallaraCollection QueryInstances(VallaraBaseObject.Factory factory, String suchThat)
		{
            using (PrinoraContext vallaraContext = PrinoraContext.FromMainManager(MainManager))
            {
                PrinoraQueryContext vallaraQueryContext = vallaraContext.QueryContext
                    .SetMainFactory(factory)
                    .SetUseQueryCache(true)
                    .SetUseInstanceCache(true)
                    .SetWhereExpression(suchThat);

                return vallaraQueryContext.Query();
            }
		}
        
		#endregion QueryInstances

		#region QueryIndex

		/// <summary>
		/// A unique lookup first tries the class map directly when the index allows it. A hit is
		/// wrapped in a one-item collection that carries the index, its expressions, sort order and
		/// key values. A miss, an index the class map cannot answer, or a non-unique request goes
		/// to the index map.
		/// </summary>
		private VallaraCollection _queryIndex(PrinoraContext context, bool unique, bool bypassHistoryManagement)
		{
			VallaraBaseObject obj;
			if(unique)
			{
				if (context.QueryContext.IndexToQuery.CanQueryClassMap )
				{
					obj = context.QueryContext.IndexToQuery.QueryClassMap( this, context.QueryContext.ValuesForIndex );
					if ( obj != null ) 
					{
						VallaraCollection coll = obj.GetFactory().NewCollection();
						coll.Add( obj );
						// Sort direction is stored as 0 for ascending and -1 for descending.
						coll.SetIndexInfo(context.QueryContext.IndexToQuery, context.QueryContext.IndexToQuery.Expressions,
							context.QueryContext.IndexToQuery.UseAscendingSortOrder?0:-1, context.QueryContext.ValuesForIndex);
						return coll;
					}    
				}
			}
			VallaraIndexMap indexMap = _getIndexMap(context.QueryContext.IndexToQuery);
			// bypassHistoryManagement takes effect only on this path; the class-map shortcut
			// ignores it.
			return indexMap.BizlogLookupObjects( context, bypassHistoryManagement );
		}

		private VallaraCollection _queryIndex(PrinoraContext context, bool unique)
		{
			return _queryIndex(context, unique, false);
		}

		/// <summary>
		/// Builds a fresh context holding the index and values, sets the distributed flag, and runs
		/// it through the internal overload.
		/// </summary>
		public VallaraCollection QueryIndex(VallaraIndex index, object[] vals, bool unique)
		{
            using (PrinoraContext vallaraContext = PrinoraContext.FromMainManager(MainManager))
            {
                vallaraContext.QueryContext.SetUseDistributedCache(this.UseDistributedCache);
                return QueryIndex(vallaraContext.QueryContext.SetIndexToQuery(index).SetValuesForIndex(vals).Context, unique);
            }
        }

		internal VallaraCollection QueryIndex(PrinoraContext context, bool unique)
		{
			context.QueryContext.SetUseDistributedCache(this.UseDistributedCache);
			return _queryIndex(context, unique);
		}

		/// <summary>
		/// Exact-position lookup on the index map, without the class-map shortcut of _queryIndex.
		/// </summary>
		internal VallaraBaseObject BizlogQueryUniqueObject(VallaraIndex index, Object[] vals, bool disablePredictiveFeature)
		{
			VallaraIndexMap indexMap;
			indexMap = _getIndexMap(index);
            return indexMap.BizlogLookupObject(VallaraBaseObject.PositionEnum.Equal, vals, disablePredictiveFeature );
		}

		#endregion

		#region QueryInterface

		/// <summary>
		/// Resolves the factory from a remote interface name and fetches every match (max -1).
		/// Distinct is applied first, then the sort.
		/// </summary>
		public VallaraCollection QueryInterface(String interfaceName, String suchThat, String sortedBy, String distinctOn, bool interactive)
		{
            using (PrinoraContext vallaraContext = PrinoraContext.FromMainManager(MainManager))
            {
                VallaraBaseObject.Factory typeFactory = (VallaraBaseObject.Factory)World.FindDomainByRemoteName(interfaceName);
                PrinoraQueryContext vallaraQueryContext = vallaraContext.QueryContext
                    .SetMainFactory(typeFactory)
                    .SetMaxResultCount(-1) // by default retrieves all the objects
                    .SetWhereExpression(suchThat);

                VallaraCollection result = vallaraQueryContext.Query();
                return (VallaraCollection)result.DistinctOn(distinctOn).SortedBy(sortedBy);
            }
		}

		#endregion

		#region Query

		// This method is for internal bizlog use
		internal VallaraCollection Query(PrinoraContext originalContext)
		{
            // Works on a context derived from the caller's and disposed at the end. The original
            // is still read for its target, ComputePagingTotalCount and the filter evaluation.
            using(PrinoraContext context = PrinoraContext.FromSourceContext(originalContext))
            {
                PrinoraQueryContext queryContext = context.QueryContext.SetUseDistributedCache(UseDistributedCache);

                PrinoraQueryContext.QueryTargetEnum target = queryContext.QueryTarget;

                // Only Select queries are routed to cache or database; any other mode deletes rows
                // in the database and returns null.
                if (queryContext.QueryMode == PrinoraQueryContext.QueryModeEnum.Select)
                {
                    // With memory indexes disabled, every select goes to the database.
                    if (!PrinoraCacheConfigContainer.UseMemoryIndex)
                    {
                        target = PrinoraQueryContext.QueryTargetEnum.Database;
                    }
                    else
                    {
                        switch (target)
                        {
                            case PrinoraQueryContext.QueryTargetEnum.Cache:
                                break;
                            case PrinoraQueryContext.QueryTargetEnum.Auto:
                                // Auto sends the query to the database when the class map holds
                                // more rows than MaxRecordForDirectRequest. With a limit of 1000,
                                // 5000 rows go to the database and 800 rows are served from the
                                // cache. Cache and the other targets stay as they are.
                                if (GetClassMap(queryContext.MainFactory).RowCount > PrinoraCacheConfigContainer.MaxRecordForDirectRequest)
                                    target = PrinoraQueryContext.QueryTargetEnum.Database;
                                else
                                    target = PrinoraQueryContext.QueryTargetEnum.Cache;
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    // Delete mode runs on an autocommit connection, with the SQL where clause
                    // appended when present; schema and table names are bracketed.
                    using (VallaraSqlConnection cnx = AllocDbConnection())
                    {
                        cnx.AutoCommit = true;
                        if (!String.IsNullOrEmpty(queryContext.SqlWhereClause))
                            cnx.ExecuteNonQuery(String.Format("delete from [{0}].[{1}] where {2}", cnx.ConnectionInfo.SchemaName, queryContext.MainFactory.TableName, queryContext.SqlWhereClause));
                        else
                            cnx.ExecuteNonQuery(String.Format("delete from [{0}].[{1}]", cnx.ConnectionInfo.SchemaName, queryContext.MainFactory.TableName));
                    }
                    return null;
                }

                // These checks use the caller's target, so an Auto query that resolved to Database
                // must still carry no SQL-only options.
                if(originalContext.QueryContext.QueryTarget != PrinoraQueryContext.QueryTargetEnum.Database)
                {
                    if ( !String.IsNullOrEmpty( queryContext.SqlWhereClause))
                        throw new VallaraException("Invalid query : SqlWhereClause is used only in explicit Database Target");

                    if( !String.IsNullOrEmpty(queryContext.SqlOrderByClause) )
                        throw new VallaraException("Invalid query : SqlOrderByClause is used only in explicit Database Target");
    
                    if( !queryContext.UseInstanceCache )
                        throw new VallaraException("Invalid query : instance cache must be enabled for cache-based queries");

                    if( queryContext.FilterValuesForIndex != null && queryContext.FilterValuesForIndex.Length > 0 )
                        throw new VallaraException("Invalid query : FilterValuesForIndex is used only in explicit Database Target");
                }

                // A failing database query is rethrown only when the caller asked for Database
                // explicitly. Database chosen by Auto or by disabled memory indexes logs the error
                // at debug level and falls through to cache evaluation.
                if (target == PrinoraQueryContext.QueryTargetEnum.Database)
                {
                    try
                    {
                        return PrinoraSqlBuilder.QueryDatabase(queryContext);
                    }
                    catch (Exception e)
                    {
                        if (queryContext.QueryTarget == PrinoraQueryContext.QueryTargetEnum.Database)
                            throw e;
                        VallaraLog.Debug(new VallaraException(e, "VallaraCache: QueryDatabase throw an Exception. Execute the Query in Cache mode"));
                    }
                }

                // Defaults for cache evaluation: the primary key index, an empty value array, and
                // the main manager as root instance.
                if (queryContext.IndexToQuery == null)
                {
                    queryContext = queryContext
                        .SetIndexToQuery(queryContext.MainFactory.PrimaryKey);
                }

                if (queryContext.ValuesForIndex == null)
                {
                    queryContext = queryContext
                        .SetValuesForIndex(new object[0]); // empty array values
                }

                if (queryContext.RootInstance == null)
                {
                    queryContext = queryContext
                        .SetRootInstance(queryContext.MainManager);
                }

                // A non-unique index is replaced by its unique form before evaluation.
                if (!queryContext.IndexToQuery.IsUnique)
                {
                    queryContext.SetIndexToQuery(queryContext.IndexToQuery.MakeUnique());
                }

                // Paging is saved and then cleared, so the index returns the whole collection;
                // filtering, sorting and distinct run on all rows before the page is cut.
                int start = queryContext.StartResultPos;
                int count = queryContext.MaxResultCount;

                queryContext.ResetPaging();

                VallaraCollection result = queryContext.IndexToQuery.EvalCollection(queryContext.Context);
                // The where filter is evaluated against the caller's original context.
                if (!String.IsNullOrEmpty(queryContext.WhereExpression))
                {
                    result = result.SuchThat(originalContext, queryContext.WhereTreeExpression);
                }

                if (!String.IsNullOrEmpty(queryContext.OrderByExpression))
                {
                    VallaraArrayList orderByExpressions = new VallaraArrayList();

                    // ParseSortExpressions fills the list and returns the ordering flag later
                    // passed to Sorted.
                    int ordering = queryContext.MainFactory.ParseSortExpressions(queryContext.OrderByExpression, orderByExpressions);

                    // Remove order by's that are overridden by primary key
                    VallaraIndex primaryKey = queryContext.MainFactory.PrimaryKey;
                    // Starts from every primary key property name and removes those already used
                    // in the order by.
                    List<string> pkNotPresent = new List<string>();
                    foreach (VallaraProperty property in primaryKey.Properties)
                    {
                        pkNotPresent.Add(property.Name);
                    }

                    for (int i = 0; i < orderByExpressions.Count; i++)
                    {
                        VallaraExpression expr = (VallaraExpression)orderByExpressions[i];
                        if (expr is VallaraPropertyExpression)
                        {
                            VallaraProperty property = ((VallaraPropertyExpression)expr).Property;
                            // Delete the sort property form the pkNotPresent list.

                            pkNotPresent.Remove(property.Name);
                        }
                    }
                    
                    // Missing key properties are appended in key order so that rows never tie.
                    // With key (A, B) and order by C, A, the final order is C, A, B.
                    foreach (VallaraProperty property in primaryKey.Properties)
                    {
                        if (pkNotPresent.Contains(property.Name))
                        {
                            orderByExpressions.Add(new VallaraPropertyExpression(property, null));
                        }
                    }

                    VallaraExpression[] orderByExpressionsArray = new VallaraExpression[orderByExpressions.Count];
                    orderByExpressions.CopyTo(orderByExpressionsArray);

                    result = result.Sorted(orderByExpressionsArray, ordering);
                }

                if (!String.IsNullOrEmpty(queryContext.DistinctOnExpression))
                {
                    result = result.DistinctOn(queryContext.DistinctOnExpression);
                }

                // Paging trace: start 10 and count 5 on 12 rows gives actualStart 10 and count
                // trimmed to 2, so rows 10 and 11. Start 20 clamps to 12 and the count to 0, an
                // empty page. A negative start reads as 0.
                int actualStart = (start < 0) ? 0 : start;
                if (actualStart > result.Count) actualStart = result.Count;
                if (count != -1 && result.Count < (actualStart + count))
                {
                    count = result.Count - actualStart;
                }

                // Count -1 means no limit. A range is then cut only when start is positive,
                // keeping every row from start to the end.
                if (count >= 0)
                {
                    if (result.Count >= actualStart + count)
                    {
                        int totalCount = result.Count;
                        result = result.ExtractRange(actualStart, count);
                        // The total before the cut is stored only when the caller asked for it.
                        if (originalContext.QueryContext.ComputePagingTotalCount)
                            result.PagingTotalCount = totalCount;
                    }
                }
                else if (start > 0)
                {
                    int totalCount = result.Count;
                    result = result.ExtractRange(actualStart, result.Count - actualStart);
                    if (originalContext.QueryContext.ComputePagingTotalCount)
                        result.PagingTotalCount = totalCount;
                }

                return result;
            }
		}
        #endregion

		#endregion

		#endregion

		#region Commit Ticks

		#region Variables

        /// <summary>
        /// Local copy of the commit counter; in distributed mode it is refreshed from the shared
        /// store on reads and writes.
        /// </summary>
        private long _lastCommitTick = 0;

		#endregion Variables

		#region Properties

        public long LastCommitTick
        {
            get 
            {
                // The locker receives ShouldSetDistributedLock, which spaces out distributed lock
                // requests.
                using(new PrinoraLocker(MemorySyncRoot, ShouldSetDistributedLock))
                {
                    if( UseDistributedCache )
                    {
                        // The read is not forced, so within the resynchronization period the
                        // locally held value is returned.
                        _lastCommitTick = _readDistributedInfo(false).LastCommitTick;
                    }

                    return _lastCommitTick;
                }
            }
        }

		#endregion Properties

		#region Methods

        /// <summary>
        /// Each call returns one more than the last tick. In distributed mode the read is forced,
        /// the incremented tick is written back and mirrored locally, so caches sharing a name draw
        /// from one counter.
        /// </summary>
        internal long NextCommitTick()
        {
            using (new PrinoraLocker(MemorySyncRoot, true, true))
            {
                if (!UseDistributedCache) return ++_lastCommitTick;

                VallaraCache.DistributedInfo info = _readDistributedInfo(true);  // need resynchronization since we want to insert a new tick
                info.LastCommitTick++;
                _writeDistributedInfo(info);
                _lastCommitTick = info.LastCommitTick;

                return _lastCommitTick;
            }
        }

		#endregion Methods

		#endregion

		#region Session Id

		#region Variables

        private long _sessionId = 0;

		#endregion Variables

		#region Properties

        // reset at cache invalidation (even if the threadpooul version are not the same)
        internal long SessionId
        {
            get { return _sessionId; }
            private set { _sessionId = value; }
        }

		#endregion Properties

		#endregion

		#region IVallaraDomainParameterValueManager Members

		#region Variables

        private DomainParametersTable _domainParameters = new DomainParametersTable();

		#endregion Variables

		#region Methods

        /// <summary>
        /// A name that was never set reads as 0.
        /// </summary>
        public int GetDomainParameterValue(string parameterName)
        {
            if (!_domainParameters.ContainsKey(parameterName)) return 0;
            return _domainParameters[parameterName];
        }

        internal void SetDomainParameterValue(string parameterName, int value)
        {
            // Adds the value or overwrites an existing one.
            _domainParameters[parameterName] = value;
        }

		#endregion Methods

		#endregion

		#region Historization

		#region Variables

        /// <summary>
        /// Only EnableHistorizationSupport turns this on; nothing in this class turns it off again.
        /// </summary>
        private bool _supportHistorization = false;
        private VallaraTimestamp _historyValidityTime = null;

		#endregion Variables

		#region Properties

        public bool BizlogSupportsHistorization
        {
            get { return _supportHistorization; }
        }

        public VallaraTimestamp HistoryValidityTime
        {
            get
            {
                // Defaults lazily to the start of today.
                if (_historyValidityTime == null) _historyValidityTime = new VallaraTimestamp(DateTime.Today);
                return _historyValidityTime;
            }
            set
            {
                _historyValidityTime = value;
            }
        }

		#endregion Properties

		#region Methods

        #region EnableHistorizationSupport

        public void EnableHistorizationSupport()
        {
            _supportHistorization = true;
        }

        #endregion

        #region GetSqlHistoryRangeString

        /// <summary>
        /// Builds the SQL filter that keeps historized rows valid at HistoryValidityTime, in the
        /// form " AND (t BETWEEN HISTORY_MinTime AND HISTORY_MaxTime)". The result is empty when
        /// historization is off or the time compares equal to VallaraTimestamp.UtcNow.
        /// </summary>
        public string GetSqlHistoryRangeString()
        {
            if (!BizlogSupportsHistorization)
                return String.Empty;

            if (HistoryValidityTime == VallaraTimestamp.UtcNow)
                return "";

            return " AND (" + HistoryValidityTime + " BETWEEN HISTORY_MinTime AND HISTORY_MaxTime)";
        }

        #endregion

        #region PurgeHistory

        /// <summary>
        /// Deletes the historized instances whose validity ended before the specified time.<br/>
        /// Bizlog does *not* automatically purge history, this method has to be called explicitly.
        /// </summary>
        public VallaraErrorContainer PurgeHistory(VallaraTimestamp firstValidityTimeToPurge)
        {
            VallaraErrorContainer result = new VallaraErrorContainer();

            // With historization off, the returned container holds one HistorizationIsDisabled
            // error and nothing is deleted.
            if (!BizlogSupportsHistorization)
            {
                result.AddError(null, (string)null, World.ErrorMessageProvider.HistorizationIsDisabled);
                return result;
            }

            VallaraObjectBuilder builder = new VallaraObjectBuilder(this.MainManager);
            // All deletions are queued on one builder inside a lazy scope and submitted together
            // after the loops.
            using (PrinoraContext scope = PrinoraContext.FromLazyScopeEvaluator())
            {
                foreach (VallaraDomain domain in this.World.Domains)
                {
                    VallaraBaseObject.Factory factory = domain as VallaraBaseObject.Factory;
                    if (factory == null || !factory.BizlogSupportsHistorization) continue;

                    foreach (VallaraHistorizedObject.Factory historizedFactory in factory.HistorizedObjectFactories)
                    {
                        // Selects the history rows whose validity ended at or before the given
                        // time, through the query-cache path.
                        VallaraCollection collection = this.QueryInstances(historizedFactory, "HISTORY_MaxTime <= timestamp(" + firstValidityTimeToPurge.ToCanonicalString() + ")");
                        foreach (VallaraBaseObject instance in collection)
                        {
                            builder.Delete(scope, instance, true);
                        }
                    }
                }
            }
            // Submit records any errors in result; the container is returned whether or not errors
            // occurred.
            builder.Submit(result, true);

            return result;
        }

        #endregion

		#endregion

		#endregion

		#region Polymorphic Domain support

		#region Variables

		/// <summary>
		/// Null until EnablePolymorphicDomainsSupport runs.
		/// </summary>
		private IVallaraDomainDescriptorManager _domainDescriptorManager = null;

		#endregion Variables

        #region Properties
        public bool SupportsPolymorphicDomains
        {
			get { return _domainDescriptorManager != null; }
        }

		internal IVallaraDomainDescriptorManager DomainDescriptorManager
		{
			get { return _domainDescriptorManager; }
		}
        #endregion Properties

        #region Methods

        public void EnablePolymorphicDomainsSupport()
        {
			// Creating the manager is what makes SupportsPolymorphicDomains true; calling this
			// again replaces the manager.
			_domainDescriptorManager = (VallaraDomainDescriptorManager)World.DomainDescriptorManagerFactory.NewInstance(MainManager);
        }

        #endregion

        #endregion
		#region Diagnostic

		#region Variables
			
        private PrinoraDiagnosticsManager _diagnosticManager;

		#endregion Variables

		#region Properties

        public PrinoraDiagnosticsManager DiagnosticManager
		{
			get { return _diagnosticManager; }
		}

		#endregion Properties

		#endregion
		#region Export Manager

		#region Variables

        private VallaraExportManagerObject _exportManager = null;

		#endregion Variables

		#region Properties

        public VallaraExportManagerObject ExportManager
        {
            get { return _exportManager; }
        }

		#endregion Properties

		#region Methods

        /// <summary>
        /// The export manager is optional: nothing happens when the world has no
        /// ExportManagerFactory. Its configuration table is set up on the given connection, or on a
        /// fresh one when cnx is null.
        /// </summary>
        private void _createExportManager(VallaraSqlConnection cnx, PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate offLineCommandsLauncher,
                                            PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate onLineCommandsLauncher)
        {
            if (_world.ExportManagerFactory == null) return;

            _exportManager = (VallaraExportManagerObject)_world.ExportManagerFactory.NewInstance(MainManager);

            if (cnx == null)
            {
                using (cnx = AllocDbConnection())
                {
                    PrinoraSqlSchemaUpgrader.ConfigureTable(cnx, this, _world.ExportManagerFactory.ExportConfigurationFactory, false, null, offLineCommandsLauncher, onLineCommandsLauncher);
                }
            }
            else
            {
                PrinoraSqlSchemaUpgrader.ConfigureTable(cnx, this, _world.ExportManagerFactory.ExportConfigurationFactory, false, null, offLineCommandsLauncher, onLineCommandsLauncher);
            }
        }

		#endregion Methods

		#endregion
		#region Version Manager

		#region Methods

		#region _processMigrationScript

		/// <summary>
		/// Runs each line of the configured script file as a separate SQL command on one
		/// connection, logging progress every 1000 lines.
		/// </summary>
		private void _processMigrationScript()
		{
			string category = "MIGRATION_SCRIPT";
			string filepath = PrinoraCacheConfigContainer.ProcessMigrationScript;
			
			VallaraLog.Info(category, "Will use script stored in '" + filepath + "'");

			int lineNumber = -1;
			DateTime start = DateTime.Now;
			string curLine = null;

			try
			{
				using (TextReader reader = new StreamReader(filepath))
				{
					lineNumber = 0;

					using (VallaraSqlConnection cnx = AllocDbConnection())
					{
						while ((curLine = reader.ReadLine()) != null)
						{
							lineNumber++;

							if (lineNumber%1000 == 0)
							{
								TimeSpan ellapsedTime = DateTime.Now - start;
								VallaraLog.Info(category, "Heartbeat : line = " + lineNumber +", ellapsed time = " + ellapsedTime + ", command = '" + curLine + "'");
							}

							cnx.ExecuteNonQuery(curLine);
						}
					}
				}
			}
			catch (Exception e)
			{
				// On failure the line number and last command are logged and the exception is
				// rethrown; the file is not renamed.
				VallaraLog.Error(category, "Migration failed. Line number = " + lineNumber + ", last command = '" + curLine + "', error = " + VallaraException.GetMessage(e) + ", elapsed time = " + (DateTime.Now - start));
				throw;
			}

			TimeSpan elapsedTime = DateTime.Now - start;
			VallaraLog.Info(category, lineNumber + " lines successfully imported, elapsed time = " + elapsedTime);

			string newPath = filepath + ".imported";
			// After success the file gets .imported appended, so the configured path no longer
			// names it.
			File.Move(filepath, newPath);
			VallaraLog.Info(category, "File '" + filepath + "' was successfully renamed to '" + newPath + "'");

			// Even on success the method throws, reporting the line count and duration, so the
			// constructor that called it does not complete.
			throw new VallaraException("Script '" + filepath + "' has been successfully imported (" + lineNumber + " lines processed, duration = " + elapsedTime + ")");
		}

		#endregion

		#region _getSequenceInitialValue

		/// <summary>
		/// Start value for a sequence: the largest value already stored in the sequence column. For
		/// an abstract class it is the maximum over its subclasses. Example: subclasses at 120 and
		/// 45 give 120. No subclasses, an empty table or a missing table give 0.
		/// </summary>
		private long _getSequenceInitialValue(VallaraBaseObject.Factory factory, VallaraSequenceObject.SequenceContext sequenceContext)
		{
			if (factory.IsAbstract)
			{
				long l_initialValue = 0;

				// Need to take the max of all the subclasses ....
				foreach (VallaraClass subFactory in factory.Subclasses)
				{
					// The maximum is taken over all subclasses; abstract subclasses recurse
					// further.
					l_initialValue = Math.Max(l_initialValue, _getSequenceInitialValue((VallaraBaseObject.Factory)subFactory, sequenceContext));
				}

				return l_initialValue;
			}
			else
			{
				// Query the database to get the last used sequence value.
				string l_tableName = GetTableName(factory, true);
				string l_tableColumn = factory.GetSequenceProperty(sequenceContext).ColumnName;

				using (VallaraSqlConnection l_tmpCnx = AllocDbConnection())
				{
					try
					{
                        // GetSqlFromClause receives UseDistributedCache, so the FROM clause may
                        // differ in distributed mode.
                        using (VallaraSqlResultSet rs = l_tmpCnx.ExecuteQuery("SELECT MAX(" + this.ConnectionInfo.Dialect.BracketName(l_tableColumn) + ") FROM " +
                            ConnectionInfo.Dialect.GetSqlFromClause(UseDistributedCache, this.ConnectionInfo.Dialect.BracketName(l_tableName))))
                        {
                            // With no row the start value is 0; otherwise the dialect reads the
                            // first column as a long.
                            return rs.MoveNext() ? ConnectionInfo.Dialect.GetLong(rs, 0) : 0;
                        }
					}
					catch (Exception)
					{
						// A table that does not exist yet makes the sequence start from 0; other
						// failures are rethrown.
						if (l_tmpCnx.HasTable(GetTableName(factory, ConnectionInfo.Dialect.HasExtraColumns()))) throw;
						return 0;
					}
				}
			}
		}

		#endregion

		#region ShouldSkipSchemaVerification

		/// <summary>
		/// True only when SkipVerificationFromBizlogVersion is set and the meta-model version
		/// stored in the information table equals the world's.
		/// </summary>
		internal bool ShouldSkipSchemaVerification(VallaraSqlConnection connection, VallaraBaseWorld world)
		{
			if (PrinoraCacheConfigContainer.SkipVerificationFromBizlogVersion)
			{
				if (InformationManager.GetInformation(world).BizlogMetaModelVersion == world.BizlogMetaModelVersion)
				{
					return true;
				}
			}

			return false;
		}

		#endregion

		#region _createInformationsManager

		/// <summary>
		/// Unlike the sequence and export managers, the information manager is always created. Its
		/// table is configured with any columns pre-created for it, then the manager is
		/// initialized.
		/// </summary>
		private void _createInformationsManager(VallaraSqlConnection cnx, 
												IDictionary<VallaraBaseObject.Factory, 
													List<VallaraProperty>> preCreatedColumnsByFactory,
                                                PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate offLineCommandsLauncher,
												PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate onLineCommandsLauncher)
		{
			_informationManager = (VallaraInformationManager)_world.InformationManagerFactory.NewInstance(MainManager);

			VallaraInformationObject.Factory table = _world.InformationManagerFactory.InformationFactory;

			// Get the columns for the information table
			List<VallaraProperty> l_cols=null;
			if(preCreatedColumnsByFactory != null)
			{
				// Columns pre-created for the information factory by
				// _createMissingTablesAndColumns, or null when none were recorded.
				preCreatedColumnsByFactory.TryGetValue(table, out l_cols);
			}

			if (cnx == null)
			{
				using (cnx = AllocDbConnection())
				{
					PrinoraSqlSchemaUpgrader.ConfigureTable(cnx, this, _world.InformationManagerFactory.InformationFactory, false, l_cols, offLineCommandsLauncher, onLineCommandsLauncher);
				}
			}
			else
			{
				PrinoraSqlSchemaUpgrader.ConfigureTable(cnx, this, _world.InformationManagerFactory.InformationFactory, false, l_cols, offLineCommandsLauncher, onLineCommandsLauncher);
			}

			_informationManager.Initialize();
		}

		#endregion

		#region _createSequenceManager

		/// <summary>
		/// Optional: returns without creating anything when the world has no
		/// SequenceManagerFactory.
		/// </summary>
		private void _createSequenceManager(VallaraSqlConnection cnx,
											PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate offLineCommandsLauncher,
											PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate onLineCommandsLauncher)
		{
			if (_world.SequenceManagerFactory == null) return;

			_sequenceManager = (VallaraSequenceManagerObject)_world.SequenceManagerFactory.NewInstance(MainManager);

			if (cnx == null)
			{
				using (VallaraSqlConnection l_cnx = AllocDbConnection())
				{
					PrinoraSqlSchemaUpgrader.ConfigureTable(l_cnx, this,
														_world.SequenceManagerFactory.SequenceFactory, false,null,
														offLineCommandsLauncher, onLineCommandsLauncher);
				}
			}
			else
			{
				PrinoraSqlSchemaUpgrader.ConfigureTable(cnx, this,
													_world.SequenceManagerFactory.SequenceFactory, false,
                                                    null,
													offLineCommandsLauncher, onLineCommandsLauncher);
			}

			// Passes the original cnx, which may be null; _initializeSequences then allocates its
			// own connection for the commit.
			_initializeSequences(cnx);

            // The world's own sequence setup runs after the per-class sequences exist.
            _world.InitializeSequences(this);
		}

		#endregion

		#region _initializeSequences

		/// <summary>
		/// For each concrete class and sequence context, creates the sequence seeded from the
		/// column's current maximum, or seeds an existing uninitialized one; either way it is
		/// attached to the class map. All created or seeded sequences are then committed in one
		/// batch.
		/// </summary>
		private void _initializeSequences(VallaraSqlConnection cnx)
		{
			// Create all the sequences that are part of the static context.
			VallaraArrayList l_worldClasses = _world.Classes;
			VallaraArrayList l_modifiedSequences = new VallaraArrayList();

			foreach (VallaraBaseObject.Factory factory in l_worldClasses)
			{
				if (factory.IsAbstract)
				{
					continue;
				}

				foreach (VallaraSequenceObject.SequenceContext sequenceContext in factory.SequenceContexts)
				{
					VallaraSequenceObject l_tmpSequence = _sequenceManager.GetSequenceByName(sequenceContext.Name);
					if (l_tmpSequence == null)
					{
						// Seed from _getSequenceInitialValue: a column whose largest value is 120
						// starts the sequence at 120.
						l_tmpSequence = _sequenceManager.CreateSequence(sequenceContext, this._getSequenceInitialValue(factory, sequenceContext));
						l_modifiedSequences.Add(l_tmpSequence);
					}
					else if (l_tmpSequence.IsNotInitialized)
					{
						l_tmpSequence.FixInitialValue(this._getSequenceInitialValue(factory, sequenceContext));
						l_modifiedSequences.Add(l_tmpSequence);
					}

					// Block the sequence factory classmap into the cache (thus, they can't be released)
					VallaraClassMap l_factoryClassmap = GetClassMap(factory);
					// GetClassMap creates the class map if needed; the sequence is then attached
					// to it.
					l_factoryClassmap.AddSequence(l_tmpSequence);
				}
			}

			// Commit the modified sequences
			if (cnx == null)
			{
				// The using assigns the parameter, so the fresh connection is disposed when the
				// block ends.
				using (cnx = AllocDbConnection())
				{
					_sequenceManager.CommitModifiedSequences(cnx, l_modifiedSequences);
				}
			}
			else
			{
				_sequenceManager.CommitModifiedSequences(cnx, l_modifiedSequences);
			}
		}

		#endregion

		#endregion

		#region Properties

        private VallaraSequenceManagerObject _sequenceManager;

        public VallaraSequenceManagerObject SequenceManager
        {
            get { return _sequenceManager; }
        }

		#endregion Properties

		#endregion

		#region Identity Manager

		#region Variables

		/// <summary>
		/// Created once in the constructor for this cache.
		/// </summary>
		private readonly VallaraIdentityManager _identityManager;

		#endregion Variables

		#region Properties

		public VallaraIdentityManager IdentityManager
		{
			get { return _identityManager; }
		}

		#endregion Properties

		#endregion

		#region Références persistentes

		#region Variables

        private VallaraInformationManager _informationManager;

		#endregion Variables

		#region Properties

        public VallaraInformationManager InformationManager
        {
            get { return _informationManager; }
        }

		#endregion Properties

		#endregion

		#region Id

		#region Variables

		/// <summary>
		/// Per-instance GUID string from the constructor; it is the remoting resolver key and one
		/// of the two registry keys.
		/// </summary>
		private String _id;

		#endregion Variables

		#region Properties

        public String Id
        {
            get
            {
                return _id;
            }
        }

		#endregion Properties

		#endregion

		#region Timestamp handling

        #region Properties
        /// <summary>
        /// Server side only (asserted). Returns the oldest outstanding transaction stamp, or the
        /// current reference time when none is outstanding, minus one second. A non-empty list is
        /// logged as a collision, with the name that allocated the oldest stamp.
        /// </summary>
        public VallaraTimestamp ImportTimestamp
        {
            get
            {
                VallaraCore.Assert(VallaraCore.IsServerSide);
                lock (_transactionStamps.SyncRoot)
                {
                    int count = _transactionStamps.Count;
                    // Stamps are appended in allocation order, so index 0 is the oldest one still
                    // held.
                    VallaraTimestamp timestamp = (count == 0) ?
                          ReferenceTimestamp : (VallaraTimestamp)_transactionStamps[0];

                    if (count != 0)
                    {
                        lock (_transactionStampsDebug.SyncRoot)
                        {
                            string fullName = (string)_transactionStampsDebug[0];
                            VallaraLog.Warning("TSTAMP_COLLIDE",
                                           "timestamp collision" +
                                           ": count=" + count +
                                           " oldest=" + timestamp +
                                           " from=" + fullName);
                        }
                    }

                    // One second earlier: an oldest stamp of 12:00:05 gives 12:00:04.
                    return timestamp.MinusMillis(1000);
                }
            }
        }

        /// <summary>
        /// The current time with milliseconds dropped; virtual so subclasses can supply another
        /// clock.
        /// </summary>
        public virtual VallaraTimestamp ReferenceTimestamp
        {
            get { return new VallaraTimestamp().WithoutMillis(); }
        }
        #endregion Properties

        #region Methods
        
        #region AllocTransactionStamp

        /// <summary>
        /// Stores the stamp and the caller's name at the same index; ReleaseTransactionStamp relies
        /// on that pairing.
        /// </summary>
        public VallaraTimestamp AllocTransactionStamp(String fullName)
        {
            lock (_transactionStamps.SyncRoot)
            {
                VallaraTimestamp stamp = ReferenceTimestamp;
                _transactionStamps.Add(stamp);
                _transactionStampsDebug.Add(fullName);
                return stamp;
            }
        }

        #endregion
        
        #region ReleaseTransactionStamp

        public void ReleaseTransactionStamp(VallaraTimestamp stamp)
        {
            lock (_transactionStamps.SyncRoot)
            {
                // The stamp's index removes both entries of the pair.
                int index = _transactionStamps.IndexOf(stamp);
                _transactionStamps.RemoveAt(index);
                _transactionStampsDebug.RemoveAt(index);
            }
        }
        #endregion
        
        #region _clearTransactionStamps

        /// <summary>
        /// Takes the stamp lock, then the name lock, the same order ImportTimestamp uses.
        /// </summary>
        private void _clearTransactionStamps()
        {
            lock (_transactionStamps.SyncRoot)
            {
                lock (_transactionStampsDebug.SyncRoot)
                {
                    _transactionStamps.Clear();
                    _transactionStampsDebug.Clear();
                }
            }
        }
        #endregion
        #endregion Methods

		#endregion

		#region Database initialization

		#region Variables

        private bool _needsInvalidateHint;

        #region Variables relatives to configuration and creation of DB tables.

        /// <summary>
        /// Set of factories that have been automatically configured (table creation and schema upgrade)
        /// </summary>
        private List<String> _configuredFactories;

        /// <summary>
        /// These launchers are static, so those set by a main cache are also passed by caches
        /// initialized later in the process.
        /// </summary>
        private static PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate _offLineCommandsLauncher = null;
        private static PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate _onLineCommandsLauncher = null;

        /// <summary>
        /// The database schema, shared process-wide and read lazily by GetDbSchema; ResetSchema and
        /// the reload paths set it back to null.
        /// </summary>
        private static PrinoraSqlDialect.DbSchema _dbSchema = null;
        #endregion Variables relatives to configuration and creation of DB tables.

		#endregion Variables

		#region Properties

        public bool NeedsInvalidateHint
        {
            get { return _needsInvalidateHint; }
            set { _needsInvalidateHint = value; }
        }



		#endregion Properties

		#region Methods

		#region Table and index names

		/// <summary>
		/// The factory builds the name from this cache's connection info; prefixed chooses the form
		/// with the table prefix.
		/// </summary>
		public string GetTableName(VallaraBaseObject.Factory factory, bool prefixed)
		{
			return factory.GetTableName(ConnectionInfo, prefixed);
		}

		public string TablePrefix
		{
			get { return _connectionInfo.TablePrefix; }
		}

		/// <summary>
		/// A secondary key of a class is named SK_ plus the class's table name; any other index
		/// keeps its own name. With prefix X_ and table Order this gives X_SK_Order.
		/// </summary>
		public string GetIndexName(VallaraIndex index, bool prefixed)
		{
			string baseName = null;
			if (index.IsSecondaryKey && index.DeclaringClass != null)
				baseName = "SK_" + index.DeclaringClass.TableName;

			if (String.IsNullOrEmpty(baseName))
				baseName = index.Name;

			return GetIndexName(baseName, prefixed);
		}

		public string GetIndexName(string indexBaseName, bool prefixed)
		{
			return prefixed ? TablePrefix + indexBaseName : indexBaseName;
		}

		#endregion

		#region HasAlreadyBeenConfigured

		/// <summary>
		/// This method indicates whether the given Factory of objects has already been configured (completed of tables and schema)
		/// </summary>
		/// <param name="factory">the factory to test</param>
		/// <returns>true if the given factory has already been configured</returns>
		internal bool HasAlreadyBeenConfigured(VallaraBaseObject.Factory factory)
		{
			// The list is created lazily and cleared by ResetSchema. Entries are table names,
			// prefixed when the dialect has extra columns.
			if (_configuredFactories == null)
				_configuredFactories = new List<string>();

			string l_fullTableName = GetTableName(factory, ConnectionInfo.Dialect.HasExtraColumns());

			return _configuredFactories.Contains(l_fullTableName);
		}

		#endregion

		#region MarkAsConfigured

		/// <summary>
		/// This method mark the specified factory as configured
		/// </summary>
		/// <param name="factory">the Factory to mark as configured</param>
		internal void MarkAsConfigured(VallaraBaseObject.Factory factory)
		{
			if (_configuredFactories == null)
				_configuredFactories = new List<string>();

			string l_fullTableName = GetTableName(factory, ConnectionInfo.Dialect.HasExtraColumns());
			// Marking an already configured table again has no effect.
			if (!_configuredFactories.Contains(l_fullTableName))
				_configuredFactories.Add(l_fullTableName);
		}

		#endregion

		#region _callBeforeCreateDatabaseSQLScriptsBeforeCreateTable

		/// <summary>
		/// Reads the database's meta-model version when the information table exists, otherwise
		/// uses 0, and runs the world's pre-create upgrade scripts from that version. A database at
		/// 3 with a world at 5 runs scripts from 3; a database at 6 with a world at 5 throws.
		/// </summary>
		private void _callBeforeCreateDatabaseSQLScriptsBeforeCreateTable(VallaraSqlConnection cnx, VallaraCache cache, ref bool reloadSchema)
		{
			bool subReloadSchema;
            int databaseBizlogVersion;

			if (cnx.HasTable(cache.GetTableName(World.InformationManagerFactory.InformationFactory, cnx.ConnectionInfo.Dialect.HasExtraColumns())))
			{
                databaseBizlogVersion = cnx.Dialect.ReadBizlogMetaVersionFromDb(cache, cnx);
                
                if (databaseBizlogVersion > _world.BizlogMetaModelVersion) 
                  throw new VallaraException(World.DetailedMessageProvider.BizlogMetaModelVersionMismatch(databaseBizlogVersion, _world.BizlogMetaModelVersion));
			}
            else
            {
                databaseBizlogVersion = 0;
            }

			cnx.ResetTableNames();
            _world.ExecuteUpgradeDatabaseSQLScriptsBeforeCreateTable(this, databaseBizlogVersion, cnx, out subReloadSchema);
			// Only raises reloadSchema and never lowers it, so an earlier request survives.
			reloadSchema = reloadSchema || subReloadSchema;
		}

		#endregion

		#region _callUpgradeDatabaseSQLScriptsAfterCreateTable

		/// <summary>
		/// Same version check once the tables exist; the version is read unconditionally here
		/// because the information table has been created by now.
		/// </summary>
		private void _callUpgradeDatabaseSQLScriptsAfterCreateTable(VallaraSqlConnection cnx, VallaraCache cache, ref bool reloadSchema)
		{
			bool subReloadSchema;

            int databaseBizlogVersion = cnx.Dialect.ReadBizlogMetaVersionFromDb(cache, cnx);

            if (databaseBizlogVersion > _world.BizlogMetaModelVersion) 
                throw new VallaraException(World.DetailedMessageProvider.BizlogMetaModelVersionMismatch(databaseBizlogVersion, _world.BizlogMetaModelVersion));

            _world.ExecuteUpgradeDatabaseSQLScriptsAfterCreateTable(this, databaseBizlogVersion, cnx, out subReloadSchema); //  (The database version upgraded here)
			reloadSchema = reloadSchema || subReloadSchema;
		}

		#endregion

		#region ReadDbSchema

		/// <summary>
		/// This method read the complete database schema
		/// </summary>
		/// <param name="connection"></param>
		/// <returns></returns>
		internal PrinoraSqlDialect.DbSchema GetDbSchema(VallaraSqlConnection connection)
		{
			// Read once into a static field shared by every cache; the connection goes to the
			// dialect as given, and GetDbSchema may be called with null.
			if (_dbSchema == null)
			{
				DateTime l_timeStart = DateTime.Now;
				VallaraLog.Debug("READ_DB_SCHEMA(1) : Start reading the schema from Db");
                _dbSchema = ConnectionInfo.Dialect.ReadDbSchema(connection);

				VallaraLog.Debug("READ_DB_SCHEMA(1) : Reading done, duration = " + (DateTime.Now - l_timeStart).ToString());
			}

			return _dbSchema;

		}

		#endregion

		#region _listObsoleteTables

		private void _listObsoleteTables()
		{
			PrinoraSqlDialect.DbSchema l_Schema = GetDbSchema(null);
			if (l_Schema != null)
			{
				List<string> tablesToRemove = new List<string>();
				foreach (PrinoraSqlDialect.TableSchema tableSchema in l_Schema.Tables)
				{
					tablesToRemove.Add(tableSchema.Name);
				}

				foreach (VallaraDomain domain in _world.Domains)
				{
					VallaraBaseObject.Factory classFactory = domain as VallaraBaseObject.Factory;
					if (classFactory == null || ! classFactory.HasTable)
						continue;

					tablesToRemove.Remove(classFactory.TableName);
				}
			}
		}

		#endregion

		#region InitializeTables

		/// <summary>
		/// This method initialize the schema and creates all the necessary tables for the current instance.
		/// </summary>
		public void InitializeTables()
		{
			// Lock the whole cache
            using (PrinoraLocker.CreateUserLock("VallaraCache.InitializeTables." + Name, MainManager, UseDistributedCache))
			{
				// After one failure the stored PrinoraFatalException is rethrown on every later call.
				// RootObject rethrows it too.
				if (_fatalException != null)
				{
					// Rethow any captured exception.
					throw _fatalException;
				}

				// A cache that is not the main cache keeps both lists null and reuses the static
				// launchers as they stand.
				List<string> offLineCommands = null;
				List<string> onLineCommands = null;

				if (IsMainCache)
				{
					// A main cache clears the static launchers first, so without the configuration
					// flags no script is collected.
					_offLineCommandsLauncher = null;
					_onLineCommandsLauncher = null;
					offLineCommands = new List<string>();

					// The offline script needs the online flag too. Each launcher stores every
					// command with a trailing semicolon, adding one when missing.
					if (PrinoraCacheConfigContainer.GenerateMigrationOnLineScript)
					{
						VallaraLog.Info("MIGRATION" ,"Starting the generation of onLine migration scripts for cache " +
							World.Name + ", prefix = " + TablePrefix);
						onLineCommands = new List<string>();
						_onLineCommandsLauncher = delegate(IEnumerable<String> sqlCommands)
						{
							foreach (String s in sqlCommands)
							{
								if (s.EndsWith(";"))
									onLineCommands.Add(s);
								else
									onLineCommands.Add(s + ";");
							}
						};

						if (PrinoraCacheConfigContainer.GenerateMigrationOffLineScript)
						{
							VallaraLog.Info("MIGRATION" ,"Starting the generation of offLine migration scripts for cache " +
								World.Name + ", prefix = " + TablePrefix);
							offLineCommands = new List<string>();
							_offLineCommandsLauncher = delegate(IEnumerable<String> sqlCommands)
							{
								foreach (String s in sqlCommands)
								{
									if (s.EndsWith(";"))
										offLineCommands.Add(s);
									else
										offLineCommands.Add(s + ";");
								}
							};
						}
					}
					else if (PrinoraCacheConfigContainer.GenerateMigrationOffLineScript)
						VallaraLog.Warning("MIGRATION" ,"GenerateMigrationOffLineScript flag has been ignored since GenerateMigrationOnLineScript flag is not set");
				}

				try
				{
					// Any failure is wrapped once in a PrinoraFatalException, stored and thrown;
					// later calls and RootObject rethrow that same instance.
					InitializeTables(_offLineCommandsLauncher, _onLineCommandsLauncher);
				}
				catch (Exception e)
				{
					_fatalException = new PrinoraFatalException(e, VallaraMetaStringsBase.ErrorCouldNotInitializeTheCache);
					throw _fatalException;
				}

				if (IsMainCache)
				{
					if (PrinoraCacheConfigContainer.GenerateMigrationOnLineScript)
					{
						// Scripts go into the scripts folder under CommonFolder, named by start
						// time as yyyyMMdd-HHmmss followed by -onLine.sql or -offLine.sql.
						string path = VallaraApplicationData.CommonFolder + "\\scripts";
						DateTime now = DateTime.Now;

						string basePath = path + "\\" + now.ToString("yyyyMMdd-HHmmss");

						string onLinePath = basePath + "-onLine.sql";

						Directory.CreateDirectory(path);

						VallaraLog.Info("MIGRATION", "Online script successfully generated (" + World.Name + ", prefix = " + TablePrefix + ")");
						// Each file starts with a dialect-formatted comment header, followed by
						// one command per line.
						string commandText = ConnectionInfo.Dialect.ConvertToComment(VallaraMetaStrings.GeneratedMigrationScriptHeaderOnLine(now)) + String.Join(Environment.NewLine, onLineCommands.ToArray());
						VallaraFile.SaveText(onLinePath, commandText);
						VallaraLog.Info("MIGRATION", "On-line script saved to '" + onLinePath + "'");

						if (PrinoraCacheConfigContainer.GenerateMigrationOffLineScript)
						{
							VallaraLog.Info("MIGRATION", "Offline script successfully generated (" + World.Name + ", prefix = " + TablePrefix + ")");

							string offLinePath = basePath + "-offLine.sql";
							string commandText2 = ConnectionInfo.Dialect.ConvertToComment(VallaraMetaStrings.GeneratedMigrationScriptHeaderOffLine(now)) + String.Join(Environment.NewLine, offLineCommands.ToArray());
							VallaraFile.SaveText(offLinePath, commandText2);
							VallaraLog.Info("MIGRATION", "Off-line script saved to '" + offLinePath + "'");

							// After the offline script is written the method throws, so startup
							// stops once both scripts exist.
							throw new VallaraException("Migration offLine scripts have been successfully generated");
						}
					}
				}
				return;
			}
		}

		#endregion

		#region Connection pool

		/// <summary>
		/// Returns the connection pool used by the cache.
		/// Useful if the implementation of your application consisted in using the connection pool with another Factory.
		/// </summary>
		public VallaraSqlConnectionPool ConnectionPool
		{
			get { return _pool; }
		}

		#endregion

        /// <summary>
        /// Drops the static database schema and the configured-factories list, so both are rebuilt
        /// on next use.
        /// </summary>
        public void ResetSchema()
        {
			_dbSchema = null;
			_configuredFactories = null;
        }

        /// <summary>
        /// Initializes the schemas, creates the missing tables and columns and starts the cache;
        /// when the dialect supports it, a failure is retried with privileged credentials.
        /// </summary>
        internal void InitializeTables(PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate offLineCommandsLauncher,
										PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate onLineCommandsLauncher)
		{
			// Collect all columns to be added on tables after create table and before to configure
			// By default initialize an empty array(Keep the previous behavior)
			Dictionary<VallaraBaseObject.Factory, List<VallaraProperty>> l_preCreatedColumnsByFactory =
				new Dictionary<VallaraBaseObject.Factory, List<VallaraProperty>>();

            // Dialects that support escalation run the whole sequence on one connection. On
            // failure they retry with privileged credentials taken from IPrinoraCacheEventService.
            if ( ConnectionInfo.Dialect.SupportEscalatedPrivileged )
            {
                // Escalation path: schema setup, table creation and startup all share one
                // connection.
                using (VallaraSqlConnection tmpCnx = AllocDbConnection())
                {
                    try
                    {
                        _world.InitSchemas(tmpCnx, this);
                        _createMissingTablesAndColumns(tmpCnx, l_preCreatedColumnsByFactory, offLineCommandsLauncher, onLineCommandsLauncher);
                        _updateSchemaAndStartCache(tmpCnx, l_preCreatedColumnsByFactory, offLineCommandsLauncher, onLineCommandsLauncher);
                    }
                    catch(Exception exc)
                    {
                        // Sql server typically throw an exception when the current login is not allowed to create schema.

                        VallaraLog.Warning("CACHE", "InitializeTables failed, give one more try with escalated privileged");
                        VallaraLog.Exception(exc);

                        // Privileged credentials come from the registered
                        // IPrinoraCacheEventService; without that service the first error is
                        // rethrown wrapped.
                        IPrinoraCacheEventService eventService = PrinoraServiceContainer.Instance.GetService<IPrinoraCacheEventService>();
                        if (eventService != null)
                        {
                            string priviliegedLogin;
                            string priviliegedPwd;

                            eventService.NeedPrivilegedDbCredentials(out priviliegedLogin, out priviliegedPwd);

                            // Same url, schema and prefix as the current connection info, with
                            // only login and password changed; InitSchemas is not run again.
                            PrinoraSqlConnectionInfo privilegedInfo = new PrinoraSqlConnectionInfo(ConnectionInfo.Dialect, ConnectionInfo.Url, priviliegedLogin, priviliegedPwd, ConnectionInfo.SchemaName, ConnectionInfo.TablePrefix);
                            using (VallaraSqlConnection cnx = ConnectionPool.AllocDbConnection(privilegedInfo))
                            {
                                try
                                {
                                    _createMissingTablesAndColumns(cnx, l_preCreatedColumnsByFactory, offLineCommandsLauncher, onLineCommandsLauncher);
                                    _updateSchemaAndStartCache(cnx, l_preCreatedColumnsByFactory, offLineCommandsLauncher, onLineCommandsLauncher);
                                }
                                catch (Exception)
                                {
                                    // A failed retry reports the first exception, not the retry's.
                                    throw new VallaraException(exc, "Error in InitializeTables");
                                }
                            }
                        }
                        else
                        {
                            throw new VallaraException(exc, "Error in InitializeTables");
                        }
                    }
                }
            }
            else
            {
                try
                {

					// Without escalation, schema and table steps share one connection that is
					// closed before startup. Startup receives null, so each manager allocates its
					// own connection.
					using (VallaraSqlConnection cnx = AllocDbConnection())
					{
						_world.InitSchemas(cnx, this);
						_createMissingTablesAndColumns(cnx, l_preCreatedColumnsByFactory, offLineCommandsLauncher, onLineCommandsLauncher);
					}

                    _updateSchemaAndStartCache(null, l_preCreatedColumnsByFactory, offLineCommandsLauncher, onLineCommandsLauncher);
                }
                catch (Exception exc)
                {
                    // Sql server typically throw an exception when the current login is not allowed to create schema.
                    VallaraLog.Warning("CACHE", "InitializeTables failed, give one more try with escalated privileged");
                    VallaraLog.Exception(exc);

                    // The failure is logged and rethrown unchanged.
                    throw;
                }
            }
		}

		/// <summary>
		/// Runs the pre-create scripts, creates tables, reloads the schema if needed, creates
		/// missing columns for each factory not yet configured, then runs the post-create scripts.
		/// On any failure the schema state is reset and the exception rethrown.
		/// </summary>
		private void _createMissingTablesAndColumns(VallaraSqlConnection connection, 
													IDictionary<VallaraBaseObject.Factory, List<VallaraProperty>> preCreatedColumnsByFactory,
													PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate offLineCommandsLauncher, 
													PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate onLineCommandsLauncher)
		{
			try
			{
				bool reloadSchema = false;

				_callBeforeCreateDatabaseSQLScriptsBeforeCreateTable(connection, this, ref reloadSchema);

                _world.CreateTables(connection, this, offLineCommandsLauncher);

                if (reloadSchema)
                {
                    // Scripts that changed the structure force a fresh schema read before columns
                    // are compared.
                    _dbSchema = null;
                    GetDbSchema(connection);
                }

                foreach (VallaraDomain domain in _world.Domains)
                {
                    VallaraBaseObject.Factory classFactory = domain as VallaraBaseObject.Factory;
                    if (classFactory == null || !classFactory.HasTable)
                        continue;

                    // Don't configure twice
                    if (HasAlreadyBeenConfigured(classFactory))
                    {
                        continue;
                    }

                    // Pre-create the missing columns before class map initialization
					if (PrinoraCacheConfigContainer.VerifyTables && PrinoraCacheConfigContainer.FixMissingColumns || classFactory is IPrinoraSystemFactory && PrinoraCacheConfigContainer.FixSystemTables)
					{
							// Runs when VerifyTables and FixMissingColumns are both set, or for
							// system factories when FixSystemTables is set, since && binds tighter
							// than ||. Added columns are recorded per factory for the later table
							// configuration.
							List<VallaraProperty> properties = PrinoraSqlSchemaUpgrader.CreateMissingColumns(connection,
																									 this, classFactory,
																									 offLineCommandsLauncher);

						preCreatedColumnsByFactory[classFactory] = properties;

						// Any added column marks the schema for reload.
						if (properties.Count > 0)
						{
							reloadSchema = true;
						}
					}
                }

                _callUpgradeDatabaseSQLScriptsAfterCreateTable(connection, this, ref reloadSchema);

                // Here the reload only clears the cached schema; the next GetDbSchema reads it
                // again.
                if (reloadSchema)
                {
                    _dbSchema = null;
                }
            }
			catch (Exception e)
			{
				VallaraLog.Exception(e);
                ResetSchema();
                throw;
			}
		}

		/// <summary>
		/// Startup order: information, sequence, export and diagnostics managers, then the world's
		/// table, security and data initialization, then FixInformations. connection may be null,
		/// in which case each step allocates its own.
		/// </summary>
		private void _updateSchemaAndStartCache(VallaraSqlConnection connection, Dictionary<VallaraBaseObject.Factory, List<VallaraProperty>> preCreatedColumnsByFactory, PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate offLineCommandsLauncher, PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate onLineCommandsLauncher)
		{
			try
			{
				_createInformationsManager(connection, preCreatedColumnsByFactory, offLineCommandsLauncher, onLineCommandsLauncher);
				_createSequenceManager(connection, offLineCommandsLauncher, onLineCommandsLauncher);
				_createExportManager(connection, offLineCommandsLauncher, onLineCommandsLauncher);
				_createDiagnosticManager(offLineCommandsLauncher, onLineCommandsLauncher);

                _world.InitTables(connection, this, preCreatedColumnsByFactory, offLineCommandsLauncher, onLineCommandsLauncher);
                _world.InitializeSecurityItems(this);
                _world.InitializeTables(connection, this);

                _informationManager.FixInformations();
                // A main cache releases the static schema once started; on failure every cache
                // resets it.
                if (IsMainCache) ResetSchema();
			}
			catch (Exception e)
			{
				VallaraLog.Exception(e);
                ResetSchema();
				throw;
			}

		}

		#endregion




		#endregion
		#region Access to Global data store

		#region Methods

        /// <summary>
        /// This method returns the counter (see PrinoraCounter). Common counters can be used to create unique value in a distributed context(several applications shares the same database).
        /// </summary>
        /// <param name="sequenceName">name of counter sought</param>
        /// <returns></returns>
        public object AllocateCommonCounter(string sequenceName)
        {
            // Without a sequence manager the counter comes from VallaraApplicationData instead of the
            // database.
            if( _sequenceManager == null )
                return VallaraApplicationData.AllocateCommonCounter(sequenceName);

            // Looks the counter up as a sequence and creates it on first use, then allocates one
            // value and commits the sequence right away.
            VallaraSequenceObject l_counterSequence = _sequenceManager.GetSequenceByName(sequenceName);
            if (l_counterSequence == null)
            {
                l_counterSequence = this.InitCommonCounter(sequenceName);
            }

            Object l_value = l_counterSequence.AllocateValue();
            using (VallaraSqlConnection cnx = AllocDbConnection())
            {
                _sequenceManager.AddModifiedSequence(l_counterSequence);
                // The counter is marked modified, and the popped modified sequences are committed
                // on a fresh connection.
                _sequenceManager.CommitModifiedSequences(cnx, _sequenceManager.PopModifiedSequences());
            }

            return l_value;
        }

        public VallaraSequenceObject InitCommonCounter(String sequenceName)
        {
            // Locks the cache instance and checks again inside the lock, so concurrent first calls
            // through this method create the counter only once.
            lock (this)
            {
                VallaraSequenceObject l_tmp = _sequenceManager.GetSequenceByName(sequenceName);
                if (l_tmp != null)
                    return l_tmp;

                // Don't exist, has to initialize it.
                int l_baseCounter = VallaraApplicationData.AllocateCommonCounter(sequenceName); // (Safe allocation of the initial point for the counter)
                // Once its value has seeded the database sequence, the application-data setting is
                // removed.
                VallaraApplicationData.RemoveCommonSettings(sequenceName);

                l_tmp = _sequenceManager.CreateSequence(sequenceName, l_baseCounter);
                using (VallaraSqlConnection cnx = AllocDbConnection())
                {
                    this._sequenceManager.AddModifiedSequence(l_tmp);
                    this._sequenceManager.CommitModifiedSequences(cnx, this._sequenceManager.PopModifiedSequences());
                }

                return l_tmp;
            }
        }


        #endregion Methods

		#endregion

		#region Cache data

		#region Variables

        private int _replicationTick = 0;
		
        // local work variables (synchronization)
        private bool _isMainCache = true;

		/// <summary>
		/// Sentinel head of the circular tracker list; InitializeChangeTracker creates it once.
		/// </summary>
		private VallaraClassChangeTracker _trackerHead;

		// Timestamps protection from race
		private VallaraArrayList _transactionStamps = new VallaraArrayList();    // VallaraTimestamps
        /// <summary>
        /// Parallel to _transactionStamps: the same index holds the name passed to
        /// AllocTransactionStamp.
        /// </summary>
        private VallaraArrayList _transactionStampsDebug = new VallaraArrayList();  // string fullNames

        /// <summary>
        /// This cache's own total of objects removed by PurgeDeadReferences; the purger thread
        /// updates the static total.
        /// </summary>
        private int _purgedObjectsCount;
        private static int _totalPurgedObjectsCount = 0;

        private static int _totalCollectionDbLoadCount = 0;
        private static int _totalCollectionDbReloadCount = 0;
        private static int _totalCollectionCacheHitCount = 0;

		#endregion Variables

		#region Properties

        /// <summary>
        /// Defaults to true. A main cache owns the migration-script launchers and releases the
        /// static schema after startup.
        /// </summary>
        public bool IsMainCache
        {
            get { return _isMainCache; }
            set { _isMainCache = value; }
        }

        public int ReplicationTick
        {
            get { return _replicationTick; }
        }

        public void IncrementReplicationTick()
        {
            _replicationTick++;
        }

        #region DistributedInfo

        #region Properties

        /// <summary>
        /// Read from the connection info on every access.
        /// </summary>
        public bool UseDistributedCache
        {
            get { return ConnectionInfo.UseDistributedCache; }
        }

        /// <summary>
        /// Equal to Name, and used as the key of the distributed info entry.
        /// </summary>
        public String DistributedKey
        {
            get { return Name; }
        }

        String IPrinoraAppFabricDistributable.DistributedKey
        {
            get { return this.DistributedKey; }
        }

        /// <summary>
        /// The AppFabric driver chooses the region for cache-type objects.
        /// </summary>
        internal string DistributedRegionName
        {
            get
            {
                return PrinoraAppFabricHelper.Driver.GetRegionName(this, PrinoraAppFabricObjectTypeEnum.Cache);
            }
        }

        String IPrinoraAppFabricDistributable.DistributedRegionName
        {
            get { return DistributedRegionName; }
        }

        String IPrinoraAppFabricLockable.LockCacheName
        {
            get { return this.Name; }
        }

        String IPrinoraAppFabricLockable.LockDistributedKey
        {
            get { return this.DistributedKey; }
        }

        /// <summary>
        /// When the last distributed lock was acquired; null until the first one.
        /// </summary>
        private DateTime? _lastDistributedLockDateTime = null;

        /// <summary>
        /// True before the first distributed lock and whenever the last one is older than
        /// CacheLocksMinIntervalInMillis. With a 500 ms interval, a lock taken 200 ms ago gives
        /// false.
        /// </summary>
        public bool ShouldSetDistributedLock
        {
            get { 
                if(_lastDistributedLockDateTime == null) return true;
                else
                {
                    DateTime now = DateTime.UtcNow;
                    double deltaInMillis = (now - _lastDistributedLockDateTime.Value).TotalMilliseconds;
                    if(deltaInMillis > PrinoraAppFabricHelper.Driver.CacheLocksMinIntervalInMillis)
                    {
                        return true;
                    }
                    else
                        return false;
                }
            }
        }

        /// <summary>
        /// Called back when a distributed lock is acquired; records the time that
        /// ShouldSetDistributedLock compares against.
        /// </summary>
        void IPrinoraAppFabricLockable.OnDistributedLockAcquired()
        {
            _lastDistributedLockDateTime = DateTime.UtcNow;
        }

        bool IPrinoraAppFabricDistributable.ShouldBeDistributed
        {
            get { return this.ShouldBeDistributed; }
        }

        internal bool ShouldBeDistributed
        {
            get { 
                return true;
            }
        }

        /// <summary>
        /// Version handle returned by the driver on the last get or put; null means the next read
        /// is a first, full read.
        /// </summary>
        private object _currentDistributedInfoVersion = null;

        /// <summary>
        /// When the shared entry was last actually fetched; used to space out later reads.
        /// </summary>
        VallaraTimestamp _lastReadDistributedInfoDateTime;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Stores the info and keeps the version the driver returns for later newer-than checks.
        /// </summary>
        private void _writeDistributedInfo(DistributedInfo infos)
        {
            _currentDistributedInfoVersion = PrinoraAppFabricHelper.Driver.Put(
                                                PrinoraAppFabricHelper.Driver.GetRegionName(this, PrinoraAppFabricObjectTypeEnum.Cache), 
                                                this.DistributedKey, 
                                                infos, 
                                                "VallaraCache._writeDistributedInfo");
        }

        /// <summary>
        /// Forgets the stored version, so the next read fetches the entry from scratch, and resets
        /// every class map's distributed state; the class maps are copied to a list first.
        /// </summary>
        internal void ResetDistributedInfos()
        {
            VallaraLog.Info(VallaraLog.LogDomains.DistributedCache, "RESET", 
                "DistributedInfo of cache '" + this.Name + "' has been reset.");

            _currentDistributedInfoVersion = null;

            List<VallaraClassMap> classMaps = new List<VallaraClassMap>(_classMaps.Values);

            foreach (VallaraClassMap classMap in classMaps)
                classMap.ResetDistributedInfos();
        }

        /// <summary>
        /// First read (no version yet): fetches the entry and creates it from the local tick when
        /// absent. Later reads, unless forced, return the local values without contacting the store
        /// when within CacheResynchronizationPeriodInMillis. Otherwise the entry is fetched only if
        /// newer, with the local values as fallback.
        /// </summary>
        private DistributedInfo _readDistributedInfo(bool forceResynchronization)
        {
            DistributedInfo distributedInfo;

            if(_currentDistributedInfoVersion == null)
            {
                distributedInfo = PrinoraAppFabricHelper.Driver.Get<DistributedInfo>(
                    PrinoraAppFabricHelper.Driver.GetRegionName(this, PrinoraAppFabricObjectTypeEnum.Cache), 
                    this.DistributedKey, 
                    out _currentDistributedInfoVersion, 
                    "VallaraCache._readDistributedInfo (first sync)");

                if(distributedInfo == null)
                {
                    distributedInfo = new DistributedInfo(this);
                    this._writeDistributedInfo(distributedInfo);
                }

                _lastReadDistributedInfoDateTime = new VallaraTimestamp();
                return distributedInfo;
            }
            else
            {
                VallaraTimestamp now = new VallaraTimestamp();

                if (!forceResynchronization)
                {
                    // With a 1000 ms period, a read 400 ms after the last one that is not forced
                    // returns the local snapshot.
                    long deltaInMillis = now.Millis - _lastReadDistributedInfoDateTime.Millis;
                    if (deltaInMillis < PrinoraAppFabricHelper.Driver.CacheResynchronizationPeriodInMillis)
                    {
                        return new DistributedInfo(this);
                    }
                }

                // The read time is updated before the fetch is attempted.
                _lastReadDistributedInfoDateTime = now;

                distributedInfo = PrinoraAppFabricHelper.Driver.GetIfNewer<DistributedInfo>(
                    PrinoraAppFabricHelper.Driver.GetRegionName(this, PrinoraAppFabricObjectTypeEnum.Cache), 
                    this.DistributedKey, 
                    ref _currentDistributedInfoVersion, 
                    "VallaraCache._readDistributedInfo(check if newer)");

                if (distributedInfo == null)
                {
                    distributedInfo = new DistributedInfo(this);
                }

                return distributedInfo;
            }
        }

        #endregion Methods

		#endregion

        #endregion

        #endregion

        #region ChangeInfo

        #region Properties

        /// <summary>
        /// Asserts that InitializeChangeTracker has run.
        /// </summary>
        public VallaraClassChangeTracker ChangeTrackerHead
        {
            get
            {
                VallaraCore.Assert(_trackerHead != null);
                return _trackerHead;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Same recursive pattern as invalidation: every DbSyncRoot in list order is held, with the
        /// locker's second argument false, before any tracker is initialized.
        /// </summary>
        private void _syncInitializeChangeTracker(List<VallaraClassMap> classMaps, int lockIndex)
        {
            if (lockIndex < classMaps.Count)
            {
                using (new PrinoraLocker(classMaps[lockIndex].DbSyncRoot, false))
                {
                    _syncInitializeChangeTracker(classMaps, lockIndex + 1);
                }
            }
            else
            {
                foreach (VallaraClassMap classMap in classMaps)
                    classMap.InitializeChangeTracker();
            }
        }

        /// <summary>
        /// Runs once. Collects the class maps of every factory that is neither manager nor root, in
        /// the main world and its module worlds. Duplicates are removed, the list is sorted, and
        /// all trackers are initialized under all their locks.
        /// </summary>
        internal void InitializeChangeTracker()
        {
            if (_trackerHead != null) return;

            _trackerHead = new VallaraClassChangeTracker();

            List<VallaraClassMap> classMaps = new List<VallaraClassMap>();
            List<VallaraBaseWorld> worlds = new List<VallaraBaseWorld>();
            worlds.Add(_world);
            worlds.AddRange(_world.ModuleWorlds);

            foreach (VallaraBaseWorld world in worlds)
            {
                foreach (VallaraDomain domain in world.Domains)
                {
                    VallaraBaseObject.Factory factory = domain as VallaraBaseObject.Factory;
                    if (factory == null || factory.IsManager || factory.IsRoot) continue;

                    VallaraClassMap classMap = GetClassMap(factory);
                    if (!classMaps.Contains(classMap))
                        classMaps.Add(classMap);
                }
            }

            // Sorting gives this path and PurgeDeadReferences the same lock order.
            classMaps.Sort();
            _syncInitializeChangeTracker(classMaps, 0);
        }

        /// <summary>
        /// Walks the circular list from the entry after the head and stops at the head or at the
        /// first tracker whose Tick is not above startTick. Trackers with nothing to report return
        /// null and are skipped.
        /// </summary>
        public VallaraRemotingChangeInfo GetChangeInfo( long startTick ) 
		{
            VallaraCore.Assert(_trackerHead != null);

            VallaraArrayList array = new VallaraArrayList();
            using (new PrinoraLocker(MemorySyncRoot, this.ShouldSetDistributedLock))
			{
				VallaraClassChangeTracker tracker = _trackerHead.Next;
				while( tracker != _trackerHead && tracker.Tick > startTick ) 
				{
					VallaraRemotingChangeInfo.ClassInfo info = tracker.GetChangeInfo( startTick );
					if( info != null ) 
						array.Add( info );
					tracker = tracker.Next;
				}

                VallaraRemotingChangeInfo.ClassInfo[] classes = new VallaraRemotingChangeInfo.ClassInfo[array.Count];
                array.CopyTo(classes);
                // Reports the local _lastCommitTick without refreshing it from the distributed
                // store, together with Id and SessionId.
                return new VallaraRemotingChangeInfo(_lastCommitTick, classes, _id, SessionId);
            }
        }
        #endregion Methods

		#endregion
		#region Cache parameters

		#region Variables

		/// <summary>
		/// One slot per world cache parameter, indexed by parameter.Index; allocated only when the
		/// world is not null.
		/// </summary>
		private object[] _parameterValues;

		#endregion Variables

		#region Methods

		public object GetParameterValue( VallaraCacheParameter parameter ) 
		{
			return _parameterValues[ parameter.Index ];
		}

		public void SetParameterValue( VallaraCacheParameter parameter, object val ) 
		{
			_parameterValues[ parameter.Index ] = val;
		}

		#endregion Methods

		#endregion

		#region Statistics

		#region Methods

		/// <summary>
		/// Resets the statistics of every class map.
		/// </summary>
		internal void ResetStats()
		{
			foreach (VallaraClassMap classMap in _classMaps.Values)
				classMap.ResetStats();
		}

		/// <summary>
		/// Registers factories and their indices with the monitor only when
		/// MonitorCacheRequestsExtended is on; managers and system factories are left out.
		/// </summary>
		private void _registerStatsItem(VallaraBaseWorld world)
		{
			if (!PrinoraCacheConfigContainer.MonitorCacheRequestsExtended) return;

			foreach (VallaraDomain domain in world.Domains)
			{
				VallaraBaseObject.Factory factory = domain as VallaraBaseObject.Factory;
				if (factory == null || factory.IsManager || factory.IsSystem) continue;

				PrinoraCacheMonitorService.Instance.RegisterFactory(factory);
				foreach (VallaraIndex index in factory.Indices)
					PrinoraCacheMonitorService.Instance.RegisterIndex(index);
			}
		}

		#endregion

		#endregion
		#region Objects

		#region Methods

		/// <summary>
		/// Creates a new instance of the named class, bound to the main manager.
		/// </summary>
		public VallaraBaseObject CreateObject(string className)
		{
			VallaraBaseObject.Factory factory = _world.FindFactory(className);
			return factory.NewInstance(MainManager);
		}

		#endregion

		#endregion
		#region Assertions

		#region Methods

		#region _generateInvalidForeignKeyScript

		/// <summary>
		/// Only for Guid primary keys. Appends two alternative SQL statements: one sets the
		/// dangling column to null, the other deletes the row. The column is the first argument of
		/// the reference's index expression.
		/// </summary>
		private void _generateInvalidForeignKeyScript(VallaraBaseObject bizlogInstance, VallaraProperty property, StringBuilder suggestedScript)
		{
			Object oid = bizlogInstance.BizlogContext.PrimaryKey;
			if (!(oid is Guid)) return;

			string columnName = ((VallaraPropertyExpression)((VallaraIndexExpression)property.Expression.SubExpression).Args[0]).Property.ColumnName;
			string tableName = GetTableName(bizlogInstance.GetFactory(), true);
			string sqlGuid = ConnectionInfo.Dialect.FormatGuid(oid);

			suggestedScript.AppendLine("Choose update or delete ...");
			suggestedScript.AppendLine(String.Format("update {0} set {1}=null where InstanceId={2}", tableName, columnName, sqlGuid));
			suggestedScript.AppendLine(String.Format("delete {0} where InstanceId={1}", tableName, sqlGuid));
			suggestedScript.AppendLine();
		}

		#endregion

		#region _verifyForeignKey

		/// <summary>
		/// A reference that resolves to null while some of its key columns hold values is dangling.
		/// Vital relationships are not reported: optional ones are skipped, and mandatory ones may
		/// get their sub-objects created in their own committed transaction. Any other non-null
		/// column marks the key invalid.
		/// </summary>
		private void _verifyForeignKey(VallaraBaseObject bizlogInstance, VallaraProperty property, VallaraErrorContainer errorContainer, StringBuilder suggestedScript, bool withCreateVitalSubObjects)
		{
			if (bizlogInstance.GetPropertyValue(property) == null)
			{
				bool allNulls = true;
				VallaraIndexExpression indexExpression = (VallaraIndexExpression)property.Expression.SubExpression;
				foreach (VallaraPropertyExpression propExpression in indexExpression.Args)
				{
					if (bizlogInstance.GetPropertyValue(propExpression.Property) != null)
					{
						if (!property.IsMandatory && property.IsVitalRelationship)
							continue;

						if (property.IsMandatory && property.IsVitalRelationship)
						{
							if (withCreateVitalSubObjects)
							{
								using (VallaraTransactionScope scope = new VallaraTransactionScope(bizlogInstance.MainManager))
								{
									bizlogInstance.CreateVitalSubObjects(scope.Builder, errorContainer);
									scope.Commit(errorContainer, true);
								}
							}
						}
						else
						{
							allNulls = false;
							break;
						}
					}
				}

				if (!allNulls)
				{
					_generateInvalidForeignKeyScript(bizlogInstance, property, suggestedScript);

					// The error is recorded only when a container is given; the suggested script
					// is written either way.
					if(errorContainer != null) errorContainer.AddError(bizlogInstance, property.Name, VallaraMetaStringsBase.InvalidForeignKey);
				}
			}
		}

		#endregion

		#region _verifyObjectForeignKeys

		/// <summary>
		/// Volatile properties and properties whose domain is not a class factory are skipped.
		/// </summary>
		private void _verifyObjectForeignKeys(VallaraBaseObject bizlogInstance, VallaraErrorContainer errorContainer, StringBuilder suggestedScript, bool withCreateVitalSubObjects)
		{
			foreach (VallaraProperty property in bizlogInstance.GetFactory().Properties)
			{
				if( property.IsVolatile ) continue;

				VallaraBaseObject.Factory propertyFactory = property.Domain as VallaraBaseObject.Factory;
				if (propertyFactory == null) continue;

				_verifyForeignKey(bizlogInstance, property, errorContainer, suggestedScript, withCreateVitalSubObjects);
			}
		}

		#endregion

		#region VerifyForeignKeys

		/// <summary>
		/// Checks every instance of every class that has a table, loading them through
		/// QueryInstances. Returns the suggested script, empty when nothing is dangling.
		/// </summary>
		public String VerifyForeignKeys(VallaraErrorContainer errorContainer)
		{
			return VerifyForeignKeys(errorContainer, false);
		}

		public String VerifyForeignKeys(VallaraErrorContainer errorContainer, bool withCreateVitalSubObjects)
		{
			StringBuilder suggestedScript = new StringBuilder();

			foreach (VallaraBaseObject.Factory domain in _world.Classes)
			{
				if (!domain.HasTable) continue;

				foreach (VallaraBaseObject bizlogInstance in this.QueryInstances(domain))
				{
					_verifyObjectForeignKeys(bizlogInstance, errorContainer, suggestedScript, withCreateVitalSubObjects);
				}
			}

			return suggestedScript.ToString();
		}

		/// <summary>
		/// Creates the vital sub-objects of every instance inside the caller's transaction;
		/// committing it is left to the caller.
		/// </summary>
		public void FixVitalSubObjects(VallaraTransactionScope scope, VallaraErrorContainer errorContainer)
		{
			foreach (VallaraBaseObject.Factory domain in _world.Classes)
			{
				if (!domain.HasTable) continue;
				foreach (VallaraBaseObject bizlogInstance in this.QueryInstances(domain))
					bizlogInstance.CreateVitalSubObjects(scope.Builder, errorContainer);
			}
		}

		#endregion

		#endregion

		#endregion
		#region Start environment

		#region Variables

        private bool _isOffLine;

		#endregion Variables

		#region Properties

        /// <summary>
        /// Going off line closes pooled connections. Coming back invalidates the cache without
        /// closing connections. Setting the current value again does nothing.
        /// </summary>
        public bool IsOffLine
        {
            get { return _isOffLine; }
            set
            {
                if (_isOffLine == value) return; // do nothing, compliance with legacy implementation

                _isOffLine = value;
                // report
                String ev = _isOffLine ? "CACHE_OFF_LINE" : "CACHE_ON_LINE";
                VallaraLog.Info(ev, "Changing online state of cache ["+this.DisplayString+"], '" + ConnectionInfo.Dialect.Url + "'");


                if (_isOffLine)
                {
                    // close tcp connection (important to release SQL locks)
                    _pool.CloseAllConnections(ConnectionInfo);
                }
                else
                {
                    // this will force a commit tick computation : that will force the invalidation of every cache instance
                    this._tryToInvalidate(false);
                    VallaraLog.Info(ev, "Cache has been invalidated, current session = " + this.SessionId);
                }
            }
        }
		#endregion Properties

		#endregion

		/// <summary>
		/// Counts rows in the database on a fresh connection.
		/// </summary>
		public int GetSelectCount(VallaraBaseObject.Factory factory, String where)
		{
			using( VallaraSqlConnection cnx = AllocDbConnection() )
			{
				return cnx.SelectCount( this, factory, where );
			}
		}

        /// <summary>
        /// Same count, on a connection supplied by the caller.
        /// </summary>
        internal int GetSelectCount( VallaraSqlConnection cnx, VallaraBaseObject.Factory factory, String where)
        {
            return cnx.SelectCount(this, factory, where);
        }

        /// <summary>
        /// Resolves factory, class map, index and index map in turn, throwing a specific error at
        /// the first one missing.
        /// </summary>
        internal VallaraIndexMap GetIndexMap(String factoryName, String nameOfUniqueIndex)
        {
            VallaraBaseObject.Factory factory = World.LookupDomain(factoryName) as VallaraBaseObject.Factory;
            if(factory == null) throw new VallaraException("Wrong factory name " + factoryName);

            VallaraClassMap classMap = GetClassMap(factory);
            if (classMap == null) throw new VallaraException("No classmap for factory " + factoryName);

            VallaraIndex index = factory.GetIndexByName(nameOfUniqueIndex);
            if (index == null) throw new VallaraException("Invalid index name " + nameOfUniqueIndex);

            VallaraIndexMap indexMap = classMap.GetIndexMap(index);
            if (indexMap == null) throw new VallaraException("No index map for unique index " + nameOfUniqueIndex);

            return indexMap;
        }

        internal PrinoraContext ContextWithNullScope
        {
            get
            {
                return ((PrinoraBaseMainManager)MainManager).ContextWithNullScope;
            }
        }

        #region static methods

        #region cache register

        /// <summary>
        /// Both Id and Name point to this instance. A cache whose normalized name equals another's
        /// takes over that Name entry.
        /// </summary>
        private void _register()
		{
			lock(_cachesById.SyncRoot)
			{
                VallaraLog.Debug("Cache '" + Id + "' is registered, '" + DisplayString + "'.");

				_cachesById[Id] = new WeakReference(this);
				_cachesById[Name] = new WeakReference(this);
			}
		}

        #region GetCacheByDisplayName

        /// <summary>
        /// Linear scan that skips collected caches and caches without a root object. Each cache
        /// appears under two keys, but the first match returns.
        /// </summary>
        public static VallaraCache GetCacheByDisplayName(String displayName)
        {

            lock (_cachesById.SyncRoot)
            {
                foreach (DictionaryEntry kvp in _cachesById)
                {
                    VallaraCache cache = (VallaraCache)((WeakReference)kvp.Value).Target;
                    if (_shouldFilterCache(cache, false))
                        continue;

                    if (cache.DisplayName == displayName)
                        return cache;
                }
            }
            return null;
        }
        #endregion

        #region GetCacheByName

        /// <summary>
        /// Direct lookup by key, which may be an Id or a Name; a filtered cache gives null.
        /// </summary>
        internal static VallaraCache GetCacheByName(String cacheName)
        {
            lock (_cachesById.SyncRoot)
            {
                WeakReference wr = (WeakReference)_cachesById[cacheName];

                if (wr == null) return null;

                VallaraCache cache = (VallaraCache)wr.Target;
                if (_shouldFilterCache(cache, false))
                    return null;

                return cache;
            }
        }
        #endregion

        #region _shouldFilterCache

        /// <summary>
        /// Filters out collected caches, caches without a root object and, when asked, off-line
        /// caches.
        /// </summary>
        private static bool _shouldFilterCache(VallaraCache cache, bool keepOnlyOnlineCaches)
        {
            if (cache == null)
                return true;

            if (cache._rootObject == null)
                return true;

            if (keepOnlyOnlineCaches && cache.IsOffLine)
                return true;

            return false;
        }

        #endregion

        #region _getValidCaches
        /// <summary>
        /// Returns each live cache once, although it is registered under two keys, and removes
        /// registry entries whose cache was collected.
        /// </summary>
        private static VallaraCache[] _getValidCaches(bool keepOnlyOnlineCaches)
        {
            List<VallaraCache> result = new List<VallaraCache>();

            List<String> invalidReferences;
            lock (_cachesById.SyncRoot)
            {
                invalidReferences = new List<string>();
                foreach (DictionaryEntry kvp in _cachesById)
                {
                    String cacheId = (String)kvp.Key;
                    VallaraCache cache = (VallaraCache)((WeakReference)kvp.Value).Target;

                    // A collected entry is noted for removal, then skipped by the filter.
                    if (cache == null) invalidReferences.Add(cacheId);

                    if (_shouldFilterCache(cache, keepOnlyOnlineCaches))
                        continue;

                    if (!result.Contains(cache))
                        result.Add(cache);
                }

                foreach (String key in invalidReferences)
                {
                    _cachesById.Remove(key);
                    VallaraLog.Debug("Cache '" + key + "' is un-registered.");
                }
            }
            return result.ToArray();

        }
        #endregion

        #region GetValidCaches
        /// <summary>
        /// Returns all existing loaded caches, except those having a null rootObject.<br/>
        /// It could be used to make a check that all caches are correctly invalidated.
        /// </summary>
        public static VallaraCache[] GetValidCaches()
        {
            return _getValidCaches(false);
        }
        #endregion

        #region GetValidOnLineCaches

        public static VallaraCache[] GetValidOnLineCaches()
        {
            return _getValidCaches(true);
        }
        #endregion

        #endregion

        #region GetCachedObjectsCount

        /// <summary>
        /// Sums the cached instance counts over all class maps.
        /// </summary>
        public int GetCachedObjectsCount()
        {
            int count = 0;
            foreach (VallaraClassMap classMap in _classMaps.Values)
            {
                count += classMap.CachedInstanceCount;
            }

            return count;
        }

        /// <summary>
        /// Sums over valid caches only, so caches without a root object are not counted.
        /// </summary>
        public static int GetTotalCachedObjectsCount()
        {
            int count = 0;
            foreach (VallaraCache cache in GetValidCaches())
            {
                count += cache.GetCachedObjectsCount();
            }

            return count;
        }
        #endregion

        #region purge management

        #region _syncPurgeDeadReferences
        /// <summary>
        /// Holds every class map's DbSyncRoot in list order, then the memory lock. It then purges
        /// dead references from all class maps and removes queued collection references. Returns
        /// the number purged.
        /// </summary>
        private int _syncPurgeDeadReferences(List<VallaraClassMap> classMaps, int lockIndex)
        {
            int purgedCount = 0;
            if (lockIndex < classMaps.Count)
            {
                using (new PrinoraLocker(classMaps[lockIndex].DbSyncRoot, false))
                {
                    purgedCount = _syncPurgeDeadReferences(classMaps, lockIndex + 1);
                }
                return purgedCount;
            }
            else
            {
                using (new PrinoraLocker(MemorySyncRoot, true))
                {
                    if (PrinoraCacheConfigContainer.CachePurgeReport)
                        VallaraLog.Info(VallaraLog.LogDomains.Memory, "CACHE_PURGE", "Purge cache process prefix=" + this.ConnectionInfo.TablePrefix);

                    foreach (VallaraClassMap classMap in _classMaps.Values)
                    {
                        purgedCount += classMap.PurgeDeadReferences();
                    }

                    // Queue size read before its monitor is taken; used only in the report lines.
                    int wasKeptCount = _collectionReferencesToUnregister.Count;
                    DateTime beforeLock = DateTime.Now;

                    if (PrinoraCacheConfigContainer.CachePurgeReport)
                        VallaraLog.Info(VallaraLog.LogDomains.Memory, "CACHE_PURGE", "Purge cache start prefix=" + ConnectionInfo.TablePrefix +
                            ", purged=" + purgedCount + ", colRefToUnregister=" + wasKeptCount);

                    // The queue's own monitor is taken inside the memory lock, the same monitor
                    // UnregisterCollectionReference takes.
                    lock (_collectionReferencesToUnregister)
                    {
                        if (PrinoraCacheConfigContainer.CachePurgeReport)
                            VallaraLog.Info(VallaraLog.LogDomains.Memory, "CACHE_PURGE", "Purge cache after lock prefix=" + ConnectionInfo.TablePrefix +
                                ", purged=" + purgedCount + ", colRefToUnregister=" + wasKeptCount);

                        if (_collectionReferencesToUnregister.Count > 0)
                        {
                            foreach (VallaraCollectionReference collectionRef in _collectionReferencesToUnregister)
                                _collectionReferences.Remove(collectionRef);

                            _collectionReferencesToUnregister.Clear();
                        }
                    }

                    DateTime afterLock = DateTime.Now;
                    if (PrinoraCacheConfigContainer.CachePurgeReport)
                        VallaraLog.Info(VallaraLog.LogDomains.Memory, "CACHE_PURGE", "Purge cache end prefix=" + ConnectionInfo.TablePrefix +
                            ", purged=" + purgedCount + ", colRefToUnregister=" + wasKeptCount +
                            ",delay=" + (afterLock - beforeLock));
                }
            }
            return purgedCount;
        }
        #endregion

        /// <summary>
        /// Purges over a sorted copy of the class maps and adds the result to this cache's own
        /// purge total.
        /// </summary>
        internal int PurgeDeadReferences()
        {
            List<VallaraClassMap> classMaps = new List<VallaraClassMap>(_classMaps.Values);

            classMaps.Sort();

            int purgedCount = _syncPurgeDeadReferences(classMaps, 0);

            _purgedObjectsCount += purgedCount;
            return purgedCount;
        }

        #region _purgeRegisteredCaches

        /// <summary>
        /// Purges every valid cache in turn and returns the sum.
        /// </summary>
        private static int _purgeRegisteredCaches()
        {
            int purgedCount = 0;
            foreach (VallaraCache cache in GetValidCaches())
            {
                purgedCount += cache.PurgeDeadReferences();
            }
            return purgedCount;
        }
        #endregion
        #region WakeupPurge

        /// <summary>
        /// Wakes the purger early. collect requests a forced collection before the purge; requests
        /// accumulate until that purge ends.
        /// </summary>
        public static void WakeupPurge(bool collect)
        {
            _purgerThread.Wakeup(collect);
        }
        #endregion
        #region GetTotalPurgedObjectsCount
        public static int GetTotalPurgedObjectsCount()
        {
            return _totalPurgedObjectsCount;
        }
        #endregion
        #region IsPurging
        /// <summary>
        /// True from a wakeup request until the running purge finishes.
        /// </summary>
        internal static bool IsPurging
        {
            get { return _purgerThread.IsPurging; }
        }
        #endregion
        #endregion
        #endregion
        #region Class PurgerThread

        /// <summary>
        /// Background thread started when constructed. It loops until stop is requested, purging
        /// all registered caches every PurgeDelayInMinutes, or sooner when woken.
        /// </summary>
        private sealed class PurgerThread : VallaraThread
        {
            #region Constructors

            internal PurgerThread()
                : base("CachePurger")
            {
                Start();
            }

            #endregion Constructors

            #region Properties

            private Boolean _collect;
            private Boolean _purging;

            public Boolean IsPurging
            {
                get
                {
                    lock (this)
                    {
                        return _purging;
                    }
                }
            }

            #endregion Properties

            #region Methods

            public override void Run()
            {
                while (!this.IsStopRequested)
                {
                    lock (this)
                    {
                        // A pending wakeup has already set _purging, so the wait is skipped and
                        // the purge starts at once.
                        if (!_purging)
                            this.Wait(PrinoraCacheConfigContainer.PurgeDelayInMinutes * VallaraDuration.MillisPerMinute);

                        _purging = true;
                    }

                    Int64 beforeMemory = 0;
                    try
                    {
                        DateTime start = DateTime.Now;
                        beforeMemory = VallaraMemory.UsedMemory;

                        // An optional collection before the purge, and a regular one after it so
                        // the memory figure reflects what was freed.
                        if (_collect) VallaraMemory.Collect();

                        int purgedCount = VallaraCache._purgeRegisteredCaches();
                        // Only this thread adds to the static total.
                        VallaraCache._totalPurgedObjectsCount += purgedCount;

                        VallaraMemory.Collect();

                        DateTime end = DateTime.Now;
                        Int64 afterMemory = VallaraMemory.UsedMemory;
                        // Memory is reported in KB: 2,048,000 bytes reads as 2,000 KB.
                        string desc = "Cache purged : " + purgedCount + " objects purged" +
                            ", before = " + (beforeMemory / 1024).ToString("N0") + " KB" +
                            ", after = " + (afterMemory / 1024).ToString("N0") + " KB" +
                            ", duration = " + (end - start).TotalMilliseconds.ToString("N") + " ms";

                        if (_collect) desc += ", collect forced";
                        VallaraLog.Info(VallaraLog.LogDomains.Memory, "CACHE_PURGE", desc);
                    }
                    catch (Exception e)
                    {
                        // Exceptions are logged and the loop goes on; both flags are reset in
                        // either case.
                        VallaraLog.Error(VallaraLog.LogDomains.Memory, "CACHE_PURGE", "Exception while purging cache, mem = " + (beforeMemory / 1024) + " KB");
                        VallaraLog.Exception(e);
                    }

                    lock (this)
                    {
                        _collect = false;
                        _purging = false;
                    }
                }
            }

            internal void Wakeup(bool collect)
            {
                lock (this)
                {
                    _collect |= collect;
                    _purging = true;
                    Wakeup();
                }
            }

            #endregion Methods
        }
        #endregion
        #region Class InvalidationStrategiesLauncher

        /// <summary>
        /// Reads CacheInvalidationStrategies, a semicolon-separated list of names, and starts one
        /// thread per name. Empty entries are dropped and names trimmed, so "a; b;" starts
        /// strategies a and b.
        /// </summary>
        private sealed class InvalidationStrategiesLauncher
        {
            #region Constructors

            internal InvalidationStrategiesLauncher()
            {
                String strategies = PrinoraCacheConfigContainer.CacheInvalidationStrategies;
                // Without configuration no strategy thread is started.
                if (String.IsNullOrEmpty(strategies))
                {
                    VallaraLog.Info("INVALIDATION_STRATEGIES", "No invalidation thread set");
                    return;
                }

                String[] names = strategies.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (String name in names)
                {
                    _startStrategy(name.Trim());
                }
            }

            /// <summary>
            /// An unknown strategy type throws. Since this runs from a static field initializer,
            /// the exception surfaces as a TypeInitializationException on first use of VallaraCache.
            /// </summary>
            private void _startStrategy(String strategyName)
            {
                PrinoraCacheConfigContainer.StrategyEnum strategy = PrinoraCacheConfigContainer.GetStrategyType(strategyName);
                if (strategy == PrinoraCacheConfigContainer.StrategyEnum.InvalidateObsoleteCaches)
                    new InvalidationStrategyObsoleteCaches(strategyName).Start();
                else if (strategy == PrinoraCacheConfigContainer.StrategyEnum.InvalidateOldestCache)
                    new InvalidationStrategyOldestCache(strategyName).Start();
                else
                    throw new VallaraException("Invalid configuration for strategy '" + strategyName + "' (strategy type is missing)");
            }

            #endregion Constructors
        }
        #endregion
        #region Class InvalidationStrategyObsoleteCaches

        /// <summary>
        /// Invalidates every applicable on-line cache not accessed for longer than the configured
        /// maximum age, logging memory use before and after.
        /// </summary>
        private sealed class InvalidationStrategyObsoleteCaches : VallaraCache.InvalidationStrategy
        {
            #region Constructors

            internal InvalidationStrategyObsoleteCaches(string strategyName)
                : base(strategyName)
            {
                Int32 maxAgeInMinutes = PrinoraCacheConfigContainer.GetStrategyMaxAgeInMinutes(strategyName);
                VallaraLog.Info(LogHeader, "Strategy 'invalidate obsolete caches' initialized (max age = " + maxAgeInMinutes + " minutes, " + InitializationLogInfo + ")");
                // A configured 30 minutes becomes a TimeSpan of 00:30:00.
                _maxAge = new TimeSpan(0, maxAgeInMinutes, 0);
            }

            #endregion Constructors

            #region Methods

            protected override bool StrategyShouldBeRun
            {
                get
                {
                    // A threshold of 0 runs the strategy every period without measuring memory.
                    if (MemoryThresholdInPercent == 0) return true;
                    return base.StrategyShouldBeRun;
                }
            }

            protected override void RunStrategy()
            {
                List<VallaraCache> cachesToInvalidate = new List<VallaraCache>();
                foreach (VallaraCache cache in VallaraCache.GetValidOnLineCaches())
                {
                    if (!AppliesToCache(cache)) continue;

                    // A cache idle for 45 minutes with a 30-minute limit is marked for
                    // invalidation.
                    if (cache.LastAccessAge > _maxAge)
                    {
                        cachesToInvalidate.Add(cache);
                        VallaraLog.Info(LogHeader, "Cache '" + cache.DisplayString + "' marked as obsolete (age = " + cache.LastAccessAge + " / " + _maxAge + ")");
                    }
                }

                // Optimisation : ne rien faire s'il n'y a aucun caches à d'invalider
                if (cachesToInvalidate.Count == 0) return;

                // Memory is measured without a collection before and with a forced one after, so
                // the delta includes what the collection freed.
                long beforeCollect = GetUsedMemory(false);
                decimal usedMemoryBefore = GetUsedMemoryPercent(beforeCollect);
                VallaraLog.Info(LogHeader, String.Format("Used memory BEFORE invalidations : {0:N0} ({1:F2} %)", beforeCollect, usedMemoryBefore));

                foreach (VallaraCache cache in cachesToInvalidate)
                {
                    // A cache in a transaction declines and returns false; the loop moves on to
                    // the next one.
                    cache.TryToInvalidate();
                }

                DateTime gcStart = DateTime.Now;
                long afterCollect = GetUsedMemory(true);
                decimal usedMemoryAfter = GetUsedMemoryPercent(afterCollect);


                VallaraLog.Info(LogHeader, String.Format("Used memory AFTER invalidations  : {0:N0} ({1:F2} %), delta = {2:N0}, duration(gc.collect) = {3:N0} ms", afterCollect, usedMemoryAfter, afterCollect - beforeCollect, (DateTime.Now - gcStart).TotalMilliseconds));
            }

            #endregion Methods

            #region Variables

            private TimeSpan _maxAge;

            #endregion Variables
        }
        #endregion
        #region Class InvalidationStrategyOldestCache

        /// <summary>
        /// Invalidates the applicable cache with the largest LastAccessAge, at most one per run.
        /// </summary>
        private sealed class InvalidationStrategyOldestCache : VallaraCache.InvalidationStrategy
        {
            #region Constructors

            internal InvalidationStrategyOldestCache(String strategyName)
                : base(strategyName)
            {
                VallaraLog.Info(LogHeader, "Strategy 'invalidate oldest ' initialized (" + InitializationLogInfo + ")");
            }

            #endregion Constructors

            #region Methods

            protected override void RunStrategy()
            {
                VallaraCache oldestCache = null;
                foreach (VallaraCache cache in VallaraCache.GetValidOnLineCaches())
                {
                    if (!AppliesToCache(cache)) continue;

                    // Strict greater-than keeps the first cache among equal ages.
                    if (oldestCache == null || (cache.LastAccessAge > oldestCache.LastAccessAge))
                        oldestCache = cache;
                }

                if (oldestCache == null) return;

                long beforeCollect = GetUsedMemory(false);
                decimal usedMemoryBefore = GetUsedMemoryPercent(beforeCollect);
                VallaraLog.Info(LogHeader, String.Format("Used memory BEFORE invalidation : {0:N0} ({1:F2} %)", beforeCollect, usedMemoryBefore));

                VallaraLog.Info(LogHeader, "Invalidating oldest cache '" + oldestCache.DisplayString + "', (age = " + oldestCache.LastAccessAge + ")");
                oldestCache.TryToInvalidate();

                DateTime gcStart = DateTime.Now;
                long afterCollect = GetUsedMemory(true);
                decimal usedMemoryAfter = GetUsedMemoryPercent(afterCollect);
                VallaraLog.Info(LogHeader, String.Format("Used memory AFTER invalidations  : {0:N0} ({1:F2} %), delta = {2:N0}, duration(gc.collect) = {3:N0} ms", afterCollect, usedMemoryAfter, afterCollect - beforeCollect, (DateTime.Now - gcStart).TotalMilliseconds));
            }

            #endregion Methods
        }
        #endregion
        #region Class InvalidationStrategy

        /// <summary>
        /// Base thread: every PeriodInMinutes it checks StrategyShouldBeRun and, when true, runs
        /// the subclass strategy. Exceptions are logged and the loop continues.
        /// </summary>
        private abstract class InvalidationStrategy : VallaraThread
        {
            #region Constructors

            protected InvalidationStrategy(String strategyName)
                : base("Cache.InvalidationStrategy(" + strategyName + ")")
            {
                StrategyName = strategyName;
                // The log category is derived from the strategy name through ToIdentifier.
                LogHeader = "INVALIDATION_STRATEGY_" + VallaraString.ToIdentifier(strategyName);

                PeriodInMinutes = PrinoraCacheConfigContainer.GetStrategyPeriodInMinutes(StrategyName);
                MemoryThresholdInPercent = PrinoraCacheConfigContainer.GetStrategyMemoryThresholdInPercent(StrategyName);
            }

            #endregion Constructors

            #region Properties

            protected String InitializationLogInfo
            {
                get
                {
                    StringBuilder builder = new StringBuilder();

                    builder.Append("period = ")
                        .Append(PeriodInMinutes)
                        .Append(" minutes , memory threshold = ")
                        .Append(MemoryThresholdInPercent)
                        .Append("%");
                    return builder.ToString();
                }
            }

            /// <summary>
            /// Runs when used memory is above the threshold percentage of TargetMemorySize.
            /// </summary>
            protected virtual bool StrategyShouldBeRun
            {
                get
                {
                    Int64 usedMemory = GetUsedMemory(false);
                    decimal usedMemoryPercent = GetUsedMemoryPercent(usedMemory);
                    return usedMemoryPercent > MemoryThresholdInPercent;
                }
            }

            #endregion Properties

            #region Methods

            /// <summary>
            /// GC.GetTotalMemory; true forces a full collection before measuring.
            /// </summary>
            protected long GetUsedMemory(bool forceGarbaggeCollection)
            {
                return GC.GetTotalMemory(forceGarbaggeCollection);
            }

            /// <summary>
            /// 600 MB used against a 1000 MB target is 60 percent, which exceeds a threshold of 50.
            /// </summary>
            protected decimal GetUsedMemoryPercent(long usedMemory)
            {
                return 100 * (decimal)usedMemory / PrinoraCacheConfigContainer.TargetMemorySize.ByteSize;
            }

            /// <summary>
            /// Applies only to active caches that have a root object and whose main manager has not
            /// set SkipCacheInvalidationFromStrategy.
            /// </summary>
            protected bool AppliesToCache(VallaraCache cache)
            {
                if (!cache.IsActive) return false;
                if (cache._rootObject == null) return false;

                if (((PrinoraBaseMainManager)cache.MainManager).SkipCacheInvalidationFromStrategy) return false;

                return true;
            }

            public override void Run()
            {
                while (!this.IsStopRequested)
                {
                    lock (this)
                    {
                        // Waits before the first check, so no strategy runs right at startup; a
                        // failed check leads straight to the next wait.
                        Wait(PeriodInMinutes * VallaraDuration.MillisPerMinute);

                        if (!StrategyShouldBeRun) continue;
                    }

                    try
                    {
                        RunStrategy();
                    }
                    catch (Exception exc)
                    {
                        VallaraLog.Exception(exc);
                    }
                }
            }

            protected abstract void RunStrategy();

            #endregion Methods

            #region Variables

            protected readonly String LogHeader;
            protected readonly String StrategyName;
            protected readonly Int32 PeriodInMinutes;
            protected readonly Int32 MemoryThresholdInPercent;

            #endregion Variables
        }
        #endregion Class InvalidationStrategy

        /// <summary>
        /// Static initializers: the first use of VallaraCache starts the purger thread and any
        /// configured invalidation strategy threads.
        /// </summary>
        private static readonly InvalidationStrategiesLauncher _invalidationStrategiesLauncher = new InvalidationStrategiesLauncher();
        /// <summary>
        /// Both fields are in this file, so textual order holds: the strategy launcher is
        /// initialized before the purger thread.
        /// </summary>
        private static readonly PurgerThread _purgerThread = new PurgerThread();

        #region AutoConfigureTables

        /// <summary>
        /// Runs AutoConfigureTable for every class that has a table, on a single connection.
        /// </summary>
        public void AutoConfigureTables()
        {
            using (VallaraSqlConnection cnx = AllocDbConnection())
            {
                _configureTables(cnx);
            }
        }

        private void _configureTables(VallaraSqlConnection cnx)
        {
            VallaraArrayList classes = _world.Classes;
            for (int i = 0; i < classes.Count; i++)
            {
                VallaraBaseObject.Factory factory = (VallaraBaseObject.Factory)classes[i];
                if (!factory.HasTable) continue;

                // A failure on one table is logged and the remaining tables are still processed.
                try
                {
                    PrinoraSqlSchemaUpgrader.AutoConfigureTable(cnx, this, factory);
                }
                catch (Exception e)
                {
                    VallaraLog.Exception(e);
                }
            }
        }
        #endregion
        #region Totals

        #region IncrementCollectionDbLoadCount
        /// <summary>
        /// Increments the static total and the performance monitor counter under the same lock.
        /// </summary>
        public static void IncrementCollectionDbLoadCount()
        {
            lock (_totalsSyncRoot)
            {
                _totalCollectionDbLoadCount++;
                VallaraCachePerfMonitor.IncrementCollectionDbLoadCount();
            }
        }
        #endregion

        #region IncrementCollectionDbReloadCount
        public static void IncrementCollectionDbReloadCount()
        {
            lock (_totalsSyncRoot)
            {
                _totalCollectionDbReloadCount++;
                VallaraCachePerfMonitor.IncrementCollectionDbReloadCount();
            }
        }
        #endregion
        #region IncrementCollectionCacheHitCount
        public static void IncrementCollectionCacheHitCount()
        {
            lock (_totalsSyncRoot)
            {
                _totalCollectionCacheHitCount++;
                VallaraCachePerfMonitor.IncrementCollectionCacheHitCount();
            }
        }
        #endregion
        #region TotalCollectionDbLoadCount
        /// <summary>
        /// Read without taking _totalsSyncRoot.
        /// </summary>
        public static int TotalCollectionDbLoadCount
        {
            get { return _totalCollectionDbLoadCount; }
        }
        #endregion
        #region TotalCollectionDbReloadCount
        public static int TotalCollectionDbReloadCount
        {
            get { return _totalCollectionDbReloadCount; }
        }
        #endregion
        #region TotalCollectionCacheHitCount
        public static int TotalCollectionCacheHitCount
        {
            get { return _totalCollectionCacheHitCount; }
        }
        #endregion
        #endregion
        #region Variables

        /// <summary>
        /// Set when InitializeTables fails; once set, RootObject and InitializeTables rethrow it.
        /// </summary>
        private PrinoraFatalException _fatalException;
        private readonly string _name;
        private readonly string _initStackTrace;
        private readonly string _displayName;

        #endregion Variables

        #region Properties

        /// <summary>
        /// This method returns the name of the cache.<br/>
        /// If no name is provided at cache initialization, the world name is used.<br/>
        /// This name is used in log messages and in the distributed cache mode as a prefix for every item inserted in the distributed cache.<br/>
        /// Thus if two instances of cache have the same name, they will share the same distributed version !!!
        /// </summary>
        /// <value></value>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        #endregion Properties

        #region Constructor 


        /// <summary>
        /// Builds the cache around an existing main manager and binds it as root with the same
        /// steps the RootObject getter uses, timed as one CacheInit section.
        /// </summary>
        public VallaraCache(PrinoraSqlConnectionInfo connectionInfo, PrinoraBaseMainManager mainManager, string cacheName, string displayName)
            : this(connectionInfo, mainManager.World, cacheName, displayName, PrinoraGuidFactory.NewGuid().ToString())
        {
            PrinoraMonitorCk key = PrinoraCacheMonitorService.Instance.StartMonitorSection();
            RootObject = mainManager;
            mainManager.Init(this);
            mainManager.InitMainManager();
            mainManager.IsBoundToDataLayer = true;
            _registerStatsItem(mainManager.World);
            PrinoraCacheMonitorService.Instance.EndMonitorSection(key, PrinoraCacheMonitorService.Instance.CacheInit, 1);
        }

        /// <summary>
        /// Uses the world name as cache name and no display name, so DisplayName falls back to the
        /// generated Id.
        /// </summary>
        public VallaraCache(PrinoraSqlConnectionInfo connectionInfo, VallaraBaseWorld world)
            : this(connectionInfo, world, world.Name, null)
        {
        }

        public VallaraCache(PrinoraSqlConnectionInfo connectionInfo, VallaraBaseWorld world, string name, string displayName)
            : this(connectionInfo, world, name, displayName, PrinoraGuidFactory.NewGuid().ToString())
        {
        }

        /// <summary>
        /// Serializes invalidations and snapshot restores of this cache.
        /// </summary>
        private readonly VallaraLock _invalidationSyncRoot = new VallaraLock();

        private static string _toValidName(string name)
        {
            return VallaraString.ToIdentifier(name);
        }


        /// <summary>
        /// Core constructor: normalizes the name, sets up the lock, pool and state, registers the
        /// cache and its resolver, then runs optional startup work. Distributed setup comes last
        /// and relies on _connectionInfo set above.
        /// </summary>
        private VallaraCache(PrinoraSqlConnectionInfo connectionInfo, VallaraBaseWorld world, string name, string displayName, String contextId)
        {
            _initStackTrace = Environment.StackTrace;
            // Normalized with VallaraString.ToIdentifier. Caches whose names normalize alike share the
            // Name registry entry and the distributed key.
            _name = _toValidName(name);
            _memorySyncRoot = new VallaraLock(this, "Cache(" + this._name + ")");
			_memorySyncRoot.LockLevel = 3;

            _displayName = displayName;
            _classMaps = new Dictionary<string, VallaraClassMap>();
            _pool = VallaraSqlConnectionPool.Instance;
            _connectionInfo = connectionInfo;
            _world = world;


            // Creates the query cache; later calls only clear it.
            _resetCachedResults();

            _isReadOnly = PrinoraCacheConfigContainer.ForceReadOnly;
            _isDesignMode = PrinoraCacheConfigContainer.ForceDesignMode;

            _id = contextId;

            // Registration uses _id and _name, both set above.
            _register();

            _identityManager = new VallaraIdentityManager(this);
            // Replaces the table created by the field initializer with a new empty one.
            _managerTable = new VallaraHashtable();

            // Without a world no parameter array is allocated.
            if (world != null) _parameterValues = new object[world.CacheParameters.Count];

            _customDataColumnsDescriptors = new VallaraHashtable(this._memorySyncRoot);

            // Remote keys addressed to this Id are resolved through Resolve.
            VallaraRemotingRegistry.RegisterResolver(_id, this);

            if (PrinoraCacheConfigContainer.MonitorPerformance) VallaraCachePerfMonitor.Initialize();

            // With a migration script configured, the constructor runs it. That method ends by
            // throwing in every case, so the cache is not constructed.
            if (!String.IsNullOrEmpty(PrinoraCacheConfigContainer.ProcessMigrationScript)) _processMigrationScript();

            // Dirty-object handling on the shared pool starts only when the world needs it and
            // UseDirtyObjects is on.
            if (world != null && world.NeedDirtyObjectsFeature() && PrinoraCacheConfigContainer.UseDirtyObjects) _pool._initDirtyObjectsManagement();

            // this should be called at end of VallaraCache constructor
            if (UseDistributedCache)
            {
                // The driver reports whether this is the first cache of its kind. The tick is then
                // read with forced resynchronization, which creates the shared entry from the
                // local 0 when it is absent.
                this.IsFirstDistributedCache = PrinoraAppFabricHelper.Driver.InitCache(this);
                _lastCommitTick = _readDistributedInfo(true).LastCommitTick;
            }        
        }

        /// <summary>
        /// Class maps keyed by factory name.
        /// </summary>
        private readonly Dictionary<String, VallaraClassMap> _classMaps;

        /// <summary>
        /// This method returns the display name of the cache.<br/>
        /// Display name could be used in clusterware environment to identify the physical host running the cache.<br/>
        /// It is used in log files and in diagnostic facility.<br/>
        /// If no specific display name is set, DisplayName returns the Id attribute.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (String.IsNullOrEmpty(_displayName)) return _id;
                else return _displayName;
            }
        }
        #endregion Constructors

		#region DisplayString

		/// <summary>
        /// Returns the name of the cache followed by its display name.
		/// </summary>
        public string DisplayString
        {
            get
            {
                // Name Sales with display name Host1 gives Sales{Host1}.
                return Name + "{" + DisplayName + "}";
            }
        }
		#endregion DisplayString

        #region IsFirstDistributedCache
        /// <summary>
        /// Set once in the constructor from the result of the driver's InitCache.
        /// </summary>
        private bool _firstDistributedCache = false;

        public bool IsFirstDistributedCache
        {
            get { return _firstDistributedCache; }
            private set { _firstDistributedCache = value; }
        }
        #endregion IsFirstDistributedCache
    }
}

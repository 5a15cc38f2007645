/*
 * Publishes the cache's configuration values, activity counts, SQL connection figures and
 * thread-pool figures as performance counters, through one shared monitor held in a static field.
 * The class also builds an extra monitor for each statistics monitor found in the service
 * container. Initialize has to succeed first: until then the shared field is null, and the helpers
 * that use it return without effect. Registration defines every counter, ends the definition,
 * seeds the parameter counters from configuration, zeroes the live counters and then scans for
 * monitors. If any of that throws, the error is logged and the shared field goes back to null, so
 * reporting falls back to doing nothing.
 */
using System;
using System.Collections.Generic;
using Sage.Common.Tools.Services;
using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics.MonitorService;
using Valdera.Kernel.Meta;
using System.Threading;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Diagnostics
{
	[PrinoraPerfMonitor]
	public static class VallaraCachePerfMonitor
	{
		/// <summary>
		/// Category of the shared monitor. The per-monitor categories in _createCountersForMonitor
		/// repeat this text as a literal instead of using this constant, so renaming it here does
		/// not rename them.
		/// </summary>
		internal const string PerformanceCounterCategoryName = "Sage Valdera Cache";
		/// <summary>
		/// Help text passed with the category name when the shared monitor is constructed.
		/// </summary>
		private const string _performanceCounterCategoryHelp = "Performance counter to get information about Sage Valdera Cache";

		/// <summary>
		/// Names of the count counters. Every name in this class is registered in
		/// _registerCounters, so the increment and set helpers always target a defined counter.
		/// </summary>
		static class Constants 
		{
			//counters
			internal const string CollectionDbLoadCount            = "Cache.Collections.CollectionDbLoadCount";   
			internal const string CollectionDbReloadCount          = "Cache.Collections.CollectionDbReloadCount";   
			internal const string CollectionCacheHitCount          = "Cache.Collections.CollectionCacheHitCount";   
			internal const string CreatedCacheObjects              = "Cache.Instances.CreatedCacheObjects";  
			internal const string DeletedCacheObjects              = "Cache.Instances.DeletedCacheObjects";
			internal const string CreatedDataTransferObjects       = "Cache.Instances.CreatedDataTransferObjects";
			internal const string CommittedCacheObjects            = "Cache.Instances.CommittedCacheObjects";
			internal const string CreatedCloneObjects              = "Cache.Instances.CreatedCloneObjects";
			internal const string ObjectLookupHitCount             = "Cache.Lookups.ObjectLookupHitCount";    
			internal const string ObjectLookupMissCount            = "Cache.Lookups.ObjectLookupMissCount";   
			internal const string ObjectLookupFailedCount          = "Cache.Lookups.ObjectLookupFailedCount"; 
			internal const string NumberOfLoggedException          = "Cache.Exceptions.NumberOfLoggedException"; 
			internal const string NumberOfLoggedError              = "Cache.Exceptions.NumberOfLoggedError";    
			internal const string NumberOfCaches                   = "Cache.NumberOfCaches";    
			internal const string NumberOfRestart                  = "Cache.NumberOfRestart";    
			/// <summary>
			/// Parameter counters hold configuration values copied once after the counter
			/// definition ends. No other method in this class changes them.
			/// </summary>
			internal const string TargetMemory                     = "Cache.Parameters.TargetMemory";    
			internal const string QueryChunkSize                   = "Cache.Parameters.QueryChunkSize";    
			internal const string MaxSegmentSize                   = "Cache.Parameters.MaxSegmentSize";    
			internal const string CommitBatchSize                  = "Cache.Parameters.CommitBatchSize";    
			internal const string PatchQueueLimit                  = "Cache.Parameters.PatchQueueLimit";    
			internal const string InteractiveQueryLimit            = "Cache.Parameters.InteractiveQueryLimit";    
			internal const string PurgeDelayInMinutes              = "Cache.Parameters.PurgeDelayInMinutes";    
			internal const string TargetReducedPercent             = "Cache.Parameters.TargetReducedPercent";    
			internal const string SqlConnectionReuseLimit          = "Cache.Parameters.SqlConnectionReuseLimit";    
			internal const string TransactionCutoff                = "Cache.Parameters.TransactionCutoff";    
			internal const string ChangeTrackerFillFactor          = "Cache.Parameters.ChangeTrackerFillFactor";    
			internal const string ChangeTrackerLimit               = "Cache.Parameters.ChangeTrackerLimit";    
			internal const string ChangeTrackerCutoffFactor        = "Cache.Parameters.ChangeTrackerCutoffFactor";    
			/// <summary>
			/// Seeded from the SQL connection pool size during registration and not updated
			/// anywhere else in this class.
			/// </summary>
			internal const string SqlConnectionsMaxCount           = "Cache.Connections.SqlConnectionsMaxCount";
			internal const string SqlConnectionsContextSwitchCount = "Cache.Connections.SqlContextSwitchCount";    
			internal const string SqlConnectionsCount              = "Cache.Connections.SqlConnectionsCount"; 
			internal const string SqlFreeConnectionsCount          = "Cache.Connections.FreeSqlConnectionsCount";    
			internal const string SqlUsedConnectionsCount          = "Cache.Connections.UsedSqlConnectionsCount";    
			/// <summary>
			/// Unlike the other names, the thread-pool counter names carry no "Cache." prefix.
			/// </summary>
			internal const string ThreadPoolNumberOfRunningThreads = "ThreadPoolRunningThreadsCount";    
			internal const string ThreadPoolSize                   = "ThreadPoolSize";    
			internal const string ThreadPoolNumberOfAsyncTasks     = "ThreadPoolAsyncTasksCount";    
			internal const string ThreadPoolNumberOfSyncTasks      = "ThreadPoolSyncTasksCount";    
		}

		/// <summary>
		/// Names of process counters, registered with AddProcessPerformanceCounter and timed
		/// through EnterProcess and LeaveProcess. SqlQuery is the only public one, so code outside
		/// the assembly can pass it to the public EnterProcess and LeaveProcess.
		/// </summary>
		public static class ProcessId
	{
		internal const string TransactionInsert = "Cache.Transations.TransactionInsert";
		internal const string TransactionUpdate = "Cache.Transations.TransactionUpdate";
		internal const string TransactionDelete = "Cache.Transations.TransactionDelete";
		public const string SqlQuery = "Cache.SqlQueries.SqlQuery";
		internal const string SqlInsert = "Cache.SqlQueries.SqlInsert";
		internal const string SqlUpdate = "Cache.SqlQueries.SqlUpdate";
		internal const string SqlDelete = "Cache.SqlQueries.SqlDelete";
		internal const string SqlDeleteAll = "Cache.SqlQueries.SqlDeleteAll";
		internal const string SqlCommit = "Cache.SqlQueries.SqlCommit";
		internal const string SqlRollback = "Cache.SqlQueries.SqlRollback";
	}
	

		/// <summary>
		/// Shared monitor and on/off switch for every helper below. It is null before Initialize,
		/// when monitoring is disabled, and after a registration attempt that threw.
		/// </summary>
		private static VallaraBasePerfMonitor _perfMonitor = null;
        /// <summary>
        /// Per-monitor counter categories keyed by monitor instance. Filled during registration and
        /// read by UpdateCounterFromStatisticsItem.
        /// </summary>
        private static Dictionary<IPrinoraMonitor, VallaraBasePerfMonitor> _perfMonitorByMonitor = new Dictionary<IPrinoraMonitor, VallaraBasePerfMonitor>();



        #region public methods

		/// <summary>
		/// Does nothing when performance monitoring is off in the cache configuration or when
		/// registration already succeeded. After a failed attempt the field is null again, so a
		/// later call retries the whole registration.
		/// </summary>
		public static void Initialize()
		{
			if (!PrinoraCacheConfigContainer.MonitorPerformance) return;
			if (_perfMonitor != null) return;
			_registerCounters();
        }

        #endregion

        #region private methods

		private static void _registerCounters()
		{
			// Any exception from counter definition, seeding or the monitor scan ends in the catch
			// below.
			try
			{
				// The stack is stepped after the shared counters and after each monitor, so each
				// log line reports that stage's time as given by LastStepDurationInMillis.
				PrinoraDateTimeStack stack = new PrinoraDateTimeStack();

				// The field is assigned before any counter exists, so if a later line throws, the
				// catch can reset it to null.
				_perfMonitor = new VallaraBasePerfMonitor(PerformanceCounterCategoryName, _performanceCounterCategoryHelp, PrinoraDiagnosticsConfigContainer.CountersDomain);
                _perfMonitor.AddCountPerformanceCounter(Constants.NumberOfCaches);
                // The matching IncrementCount below runs once per successful registration.
                _perfMonitor.AddExtCountPerformanceCounter(Constants.NumberOfRestart);

                // Parameter counters, seeded below from the cache configuration.
                _perfMonitor.AddCountPerformanceCounter(Constants.TargetMemory);
                _perfMonitor.AddCountPerformanceCounter(Constants.QueryChunkSize);
                _perfMonitor.AddCountPerformanceCounter(Constants.MaxSegmentSize);
                _perfMonitor.AddCountPerformanceCounter(Constants.CommitBatchSize);
                _perfMonitor.AddCountPerformanceCounter(Constants.PatchQueueLimit);
                _perfMonitor.AddCountPerformanceCounter(Constants.InteractiveQueryLimit);
                _perfMonitor.AddCountPerformanceCounter(Constants.PurgeDelayInMinutes);
                _perfMonitor.AddCountPerformanceCounter(Constants.TargetReducedPercent);
                _perfMonitor.AddCountPerformanceCounter(Constants.SqlConnectionReuseLimit);
                _perfMonitor.AddCountPerformanceCounter(Constants.TransactionCutoff);
                _perfMonitor.AddCountPerformanceCounter(Constants.ChangeTrackerFillFactor);
                _perfMonitor.AddCountPerformanceCounter(Constants.ChangeTrackerLimit);
                _perfMonitor.AddCountPerformanceCounter(Constants.ChangeTrackerCutoffFactor);

                // Activity counters, raised by the internal Increment methods as cache events
                // happen.
                _perfMonitor.AddCountPerformanceCounter(Constants.CollectionDbLoadCount);
				_perfMonitor.AddCountPerformanceCounter(Constants.CollectionDbReloadCount);
                _perfMonitor.AddCountPerformanceCounter(Constants.CollectionCacheHitCount);
                _perfMonitor.AddCountPerformanceCounter(Constants.CreatedDataTransferObjects);
                _perfMonitor.AddCountPerformanceCounter(Constants.CreatedCacheObjects);
                _perfMonitor.AddCountPerformanceCounter(Constants.DeletedCacheObjects);
                _perfMonitor.AddCountPerformanceCounter(Constants.CommittedCacheObjects);
                _perfMonitor.AddCountPerformanceCounter(Constants.CreatedCloneObjects);
                _perfMonitor.AddCountPerformanceCounter(Constants.ObjectLookupHitCount);
                _perfMonitor.AddCountPerformanceCounter(Constants.ObjectLookupMissCount);
                _perfMonitor.AddCountPerformanceCounter(Constants.ObjectLookupFailedCount);
                _perfMonitor.AddCountPerformanceCounter(Constants.NumberOfLoggedException);
                _perfMonitor.AddCountPerformanceCounter(Constants.NumberOfLoggedError);

                // Process counters for transaction and SQL work, driven by EnterProcess and
                // LeaveProcess with the matching ProcessId name.
                _perfMonitor.AddProcessPerformanceCounter(ProcessId.TransactionInsert);
                _perfMonitor.AddProcessPerformanceCounter(ProcessId.TransactionUpdate);
                _perfMonitor.AddProcessPerformanceCounter(ProcessId.TransactionDelete);
                _perfMonitor.AddProcessPerformanceCounter(ProcessId.SqlQuery);
                _perfMonitor.AddProcessPerformanceCounter(ProcessId.SqlInsert);
                _perfMonitor.AddProcessPerformanceCounter(ProcessId.SqlUpdate);
                _perfMonitor.AddProcessPerformanceCounter(ProcessId.SqlDelete);
                _perfMonitor.AddProcessPerformanceCounter(ProcessId.SqlDeleteAll);
                _perfMonitor.AddProcessPerformanceCounter(ProcessId.SqlCommit);
                _perfMonitor.AddProcessPerformanceCounter(ProcessId.SqlRollback);

				// Connection and thread-pool counters. After seeding they are overwritten by the
				// Set methods or moved by the increment and decrement pairs.
				_perfMonitor.AddCountPerformanceCounter(Constants.SqlConnectionsContextSwitchCount);
				_perfMonitor.AddCountPerformanceCounter(Constants.SqlConnectionsMaxCount);
				_perfMonitor.AddCountPerformanceCounter(Constants.SqlConnectionsCount);
				_perfMonitor.AddCountPerformanceCounter(Constants.SqlFreeConnectionsCount);
				_perfMonitor.AddCountPerformanceCounter(Constants.SqlUsedConnectionsCount);
				_perfMonitor.AddCountPerformanceCounter(Constants.ThreadPoolSize);
				_perfMonitor.AddCountPerformanceCounter(Constants.ThreadPoolNumberOfAsyncTasks);
				_perfMonitor.AddCountPerformanceCounter(Constants.ThreadPoolNumberOfSyncTasks);
				_perfMonitor.AddCountPerformanceCounter(Constants.ThreadPoolNumberOfRunningThreads);

				// All Add calls come before this line and every SetRawValue after it. A new
				// counter should follow the same order.
				_perfMonitor.EndCounterDefinition();

                /* Initialise les compteurs à leur valeur initiale */
                _perfMonitor.SetRawValue(Constants.TargetMemory, PrinoraCacheConfigContainer.TargetMemorySize.ByteSize);
                // Each parameter counter takes its configuration value directly. TargetMemory
                // above uses the ByteSize of the configured target memory size.
                _perfMonitor.SetRawValue(Constants.QueryChunkSize, PrinoraCacheConfigContainer.QueryChunkSize);
                _perfMonitor.SetRawValue(Constants.MaxSegmentSize, PrinoraCacheConfigContainer.MaxSegmentSize);
                _perfMonitor.SetRawValue(Constants.CommitBatchSize, PrinoraCacheConfigContainer.CommitBatchSize);
                _perfMonitor.SetRawValue(Constants.PatchQueueLimit, PrinoraCacheConfigContainer.PatchQueueLimit);
                _perfMonitor.SetRawValue(Constants.InteractiveQueryLimit, PrinoraCacheConfigContainer.InteractiveQueryLimit);
                _perfMonitor.SetRawValue(Constants.PurgeDelayInMinutes, PrinoraCacheConfigContainer.PurgeDelayInMinutes);
                _perfMonitor.SetRawValue(Constants.TargetReducedPercent, PrinoraCacheConfigContainer.TargetReducedPercent);
                _perfMonitor.SetRawValue(Constants.SqlConnectionReuseLimit, PrinoraCacheConfigContainer.SqlConnectionReuseLimit);
                _perfMonitor.SetRawValue(Constants.TransactionCutoff, PrinoraCacheConfigContainer.TransactionCutoff);
                _perfMonitor.SetRawValue(Constants.ChangeTrackerFillFactor, PrinoraCacheConfigContainer.ChangeTrackerFillFactor);
                _perfMonitor.SetRawValue(Constants.ChangeTrackerLimit, PrinoraCacheConfigContainer.ChangeTrackerLimit);
                _perfMonitor.SetRawValue(Constants.ChangeTrackerCutoffFactor, PrinoraCacheConfigContainer.ChangeTrackerCutoffFactor);

                // Starts at zero and is moved by the increment and decrement pair. For example,
                // two caches created and one released leaves it at 1.
                _perfMonitor.SetRawValue(Constants.NumberOfCaches, 0);
				// The maximum comes from the SQL pool size, while the live connection counts start
				// at zero.
				_perfMonitor.SetRawValue(Constants.SqlConnectionsMaxCount, PrinoraSqlConfigContainer.ConnectionPoolSize);
				_perfMonitor.SetRawValue(Constants.SqlConnectionsContextSwitchCount, 0);
				_perfMonitor.SetRawValue(Constants.SqlConnectionsCount, 0);
				_perfMonitor.SetRawValue(Constants.SqlFreeConnectionsCount, 0);
				_perfMonitor.SetRawValue(Constants.SqlUsedConnectionsCount, 0);
				_perfMonitor.SetRawValue(Constants.ThreadPoolSize, 0);
				_perfMonitor.SetRawValue(Constants.ThreadPoolNumberOfAsyncTasks, 0);
				_perfMonitor.SetRawValue(Constants.ThreadPoolNumberOfSyncTasks, 0);
				_perfMonitor.SetRawValue(Constants.ThreadPoolNumberOfRunningThreads, 0);

                // Reached only after every shared counter has been defined and seeded. The monitor
                // scan that follows can still throw and null the field after this increment.
                _perfMonitor.IncrementCount(Constants.NumberOfRestart);

                stack.AddStep();
                VallaraLog.Info(VallaraLog.Category.COUNTERS, "Performance counters created in " + stack.LastStepDurationInMillis + " ms");

                // Types are read from SctServiceContainer but instances are requested from
                // PrinoraServiceContainer; a monitor type registered in only one of them yields
                // whatever GetService returns for it, and a null monitor is skipped by
                // _createCountersForMonitor.
                foreach (System.Type type in SctServiceContainer.Instance.RegisteredTypes)
                {
                    // Only types assignable to IPrinoraMonitor get their own category. Other
                    // registered types are passed over.
                    if (typeof(IPrinoraMonitor).IsAssignableFrom(type))
                    {
                        IPrinoraMonitor monitor = (IPrinoraMonitor)PrinoraServiceContainer.Instance.GetService(type);
                        if (monitor == null) continue;
                        _createCountersForMonitor(monitor);
                        stack.AddStep();
                        VallaraLog.Info(VallaraLog.Category.COUNTERS, "Performance counters for monitor " + monitor.MonitorDisplayName + " created in " + stack.LastStepDurationInMillis + " ms");
                    }
                }
			}
			catch (Exception exception)
			{
				// Wraps the original exception with a message and logs it. Nothing is rethrown, so
				// Initialize returns normally.
				VallaraException e = new VallaraException(exception, "can't initialize performance counter");
				VallaraLog.Exception(e);

				// Puts every shared-monitor helper back into its no-op state. Entries already
				// added to _perfMonitorByMonitor stay in the dictionary.
				_perfMonitor = null;
			}
        }

        /// <summary>
        /// Builds a separate category named "Sage Valdera Cache - " plus the monitor display name,
        /// with one process counter per statistics item, keyed by the monitor instance. A null
        /// monitor adds nothing, and a monitor seen twice replaces its earlier entry.
        /// </summary>
        private static void _createCountersForMonitor(IPrinoraMonitor monitor)
        {
            if (monitor == null) return;

            // Built without help text and without the counters domain that the shared monitor
            // receives.
            VallaraBasePerfMonitor perfMonitor = new VallaraBasePerfMonitor("Sage Valdera Cache - " + monitor.MonitorDisplayName, "");
            _perfMonitorByMonitor[monitor] = perfMonitor;

            // Each statistics item's display name becomes a process counter name, and
            // UpdateCounterFromStatisticsItem later targets it by that same name.
            foreach (PrinoraStatisticsItem item in monitor.StatisticsItems)
            {
                perfMonitor.AddProcessPerformanceCounter(item.DisplayName);
            }

            // Ends the definition only after every item's counter has been added, the same order
            // used in _registerCounters.
            perfMonitor.EndCounterDefinition();
        }


        /// <summary>
        /// Finds the per-monitor category through the item's monitor, and ignores items whose
        /// monitor has none. It does not check the shared field, so monitors built before a failed
        /// registration still receive updates. The cast drops the fraction: 12.9 ms is reported as
        /// 12.
        /// </summary>
        internal static void UpdateCounterFromStatisticsItem(PrinoraStatisticsItem item, int count, double durationInMillis)
        {
            VallaraBasePerfMonitor perfMonitor;
            if (!_perfMonitorByMonitor.TryGetValue(item.Monitor, out perfMonitor)) return;

            perfMonitor.LeaveProcess(item.DisplayName, (long)durationInMillis);
        }

        #endregion

        #region internal methods

		/// <summary>
		/// Each Increment method forwards one event to its counter through _incrementCount, and
		/// does nothing while the shared monitor is null.
		/// </summary>
		internal static void IncrementCreatedCacheObjects()
		{
            _incrementCount(Constants.CreatedCacheObjects);
        }

        internal static void IncrementDeletedCacheObjects()
        {
            _incrementCount(Constants.DeletedCacheObjects);
        }

        internal static void IncrementCreatedCloneObjects()
		{
            _incrementCount(Constants.CreatedCloneObjects);
        }

		internal static void IncrementCreatedDataTransferObjects()
		{
            _incrementCount(Constants.CreatedDataTransferObjects);
        }

        /// <summary>
        /// Adds a whole batch in one call. For example, a commit of 25 objects raises the counter
        /// by 25, and 0 leaves it unchanged.
        /// </summary>
        internal static void IncrementCommittedCacheObjects(int objectsCount)
		{
			if (_perfMonitor == null)
				return;

			_perfMonitor.IncrementCountBy(Constants.CommittedCacheObjects, objectsCount);
		}

        internal static void IncrementObjectLookupHitCount()
        {
            _incrementCount(Constants.ObjectLookupHitCount);
        }

        internal static void IncrementObjectLookupMissCount()
        {
            _incrementCount(Constants.ObjectLookupMissCount);
        }

        internal static void IncrementObjectLookupFailedCount()
        {
            _incrementCount(Constants.ObjectLookupFailedCount);
        }

        internal static void IncrementCollectionCacheHitCount()
		{
            _incrementCount(Constants.CollectionCacheHitCount);
        }

		internal static void IncrementCollectionDbLoadCount()
		{
            _incrementCount(Constants.CollectionDbLoadCount);
        }

		internal static void IncrementCollectionDbReloadCount()
		{
            _incrementCount(Constants.CollectionDbReloadCount);
        }

		internal static void IncrementNumberOfLoggedExceptionCount()
		{
            _incrementCount(Constants.NumberOfLoggedException);
        }

        internal static void IncrementNumberOfLoggedError()
        {
            _incrementCount(Constants.NumberOfLoggedError);
        }

		/// <summary>
		/// Paired with DecrementNumberOfCachesCount, so the counter shows caches currently alive
		/// rather than a running total.
		/// </summary>
		internal static void IncrementNumberOfCachesCount()
		{
            _incrementCount(Constants.NumberOfCaches);
        }

        internal static void DecrementNumberOfCachesCount()
		{
            _decrementCount(Constants.NumberOfCaches);
        }

		/// <summary>
		/// The null check lets callers report events before Initialize, or with monitoring off,
		/// without any effect.
		/// </summary>
		private static void _decrementCount(string counterName)
		{
			if (_perfMonitor == null) return;
			_perfMonitor.DecrementCount(counterName);
		}

		private static void _incrementCount(string counterName)
		{
			if (_perfMonitor == null) return;
			_perfMonitor.IncrementCount(counterName);
		}

        private static void _incrementCount(string counterName, int countStep)
        {
            if (_perfMonitor == null) return;
            _perfMonitor.IncrementCount(counterName, countStep);
        }

		/// <summary>
		/// Overwrites the counter rather than adding to it, for values that callers track
		/// themselves.
		/// </summary>
		private static void _setRawValue(string counterName, long value)
		{
			if (_perfMonitor == null) return;
			_perfMonitor.SetRawValue(counterName, value);
		}

		/// <summary>
		/// The running-thread and task counters stay accurate only while each increment is matched
		/// by a decrement. For example, three starts and one end show 2.
		/// </summary>
		internal static void ThreadPoolIncrementNumberOfRunningThreads()
		{
			_incrementCount(Constants.ThreadPoolNumberOfRunningThreads);
		}

		internal static void ThreadPoolDecrementNumberOfRunningThreads()
		{
			_decrementCount(Constants.ThreadPoolNumberOfRunningThreads);
		}

		internal static void ThreadPoolIncrementNumberOfAsyncTasks()
		{
			_incrementCount(Constants.ThreadPoolNumberOfAsyncTasks);
		}

		internal static void ThreadPoolDecrementNumberOfAsyncTasks()
		{
			_decrementCount(Constants.ThreadPoolNumberOfAsyncTasks);
		}

		internal static void ThreadPoolIncrementNumberOfSyncTasks()
		{
			_incrementCount(Constants.ThreadPoolNumberOfSyncTasks);
		}

		internal static void ThreadPoolDecrementNumberOfSyncTasks()
		{
			_decrementCount(Constants.ThreadPoolNumberOfSyncTasks);
		}

		/// <summary>
		/// Replaces the previous pool size; successive calls do not accumulate.
		/// </summary>
		internal static void ThreadPoolSetPoolSize(int poolSize)
		{
			_setRawValue(Constants.ThreadPoolSize, poolSize);
		}

		/// <summary>
		/// Starts timing the named process. It should be paired with LeaveProcess using the same
		/// ProcessId name.
		/// </summary>
		public  static void EnterProcess(string counterName)
		{
			if (_perfMonitor == null) return;
			_perfMonitor.EnterProcess(counterName);
		}
		public static void LeaveProcess(string counterName)
		{
			if (_perfMonitor == null)
				return;
			_perfMonitor.LeaveProcess(counterName);
		}

        internal static void LeaveProcess(string counterName, long  durationInMillis)
        {
            if (_perfMonitor == null) return;
            _perfMonitor.LeaveProcess(counterName);
        }


		/// <summary>
		/// The connection Set methods report absolute figures. For example, setting 5 and then 8
		/// used connections shows 8, not 13.
		/// </summary>
		internal static void SetNumberOfSQLFreeConnections(long value)
		{
			_setRawValue(Constants.SqlFreeConnectionsCount, value);
		}

		internal static void SetNumberOfSQLConnections(long value)
		{
			_setRawValue(Constants.SqlConnectionsCount, value);
		}

		internal static void SetNumberOfSQLUsedConnections(long value)
		{
			_setRawValue(Constants.SqlUsedConnectionsCount, value);
		}

		/// <summary>
		/// This counter is zeroed at registration and only grows here.
		/// </summary>
		internal static void IncrementNumberOfSqlConnectionsContextSwitchCount()
		{
			_incrementCount(Constants.SqlConnectionsContextSwitchCount);
		}

		#endregion
	}
}

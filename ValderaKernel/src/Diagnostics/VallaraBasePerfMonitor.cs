/*
 * Groups named counters under one Windows performance counter category, whose name gets an
 * optional configured suffix. Each monitor adds itself to a static registry when built; callers
 * then add counters by name and call EndCounterDefinition, which recreates the category when
 * needed, initializes the counters and starts one shared background thread. That thread polls
 * every five seconds and, when the minute, five-minute slot, hour or day changes, asks every
 * registered monitor to roll its counters over for that period. The increment, decrement, enter
 * and leave methods look counters up by name and do nothing for unknown names. InitAllPerfMonitor
 * finds marked types in loaded assemblies and calls their static _registerCounters method.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Microsoft.Win32;

namespace Valdera.Kernel.Diagnostics
{
	using DateTime = System.DateTime;
	public sealed class VallaraBasePerfMonitor
	{
        /// <summary>
        /// Every constructed monitor; the list itself is the lock used both by _register and by the
        /// updater thread while it iterates.
        /// </summary>
        private static VallaraArrayList _basePerfMonitorRegistry = new VallaraArrayList();
        /// <summary>
        /// Together with _startThread, ensures the updater thread is started once for all monitors,
        /// not once per monitor.
        /// </summary>
        private static VallaraLock _startThreadLock = new VallaraLock();
        private static bool _startThread = false;

        /// <summary>
        /// Last seen minute, minute/5, hour and day of month; a change in any of them triggers the
        /// matching rollover.
        /// </summary>
        private static int _last1MnUpdate;
        private static int _last5MnUpdate;
        private static int _last60MnUpdate;
        private static int _last1440MnUpdate;

        /// <summary>
        /// Always present in the instance filter, so this instance is enabled whatever the
        /// configuration says.
        /// </summary>
        internal static string TOTAL_INSTANCE_NAME = "_total";
        public static readonly string COUNTER_NAME_CURRENT_CALLS = "_CurrentCalls";
        public static readonly string COUNTER_NAME_CURRENT_CALLS_PS = "_CallsPerSecond";
        public static readonly string COUNTER_NAME_TOTAL_CALLS = "_TotalCalls";

        public static readonly string COUNTER_NAME_LAST_TIME = "_LastTime";
        public static readonly string COUNTER_NAME_TOTAL_TIME_GBL = "_TotalTime";
        public static readonly string COUNTER_NAME_AVERAGE_TIME = "_AverageTime";

        public static readonly string COUNTER_NAME_CALL_LAST = "_CallLast";
        public static readonly string COUNTER_NAME_CALL_LAST_PV = "_CallLast_Pv";
		public static readonly string COUNTER_NAME_TOTAL_TIME = "_TotalTime";
        public static readonly string COUNTER_NAME_MEAN_TIME = "_MeanTime";
		public static readonly string COUNTER_NAME_MEAN_TIME_PV = "_MeanTime_Pv";
        

        public static readonly int MAX_AGREGAT = 4;
		/// <summary>
		/// One name per period, in the same order as the UpdateType values 0 to 3.
		/// </summary>
		public static readonly string[] AGREGAT_NAME = { "1Mn","5Mn","60Mn","1440Mn" };
		
		/// <summary>
		/// Bit flags that can be combined; All is 1|2|4|8 = 15.
		/// </summary>
		public enum AgregatFlag
		{
			None			= 0,
			Update1Mn		= 1,
			Update5Mn		= 2,
			Update60Mn		= 4,
			Update1440Mn	= 8,
			All				= 15
		}

		
		internal enum UpdateType
		{
			Update1Mn		= 0,
			Update5Mn	    = 1,
			Update60Mn		= 2,
			Update1440Mn	= 3
		}

		private string _performanceCounterCategoryName;
		private string _performanceCounterCategoryHelp;
		private PerformanceCounterCategory _performanceCounterCategory;
		private PrinoraDomainsAnalyzer _domainAnalyser;
		/// <summary>
		/// Counter name to counter object; SetReadOnly is called on it at the end of
		/// EndCounterDefinition, so every Add* call belongs before that.
		/// </summary>
		private VallaraHashtable _counterCollection = new VallaraHashtable();

		public VallaraBasePerfMonitor(string performanceCounterCategoryName, string performanceCounterCategoryHelp): this(performanceCounterCategoryName, performanceCounterCategoryHelp, null)
		{
		}

		public VallaraBasePerfMonitor(string performanceCounterCategoryName, string performanceCounterCategoryHelp, string domainDefinitions)
		{
			// The suffix goes on the category name: "Orders" with suffix "Node2" becomes "Orders -
			// Node2".
			_performanceCounterCategoryName = _makeFullInstanceName(performanceCounterCategoryName);
			_performanceCounterCategoryHelp = performanceCounterCategoryHelp;

			// Null while the category does not exist yet; EndCounterDefinition creates it and
			// looks it up again.
			_performanceCounterCategory = LookupUpPerformanceCounterCategory(_performanceCounterCategoryName);
			_domainAnalyser = new PrinoraDomainsAnalyzer(domainDefinitions);
			// The filter is static, so only the first monitor built actually reads the
			// configuration.
			_initFilterHash();
			// Registered before any counter is added; the updater thread will include this monitor
			// from its next poll on.
			_register(this);
        }


        public static void InitAllPerfMonitor()
        {
			VallaraCore.InitLog();
			

			
            string prinoraPerfMonitorAttributeName = typeof(PrinoraPerfMonitorAttribute).FullName;
            
            // Marked types must declare a static non-public method with this name taking no
            // parameters, since it is invoked with an empty argument array.
            string methodName = "_registerCounters";
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Assemblies whose full name contains "System." or "mscor" are not scanned.
                if (assembly.FullName.IndexOf("System.")>=0)
                    continue;

                if (assembly.FullName.IndexOf("mscor")>=0)
                    continue;

                // Exceptions from GetTypes or from the invoked method are not caught here and
                // reach the caller.
                foreach (Type type in assembly.GetTypes())
                {
                    bool found = false;
                    // check if type has the right attribute
                    foreach (Attribute attribute in type.GetCustomAttributes(true))
                    {
                        // The attribute is matched by full type name, not by type identity, so a
                        // same-named attribute type from another assembly also counts.
                        if (attribute.GetType().FullName == prinoraPerfMonitorAttributeName)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                        continue;

                    // call the private method that will initialize
                    MethodInfo method = type.GetMethod(methodName, BindingFlags.Static | BindingFlags.NonPublic);

                    if (method==null)
                    {
                        VallaraLog.Debug("WARNING : method " + methodName + " does not exist in type " + type.FullName + ", despite the attribute");
                        Console.WriteLine("WARNING : method " + methodName + " does not exist in type " + type.FullName + ", despite the attribute");
                        continue;
                    }

					VallaraLog.Debug("Initialize perf counter :" + type.FullName);
                    Console.Out.WriteLine("**** Initialize perf counter :" + type.FullName + " *****");
                    method.Invoke(null, new object[] { });
                }
            }
        }

        
        private void _register(VallaraBasePerfMonitor basePerfMonitor)
        {
            // Holding the registry lock keeps the updater thread from iterating the list while it
            // is being changed.
            Monitor.Enter(_basePerfMonitorRegistry);


            try
            {
                _basePerfMonitorRegistry.Add(basePerfMonitor);
            }
            finally
            {
                Monitor.Exit(_basePerfMonitorRegistry);
            }
        }

		/// <summary>
		/// Null or empty names are disabled; an "all" entry enables every name; otherwise the name
		/// is looked up in lowercase, so filter entries only match when written in lowercase.
		/// </summary>
		internal bool enabledInstance(string instanceName)
		{
			if (String.IsNullOrEmpty(instanceName))
				return false;

			if (_filterHash["all"]!=null)
				return true;

			if (_filterHash[instanceName.ToLower()]!=null)
				return true;

			return false;
		}

		private void _initFilterHash()
		{
			// Returns at once for every monitor after the first, since the filter is shared.
			if (_filterHash!=null)
				return;

			_filterHash = new VallaraHashtable();
			_filterHash[TOTAL_INSTANCE_NAME] = true;

			if (PrinoraDiagnosticsConfigContainer.InstanceFilter!=null)
			{
				// Entries may be separated by ';' or ','; "orders;billing,all" gives three
				// entries, and the "all" entry enables every instance.
				string[] elements = PrinoraDiagnosticsConfigContainer.InstanceFilter.Split(new char[] {';', ','});
				
				foreach (string element in elements)
				{
					_filterHash[element] = true;
				}
			}
			_filterHash.SetReadOnly();
		}

        private void _doStartThread()
        {
            // The first call starts the thread; later calls from other monitors see _startThread
            // and return.
            Monitor.Enter(_startThreadLock);
            try
            {
                if (_startThread)
                    return;
                new BasePerfMonitorUpdater().Start();
                _startThread = true;
            }
            finally
            {
                Monitor.Exit(_startThreadLock);
            }
        }

        private class BasePerfMonitorUpdater: VallaraThread
        {
            public BasePerfMonitorUpdater() : base("BasePerfMonitorUpdater")
            {}
            
            public override void Run()
            {
                // Waits one minute, then records the current period values as a baseline, so the
                // first rollover fires at the next boundary rather than at once.
                VallaraCore.Sleep(60 * 1000);
                DateTime now = DateTime.Now;
                _last1MnUpdate = now.Minute;
                _last5MnUpdate = now.Minute/5;
                _last60MnUpdate = now.Hour;
                _last1440MnUpdate = now.Day;

                while (!IsStopRequested)
                {
                    try
                    {
                        // The lock is held over all four checks, so no monitor can register while
                        // a rollover is in progress.
                        Monitor.Enter(_basePerfMonitorRegistry);
                        try
                        {
                            DateTime theTime = DateTime.Now;
                            if (_last1MnUpdate != theTime.Minute)
                            {
                                foreach (VallaraBasePerfMonitor basePerfMonitor in _basePerfMonitorRegistry)
                                {
                                    basePerfMonitor._updateLastValue(UpdateType.Update1Mn);
                                }
                                _last1MnUpdate = theTime.Minute;
                            }

                            // Example: at 10:04:58 the slot is 4/5 = 0; at 10:05:03 it is 5/5 = 1,
                            // so the five-minute rollover fires in the same pass as the one-minute
                            // one.
                            if (theTime.Minute/5 != _last5MnUpdate)
                            {
                                foreach (VallaraBasePerfMonitor basePerfMonitor in _basePerfMonitorRegistry)
                                {
                                    basePerfMonitor._updateLastValue(UpdateType.Update5Mn);
                                }
                                _last5MnUpdate = theTime.Minute/5;
                            }

                            if (theTime.Hour != _last60MnUpdate)
                            {
                                foreach (VallaraBasePerfMonitor basePerfMonitor in _basePerfMonitorRegistry)
                                {
                                    basePerfMonitor._updateLastValue(UpdateType.Update60Mn);
                                }
                                _last60MnUpdate = theTime.Hour;
                            }


                            // Compares the day of month, so any change of day, including across
                            // months, triggers the daily rollover.
                            if (theTime.Day != _last1440MnUpdate)
                            {
                                foreach (VallaraBasePerfMonitor basePerfMonitor in _basePerfMonitorRegistry)
                                {
                                    basePerfMonitor._updateLastValue(UpdateType.Update1440Mn);
                                }
                                _last1440MnUpdate = theTime.Day;
                            }
                        }
                        finally
                        {
                            Monitor.Exit(_basePerfMonitorRegistry);
                        }
                        // With a five-second poll, a rollover can run up to about five seconds
                        // after its boundary.
                        VallaraCore.Sleep(5000);
                    }
                    catch (Exception e)
                    {
                        // An exception is logged and the loop continues after the same pause, so
                        // one failing counter does not stop the thread.
                        VallaraLog.Exception(e);
                        VallaraCore.Sleep(5000);
                    }
                }
            }
        }

        /// <summary>
        /// Called by the updater thread with the registry lock held; passes the period to every
        /// counter of this monitor.
        /// </summary>
        private void _updateLastValue(UpdateType upType)
        {
            foreach (PrinoraPerfCounterBase perfCounter in _counterCollection.Values)
            {
                perfCounter.UpdateLastValue(upType);
            }
        }

		public void AddCountPerformanceCounter(string counterName)
		{
			// Each Add* call stores under the counter name, replacing any counter added earlier
			// with the same name.
			_counterCollection[counterName] = new PrinoraPerfCounterStandard(this, PerformanceCounterType.NumberOfItems64, counterName, "");
		}

		public void AddExtCountPerformanceCounter(string counterName)
		{
			AddExtCountPerformanceCounter(counterName, AgregatFlag.All);
		}

		public void AddExtCountPerformanceCounter(string counterName, AgregatFlag flag)
		{
			_counterCollection[counterName] = new PrinoraPerfCounterExtended(this, PerformanceCounterType.NumberOfItems64, counterName, "",flag);
		}

		public void AddCountPerSecondPerformanceCounter(string counterName)
		{
			_counterCollection[counterName] = new PrinoraPerfCounterStandard(this, PerformanceCounterType.RateOfCountsPerSecond32, counterName, "");			
		}

		public void AddRateCountPerSecondPerformanceCounter(string counterName)
		{
			// Creates the same kind of counter as AddCountPerSecondPerformanceCounter.
			_counterCollection[counterName] = new PrinoraPerfCounterStandard(this, PerformanceCounterType.RateOfCountsPerSecond32, counterName, "");		
		}

		public void AddProcessPerformanceCounter(string counterName)
		{
			AddProcessPerformanceCounter(counterName, AgregatFlag.All);
		}

		public void AddProcessPerformanceCounter(string counterName, AgregatFlag flag)
		{
			_counterCollection[counterName] = new PrinoraPerfCounterProcess(this, counterName, "", flag);
        }

		public void EndCounterDefinition()
		{
			CounterCreationDataCollection collections = new CounterCreationDataCollection();
			bool needCreation;
			try
			{
				needCreation = false;
				// Collects the creation data of every active counter and notes whether any of them
				// reports that the category must be rebuilt.
				foreach (PrinoraPerfCounterBase perfCounter in _counterCollection.Values)
				{
					// A counter is left out of the category when neither its own name nor its
					// domain name is active; it still gets Reset and Init below.
					if (!_domainAnalyser.IsDomainActive(perfCounter.CounterName) && !_domainAnalyser.IsDomainActive(perfCounter.DomainName))
						continue;

					if (perfCounter.CheckIfNeedCreation())
						needCreation = true;

					perfCounter.GetCounterCreationCollection(collections);
				}

				// Rebuilds when a counter asks for it, when configuration forces it, or when the
				// count differs from the existing category: 3 collected definitions against 2
				// existing counters, or any against a missing category (count 0), cause a rebuild.
				if (needCreation || PrinoraDiagnosticsConfigContainer.RebuildCounter || collections.Count != CounterCount)
				{
					// The old category is deleted first because Create fails when the name already
					// exists.
					if (PerformanceCounterCategory.Exists(_performanceCounterCategoryName))
						PerformanceCounterCategory.Delete(_performanceCounterCategoryName);

					PerformanceCounterCategory.Create(_performanceCounterCategoryName, _performanceCounterCategoryHelp, PerformanceCounterCategoryType.Unknown, collections);
					_performanceCounterCategory = LookupUpPerformanceCounterCategory(_performanceCounterCategoryName);
				}
			}
			catch (Exception e)
			{
				// A failure here is only logged; reset, Init, the registry step and the thread
				// start still run.
				VallaraLog.Exception(new VallaraException(e, "can't update counter : " + _performanceCounterCategoryName));
			}

			if (PrinoraDiagnosticsConfigContainer.ResetCounter)
			{
				foreach (PrinoraPerfCounterBase perfCounter in _counterCollection.Values)
					perfCounter.Reset();
			}
			
			
			foreach (PrinoraPerfCounterBase perfCounter in _counterCollection.Values)
			{
				perfCounter.Init();
			}

            // Runs after Init, so the counter map is only frozen once every counter is ready.
            _counterCollection.SetReadOnly();
			
			// Fix the perf counter registry keys
			try
			{
				_fixRegistry();
			}
			catch (Exception ex)
			{
				VallaraLog.Warning("COUNTER_FAIL", "fail to fix registry key in VallaraBasePerfMonito " + ex.ToString());
			}
			// Runs last, so rollovers only reach counters that have been initialized.
			_doStartThread();
		}

		private static void _fixRegistry()
		{
			// Nothing is done when the operating system major version is 6.
			if (Environment.OSVersion.Version.Major == 6)
				return;

			try
			{
				
				RegistryKey root = Registry.LocalMachine.OpenSubKey (@"Software\Microsoft\Windows NT\CurrentVersion\Perflib\");
				if (root == null)
					return;
				RegistryKey rootOrigine = root.OpenSubKey("009");
				// Only the destination key is opened writable; if either subkey is missing nothing
				// is copied.
				RegistryKey rootDestination = root.OpenSubKey("00C",true);
				
				if (rootOrigine == null || rootDestination == null)
					return;

				object objOrigine = null;


				// Counter 
				objOrigine = rootOrigine.GetValue("Counter");
				// Copies the Counter and Help values from subkey 009 to subkey 00C; any failure,
				// such as lacking write access, is logged by the catch below.
				rootDestination.SetValue("Counter", objOrigine);

				// Help
				objOrigine = rootOrigine.GetValue("Help");
				rootDestination.SetValue("Help", objOrigine);
				
				rootOrigine.Close();
				rootDestination.Close();
				root.Close();
			}
			catch (Exception fex)
			{
				VallaraLog.Exception(new VallaraException(fex, "can't fix registry"));
			}
		}
		
		internal PerformanceCounterCategory PerformanceCounterCategory
		{
			get{return _performanceCounterCategory;}
		}

		internal string PerformanceCounterCategoryName
		{
			get{return _performanceCounterCategoryName;}
		}

		private PerformanceCounterCategory LookupUpPerformanceCounterCategory(string categoryName)
		{
			// Returns null when the category is missing; otherwise scans all categories for an
			// exact, case-sensitive name match.
			if (!PerformanceCounterCategory.Exists(categoryName))
				return null;


			PerformanceCounterCategory[] all = PerformanceCounterCategory.GetCategories();
			foreach (PerformanceCounterCategory cat in all)
			{
				if (cat.CategoryName.Equals(categoryName))
					return cat;
			}
			return null;
		}
		
		public bool HasCounter(string counterName)
		{
			return _counterCollection.ContainsKey(counterName);
		}
		
		/// <summary>
		/// Null when no counter has this name or when it is of another kind.
		/// </summary>
		internal PrinoraPerfCounterStandard _getPrinoraPerfCounterStandard(string counterName)
		{
			PrinoraPerfCounterBase perfCounter = (PrinoraPerfCounterBase) _counterCollection[counterName];
			
			if (perfCounter is PrinoraPerfCounterStandard)
				return (PrinoraPerfCounterStandard) perfCounter;
			else
				return null;
		}

        public int CounterCount
        {
            get
            {
                if (_performanceCounterCategory == null)
                    return 0;

                // For a multi-instance category the counters of its first instance are counted,
                // otherwise the category-level counters.
                string[] instances = _performanceCounterCategory.GetInstanceNames();
                if (instances.Length > 0)
                    return _performanceCounterCategory.GetCounters(instances[0]).Length;
                else
                    return _performanceCounterCategory.GetCounters().Length;
            }
        }

		public void IncrementCount(string counterName)
		{
			_incrementCount(counterName, null, 1);
		}

        internal void IncrementCount(string counterName, int countStep)
        {
            _incrementCount(counterName, null, countStep);
        }

		public void IncrementCount(string counterName, string instanceName)
		{
			_incrementCount(counterName, instanceName, 1);
		}

		private void _incrementCount(string counterName, string instanceName, int stepCount)
		{
			PrinoraPerfCounterBase perfCounter = (PrinoraPerfCounterBase) _counterCollection[counterName];
			if (perfCounter == null)
				return;

			// Standard counters receive the step; extended counters are incremented without it, so
			// IncrementCount(name, 5) on an extended counter does not pass on the 5.
			if (perfCounter is PrinoraPerfCounterStandard)
				((PrinoraPerfCounterStandard) perfCounter).Increment(instanceName, stepCount);
			else if (perfCounter is PrinoraPerfCounterExtended)
                ((PrinoraPerfCounterExtended)perfCounter).Increment(instanceName);
		}

		public void IncrementCountBy(string counterName, long step)
		{
			IncrementCountBy(counterName, null, step);
		}
        
        public void IncrementCountBy(string counterName, string instanceName, long step)
		{
			PrinoraPerfCounterBase perfCounter = (PrinoraPerfCounterBase) _counterCollection[counterName];
			if (perfCounter == null)
				return;

			if (perfCounter is PrinoraPerfCounterStandard)
				((PrinoraPerfCounterStandard) perfCounter).IncrementBy(step, instanceName);
			else if (perfCounter is PrinoraPerfCounterExtended)
                ((PrinoraPerfCounterExtended)perfCounter).IncrementBy(step, instanceName);
		}


        public void DecrementCount(string counterName)
        {
            DecrementCount(counterName, null);
        }

        public void DecrementCount(string counterName, string instanceName)
        {
            // A counter of another kind under this name makes the cast throw an
            // InvalidCastException; SetRawValue below uses the same cast.
            PrinoraPerfCounterStandard perfCounter = (PrinoraPerfCounterStandard)_counterCollection[counterName];
            if (perfCounter == null)
                return;

            perfCounter.Decrement(instanceName);
        }

        public void SetRawValue(string counterName, long val, string instanceName)
        {
            PrinoraPerfCounterStandard perfCounter = (PrinoraPerfCounterStandard)_counterCollection[counterName];
            if (perfCounter == null)
                return;
            perfCounter.SetRawValue(val, instanceName);
        }

        public void SetRawValue(string counterName, long val)
        {
            PrinoraPerfCounterStandard perfCounter = (PrinoraPerfCounterStandard)_counterCollection[counterName];
            if (perfCounter == null)
                return;
            perfCounter.SetRawValue(val, null);
        }

        public void Reset(string counterName)
        {
            PrinoraPerfCounterBase perfCounter = (PrinoraPerfCounterBase)_counterCollection[counterName];
            if (perfCounter == null)
                return;

            perfCounter.Reset();
        }

        public void ResetAllCounters(string instanceName)
        {
            foreach (PrinoraPerfCounterBase perfCounter in _counterCollection.Values)
            {
                // Resets the given instance in every counter of this monitor.
                perfCounter.Reset(instanceName);
            }
        }

		public void EnterProcess(string counterName)
		{
			EnterProcess(counterName, null);
        }

		public void EnterProcess(string counterName, string instanceName)
		{
			// Only process counters are valid here; another kind under this name makes the cast
			// throw.
			PrinoraPerfCounterProcess perfCounter = (PrinoraPerfCounterProcess) _counterCollection[counterName];
			if (perfCounter!=null)
				perfCounter.Enter(instanceName);
        }

		internal void LeaveProcess(string counterName, long durationInMillis)
		{
			_leaveProcess(counterName, null, durationInMillis);
        }

		public void LeaveProcess(string counterName)
		{			
            _leaveProcess(counterName, null, -1);
        }

		public void LeaveProcess(string counterName, string instanceName)
		{
            _leaveProcess(counterName, instanceName, -1);
        }

        private void _leaveProcess(string counterName, string instanceName, long durationInMillis)
		{
			PrinoraPerfCounterProcess perfCounter = (PrinoraPerfCounterProcess) _counterCollection[counterName];
            if (perfCounter != null)
            {
                // -1 means no duration was given and picks the overload without one, so an
                // explicit duration of -1 behaves the same way.
                if (durationInMillis == -1)
                    perfCounter.Leave(instanceName);
                else
                    perfCounter.Leave(instanceName, durationInMillis);
            }
		}


        /// <summary>
        /// Applied to the category name in the constructor; with no suffix configured the name is
        /// kept as it is.
        /// </summary>
        private static string _makeFullInstanceName(string instanceName)
		{
			if (!String.IsNullOrEmpty(PrinoraDiagnosticsConfigContainer.PerfCounterSuffix))
				return instanceName + " - " + PrinoraDiagnosticsConfigContainer.PerfCounterSuffix;
			else
				return instanceName;
		}

		/// <summary>
		/// Shared by every monitor and filled once by _initFilterHash.
		/// </summary>
		private static VallaraHashtable _filterHash = null;
	}
}

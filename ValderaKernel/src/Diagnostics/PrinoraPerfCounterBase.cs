using System;
using System.Diagnostics;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Diagnostics
{
    /// <summary>
    /// Class used to create PerformanceCounters (internal class).
    /// </summary>
    internal abstract class PrinoraPerfCounterBase
    {
        private VallaraBasePerfMonitor _basePerf;
        private string _fullName;
        private string _counterName;
        private string _domainName;
        private string _counterDescription;
        private VallaraArrayList _subCounter;


        #region accessors & Mutators

        public string CounterName
        {
            get { return _counterName; }
            set { _counterName = value; }
        }

        public string FullName
        {
            get { return _fullName; }
            set { _fullName = value; }
        }

        public string DomainName
        {
            get { return _domainName; }
            set { _domainName = value; }
        }

        public string CounterDescription
        {
            get { return _counterDescription; }
            set { _counterDescription = value; }
        }

        internal VallaraBasePerfMonitor BasePerf
        {
            get { return _basePerf; }
        }

        #endregion

        #region constructor    
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="basePerf">Valdera Performance object</param>
        /// <param name="counterName">counter name. IF counterName has the following format "DOMAINNAME.COUNTERNAME"
        /// the DOMAINNNAME is set to available
        /// </param>
        /// <param name="counterDescription">if null counterName is used</param>
        internal PrinoraPerfCounterBase(VallaraBasePerfMonitor basePerf, string counterName, string counterDescription)
        {
            // ----------- parameters verification
            if (string.IsNullOrEmpty(counterDescription))
                counterDescription = counterName;
            // ----------- attributes set
            _basePerf = basePerf;
            _fullName = counterName;
            _domainName = null;
            _subCounter = new VallaraArrayList();

            // ----------- analyse of counterName
            int pos = _fullName.LastIndexOf(".");
            // Splits at the last dot, so "Net.Tcp.Bytes" gives the domain "Net.Tcp" and the name
            // "Bytes". Without a dot the domain stays null. A trailing dot leaves an empty counter
            // name.
            if (pos >= 0)
            {
                _domainName = _fullName.Substring(0, pos);
                _counterName = _fullName.Substring(pos + 1);
            }
            else
            {
                _counterName = _fullName;
            }
            // When no description is given, this holds the full dotted name, not the short counter
            // name.
            _counterDescription = counterDescription;
        }
        #endregion

        /// <summary>
        /// Duplicates are not checked, so a counter registered twice is created, initialised and
        /// queried twice.
        /// </summary>
        protected void _registerSubCounter(PrinoraPerfCounterBase perfCounterBase)
        {
            _subCounter.Add(perfCounterBase);
        }

        /// <summary>
        /// Return true if a counter need to be created
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckIfNeedCreation()
        {
            bool status = false;
            // Uses |= rather than ||, so every sub-counter is asked even after one returns true.
            // With no sub-counters the result is false.
            foreach (PrinoraPerfCounterBase counter in _subCounter)
            {
                status |= counter.CheckIfNeedCreation();
            }
            return status;
        }

        /// <summary>
        /// update the counterCreationCollection
        /// </summary>
        /// <param name="counterCreationCollection"></param>
        public virtual void GetCounterCreationCollection(CounterCreationDataCollection counterCreationCollection)
        {
            // All sub-counters add into the same collection, in registration order.
            foreach (PrinoraPerfCounterBase counter in _subCounter)
            {
                counter.GetCounterCreationCollection(counterCreationCollection);
            }
        }

        /// <summary>
        /// Initialization of counter
        /// </summary>
        public virtual void Init()
        {
            foreach (PrinoraPerfCounterBase counter in _subCounter)
            {
                counter.Init();
            }
        }


        protected PerformanceCounter _lookupWindowsPerfCounter(string counterName)
        {
            // ---------- windows system performance Category
            PerformanceCounterCategory wsCategory = _basePerf.PerformanceCounterCategory;
            // Callers must handle null: it is returned when there is no category, when the counter
            // is missing, or when no match is found.
            if (wsCategory == null)
            {
                return null;
            }
            // ---------- testing if the counter exists
            if (!wsCategory.CounterExists(counterName))
            {
                return null;
            }

            // ---------- obtaining an instance name
            string[] instanceNames = wsCategory.GetInstanceNames();
            PerformanceCounter[] counters = null;
            // On a category with instances, counters are read from the first instance only.
            // Otherwise they are read without an instance name.
            if (instanceNames.Length > 0)
                counters = wsCategory.GetCounters(instanceNames[0]);
            else
                counters = wsCategory.GetCounters();

            // ---------- Getting the counter
            foreach (PerformanceCounter counter in counters)
            {
                // Exact, case-sensitive comparison. A counter reported by CounterExists but
                // differing in case is not returned.
                if (counter.CounterName.Equals(counterName))
                {
                    return counter;
                }
            }
            return null;
        }

        /// <summary>
        /// return true if flag is present
        /// </summary>
        /// <param name="numAgregat">Position of test</param>
        /// <param name="flag">flag to test</param>
        /// <returns></returns>
        protected bool _testFlag(int numAgregat, VallaraBasePerfMonitor.AgregatFlag flag)
        {
            // Maps a position to its bit in the flag value: position 0 tests 1 and position 3
            // tests 8.
            int flag2 = (int)Math.Pow(2, numAgregat);
            if (((int)flag & flag2) == 0)
            {
                return false;
            }
            return true;
        }

        #region Virtual and abstract method

        /// <summary>
        /// when the counter need data, this methods get them and update
        /// </summary>
        /// <param name="upType">indicate calling by "BeginSend" by "EndSend" or "BeginReceive"
        /// or "EndReceive"
        /// </param>
        public abstract void UpdateLastValue(VallaraBasePerfMonitor.UpdateType upType);

        /// <summary>
        /// reset values in perfcouter for a given instance
        /// </summary>
        /// <param name="instanceName"></param>
        public abstract void Reset(string instanceName);

        /// <summary>
        /// calling the abstract method Reset only for instance presents in system counter list
        /// </summary>
        public void Reset()
        {
            // Without a monitor or category, Reset does nothing beyond a debug log.
            if (_basePerf == null)
            {
                VallaraLog.Debug("_basePerf is null in Reset");
                return;
            }

            if (_basePerf.PerformanceCounterCategory == null)
            {
                VallaraLog.Debug("_basePerf._performanceCounterCategory is null in Reset");
                return;
            }

            string[] instanceList = _basePerf.PerformanceCounterCategory.GetInstanceNames();

            if (instanceList == null)
            {
                VallaraLog.Debug("instanceList is null in Reset");
                return;
            }
            // Only instances currently known to the system category are reset. Others are left
            // untouched.
            foreach (string instanceName in instanceList)
            {
                Reset(instanceName);
            }
        }
        #endregion

    }
}

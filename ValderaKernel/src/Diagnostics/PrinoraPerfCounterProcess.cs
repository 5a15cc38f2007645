/*
 * Times named code sections and publishes the results as Windows performance counters through a
 * set of standard sub-counters. Enter stores a high-resolution tick count for the current thread
 * and raises the in-progress count. Leave turns the elapsed ticks into milliseconds. It then
 * updates the call counts, the last, total and average times, and the per-period call counts,
 * total times and mean times. UpdateLastValue runs once per aggregation period: it copies that
 * period's mean time and call count into the previous-period counters, then zeroes the period.
 * Enter and Leave for a section must run on the same thread, because the start tick is looked up
 * by thread id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using
System.Threading;


using Valdera.Kernel.Core;


namespace Valdera.Kernel.Diagnostics
{
    #region PrinoraPerfCounterProcess

    /// <summary>
    /// Compteur de type sections
    /// </summary>
    internal class PrinoraPerfCounterProcess : PrinoraPerfCounterBase
    {
        #region Attributs

        /// <summary>
        /// Whole-run counters, updated on every Leave and cleared by Reset.
        /// </summary>
        private PrinoraPerfCounterStandard _currentCalls;
        private PrinoraPerfCounterStandard _callsPerSecond;
        private PrinoraPerfCounterStandard _totalCalls;
        private PrinoraPerfCounterStandard _lastTime;
        private PrinoraPerfCounterStandard _totalTimeGbl;
        private PrinoraPerfCounterStandard _averageTime;
        private PrinoraPerfCounterStandard _averageTimeBase;

        /// <summary>
        /// Per-period counters indexed by aggregation period. A slot stays null when the flag given
        /// to the constructor excludes that period, and the five arrays are filled or left null
        /// together.
        /// </summary>
        private PrinoraPerfCounterStandard[] _callLast;
        private PrinoraPerfCounterStandard[] _callLastPv;
        private PrinoraPerfCounterStandard[] _totalTime;
        private PrinoraPerfCounterStandard[] _meanTime;
        private PrinoraPerfCounterStandard[] _meanTimePv;

        #region Import Win32
        /// <summary>
        /// Windows high-resolution timer: QueryPerformanceFrequency gives ticks per second and
        /// QueryPerformanceCounter gives the current tick count, so their ratio converts elapsed
        /// ticks into time.
        /// </summary>
        [DllImport("Kernel32.dll")]
        public static extern bool QueryPerformanceFrequency(ref long lpFrequency);
        [DllImport("Kernel32.dll")]
        public static extern bool QueryPerformanceCounter(ref long lpPerformanceCount);
        #endregion

        /// <summary>
        /// Start tick of the open section, keyed by thread id; it is shared by all threads, so
        /// every access locks on the dictionary itself.
        /// </summary>
        private Dictionary<long, long> _enterTicksByThreadId = new Dictionary<long, long>();

        #endregion
        #region Constructeur

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="basePerf">le monitor parent</param>
        /// <param name="counterName">le nom du compteur</param>
        /// <param name="counterDescription">la description du compteur</param>
        /// <param name="flag">le flag d'agregat requis</param>
        internal PrinoraPerfCounterProcess(VallaraBasePerfMonitor basePerf, string counterName, string counterDescription, VallaraBasePerfMonitor.AgregatFlag flag) : base(basePerf, counterName, counterDescription)
        {
            _currentCalls = new PrinoraPerfCounterStandard(basePerf, PerformanceCounterType.NumberOfItems64, counterName + VallaraBasePerfMonitor.COUNTER_NAME_CURRENT_CALLS, CounterDescription);
            _callsPerSecond = new PrinoraPerfCounterStandard(basePerf, PerformanceCounterType.RateOfCountsPerSecond32, counterName + VallaraBasePerfMonitor.COUNTER_NAME_CURRENT_CALLS_PS, CounterDescription + " - calls/sec");
            _totalCalls = new PrinoraPerfCounterStandard(basePerf, PerformanceCounterType.NumberOfItems64, counterName + VallaraBasePerfMonitor.COUNTER_NAME_TOTAL_CALLS, CounterDescription + " - total calls");
            _lastTime = new PrinoraPerfCounterStandard(basePerf, PerformanceCounterType.NumberOfItems64, counterName + VallaraBasePerfMonitor.COUNTER_NAME_LAST_TIME, CounterDescription + " - last time");
            _totalTimeGbl = new PrinoraPerfCounterStandard(basePerf, PerformanceCounterType.NumberOfItems64, counterName + VallaraBasePerfMonitor.COUNTER_NAME_TOTAL_TIME_GBL, CounterDescription + " - total time");
            // AverageTimer32 divides this counter's change by the change of the AverageBase
            // counter below, so both are updated together on each Leave.
            _averageTime = new PrinoraPerfCounterStandard(basePerf, PerformanceCounterType.AverageTimer32, counterName + VallaraBasePerfMonitor.COUNTER_NAME_AVERAGE_TIME, CounterDescription + " - mean time");
            _averageTimeBase = new PrinoraPerfCounterStandard(basePerf, PerformanceCounterType.AverageBase, counterName + VallaraBasePerfMonitor.COUNTER_NAME_AVERAGE_TIME + "Base", CounterDescription + " - mean time base");

            _registerSubCounter(_currentCalls);
            _registerSubCounter(_callsPerSecond);
            _registerSubCounter(_totalCalls);
            _registerSubCounter(_lastTime);
            _registerSubCounter(_totalTimeGbl);
            _registerSubCounter(_averageTime);
            _registerSubCounter(_averageTimeBase);

            //Création des agrégats
            _callLast = new PrinoraPerfCounterStandard[VallaraBasePerfMonitor.MAX_AGREGAT];
            _callLastPv = new PrinoraPerfCounterStandard[VallaraBasePerfMonitor.MAX_AGREGAT];
            _totalTime = new PrinoraPerfCounterStandard[VallaraBasePerfMonitor.MAX_AGREGAT];
            _meanTime = new PrinoraPerfCounterStandard[VallaraBasePerfMonitor.MAX_AGREGAT];
            _meanTimePv = new PrinoraPerfCounterStandard[VallaraBasePerfMonitor.MAX_AGREGAT];

            for (int i = 0; i < VallaraBasePerfMonitor.MAX_AGREGAT; i++)
            {
                // _testFlag decides from the flag whether period i gets counters; each name ends
                // with "_" plus AGREGAT_NAME[i] to tell the periods apart.
                if (!_testFlag(i, flag)) continue;
                _callLast[i] = new PrinoraPerfCounterStandard(basePerf, PerformanceCounterType.NumberOfItems64, counterName + VallaraBasePerfMonitor.COUNTER_NAME_CALL_LAST + "_" + VallaraBasePerfMonitor.AGREGAT_NAME[i], CounterDescription + " - last call, period = " + VallaraBasePerfMonitor.AGREGAT_NAME[i]);
                _callLastPv[i] = new PrinoraPerfCounterStandard(basePerf, PerformanceCounterType.NumberOfItems64, counterName + VallaraBasePerfMonitor.COUNTER_NAME_CALL_LAST_PV + "_" + VallaraBasePerfMonitor.AGREGAT_NAME[i], CounterDescription + " - previous period, period = " + VallaraBasePerfMonitor.AGREGAT_NAME[i]);
                _totalTime[i] = new PrinoraPerfCounterStandard(basePerf, PerformanceCounterType.NumberOfItems64, counterName + VallaraBasePerfMonitor.COUNTER_NAME_TOTAL_TIME + "_" + VallaraBasePerfMonitor.AGREGAT_NAME[i], CounterDescription + " - total time, period = " + VallaraBasePerfMonitor.AGREGAT_NAME[i]);
                _meanTime[i] = new PrinoraPerfCounterStandard(basePerf, PerformanceCounterType.NumberOfItems64, counterName + VallaraBasePerfMonitor.COUNTER_NAME_MEAN_TIME + "_" + VallaraBasePerfMonitor.AGREGAT_NAME[i], CounterDescription + " - mean time, period = " + VallaraBasePerfMonitor.AGREGAT_NAME[i]);
                _meanTimePv[i] = new PrinoraPerfCounterStandard(basePerf, PerformanceCounterType.NumberOfItems64, counterName + VallaraBasePerfMonitor.COUNTER_NAME_MEAN_TIME_PV + "_" + VallaraBasePerfMonitor.AGREGAT_NAME[i], CounterDescription + " - mean time of previous period, period = " + VallaraBasePerfMonitor.AGREGAT_NAME[i]);

                _registerSubCounter(_callLast[i]);
                _registerSubCounter(_callLastPv[i]);
                _registerSubCounter(_totalTime[i]);
                _registerSubCounter(_meanTime[i]);
                _registerSubCounter(_meanTimePv[i]);
            }
        }

        #endregion
        #region Methodes

        /// <summary>
        /// Mettre à jour les valeurs (APV UP).
        /// </summary>
        /// <param name="upType">le type de mise à jour demandée</param>
        public override void UpdateLastValue(VallaraBasePerfMonitor.UpdateType upType)
        {
            if (BasePerf == null || BasePerf.PerformanceCounterCategory == null) return;
            // The period's counters are missing when its flag was not set; checking _totalTime is
            // enough because the constructor creates all five slots together.
            if (_totalTime[(int)upType] == null) return;

            string[] instanceNames = BasePerf.PerformanceCounterCategory.GetInstanceNames();
            // The snapshot comes first: each enabled instance's mean time and call count go to the
            // previous-period counters before the loop below clears them. Swapping the two loops
            // would store zeros.
            foreach (string nom in instanceNames)
            {
                if (nom.Equals("_total")) continue;
                if(!BasePerf.enabledInstance(nom)) continue;
                _meanTimePv[(int)upType].SetRawValue(_meanTime[(int)upType].NextSample(nom), nom);
                _callLastPv[(int)upType].SetRawValue(_callLast[(int)upType].NextSample(nom), nom);
            }
            // The aggregate instance is handled here because the loop above skips it by name.
            _meanTimePv[(int)upType].SetRawValue(_meanTime[(int)upType].NextSample("_total"), "_total");
            _callLastPv[(int)upType].SetRawValue(_callLast[(int)upType].NextSample("_total"), "_total");

            // Starts the new period at zero for mean time, call count and total time, for every
            // enabled instance and then for the aggregate.
            foreach (string nom in instanceNames)
            {
                if(!BasePerf.enabledInstance(nom)) continue;
                _meanTime[(int)upType].SetRawValue(0, nom);
                _callLast[(int)upType].SetRawValue(0, nom);
                _totalTime[(int)upType].SetRawValue(0, nom);
            }
            _meanTime[(int)upType].SetRawValue(0, "_total");
            _callLast[(int)upType].SetRawValue(0, "_total");
            _totalTime[(int)upType].SetRawValue(0, "_total");
        }


        /// <summary>
        /// Signale un entrée dans une section de code.
        /// </summary>
        /// <param name="instanceName">le nom de l'instance</param>
        internal void Enter(string instanceName)
        {
            long ticksCourussElapsedAtEntered = 0;

            // suppression de la précision du compteur
            string procName = instanceName;
            // The part before the first '-' names the process, so "Worker-3" becomes "Worker".
            // Only the in-progress count uses this shortened name, and Leave shortens it the same
            // way so that Increment and Decrement hit the same instance.
            if(procName != null && procName.IndexOf('-') >= 0)
                procName = procName.Split('-')[0];

            // A disabled process name turns both names into null; the standard counters still
            // update their total instance in that case.
            if (!BasePerf.enabledInstance(procName))
            {
                procName = null;
                instanceName = null;
            }

            // Counted before the start tick is taken, so the time spent updating the counter falls
            // outside the measured section.
            _currentCalls.Increment(procName);

            lock (_enterTicksByThreadId)
            {
                ticksCourussElapsedAtEntered = 0;
                // A second Enter on the same thread before Leave overwrites the stored tick, so
                // nested sections on one thread are timed from the innermost Enter.
                QueryPerformanceCounter(ref ticksCourussElapsedAtEntered);
                _enterTicksByThreadId[VallaraCurrentThread.ThreadId] = ticksCourussElapsedAtEntered;
            }
        }

        /// <summary>
        /// Signale une sortie dans une section de code.
        /// </summary>
        /// <param name="instanceName">le nom de l'instance</param>
        internal void Leave(string instanceName)
        {
            long ticksCourussElapsed = 0;
            long frequency = 0;
            // The tick is read before taking the lock, so time spent waiting for the lock is not
            // counted.
            QueryPerformanceCounter(ref ticksCourussElapsed);
            long ticksDiff = 0;
            lock (_enterTicksByThreadId)
            {
                // With no stored tick for this thread, ticksDiff stays 0 and the section counts as
                // 0 ms. The entry is not removed here.
                if (_enterTicksByThreadId.ContainsKey(VallaraCurrentThread.ThreadId))
                    ticksDiff = ticksCourussElapsed - _enterTicksByThreadId[VallaraCurrentThread.ThreadId];
            }
            QueryPerformanceFrequency(ref frequency);
            // Integer division truncates: 30,000 ticks at 10,000,000 ticks per second gives 30,000
            // × 1000 / 10,000,000 = 3 ms.
            long millissecond = (ticksDiff * 1000) / frequency;
            Leave(instanceName, millissecond);
        }

        /// <summary>
        /// Signale une sortie dans une section de code.
        /// </summary>
        /// <param name="instanceName">le nom de l'instance</param>
        /// <param name="milliSeconds">le temps cpu en millisecond</param>
        internal void Leave(string instanceName, long milliSeconds)
        {
            // suppression de la précision du compteur
            string procName = instanceName;
            if (procName != null && procName.IndexOf('-') >= 0)
                procName = procName.Split('-')[0];

            if (!BasePerf.enabledInstance(procName))
            {
                procName = null;
                instanceName = null;
            }

            // These counters use the full instance name, unlike the in-progress count.
            _callsPerSecond.Increment(instanceName);
            _totalCalls.Increment(instanceName);

            for (int i = 0; i < VallaraBasePerfMonitor.MAX_AGREGAT; i++)
            {
                if (_callLast[i] != null)
                    _callLast[i].Increment(instanceName);
            }

            long frequency = 0;
            QueryPerformanceFrequency(ref frequency);
            // AverageTimer32 expects ticks, so the milliseconds are turned back into ticks. For
            // example, 3 ms at 10,000,000 ticks per second adds 30,000 ticks; the fraction lost in
            // the millisecond division stays lost.
            _averageTime.IncrementBy(milliSeconds * frequency / 1000, instanceName);
            _averageTimeBase.Increment(instanceName);
            for (int i = 0; i < VallaraBasePerfMonitor.MAX_AGREGAT; i++)
            {
                // _callLast[i] and _meanTime[i] exist whenever _totalTime[i] does, since the
                // constructor creates them together.
                if (_totalTime[i] == null) continue;
                _totalTime[i].IncrementBy(milliSeconds, instanceName);

                //Calcul mean time
                long val = _callLast[i].GetRawValue(instanceName);
                // The mean time is the period's total time divided by its call count, so 120 ms
                // over 4 calls gives 30. A zero count leaves the previous mean as it was, and the
                // aggregate is recomputed the same way.
                if (val != 0) _meanTime[i].SetRawValue(_totalTime[i].GetRawValue(instanceName) / val, instanceName);
                long val2 = _callLast[i].GetRawValue("_total");
                if (val2 != 0) _meanTime[i].SetRawValue(_totalTime[i].GetRawValue("_total") / val2, "_total");
            }

            
            // Decrements under the shortened process name, the same name that Enter incremented.
            _currentCalls.Decrement(procName);
            _lastTime.SetRawValue(milliSeconds, instanceName);
            _totalTimeGbl.IncrementBy(milliSeconds, instanceName);
        }

        /// <summary>
        /// Remet ce compteur à Zero.
        /// </summary>
        /// <param name="instanceName">le nom de l'instance à remettre à zéro</param>
        public override void Reset(string instanceName)
        {
            // Clears only the whole-run counters; the per-period counters are cleared by
            // UpdateLastValue.
            if(!BasePerf.enabledInstance(instanceName)) return;
            _currentCalls.SetRawValue(0, instanceName);
            _callsPerSecond.SetRawValue(0, instanceName);
            _totalCalls.SetRawValue(0, instanceName);
            _lastTime.SetRawValue(0, instanceName);
            _totalTimeGbl.SetRawValue(0, instanceName);
            _averageTime.SetRawValue(0, instanceName);
            _averageTimeBase.SetRawValue(0, instanceName);
        }

        #endregion
    }

    #endregion
}

using System;
using System.Diagnostics;


using Valdera.Kernel.Core;


namespace Valdera.Kernel.Diagnostics
{
    #region PrinoraPerfCounterStandard

    /// <summary>
    /// Compteur de type standard
    /// </summary>
    internal class PrinoraPerfCounterStandard : PrinoraPerfCounterBase
    {
        #region Attributs

        /// <summary>
        /// One counter object serves every instance by switching InstanceName, so each
        /// switch-then-access pair must run under _lock.
        /// </summary>
        private PerformanceCounter _perfCounter;
        private readonly PerformanceCounterType _counterType;
        /// <summary>
        /// Guards the InstanceName switch together with the read or write that follows it.
        /// </summary>
        private VallaraLock _lock = new VallaraLock();

        #endregion
        #region Constructeur

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="basePerf">le monitor parent</param>
        /// <param name="counterType">le type du compteur (PerformanceCounterType)</param>
        /// <param name="counterName">le nom du compteur</param>
        /// <param name="counterDescription">la description du compteur</param>
        internal PrinoraPerfCounterStandard(VallaraBasePerfMonitor basePerf, PerformanceCounterType counterType, string counterName, string counterDescription) : base(basePerf, counterName, counterDescription)
        {
            _counterType = counterType;
        }
        #endregion
        #region Methodes

        /// <summary>
        /// Initialiser le compteur.
        /// </summary>
        public override void Init()
        {
            // Opened writable on the total instance; until Init runs the field is null.
            _perfCounter = new PerformanceCounter(BasePerf.PerformanceCounterCategoryName, CounterName, VallaraBasePerfMonitor.TOTAL_INSTANCE_NAME, false);
        }

        /// <summary>
        /// Vérifie la nécessité de suppresion puis création dans le counter du système.
        /// </summary>
        /// <returns></returns>
        public override bool CheckIfNeedCreation()
        {
            // Recreation is needed when the counter is missing, its type differs, or its help text
            // matches neither the description nor the name.
            PerformanceCounter perfCounter = _lookupWindowsPerfCounter(CounterName);
            if (perfCounter != null)
            {
                // check if the type is correct
                if (perfCounter.CounterType != _counterType || (!string.Equals(perfCounter.CounterHelp, CounterDescription) && !string.Equals(perfCounter.CounterHelp, CounterName)))
                    return true;
            }
            else
            {
                // does not exist, need creation
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enregistrer la création de ce compteur DANS windows.
        /// </summary>
        /// <param name="counterCreationCollection"></param>
        public override void GetCounterCreationCollection(CounterCreationDataCollection counterCreationCollection)
        {
            CounterCreationData counter = new CounterCreationData();
            counter.CounterName = CounterName;
            counter.CounterType = _counterType;
            // Help text is only set when a description exists.
            if(!string.IsNullOrEmpty(CounterDescription)) counter.CounterHelp = CounterDescription;
            counterCreationCollection.Add(counter);
        }


        /// <summary>
        /// Remet ce compteur à Zero.
        /// </summary>
        /// <param name="instanceName">le nom de l'instance à remettre à zéro</param>
        public override void Reset(string instanceName)
        {
            // Bypasses the instance filter so even a disabled instance can be cleared.
            SetRawValue(0, instanceName, true);
        }

        /// <summary>
        /// Recuperer la valeur.
        /// </summary>
        internal long RawValue
        {
            get
            {
                return _perfCounter.RawValue;
            }
        }

        /// <summary>
        /// Pour incrementer de 1 la valeur.
        /// </summary>
        /// <param name="instanceName">le nom de l'instance à agreger</param>
        public void Increment(string instanceName)
        {
            Increment(instanceName, 1);
        }

        /// <summary>
        /// Pour incrementer la valeur.
        /// </summary>
        /// <param name="countStep">le pas de compte</param>
        /// <param name="instanceName">le nom de l'instance à agreger</param>
        internal void Increment(string instanceName, int countStep)
        {
            // Calls made before Init are ignored.
            if (_perfCounter == null) return;

            lock (_lock)
            {
                try
                {
                    // The total instance is always updated first, whatever the filter says.
                    _perfCounter.InstanceName = VallaraBasePerfMonitor.TOTAL_INSTANCE_NAME;
                    _perfCounter.IncrementBy(countStep);
                    // The named instance is updated only when the monitor enables it.
                    if (BasePerf.enabledInstance(instanceName))
                    {
                        _perfCounter.InstanceName = instanceName;
                        _perfCounter.IncrementBy(countStep);
                    }
                }
                catch (Exception e)
                {
                    // Failures are logged and swallowed, so counting never throws into the
                    // measured code.
                    VallaraLog.Warning("PERF_COUNTER_FAIL", "fail to increment counter (" + _perfCounter.CategoryName + "," + _perfCounter.CounterName + "," + instanceName + ") : " + e.ToString());
                }
            }
        }

        /// <summary>
        /// Pour incrementer la valeur.
        /// </summary>
        /// <param name="val">le pas de compte</param>
        /// <param name="instanceName">le nom de l'instance à agreger</param>
        internal void IncrementBy(long val, string instanceName)
        {
            if (_perfCounter == null) return;

            lock (_lock)
            {
                try
                {
                    _perfCounter.InstanceName = VallaraBasePerfMonitor.TOTAL_INSTANCE_NAME;
                    _perfCounter.IncrementBy(val);
                    if (BasePerf.enabledInstance(instanceName))
                    {
                        _perfCounter.InstanceName = instanceName;
                        _perfCounter.IncrementBy(val);
                    }
                }
                catch (Exception e)
                {
                    VallaraLog.Warning("PERF_COUNTER_FAIL", "fail to incrementby counter (" + _perfCounter.CategoryName + "," + _perfCounter.CounterName + "," + instanceName + ") : " + e.ToString());
                }
            }
        }

        /// <summary>
        /// Decremente la valeur.
        /// </summary>
        /// <param name="instanceName">le nom de l'instance à agreger</param>
        internal void Decrement(string instanceName)
        {
            if (_perfCounter == null) return;

            lock (_lock)
            {
                try
                {
                    _perfCounter.InstanceName = VallaraBasePerfMonitor.TOTAL_INSTANCE_NAME;
                    _perfCounter.Decrement();
                    if (BasePerf.enabledInstance(instanceName))
                    {
                        _perfCounter.InstanceName = instanceName;
                        _perfCounter.Decrement();
                    }
                }
                catch (Exception e)
                {
                    VallaraLog.Warning("PERF_COUNTER_FAIL", "fail to decrement counter (" + _perfCounter.CategoryName + "," + _perfCounter.CounterName + "," + instanceName + ") : " + e.ToString());
                }
            }
        }


        /// <summary>
        /// Recuperer la valeur brut du compteur.
        /// </summary>
        /// <param name="instanceName">le nom de l'instance à agreger</param>
        internal long GetRawValue(string instanceName)
        {
            lock (_lock)
            {
                // A null or empty name reads the total instance.
                if (!string.IsNullOrEmpty(instanceName))
                    _perfCounter.InstanceName = instanceName;
                else
                    _perfCounter.InstanceName = VallaraBasePerfMonitor.TOTAL_INSTANCE_NAME;
                return _perfCounter.RawValue;
            }
        }

        /// <summary>
        /// Mettre la valeur brut du compteur.
        /// </summary>
        /// <param name="val">valeur à écrire</param>
        /// <param name="instanceName">le nom de l'instance à agreger</param>
        internal void SetRawValue(long val, string instanceName)
        {
            SetRawValue(val, instanceName, false);
        }

        /// <summary>
        /// Mettre la valeur brut du compteur.
        /// </summary>
        /// <param name="val">valeur à écrire</param>
        /// <param name="instanceName">le nom de l'instance à agreger</param>
        /// <param name="bypassFilter">indique si l'on force l'ecriture sans le filtre d'instance</param>
        internal void SetRawValue(long val, string instanceName, bool bypassFilter)
        {
            lock (_lock)
            {
                try
                {
                    // The total instance receives the same value, so setting any instance to 0
                    // also zeroes the total.
                    _perfCounter.InstanceName = VallaraBasePerfMonitor.TOTAL_INSTANCE_NAME;
                    _perfCounter.RawValue = val;
                    // bypassFilter forces the write to a named instance even when the monitor
                    // filters it out.
                    if (bypassFilter || BasePerf.enabledInstance(instanceName))
                    {
                        _perfCounter.InstanceName = instanceName;
                        _perfCounter.RawValue = val;
                    }
                }
                catch (Exception e)
                {
                    VallaraLog.Warning("PERF_COUNTER_FAIL", "fail to setrawvalue counter (" + _perfCounter.CategoryName + "," + _perfCounter.CounterName + "," + instanceName + ") : " + e.ToString());
                    VallaraLog.Exception(e);
                }
            }
        }


        /// <summary>
        /// Recupérer la prochaine valeur du compteur.
        /// </summary>
        /// <param name="instanceName">le nom de l'instance à agreger</param>
        internal float NextValue(string instanceName)
        {
            lock (_lock)
            {
                try
                {
                    _perfCounter.InstanceName = VallaraBasePerfMonitor.TOTAL_INSTANCE_NAME;
                    // The total is sampled too, but only the named instance's value is returned; a
                    // filtered name or a failure returns 0.
                    _perfCounter.NextValue();
                    if (BasePerf.enabledInstance(instanceName))
                    {
                        _perfCounter.InstanceName = instanceName;
                        return _perfCounter.NextValue();
                    }
                }
                catch (Exception e)
                {
                    VallaraLog.Warning("PERF_COUNTER_FAIL", "fail to nextValue counter (" + _perfCounter.CategoryName + "," + _perfCounter.CounterName + "," + instanceName + ") : " + e.ToString());
                    VallaraLog.Exception(e);
                }
            }
            return 0;
        }

        /// <summary>
        /// Recupérer le prochain échantillon.
        /// </summary>
        /// <param name="instanceName">le nom de l'instance à agreger</param>
        internal long NextSample(string instanceName)
        {
            long val;
            lock (_lock)
            {
                try
                {
                    _perfCounter.InstanceName = VallaraBasePerfMonitor.TOTAL_INSTANCE_NAME;
                    // Same order as NextValue: total first, then the instance; the result is 0
                    // when the instance is filtered or sampling fails.
                    val = _perfCounter.NextSample().RawValue;
                    if (BasePerf.enabledInstance(instanceName))
                    {
                        _perfCounter.InstanceName = instanceName;
                        return _perfCounter.NextSample().RawValue;
                    }
                }
                catch (Exception e)
                {
                    VallaraLog.Warning("PERF_COUNTER_FAIL", "fail to NextSample counter (" + _perfCounter.CategoryName + "," + _perfCounter.CounterName + "," + instanceName + ") : " + e.ToString());
                    VallaraLog.Exception(e);
                }
            }
            return 0;
        }

        /// <summary>
        /// Mettre à jour les valeurs (APV UP).
        /// </summary>
        /// <param name="upType">le type de mise à jour demandée</param>
        public override void UpdateLastValue(VallaraBasePerfMonitor.UpdateType upType) { }
        #endregion
    }
    #endregion
}

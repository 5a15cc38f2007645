using System;
using System.Diagnostics;

namespace Valdera.Kernel.Diagnostics
{
    #region PrinoraPerfCounterExtended

    /// <summary>
    /// Compteur de type (ratio de count) comprenant des totaux par période
    /// </summary>
    internal class PrinoraPerfCounterExtended : PrinoraPerfCounterBase
    {
        #region Attributs

        /// <summary>
        /// Name as passed in; period sub-counters derive their names from it as well.
        /// </summary>
        private readonly string _counterName;
        /// <summary>
        /// Running value that period rollovers never clear; only Reset sets it back to zero.
        /// </summary>
        private PrinoraPerfCounterStandard _counter;
        /// <summary>
        /// One slot per period, indexed by the UpdateType value; a slot stays null when the flag
        /// did not select that period.
        /// </summary>
        private PrinoraPerfCounterStandard[] _counterAgr;
        /// <summary>
        /// Previous-period copies, filled and left null exactly like the current-period slots.
        /// </summary>
        private PrinoraPerfCounterStandard[] _counterAgrPv;

        #endregion
        #region Constructeur

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="basePerf">le monitor parent</param>
        /// <param name="counterType">le type du compteur (PerformanceCounterType)</param>
        /// <param name="counterName">le nom du compteur</param>
        /// <param name="counterDescription">la description du compteur</param>
        /// <param name="flag">le flag d'agregat requis</param>
        internal PrinoraPerfCounterExtended(VallaraBasePerfMonitor basePerf, PerformanceCounterType counterType, string counterName, string counterDescription, VallaraBasePerfMonitor.AgregatFlag flag) : base(basePerf, counterName, counterDescription)
        {
            _counterName = counterName;
            // The value counter is always created as NumberOfItems64.
            _counter = new PrinoraPerfCounterStandard(basePerf, PerformanceCounterType.NumberOfItems64, counterName, counterDescription);
            _registerSubCounter(_counter);

            //Création des agrégats
            _counterAgr = new PrinoraPerfCounterStandard[VallaraBasePerfMonitor.MAX_AGREGAT];
            _counterAgrPv = new PrinoraPerfCounterStandard[VallaraBasePerfMonitor.MAX_AGREGAT];

            for (int i = 0; i < VallaraBasePerfMonitor.MAX_AGREGAT;i++)
            {
                // Periods not selected by the flag leave null slots, which every caller tests
                // before use.
                if (!_testFlag(i, flag)) continue;
                // Sub-counter names are the base name plus period name, e.g. "Hits" gives "Hits_"
                // + AGREGAT_NAME[i] and "Hits_Pv_" + AGREGAT_NAME[i].
                _counterAgr[i] = new PrinoraPerfCounterStandard(basePerf, PerformanceCounterType.NumberOfItems64, counterName + "_" + VallaraBasePerfMonitor.AGREGAT_NAME[i], counterDescription);
                _counterAgrPv[i] = new PrinoraPerfCounterStandard(basePerf, PerformanceCounterType.NumberOfItems64, counterName + "_Pv_" + VallaraBasePerfMonitor.AGREGAT_NAME[i], counterDescription);
                _registerSubCounter(_counterAgr[i]);
                _registerSubCounter(_counterAgrPv[i]);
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
            // Without a monitor or a category there is nothing to read or roll over.
            if (BasePerf == null || BasePerf.PerformanceCounterCategory == null) return;
            // The period was not selected at construction, so it has no counters.
            if (_counterAgr[(int)upType] == null) return;

            // Names are read once so the copy loop and the zeroing loop cover the same set.
            string[] instanceNames = BasePerf.PerformanceCounterCategory.GetInstanceNames();
            foreach (string nom in instanceNames)
            {
                // _total is skipped here and written once after the loop.
                if(nom.Equals("_total")) continue;
                if(!BasePerf.enabledInstance(nom)) continue;
                // The current value must be copied into the previous-period counter before the
                // zeroing loop below, or zero would be copied.
                _counterAgrPv[(int)upType].SetRawValue(_counterAgr[(int)upType].NextSample(nom), nom);
            }
            // Written last because every per-instance SetRawValue also overwrites _total with that
            // instance's value.
            _counterAgrPv[(int)upType].SetRawValue(_counterAgr[(int)upType].NextSample("_total"), "_total");

            foreach (string nom in instanceNames)
            {
                if (!BasePerf.enabledInstance(nom)) continue;
                _counterAgr[(int)upType].SetRawValue(0, nom);
            }
            _counterAgr[(int)upType].SetRawValue(0, "_total");
        }

        /// <summary>
        /// Pour modifier la valeur.
        /// </summary>
        /// <param name="instanceName">le nom de l'instance à agreger</param>
        public void Increment(string instanceName)
        {
            // A disabled name becomes null before it reaches the sub-counters, which always update
            // the total instance.
            if (!BasePerf.enabledInstance(instanceName))
            {
                instanceName = null;
            }

            _counter.Increment(instanceName);
            for (int i = 0; i < VallaraBasePerfMonitor.MAX_AGREGAT; i++)
            {
                if (_counterAgr[i] != null)
                    _counterAgr[i].Increment(instanceName);
            }
        }

        /// <summary>
        /// Pour modifier la valeur.
        /// </summary>
        /// <param name="step">le step d'incrementation</param>
        /// <param name="instanceName">le nom de l'instance à agreger</param>
        public void IncrementBy(long step, string instanceName)
        {
            if (!BasePerf.enabledInstance(instanceName))
            {
                instanceName = null;
            }

            _counter.IncrementBy(step, instanceName);
            for (int i = 0; i < VallaraBasePerfMonitor.MAX_AGREGAT; i++)
            {
                if (_counterAgr[i] != null)
                    _counterAgr[i].IncrementBy(step, instanceName);
            }
        }

        /// <summary>
        /// Remet ce compteur à Zero.
        /// </summary>
        /// <param name="instanceName">le nom de l'instance à remettre à zéro</param>
        public override void Reset(string instanceName)
        {
            // Only the running value is cleared; period counters keep their values until the next
            // rollover.
            if (!BasePerf.enabledInstance(instanceName)) return;
            _counter.SetRawValue(0, instanceName);
        }

        #endregion
    }

    #endregion
}

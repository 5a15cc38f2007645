/*
 * Keeps a monitor's statistics items and records timed sections into them. Each item is registered
 * in two places: a list that reset and averaging walk, and a name lookup that the name-based
 * EndMonitorSection uses. Registration also points the item back at this monitor. A caller takes a
 * token from StartMonitorSection and hands it to EndMonitorSection, which adds a count and the
 * elapsed milliseconds to the item. The subclass's IsEnabled gates both ends.
 */
using System;
using System.Collections.Generic;
using Sage.Common.Tools.Services;

namespace Valdera.Kernel.Diagnostics.MonitorService
{
    using DateTime = System.DateTime;
    /// <summary>
    /// Base for monitors: collects named statistics items and times sections only while IsEnabled
    /// is true.
    /// </summary>
    public abstract class PrinoraAbstractMonitorService : IPrinoraMonitor, ISctService
    {
        protected abstract bool IsEnabled { get;}

        /// <summary>
        /// The one name serves as both ServiceName and MonitorDisplayName.
        /// </summary>
        protected PrinoraAbstractMonitorService(string monitorName)
        {
            _monitorName = monitorName;
        }

        protected void RegisterStatisticsItem(PrinoraStatisticsItem statisticsItem)
        {
            _statisticsItems.Add(statisticsItem);
            // A later item with the same display name replaces the earlier one in the lookup but
            // stays in the list, so reset and average see both.
            _statisticsItemsDic[statisticsItem.DisplayName] = statisticsItem;
            statisticsItem.Monitor = this;
        }

        /// <summary>
        /// Registers the new item the same way RegisterStatisticsItem does, so a repeated display
        /// name leaves two items in the list and only the newer one reachable by name.
        /// </summary>
        public PrinoraStatisticsItem AddStatisticsItem(string displayName)
        {
            PrinoraStatisticsItem statisticsItem = new PrinoraStatisticsItem(displayName);
            _statisticsItems.Add(statisticsItem);
            _statisticsItemsDic[statisticsItem.DisplayName] = statisticsItem;
            statisticsItem.Monitor = this;
            return statisticsItem;
        }

        /// <summary>
        /// The ContainsKey check makes an unknown name return null instead of throwing
        /// KeyNotFoundException; a null name still throws from the dictionary.
        /// </summary>
        public PrinoraStatisticsItem GetStatisticsItemByName(string name)
        {
            if (_statisticsItemsDic.ContainsKey(name))
                return _statisticsItemsDic[name];
            return null;
        }

        #region IPrinoraMonitorService Members

        public string ServiceName
        {
            get { return _monitorName; }
        }

        private string _monitorName;

        public string MonitorDisplayName
        {
            get
            {
                return _monitorName;
            }
        }

        /// <summary>
        /// Hands out the internal list itself, so adding an item while a caller enumerates it makes
        /// that enumerator throw.
        /// </summary>
        public IEnumerable<PrinoraStatisticsItem> StatisticsItems
        {
            get
            {
                return _statisticsItems;
            }
        }

        private List<PrinoraStatisticsItem> _statisticsItems = new List<PrinoraStatisticsItem>();
        private Dictionary<String, PrinoraStatisticsItem> _statisticsItemsDic = new Dictionary<string, PrinoraStatisticsItem>();

        public void ResetAllStatisticsItems()
        {
            foreach (PrinoraStatisticsItem statisticsItem in _statisticsItems)
                statisticsItem.Reset();
        }

        /// <summary>
        /// Passes the same sample count to every listed item, including items shadowed in the
        /// lookup; each item does its own averaging.
        /// </summary>
        public void Average(Int32 numberOfSample)
        {
            foreach (PrinoraStatisticsItem statisticsItem in _statisticsItems)
            {
                statisticsItem.Average(numberOfSample);
            }
        }

        #endregion

        #region IPrinoraMonitor Members

        /// <summary>
        /// A null token when disabled lets either EndMonitorSection return at once.
        /// </summary>
        public PrinoraMonitorCk StartMonitorSection()
        {
            if (!IsEnabled)
                return null;
            return new PrinoraMonitorCk();
        }

        /// <summary>
        /// The item must not be null while monitoring is enabled. For example, a section started at
        /// 10:00:00.000 and ended at 10:00:00.250 adds 250 ms with the given count.
        /// </summary>
        public void EndMonitorSection(PrinoraMonitorCk ck, PrinoraStatisticsItem item, Int32 count)
        {
            if (ck == null)
                return;
            // Checked again because monitoring may have been disabled while the section ran.
            if (!IsEnabled)
                return;

            // Wall-clock elapsed milliseconds, so system clock changes skew the sample.
            item.AddStep(count, (DateTime.Now - ck.Start).TotalMilliseconds);
        }

        public void EndMonitorSection(PrinoraMonitorCk ck, String statisticsItemName, Int32 count)
        {
            if (ck == null)
                return;
            if (!IsEnabled)
                return;
            PrinoraStatisticsItem item = GetStatisticsItemByName(statisticsItemName);
            // Unknown names are dropped without error.
            if (item == null)
                return;
            item.AddStep(count, (DateTime.Now - ck.Start).TotalMilliseconds);
        }

        #endregion
    }
}

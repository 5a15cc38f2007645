/*
 * Keeps SQL request statistics in five named items, Get, Insert, Update, Delete and Batch, each
 * created and registered with the base service in the constructor. The shared instance is fetched
 * from the service container, and the enabled state follows the cache configuration's SQL
 * monitoring flag.
 */
using Valdera.Kernel.Diagnostics.MonitorService;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Sql.MonitorService
{
    public sealed class PrinoraSqlMonitorService : PrinoraAbstractMonitorService
    {
        #region fields

        private static PrinoraSqlMonitorService _instance = null;

        #endregion

        #region ctor

        /// <summary>
        /// Runs once, before the first use of the type, so Instance returns whatever the container
        /// handed back then, null included.
        /// </summary>
        static PrinoraSqlMonitorService()
        {
            _instance = PrinoraServiceContainer.Instance.GetService<PrinoraSqlMonitorService>();
        }
        internal PrinoraSqlMonitorService()
            : base("SQL")
        { 
            PrinoraStatisticsItem item;

            // The chained assignment makes the property and the registered item the same object,
            // so counts recorded through the property show up in the base service's statistics.
            this.Get = item = new PrinoraStatisticsItem("Get");
            this.RegisterStatisticsItem(item);

            this.Insert = item = new PrinoraStatisticsItem("Insert");
            this.RegisterStatisticsItem(item);

            this.Update = item = new PrinoraStatisticsItem("Update");
            this.RegisterStatisticsItem(item);

            this.Delete = item = new PrinoraStatisticsItem("Delete");
            this.RegisterStatisticsItem(item);

            this.Batch = item = new PrinoraStatisticsItem("Batch");
            this.RegisterStatisticsItem(item);

        }
        #endregion

        #region items

        public PrinoraStatisticsItem Get
        { 
            get; private set;
        }
        public PrinoraStatisticsItem Insert
        {
            get; private set;
        }

        public PrinoraStatisticsItem Update
        {
            get; private set;
        }

        public PrinoraStatisticsItem Delete
        {
            get; private set;
        }
        public PrinoraStatisticsItem Batch
        {
            get; private set;
        }
        
        #endregion

        #region item configuation items

        public static PrinoraSqlMonitorService Instance
        {
            get
            {
                return _instance;
            }
        }

        protected override bool IsEnabled
        {
            // The flag is read on every access instead of being cached here, so a configuration
            // change applies without rebuilding the service.
            get { return PrinoraCacheConfigContainer.MonitorSqlRequests; }
        }
        #endregion



    }
}

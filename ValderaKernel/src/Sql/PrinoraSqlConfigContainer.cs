using Sage.Common.Tools.Configuration;
using Valdera.Kernel.Core;
using static Valdera.Kernel.Core.VallaraConfiguration;

namespace Valdera.Kernel.Sql
{
    /// <summary>Plugin configuration: Sql configuration container </summary>
    public class PrinoraSqlConfigContainer : AbstractConfigContainer
    {
        /// <summary>
        /// Fields hold built-in defaults until InitConfig runs; each default is repeated as the
        /// fallback there so a missing key keeps the same value.
        /// </summary>
        internal static string SqlPluginsFolder = null;
        /// <summary> Most databases can output some data types with local user's timezone offset.
        /// This is unwanted for our purpose and SQL Client must then detect such columns and use
        /// GetDateTimeUtc() instead of GetDateTime() in these cases.
        /// </summary>
        public static bool PersistTimestampAsUTC = true;

        internal static string MysqlStandaloneId = null;

        internal static string MysqlStandaloneBaseDir = null;

        internal static string MysqlStandaloneDataDir = null;

        internal static string MysqlStandaloneInnoDBDir = null;

        internal static bool CheckStringComparisonCompatibility = false;

        internal static int MaxRequestRetry = 10;

        /// <summary>
        /// Reused as the fallback in InitConfig; the unit is decided by the code that reads it.
        /// </summary>
        internal static int MaxAllowedDurationForConnectionReOpen = 10000;

        /// <summary>
        /// Fallback used when no cache database password is configured.
        /// </summary>
        internal static string SqlCompactPassword = "CHANGE_ME";
        internal static string SqlCompactDatabaseDir = "";

        /// <summary><see cref="F:HideMigrationCommands"/> : the plugin generates fuzzy looking SQL commands to upgrade the schema.
        /// The messages are already logged by the schema upgrader and we could do without those commands.
        /// </summary>
        public static bool HideMigrationCommands = false;
        internal static int ConnectionPoolSize = 500;
        internal static bool StartObsoleteConnectionsDisposer = true;
        /// <summary>
        /// Polling interval and inactivity threshold are in minutes; with the defaults connections
        /// are checked every 240 minutes and those idle for 60 count as obsolete.
        /// </summary>
        internal static int PollingIntervalInMinutes = 240;
        internal static int InactivityThresholdInMinutes = 60;

        /// <summary>Configuration initialization
		/// </summary>
        protected override void InitConfig()
        {
            PersistTimestampAsUTC = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.SqlDbTimestampsUseUTC, true);
            MysqlStandaloneId = SctConfiguration.GetStringValue(VallaraConfigurationKeys.CacheMySqlStandaloneServerId, null);
            MysqlStandaloneBaseDir = SctConfiguration.GetStringValue(VallaraConfigurationKeys.CacheMySqlStandaloneServerBaseDir, null);
            MysqlStandaloneDataDir = SctConfiguration.GetStringValue(VallaraConfigurationKeys.CacheMySqlStandaloneServerDataDir, null);
            MysqlStandaloneInnoDBDir = SctConfiguration.GetStringValue(VallaraConfigurationKeys.CacheMySqlStandaloneServerInnoDBDir, null);
            CheckStringComparisonCompatibility = (SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CheckStringComparisonCompatibility, false));
            MaxRequestRetry = SctConfiguration.GetIntValue(VallaraConfigurationKeys.SqlMaxRequestRetry, 10); ;
            MaxAllowedDurationForConnectionReOpen = SctConfiguration.GetIntValue(VallaraConfigurationKeys.SqlMaxDurationForConnectionReOpen, 10000);
            SqlCompactPassword = SctConfiguration.GetStringValue(VallaraConfigurationKeys.CacheDatabasePassword, "CHANGE_ME");
            // Unlike the field initializer, a missing key sets this to null rather than an empty
            // string.
            SqlCompactDatabaseDir = SctConfiguration.GetStringValue(VallaraConfigurationKeys.CacheSqlServerCompactDataBasesDir, null);
            HideMigrationCommands = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.SqlUpgradeHideMigrationCommands, false);
            ConnectionPoolSize = SctConfiguration.GetIntValue(VallaraConfigurationKeys.SqlConnectionsPoolMaxSize, 500);
            StartObsoleteConnectionsDisposer = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.SqlConnectionsPurgeObsolete, true);
            PollingIntervalInMinutes = SctConfiguration.GetIntValue(VallaraConfigurationKeys.SqlConnectionsPollingIntervalInMinutes, 240);
            InactivityThresholdInMinutes = SctConfiguration.GetIntValue(VallaraConfigurationKeys.SqlConnectionsInactivityThresholdInMinutes, 60);
        }
        /// <summary>
        /// Created when the class is first used, after the field initializers above, so the base
        /// container can trigger InitConfig and override them.
        /// </summary>
        private static PrinoraSqlConfigContainer ConfigContainer = new PrinoraSqlConfigContainer();
    }
}

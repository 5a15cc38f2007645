using System;
using System.IO;
using System.Xml;
using log4net.Config;
using Sage.Common.Tools.Configuration;
using System.Security.Cryptography;
namespace Valdera.Kernel.Core
{
    #region VallaraConfigurationKeys

    /// <summary>
    /// Ces constantes sont destinées à être utilisées avec les fichiers de configuration de l'application
    /// </summary>
    public abstract class VallaraConfigurationKeys : SctConfigurationKeys
    {
        #region construction

        /// <summary>
        /// Only subclasses can call this constructor, and the class is abstract. The keys
        /// themselves are static, so callers read them from the type name and never need an
        /// instance.
        /// </summary>
        protected VallaraConfigurationKeys() : base() {}

        #endregion construction

		
        /// <summary>
        /// Each field here holds the exact key text looked up in the settings file. Changing a
        /// string breaks every existing settings file that uses the old key, even though the C#
        /// name stays the same.
        /// </summary>
        public static string DataAccessLayer="Application.DataAccessLayer";
        // Multiserveur
        internal static string ApplicationMultiServerMode = "Application.MultiServerMode";

        public static string DefaultClusterName = "Cluster.DefaultClusterName";

        #region LogAccess keys
        /// <summary>
        /// This key and Logging.UseLog4Net have the prefix "Logging." while the two speed-limit
        /// keys below use "Logs.". Both prefixes are existing key text, so keep each one as
        /// written.
        /// </summary>
        public static string Log4NetConfigurationFile = "Logging.Log4Net.ConfigurationFile";
        internal static string MinIntervalInMillis = "Logs.SpeedLimit.MinIntervalInMillis";
        internal static string BlackListDuration = "Logs.SpeedLimit.BlackListDurationInSeconds"; 
        public static string LoggingUseLog4Net = "Logging.UseLog4Net";
        public static string LoggingLogEncoding = "Logging.LogEncoding";
        // Ce paramètre permet de limiter les SageBridge Loggers pouvant ecrire dans les logs
        internal static string LoggingActiveLoggers = "Logging.ActiveLoggers";
        #endregion

        #region Cluster
        internal static string ClusterServerId = "Cluster.ServerId";
        #endregion

        #region configuration générale
        /// <summary>
        /// The C# name ends in "DataFolder" while the key text is
        /// "Application.CommonApplicationDataFolder". Search the settings by the string, not by the
        /// field name.
        /// </summary>
        public static string ApplicationCommonDataFolder = "Application.CommonApplicationDataFolder";
        internal static string ApplicationDataFolder="Application.DataFolder";
        public static string ApplicationInstallationFolder = "Application.InstallationFolder";
        public static string EnvironmentDoSiteInitialization = "Environment.DoSiteInitialization";
        public static string DecimalApplyDecimalScale = "Decimal.ApplyDecimalScale";
        public static string DomainSkipAutoConversion = "Domain.SkipAutoConversion";
        internal static string DomainTraceRegistration = "Domain.TraceRegistration";
        internal static string StringForceCmpUpper = "String.ForceCmpUpper";
        internal static string StringForceCmpRaw = "String.ForceCmpRaw";
        internal static string GuidsAlgorithm = "Guids.Algorithm";
        public static string GuidsBoxingActivate = "Guids.Boxing.Activate";
        public static string GuidsBoxingInternedCount = "Guids.Boxing.InternedCount";
        public static string ThreadingVerifyCollections = "Threading.VerifyCollections";
        internal static string ThreadPoolSize = "ThreadPool.Size";
        #endregion configuration générale

        #region Counter
        internal static string PerfCounterSuffix = "PerfCounter.Suffix";
        internal static string PerfCounterRebuild = "PerfCounter.Rebuild";
        internal static string PerfCounterReset = "PerfCounter.Reset";
        internal static string PerfCounterInstanceFilter = "PerfCounter.InstanceFilter";
        internal static string CacheCountersDomains = "Cache.Counters.Domains";
        #endregion

        #region Memory
        public static string MemoryTryMinimize = "Memory.TryMinimize";
        internal static string MemoryReport = "Memory.Report";
        /// <summary>
        /// "Minimun" is spelled this way in both the field name and the key text. Correcting either
        /// the key or the field name means changing the other to match, and also updating any
        /// settings file and caller that uses the current spelling.
        /// </summary>
        internal static string MinimunGCDelayInMinutes = "Memory.MinimunGCDelayInMinutes";
        #endregion

		#region Monitor
		public static string MonitorEnableMonitoring = "Monitor.EnableMonitoring";
		#endregion

		#region HttpFileUtils
		/// <summary>
		/// These four proxy keys have no dotted section prefix, unlike almost every other key. They
		/// are looked up as bare names, so they could collide with another unprefixed key of the
		/// same name.
		/// </summary>
		internal static string HttpUtilsUseProxy = "UseProxy";
		internal static string HttpUtilsProxyUrl = "ProxyUrl";
		internal static string HttpUtilsProxyLogin = "ProxyLogin";
		internal static string HttpUtilsProxyPwd = "ProxyPwd";
		#endregion

        #region Web
        public static string WebVirtualDirectory = "Web.VirtualDirectory";
        public static string WebServerIp = "Web.ServerIp";
        public static string WebRemapUrl = "Web.RemapUrl";
        public static string WebIsTestServer = "Web.IsTestServer";    
        public static string WebHttpsEnabled = "Web.HttpsEnabled";
        public static string WebApplicationFolder = "Web.ApplicationFolder";

        #endregion

        #region file
        internal static string FileCompressBufferSize = "File.CompressBufferSize";
        /// <summary>
        /// This key starts with "KillHandle." rather than "File.", although it sits in the file
        /// region.
        /// </summary>
        internal static string FileKillHandleRequestPath="KillHandle.RequestPath";        
        #endregion file

        #region  Ssdp
        /// <summary>
        /// The region is labelled Ssdp, but every key in it starts with "Sql.". Use the key text
        /// when searching.
        /// </summary>
        public static string SqlCEDatabaseSize = "Sql.Ce.DatabaseSize";
        public static string SqlCEBufferSize = "Sql.Ce.BufferSize";
        /// <summary>
        /// "Thresold" is misspelled in both the field name and the key text. Existing settings
        /// files depend on this exact spelling.
        /// </summary>
        public static string SqlCeAutoShrinkThresold = "Sql.Ce.AutoShrinkThresold";
        public static string SqlCeFlushInterval = "Sql.Ce.FlushInterval";
        // Vérifie que la version de SQL Server est compatible avec la gestion de la casse de la cache.
        internal static string CheckStringComparisonCompatibility = "Sql.Global.CheckStringCompatibility";
        #endregion

        #region Cache 
        /// <summary>
        /// Indique l'action debug a effectuer
        /// </summary>
        internal static string CacheDebugAction = "Cache.Debug.Action";
        /// <summary>
        /// Indique le seuil de filtrage serveur lors des recherches en cache d'objets
        /// </summary>
        internal static string CacheObjectSqlFilterThreshold = "CacheObject.SqlFilterThreshold";
        /// <summary>
        /// This key and the next one use the prefixes "CacheObject." and "Commit.", not "Cache.".
        /// Match the string exactly when looking them up.
        /// </summary>
        internal static string CacheObjectRunPostChecksBeforeCommit = "CacheObject.RunPostChecksBeforeCommit";
        internal static string CommitCheckMandatoryRelations = "Commit.CheckMandatoryRelations";

        /// <summary>
        /// Indique que le mode dirty objects est activé
        /// </summary>
        internal static string CacheDirtyObjectsEnabled = "Cache.DirtyObjects.Enabled";
        /// <summary>
        /// The four database keys below (dialect, url, login, password) carry no spaces around "=".
        /// Formatting changes here are harmless, but the string values must stay byte-for-byte
        /// identical.
        /// </summary>
        public static string CacheDatabaseDialect="Cache.DatabaseDialect";
        public static string CacheDatabaseUrl="Cache.DatabaseUrl";
        public static string CacheDatabaseLogin="Cache.DatabaseLogin";
        public static string CacheDatabasePassword="Cache.DatabasePassword";
        public static string CacheDatabaseSchema="Cache.DatabaseSchema";
        /// <summary>
        /// Indique le nombre d'objets retournés par le provider ou du provider vers le cache en un seul cycle
        /// </summary>        
        internal static string CacheQueryChunkSize = "Cache.QueryChunkSize";
        /// <summary>
        /// The minimum, maximum and ratio keys share the "Cache.QueryPageSize." prefix. Their
        /// code-side names put Min and Max before PageSize, so the C# names and the key text do not
        /// line up word for word.
        /// </summary>
        internal static string CacheQueryMinPageSize = "Cache.QueryPageSize.Min";
        internal static string CacheQueryMaxPageSize = "Cache.QueryPageSize.Max";
        internal static string CacheQueryRatioPageSize = "Cache.QueryPageSize.Ratio";
        internal static string CacheUseInternalMarkers = "Cache.UseInternalMarkers";
        /// <summary>
        /// Indique le nombre d'objets retournés par le provider à la requête client en un seul cycle
        /// </summary>
        internal static string MaxRecordForDirectRequest = "Cache.MaxRecordForDirectRequest";
        /// <summary>
        /// Indique la taille du segment maximal des index
        /// </summary>
        internal static string CacheMaxSegmentSize = "Cache.MaxSegmentSize";
        /// <summary>
        /// Indique que les clés des index sont gardées en mémoire centrale
        /// </summary>
        internal static string CacheUseMemoryIndex = "Cache.UseMemoryIndex";
        // nombre d'objets permettant de stocker en cache
        internal static string CacheQueryCacheSize = "Cache.QueryCacheSize";
        /// <summary>
        /// Indique la taille par défaut des lots du Commit (par classe)
        /// </summary>
        internal static string CacheCommitBatchSize = "Cache.CommitBatchSize";
        public static string CachePatchQueueLimit = "Cache.PatchQueueLimit";
        /// <summary>
        /// Indique les classes dont les objets sont retournés en mode interactif
        /// </summary>        
        public static string CacheInteractiveQueryClasses = "Cache.InteractiveQueryClasses";
        public static string CacheInteractiveQueryLimit = "Cache.InteractiveQueryLimit";
        /// <summary>
        /// Extra spaces before "=" are only layout. The key text is still
        /// "Cache.PurgeDelayInMinutes".
        /// </summary>
        public static string CachePurgeDelayInMinutes    = "Cache.PurgeDelayInMinutes";
        public static string CachePurgeReport = "Cache.Purge.Report";
        /// <summary>
        /// Despite the Memory prefix in the field name, the key text lives under "Cache.".
        /// </summary>
        public static string MemoryCheckSizeDelayInMinutes = "Cache.MemoryCheckSizeDelayInMinutes";
        /// <summary>
        /// Indique le pourcentage objectif de mémoire libérée pendant une purge (définit le cutoff).
        /// </summary>
        public static string CacheTargetReducedPercent = "Cache.TargetReducedPercent";
        public static string CacheSqlCommandTimeout = "Cache.SqlCommandTimeout";
        public static string CacheSqlConnectionReuseLimit = "Cache.SqlConnectionReuseLimit";
        public static string CacheTransactionCutoff = "Cache.TransactionCutoff";
        public static string CacheChangeTrackerFillFactor = "Cache.ChangeTrackerFillFactor";
        public static string CacheChangeTrackerLimit = "Cache.ChangeTrackerLimit";
        public static string CacheChangeTrackerCutoffFactor = "Cache.ChangeTrackerCutoffFactor";
        public static string CacheFixTables = "Cache.FixTables";
        public static string CacheFixSystemTables = "Cache.FixSystemTables";
        /// <summary>
        /// Unlike its neighbours, the field name has no Cache prefix, but the key is
        /// "Cache.VerifySystemTables".
        /// </summary>
        public static string VerifySystemTables = "Cache.VerifySystemTables";
        public static string CacheSkipVerificationUseBizlogVersion = "Cache.SkipVerification.UseBizlogVersion";
        public static string CacheGenerateMigrationOffLineScript = "Cache.GenerateMigrationOffLineScript";                                                          
        public static string CacheGenerateMigrationOnLineScript = "Cache.GenerateMigrationOnLineScript"; 
        public static string CacheFullWorldVerification = "Cache.FullWorldVerification";
        public static string CacheProcessMigrationScript = "Cache.ProcessMigrationScript";
        public static string CacheVerifySort = "Cache.VerifySort";
        public static string CacheVerifyDecimalValues = "Cache.VerifyDecimalValues";
        public static string CacheVerifySynchronization = "Cache.VerifySynchronization";
        public static string CacheQueryWarningThreshold = "Cache.QueryWarningThreshold";
        public static string CacheObjectLookupDumpRate = "Cache.ObjectLookupDumpRate";
        public static string CacheCollectionLookupDumpRate = "Cache.CollectionLookupDumpRate";
        public static string CacheTraceIndexMap = "Cache.TraceIndexMap";
        public static string CacheTraceLocks = "Cache.TraceLocks";
        public static string CacheTraceNativeSql = "Cache.TraceNativeSql";
        public static string CacheForceReadOnly = "Cache.ForceReadOnly";
        public static string CacheForceDesignMode = "Cache.ForceDesignMode";
        public static string CacheTransactionErrorLogLimit = "Cache.TransactionErrorLogLimit";
        public static string CacheMonitorRemoting = "Cache.MonitorRemoting";
        public static string CacheMonitorPerformance = "Cache.MonitorPerformance";
        public static string CacheAllowsTolerantTransactions = "Cache.AllowsTolerantTransactions";
        internal static string CacheGetFirstThatOptimized = "Cache.GetFirstThat.Optimized";
        public static string CacheVerifyTables = "Cache.VerifyTables";
        public static string CacheCreateMissingTables = "Cache.CreateMissingTables";
        public static string CacheFixMissingColumns = "Cache.FixMissingColumns";
        public static string CacheFixAllColumns = "Cache.FixAllColumns";
        public static string CacheExtFixColumns = "Cache.ExtFixColumns";
        public static string CacheFixIndices = "Cache.FixIndices";
        /// <summary>
        /// Indique la taille mémoire ciblée pour la cache.
        /// Lors des purges, la cache tentera de restituer de la mémoire jusqu'à
        /// atteindre cette taille mémoire
        /// </summary>        
        public static string CacheTargetMemorySize = "Cache.TargetMemorySize";
        public static string CacheInvalidationStrategies = "Cache.Invalidation.Strategies";
        /// <summary>
        /// The four strategy keys are format templates. {0} must be replaced, for example with
        /// string.Format, by a strategy name. For example, a strategy named "Nightly" gives
        /// "Cache.Strategy.Nightly.PeriodInMinutes". Reading a template without formatting it looks
        /// up a key that literally contains "{0}".
        /// </summary>
        public static string CacheStrategyType = "Cache.Strategy.{0}.Type";
        public static string CacheStrategyPeriodInMinutes = "Cache.Strategy.{0}.PeriodInMinutes";
        public static string CacheStrategyMemoryThresholdInPercent = "Cache.Strategy.{0}.MemoryThresholdInPercent";
        public static string CacheStrategyMaxAgeInMinutes = "Cache.Strategy.{0}.MaxAgeInMinutes";
        #endregion Cache

        #region Serveur cache distribué        
        /// <summary>
        /// Permet d'activer le cluster de cache
        /// </summary>
        public static string DistributedCache_Enabled = "Cache.Distributed.Enabled";
        /// <summary>
        /// Permet de logger les accès au cache distribué
        /// </summary>
        public static string DistributedCache_LogAccessMethods = "Cache.Distributed.Requests.Log";
        /// <summary>
        /// Permet de logger les accès au cache distribué concernant les locks
        /// </summary>
        public static string DistributedCache_LogLockMethods = "Cache.Distributed.Locks.Log";
        /// <summary>
        /// Liste des machines des serveur cache (incluant éventuellement leur port), séparé par POINT VIRGULE.
        /// </summary>
        public static string DistributedCache_Servers = "Cache.Distributed.Servers";
        /// <summary>
        /// Permet d'activer les fonctionalités de sécurité
        /// </summary>
        public static string DistributedCache_EnableSecurity = "Cache.Distributed.Security.Enabled";
        /// <summary>
        /// Port d'écoute entrant du serveur de cache. On ne prend que le premier port, les autres sont ignorés.
        /// </summary>
        public static string DistributedCache_Port = "Cache.Distributed.Port";
        /// <summary>
        /// Identifiant de l'instance du cache distribué
        /// </summary>
        public static string DistributedCache_Name = "Cache.Distributed.Name";
        /// <summary>
        /// Permet de logger les heartbeats vers les serveurs de cache
        /// </summary>
        public static string DistributedCache_LogHeartbeats = "Cache.Distributed.Heartbeats.Log";
        /// <summary>
        /// Permet de préciser le nom du logger associé à la cache distribué
        /// </summary>
        public static string DistributedCache_LoggerName = "Cache.Distributed.Logging.LoggerName";
        /// <summary>
        /// Intervalle de re-synchronisation (en MS) entre le cache 3.0 et le cache distribué.
        /// </summary>
        /// <see cref="Valdera.Kernel.Cluster.DistributedCacheClient.Synchronize()"/>
        public static string DistributedCache_CacheResynchronizationPeriodInMillis = "Cache.Distributed.Synchronization.PeriodInMillis.Cache";
        /// <summary>
        /// Intervalle de temps écoulé en millisecondes durant lequelle un même cache serveur ne peut pas demander le même lock au cache distribué.
        /// Cela permet de stabiliser les ressources lors d'envoi de masse de requête de locks concernant des lockID différents, mais pour les mêmes classes d'objets métiers.
        /// </summary>
        public static string DistributedCache_CacheLocksMinIntervalInMillis = "Cache.Distributed.Locks.IntervalInMillis.Cache";
        /// <summary>
        /// Intervalle de re-synchronisation (en MS) entre les statistiques générées par les caches serveurs et le cache distribué.
        /// </summary>
        /// <see cref="Valdera.Kernel.Cluster.DistributedCacheClient.Synchronize()"/>
        public static string DistributedCache_ClassMapResynchronizationPeriodInMillis = "Cache.Distributed.Synchronization.PeriodInMillis.ClassMap";
        /// <summary>
        /// Taille des segments de flux binaires envoyés au cache distribué en vue de leur persistance dans le cache serveur.
        /// </summary>
        public static string DistributedCache_SerializationSegmentSize = "Cache.Distributed.SerializationSegmentSize";
        /// <summary>
        /// taille maximale en MO des buffers passés au moteur de sérialisation .NET.
        /// </summary>
        public static string DistributedCache_MaxBufferSize = "Cache.Distributed.MaxBufferSize";
        /// <summary>
        /// Nombre maximum de connexions dans un pool de connexions vers un serveur de cache donné.
        /// </summary>
        public static string DistributedCache_MaxConnectionToServer = "Cache.Distributed.MaxConnectionToServer";
        /// <summary>
        /// Temps en millisecondes nécessaires pour effectuer des opérations vers le serveur Distributed Cache.
        /// </summary>
        public static string DistributedCache_OperationsTimeoutInMillis = "Cache.Distributed.Operations.TimeoutInMillis";
        /// <summary>
        /// Temps maximum en millisecondes de contention sur les locks systeme.
        /// </summary>
        public static string DistributedCache_SystemLocksMaxContentionDurationInMillis = "Cache.Distributed.Locks.MaxContentionDurationInMillis";
        /// <summary>
        /// Temps maximum en millisecondes de contention pour les locks utilisateurs.
        /// </summary>
        public static string DistributedCache_UserLocksMaxContentionDurationInMillis = "Cache.Distributed.Locks.UserMaxContentionDurationInMillis";
        /// <summary>
        /// Temps d'attente en millisecondes entre deux tentative de posage du même lock.
        /// </summary>
        public static string DistributedCache_LocksPauseDurationBetweenTwoAttemptsInMillis = "Cache.Distributed.Locks.PauseDurationBetweenTwoAttemptsInMillis";
        /// <summary>
        /// Temps en millisecondes pendant lequel un lock provenant du cache non idoine au moment où il est reçu est considéré comme étant périmé.
        /// </summary>
        public static string DistributedCache_LocksTimeToLiveInMillis = "Cache.Distributed.Locks.TimeToLiveInMillis";
        /// <summary>
        /// Temps en millisecondes pendant lequel les informations de version sont considérées comme étant périmées.
        /// </summary>
        public static string DistributedCache_VersionInfosTimeToLiveInMillis = "Cache.Distributed.VersionInfos.TimeToLiveInMillis";
        /// <summary>
        /// Both heartbeat periods are in milliseconds, as the "PeriodInMillis" suffix in the key
        /// shows, even though the field names omit the unit.
        /// </summary>
        public static string DistributedCache_CacheHeartbeatPeriod = "Cache.Distributed.CacheHeartbeat.PeriodInMillis";
        public static string DistributedCache_ServerHeartbeatPeriod = "Cache.Distributed.ServerHeartbeat.PeriodInMillis";
        #endregion Serveur cache distribué

        #region Prxy
        internal static string ProxyCacheSize = "Proxy.CacheSize";
        internal static string ProxyIsTraceEnabled = "Proxy.IsTraceEnabled";
        public static string ProxyServerHostname = "Proxy.Server.Hostname";
        public static string ProxyMulticastGroup = "Proxy.Multicast.Group";
        public static string ProxyMulticastFilter = "Proxy.Multicast.Filter";
        public static string ProxyMulticastTSEFilter = "Proxy.Multicast.TseFilter";
        public static string ProxyMulticastPort = "Proxy.Multicast.Port";
        internal static string ProxyMonitorPerformancesClient = "Proxy.MonitorPerformances.Client";
        internal static string ProxyUseSessions = "Proxy.UseSessions";
        /// <summary>
        /// The field name says Proxy, but the two keys after RemoteAgent use "Remote."; the keys
        /// below carry "RelayAutoPreload" names while the key text starts with
        /// "Remote.AutoPreloadProperties.".
        /// </summary>
        internal static string ProxyTickFactor = "Proxy.TickFactor";
        internal static string ProxyRefreshMillis = "Proxy.RefreshMillis";
        public static string ProxyCallbackEnabled = "Proxy.Callback.Enabled";
        public static string ProxyCallbackPort = "Proxy.Callback.Port";
        public static string ProxyCallbackPortRange = "Proxy.Callback.PortRange";
        public static string ProxyObserversEnabled = "Proxy.Observers.Enabled";
        public static string ProxyWindowSize = "Proxy.WindowSize";

        /// <summary>
        /// The RemoteAgent and Remote keys sit in the proxy region but do not use the "Proxy."
        /// prefix.
        /// </summary>
        public static string RemoteAgentRegistrationLoop = "RemoteAgent.Registration.Loop";
        public static string RemoteAgentRegistrationLoopPeriod = "RemoteAgent.Registration.LoopPeriod";
        public static string RemoteAgentLifetimeServiceBypass = "RemoteAgent.LifetimeService.Bypass";
        public static string RemoteHeartbeatTimeOutInSeconds  = "Remote.Heartbeat.TimeOutInSeconds";
        internal static string RemoteNotificationsLogsEnabled = "Remote.Notifications.Logs.Enabled"; 
        internal static string RelayAutoPreloadPropertiesEnabled = "Remote.AutoPreloadProperties.Enabled";
        internal static string RelayAutoPreloadPropertiesSegmentSize = "Remote.AutoPreloadProperties.SegmentSize";
        internal static string RelayAutoPreloadPropertiesThreshold = "Remote.AutoPreloadProperties.Threshold";
        /// <summary>
        /// The start and end keys bound one port range. Their names give no indication of whether
        /// the end value is inclusive.
        /// </summary>
        internal static string PortRangeStart = "Proxy.PortRange.Start";
        internal static string PortRangeEnd = "Proxy.PortRange.End";   
        #endregion
        
        #region xml
        // Permet d'éviter la correction des fichiers xml
        public static string XmlVerifyAttributeCorrection = "Xml.VerifyAttributeCorrection";
        #endregion xml

        #region Scope
        public static string ScopeValidationLoopCount = "Scope.ValidationLoopCount";
        internal static string ScopeLogOnCommit = "Scope.Commit.Log";
        #endregion scope

        #region prinora
        /// <summary>
        /// The field name says Dns, but the key belongs to the "Prinora." section.
        /// </summary>
        public static string DnsResolveHostnames = "Prinora.ResolveHostnames";
        #endregion prinora

        #region service

        public static string ServiceSendAttempts = "Service.SendAttempts";
        public static string ServiceTimeoutMillis = "Service.TimeoutMillis";
        public static string ServicePaymentSendAttempts = "Service.PaymentSendAttempts";
        public static string ServicePaymentTimeoutMillis = "Service.PaymentTimeoutMillis";
        #endregion service

        #region Cache.MySql
        internal static string CacheMySqlStandaloneServerId = "Cache.MySql.StandaloneServer.Id";
        internal static string CacheMySqlStandaloneServerBaseDir = "Cache.MySql.StandaloneServer.BaseDir";
        internal static string CacheMySqlStandaloneServerDataDir = "Cache.MySql.StandaloneServer.DataDir";
        internal static string CacheMySqlStandaloneServerInnoDBDir = "Cache.MySql.StandaloneServer.InnoDBDir";
        #endregion Cache.MySql
        #region Upgrade
        public static string SqlUpgradeHideMigrationCommands = "Upgrade.HideMigrationCommands";              
        #endregion Upgrade
        #region Cache.SqlServerCompact
        public static string CacheSqlServerCompactDataBasesDir = "Cache.SqlServerCompact.DataBasesDir";
        #endregion Cache.SqlServerCompact
        #region Sql
        // sqlCached frequency (in millis) beetween two timestamp requests to the Dbms
        internal static string SqlDbTimestampsPersistMillis = "Db.Timestamps.PersistMillis";
        /// <summary>
        /// The Sql region keys use the prefixes "Db." and "Connections.", not "Sql.".
        /// </summary>
        internal static string SqlDbTimestampsUseUTC = "Db.Timestamps.UseUTC";
        internal static string SqlMaxRequestRetry = "Db.MaxRequestRetry";
        internal static string SqlMaxDurationForConnectionReOpen = "Db.MaxDurationForConnectionReOpen";
        public static string SqlConnectionsPoolMaxSize = "Connections.Pool.MaxSize";
        public static string SqlConnectionsPurgeObsolete = "Connections.PurgeObsolete";
        public static string SqlConnectionsPollingIntervalInMinutes = "Connections.PollingIntervalInMinutes";
        public static string SqlConnectionsInactivityThresholdInMinutes = "Connections.InactivityThresholdInMinutes";
        internal static string SqlConnectionsLogsEnabled = "Connections.Logs.Enabled";
        #endregion Sql

        #region Mailer
        internal static string MailerSmtpHost = "Mailer.SmtpHost";
        internal static string MailerLogMailSent = "Mailer.LogMailSent";
        #endregion
        #region Locks
        internal static string LocksLog = "Locks.Log";
        /// <summary>
        /// Plutot que d'utiliser des timeout lors des poses de lock, permet de verifier à chaque pose si un niveau de lock est correct ou non. Pas efficace (consomme des
        /// resources) mais plus sur. (SingletonObjectLock).
        /// </summary>
        internal static string CheckLockLevels = "Locks.CheckLevels";
        internal static string LocksLogStackTrace = "Locks.Log.Stacktrace";
        #endregion

        #region Monitoring, verbosité
        /// <summary>
        /// The key text names a monitor service, for example "Monitor.PrinoraAppFabricMonitorService",
        /// rather than describing what it measures. The trailing comments give what each one times.
        /// </summary>
        public static string MonitorDistributedCacheRequests = "Monitor.PrinoraAppFabricMonitorService";  // RoundTrip times of call AppFabric
        public static string MonitorSqlRequests = "Monitor.PrinoraSqlMonitorService";  // RoundTrip times of call Sql
        public static string MonitorCacheRequests = "Monitor.PrinoraCacheMonitorService";  // RoundTrip times of call Client RemoteCache
        public static string MonitorCacheRequestsExtended = "Monitor.PrinoraCacheMonitorServiceExtended";  // RoundTrip times of call Client RemoteCache by IRemotableCache method
        internal static string MonitorLockRequests = "Monitor.PrinoraLockerMonitorService";  // RoundTrip times of call DistributedCacheClient Lock et Unlock
        #endregion

        #region Vfs
        public static string VfsProviderFolder = "Vfs.ProviderFolder";
        #endregion Vfs

        #region Diags
        internal static string DiagnosticsWebApiEnabled = "Diagnostics.WebApi.Enabled";
        internal static string DiagnosticsWebApiUseHttps = "Diagnostics.WebApi.UseHttps";
        #endregion Diags

        #region Sage.Update

        /// <summary>
        /// The fields are named SageUpdate, but the keys are "Sage.AutoUpdate.*".
        /// </summary>
        internal static string SageUpdateProductId = "Sage.AutoUpdate.ProductId";
        internal static string SageUpdateVersionId = "Sage.AutoUpdate.VersionId";
        internal static string SageUpdateUseProxy = "Sage.AutoUpdate.UseProxy";
        internal static string SageUpdateDownloadFolder = "Sage.AutoUpdate.DownloadFolder";
        internal static string SageUpdateServiceURI = "Sage.AutoUpdate.ServiceURI";
        internal static string SageUpdateProxyAddress = "Sage.AutoUpdate.ProxyAddress";
        internal static string SageUpdateProxyCredentialDomain = "Sage.AutoUpdate.ProxyCredentialDomain";
        internal static string SageUpdateProxyCredentialUsername = "Sage.AutoUpdate.ProxyCredentialUsername";
        internal static string SageUpdateProxyCredentialPassword = "Sage.AutoUpdate.ProxyCredentialPassword";
        #endregion Sage.Update

        #region Quartz
        /// <summary>
        /// Quartz keys are lowercase and follow Quartz.NET's own property names. Renaming them
        /// would stop Quartz.NET from recognising them if they are passed through to it.
        /// </summary>
        internal static string QuartzThreadPoolSize = "quartz.threadPool.threadCount";
        internal static string QuartzJobStoreType = "quartz.jobStore.type";
        internal static string QuartzJobStoreDataSourceConnectionString = "quartz.dataSource.connectionString";
        internal static string QuartzJobStoreDataSourceProvider = "quartz.dataSource.provider";

        #endregion Quartz

        #region AQTimes
        public static string AQTimesEnabled = "AQTimes.Enabled";
        #endregion AQTimes
    }
    #endregion VallaraConfigurationKeys
}

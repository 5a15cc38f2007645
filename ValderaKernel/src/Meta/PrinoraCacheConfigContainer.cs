/*
 * Loads the cache layer's settings from SctConfiguration into static fields, so they can be read
 * without an instance. InitConfig overrides the container hook and assigns most fields in one
 * pass. Its defaults mostly repeat the field initializers, and the table-fix flags are chained so
 * that stronger options force weaker ones. _getTargetMemorySize derives the memory target from
 * physical memory and from whether the machine is a server or a workstation. The database
 * connection properties are not stored: each access re-reads them, preferring keys suffixed with
 * the current DatabaseDialect, so the dialect has to be assigned before they give dialect-specific
 * values.
 */
using System;
using System.Runtime;
using Sage.Common.Tools.Configuration;
using Valdera.Kernel.Core;
using static Valdera.Kernel.Core.VallaraConfiguration;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Quantities;

namespace Valdera.Kernel.Meta
{
   /// <summary>
   /// The class creates one instance of itself in its last static field; everything else on it is
   /// static.
   /// </summary>
   public class PrinoraCacheConfigContainer : AbstractConfigContainer
   {
      /// <summary>
      /// Overwrites the field initializers with configured values. Order matters in two places:
      /// FixTables is read before the column and index flags because its value is their default,
      /// and DatabaseDialect is assigned here, which changes what DatabaseUrl, DatabaseLogin,
      /// DatabasePassword and DatabaseSchema return afterwards. A missing key leaves the passed
      /// default, not the initializer, so DataAccessLayer ends as Bizlog rather than Unknow.
      /// </summary>
      protected override void InitConfig()
      {
         MonitorCacheRequestsExtended = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.MonitorCacheRequestsExtended, false);
         MonitorSqlRequests = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.MonitorSqlRequests, false);
         MonitorCacheRequests = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.MonitorCacheRequests, false);
         MonitorAppFabricRequests = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.MonitorDistributedCacheRequests, false);
         MonitorLockRequests = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.MonitorLockRequests, false);

         UseDistributedCache = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.DistributedCache_Enabled, false);

         // FixTables dominates the verification flags: when it is true, VerifyTables,
         // FixSystemTables and VerifySystemTables are forced true and their own keys are never
         // read.
         FixTables = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheFixTables, false);
         if (FixTables)
            VerifyTables = true;
         else
            VerifyTables = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheVerifyTables, true);
         // VerifySystemTables can only end false when FixTables is false, CacheFixSystemTables is
         // configured false and the VerifySystemTables key is configured false, because
         // FixSystemTables defaults to true and forces verification.
         if (FixTables)
         {
            FixSystemTables = true;
            VerifySystemTables = true;
         }
         else
         {
            FixSystemTables = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheFixSystemTables, true);
            if (FixSystemTables)
            {
               VerifySystemTables = true;
            }
            else
            {
               VerifySystemTables = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.VerifySystemTables, true);
            }
         }
         // CreateMissingTables is independent of FixTables and defaults to true.
         CreateMissingTables = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheCreateMissingTables, true);
         // These four flags only take FixTables as their default, so each key can still override
         // it: with FixTables true and CacheFixIndices set to false, FixIndices stays false while
         // the other three become true.
         FixMissingColumns = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheFixMissingColumns, FixTables);
         FixAllColumns = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheFixAllColumns, FixTables);
         ExtFixColumns = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheExtFixColumns, FixTables);
         FixIndices = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheFixIndices, FixTables);

         // Read before any database property is used; when the key is absent the dialect stays
         // "<missing>", and the suffixed lookups then query keys ending in ".<missing>".
         DatabaseDialect = SctConfiguration.GetStringValue(VallaraConfigurationKeys.CacheDatabaseDialect, "<missing>");

         UseDirtyObjects = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheDirtyObjectsEnabled, true);
         CachePurgeReport = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CachePurgeReport, false);
         // With the defaults, QueryRatioPageSize 10 × QueryChunkSize 100 gives 1000, the same
         // value as QueryMinPageSize.
         QueryChunkSize = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CacheQueryChunkSize, 100);
         QueryMinPageSize = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CacheQueryMinPageSize, 1000);
         QueryMaxPageSize = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CacheQueryMaxPageSize, 10000);
         QueryRatioPageSize = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CacheQueryRatioPageSize, 10);
         UseInternalMarkers = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheUseInternalMarkers, true);
         MaxRecordForDirectRequest = SctConfiguration.GetIntValue(VallaraConfigurationKeys.MaxRecordForDirectRequest, 100000);
         MaxSegmentSize = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CacheMaxSegmentSize, 300);
         UseMemoryIndex = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheUseMemoryIndex, true);
         QueryCacheSize = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CacheQueryCacheSize, 32);
         PatchQueueLimit = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CachePatchQueueLimit, 100);
         InteractiveQueryClasses = SctConfiguration.GetStringValue(VallaraConfigurationKeys.CacheInteractiveQueryClasses, "");
         InteractiveQueryLimit = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CacheInteractiveQueryLimit, 5000);

         PurgeDelayInMinutes = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CachePurgeDelayInMinutes, 10);
         MemoryCheckSizeDelayInMinutes = SctConfiguration.GetIntValue(VallaraConfigurationKeys.MemoryCheckSizeDelayInMinutes, 5);
         TargetReducedPercent = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CacheTargetReducedPercent, 50);
         SqlCommandTimeout = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CacheSqlCommandTimeout, 90);
         SqlConnectionReuseLimit = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CacheSqlConnectionReuseLimit, 5000);
         TransactionCutoff = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CacheTransactionCutoff, 50);
         ChangeTrackerFillFactor = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CacheChangeTrackerFillFactor, 20);
         // A null default leaves CacheInvalidationStrategies null when the key is absent; the
         // per-strategy settings are read separately through the GetStrategy methods.
         CacheInvalidationStrategies = SctConfiguration.GetStringValue(VallaraConfigurationKeys.CacheInvalidationStrategies, null);
         // Runs the memory sizing on every InitConfig call; it also writes several CACHE log
         // lines, including the GC mode.
         TargetMemorySize = _getTargetMemorySize();
         ChangeTrackerLimit = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CacheChangeTrackerLimit, 500);
         ChangeTrackerCutoffFactor = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CacheChangeTrackerCutoffFactor, 80);

         SkipVerificationFromBizlogVersion = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheSkipVerificationUseBizlogVersion, false);
         GenerateMigrationOffLineScript = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheGenerateMigrationOffLineScript, false);
         GenerateMigrationOnLineScript = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheGenerateMigrationOnLineScript, false);
         FullWorldVerification = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheFullWorldVerification, false);
         ProcessMigrationScript = SctConfiguration.GetStringValue(VallaraConfigurationKeys.CacheProcessMigrationScript, null);

         // These verification defaults follow VallaraCore.IsDebug, so a debug build verifies
         // sorting and decimal values unless the keys say otherwise.
         VerifySort = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheVerifySort, VallaraCore.IsDebug);
         VerifyDecimalValues = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheVerifyDecimalValues, VallaraCore.IsDebug);
         VerifySynchronization = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheVerifySynchronization, false);
         QueryWarningThreshold = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CacheQueryWarningThreshold, 10000);

         // Read as long values; -1 is kept as the default when the keys are absent.
         ObjectLookupDumpRate = SctConfiguration.GetLongValue(VallaraConfigurationKeys.CacheObjectLookupDumpRate, -1);
         CollectionLookupDumpRate = SctConfiguration.GetLongValue(VallaraConfigurationKeys.CacheCollectionLookupDumpRate, -1);

         TraceIndexMap = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheTraceIndexMap, false);
         TraceLocks = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheTraceLocks, false);
         TraceNativeSql = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheTraceNativeSql, false);
         ForceReadOnly = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheForceReadOnly, false);
         ForceDesignMode = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheForceDesignMode, false);
         TransactionErrorLogLimit = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CacheTransactionErrorLogLimit, 10);

         MonitorPerformance = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheMonitorPerformance, false);
         AllowsTolerantTransactions = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheAllowsTolerantTransactions, true);
         UseOptimizedGetFirstThat = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheGetFirstThatOptimized, false);

         SqlFilterThreshold = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CacheObjectSqlFilterThreshold, -1);
         RunPostChecksBeforeCommit = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CacheObjectRunPostChecksBeforeCommit, true);
         ProxyCacheSize = SctConfiguration.GetIntValue(VallaraConfigurationKeys.ProxyCacheSize, 50000);
         ProxyTraceEnabled = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.ProxyIsTraceEnabled, false);
         // The enum is parsed by name through GetEnumValue, falling back to Bizlog.
         DataAccessLayer = SctConfiguration.GetEnumValue<VallaraBaseObject.LayerEnum>(VallaraConfigurationKeys.DataAccessLayer, VallaraBaseObject.LayerEnum.Bizlog);
         MultiServerMode = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.ApplicationMultiServerMode, false);
         CheckMandatoryRelations = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CommitCheckMandatoryRelations, true);
         SkipAutoConversion = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.DomainSkipAutoConversion, false);
         TraceRegistration = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.DomainTraceRegistration, false);
         VerifyAttributeCorrection = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.XmlVerifyAttributeCorrection, VallaraCore.IsDebug);
         ValidationLoopCount = SctConfiguration.GetIntValue(VallaraConfigurationKeys.ScopeValidationLoopCount, 20);
         ScopeLogOnCommit = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.ScopeLogOnCommit, true);
         ProxyServerHostName = SctConfiguration.GetStringValue(VallaraConfigurationKeys.ProxyServerHostname, "(auto)");

         CommitBatchSize = SctConfiguration.GetIntValue(VallaraConfigurationKeys.CacheCommitBatchSize, 50);
         VfsProviderFolder = SctConfiguration.GetStringValue(VallaraConfigurationKeys.VfsProviderFolder, "");
      }

      /// <summary>
      /// Each member is a separate bit and All (0x000F) is the union of the four, so values can be
      /// combined, for example ExtraLogs | LogCommitDetails = 0x0003.
      /// </summary>
      [Flags]
      public enum DebugActionEnum
      {
         ExtraLogs                         = 0x0001,
         LogCommitDetails                  = 0x0002,
         CheckColRefOnPropagateModifiedIndex = 0x0004,
         CheckColRefOnPatchObject          = 0x0008,
         All                               = 0x000F
      }
      internal enum StrategyEnum
      {
         Undefined,
         InvalidateOldestCache,
         InvalidateObsoleteCaches
      }
      /// <summary>
      /// The key template goes through string.Format with the strategy name as its only argument,
      /// so each named strategy reads its own key; when that key is absent the result is Undefined.
      /// </summary>
      internal static StrategyEnum GetStrategyType(string strategyName)
      {
         return SctConfiguration.GetEnumValue<StrategyEnum>(string.Format(VallaraConfigurationKeys.CacheStrategyType, strategyName), StrategyEnum.Undefined);
      }
      internal static int GetStrategyPeriodInMinutes(string strategyName)
      {
         // The default is 10 minutes for any strategy without its own period key.
         return SctConfiguration.GetIntValue(String.Format(VallaraConfigurationKeys.CacheStrategyPeriodInMinutes, strategyName), 10);
      }
      internal static int GetStrategyMemoryThresholdInPercent(string strategyName)
      {
         // The default is 70 percent, matching the MemoryThresholdInPercent field initializer.
         return SctConfiguration.GetIntValue(String.Format(VallaraConfigurationKeys.CacheStrategyMemoryThresholdInPercent, strategyName), 70);
      }
      internal static int GetStrategyMaxAgeInMinutes(string strategyName)
      {
         // The default is 720 minutes for any strategy without its own max-age key.
         return SctConfiguration.GetIntValue(String.Format(VallaraConfigurationKeys.CacheStrategyMaxAgeInMinutes, strategyName), 720);
      }
      /// <summary>
      /// Works out the cache target size from CacheTargetMemorySize. An empty value or an "N%"
      /// value takes the automatic path, sized from physical memory in MB. Any other text goes to
      /// VallaraMemorySize.Parse. Example: a server with 8192 MB and no setting gets 50%, so 4096 MB;
      /// in a 32-bit process that is then capped to 1100 MB.
      /// </summary>
      private static VallaraMemorySize _getTargetMemorySize()
      {
         // No default is passed, and both null and empty take the automatic path below.
         string valueStr = SctConfiguration.GetStringValue(VallaraConfigurationKeys.CacheTargetMemorySize);

         // percent = -1 marks "no percentage given", and autoValue selects physical-memory sizing
         // over parsing.
         double percent = -1;
         bool autoValue = false;
         if (String.IsNullOrEmpty(valueStr))
         {
            autoValue = true;
            VallaraLog.Info("CACHE", "_getTargetMemorySize : No value fixed from config file");
         }
         else
         {
            VallaraLog.Info("CACHE", "_getTargetMemorySize : Value fixed from config file = " + valueStr);
            // Only the text before the first '%' is used: "25 %" and "25% extra" both parse to 25.
            // Non-numeric text makes Double.Parse throw a FormatException, which is not caught
            // here.
            int index = valueStr.IndexOf('%');
            if (index >= 0)
            {
               valueStr = valueStr.Substring(0, index).Trim();
               percent = Double.Parse(valueStr);
               autoValue = true;
            }
         }

         VallaraMemorySize valueWithUnit;
         string mode;

         if (autoValue)
         {
            // Dividing by 1024 × 1024 turns the byte count into megabytes, so every threshold
            // below compares MB.
            ulong totalPhysicalMemory = (VallaraMemory.TotalPhysicalMemory) / (1024 * 1024);

            if (totalPhysicalMemory == 0) // TotalPhysicalMemory may return 0 (undetermined), not a meaningful value !
            {
               // be carefull, even server with 8GB return 0 with Win XP - so we don't really rely on TotalPhysicalMemory
               totalPhysicalMemory = VallaraEnvironment.IsServer ? 1024ul : 256ul;
               VallaraLog.Info("CACHE", "_getTargetMemorySize : can't determine totalPhysicalMemory from OS, use fixed value instead : " + totalPhysicalMemory + " MB");
               // Resetting percent discards a configured "N%" as well: a server reporting 0 MB
               // with "25%" falls into the automatic table with 1024 MB, gets 30 percent and ends
               // at 307 MB.
               percent = -1;
            }
            else
            {
               VallaraLog.Info("CACHE", "_getTargetMemorySize : totalPhysicalMemory on this computer : " + totalPhysicalMemory + " MB");
            }

            // Server example: 12000 MB is below 16000, giving 60 percent, so 7200 MB.
            if (percent < 0)
            { // none defined via config file
               if (VallaraEnvironment.IsServer)
               {
                  if (totalPhysicalMemory < 1000)
                     percent = 20;
                  else if (totalPhysicalMemory < 3000)
                     percent = 30;
                  else if (totalPhysicalMemory < 5000)
                     percent = 40;
                  else if (totalPhysicalMemory < 9000)
                     percent = 50;
                  else if (totalPhysicalMemory < 16000)
                     percent = 60;
                  else if (totalPhysicalMemory < 27000)
                     percent = 70;
                  else
                     percent = 80;
                  VallaraLog.Info("CACHE", "_getTargetMemorySize (Server) : auto found a target percentage based on available memory segment : "+percent+" %");
               }
               else
               { // workstation
                  // Small workstations get a flat 256 MB. Because percent is reset to -1, the
                  // scaling step leaves that figure unchanged.
                  if (totalPhysicalMemory < 2000)
                  {
                     totalPhysicalMemory = 256;
                     percent = -1;
                  }
                  else if (totalPhysicalMemory < 3000)
                     percent = 20;
                  else if (totalPhysicalMemory < 8000)
                     percent = 30;
                  else
                     percent = 40;
                  VallaraLog.Info("CACHE", "_getTargetMemorySize (Workstation) : auto found a target percentage based on available memory segment : " + percent + " %");
               }

               // Only the log text differs between the two modes; the arithmetic that follows is
               // the same.
               mode = "(auto configuration)";
            }
            else
            {
               mode = "(set by configuration)";
            }

            // The cast truncates: 3001 MB at 40 percent gives 1200.4, stored as 1200. A configured
            // "0%" keeps percent at 0, so no scaling happens and the full physical memory becomes
            // the target.
            if (percent > 0) totalPhysicalMemory = (ulong)(totalPhysicalMemory * percent / 100);
            // limit the best value in x86 to avoid outOfMemory exception
            if (IntPtr.Size == 4)
            {
               // The cap applies only on the automatic and percentage paths; a size given as
               // explicit text through Parse at 262 is never limited.
               if (totalPhysicalMemory > 1100)
               {
                  totalPhysicalMemory = 1100;
                  VallaraLog.Info("CACHE", "_getTargetMemorySize : (x86 process) the target memory size has been limited to " + totalPhysicalMemory + " MB");
               }
            }

            valueWithUnit = new VallaraMemorySize(VallaraMemorySize.UnitEnum.Megabyte, totalPhysicalMemory);

         }
         else
         {
            // Text without a '%' is handed to VallaraMemorySize.Parse unchanged; the units it
            // accepts and how it fails are decided there.
            valueWithUnit = VallaraMemorySize.Parse(valueStr);
            mode = "(set by configuration)";
         }


         VallaraLog.Info("CACHE", "_getTargetMemorySize : Target memory size = " + valueWithUnit + ", OS (" + VallaraEnvironment.Os + ", " + Environment.OSVersion + ") " + mode);
         string latencyMode = "unknown";
         // A failure to read the latency mode only logs a warning and the exception; the string
         // stays "unknown" and the computed size is still returned.
         try
         {
            latencyMode = _getLatencyMode();
         }
         catch (Exception e)
         {
            VallaraLog.Warning("CACHE_MEM","unable to determine latencyMode!");
            VallaraLog.Exception(e);
         }
         VallaraLog.Info("CACHE", "GC Server mode = "+GCSettings.IsServerGC+ ", latency="+latencyMode);
         return valueWithUnit;
      }

      // put this code into a secondary method to avoid to load System.Runtime.Core on .net 3.5 (not deployed on client !)
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      private static string _getLatencyMode()
      {
         return ""+GCSettings.LatencyMode;
      }

      /// <summary>
      /// Static and shared by all callers; each assignment is logged with the new value. The
      /// starting value comes from the static initializer reading CacheDebugAction.
      /// </summary>
      public static DebugActionEnum DebugAction
      {
         get { return _debugAction; }
         set
         {
            _debugAction = value;
            VallaraLog.Info("DEBUG_PRINORA","New value for debugAction = "+value);
         }
      }


      /// <summary>
      /// A plain wrapper over _databaseDialect; the four database properties below append its
      /// current value to their key names.
      /// </summary>
      public static string DatabaseDialect
      {
         get { return _databaseDialect; }
         set
         {
            _databaseDialect = value;
         }
      }

      /// <summary>
      /// Re-read from configuration on every access. It first tries
      /// "&lt;CacheDatabaseUrl&gt;.&lt;dialect&gt;", and if that is null or empty it falls back to
      /// the plain key, whose default is "&lt;missing&gt;".
      /// </summary>
      public static string DatabaseUrl
      {
         get
         {
            var valueDb = SctConfiguration.GetStringValue(VallaraConfigurationKeys.CacheDatabaseUrl + "." + DatabaseDialect);
            if (String.IsNullOrEmpty(valueDb))
               valueDb = SctConfiguration.GetStringValue(VallaraConfigurationKeys.CacheDatabaseUrl, "<missing>");

            return valueDb;
         }
      }

      /// <summary>
      /// Same two-step lookup as DatabaseUrl, with "&lt;missing&gt;" as the final default.
      /// </summary>
      public static string DatabaseLogin
      {
         get {
            var valueDb = SctConfiguration.GetStringValue(VallaraConfigurationKeys.CacheDatabaseLogin + "." + DatabaseDialect);
            if (String.IsNullOrEmpty(valueDb))
               valueDb = SctConfiguration.GetStringValue(VallaraConfigurationKeys.CacheDatabaseLogin, "<missing>");

            return valueDb;
         }
      }
      /// <summary>
      /// Same two-step lookup, but the final default is an empty string rather than
      /// "&lt;missing&gt;".
      /// </summary>
      public static string DatabasePassword
      {
         get {
            var valueDb = SctConfiguration.GetStringValue(VallaraConfigurationKeys.CacheDatabasePassword + "." + DatabaseDialect);
            if (String.IsNullOrEmpty(valueDb))
               valueDb = SctConfiguration.GetStringValue(VallaraConfigurationKeys.CacheDatabasePassword, "");

            return valueDb;
         }
      }
      /// <summary>
      /// Same two-step lookup, except no default is passed for the plain key, so the result is
      /// whatever GetStringValue gives for an absent key.
      /// </summary>
      public static string DatabaseSchema
      {
         get {
            var valueDb = SctConfiguration.GetStringValue(VallaraConfigurationKeys.CacheDatabaseSchema + "." + DatabaseDialect);
            if (String.IsNullOrEmpty(valueDb))
               valueDb = SctConfiguration.GetStringValue(VallaraConfigurationKeys.CacheDatabaseSchema);

            return valueDb;
         }
      }
      /// <summary>
      /// These public static fields are mutable; the values assigned by InitConfig stay in place
      /// until something assigns them again.
      /// </summary>
      public static bool MonitorCacheRequestsExtended = false;
      public static bool UseDistributedCache = false;
      public static bool MonitorSqlRequests = false;
      public static bool MonitorCacheRequests = false;
      public static bool MonitorAppFabricRequests = false;
      public static bool MonitorLockRequests = false;
      /// <summary>
      /// Internal; InitConfig also uses its value as the default for the four column and index fix
      /// flags.
      /// </summary>
      internal static bool FixTables = false;

      /// <summary>
      /// These have no initializers, so they read false until InitConfig assigns them.
      /// </summary>
      public static bool VerifyTables;
      public static bool FixMissingColumns;
      public static bool CreateMissingTables;
      public static bool FixAllColumns;
      public static bool ExtFixColumns;
      public static bool FixIndices;
      public static bool FixSystemTables;
      public static bool VerifySystemTables;

// static values
      private static DebugActionEnum _debugAction = SctConfiguration.GetEnumValue(VallaraConfigurationKeys.CacheDebugAction, default(DebugActionEnum));

      /// <summary>
      /// The initial "&lt;missing&gt;" matches the default InitConfig passes for
      /// CacheDatabaseDialect.
      /// </summary>
      public static string _databaseDialect = "<missing>";

      internal static bool UseDirtyObjects = true;

      internal static bool CachePurgeReport = false;
      internal static string VfsProviderFolder = null;

      // Maximum number of objects to commit at one time
      public static int CommitBatchSize = 50;
      // Size of chunk of objects retrieved from a query
      public static int QueryChunkSize = 100;
      // Minimum page size for loading query data from database
      internal static int QueryMinPageSize = 1000;
      // Maximum page size for loading query data from database
      internal static int QueryMaxPageSize = 10000;
      // The page size is equal to QueryRatioPageSize * QueryChunkSize
      internal static int QueryRatioPageSize = 10;
      /// <summary>
      /// The initializers from here on repeat the defaults InitConfig passes, so the values are the
      /// same before and after it runs when the keys are absent.
      /// </summary>
      internal static bool UseInternalMarkers = true;
      internal static int MaxRecordForDirectRequest = 100000;
      // Maximun objects per segment
      internal static int MaxSegmentSize = 300;
      internal static bool UseMemoryIndex = true;
      internal static int QueryCacheSize = 32;
      public static int PatchQueueLimit = 100;
      public static string InteractiveQueryClasses = "";
      public static int InteractiveQueryLimit = 5000;
      internal static int PeriodInMinutes = 10;
      public static int PurgeDelayInMinutes = 10;
      public static int MemoryCheckSizeDelayInMinutes = 5;
      public static int TargetReducedPercent = 50;
      internal static int MemoryThresholdInPercent = 70;
      public static int SqlCommandTimeout = 90;
      public static int SqlConnectionReuseLimit = 5000;
      public static int TransactionCutoff = 50;
      public static int ChangeTrackerFillFactor = 20;
      internal static string CacheInvalidationStrategies = null;
      /// <summary>
      /// Zero bytes until InitConfig stores the result of _getTargetMemorySize.
      /// </summary>
      public static VallaraMemorySize TargetMemorySize = new VallaraMemorySize(VallaraMemorySize.UnitEnum.Byte, 0);
      public static int ChangeTrackerLimit = 500;
      public static int ChangeTrackerCutoffFactor = 80;
      internal static bool SkipVerificationFromBizlogVersion = false;
      internal static bool GenerateMigrationOffLineScript = false;
      internal static bool GenerateMigrationOnLineScript = false;
      public static bool FullWorldVerification = false;
      internal static string ProcessMigrationScript = null;
      public static bool VerifySort = VallaraCore.IsDebug;
      public static bool VerifyDecimalValues = VallaraCore.IsDebug;
      /// <summary>
      /// InitConfig replaces this with false when the key is absent, whatever VallaraCore.IsDebug is.
      /// </summary>
      public static bool VerifySynchronization = VallaraCore.IsDebug;
      public static int QueryWarningThreshold = 10000;
      public static long ObjectLookupDumpRate = -1;
      public static long CollectionLookupDumpRate = -1;
      public static bool TraceIndexMap = false;
      public static bool TraceLocks = false;
      public static bool TraceNativeSql = false;
      public static bool ForceReadOnly = false;
      public static bool ForceDesignMode = false;
      public static int TransactionErrorLogLimit = 10;
      public static bool MonitorPerformance = false;
      public static bool AllowsTolerantTransactions = true;
      public static bool UseOptimizedGetFirstThat = false;
      internal static int SqlFilterThreshold = -1;
      internal static bool RunPostChecksBeforeCommit = true;
      internal static int ProxyCacheSize = 50000;
      internal static bool ProxyTraceEnabled = false;
      /// <summary>
      /// Starts as Unknow, but InitConfig's default is Bizlog, so the two differ when the key is
      /// absent.
      /// </summary>
      public static VallaraBaseObject.LayerEnum DataAccessLayer = VallaraBaseObject.LayerEnum.Unknow;
      public static bool MultiServerMode = false;
      internal static bool CheckMandatoryRelations = true;
      public static bool SkipAutoConversion = false;
      internal static bool TraceRegistration = false;
      public static bool VerifyAttributeCorrection = VallaraCore.IsDebug;
      internal static int ValidationLoopCount = 20;
      internal static bool ScopeLogOnCommit = true;
      internal static string ProxyServerHostName = "(auto)";

      /// <summary>
      /// Static field initializers run in textual order, so this instance is created after every
      /// field above has its initial value; anything assigned while it is being constructed is not
      /// reset by those initializers.
      /// </summary>
      private static PrinoraCacheConfigContainer ConfigContainer = new PrinoraCacheConfigContainer();
   }
}

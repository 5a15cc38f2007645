/*
 * Holds core runtime settings as static fields that start at initializer defaults and are
 * overwritten by InitConfig from configuration keys. Most keys fall back to the same value as the
 * initializer. MinInterval, BlackListDuration and ServerId only get real values once InitConfig
 * runs, and LogEncoding then falls back to the platform default encoding instead of UTF-8. The
 * execution mode is exposed through PrinoraExecutionEnvironement, and PrinoraFlagsHelper collects
 * flag objects so they can be logged together.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Valdera.Kernel.DateTime;
using Sage.Common.Tools;
using Sage.Common.Tools.Configuration;

namespace Valdera.Kernel.Core
{
  public class PrinoraCoreConfigContainer : VallaraConfiguration.AbstractConfigContainer
  {
    /// <summary>
    /// The initializer values are in effect only until InitConfig assigns every field below.
    /// </summary>
    internal static bool                               VerifyCollections = false;
    public  static string                              Log4NetConfigurationFile = "Log4Net.config";
    public  static PrinoraExecutionEnvironement.Mode       Environement = PrinoraExecutionEnvironement.Mode.Development;
    internal static PrinoraGuidFactory.AlgorithmEnum       GuidAlgorithm = PrinoraGuidFactory.AlgorithmEnum.Sequential;
    internal static bool                               LogLocks = false;
    internal static bool                               CheckLockLevels = false;
    internal static bool                               LogLocksStacktrace = false;
    internal static int                                MinIntervalInMillis = 1000;
    /// <summary>
    /// Stays null until InitConfig builds it from MinIntervalInMillis.
    /// </summary>
    internal static VallaraDuration                        MinInterval = null;
    public  static bool                                ApplyDecimalScale = true;
    public  static bool                                DoSiteInitialization = true;
    /// <summary>
    /// Stays null until InitConfig, which defaults it to 10 seconds.
    /// </summary>
    internal static VallaraDuration                        BlackListDuration = null;
    internal static bool                               BoxGuids = false;
    internal static int                                GuidsInternedCount = 1000;
    /// <summary>
    /// A value of -1 marks that InitConfig has not set it yet, because the computed default is
    /// always in the range 0 to 63.
    /// </summary>
    public  static long                                ServerId = -1;
    public  static bool                                UseLog4Net = false;
    public  static System.Text.Encoding                LogEncoding = System.Text.Encoding.UTF8;
    internal static string                             ActiveLoggersAsString = null;
    public  static string                              DistributedCache = "DistributedCache";
    internal static bool                               ForceCmpUpper = false;
    internal static bool                               ForceCmpRaw = false;
    internal static string                             PluginsFolder = null; 
    
    /// <summary>
    /// A single instance is created when the type is first initialized and kept in this private
    /// static field.
    /// </summary>
    private static PrinoraCoreConfigContainer ConfigContainer = new PrinoraCoreConfigContainer();

    protected override void InitConfig()
    {
      VerifyCollections = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.ThreadingVerifyCollections, false);
      Log4NetConfigurationFile = SctConfiguration.GetStringValue(VallaraConfigurationKeys.Log4NetConfigurationFile, "Log4Net.config");
      Environement = SctConfiguration.GetEnumValue<PrinoraExecutionEnvironement.Mode>("ExecutionEnvironement.Mode", PrinoraExecutionEnvironement.Mode.Development );
      GuidAlgorithm = SctConfiguration.GetEnumValue<PrinoraGuidFactory.AlgorithmEnum>(VallaraConfigurationKeys.GuidsAlgorithm, PrinoraGuidFactory.AlgorithmEnum.Sequential);
      LogLocks = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.LocksLog, false);
      // Lock level checking defaults to on in debug builds, based on VallaraCore.IsDebug, rather
      // than a fixed false.
      CheckLockLevels = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.CheckLockLevels, VallaraCore.IsDebug);
      LogLocksStacktrace = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.LocksLogStackTrace, false);
      MinIntervalInMillis = SctConfiguration.GetIntValue(VallaraConfigurationKeys.MinIntervalInMillis, 1000);
      // This must follow the MinIntervalInMillis read, because it is derived from it; for example,
      // 1000 gives a 1000 millisecond duration.
      MinInterval = new VallaraDuration(MinIntervalInMillis, VallaraDuration.UnitEnum.Millisecond);
      ApplyDecimalScale = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.DecimalApplyDecimalScale, true);
      DoSiteInitialization = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.EnvironmentDoSiteInitialization, true);
      BlackListDuration = new VallaraDuration(SctConfiguration.GetIntValue(VallaraConfigurationKeys.BlackListDuration, 10), VallaraDuration.UnitEnum.Second);
      BoxGuids = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.GuidsBoxingActivate, false);
      GuidsInternedCount = SctConfiguration.GetIntValue(VallaraConfigurationKeys.GuidsBoxingInternedCount, 1000);
      // The machine-name default is computed on every call, even when the key is present.
      ServerId = SctConfiguration.GetLongValue(VallaraConfigurationKeys.ClusterServerId, _computeDefaultServerId() );
      UseLog4Net = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.LoggingUseLog4Net, false);
      // The setting is an encoding name resolved by Encoding.GetEncoding, which throws for an
      // unknown name. The fallback is the platform default encoding's header name, not the UTF-8
      // initializer.
      LogEncoding = Encoding.GetEncoding(SctConfiguration.GetStringValue(VallaraConfigurationKeys.LoggingLogEncoding, Encoding.Default.HeaderName));
      ActiveLoggersAsString = SctConfiguration.GetStringValue(VallaraConfigurationKeys.LoggingActiveLoggers, null);
      DistributedCache = SctConfiguration.GetStringValue(VallaraConfigurationKeys.DistributedCache_LoggerName, "DistributedCache");
      ForceCmpUpper = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.StringForceCmpUpper, false);
      ForceCmpRaw = SctConfiguration.GetBooleanValue(VallaraConfigurationKeys.StringForceCmpRaw, false);
      PluginsFolder = SctConfiguration.GetStringValue(SctConfigurationKeys.PluginsFolder, null);
    }

    private static long _computeDefaultServerId()
    {
      // Sums the character codes of the machine name and keeps the remainder modulo 64. For
      // example, "AB" gives 65 + 66 = 131, and 131 % 64 = 3. An empty name gives 0.
      long id = 0;
      string machineName = System.Environment.MachineName;
      foreach (char c in machineName)
      {
        id += c;
      }
      return id % 64;
    }
  }

  public static class PrinoraExecutionEnvironement
  {
    public enum Mode
    {
      Development,
      DevelopmentServer,
      ContinueIntegration,
      Staging,
      Production,
    }
    
    /// <summary>
    /// Compares against the stored mode on every read, so a change through the Environement setter
    /// is seen immediately.
    /// </summary>
    public static bool IsProduction { get { return (PrinoraCoreConfigContainer.Environement == Mode.Production); } }
    
    /// <summary>
    /// Gets or sets the current environment mode.
    /// Development mode is by default.
    /// </summary>
    public static PrinoraExecutionEnvironement.Mode Environement {get {return PrinoraCoreConfigContainer.Environement;} set { PrinoraCoreConfigContainer.Environement = value;}}
  }

  /* Components can use their own flags in their initialisation code */
  public class PrinoraFlagsHelper
  {
    /// <summary>
    /// The static constructor runs PrinoraFrameworkFlags.Init before the first AddFlags or LogFlags
    /// call.
    /// </summary>
    static PrinoraFlagsHelper()
    {
      PrinoraFrameworkFlags.Init();
    }

    private static List<PrinoraFlags> _flagsList = new List<PrinoraFlags>();

    public static void AddFlags(PrinoraFlags flags)
    {
      // Flags are appended in call order, and nothing stops the same instance from being added
      // twice.
      _flagsList.Add(flags);
    }

    public static void LogFlags()
    {
      foreach (PrinoraFlags flags in _flagsList)
      {
        // Writes one info line per flag under the "FLAGS" category, in insertion order, formatted
        // as Id:Value ==> Label.
        VallaraLog.Info("FLAGS", flags.Id + ":" + flags.Value + " ==> " + flags.Label);
      }
    }
  }
}

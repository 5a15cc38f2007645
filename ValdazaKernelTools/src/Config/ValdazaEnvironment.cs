/*
 * Holds the page engine's settings as public static fields, each initialised to its default and
 * then overwritten by InitConfig. InitConfig reads each field from a "Valdaza." key and passes the
 * same default as the field initialiser. On a reload, a key that has been removed sets its field
 * back to that default, not to the last value read.
 */
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Tools.Config
{
	/// <summary>
	/// Settings of the page engine, read from the configuration under "Valdaza.&lt;name&gt;" keys
	/// and read again after each reload of the configuration. The field initialisers are the
	/// defaults.
	/// </summary>
	public class ValdazaEnvironment : VallaraConfiguration.AbstractConfigContainer
	{
		/// <summary>Levels of CheckStateDebug: the state check reports more from each level up.</summary>
		public const int CheckStateLevelMin = 1;
		/// <summary>
		/// These levels are compared with CheckStateDebug; its default of 0 is below
		/// CheckStateLevelMin.
		/// </summary>
		public const int CheckStateLevelMean = 2;
		public const int CheckStateLevelFull = 3;

		public static int CheckStateDebug = 0;
		public static bool TimingMonitor = false;
		public static bool CountersEnabled = false;
		public static bool MonitorPerformance = false;
		public static bool CheckResourceId = false;
		public static bool CheckElementId = false;
		public static bool KeepFilePos = false;
		/// <summary>
		/// Among the boolean settings, only PrecompileEnabled and AjaxSupport default to true.
		/// </summary>
		public static bool PrecompileEnabled = true;
		public static bool DelayedLoadEnabled = false;
		public static bool DisplayState = false;
		public static bool DebugerEnabled = false;
		public static bool DebugXmlStack = false;
		public static bool DebugHttpStream = false;
		public static bool IndentEnabled = false;
		public static bool FullIndentMode = false;
		public static bool NewUrlMode = false;
		public static bool AjaxSupport = true;
		public static bool IsMaintenanceMode = false;
		public static bool IsMasterReadOnly = false;
		public static bool FullMasterOverload = false;
		public static bool VerifySynchronization = false;
		public static bool DisableApplicationFilter = false;
		public static int NbItemsByPage = 20;
		public static string WebServerUri = "localhost";
		public static int WebServerPort = 8080;
		public static string DefautPageName = "default";
		public static string DefaultThemeName = "default";
		/// <summary>
		/// These initialisers must stay above ConfigContainer. Static initialisers run in textual
		/// order, so the defaults are assigned first and the configured values are written over
		/// them. If ConfigContainer were moved above them, later initialisers would overwrite the
		/// configured values with the defaults.
		/// </summary>
		public static string DefaultThemeColor = "default";

		/// <summary>
		/// Building this static instance reads the settings and registers the container.
		/// </summary>
		private static ValdazaEnvironment ConfigContainer = new ValdazaEnvironment();

		/// <summary>
		/// Callers pass the key without the "Valdaza." prefix, because this helper adds it.
		/// </summary>
		private static bool _bool(string name, bool def)
		{
			return VallaraConfiguration.GetBooleanValue("Valdaza." + name, def);
		}

		/// <summary>
		/// When changing a default, change it both here and in the field initialiser. Otherwise the
		/// value before the first read and the value used when the key is missing will differ.
		/// </summary>
		protected override void InitConfig()
		{
			// Integer settings, unlike the boolean ones, are read directly rather than through
			// _bool, so the full key is spelled out.
			CheckStateDebug = VallaraConfiguration.GetIntValue("Valdaza.CheckStateDebug", 0);
			TimingMonitor = _bool("TimingMonitor", false);
			CountersEnabled = _bool("CountersEnabled", false);
			MonitorPerformance = _bool("MonitorPerformance", false);
			CheckResourceId = _bool("CheckResourceId", false);
			CheckElementId = _bool("CheckElementId", false);
			KeepFilePos = _bool("KeepFilePos", false);
			PrecompileEnabled = _bool("PrecompileEnabled", true);
			DelayedLoadEnabled = _bool("DelayedLoadEnabled", false);
			DisplayState = _bool("DisplayState", false);
			DebugerEnabled = _bool("DebugerEnabled", false);
			DebugXmlStack = _bool("DebugXmlStack", false);
			DebugHttpStream = _bool("DebugHttpStream", false);
			IndentEnabled = _bool("IndentEnabled", false);
			FullIndentMode = _bool("FullIndentMode", false);
			NewUrlMode = _bool("NewUrlMode", false);
			AjaxSupport = _bool("AjaxSupport", true);
			IsMaintenanceMode = _bool("IsMaintenanceMode", false);
			IsMasterReadOnly = _bool("IsMasterReadOnly", false);
			FullMasterOverload = _bool("FullMasterOverload", false);
			VerifySynchronization = _bool("VerifySynchronization", false);
			DisableApplicationFilter = _bool("DisableApplicationFilter", false);
			NbItemsByPage = VallaraConfiguration.GetIntValue("Valdaza.NbItemsByPage", 20);
			WebServerUri = VallaraConfiguration.GetStringValue("Valdaza.WebServerUri", "localhost");
			WebServerPort = VallaraConfiguration.GetIntValue("Valdaza.WebServerPort", 8080);
			// The field is spelled DefautPageName, but the key is Valdaza.DefaultPageName, so the
			// configuration must use the key's spelling.
			DefautPageName = VallaraConfiguration.GetStringValue("Valdaza.DefaultPageName", "default");
			DefaultThemeName = VallaraConfiguration.GetStringValue("Valdaza.DefaultThemeName", "default");
			DefaultThemeColor = VallaraConfiguration.GetStringValue("Valdaza.DefaultThemeColor", "default");
		}
	}
}

/*
 * Holds diagnostics, performance-counter, memory and monitoring settings as static fields that any
 * code can read directly. InitConfig overwrites every field from SctConfiguration and passes the
 * same default each field starts with, so a missing key leaves the initial value unchanged.
 */
using Valdera.Kernel.Core;
using System.Net.NetworkInformation;
using Sage.Common.Tools.Configuration;

namespace Valdera.Kernel.Diagnostics
{
	public class PrinoraDiagnosticsConfigContainer : VallaraConfiguration.AbstractConfigContainer
	{
		#region members

		/// <summary>
		/// Internal fields are visible only inside this assembly, while the public ones can also be
		/// read or reassigned from outside it.
		/// </summary>
		internal static bool ShowMemory = false;
		/// <summary>
		/// Null means no suffix was configured.
		/// </summary>
		internal static string PerfCounterSuffix = null;
		internal static bool RebuildCounter = false;		
		internal static bool ResetCounter = false;
		internal static string InstanceFilter = null;
		/// <summary>
		/// This is the only boolean setting whose default is true.
		/// </summary>
		public static bool TryMinimize = true;
		internal static bool MemoryReport = false;
		public static int MinimunGCDelayInMinutes = 1;
		public static bool EnableMonitoring = false;
		public static int MaxDays = 35;
		internal static string CountersDomain = null;

		/// <summary>
		/// Created once, during static field initialization of the class.
		/// </summary>
		private static PrinoraDiagnosticsConfigContainer ConfigContainer = new PrinoraDiagnosticsConfigContainer ();
		#endregion

		#region VallaraConfigContainer implementation
		protected override void InitConfig ()
		{
			// ShowMemory is read under a literal key, not a VallaraConfigurationKeys constant.
			ShowMemory = SctConfiguration.GetBooleanValue ("ShowMemory", false);
			PerfCounterSuffix = SctConfiguration.GetStringValue (VallaraConfigurationKeys.PerfCounterSuffix, null);
			RebuildCounter = SctConfiguration.GetBooleanValue (VallaraConfigurationKeys.PerfCounterRebuild, false);
			ResetCounter = SctConfiguration.GetBooleanValue (VallaraConfigurationKeys.PerfCounterReset, false);
			InstanceFilter = SctConfiguration.GetStringValue (VallaraConfigurationKeys.PerfCounterInstanceFilter, null);
			TryMinimize = SctConfiguration.GetBooleanValue (VallaraConfigurationKeys.MemoryTryMinimize, true);
			MemoryReport = SctConfiguration.GetBooleanValue (VallaraConfigurationKeys.MemoryReport, false);
			MinimunGCDelayInMinutes = SctConfiguration.GetIntValue (VallaraConfigurationKeys.MinimunGCDelayInMinutes, 1);
			EnableMonitoring = SctConfiguration.GetBooleanValue (VallaraConfigurationKeys.MonitorEnableMonitoring, false);
			// The retention setting is read under an IsoCountry key name, not under a
			// VallaraConfigurationKeys constant.
			MaxDays = SctConfiguration.GetIntValue ("Valdera.Kernel.Globalization.IsoCountry.Duration", 35);
			// Null stays the value when no domain key is present.
			CountersDomain = SctConfiguration.GetStringValue (VallaraConfigurationKeys.CacheCountersDomains, null);
		}

		
		#endregion VallaraConfigContainer implementation

	}

}

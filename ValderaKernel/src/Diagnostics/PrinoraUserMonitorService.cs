/*
 * A sealed monitor service named "User" that registers a single statistics item, WholeDuration,
 * and always reports itself enabled. The static constructor fetches the shared instance from
 * PrinoraServiceContainer when the type is first used, and Instance returns it.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics.MonitorService;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Diagnostics
{
	public sealed class PrinoraUserMonitorService : PrinoraAbstractMonitorService
	{
		private static PrinoraUserMonitorService _instance = null;
		private PrinoraStatisticsItem _wholeDuration;

		static PrinoraUserMonitorService()
		{
			_instance = PrinoraServiceContainer.Instance.GetService<PrinoraUserMonitorService>();
		}

		internal PrinoraUserMonitorService()
			:
			base("User")
		{
			// Assigning and registering in one statement keeps the property and the registered
			// item the same object.
			RegisterStatisticsItem(WholeDuration = new PrinoraStatisticsItem("WholeDuration"));
		}

		public PrinoraStatisticsItem WholeDuration
		{
			get => _wholeDuration;
			private set => _wholeDuration = value;
		}
		protected override bool IsEnabled
		{
			get { return true; }
		}

		public static PrinoraUserMonitorService Instance
		{
			get { return _instance; }
		}

	}
}

/*
 * Exposes cache operation statistics as read-only PrinoraStatisticsItem counters: plain gets, adds
 * and deletes, conditional gets, tag queries, locks and unlocks. The interface combines the
 * service contract ISctService with the monitor contract IPrinoraMonitor, so a single object fills
 * both roles.
 */
using Sage.Common.Tools.Services;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Diagnostics.MonitorService;

namespace Valdera.Kernel.Meta.AppFabric.MonitorService{
	public interface 	IPrinoraAppFabricMonitorService: ISctService, IPrinoraMonitor
	{
		PrinoraStatisticsItem Get {get;}
		PrinoraStatisticsItem Add {get;}
		PrinoraStatisticsItem Delete {get;}

		PrinoraStatisticsItem SuccessfullGet {get;}
		PrinoraStatisticsItem FailedGet {get;}
		PrinoraStatisticsItem GetIfNewer {get;}
		PrinoraStatisticsItem SuccessfullGetIfNewer {get;}
		PrinoraStatisticsItem FailedGetIfNewer {get;}

		PrinoraStatisticsItem GetObjectsByAllTags {get;}
		PrinoraStatisticsItem SuccessfullGetObjectsByAllTags {get;}
		/// <summary>
		/// This is a separate counter from SuccessfullGetObjectsByAllTags, for tag queries that
		/// succeeded but returned an empty result.
		/// </summary>
		PrinoraStatisticsItem SuccessfullButEmptyGetObjectsByAllTags {get;}
		PrinoraStatisticsItem FailedGetObjectsByAllTags {get;}

		PrinoraStatisticsItem LockAttempts {get;}
		PrinoraStatisticsItem FailedLock {get;}
		PrinoraStatisticsItem SuccessfullLock {get;}

		PrinoraStatisticsItem UnlockAttempts {get;}
		PrinoraStatisticsItem FailedUnlock {get;}
		PrinoraStatisticsItem SuccessfullUnlock {get;}
	}
}

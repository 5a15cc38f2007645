/*
 * Defines the lock monitoring service, registered under the name "Locks", which counts lock and
 * unlock requests and critical section durations. The constructor creates and registers every
 * statistics item. Local locks, distributed locks, local unlocks and distributed unlocks each get
 * a total item plus success and failed items whose Parent is that total. Whether monitoring is
 * active comes from a cache configuration flag.
 */
using Valdera.Kernel.Diagnostics.MonitorService;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Core.MonitorService
{
  internal class PrinoraLockerMonitorService : PrinoraAbstractMonitorService
  {
    internal PrinoraLockerMonitorService() : base("Locks")
    {
      // Each item is created inside the RegisterStatisticsItem argument, so the property is
      // assigned and registered in one expression and is never null afterwards.
      RegisterStatisticsItem( LocalLock = new PrinoraStatisticsItem("Lock local (total)") );
      RegisterStatisticsItem( SuccessfullLocalLock = new PrinoraStatisticsItem("Lock local (success)") );
      RegisterStatisticsItem( FailedLocalLock = new PrinoraStatisticsItem("Lock local (failed)") );
      // Parent links are set only after both children exist, and the same pattern repeats for each
      // of the four groups.
      SuccessfullLocalLock.Parent = LocalLock;
      FailedLocalLock.Parent = LocalLock;

      RegisterStatisticsItem( DistributedLock = new PrinoraStatisticsItem("Lock distr (total)") );
      RegisterStatisticsItem( SuccessfullDistributedLock = new PrinoraStatisticsItem("Lock distr (success)") );
      RegisterStatisticsItem( FailedDistributedLock = new PrinoraStatisticsItem("Lock distr (failed)") );
      SuccessfullDistributedLock.Parent = DistributedLock;
      FailedDistributedLock.Parent = DistributedLock;

      RegisterStatisticsItem( LocalUnlock = new PrinoraStatisticsItem("Unlock local (total)") );
      RegisterStatisticsItem( SuccessfullLocalUnlock = new PrinoraStatisticsItem("Unlock local (success)") );
      RegisterStatisticsItem( FailedLocalUnlock = new PrinoraStatisticsItem("Unlock local (failed)") );
      SuccessfullLocalUnlock.Parent = LocalUnlock;
      FailedLocalUnlock.Parent = LocalUnlock;

      RegisterStatisticsItem( DistributedUnlock = new PrinoraStatisticsItem("Unlock distr (total)") );
      RegisterStatisticsItem( SuccessfullDistributedUnlock = new PrinoraStatisticsItem("Unlock distr (success)") );
      RegisterStatisticsItem( FailedDistributedUnlock = new PrinoraStatisticsItem("Unlock distr (failed)") );
      SuccessfullDistributedUnlock.Parent = DistributedUnlock;
      FailedDistributedUnlock.Parent = DistributedUnlock;

      // The two duration items are registered without a Parent, so they stand alone rather than
      // under any total.
      RegisterStatisticsItem( LocalCriticalSectionDuration = new PrinoraStatisticsItem("Local critical section") );
      RegisterStatisticsItem( DistributedCriticalSectionDuration = new PrinoraStatisticsItem("Distr critical section") );
    }

    /// <summary>
    /// These properties have private setters and keep the instances built by the constructor.
    /// </summary>
    public PrinoraStatisticsItem LocalLock { get ; private set ; }
    public PrinoraStatisticsItem SuccessfullLocalLock { get ; private set ; }
    public PrinoraStatisticsItem FailedLocalLock { get ; private set ; }

    public PrinoraStatisticsItem DistributedLock { get ; private set ; }
    public PrinoraStatisticsItem SuccessfullDistributedLock { get ; private set ; }
    public PrinoraStatisticsItem FailedDistributedLock { get ; private set ; }

    public PrinoraStatisticsItem LocalUnlock { get ; private set ; }
    public PrinoraStatisticsItem SuccessfullLocalUnlock { get ; private set ; }
    public PrinoraStatisticsItem FailedLocalUnlock { get ; private set ; }

    public PrinoraStatisticsItem DistributedUnlock { get ; private set ; }
    public PrinoraStatisticsItem SuccessfullDistributedUnlock { get ; private set ; }
    public PrinoraStatisticsItem FailedDistributedUnlock { get ; private set ; }

    /// <summary>
    /// Unlike the counters, the two duration items have internal setters, so code in the same
    /// assembly may replace them after construction.
    /// </summary>
    public PrinoraStatisticsItem LocalCriticalSectionDuration { get ; internal set ; }

    public PrinoraStatisticsItem DistributedCriticalSectionDuration { get ; internal set ; }

    /// <summary>
    /// The flag is read on every access, so a change to
    /// PrinoraCacheConfigContainer.MonitorLockRequests takes effect without rebuilding the service.
    /// </summary>
    protected override bool IsEnabled { get { return PrinoraCacheConfigContainer.MonitorLockRequests; } }
  }
}

/*
 * Distributable object that also names its lock cache and lock key, states whether a distributed
 * cache and lock are used, and has a hook for when the distributed lock is acquired.
 */
namespace Valdera.Kernel.Meta.AppFabric
{
	public interface IPrinoraAppFabricLockable: IPrinoraAppFabricDistributable
    {
		string LockCacheName { get; }
		string LockDistributedKey { get; }
		bool UseDistributedCache { get; }
		bool ShouldSetDistributedLock { get; }
		void OnDistributedLockAcquired();
	}
}

/*
 * Numbers the kinds of object held in the distributed store, from Cache at zero to Sequence at
 * six. It also defines the contract a distributable object meets: a key, a region name, and
 * whether it should be distributed at all.
 */
using System.Data.Common;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Diagnostics;

namespace Valdera.Kernel.Meta.AppFabric
{
	public enum PrinoraAppFabricObjectTypeEnum
	{
		Cache = 0,
		ClassMap = 1,
		ClassMapTickVersion = 2,
		ClassMapTickVersionItems = 3,
		Locks = 4,
		UserLocks = 5,
		Sequence = 6,
	}

	public interface IPrinoraAppFabricDistributable
    {
		string DistributedKey { get; }
		string DistributedRegionName { get; }
		bool ShouldBeDistributed { get; }
    }
}

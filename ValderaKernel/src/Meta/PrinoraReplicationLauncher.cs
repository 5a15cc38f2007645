/*
 * Replication launcher state: a processed counter that can only be incremented through this
 * interface, and a killed flag.
 */
namespace Valdera.Kernel.Meta
{
	public interface PrinoraReplicationLauncher
	{
		void IncrementProcessedCount();
		int ProcessedCount
		{
			get;
		}
		
		bool IsKilled
		{
			get;
		}
	}
}

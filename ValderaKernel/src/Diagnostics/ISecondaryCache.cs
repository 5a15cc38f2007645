/*
 * Cache statistics contract giving query, compute, hit and interned counts and the cache size,
 * with recalculation and invalidation.
 */
namespace Valdera.Kernel.Diagnostics
{
    public interface ISecondaryCache
    {
		int OrderItemQueryCount{get;}
		int OrderItemComputeCount{get;}
		int OrderItemHitCount{get;}
		int OrderItemInternedCount{get;}
		int CacheSize{get;}
		
		void ForceStatRecalc();
		void Invalidate();
	}
}

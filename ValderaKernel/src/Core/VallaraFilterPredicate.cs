/*
 * Yes-or-no test that decides whether an object passes a filter.
 */
namespace Valdera.Kernel.Core
{
	public interface VallaraFilterPredicate
	{
		bool Accepts(object obj);
	}
}

/*
 * A watcher that is refreshed with a percentage and a detail text.
 */
namespace Valdera.Kernel.Util
{
	public interface VallaraProgressWatcher
	{
		void				Refresh(double percent, string detail);
	}
}

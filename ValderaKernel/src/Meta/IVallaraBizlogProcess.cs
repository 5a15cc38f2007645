/*
 * A process that receives a call when the cache is initialized.
 */
namespace Valdera.Kernel.Meta
{
	public interface IVallaraBizlogProcess : IProcess
	{
		void CacheInitialized();
	}
}

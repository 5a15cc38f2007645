/*
 * Factory contract whose single method returns a new instance as object.
 */
namespace Valdera.Kernel.Core
{
	public interface VallaraInstantiator
	{
		object NewInstance();
	}
}

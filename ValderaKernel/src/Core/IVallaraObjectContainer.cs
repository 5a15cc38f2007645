/*
 * Lets a container decide whether it will accept a given child object.
 */
namespace Valdera.Kernel.Core
{
	public interface IVallaraObjectContainer
	{
		bool AcceptsChildObject(object children);
	}
}

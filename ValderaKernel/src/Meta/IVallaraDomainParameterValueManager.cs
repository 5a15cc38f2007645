/*
 * Looks up an integer domain parameter value by its name.
 */
namespace Valdera.Kernel.Meta
{
	public interface IVallaraDomainParameterValueManager
	{
		int 			GetDomainParameterValue(string parameterName);
	}
}

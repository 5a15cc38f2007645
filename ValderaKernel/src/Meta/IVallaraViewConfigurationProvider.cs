/*
 * Gives the child view configuration for an interface name and validates an expression string.
 */
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta 
{
	public interface IVallaraViewConfigurationProvider
	{
		VallaraViewConfiguration		GetChildConfiguration(string interfaceName);
		VallaraViewConfiguration.ValidationResult		ValidateExpression(string expression);
	}
}

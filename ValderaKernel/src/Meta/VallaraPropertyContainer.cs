/*
 * Bindable object that reports whether it is editable and whether each named property is editable.
 * It adds validation constraints for an expression under a binding name and validates itself into
 * an error container.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Domains;

namespace Valdera.Kernel.Meta 
{
	public interface VallaraPropertyContainer : VallaraBindable
	{
		bool				IsEditable
		{
			get;
		}
		
		bool				IsPropertyEditable(string propertyName);
		
		void				AddPropertyConstraints(VallaraEvaluationContext evalContext, VallaraExpression expression, string bindingName, VallaraValidateConstraints constraints);
					
		void				Validate(VallaraEvaluationContext evalContext, VallaraErrorContainer errors);
	}
}

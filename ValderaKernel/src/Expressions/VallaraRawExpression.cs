/*
 * A raw expression node that can only be formatted, as the base class's ExpressionFormula text.
 * Evaluation and both domain properties throw a VallaraException, so it must never reach
 * evaluation or typing.
 */
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Expressions
{
	public class VallaraRawExpression:VallaraExpression
	{
		#region Constructors
		public VallaraRawExpression()
		{
		
		}
		#endregion

		#region GetValue
		protected internal override object GetValue(PrinoraContext context,object thisObj)
		{
			throw new VallaraException("Invalid call on raw expression");
		}
		#endregion
		#region Format
		public override string Format(bool exact)
		{
			// Returns the base's stored formula text whatever exact is.
			return ExpressionFormula;
		}
		#endregion
		#region Domain
		public override VallaraDomain Domain 
		{
			get 
			{ 
				throw new VallaraException("Invalid call on raw expression");					
			}
		}
		public override VallaraDomain ThisDomain 
		{
			get 
			{ 
				throw new VallaraException("Invalid call on raw expression");
			}
		}
		#endregion
	}
}

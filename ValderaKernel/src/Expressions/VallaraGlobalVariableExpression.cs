/*
 * Evaluates to a global value found by name through the context's ExpressionContext, ignoring
 * thisObj. Domain returns the domain given at construction, Format prints only the name, and the
 * node adds no edit constraints.
 */
using System;

using Valdera.Kernel.Domains;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
	public sealed class VallaraGlobalVariableExpression : VallaraExpression
	{
		public VallaraGlobalVariableExpression(String name, VallaraDomain domain)
		{
			_name = name;
			_domain = domain;
		}

        protected internal override object GetValue(PrinoraContext context, object thisObj)
        {
            return context.ExpressionContext.GetGlobalValue(_name);
        }
        public override void AddEditConstraints(VallaraEvaluationContext evalContext, object thisObj, String bindingName, VallaraValidateConstraints constraints)
		{
		}
        public override VallaraDomain Domain
		{
			get
			{
				return _domain;
			}
		}

        public override String Format(bool exact)
		{
			return _name;
        }

        public override VallaraDomain ThisDomain
        {
            get
            {
                // There is no this-domain because GetValue never reads thisObj.
                return null;
            }
        }


        private String    _name;
        private VallaraDomain _domain;
	}
}

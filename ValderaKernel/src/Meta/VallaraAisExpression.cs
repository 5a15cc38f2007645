/*
 * Exposes a kernel expression through the meta model interface. GetValue and SetValue each build a
 * PrinoraContext from the caller's evaluation context and pass the instance's transactable, or
 * null when no instance is given, to the expression. Values go through the mapped domain: wrapped
 * on the way out and unwrapped on the way in.
 */
using Sage.Shared.MetaModel;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Meta
{
	internal class VallaraAisExpression : IMetaExpression
	{
		private readonly VallaraSharedMeta _metaModel;
		private readonly VallaraExpression _expression;

		internal VallaraAisExpression(VallaraSharedMeta metaModel, VallaraExpression expression)
		{
			_metaModel = metaModel;
			_expression = expression;
		}

		public bool IsReadOnly
		{
			get { return !_expression.IsAssignable; }
		}

		public object GetValue(IMetaEvaluationContext evaluationContext, IMetaInstance instance)
		{
			// The context must be a VallaraAisEvaluationContext; the derived context is disposed once
			// the call returns.
			using (PrinoraContext prinoraContext = PrinoraContext.FromExpressionContext(((VallaraAisEvaluationContext)evaluationContext).EvaluationContext))
			{
				VallaraTransactable transactable = null == instance ? null : ((VallaraAisInstance)instance).Transactable;
				object value = _expression.GetValue(prinoraContext, transactable);
				// The mapped domain must be a VallaraAisDomain. Its WrapValue turns the kernel
				// value into the meta model's form; for an enum, that is the SQL value, with an
				// empty string shown as a space.
				value = ((VallaraAisDomain)Domain).WrapValue(value);
				return value;
			}
		}

		public void SetValue(IMetaEvaluationContext evaluationContext, IMetaInstance instance, object val)
		{
			using (PrinoraContext prinoraContext = PrinoraContext.FromExpressionContext(((VallaraAisEvaluationContext)evaluationContext).EvaluationContext))
			{
				VallaraTransactable transactable = null == instance ? null : ((VallaraAisInstance)instance).Transactable;
				val = ((VallaraAisDomain)Domain).UnwrapValue(val);
				_expression.SetValue(prinoraContext, transactable, val);
			}
		}

		public IMetaDomain Domain
		{
			get { return _metaModel.MapDomain(_expression.Domain); }
		}
	}
}

/*
 * Builds a boolean test that is true when at least one element of a collection meets a condition.
 * The target expression yields the collection, and the argument is evaluated once for each
 * element, with that element passed as the current object. In SQL only the argument's text is
 * emitted.
 */
using System.Collections.Generic;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
	public sealed class PrinoraWhereExpression : VallaraExpression
	{
		readonly VallaraExpression _target;
		readonly VallaraExpression _arg;

		public PrinoraWhereExpression(VallaraExpression target, VallaraExpression arg)
		{
			_target = target;
			_arg = arg;
		}

		public VallaraExpression Arg
		{
			get { return _arg; }
		}

		public VallaraExpression Target
		{
			get { return _target; }
		}

		public override VallaraDomain Domain
		{
			get { return VallaraBoolean.DefaultDomain; }
		}

		public override VallaraDomain ThisDomain
		{
			get { return _target.ThisDomain; }
		}

		internal override IEnumerable<VallaraExpression> GetSubExpressions()
		{
			yield return _arg;
			yield return _target;
		}

		protected internal override object GetValue(PrinoraContext context, object thisObj)
		{
			// The target must yield a VallaraCollection; any other value leaves this null and the
			// Count access throws. An empty collection gives false.
			var accumulator = _target.GetValue(context, thisObj) as VallaraCollection;
			// Stops at the first element whose argument value is true. That value must be a bool
			// or the cast throws.
			for(var i=0; i<accumulator.Count;i++)
				if((bool)_arg.GetValue(context, accumulator[i]))
					return true;
			return false;
		}

		public override string ToSql(PrinoraSqlEvaluator sqlEvaluator)
		{
			return _arg.ToSql(sqlEvaluator);
		}

		public override string Format(bool exact)
		{
			return _target.Format(exact) + ".Where" + FormatArray(new VallaraExpression[] { _arg }, exact, "(", ",", ")");
		}

		public override bool PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter)
		{
			// The && short-circuits, so the argument is not visited when applying the operation to
			// the target returns false.
			return operation.ApplyTo(_target, parameter)
				   && ArrayPropagate(new VallaraExpression[] { _arg }, operation, parameter);
		}
	}
}

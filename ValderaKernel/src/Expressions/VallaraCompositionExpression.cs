/*
 * Chains two expressions so that the first is evaluated on the current object and the second on
 * its result, as in a.b. Type information comes from both ends: ThisDomain from the first
 * expression and the result Domain from the second. SQL translation accepts only chains of
 * property expressions and emits the SQL name of the last property.
 */
using System.Collections.Generic;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
//	%T VallaraCompositionExpression
public sealed class VallaraCompositionExpression : VallaraExpression
{
	private readonly VallaraExpression _expression1, _expression2;

	internal VallaraCompositionExpression(VallaraExpression expression1, VallaraExpression expression2)
	{
		_expression1 = expression1;
		_expression2 = expression2;
	}

	public override VallaraDomain ThisDomain
	{
		get {return _expression1.ThisDomain;}
	}

	public VallaraExpression Expression1 {get {return _expression1;}}
	public VallaraExpression Expression2 {get {return _expression2;}}

	internal override IEnumerable<VallaraExpression> GetSubExpressions()
	{
        if (_expression1 != null)
            yield return _expression1;
        
        if (_expression2 != null)
            yield return _expression2;
	}

	public override VallaraDomain Domain
	{
		get {return _expression2.Domain;}
	}

	protected internal override object GetValue(PrinoraContext context, object thisObj)
	{
		// For a.b, a is evaluated on thisObj, and b is then evaluated on that result.
		object intermediateVal = _expression1.GetValue(context, thisObj);
		return _expression2.GetValue(context, intermediateVal);
	}

	protected internal override void SetValue(PrinoraContext context, object thisObj, object val)
	{
		// Only the last step is assigned; the first is read to find the object that receives the
		// value.
		object intermediateVal = _expression1.GetValue(context, thisObj);
		_expression2.SetValue(context, intermediateVal, val);
	}

	public override bool IsAssignable
	{
		get {return _expression2.IsAssignable;}
	}

	public override string Format(bool exact)
	{
		return _expression1.Format(exact) + "." + _expression2.Format(exact);
	}

	public override bool PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter)
	{
		// && short-circuits, so if the operation reports false on the first part, the second part
		// is not visited.
		return operation.ApplyTo(_expression1, parameter) && operation.ApplyTo(_expression2, parameter);
	}

    public override void AddEditConstraints(VallaraEvaluationContext evalContext, object thisObj, string bindingName, VallaraValidateConstraints constraints)
    {
        // note: we don't add any constraints for the composition itself

        _expression1.AddEditConstraints(evalContext, thisObj, bindingName, constraints);
        // The second part's constraints are gathered against the first part's value, mirroring
        // GetValue.
        _expression2.AddEditConstraints(evalContext, _expression1.GetValue(evalContext, thisObj), bindingName, constraints);
    }

	/// <summary>
	/// True when both parts are, recursively, property expressions, null, or compositions of those.
	/// </summary>
	internal bool IsRelationship()
	{
		if (Expression1 is VallaraCompositionExpression)
		{
			if (!((VallaraCompositionExpression)Expression1).IsRelationship())
				return false;
		}
		else if (Expression1 != null && !(Expression1 is VallaraPropertyExpression))
		{
			return false;
		}
		if (Expression2 is VallaraCompositionExpression)
		{
			if (!((VallaraCompositionExpression)Expression2).IsRelationship())
				return false;
		}
		else if (Expression2 != null && !(Expression2 is VallaraPropertyExpression))
		{
			return false;
		}
		return true;
	}

	public override string ToSql(PrinoraSqlEvaluator sqlEvaluator)
	{
		VallaraCompositionExpression comp = this;
		if (!IsRelationship())
			throw new VallaraException("cannot convert to SQL: " + this + " class=" + GetType().FullName);
		// Walks down the right-hand chain, so a.b.c maps to the SQL name of c's property alone.
		while (comp.Expression2 is VallaraCompositionExpression)
		{
			comp = (VallaraCompositionExpression)comp.Expression2;
		}
		return sqlEvaluator.GetSqlName(
			((VallaraPropertyExpression)comp.Expression2).Property);
	}
}
}

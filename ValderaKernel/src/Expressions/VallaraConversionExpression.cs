/*
 * Converts the value of one argument expression into a target domain at evaluation time.
 * Navigation and operations pass through to the argument.
 */
using System.Collections.Generic;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Domains;

namespace Valdera.Kernel.Expressions
{
// %T VallaraConversionExpression
public sealed class VallaraConversionExpression : VallaraExpression
{
	private readonly VallaraDomain _domain;
	private readonly VallaraExpression _arg;

	public VallaraConversionExpression(VallaraDomain domain, VallaraExpression arg)
	{
		_domain = domain;
		_arg = arg;
	}

	public override VallaraDomain ThisDomain
	{
		get {return _arg.ThisDomain;}
	}

	public VallaraExpression Arg {get {return _arg;}}

	internal override IEnumerable<VallaraExpression> GetSubExpressions()
	{
        if (_arg != null)
            yield return _arg;
	}

	protected internal override object GetValue(PrinoraContext context, object thisObj)
	{
		object val = _arg.GetValue(context, thisObj);
		return _domain.ConvertValue(val);
	}

	public override VallaraDomain Domain
	{
		get {return _domain;}
	}

	public override string Format(bool exact)
	{
		// Formats like a call: the domain followed by the argument in parentheses.
		return _domain + "(" + _arg.Format(exact) + ")";
	}

	public override bool PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter)
	{
		return operation.ApplyTo(_arg, parameter);
	}

	public override string ToSql(PrinoraSqlEvaluator sqlEvaluator)
	{
		// A constant argument is converted now and emitted as a SQL literal; thisObj is null
		// because a constant ignores it. Other arguments use the base translation.
		if (_arg is VallaraConstantExpression)
		{
			return _domain.FormatSqlValue(
				sqlEvaluator.CnxInfo.Dialect,
				GetValue(sqlEvaluator.QueryContext.Context, null));
		}
		else
			return base.ToSql(sqlEvaluator);
	}
}
}

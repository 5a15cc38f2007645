/*
 * Wraps a fixed value with its domain, returning it unchanged on evaluation. Strings are interned,
 * and formatting and SQL output go through the domain.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
//	%T VallaraConstantExpression
public sealed class VallaraConstantExpression : VallaraExpression
{
	private readonly object _value;
	private readonly VallaraDomain _domain;

	public VallaraConstantExpression(VallaraDomain domain, object val)
	{
		// A boxed int paired with the Int16 domain is rejected, so a short domain never holds an
		// int value.
		if (domain.Name.Equals("System.Int16") && val is int && !(val is short))
			throw new VallaraException("inconsistent!!");

		_domain = domain;
		if (val is string)
			_value = string.Intern((string)val);
		else
			_value = val;
	}

	protected internal override object GetValue(PrinoraContext context, object thisObj)
	{
		return _value;
	}

	public override VallaraDomain Domain
	{
		get {return _domain;}
	}

	public override VallaraDomain ThisDomain
	{
		// Null because a constant reads no object.
		get {return null;}
	}

	public override string Format(bool exact)
	{
		return _domain.FormatConstant(_value);
	}

	protected internal override bool IsNullConstant
	{
		get {return _value == null;}
	}

	public override object ConstantValue
	{
		get {return _value;}
	}

	public override string ToSql(PrinoraSqlEvaluator sqlEvaluator)
	{
		return _domain.FormatSqlValue(sqlEvaluator.CnxInfo.Dialect, _value);
	}

}
}

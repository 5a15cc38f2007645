/*
 * Represents a two-operand expression and gives it three uses: in-memory evaluation, SQL text
 * generation and display formatting. The constructor first converts operands toward each other's
 * domain, then computes the result domain, which also type-checks the pair, so a bad combination
 * throws at construction. GetValue evaluates the left operand, short-circuits AND/OR, then
 * evaluates the right one and dispatches on the operator code. ToSql renders both operands first
 * and yields null as soon as either does, otherwise it builds parenthesized SQL for the operator.
 */
using System;
using System.Collections.Generic;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Expressions
{
  public sealed class VallaraBinaryExpression : VallaraExpression
  {
    public VallaraBinaryExpression(VallaraOperator op, VallaraExpression arg1, VallaraExpression arg2)
    {
      _op = op;
      // Each operand is promoted against the other's original domain. For int and long operands,
      // only the int side is wrapped in a conversion to long, so both end up long.
      _arg1 = _promote(arg1, arg2.Domain);
      _arg2 = _promote(arg2, arg1.Domain);
      // Must run after both operands are assigned, since the domain and the type checks read the
      // promoted operands.
      _domain = _calcDomain();
    }

    internal override IEnumerable<VallaraExpression> GetSubExpressions()
    {
      if (_arg1 != null)
        yield return _arg1;
      if (_arg2 != null)
        yield return _arg2;
    }

    /// <summary>
    /// Wraps arg in a conversion to domain in two cases. An Int32-coded non-long value is widened
    /// when domain is long. A string is converted when the other side has a different type code
    /// other than Binary. For example, string compared with Date becomes a Date conversion, while
    /// the Date side stays as it is.
    /// </summary>
    private static VallaraExpression _promote(VallaraExpression arg, VallaraDomain domain)
    {
      if (arg.Domain.TypeCode == VallaraTypeCode.Int32 && domain.TypeCode == VallaraTypeCode.Int32)
      {
        if (domain.Type == typeof(long) && arg.Domain.Type != typeof(long))
          return new VallaraConversionExpression(domain, arg);
      }
      if (arg.Domain.TypeCode != domain.TypeCode 
        && arg.Domain.TypeCode == VallaraTypeCode.String && domain.TypeCode != VallaraTypeCode.Binary)
          return new VallaraConversionExpression(domain, arg);
      return arg;
    }

    public override VallaraDomain Domain { get { return _domain; } }
    /// <summary>
    /// The first operand's ThisDomain wins; the second is used only when the first has none.
    /// </summary>
    public override VallaraDomain ThisDomain { get { return _arg1.ThisDomain != null ? _arg1.ThisDomain : _arg2.ThisDomain; } }

    public VallaraExpression Arg1 { get { return _arg1; } }
    public VallaraExpression Arg2 { get { return _arg2; } }

    public VallaraOperator Operator { get { return _op; } }

    public override string Format(bool exact)
    {
      // Output is fully parenthesized, e.g. "(a + b)", so nesting stays unambiguous without
      // precedence rules.
      return "(" + _arg1.Format(exact) + " " + _op + " " + _arg2.Format(exact) + ")";
    }

    private VallaraDomain _calcDomain()
    {
      byte typeCode1 = _arg1.Domain.TypeCode, typeCode2 = _arg2.Domain.TypeCode;
      // Comparisons and logical operators always yield the default Boolean domain. Arithmetic
      // takes the shared numeric domain, and Concat the default String domain.
      switch ((OperatorCode)_op.Code)
      {
        case OperatorCode.Equal:
        case OperatorCode.NotEqual:
          _checkEqualityComparable(_arg1, _arg2);
          return VallaraBoolean.DefaultDomain;

        case OperatorCode.LessThan:
        case OperatorCode.LessEqual:
        case OperatorCode.GreaterThan:
        case OperatorCode.GreaterEqual:
          _checkOrderComparable(_arg1, _arg2);
          return VallaraBoolean.DefaultDomain;

        case OperatorCode.LogicalAnd:
        case OperatorCode.LogicalOr:
          VallaraExpression.CheckBoolean(_arg1, typeCode1);
          VallaraExpression.CheckBoolean(_arg2, typeCode2);
          return VallaraBoolean.DefaultDomain;

        case OperatorCode.Plus:
          return _getPlusDomain(_arg1, _arg2);

        case OperatorCode.Minus:
          return _getMinusDomain(_arg1, _arg2);

        case OperatorCode.Times:
          return _getMultDomain(_arg1, _arg2);

        case OperatorCode.Div:
          return _getDivDomain(_arg1, _arg2);

        case OperatorCode.Concat:
          return _getConcatDomain();

        default:
          throw VallaraCore.InternalError(VallaraExpressionsStrings.InvalidOperator(_op.ToString()));
      }
    }

    private static VallaraException _incompatibleTypes(VallaraExpression exp1, VallaraExpression exp2)
    {
      return VallaraCore.InternalError(VallaraExpressionsStrings.IncompatibleTypes(exp1.ToString(), exp2.ToString()));
    }

    /// <summary>
    /// Equal type codes pass at once. Differing codes pass only when the right side is the null
    /// constant. "x = null" passes directly when x is nullable, and otherwise passes for the listed
    /// type codes. Every other mismatch throws.
    /// </summary>
    private static void _checkEqualityComparable(VallaraExpression exp1, VallaraExpression exp2)
    {
      byte typeCode1 = exp1.Domain.TypeCode, typeCode2 = exp2.Domain.TypeCode;
      if (typeCode1 == typeCode2)
        return;

      if (exp1.Domain.IsNullable && exp2.IsNullConstant)
        return; //Ok: x = null
      
      switch (typeCode1)
      {
        case VallaraTypeCode.Binary:
        case VallaraTypeCode.Boolean:
        case VallaraTypeCode.Char:
        case VallaraTypeCode.String:
        case VallaraTypeCode.Time:
        case VallaraTypeCode.Date:
        case VallaraTypeCode.Decimal:
        case VallaraTypeCode.GlobalOid:
        case VallaraTypeCode.Oid:
          if (!exp2.IsNullConstant)
            throw _incompatibleTypes(exp1, exp2);
          break;
        default:
          throw _incompatibleTypes(exp1, exp2);
      }
    }

    /// <summary>
    /// Ordering comparisons need identical type codes, with no null exemption.
    /// </summary>
    private static void _checkOrderComparable(VallaraExpression exp1, VallaraExpression exp2)
    {
      byte typeCode1 = exp1.Domain.TypeCode, typeCode2 = exp2.Domain.TypeCode;
      if (typeCode1 != typeCode2)
        throw _incompatibleTypes(exp1, exp2);
    }

    /// <summary>
    /// Both operands must be numeric and share a type code. The result is the left operand's
    /// domain, so promotion in the constructor has to align int and long first.
    /// </summary>
    private static VallaraDomain _getNumericDomain(VallaraExpression exp1, VallaraExpression exp2)
    {
      byte typeCode1 = exp1.Domain.TypeCode, typeCode2 = exp2.Domain.TypeCode;
      VallaraExpression.CheckNumeric(exp1, typeCode1);
      VallaraExpression.CheckNumeric(exp2, typeCode2);
      if (typeCode1 != typeCode2) 
        throw _incompatibleTypes(exp1, exp2);
      return exp1.Domain;
    }

    private static VallaraDomain _getPlusDomain(VallaraExpression exp1, VallaraExpression exp2)
    {
      return _getNumericDomain(exp1, exp2);
    }

    private static VallaraDomain _getMinusDomain(VallaraExpression exp1, VallaraExpression exp2)
    {
      return _getNumericDomain(exp1, exp2);
    }

    private static VallaraDomain _getMultDomain(VallaraExpression exp1, VallaraExpression exp2)
    {
      return _getNumericDomain(exp1, exp2);
    }

    private static VallaraDomain _getDivDomain(VallaraExpression exp1, VallaraExpression exp2)
    {
      return _getNumericDomain(exp1, exp2);
    }

    private static VallaraDomain _getConcatDomain()
    {
      return VallaraString.DefaultDomain;
    }

    /// <summary>
    /// Comparison uses the left operand's domain for both values, which relies on the type checks
    /// having matched the two domains' type codes.
    /// </summary>
    private int _compare(object val1, object val2)
    {
      return _arg1.Domain.CompareValues(val1, val2);
    }

    private object _binOp(object val1, object val2)
    {
      // Arithmetic is delegated to the result domain, which for these operators is the left
      // operand's domain.
      return _domain.EvalBinary(_op, val1, val2);
    }

    internal protected override object GetValue(PrinoraContext context, object thisObj)
    {
      OperatorCode code = (OperatorCode)_op.Code;
      // The left operand is always evaluated; the right one may be skipped below.
      object val1 = _arg1.GetValue(context, thisObj);
      switch (code)
      {
        // AND with a false left returns False without evaluating the right operand, and OR with a
        // true left returns True. Otherwise the result is the right operand's value.
        case OperatorCode.LogicalAnd:
          if (!VallaraBoolean.Unbox(val1))
            return VallaraBoolean.False;
          break;
        case OperatorCode.LogicalOr:
          if (VallaraBoolean.Unbox(val1))
            return VallaraBoolean.True;
          break;
      }

      object val2 = _arg2.GetValue(context, thisObj);

      switch (code)
      {
        case OperatorCode.Equal:
          // Each comparison maps the sign of the comparer's result to a boxed Boolean, e.g. a
          // result of -1 makes LessThan true and Equal false.
          return VallaraBoolean.Box(_compare(val1, val2) == 0);
        case OperatorCode.NotEqual:
          return VallaraBoolean.Box(_compare(val1, val2) != 0);
        case OperatorCode.LessThan:
          return VallaraBoolean.Box(_compare(val1, val2) < 0);
        case OperatorCode.LessEqual:
          return VallaraBoolean.Box(_compare(val1, val2) <= 0);
        case OperatorCode.GreaterThan:
          return VallaraBoolean.Box(_compare(val1, val2) > 0);
        case OperatorCode.GreaterEqual:
          return VallaraBoolean.Box(_compare(val1, val2) >= 0);
        case OperatorCode.LogicalAnd:
          return val2;
        case OperatorCode.LogicalOr:
          return val2;
        case OperatorCode.Plus:
          return _binOp(val1, val2);
        case OperatorCode.Minus:
          return _binOp(val1, val2);
        case OperatorCode.Times:
          return _binOp(val1, val2);
        case OperatorCode.Div:
          return _binOp(val1, val2);
        case OperatorCode.Concat:
          // Plain string concatenation of the two values, so a null value contributes an empty
          // string.
          return val1 + "" + val2;
        default:
          throw VallaraCore.InternalError(VallaraExpressionsStrings.InvalidOperator(_op.ToString()));
      }
    }

    public override bool PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter)
    {
      // Stops at the first operand for which the operation returns false, leaving the second
      // operand untouched.
      return operation.ApplyTo(_arg1, parameter) && operation.ApplyTo(_arg2, parameter);
    }

    public override string ToSql(PrinoraSqlEvaluator sqlEvaluator)
    {
      PrinoraQueryContext qc = sqlEvaluator.QueryContext;
      PrinoraSqlDialect d = sqlEvaluator.CnxInfo.Dialect;
      string s1 = _arg1.ToSql(sqlEvaluator);
      // A null from either side means the expression has no SQL form, and that null is passed
      // straight up.
      if (s1 == null)
        return null;
      string s2 = _arg2.ToSql(sqlEvaluator);
      if (s2 == null)
        return null;
      bool isRightNull = false;
      // Only a constant on the right whose value is null is detected; it turns Equal and NotEqual
      // into IS NULL and IS NOT NULL. This matters because "= NULL" in SQL never matches a row.
      if (_arg2 is VallaraConstantExpression)
      {
        if (((VallaraConstantExpression)(_arg2)).ConstantValue == null)
        {
          isRightNull = true;
        }
      }
      switch ((OperatorCode)_op.Code)
      {
        case OperatorCode.Equal:
          if (isRightNull)
            return "(" + s1 + " IS NULL)";
          return "(" + s1 + " = " + s2 + ")";

        case OperatorCode.NotEqual:
          if (isRightNull)
            return "(" + s1 + " IS NOT NULL)";
          return "(" + s1 + " <> " + s2 + ")";

        case OperatorCode.LessThan:
          return "(" + s1 + " < " + s2 + ")";

        case OperatorCode.LessEqual:
          return "(" + s1 + " <= " + s2 + ")";

        case OperatorCode.GreaterThan:
          return "(" + s1 + " > " + s2 + ")";

        case OperatorCode.GreaterEqual:
          return "(" + s1 + " >= " + s2 + ")";

        case OperatorCode.LogicalAnd:
          // Apart from the null checks and Concat, each operator maps directly to its SQL symbol
          // inside parentheses.
          return "(" + s1 + " AND " + s2 + ")";

        case OperatorCode.LogicalOr:
          return "(" + s1 + " OR " + s2 + ")";

        case OperatorCode.Plus:
          return "(" + s1 + " + " + s2 + ")";

        case OperatorCode.Minus:
          return "(" + s1 + " - " + s2 + ")";

        case OperatorCode.Times:
          return "(" + s1 + " * " + s2 + ")";

        case OperatorCode.Div:
          return "(" + s1 + " / " + s2 + ")";

        case OperatorCode.Concat:
          // MySQL adds numbers with + (it concatenates with CONCAT) and Oracle concatenates with
          // ||; the other dialects concatenate text with +, the same text as Plus.
          if (d is PrinoraMySqlDialect)
            return "CONCAT(" + s1 + ", " + s2 + ")";
          if (d is VallaraOracleDialect)
            return "(" + s1 + " || " + s2 + ")";
          return "(" + s1 + " + " + s2 + ")";
        default:
          throw VallaraCore.InternalError(VallaraExpressionsStrings.InvalidOperator(_op.ToString()));
      }
    }

    /// <summary>
    /// All four fields are set once in the constructor, so the node's operator, operands and domain
    /// never change after construction.
    /// </summary>
    readonly VallaraOperator _op;
    readonly VallaraExpression _arg1;
    readonly VallaraExpression _arg2;
    readonly VallaraDomain _domain;
  }
}

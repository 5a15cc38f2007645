/*
 * Builds a prefix operation over one operand. At construction it checks that the operator is NOT,
 * "-" or "+" and that the operand's domain suits it; any other operator raises an internal error.
 * Evaluation and SQL translation both rely on that check, so their default branches are reached
 * only by "-". The result domain is boolean for NOT and the operand's own domain otherwise.
 */
using System;
using System.Collections.Generic;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// A prefix operator applied to one operand: NOT on a boolean, "-" or "+" on a number. The
    /// operand is type-checked at construction.
    /// </summary>
    public sealed class VallaraUnaryExpression : VallaraExpression
    {
        private readonly VallaraOperator _op;
        private readonly VallaraExpression _arg;

        public VallaraUnaryExpression(VallaraOperator op, VallaraExpression arg)
        {
            _op = op;
            _arg = arg;
            if (op.Code == VallaraOperator.Not)
                CheckBoolean(arg);
            else if (op.Code == VallaraOperator.Minus || op.Code == VallaraOperator.Plus)
                CheckNumeric(arg, arg.Domain.TypeCode);
            else
                throw VallaraCore.InternalError(VallaraExpressionsStrings.InvalidOperator(op.ToString()));
        }

        public VallaraOperator Operator { get { return _op; } }
        public VallaraExpression Arg { get { return _arg; } }

        internal override IEnumerable<VallaraExpression> GetSubExpressions()
        {
            yield return _arg;
        }

        public override VallaraDomain Domain
        {
            get { return _op.Code == VallaraOperator.Not ? VallaraBoolean.DefaultDomain : _arg.Domain; }
        }

        public override VallaraDomain ThisDomain { get { return _arg.ThisDomain; } }

        /// <summary>Null stays null; "+" gives the value unchanged.</summary>
        protected internal override object GetValue(PrinoraContext context, object thisObj)
        {
            object val = _arg.GetValue(context, thisObj);
            if (val == null)
                return null;
            switch (_op.Code)
            {
                // Relies on the constructor's check that the operand is boolean.
                case VallaraOperator.Not:
                    return VallaraBoolean.Box(!VallaraBoolean.Unbox(val));
                case VallaraOperator.Plus:
                    return val;
                // Only Minus reaches this branch, and the negation itself is left to the operand's
                // domain.
                default:
                    return _arg.Domain.EvalUnary(_op, val);
            }
        }

        public override string Format(bool exact)
        {
            return "(" + _op + " " + _arg.Format(exact) + ")";
        }

        public override string ToSql(PrinoraSqlEvaluator sqlEvaluator)
        {
            string s = _arg.ToSql(sqlEvaluator);
            // Null means the operand has no SQL form, so the whole expression has none either.
            if (s == null)
                return null;
            switch (_op.Code)
            {
                case VallaraOperator.Not:
                    return "(NOT " + s + ")";
                case VallaraOperator.Plus:
                    return s;
                default:
                    // Example: an operand that translates to "a" gives "(- a)" for Minus and "(NOT
                    // a)" for NOT. The parentheses keep the operator bound to its operand inside a
                    // larger SQL expression.
                    return "(- " + s + ")";
            }
        }

        public override bool PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter)
        {
            return operation.ApplyTo(_arg, parameter);
        }
    }
}

/*
 * Holds parallel arrays of case values and blocks, plus an optional default block. The case values
 * are converted to the operand's domain at construction, so evaluation can compare them using that
 * domain's CompareValues. At run time the operand is evaluated once. The cases are then tried in
 * order, and case values are evaluated only until one compares equal.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// "@select operand @case v1 { … } @case v2 { … } @default { … }": runs the block of the
    /// first case equal to the operand (by the operand's domain), else the default block.
    /// </summary>
    public sealed class VallaraSelectStatement : VallaraStatement
    {
        private readonly VallaraExpression _operand;
        private readonly VallaraExpression[] _matches;
        private readonly VallaraExpression[] _statements;
        private readonly VallaraExpression _defaultStatement;

        public VallaraSelectStatement(VallaraExpression operand, VallaraExpression[] matches, VallaraExpression[] statements, VallaraExpression defaultStatement)
        {
            _operand = operand;
            // Each case value is converted to the operand's domain once, here.
            _matches = new VallaraExpression[matches.Length];
            for (int i = 0; i < matches.Length; i++)
                _matches[i] = operand.Domain.MakeAssignableExpression(matches[i]);
            _statements = statements;
            _defaultStatement = defaultStatement;
        }

        internal override IEnumerable<VallaraExpression> GetSubExpressions()
        {
            yield return _operand;
            foreach (VallaraExpression m in _matches)
                yield return m;
            foreach (VallaraExpression s in _statements)
                yield return s;
            if (_defaultStatement != null)
                yield return _defaultStatement;
        }

        protected internal override object GetValue(PrinoraContext context, object thisObj)
        {
            object val = _operand.GetValue(context, thisObj);
            for (int i = 0; i < _matches.Length; i++)
            {
                // Example: an operand of 2 with cases 1, 2, 2 runs the block at index 1. The
                // duplicate third case is never reached, and no case value after the match is
                // evaluated.
                if (_operand.Domain.CompareValues(val, _matches[i].GetValue(context, thisObj)) == 0)
                    return _statements[i].GetValue(context, thisObj);
            }
            // With no default and no match, the statement yields VoidValue and execution continues
            // after it.
            if (_defaultStatement != null)
                return _defaultStatement.GetValue(context, thisObj);
            return VoidValue;
        }

        public override string Format(bool exact)
        {
            StringBuilder sb = new StringBuilder("@select ").Append(_operand.Format(exact));
            for (int i = 0; i < _matches.Length; i++)
                sb.Append(" @case ").Append(_matches[i].Format(exact)).Append(' ').Append(_statements[i].Format(exact));
            if (_defaultStatement != null)
                sb.Append(" @default ").Append(_defaultStatement.Format(exact));
            return sb.ToString();
        }

        /// <summary>Abrupt only when there is a default and every block is.</summary>
        public override bool CheckAbruptCompletion()
        {
            // Without a default, an unmatched operand falls through normally, so the statement
            // cannot be abrupt. With a default, a single block that can complete normally is
            // enough to make the statement non-abrupt.
            if (_defaultStatement == null || !_defaultStatement.CheckAbruptCompletion())
                return false;
            foreach (VallaraExpression s in _statements)
                if (!s.CheckAbruptCompletion())
                    return false;
            return true;
        }

        public override bool PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter)
        {
            // Visits the operand, the case values, the blocks and the default in that order, and
            // stops at the first false result.
            return operation.ApplyTo(_operand, parameter)
                && ArrayPropagate(_matches, operation, parameter)
                && ArrayPropagate(_statements, operation, parameter)
                && (_defaultStatement == null || operation.ApplyTo(_defaultStatement, parameter));
        }
    }
}

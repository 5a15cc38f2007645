/*
 * Chooses at run time between the then-branch and the optional else-branch by a condition whose
 * boolean domain is checked at construction. A non-boolean condition therefore fails when the tree
 * is built, not when it runs. The chosen branch's value is returned unchanged, so a return inside
 * it reaches the enclosing block.
 */
using System;
using System.Collections.Generic;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// "@if cond { … } @elsif … @else { … }": runs the branch the boolean condition selects; the
    /// value is that branch's (VoidValue when no branch runs).
    /// </summary>
    public sealed class VallaraIfStatement : VallaraStatement
    {
        private readonly VallaraExpression _condition;
        private readonly VallaraExpression _statement;
        private readonly VallaraExpression _elseStatement;

        public VallaraIfStatement(VallaraExpression condition, VallaraExpression statement, VallaraExpression elseStatement)
        {
            // Rejects a condition whose domain is not boolean before any field is stored.
            CheckBoolean(condition);
            _condition = condition;
            _statement = statement;
            _elseStatement = elseStatement;
        }

        public VallaraExpression Condition { get { return _condition; } }
        public VallaraExpression Statement { get { return _statement; } }
        public VallaraExpression ElseStatement { get { return _elseStatement; } }

        internal override IEnumerable<VallaraExpression> GetSubExpressions()
        {
            yield return _condition;
            yield return _statement;
            // A missing else branch is left out, so visitors never receive null.
            if (_elseStatement != null)
                yield return _elseStatement;
        }

        /// <summary>A null condition counts as false.</summary>
        protected internal override object GetValue(PrinoraContext context, object thisObj)
        {
            object cond = _condition.GetValue(context, thisObj);
            // Example: a condition that evaluates to null skips the then-branch and runs the
            // else-branch if there is one; otherwise the value is VoidValue.
            if (cond != null && VallaraBoolean.Unbox(cond))
                return _statement.GetValue(context, thisObj);
            if (_elseStatement != null)
                return _elseStatement.GetValue(context, thisObj);
            return VoidValue;
        }

        public override string Format(bool exact)
        {
            return "@if " + _condition.Format(exact) + " " + _statement.Format(exact)
                + (_elseStatement == null ? "" : " @else " + _elseStatement.Format(exact));
        }

        /// <summary>Abrupt only when both branches are.</summary>
        public override bool CheckAbruptCompletion()
        {
            // Without an else branch, a false condition lets execution continue past the
            // statement, so it can never count as abrupt. With one, as in "@if c @throw a @else
            // @throw b", both branches are abrupt and so is the statement.
            return _elseStatement != null && _statement.CheckAbruptCompletion() && _elseStatement.CheckAbruptCompletion();
        }

        public override bool PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter)
        {
            // The else branch is visited only when present, and a false result from any earlier
            // ApplyTo skips the rest.
            return operation.ApplyTo(_condition, parameter)
                && operation.ApplyTo(_statement, parameter)
                && (_elseStatement == null || operation.ApplyTo(_elseStatement, parameter));
        }
    }
}

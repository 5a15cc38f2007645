/*
 * Evaluates its expression and then always throws, so it never returns a value. A value that is an
 * Exception is thrown as it is. Any other value becomes the message of a new VallaraException.
 */
using System;
using Valdera.Kernel.Core;
using System.Collections.Generic;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// "@throw expr;": throws the value when it is an exception, else a VallaraException with
    /// the value as message.
    /// </summary>
    public sealed class VallaraThrowStatement : VallaraStatement
    {
        private readonly VallaraExpression _expression;

        public VallaraThrowStatement(VallaraExpression expression)
        {
            _expression = expression;
        }

        public VallaraExpression Expression { get { return _expression; } }

        internal override IEnumerable<VallaraExpression> GetSubExpressions()
        {
            yield return _expression;
        }

        protected internal override object GetValue(PrinoraContext context, object thisObj)
        {
            object val = _expression.GetValue(context, thisObj);
            Exception ex = val as Exception;
            if (ex != null)
                throw ex;
            // Example: a value of 42 throws a VallaraException whose message is 42's ToString, and
            // a null value gives the message "null".
            throw new VallaraException(val == null ? "null" : val.ToString());
        }

        public override string Format(bool exact)
        {
            return "@throw " + _expression.Format(exact);
        }

        /// <summary>
        /// Always true, which lets a block containing a throw, or an if whose two branches both
        /// throw, count as abrupt.
        /// </summary>
        public override bool CheckAbruptCompletion() { return true; }

        public override bool PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter)
        {
            return operation.ApplyTo(_expression, parameter);
        }
    }
}

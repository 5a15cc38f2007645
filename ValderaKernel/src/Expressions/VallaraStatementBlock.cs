using System;
using System.Collections.Generic;
using System.Text;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// "{ s1; s2; … }": runs the statements in order; the first one whose value is not VoidValue
    /// (a return) ends the block and its value is the block's.
    /// </summary>
    public sealed class VallaraStatementBlock : VallaraStatement
    {
        private readonly VallaraExpression[] _statements;

        public VallaraStatementBlock(VallaraExpression[] statements)
        {
            _statements = statements;
        }

        public VallaraExpression[] Statements { get { return _statements; } }

        internal override IEnumerable<VallaraExpression> GetSubExpressions()
        {
            return _statements;
        }

        protected internal override object GetValue(PrinoraContext context, object thisObj)
        {
            foreach (VallaraExpression stmt in _statements)
            {
                object value = stmt.GetValue(context, thisObj);
                if (value != VoidValue)
                    return value;
            }
            return VoidValue;
        }

        public override string Format(bool exact)
        {
            StringBuilder sb = new StringBuilder("{");
            foreach (VallaraExpression stmt in _statements)
                sb.Append(' ').Append(stmt.Format(exact)).Append(';');
            return sb.Append(" }").ToString();
        }

        /// <summary>True when one of the statements always completes abruptly.</summary>
        public override bool CheckAbruptCompletion()
        {
            foreach (VallaraExpression stmt in _statements)
                if (stmt.CheckAbruptCompletion())
                    return true;
            return false;
        }

        public override bool PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter)
        {
            return ArrayPropagate(_statements, operation, parameter);
        }
    }
}

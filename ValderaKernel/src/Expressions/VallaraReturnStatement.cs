using System.Collections.Generic;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// This object is a "return" statement  (a form of "return"--e.g. expr;, return;, or return expr;)
    /// </summary>
    public sealed class VallaraReturnStatement : VallaraStatement
    {
        private readonly VallaraExpression _expression;

        /// <summary>
        /// Expression may be null; indicates "return;" as oppossed to "return x;"
        /// </summary>
        public VallaraReturnStatement(VallaraDomain domain, VallaraExpression expression)
        {
            // The domain decides how the expression is adapted for assignment; a null expression
            // is passed on as is.
            _expression = domain.MakeAssignableExpression(expression);
        }

        #region Serialization
        public VallaraReturnStatement() { }
        #endregion

        public VallaraExpression Expression
        {
            get { return _expression; }
        }

        internal override IEnumerable<VallaraExpression> GetSubExpressions()
        {
            if (_expression != null)
                yield return _expression;
        }
        
        /// <summary>
        /// A bare "return;" yields null rather than evaluating anything.
        /// </summary>
        protected internal override object GetValue(PrinoraContext context, object thisObj)
        {
            return _expression == null
                    ? null
                    : _expression.GetValue(context, thisObj);
        }

        /// <summary> Returns a formatted version of the statement </summary>
        public override string Format(bool exact)
        {
            return "@return" + (_expression == null ? "" : " " + _expression.Format(exact));
        }
        
        /// <summary>
        /// Always true: a return ends the enclosing block, so statements after it are never
        /// reached.
        /// </summary>
        public override bool CheckAbruptCompletion() { return true; }
        
        public override bool PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter)
        {
            // The operation is applied even when the expression is null, so ApplyTo must accept a
            // null target.
            return operation.ApplyTo(_expression, parameter);
        }
    }
}

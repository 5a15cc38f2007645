/*
 * Evaluates the collection once. For each element it stores the element in the loop variable
 * through SetValue and then evaluates the body, so the variable must be assignable, and after the
 * loop it still holds the last element. The loop's value follows the same VoidValue rule as
 * statement blocks, so a return inside the body leaves both the loop and the enclosing block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// "@foreach x : T @in collection { … }": runs the body once per element, the element in the
    /// variable. A body value other than VoidValue (a return) ends the loop and is passed up.
    /// </summary>
    public sealed class VallaraForeachStatement : VallaraStatement
    {
        private readonly VallaraVariableExpression _variable;
        private readonly VallaraExpression _collection;
        private readonly VallaraExpression _action;

        public VallaraForeachStatement(VallaraVariableExpression variable, VallaraExpression collection, VallaraExpression action)
        {
            _variable = variable;
            _collection = collection;
            _action = action;
        }

        public VallaraVariableExpression Variable { get { return _variable; } }
        public VallaraExpression Collection { get { return _collection; } }
        public VallaraExpression Action { get { return _action; } }

        /// <summary>
        /// The loop variable is not listed here, although PropagateOperation does visit it.
        /// </summary>
        internal override IEnumerable<VallaraExpression> GetSubExpressions()
        {
            yield return _collection;
            yield return _action;
        }

        /// <summary>A null collection runs the body zero times.</summary>
        protected internal override object GetValue(PrinoraContext context, object thisObj)
        {
            // A non-null value that is not enumerable fails this cast with an
            // InvalidCastException.
            IEnumerable elements = (IEnumerable)_collection.GetValue(context, thisObj);
            if (elements == null)
                return VoidValue;
            foreach (object element in elements)
            {
                _variable.SetValue(context, thisObj, element);
                object value = _action.GetValue(context, thisObj);
                if (value != VoidValue)
                    return value;
            }
            return VoidValue;
        }

        public override string Format(bool exact)
        {
            return string.Concat("@foreach ", _variable.Format(exact), " : ", _variable.Domain,
                " @in ", _collection.Format(exact), " ", _action.Format(exact));
        }

        public override bool CheckAbruptCompletion()
        {
            // A body that always completes abruptly could never reach a second element, so this
            // case is reported as an error instead of being returned as an answer.
            if (_action.CheckAbruptCompletion())
                throw new VallaraException("foreach body always terminates at first iteration");
            // This is false even for an ordinary body, because an empty collection runs the body
            // zero times and the statement then completes normally.
            return false;
        }

        public override bool PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter)
        {
            // && stops at the first ApplyTo that returns false, so the later parts are not
            // visited.
            return operation.ApplyTo(_variable, parameter)
                && operation.ApplyTo(_collection, parameter)
                && operation.ApplyTo(_action, parameter);
        }
    }
}

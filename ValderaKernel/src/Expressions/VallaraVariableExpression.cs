/*
 * A named slot in the context's expression stack. Reads and writes go to context.ExpressionContext
 * at the fixed StackOffset, and thisObj is ignored, which is why ThisDomain is null. Whether the
 * slot may be written is fixed at construction but enforced only when SetValue runs. The name is
 * used only by Format and in the error message.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// A script variable: a slot of the evaluation context's stack, at StackOffset within the
    /// current method frame (see VallaraScope).
    /// </summary>
    public sealed class VallaraVariableExpression : VallaraExpression
    {
        private readonly string _name;
        private readonly VallaraDomain _domain;
        private readonly int _stackOffset;
        private readonly bool _isAssignable;

        public VallaraVariableExpression(string name, VallaraDomain domain, int stackOffset, bool isAssignable)
        {
            _name = name;
            _domain = domain;
            _stackOffset = stackOffset;
            _isAssignable = isAssignable;
        }

        public string Name { get { return _name; } }

        public int StackOffset { get { return _stackOffset; } }

        public override VallaraDomain Domain { get { return _domain; } }

        public override VallaraDomain ThisDomain { get { return null; } }

        public override bool IsAssignable { get { return _isAssignable; } }

        protected internal override object GetValue(PrinoraContext context, object thisObj)
        {
            return context.ExpressionContext.GetStackValue(_stackOffset);
        }

        protected internal override void SetValue(PrinoraContext context, object thisObj, object val)
        {
            // A read-only variable still compiles as an expression but fails here at run time,
            // with a VallaraException naming the variable. A foreach loop variable takes this path
            // on every element.
            if (!_isAssignable)
                throw new VallaraException("invalid call to assign: " + _name);
            context.ExpressionContext.SetStackValue(_stackOffset, val);
        }

        public override string Format(bool exact)
        {
            return _name;
        }
    }
}

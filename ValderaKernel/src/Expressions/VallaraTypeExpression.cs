using System;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// A type (domain) named in an expression, as in "VallaraDate.Today" or "int[string]": its
    /// value and TypeConstant are the domain itself.
    /// </summary>
    public sealed class VallaraTypeExpression : VallaraExpression
    {
        private readonly VallaraDomain _type;

        public VallaraTypeExpression(VallaraDomain type)
        {
            _type = type;
        }

        public override VallaraDomain Domain
        {
            get { return VallaraDomain.ForType(_type.GetType()); }
        }

        public override VallaraDomain ThisDomain { get { return null; } }

        public override VallaraDomain TypeConstant { get { return _type; } }

        public override object ConstantValue { get { return _type; } }

        protected internal override object GetValue(PrinoraContext context, object thisObj)
        {
            return _type;
        }

        public override string Format(bool exact)
        {
            return _type.Name;
        }
    }
}

/*
 * Yields the object passed as thisObj to GetValue, unchanged. Both its Domain and its ThisDomain
 * are the domain given at construction, so a unary expression over it, for instance, reports that
 * domain as its ThisDomain.
 */
using System;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// The current object ("this") of an evaluation, of the given domain.
    /// </summary>
    public sealed class VallaraThisExpression : VallaraExpression
    {
        private readonly VallaraDomain _domain;

        public VallaraThisExpression(VallaraDomain domain)
        {
            _domain = domain;
        }

        public override VallaraDomain Domain { get { return _domain; } }

        public override VallaraDomain ThisDomain { get { return _domain; } }

        protected internal override object GetValue(PrinoraContext context, object thisObj)
        {
            return thisObj;
        }

        public override string Format(bool exact)
        {
            return "this";
        }
    }
}

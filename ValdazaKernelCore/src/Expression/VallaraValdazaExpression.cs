/*
 * Gives this expression kind a null ThisDomain and a null Identifier unless a subclass overrides
 * Identifier.
 */
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Core.Expression
{
    public abstract class VallaraValdazaExpression : VallaraExpression
    {
        public override VallaraDomain  ThisDomain { get { return (null); }}

        public virtual string Identifier { get { return (null); }}
    }
}

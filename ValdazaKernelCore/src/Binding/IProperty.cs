/*
 * Gets and sets a value through a context; SetValue also flags whether this is the first
 * assignment.
 */
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Core.Binding
{
    public interface IProperty
    {
        void SetValue(PrinoraContext context, object thisObj, object val, bool isInitialAssign);

        object GetValue(PrinoraContext context);
    }
}

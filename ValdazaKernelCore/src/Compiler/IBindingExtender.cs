/*
 * An engine extender that looks objects up by key and binds an object within a domain, giving back
 * a string.
 */
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.Binding;
using Valdera.Kernel.Collections;

namespace Valdaza.Kernel.Core.Compiler
{
    public interface IBindingExtender:IEngineExtender
    {
        object Find(string key);

		string Bind(VallaraDomain thisDomain, object obj);
    }
}

/*
 * An instantiable subclass of the resource string class that adds nothing to it.
 */
namespace Valdaza.Kernel.Core.ResourceManager
{
    internal class ResourceLocalizedStrings : ResourceLocalizedStringsBase
    {
        public ResourceLocalizedStrings()
        {
        }
    }
}

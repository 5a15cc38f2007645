/*
 * Derived resource-string class that adds nothing to its base and only provides a public
 * constructor.
 */
namespace Valdaza.Kernel.Core.CoreEnums
{
    public class ValdazaEnumStrings : ValdazaEnumStringsBase
    {
        public ValdazaEnumStrings()
        {

        }
    }
}

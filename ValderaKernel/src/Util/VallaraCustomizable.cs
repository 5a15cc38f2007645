/*
 * A customizable linked node that returns properties by name along with a key and a variant key,
 * plus a selector that returns properties and a variant key for a selector parameter.
 */
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Util
{
	public interface VallaraCustomizable : VallaraLinkedNode
	{
		string 					GetProperties(string pName);
		string					VariantKey { get; }
        string                  Key { get; }
	}

	public interface VallaraCustomizableSelector
	{
		string 					GetProperties(string pName, object selectorParam);

		string					GetVariantKey(object selectorParam);
	}
}

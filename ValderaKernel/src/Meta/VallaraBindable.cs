/*
 * A bindable object carries a settable binding key of type object.
 */
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta
{
	public interface VallaraBindable 
	{
		object	BindingKey
		{
			get;
			set;
		}
	}
}

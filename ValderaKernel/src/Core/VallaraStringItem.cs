/*
 * String item that exposes an id, plus a delegate type that returns a string.
 */
namespace Valdera.Kernel.Core
{
	public interface VallaraStringItem
	{
		string Id
		{
			get;
		}
		string ToString();
	}

	public delegate string VallaraStringResourceDelegate();
}

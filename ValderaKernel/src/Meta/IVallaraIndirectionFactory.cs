/*
 * Returns the indirection property, either forward or reversed.
 */
namespace Valdera.Kernel.Meta
{
	public interface IVallaraIndirectionFactory
	{
		VallaraProperty GetIndirectionProperty(bool reverse);
	}	
}

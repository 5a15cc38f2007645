/*
 * Receives a message that describes a file operation.
 */
namespace Valdera.Kernel.IO
{
	public interface VallaraProgressMonitor
	{
		void DoFileOperation(string message);
	}
}

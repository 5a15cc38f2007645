/*
 * A logger that records an event name together with its details.
 */
namespace Valdera.Kernel.Security
{
	public interface	    IVallaraAccessLogger{
		void 		LogAction(string evt, string details);
	}
}

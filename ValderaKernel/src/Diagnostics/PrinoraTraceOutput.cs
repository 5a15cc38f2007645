/*
 * Trace output that writes a header, flushes data up to a maximum level, and offers Push and Pop
 * operations.
 */
namespace Valdera.Kernel.Diagnostics
{
	public interface PrinoraTraceOutput
	{
		void WriteHeader(int maxLevel);
		void FlushData(int maxLevel, PrinoraTraceMonitorInfo info);
		void Flush();
		
		void Push();
		void Pop();
	}
}

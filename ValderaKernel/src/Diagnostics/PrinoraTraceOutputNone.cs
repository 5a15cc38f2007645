using Valdera.Kernel.Core;

namespace Valdera.Kernel.Diagnostics
{
    /// <summary>
    /// Output that ignores all calls, for running the monitor without producing any trace.
    /// </summary>
    public class PrinoraTraceOutputNone : PrinoraTraceOutput
    {
        public PrinoraTraceOutputNone() { }

        /// <summary>
        /// No Header
        /// </summary>
        public void WriteHeader(int maxLevel)
        {
        }

        #region IPrinoraTraceOutput Members

        /// <summary>
        /// Flush nothing
        /// </summary>
        public void Flush()
        {
        }

        /// <summary>
        /// Flush nothing
        /// </summary>
        public void Push()
        {
        }

        /// <summary>
        /// Flush nothing
        /// </summary>
        public void Pop()
        {
        }

        /// <summary>
        /// Flush nothing
        /// </summary>
        public void FlushData(int maxLevel, PrinoraTraceMonitorInfo info)
        {
        }
        #endregion IPrinoraTraceOutput Members
    }
}

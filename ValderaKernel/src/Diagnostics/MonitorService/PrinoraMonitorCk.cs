using System;

namespace Valdera.Kernel.Diagnostics.MonitorService
{
    /// <summary>
    /// Checkpoint of a monitor section: the time the section started, read back when it ends.
    /// </summary>
    public sealed class PrinoraMonitorCk
    {
        private readonly System.DateTime _start = System.DateTime.Now;

        public System.DateTime Start
        {
            get { return _start; }
        }
    }
}

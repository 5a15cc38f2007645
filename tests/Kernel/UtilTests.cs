/*
 * Tests two pieces of process-wide state: the trace monitor, whose flushed sections are caught by
 * a custom output, and the progress-thread registry, whose job statuses are set by id, by name and
 * from a pool thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Threading;
using Xunit;

namespace Backend.Tests.Kernel
{
    public class UtilTests
    {
        private sealed class SectionNames : PrinoraTraceOutput
        {
            public readonly List<string> Names = new List<string>();
            public void WriteHeader(int maxLevel) { }
            /// <summary>
            /// Only FlushData records anything, so Names lists the section names in the order the
            /// monitor flushes them.
            /// </summary>
            public void FlushData(int maxLevel, PrinoraTraceMonitorInfo info) { Names.Add(info.SectionName); }
            public void Flush() { }
            public void Push() { }
            public void Pop() { }
        }

        [Fact]
        public void TraceFlushWritesEveryTopLevelSection()
        {
            // The output and the enable flag are static, so the finally block turns both off again
            // even when a step throws, leaving other tests unaffected.
            SectionNames output = PrinoraTraceMonitor.GetOutputMonitor<SectionNames>();
            PrinoraTraceMonitor.IsEnable = true;
            try
            {
                PrinoraTraceMonitor.EnterSection("Test", "first", null);
                PrinoraTraceMonitor.LeaveSection("Test", null);
                PrinoraTraceMonitor.EnterSection("Test", "second", null);
                PrinoraTraceMonitor.LeaveSection("Test", null);
                PrinoraTraceMonitor.Flush();
            }
            finally
            {
                PrinoraTraceMonitor.IsEnable = false;
                PrinoraTraceMonitor.DisableOutputMonitor<SectionNames>();
            }
            Assert.Equal(new[] { "first", "second" }, output.Names);
        }

        [Fact]
        public void JobStatusStaysWithItsIdWhenStartedAgainFailedOrCanceled()
        {
            // A Guid in the name keeps this job apart from any other job in the shared registry.
            string name = "job-" + Guid.NewGuid();
            long id = VallaraCurrentThread.AllocThreadId();
            Assert.True(VallaraProgressThread.StartWorking(name, id, 0L, true, 0));
            VallaraProgressThread.UpdateProgressStatus(id, VallaraProgressThreadStatus.JobStatusEnum.Completed);
            // Starting the same name and id again after Completed is accepted, and the new
            // progress is then read back by name.
            Assert.True(VallaraProgressThread.StartWorking(name, id, 0L, true, 0));
            VallaraProgressThread.UpdateProgressStatus(id, 0.5);
            Assert.Equal(0.5, VallaraProgressThread.GetProgressStatus(name).Percentage);

            long timedId = VallaraCurrentThread.AllocThreadId();
            VallaraProgressThread.StartWorking("timed-" + timedId, timedId, 0L, true, 1);
            VallaraProgressThread.UpdateProgressStatus(timedId, VallaraProgressThreadStatus.JobStatusEnum.Failed);
            // The wait lets time pass before the status is read by id, and that status must still
            // be Failed.
            Thread.Sleep(20);
            Assert.Equal(VallaraProgressThreadStatus.JobStatusEnum.Failed, VallaraProgressThread.GetProgressStatus(timedId).JobStatus);

            ManualResetEvent ended = new ManualResetEvent(false);
            // Without an id, the update applies to the job of the pool thread running the
            // delegate. The second delegate signals the end, and the test waits up to ten seconds
            // for it before reading the status by task.ThreadId.
            PrinoraPoolTask task = PrinoraThreadPool.Instance.AddAsynchronousTask(
                delegate { VallaraProgressThread.UpdateProgressStatus(VallaraProgressThreadStatus.JobStatusEnum.Canceled); },
                delegate { ended.Set(); }, true);
            Assert.True(ended.WaitOne(10000));
            Assert.Equal(VallaraProgressThreadStatus.JobStatusEnum.Canceled, VallaraProgressThread.GetProgressStatus(task.ThreadId).JobStatus);
        }
    }
}

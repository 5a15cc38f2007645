/*
 * Records one node of a call-trace tree: a section's category, name, arguments and result, how
 * often it ran, its accumulated times and an optional heap reading. Callers wrap each run in
 * StartTimer and StopTimer, and RecordStartMemory before RecordEndMemory, and bump the call count
 * themselves. Nodes link upward through ParentNode and downward through AddChild, and enumerating
 * a node yields its children.
 */
namespace Valdera.Kernel.Diagnostics
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.Remoting.Messaging;

    public class PrinoraTraceMonitorInfo : IEnumerable<PrinoraTraceMonitorInfo> {

        private int _level;
        private PrinoraTraceMonitorInfo _parentNode;
        private List<PrinoraTraceMonitorInfo> _childNodes;

        private string _sectionCategory = "";
        private string _sectionName = "";
        private object _sectionResult = null;
        private object[] _sectionArgs = null;
        private double _ellapseTime = 0;
        private double _cpuTime = 0;
        private double _threadTime = 0;
        /// <summary>
        /// -1 means no memory reading was taken; it stays -1 unless ShowMemory was on at
        /// RecordStartMemory, and Memory then reports -1.
        /// </summary>
        private long _memory = -1;

        private long _nbCall = 0;

        /// <summary>
        /// One timer per node, reused for every run; StopTimer adds its readings to the totals
        /// above.
        /// </summary>
        private VallaraSystemTimer _timer = new VallaraSystemTimer();

        public PrinoraTraceMonitorInfo() {
            _childNodes = new List<PrinoraTraceMonitorInfo>();
        }

        public PrinoraTraceMonitorInfo(int level, String sectionCategory, String sectionName, Object[] sectionArgs) : this() {
            _level = level;
            _sectionCategory = sectionCategory;
            _sectionName = sectionName;
            _sectionArgs = sectionArgs;
        }

        public void RecordStartMemory() {
            // GC.GetTotalMemory(true) forces a collection before measuring, so this reading costs
            // time and is only taken when configured.
            if (PrinoraDiagnosticsConfigContainer.ShowMemory)
                _memory = GC.GetTotalMemory(true);
        }

        public void RecordEndMemory() {
            // With no start reading the -1 marker is kept.
            if (_memory == -1)
                return;

            long newValue = GC.GetTotalMemory(true);
            long l = newValue - _memory;
            _memory = _memory + l;
        }

        public void StartTimer() {
            _timer.StartAll();
        }

        public void StopTimer() {
            _timer.StopAll();
            // Adds rather than assigns, so a node timed over several runs reports the summed time;
            // IncrementCallCount counts those runs separately.
            _ellapseTime += _timer.EllapseTime;
            _cpuTime += _timer.EllapseProcessTime;
            _threadTime += _timer.EllapseThreadTime;
        }

        public double EllapseTime {
            get { return _ellapseTime; }
        }

        public double CpuTime {
            get { return _cpuTime; }
        }

        public double ThreadTime {
            get { return _threadTime; }
        }

        public long Memory {
            get { return _memory; }
        }

        public string SectionCategory {
            get { return _sectionCategory; }
            set { _sectionCategory = value; }
        }

        public string SectionName {
            get { return _sectionName; }
            set { _sectionName = value; }
        }

        public object SectionResult {
            get { return _sectionResult; }
            set { _sectionResult = value; }
        }

        public object[] SectionArgs {
            get { return _sectionArgs; }
            set { _sectionArgs = value; }
        }

        public int Level {
            get { return _level; }
            set { _level = value; }
        }

        public long NbCall {
            get { return _nbCall; }
        }

        public void IncrementCallCount() {
            _nbCall++;
        }

        public PrinoraTraceMonitorInfo ParentNode {
            get { return _parentNode; }
            set { _parentNode = value; }
        }

        /// <summary>
        /// Only appends to the list; the child's ParentNode is not set here, so callers must set it
        /// too.
        /// </summary>
        public void AddChild(PrinoraTraceMonitorInfo traceInfo) {
            _childNodes.Add(traceInfo);
        }

        /// <summary>
        /// Yields only direct children, in insertion order; walking the whole tree needs recursion
        /// over each child.
        /// </summary>
        public IEnumerator<PrinoraTraceMonitorInfo> GetEnumerator() {
            return _childNodes.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return _childNodes.GetEnumerator();
        }
    }
}

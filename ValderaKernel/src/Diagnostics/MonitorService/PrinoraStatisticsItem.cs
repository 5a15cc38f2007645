using System;

namespace Valdera.Kernel.Diagnostics.MonitorService
{
    /// <summary>
    /// One named statistic of a monitor: number of steps, number of items and durations in
    /// milliseconds. Each step is also passed on to the monitor's performance counter.
    /// </summary>
    public sealed class PrinoraStatisticsItem
    {
        private readonly string _displayName;
        private readonly object _sync = new object();
        private long _steps;
        private long _count;
        private double _totalDuration;
        private double _minDuration;
        private double _maxDuration;

        public PrinoraStatisticsItem(string displayName)
        {
            _displayName = displayName;
        }

        public string DisplayName
        {
            get { return _displayName; }
        }

        /// <summary>
        /// The monitor that registered this item; null until registered.
        /// </summary>
        public IPrinoraMonitor Monitor { get; set; }

        /// <summary>
        /// The item this one rolls up under (e.g. "Lock (success)" under "Lock (total)").
        /// </summary>
        public PrinoraStatisticsItem Parent { get; set; }

        public long Steps { get { return _steps; } }
        public long Count { get { return _count; } }
        public double TotalDuration { get { return _totalDuration; } }
        public double MinDuration { get { return _minDuration; } }
        public double MaxDuration { get { return _maxDuration; } }

        public double AverageDuration
        {
            get { return _steps == 0 ? 0 : _totalDuration / _steps; }
        }

        public void AddStep(double durationInMillis)
        {
            AddStep(1, durationInMillis);
        }

        public void AddStep(System.DateTime begin, System.DateTime end)
        {
            AddStep(1, (end - begin).TotalMilliseconds);
        }

        public void AddStep(int count, double durationInMillis)
        {
            lock (_sync)
            {
                if (_steps == 0 || durationInMillis < _minDuration) _minDuration = durationInMillis;
                if (_steps == 0 || durationInMillis > _maxDuration) _maxDuration = durationInMillis;
                _steps++;
                _count += count;
                _totalDuration += durationInMillis;
            }
            if (Monitor != null)
                VallaraCachePerfMonitor.UpdateCounterFromStatisticsItem(this, count, durationInMillis);
        }

        public void Reset()
        {
            lock (_sync)
            {
                _steps = 0;
                _count = 0;
                _totalDuration = 0;
                _minDuration = 0;
                _maxDuration = 0;
            }
        }

        /// <summary>
        /// Divides the totals by the number of samples; a zero count leaves them as they are.
        /// </summary>
        public void Average(int numberOfSample)
        {
            if (numberOfSample <= 0) return;
            lock (_sync)
            {
                _steps /= numberOfSample;
                _count /= numberOfSample;
                _totalDuration /= numberOfSample;
            }
        }
    }
}

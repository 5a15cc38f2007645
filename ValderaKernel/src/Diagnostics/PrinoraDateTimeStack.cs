/*
 * Records UTC timestamps to time successive steps. The constructor stores the start, and each
 * AddStep appends another timestamp; step n is the interval from timestamp n to timestamp n+1. For
 * example, timestamps at 0, 40 and 100 ms give StepsCount 2, this[0] = 40, this[1] = 60,
 * LastStepDurationInMillis = 60 and WholeDurationInMillis = 100.
 */
using System;
using System.Collections.Generic;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;

namespace Valdera.Kernel.Diagnostics
{
    public sealed class PrinoraDateTimeStack
    {
        private List<System.DateTime> _dateTimes = new List<System.DateTime>();

        public PrinoraDateTimeStack()
        {
            AddStep();
        }

        public void AddStep()
        {
            _dateTimes.Add(System.DateTime.UtcNow);
        }

        public double LastStepDurationInMillis
        {
            get
            {
                // With no AddStep after construction, StepsCount is 0, so index -1 fails the
                // assertion in GetStepDuration.
                return GetStepDuration(StepsCount - 1);
            }
        }

        public double WholeDurationInMillis
        {
            get
            {
                VallaraCore.Assert(_dateTimes.Count > 0);
                // Index StepsCount is the last timestamp, so this measures from the start to the
                // latest step.
                return _getDurationInMillis(StepsCount, 0);
            }
        }

        public int StepsCount
        {
            get
            {
                // One less than the number of timestamps, because the initial timestamp starts a
                // step but ends none.
                return _dateTimes.Count - 1;
            }
        }

        public double this[int stepNumber]
        {
            get
            {
                return GetStepDuration(stepNumber);
            }
        }

        public double GetStepDuration(int stepNumber)
        {
            int count = _dateTimes.Count;
            VallaraCore.Assert(count > 0);
            VallaraCore.Assert(stepNumber >= 0);
            VallaraCore.Assert(stepNumber < StepsCount);
            return _getDurationInMillis(stepNumber + 1, stepNumber);
        }

        private double _getDurationInMillis(int fromIdx, int toIdx)
        {
            // The later index is passed first, so durations are positive.
            return (_dateTimes[fromIdx]-_dateTimes[toIdx]).TotalMilliseconds;
        }

        public System.DateTime StartTime
        {
            get
            {
                return _dateTimes[0];
            }
        }
    }
}

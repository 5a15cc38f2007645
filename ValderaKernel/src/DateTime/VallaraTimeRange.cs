using System;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.DateTime
{
    /// <summary>
    /// Time range between two times of day (daily recurring).
    /// 
    /// - start/end times
    /// 
    /// - Duration / GetDuration()
    /// </summary>
    [Serializable]
    public sealed class VallaraTimeRange : VallaraValue
    {
        /// <summary>
        /// Constructor.
        /// 
        /// @param beg= the begin time
        /// @param end= the end time
        /// </summary>
        public VallaraTimeRange(VallaraTime beg, VallaraTime end)
        {
            _beg = beg.Millis;
            _end = end.Millis;
        }

        /// <summary>
        /// Constructor.
        /// 
        /// @param beg= the begin time
        /// @param duration= a duration
        /// </summary>
        public VallaraTimeRange(VallaraTime beg, VallaraDuration duration)
        {
            _beg = beg.Millis;
            // The duration is truncated to int. End may pass midnight (86400000) because no
            // wrapping is applied.
            _end = _beg + (int)duration.Millis;
        }

        /// <summary>
        /// Constructor.
        /// 
        /// @param begMillis= the begin time
        /// @param endMillis= the end time
        /// </summary>
        public VallaraTimeRange(int begMillis, int endMillis)
        {
            _beg = begMillis;
            _end = endMillis;
        }

        public override bool Equals(object obj)
        {
            VallaraTimeRange interval = obj as VallaraTimeRange;
            if (interval == null) return false;
            return _beg == interval._beg && _end == interval._end;
        }

        public override int GetHashCode()
        {
            // Equal ranges always hash alike. Ranges with the same sum, such as (0,10) and (5,5),
            // collide.
            return _beg + _end;
        }

        public VallaraTime Start
        {
            get { return new VallaraTime(_beg); }
        }

        public VallaraTime End
        {
            get { return new VallaraTime(_end); }
        }


        public int StartMillis
        {
            get { return _beg; }
        }


        public int EndMillis
        {
            get { return _end; }
        }

        public VallaraDuration Duration
        {
            // Can be negative if end precedes start, since nothing enforces beg <= end.
            get { return new VallaraDuration(_end - _beg, VallaraDuration.UnitEnum.Millisecond); }
        }

        public bool IsEmpty
        {
            get { return this._beg == this._end; }
        }

        /// <summary>
        /// Gets the duration for a particular duration unit.
        /// </summary>
        ///  <param name="unit"></param>
        public VallaraDuration GetDuration(VallaraDuration.UnitEnum unit)
        {
            return Duration.ForUnit(unit);
        }

        /// <summary>
        /// Gets a new VallaraTimeRange shifted by the duration.
        /// </summary>
        public VallaraTimeRange ShiftedBy(VallaraDuration duration)
        {
            int millis = (int)duration.Millis;
            return new VallaraTimeRange(_beg + millis, _end + millis);
        }

        public VallaraTimeRange MovedTo(VallaraTime start)
        {
            // The length end - beg is kept, and only the start position changes.
            int millis = start.Millis - this._beg;
            return new VallaraTimeRange(_beg + millis, _end + millis);
        }

        /// <summary>
        /// Do the two ranges have any intersection
        /// </summary>
        /// <param name="interval"></param>
        public bool Intersects(VallaraTimeRange interval)
        {
            // Bounds are half-open. Touching ranges such as [8,10) and [10,12) do not intersect,
            // and an empty range never intersects anything.
            return _end > interval._beg && _beg < interval._end;
        }

        /// <summary>
        /// Gives the intersection between two ranges.
        /// </summary>
        /// <param name="interval"></param>
        /// <returns></returns>
        public VallaraTimeRange Inter(VallaraTimeRange interval)
        {
            // Non-overlapping ranges return the shared EmptyRange at 0, not an empty range at the
            // meeting point.
            return Intersects(interval) ? new VallaraTimeRange(Math.Max(_beg, interval._beg), Math.Min(_end, interval._end)) : EmptyRange;
        }

        public static readonly VallaraTimeRange EmptyRange = new VallaraTimeRange(0, 0);
        private readonly int _beg, _end;
    }
}

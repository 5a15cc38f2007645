using System;

using Valdera.Kernel.Core;

namespace Valdera.Kernel.DateTime {
  // A time range between two timestamps (from beg to end).

  /// <summary>
  /// Represents an immutable range bounded by two timestamps.
  /// </summary>
  [Serializable]
  public sealed class VallaraTimestampRange : VallaraValue {

    /// <summary>
    /// Both arguments must be non-null. The order is not checked, so end may precede beg.
    /// </summary>
    public VallaraTimestampRange(VallaraTimestamp beg, VallaraTimestamp end) {
      _beg = beg.Millis;
      _end = end.Millis;
    }

    /// <summary>
    /// Constructs a VallaraTimestampRange from a start timestamp and a duration.
    /// </summary>
    public VallaraTimestampRange(VallaraTimestamp beg, VallaraDuration duration) {
      _beg = beg.Millis;
      _end = _beg + duration.Millis;
    }

    public VallaraTimestampRange(long begMillis, long endMillis) {
      _beg = begMillis;
      _end = endMillis;
    }

    // overrides

    public override bool Equals(object obj) {
      VallaraTimestampRange d = obj as VallaraTimestampRange;
      if (d == null) return false;
      return _beg == d._beg && _end == d._end;
    }

    /// <summary>
    /// The sum is truncated to int. Ranges with the same sum collide, for example (0,10) and (5,5).
    /// </summary>
    public override int GetHashCode() { return (int) (_beg + _end); }

    /// <summary>
    /// Returns the start of this range.
    /// </summary>
    public VallaraTimestamp Start { get { return new VallaraTimestamp(_beg); } }

    /// <summary>
    /// Returns the (exclusive) end of this range.
    /// </summary>
    public VallaraTimestamp End { get { return new VallaraTimestamp(_end); } }

    public long StartMillis { get { return _beg; } }
    public long EndMillis { get { return _end; } }

    /// <summary>
    /// Returns the duration of this range.
    /// </summary>
    public VallaraDuration Duration {
      // Negative when the end precedes the start.
      get { return new VallaraDuration(_end - _beg, VallaraDuration.UnitEnum.Millisecond); }
    }

    /// <summary>
    /// Determines whether this object represents an empty range. A range is empty if its beginning
    /// equals the end of the range.
    /// </summary>
    public bool IsEmpty { get { return _beg == _end; } }

    /// <summary>
    /// Performs the same function as <see cref="Duration"/>, but the result is expressed in the
    /// specified unit.
    /// </summary>
    public VallaraDuration GetDuration(VallaraDuration.UnitEnum unit) { return Duration.ForUnit(unit); }

    /// <summary>
    /// Returns a new range by shifting the start and end of this range by the specified duration.
    /// </summary>
    public VallaraTimestampRange ShiftedBy(VallaraDuration duration) {
      long delta = duration.Millis;
      return new VallaraTimestampRange(_beg + delta, _end + delta);
    }

    /// <summary>
    /// Returns a new range by moving the start of this range to the specified timestamp. The end
    /// of the new range will be shifted such that the new range has the same duration as this
    /// range.
    /// </summary>
    public VallaraTimestampRange MovedTo(VallaraTimestamp start) {
      // The new start equals start.Millis, and the length is kept.
      long delta = start.Millis - _beg;
      return new VallaraTimestampRange(_beg + delta, _end + delta);
    }

    /// <summary>
    /// Determines whether this range intersects the specified range.
    /// </summary>
    public bool Intersects(VallaraTimestampRange interval) {
      // Strict comparisons, so [0,10) and [10,20) do not intersect. An empty range strictly inside
      // another does, for example [5,5) with [0,10).
      return _end > interval._beg && _beg < interval._end;
    }

    /// <summary>
    /// Returns an VallaraTimestampRange that is the intersection of this range with the specified
    /// range. If the ranges do not intersect, the returned range is the <see cref="EmptyRange"/>.
    /// </summary>
    public VallaraTimestampRange Inter(VallaraTimestampRange interval) {
      if (Intersects(interval))
        return new VallaraTimestampRange(Math.Max(_beg, interval._beg),
                                     Math.Min(_end, interval._end));
      // Always the shared [0,0) range. An empty intersection such as [5,5) is not Equal to it, so
      // test IsEmpty instead.
      return EmptyRange;
    }

    // members

    /// <summary>
    /// Represents an empty VallaraTimestampRange.
    /// </summary>
    public static readonly VallaraTimestampRange EmptyRange = new VallaraTimestampRange(0L, 0L);

    // data members: end exclusive

    private readonly long _beg;
    private readonly long _end;
  }
}

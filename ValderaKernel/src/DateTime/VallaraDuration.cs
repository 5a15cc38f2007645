/*
 * Holds an immutable amount of time as a count in one of eight units, from years down to
 * milliseconds, and turns every value into milliseconds through a per-unit factor in which months
 * are 31 days and years 365. Ordering, the min/max helpers, the comparison operators and the
 * TimeSpan conversions all work on that millisecond total. Equals and GetHashCode also look at the
 * unit, so 60 minutes and 1 hour compare as equal but are not Equals. ToString writes calendar
 * units as they are given and breaks other units down into parts. The nested Domain stores
 * durations in a long SQL column through the dialect, parses text such as "1h+30m" or "1 h 30 m"
 * into milliseconds, and converts a DateTime to its time of day.
 */
using System;
using System.Data;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.DateTime
{
    /// <summary>
    /// Duration, a difference in time, stored as epoch millis felt and exchanged as String. 
    /// NOTA: A VallaraDuration has an intrinsic unit, but durations can be compared even if their respective unit are different.
    ///       The equals() method takes the unit into account.
    /// </summary>
    [Serializable]
    public sealed class VallaraDuration : VallaraValue, IComparable, VallaraScriptable
    {
        /// <summary>
        /// Keeps the count in the given unit without normalizing it, and accepts negative counts;
        /// the millisecond total is only computed when Millis is read.
        /// </summary>
        public VallaraDuration(long val, UnitEnum unit)
        {
            _value = val;
            _unit = unit;
        }

        /// <summary>
        /// Value (in the context of the <code>Duration</code> unit).
        /// </summary>
        public long Value
        {
            get { return _value; }
        }

        /// <summary>
        /// Context unit (else its intrinsic one).
        /// </summary>
        public UnitEnum Unit
        {
            get { return _unit; }
        }

        /// <summary>
        /// Equals a Duration.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Unlike CompareTo, the unit matters here: 60 Minute and 1 Hour both have 3,600,000
            // millis and compare as 0, yet Equals returns false. Null or any other type gives
            // false.
            VallaraDuration dur = obj as VallaraDuration;
            if (dur == null) return false;
            else return _value == dur._value && _unit == dur._unit;
        }

        /// <summary>
        /// Computes a Duration hashcode.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return (int)(_value + _unit.I);
        }

        /// <summary>
        /// Gives the name of a unit for this duration.
        /// </summary>
        /// <param name="unit">= unit</param>
        /// <param name="plural">= flag plural</param>
        /// <returns>name</returns>
        public static string DurationUnitName(UnitEnum unit, bool plural)
        {
            // Only Year through Day use the plural flag; Hour, Minute, Second and Millisecond
            // return one string whatever plural is, and any other unit throws an internal error.
            if (unit == UnitEnum.Year) return plural ? VallaraDateTimeStringsBase.Years : VallaraDateTimeStringsBase.Year;
            if (unit == UnitEnum.Month) return plural ? VallaraDateTimeStringsBase.Months : VallaraDateTimeStringsBase.Month;
            if (unit == UnitEnum.Week) return plural ? VallaraDateTimeStringsBase.Weeks : VallaraDateTimeStringsBase.Week;
            if (unit == UnitEnum.Day) return plural ? VallaraDateTimeStringsBase.Days : VallaraDateTimeStringsBase.Day;
            if (unit == UnitEnum.Hour) return VallaraDateTimeStringsBase.UnitHour;
            if (unit == UnitEnum.Minute) return VallaraDateTimeStringsBase.UnitMinute;
            if (unit == UnitEnum.Second) return VallaraDateTimeStringsBase.UnitSecond;
            if (unit == UnitEnum.Millisecond) return VallaraDateTimeStringsBase.UnitMillisecond;
            throw VallaraCore.InternalError("Invalid unit: " + unit);
        }

        /// <summary>
        /// String representation.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Units numbered up to Day (Year, Month, Week, Day) and any zero count print as the
            // stored count with its unit name, so 3 Day gives "3" and the plural day name; every
            // other unit is broken down from the absolute millisecond total.
            if (_unit.I <= UnitEnum.Day.I || _value == 0)
            {
                return _value + " " + DurationUnitName(_unit, _value != 1);
            }
            else
            {
                // Takes off the largest units first, using the same 365-day year and 31-day month
                // as Millis, so each later quotient only sees what is left. For 90 minutes
                // (5,400,000 ms), everything down to days is 0, hours is 1, minutes 30, and the
                // rest 0.
                long remainder = Math.Abs(Millis);
                long years = remainder / MillisPerYear;
                remainder -= years * MillisPerYear;
                long months = remainder / MillisPerMonth;
                remainder -= months * MillisPerMonth;
                long weeks = (remainder / MillisPerWeek) % 52;
                remainder -= weeks * MillisPerWeek;
                long days = (remainder / MillisPerDay) % 7;
                remainder -= days * MillisPerDay;
                long hours = (remainder) / MillisPerHour % 24;
                remainder -= hours * MillisPerHour;
                long min = (remainder) / MillisPerMinute % 60;
                remainder -= min * MillisPerMinute;
                long sec = (remainder) / MillisPerSecond % 60;
                remainder -= sec * MillisPerSecond;
                long millis = remainder % MillisPerSecond;
                string res = "";
                // Years, months, weeks and days appear only when non-zero, but an hour, minute or
                // second part is also written as 0 when a larger part was written and a smaller
                // non-zero part follows: 3,605,000 ms gives 1 hour, 0 minutes, 5 seconds, while
                // 120 hours gives only the 5 days.
                if (years > 0) res += " " + years + " " + DurationUnitName(UnitEnum.Year, years != 1);
                if (months > 0) res += " " + months + " " + DurationUnitName(UnitEnum.Month, months != 1);
                if (weeks > 0) res += " " + weeks + " " + DurationUnitName(UnitEnum.Week, weeks != 1);
                if (days > 0) res += " " + days + " " + DurationUnitName(UnitEnum.Day, days != 1);
                if (days + hours > 0 && hours + min + sec > 0) res += " " + hours + " " + DurationUnitName(UnitEnum.Hour, hours != 1);
                if (days + hours + min > 0 && min + sec > 0) res += " " + min + " " + DurationUnitName(UnitEnum.Minute, min != 1);
                if (days + hours + min + sec > 0 && sec + (millis) > 0) res += " " + sec + " " + DurationUnitName(UnitEnum.Second, sec != 1);
                if (millis > 0) res += " " + millis + " " + DurationUnitName(UnitEnum.Millisecond, millis != 1);
                // Each part was appended with a leading space, which Trim removes from the first
                // one; a negative total gets a single minus sign in front of the whole text.
                return (Millis < 0 ? "-" : "") + res.Trim();
            }
        }

        /// <summary>
        /// Comparison for sort order.
        /// </summary>
        /// <param name="obj"></param>
        public int CompareTo(object obj)
        {
            // Compares millisecond totals, so units never affect the order; null or a non-duration
            // sorts before this one.
            VallaraDuration dur = obj as VallaraDuration;
            if (dur == null) return 1;

            long millis = Millis;
            long durMillis = dur.Millis;

            if (millis < durMillis) return -1;
            else if (millis > durMillis) return 1;
            else return 0;
        }

        /// <summary>
        ///  Get duration no less than another one.
        /// </summary>
        /// <param name="dur"></param>
        /// <returns></returns>
        public VallaraDuration NoLessThan(VallaraDuration dur)
        {
            // Acts as a maximum by millisecond total and returns this on a tie, even when the
            // units differ; a null argument throws NullReferenceException.
            return this.Millis < dur.Millis ? dur : this;
        }

        /// <summary>
        ///  Get duration no more than another one.
        /// </summary>
        /// <param name="dur"></param>
        /// <returns></returns>
        public VallaraDuration NoMoreThan(VallaraDuration dur)
        {
            // Minimum counterpart of NoLessThan, which also keeps this on a tie.
            return this.Millis > dur.Millis ? dur : this;
        }

        #region C# Operators

        /// <summary>
        /// Each comparison operator calls CompareTo on the left operand, so a null left operand
        /// throws NullReferenceException, while a null right operand counts as smaller.
        /// </summary>
        public static bool operator <= (VallaraDuration v1, VallaraDuration v2)
        {
            return v1.CompareTo(v2) <= 0;
        }

        public static bool operator >= (VallaraDuration v1, VallaraDuration v2)
        {
            return v1.CompareTo(v2) >= 0;
        }

        public static bool operator < (VallaraDuration v1, VallaraDuration v2)
        {
            return v1.CompareTo(v2) < 0;
        }

        public static bool operator > (VallaraDuration v1, VallaraDuration v2)
        {
            return v1.CompareTo(v2) > 0;
        }

        public static explicit operator TimeSpan? (VallaraDuration dur)
        {
            return dur == null ? default(TimeSpan?) : dur.ToTimeSpan();
        }

        public static explicit operator VallaraDuration(TimeSpan? ts)
        {
            // TotalMilliseconds is cast to long, which drops any sub-millisecond fraction, and the
            // result is always in Millisecond unit, so a 1.5-hour TimeSpan prints as 1 hour and 30
            // minutes rather than as a raw count.
            return !ts.HasValue ? null : new VallaraDuration((long)ts.Value.TotalMilliseconds, UnitEnum.Millisecond);
        }

        #endregion

        #region Stuff

        /// <summary>
        /// Gives the unit factor in millisecond
        /// </summary>
        /// <param name="unit">= unit</param>
        /// <returns>factor</returns>
        private static long _unitFactor(UnitEnum unit)
        {
            // Months count as 31 days and years as 365, fixed lengths that Millis, ForUnit,
            // ToString and ParseValue all share.
            if (unit == UnitEnum.Year) return MillisPerYear;
            if (unit == UnitEnum.Month) return MillisPerMonth;
            if (unit == UnitEnum.Week) return MillisPerWeek;
            if (unit == UnitEnum.Day) return MillisPerDay;
            if (unit == UnitEnum.Hour) return MillisPerHour;
            if (unit == UnitEnum.Minute) return MillisPerMinute;
            if (unit == UnitEnum.Second) return MillisPerSecond;
            if (unit == UnitEnum.Millisecond) return 1;
            throw VallaraCore.InternalError("Invalid unit: " + unit);
        }

        /// <summary>
        /// Returns the value in milliseconds.
        ///
        /// @return millis
        /// </summary>
        public long Millis
        {
            // All ordering and conversion goes through this product; for example, 2 Week is 2 ×
            // 604,800,000 = 1,209,600,000 ms.
            get { return _value * _unitFactor(_unit); }
        }

        /// <summary>
        /// Returns the duration as a TimeSpan.
        /// </summary>
        /// <returns></returns>
        public TimeSpan ToTimeSpan()
        {
            // A TimeSpan tick is 100 nanoseconds, so one millisecond is 10,000 ticks.
            return new TimeSpan(Millis * 10000);
        }

        public static VallaraDuration FromNullableTimeSpan(TimeSpan? timeSpan)
        {
            // Goes through the explicit operator, so null stays null and any other value becomes a
            // Millisecond-unit duration.
            return (VallaraDuration)timeSpan;
        }

        public static TimeSpan? ToNullableTimeSpan(VallaraDuration duration)
        {
            return (TimeSpan?)duration;
        }

        /// <summary>
        /// Returns a Duration for the same value, but for a different unit.
        ///
        /// @param unit = unit
        /// Return a duration
        /// </summary>
        public VallaraDuration ForUnit(UnitEnum unit)
        {
            // Returning this works because instances never change. Otherwise the count goes
            // through milliseconds with integer division, which truncates: 90 Minute for Hour is
            // 5,400,000 / 3,600,000 = 1 Hour, and the 30 minutes are lost.
            if (_unit == unit) return this;
            else return new VallaraDuration(_value * _unitFactor(_unit) / _unitFactor(unit), unit);
        }

        /// <summary>
        /// Gets a new VallaraDuration without keeping milliseconds.
        /// </summary>
        /// <returns></returns>
        public VallaraDuration WithoutMilliseconds()
        {
            // Integer division truncates toward zero, so 1,500 ms becomes 1 Second and -1,500 ms
            // becomes -1 Second.
            return new VallaraDuration(this.Millis / MillisPerSecond, UnitEnum.Second);
        }

        #endregion

        #region Manifest constants

        /// <summary>
        /// Static readonly fields are set in textual order, so each of these must stay below the
        /// one it multiplies; moving MillisPerMinute under MillisPerHour would make the hour factor
        /// 0. MillisPerSecond is a const, so its position does not matter.
        /// </summary>
        public static readonly long MillisPerMinute = 60000;
        public static readonly long MillisPerHour = 60 * MillisPerMinute;
        public static readonly long MillisPerDay = 24 * MillisPerHour;
        public static readonly long MillisPerWeek = 7 * MillisPerDay;
        public static readonly long MillisPerMonth = 31 * MillisPerDay;
        public static readonly long MillisPerYear = 365 * MillisPerDay;
        public const long MillisPerSecond = 1000;
        public const int SecondsPerDay = 86400;

        #endregion

        #region UnitEnum

        /// <summary>Duration unit.</summary>
        [Serializable]
        public sealed class UnitEnum : VallaraEnum
        {
            /// <summary>
            /// The private constructor limits units to the eight instances below, numbered from 1
            /// for Year to 8 for Millisecond; the comparison with Day in ToString depends on that
            /// largest-first numbering.
            /// </summary>
            private UnitEnum(int i) : base(i) { }

            /// <summary>A year.</summary>
            public static readonly UnitEnum Year = new UnitEnum(1);

            /// <summary>A month.</summary>
            public static readonly UnitEnum Month = new UnitEnum(2);
            
            /// <summary>A week.</summary>
            public static readonly UnitEnum Week = new UnitEnum(3);
            
            /// <summary>A day.</summary>
            public static readonly UnitEnum Day = new UnitEnum(4);
            
            /// <summary>An hour.</summary>
            public static readonly UnitEnum Hour = new UnitEnum(5);
            
            /// <summary>A minute.</summary>
            public static readonly UnitEnum Minute = new UnitEnum(6);
            
            /// <summary>A second.</summary>
            public static readonly UnitEnum Second = new UnitEnum(7);
            
            /// <summary>A millisecond.</summary>
            public static readonly UnitEnum Millisecond = new UnitEnum(8);

            public static readonly VallaraEnum.Domain DefaultDomain = new VallaraEnum.Domain(typeof(UnitEnum), true);
        }

        #endregion
        #region Domain

        /// <summary>Domain</summary>
        [Serializable]
        public sealed class Domain : VallaraGenericDomain<VallaraDuration>
        {
            /// <summary>
            /// 14 is passed to the base domain as its identifier and must not clash with other
            /// domains, such as VallaraTime's 12.
            /// </summary>
            internal Domain() : base(14, typeof(VallaraDuration), typeof(VallaraDuration).FullName, true) { }

            /// <summary>
            /// The parameters are objects, so == here compares references: the same instance or two
            /// nulls give 0, a null sorts first, and otherwise the millisecond comparison decides.
            /// </summary>
            public override int CompareValues(object val1, object val2) // needed because of C# operator overloading
            {
                if (val1 == val2) return 0;
                if (val1 == null) return -1;
                if (val2 == null) return 1;
                return ((VallaraDuration)val1).CompareTo((VallaraDuration)val2);
            }

            public override string GetSqlTypeString(PrinoraSqlDialect dialect)
            {
                // Durations use the dialect's long column type; how the value is encoded is left
                // to the dialect's Get, Format and Put methods.
                return dialect.LongTypeString;
            }

            public override object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
            {
                // Null is only checked for a nullable domain; otherwise the dialect reads the
                // column directly.
                return (IsNullable && rs.IsNull(colIndex)) ? null : dialect.GetDuration(rs, colIndex);
            }

            public override string FormatSqlValue(PrinoraSqlDialect dialect, object val)
            {
                // The NULL literal is only written for a nullable domain; otherwise even a null
                // value is passed to the dialect.
                return (IsNullable && val == null) ? "NULL" : dialect.FormatDuration((VallaraDuration)val);
            }

            internal override void PutSqlValue(PrinoraSqlDialect dialect, object val, IDbDataParameter parameter)
            {
                dialect.PutDuration((VallaraDuration)val, parameter);
            }

            public override void FillDbParameter(PrinoraSqlDialect dialect, IDbDataParameter parameter)
            {
                dialect.FillDurationParameter(parameter);
            }

            public override object ParseValue(string s)
            {
                long val = 0;
                int idx = 0;
                char[] separators = { ' ' };
                char[] separators2 = { '+' };
                string[] tok = s.Split(separators);
                string[] tok2 = s.Split(separators2);
                // The split that yields more tokens wins: "1h+30m" gives two tokens on '+' but one
                // on spaces, so the plus form is used, and a leading '+' leaves an empty first
                // token that idx skips.
                if (tok2.Length > tok.Length)
                {
                    tok = tok2;
                    if (tok[0] == "") idx = 1;
                }
                else
                {
                    // Space-separated input comes in number/unit pairs or compact tokens, so an odd
                    // token count is rejected when its last token is a bare number.
                    if (tok.Length % 2 != 0 && _parseSepPos(tok[tok.Length - 1]) == tok[tok.Length - 1].Length) throw VallaraCore.InternalError("parse error : missing units ? " + s);
                }

                // Each step first tries a spaced pair such as "30" then "m" and moves on by two.
                // If the number does not parse or no next token exists, the token is split at its
                // first non-digit instead, so "30m" gives 30 and "m". A signed compact token such
                // as "-5h" has no leading digits and throws FormatException.
                while (idx < tok.Length)
                {
                    long l;
                    string unit;
                    try
                    {
                        l = Int64.Parse(tok[idx]);
                        unit = tok[idx + 1];
                        idx += 2;
                    }
                    catch (Exception)
                    {
                        int pos = _parseSepPos(tok[idx]);
                        l = Int64.Parse(tok[idx].Substring(0, pos));
                        unit = tok[idx].Substring(pos);
                        idx++;
                    }

                    // The year test is a separate if, so a year token is also run through the
                    // chain below. A unit that matches none of the prefixes adds nothing. Trace:
                    // "1h+30m" adds 3,600,000 and then 30 × 60,000, for 5,400,000 ms.
                    if (unit.StartsWith("years") || unit.StartsWith("y", StringComparison.InvariantCultureIgnoreCase) ||
                        unit.StartsWith(DurationUnitName(UnitEnum.Year, false))) val += MillisPerYear * l;
                    // "M" is case-sensitive for months, while a lowercase "m" falls through to
                    // minutes. A month token ends the chain, so "months" adds no minutes.
                    if (unit.StartsWith("months") || unit.StartsWith("M") ||
                        unit.StartsWith(DurationUnitName(UnitEnum.Month, false))) val += MillisPerMonth * l;
                    else if (unit.StartsWith("weeks") || unit.StartsWith("w", StringComparison.InvariantCultureIgnoreCase) ||
                        unit.StartsWith(DurationUnitName(UnitEnum.Week, false))) val += MillisPerWeek * l;
                    else if (unit.StartsWith("day") || unit.StartsWith("d", StringComparison.InvariantCultureIgnoreCase) ||
                             unit.StartsWith(DurationUnitName(UnitEnum.Day, false))) val += MillisPerDay * l;
                    else if (unit.StartsWith("hour") || unit.StartsWith("h", StringComparison.InvariantCultureIgnoreCase) ||
                             unit.StartsWith(DurationUnitName(UnitEnum.Hour, false))) val += MillisPerHour * l;
                    else if (unit.StartsWith("minute") || unit.StartsWith("m") ||
                             unit.StartsWith(DurationUnitName(UnitEnum.Minute, false))) val += MillisPerMinute * l;
                    else if (unit.StartsWith("seconds") || unit.StartsWith("s", StringComparison.InvariantCultureIgnoreCase) ||
                             unit.StartsWith(DurationUnitName(UnitEnum.Second, false))) val += VallaraDuration.MillisPerSecond * l;
                    else if (unit.StartsWith("milliseconds") ||
                             unit.StartsWith("z") || unit.StartsWith(DurationUnitName(UnitEnum.Millisecond, false))) val += l;
                }
                // The result is always in Millisecond unit, whatever units the text used.
                return new VallaraDuration(val, UnitEnum.Millisecond);
            }

            /// <summary>
            /// Detect the midle of unit or hour / minute / second format
            /// </summary>
            /// <param name="st"></param>
            /// <returns></returns>
            private int _parseSepPos(string st)
            {
                // Counts leading ASCII digits. A result equal to the length means the token is all
                // digits, which is also true of an empty token, so spaced input with a trailing
                // space is rejected as missing units.
                int i = 0;
                while (i < st.Length && (st[i] >= '0' && st[i] <= '9')) i++;
                return i;
            }

            public override object ConvertValue(object val)
            {
                if (val is System.DateTime)
                {
                    // Only the time of day is kept, as a Millisecond-unit duration: a DateTime at
                    // 14:30 gives 52,200,000 ms, whatever its date.
                    return new VallaraDuration((long)((System.DateTime)val).TimeOfDay.TotalMilliseconds, VallaraDuration.UnitEnum.Millisecond);
                }
                else if ((val is VallaraDuration) || (val == null))
                {
                    return val; // null or VallaraDuration
                }
                else
                {
                    // Any other type, TimeSpan included, throws an internal error.
                    throw VallaraCore.InternalError("Cannot convert to duration: " + val);
                }
            }

            public override string SourceString
            {
                get { return "VallaraDuration.DefaultDomain"; }
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Both fields are readonly, which lets ForUnit, NoLessThan and NoMoreThan return existing
        /// instances rather than copies.
        /// </summary>
        private readonly long _value;
        private readonly UnitEnum _unit;

        /// <summary>Default persistent domain for a Duration.</summary>
        public static readonly Domain DefaultDomain = new Domain();

        #endregion
    }
}

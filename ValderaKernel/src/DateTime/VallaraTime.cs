/*
 * Holds a time of day as a single integer count of milliseconds, built from "h:m[:s]" text, from
 * clock parts, from a TimeSpan or DateTime, or from a raw count. Hour, Minute, Second and
 * Millisecond are derived from that count on each read, and equality, hashing, ordering and the
 * operators use the count directly. Nullable helpers and explicit operators convert to and from
 * TimeSpan and DateTime. The nested Domain formats the count for SQL, reads it back through the
 * dialect, and exchanges it as "hh:mm" text.
 */
using System;
using System.Data;
using System.Text;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.DateTime
{
    /// <summary>
    /// Time (day independent), stored as millisecond felt daily and exchanged as String hour:min:sec
    /// NOTA: It extends Value because of nullable issues.
    /// </summary>
    [Serializable]
    public sealed class VallaraTime : VallaraValue, IComparable
    {
        /// <summary>
        /// "08:15:30" gives 28,800,000 + 900,000 + 30,000 = 29,730,000. Without a colon, the first
        /// Substring gets a length of -1 and throws ArgumentOutOfRangeException; part ranges are
        /// not checked.
        /// </summary>
        public VallaraTime(string s)
        {
            int idx = 0;
            int split = s.IndexOf(":");
            string hourStr = s.Substring(idx, split - idx);
            int millis = VallaraInteger.Parse(hourStr) * (int)VallaraDuration.MillisPerHour;
            idx = split + 1;
            split = s.IndexOf(":", idx);
            string minStr = (split >= 0) ? s.Substring(idx, split - idx) : s.Substring(idx);
            millis += VallaraInteger.Parse(minStr) * 60 * 1000;
            if (split >= 0)
            {
                string secStr = s.Substring(split + 1);
                millis += (int)(VallaraInteger.Parse(secStr) * VallaraDuration.MillisPerSecond);
            }
            _millis = millis;
        }

        /// <summary>
        /// Only the Hours through Milliseconds components are used, so the days are dropped: 1 day
        /// 2 hours becomes 02:00.
        /// </summary>
        public VallaraTime(TimeSpan timeSpan)
            : this(timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds)
        { }

        public VallaraTime(int hour, int minute, int second)
        {
            // Parts are not range-checked; 25 hours is stored as 90,000,000, and Hour then reads 1
            // through its modulo.
            _millis = ((hour * 3600) + (minute * 60) + second) * 1000;
        }

        public VallaraTime(int hour, int minute, int second, int millisecond)
        {
            _millis = ((hour * 3600) + (minute * 60) + second) * 1000 + millisecond;
        }

        public VallaraTime(int millis)
        {
            _millis = millis;
        }

        public VallaraTime(System.DateTime dt)
            : this(dt.Hour, dt.Minute, dt.Second, dt.Millisecond)
        { }

        public int Hour
        {
            // Each of these divides the count by its unit and wraps it with a modulo: for
            // 29,730,250 ms, Hour is 8, Minute 15 and Second 30.
            get { return (int)(_millis / VallaraDuration.MillisPerHour) % 24; }
        }

        public int Minute
        {
            get { return (int)(_millis / VallaraDuration.MillisPerMinute) % 60; }
        }

        public int Second
        {
            get { return (int)(_millis / VallaraDuration.MillisPerSecond) % 60; }
        }

        public int Millisecond
        {
            get
            {
                // Subtracts the hour, minute and second parts from the count, which gives 250 for
                // 29,730,250 ms.
                return _millis - ((Hour * 3600) + (Minute * 60) + Second) * 1000;
            }
        }

        public static VallaraTime FromNullableTimeSpan(TimeSpan? timeSpan)
        {
            // Goes through the TimeSpan constructor and so drops days, unlike the explicit
            // operator, which keeps TotalMilliseconds.
            return timeSpan == null ? null : new VallaraTime(timeSpan.Value);
        }

        public static TimeSpan? ToNullableTimeSpan(VallaraTime time)
        {
            if (time == null) return default(TimeSpan?);
            return time.ToTimeSpan();
        }

        public static VallaraTime FromNullableDateTime(System.DateTime? datetime)
        {
            return datetime == null ? null : new VallaraTime(datetime.Value);
        }

        public static System.DateTime? ToNullableDateTime(VallaraTime time)
        {
            if (time == null) return default(System.DateTime?);
            // Ticks count from the first day DateTime can represent, so the result carries that
            // date with this time of day.
            return new System.DateTime(time.Millis * 10000L);
        }

        public override bool Equals(object obj)
        {
            VallaraTime time = obj as VallaraTime;
            if (time == null) return false;
            return _millis == time._millis;
        }

        public override int GetHashCode()
        {
            return _millis;
        }

        public string Format(bool withSeconds)
        {
            // Hours and minutes are zero-padded to two digits, and milliseconds are never shown:
            // 29,730,250 ms gives "08:15" or "08:15:30".
            int h = Hour;
            int m = Minute;
            StringBuilder sb = new StringBuilder();
            sb.Append((h < 10) ? ("0" + h) : ("" + h));
            sb.Append((m < 10) ? (":0" + m) : (":" + m));
            if (withSeconds)
            {
                int s = Second;
                sb.Append((s < 10) ? (":0" + s) : (":" + s));
            }
            return sb.ToString();
        }

        public override string ToString()
        {
            return Format(true);
        }

        public int Millis
        {
            get { return _millis; }
        }

        public int CompareTo(object obj)
        {
            VallaraTime time = obj as VallaraTime;
            if (time == null) return 1;

            if (_millis < time._millis) return -1;
            else if (_millis > time._millis) return 1;
            else return 0;
        }

        /// <summary>
        /// Delegates to CompareTo on the left operand, so a null left operand throws
        /// NullReferenceException and a null right operand counts as smaller.
        /// </summary>
        public static bool operator <= (VallaraTime v1, VallaraTime v2)
        {
            return v1.CompareTo(v2) <= 0;
        }

        public static bool operator >= (VallaraTime v1, VallaraTime v2)
        {
            return v1.CompareTo(v2) >= 0;
        }

        public static bool operator < (VallaraTime v1, VallaraTime v2)
        {
            return v1.CompareTo(v2) < 0;
        }

        public static bool operator > (VallaraTime v1, VallaraTime v2)
        {
            return v1.CompareTo(v2) > 0;
        }

        public static explicit operator TimeSpan? (VallaraTime time)
        {
            return time == null ? default(TimeSpan?) : time.ToTimeSpan();
        }

        public static explicit operator VallaraTime(TimeSpan? ts)
        {
            // Keeps days in the count, so 1 day 2 hours stores 93,600,000 (Hour still reads 2),
            // whereas FromNullableTimeSpan would store 7,200,000.
            return !ts.HasValue ? null : new VallaraTime((int)ts.Value.TotalMilliseconds);
        }

        /// <summary>
        /// Returns the time as a TimeSpan.
        /// </summary>
        /// <returns></returns>
        public TimeSpan ToTimeSpan()
        {
            return new TimeSpan(_millis * 10000L);
        }

        /// <summary>Domain</summary>
        [Serializable]
        public sealed class Domain : VallaraGenericDomain<VallaraTime>
        {
            internal Domain()
                : base(12, typeof(VallaraTime), typeof(VallaraTime).FullName, true)
            { }

            public override int CompareValues(object val1, object val2) // needed because of C# operator overloading
            {
                if (val1 == val2) return 0;
                if (val1 == null) return -1;
                if (val2 == null) return 1;
                return ((VallaraTime)val1).CompareTo((VallaraTime)val2);
            }

            public override void FillDbParameter(PrinoraSqlDialect dialect, IDbDataParameter parameter)
            {
                dialect.FillTimeParameter(parameter);
            }


            internal override void PutSqlValue(PrinoraSqlDialect dialect, object val, IDbDataParameter parameter)
            {
                dialect.PutTime((VallaraTime)val, parameter);
            }

            public override string GetSqlTypeString(PrinoraSqlDialect dialect)
            {
                return dialect.TimeTypeString;
            }

            public override object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
            {
                return (IsNullable && rs.IsNull(colIndex)) ? null : PrinoraSqlDialect.GetTime(rs, colIndex);
            }

            public override string FormatSqlValue(PrinoraSqlDialect dialect, object val)
            {
                // Written as the millisecond count, which is what the column holds: the
                // dialect's TimeTypeString is its integer type.
                return (val == null) ? "NULL" : "" + ((VallaraTime)val)._millis;
            }

            public override object ParseValue(string s)
            {
                // Text parsing through this domain always throws an internal error.
                throw VallaraCore.InternalError("NIY: parsing of " + s);
            }

            public override object ConvertValue(object val)
            {
                if (val is System.DateTime) return new VallaraTime((System.DateTime)val);
                if ((val is VallaraTime) || (val == null))
                {
                    return val; // null or VallaraTime
                }
                else throw VallaraCore.InternalError("Cannot convert to time: " + val);
            }

            public override string SDataType
            {
                get { return "time"; }
            }

            public override string SDataFormat(object val)
            {
                // Seconds are left out, so a value written here and read back through SDataParse
                // comes back as 08:15 instead of 08:15:30.
                return ((VallaraTime)val).Format(false);
            }

            public override object SDataParse(string str)
            {
                // TimeSpan.Parse accepts "hh:mm[:ss]". Any day component is lost in the
                // VallaraTime(TimeSpan) constructor.
                return (str == null) ? null : new VallaraTime(TimeSpan.Parse(str));
            }
        }

        /// <summary>Default persistent domain for a time.</summary>
        public static readonly Domain DefaultDomain = new Domain();

        /// <summary>
        /// Milliseconds counted from midnight; readonly, so an instance never changes.
        /// </summary>
        private readonly int _millis;
    }
}

/*
 * Holds a calendar date as three integer fields (year, month, day) with no time part, and provides
 * arithmetic, comparison, formatting and parsing for it. Most derived values go through
 * System.DateTime via ToDateTime. DayOffset, MonthOffset and the week helpers instead count days
 * or months from 1970-01-01 with their own integer arithmetic, and subtraction and weekday logic
 * build on them. The nested Domain class connects the type to the kernel's domain layer: it reads
 * and writes SQL values through a dialect, converts other values to dates, and formats or parses
 * edit, SData and SOAP text. Make keeps a small static table of instances indexed by hash, so
 * equal dates read from SQL can share one object.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.DateTime {
	/// <summary>
	/// Operations return new or existing instances rather than changing this one, so equality and
	/// hashing stay stable for the lifetime of an object.
	/// </summary>
	[Serializable]
	public sealed class VallaraDate : VallaraConvertibleValue, IComparable, VallaraScriptable {

		//
		// Constructors
		//

        public VallaraDate(string sqlStr) {
            // Expects a yyyy?MM?dd prefix: the year at 0-3, the month at 5-6 and the day at 8-9.
            // The separator characters are not checked and text after index 9 is ignored. Any
            // failure, including a short or null string, is rethrown as VallaraException.
            try {
                // The parsed values are stored without a calendar check, so text such as
                // 2024-13-40 builds an object that only fails later, when ToDateTime constructs a
                // System.DateTime.
                _year = VallaraInteger.Parse(sqlStr.Substring(0, 4));
                _month = VallaraInteger.Parse(sqlStr.Substring(5, 2));
                _day = VallaraInteger.Parse(sqlStr.Substring(8, 2));
            } catch (Exception e) {
                throw new VallaraException(e, "Invalid date: "+sqlStr);
            }
        }

		/// <summary>
		/// Takes the local current date; the time of day is dropped by the DateTime constructor
		/// below.
		/// </summary>
		public VallaraDate() : this(System.DateTime.Now) {}

        /// <summary>
        /// Only Year, Month and Day are copied, so the time of day and the DateTimeKind are
        /// discarded.
        /// </summary>
        public VallaraDate(System.DateTime dt) {
            _year = dt.Year;
            _month = dt.Month;
            _day = dt.Day;
        }

        /// <summary>
        /// Values are not range-checked, and AtDayOfMonth and the period helpers rely on this
        /// constructor; an all-zero date can therefore exist, which Domain.CompareValues rejects.
        /// </summary>
        public VallaraDate(int year, int month, int day) {
            _year = year;
            _month = month;
            _day = day;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for an impossible year, month or day, so invalid
        /// stored fields first surface here; AddDays, Format, Millis and the formatting members all
        /// go through this call.
        /// </summary>
        public System.DateTime ToDateTime() {
            return new System.DateTime(_year, _month, _day);
        }

        public static System.DateTime? ToNullableDateTime(VallaraDate date) {
            return date == null ? null : date.ToDateTime();
        }

        public static VallaraDate FromNullableDateTime(System.DateTime? date) {
            if (date != null) return new VallaraDate((System.DateTime)date);
            return null;
        }

        //
        // Properties
        //

        public long Millis { get { return -62135596800000L + ToDateTime().Ticks / 10000L; } }
        public int Day { get { return _day; }}
        public int Month { get { return _month; }}
        public int Year { get { return _year; }}
        /// <summary>
        /// Divides by the constant 100 that also sizes the intern table, so 2024 gives Century 20
        /// and ShortYear 24.
        /// </summary>
        public int Century { get { return _year / _INTERNED_DATE_COUNT; }}
        public int ShortYear { get { return _year % _INTERNED_DATE_COUNT; }}

        /// <summary>
        /// Quarter of the year, 1 to 4: March gives (2 / 3) + 1 = 1, and April gives (3 / 3) + 1 =
        /// 2.
        /// </summary>
        public int Trimester {
            get {
                int rem;
                return Math.DivRem(Month - 1, 3, out rem) + 1;
            }
        }

        public VallaraDate BegOfTrimester {
            get {
                return new VallaraDate(Year, (Trimester - 1) * 3 + 1, 1);
            }
        }

        /// <summary>
        /// Takes the last month of the quarter and lets EndOfMonth find its length, so for May it
        /// gives June 30.
        /// </summary>
        public VallaraDate EndOfTrimester {
            get {
                return new VallaraDate(Year, Trimester * 3, 1).EndOfMonth;
            }
        }

        /// <summary>
        /// Days since 1970-01-01, computed without DateTime. January and February count only the
        /// previous year's leap days, because the current year's leap day comes after them. The
        /// correction term counts leap years by the 4/100/400 rule relative to 1970, and
        /// _monthOffsets adds the days of earlier months. Example 1972-03-01: correction = 493 -
        /// 492 - 0 + 0 = 1, giving 2*365 + 1 + 59 + 0 = 790.
        /// </summary>
        public int DayOffset {
            get {
                int year = (_month <= 2) ? _year - 1 : _year;
                int leap100 = year / 100 - 19;
                int leap400 = year / 400 - 4;
                int correction = (year / 4 - 492) - leap100 + leap400;
                return ((_year - 1970) * 365 + correction) + _monthOffsets[_month - 1] + _day - 1;
            }
        }

        /// <summary>
        /// firstDayOfWeek uses WeekdayEnum numbers (Sunday = 1), and adding 5 - firstDayOfWeek
        /// shifts the day count so each week starts on that day. With Monday (2), 1970-01-01
        /// (offset 0) gives (0 + 3) / 7 = 0.
        /// </summary>
        public int GetWeekOffset(int firstDayOfWeek) {
            return (DayOffset + 5 - firstDayOfWeek) / 7;
        }

        /// <summary>
        /// Maps the week number back to a day: 1970-01-01 plus 7 * weekOffset - 5 + firstDayOfWeek
        /// has a Weekday equal to firstDayOfWeek. For Monday and week 0 this is 1969-12-29.
        /// </summary>
        public VallaraDate BegOfWeek(int firstDayOfWeek) {
            int weekOffset = GetWeekOffset(firstDayOfWeek);
            return new VallaraDate(1970, 1, 1).AddDays(7 * weekOffset - 5 + firstDayOfWeek);
        }

        public VallaraDate EndOfWeek(int firstDayOfWeek) {
            return BegOfWeek(firstDayOfWeek).AddDays(6);
        }

        /// <summary>
        /// Rebuilds the month from MonthOffset. For months before 1970 the remainder is negative,
        /// so month comes out 0 or less; it is then moved into 1..12 and the year steps back.
        /// Example: 1969-11 has MonthOffset -2, which gives month -1 and year 1970, then month 11
        /// and year 1969.
        /// </summary>
        public VallaraDate BegOfMonth { 
            get {
                int monthOffset = MonthOffset;
                int month = 1 + monthOffset % 12; 
                int year = 1970 + monthOffset / 12;
        
                if (month <= 0) {
                    month = -(-12 - month);
                    year--;
                }
                return new VallaraDate(year, month, 1);
            }
        }

        /// <summary>
        /// AddMonths clamps to the last valid day. From 2024-01-31 it goes to 2024-02-29, back to
        /// 2024-02-01, and one day earlier to 2024-01-31.
        /// </summary>
        public VallaraDate EndOfMonth {
            get {
                return AddMonths(1).BegOfMonth.SubtractDays(1);
            }
        }

        public VallaraDate BegOfYear { get {
            return new VallaraDate(_year, 1, 1);
        }}

        public VallaraDate EndOfYear { get {
            return new VallaraDate(_year, 12, 31);
        }}

        public int Weekday { get {
            // 1970-01-01 has DayOffset 0 and gives 5, so the result runs 1 to 7 in the WeekdayEnum
            // order, Sunday = 1. For dates before 1970 DayOffset is negative and C# % keeps the
            // sign, so 7 is added before a second % to keep the result in 1..7.
            return ((DayOffset + 5 - 1) % 7 + 7) % 7 + 1;
        }}

        public int MonthOffset {
            get { return (_year - 1970) * 12 + (_month - 1); }
        }

        public int YearOffset {
            get { return _year - 1970; }
        }

        /// <summary>
        /// Packs the date as a yyyymmdd number, using the constant 100 for the month, so 2024-03-15
        /// gives 20240315.
        /// </summary>
        public int DecimalInt { get {
            return _year * 10000 + _month * _INTERNED_DATE_COUNT + _day;
        }}

        //
        // Operations
        //

        public override string ToString()
        {
            return VallaraDate.ToEditString(this);
        }

        /// <summary>
        /// The year is zero-padded to four digits and the month and day to two, so year 5, month 1,
        /// day 2 with "-" gives 0005-01-02; unlike ToSqlString, this does not go through
        /// ToDateTime.
        /// </summary>
        public string SqlFormat(string sep) {
            return VallaraString.PadLeft(""+_year, 4, '0') + sep
                + ((_month < 10) ? "0" : "") + _month + sep
                + ((_day < 10) ? "0" : "") + _day;
        }

        public string ToCanonicalString() {
            return SqlFormat("-");
        }

        /// <summary>
        /// Compares fields directly, so two different instances with the same year, month and day
        /// are equal.
        /// </summary>
        public override bool Equals(Object obj) {
            VallaraDate o = obj as VallaraDate;
            if (o == null) return false;
            return _day == o._day && _month == o._month && _year == o._year;
        }

        /// <summary>
        /// 372 is 12 * 31; 2024-03-15 gives 752928 + 93 + 15 = 753036, which Make turns into slot
        /// 36.
        /// </summary>
        public override int GetHashCode() {
            return _year * 372 + _month * 31 + _day;
        }

        public int CompareTo(Object obj) {
            VallaraDate o = obj as VallaraDate;
            // A non-VallaraDate, null included, sorts before this date.
            if (o == null) return 1; // null is not equal to anything
            // Year decides first, then month, then day, so the sign of the result matches calendar
            // order.
            if (_year != o._year) return _year - o._year;
            if (_month != o._month) return _month - o._month;
            return _day - o._day;
        }
        
        [Obsolete("use < operator instead")]
        public bool IsBefore(VallaraDate date) {
            return Millis < date.Millis;
        }

        [Obsolete("use > operator instead")]
        public bool IsAfter(VallaraDate date) {
            return Millis > date.Millis;
        }

        /// <summary>
        /// The left operand must not be null, since CompareTo is called on it; a null right operand
        /// makes CompareTo return 1.
        /// </summary>
        public static bool operator <=(VallaraDate v1, VallaraDate v2) {
            return v1.CompareTo(v2) <= 0;
        }

        public static bool operator >=(VallaraDate v1, VallaraDate v2) {
            return v1.CompareTo(v2) >= 0;
        }

        public static bool operator <(VallaraDate v1, VallaraDate v2) {
            return v1.CompareTo(v2) < 0;
        }

        public static bool operator >(VallaraDate v1, VallaraDate v2) {
            return v1.CompareTo(v2) > 0;
        }

        /// <summary>
        /// The duration's unit picks the kind of step in _add; year and month steps clamp the day
        /// as System.DateTime does.
        /// </summary>
        public static VallaraDate operator +(VallaraDate date, VallaraDuration duration) {
            return date._add (duration.Value, duration.Unit);
        }

        public static VallaraDuration operator -(VallaraDate date1, VallaraDate date2) {
            return date1._subtract (date2);
        }

        public static explicit operator System.DateTime?(VallaraDate date) {
            return date == null ? null : date.ToDateTime();
        }

        public static explicit operator VallaraDate(System.DateTime? dt) {
            return dt == null ? null : new VallaraDate((System.DateTime)dt);
        }

        /// <summary>
        /// DateTime.ToString(string) uses the current culture, so month and day names follow it.
        /// </summary>
        public string Format(string fmt) {
            return ToDateTime().ToString(fmt);
        }

        public string ToSqlString() {
            return ToDateTime().ToString ("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// ToDateTime yields a value of unspecified kind, which ToUniversalTime treats as local
        /// time. The printed UTC time is therefore local midnight shifted by the zone offset, and
        /// it may fall on the previous or next day.
        /// </summary>
        public string FormatUtc() {
            System.DateTime dt = this.ToDateTime();
            dt = dt.ToUniversalTime();
            return dt.ToString("ddd',' dd MMM yyyy HH:mm:ss 'UTC'", CultureInfo.InvariantCulture);
        }

		/// <summary>
		/// Create timestamp from date and time on given date and time
		/// </summary>
        public VallaraTimestamp StampAt(VallaraTime time) {
            // The timestamp starts at midnight of this date; a null time leaves it there,
            // otherwise the time's milliseconds are added.
            VallaraTimestamp t = new VallaraTimestamp(ToDateTime());
            return time == null ? t : t.PlusMillis(time.Millis);
        }

        /// <summary>
        /// Goes through System.DateTime, so month and year rollovers and leap years are handled
        /// there; negative days move backwards.
        /// </summary>
        public VallaraDate AddDays(int days) {
            return new VallaraDate(ToDateTime().AddDays(days));
        }

        public VallaraDate AddWeeks(int weeks) {
            return AddDays (7 * weeks);
        }

        public VallaraDate AddMonths(int months) {
            return new VallaraDate (ToDateTime().AddMonths (months));
        }

        public VallaraDate AddYears(int years) {
            return new VallaraDate(ToDateTime().AddYears(years));
        }

        public VallaraDate SubtractDays(int days) {
            return AddDays (-days);
        }

        public VallaraDate SubtractWeeks(int weeks) {
            return AddWeeks (-weeks);
        }

        public VallaraDate SubtractMonths(int months) {
            return AddMonths (-months);
        }

        public VallaraDate SubtractYears(int years) {
            return AddYears (-years);
        }

        /// <summary>
        /// Keeps the year and month and takes the day as given, without checking that it fits the
        /// month.
        /// </summary>
        public VallaraDate AtDayOfMonth(int day) {
            return new VallaraDate (_year, _month, day);
        }

        [Obsolete]
        public VallaraDuration Subtract (VallaraDate date) {
            return _subtract(date);
        }

        private VallaraDuration _subtract (VallaraDate date) {
            // Plain difference of day counts: 1972-03-01 minus 1970-01-01 gives 790 days, and a
            // later argument gives a negative count.
            int n = DayOffset - date.DayOffset;
            return new VallaraDuration (n, VallaraDuration.UnitEnum.Day);
        }

        private VallaraDate _add (long val, VallaraDuration.UnitEnum unit) {
            if (unit == VallaraDuration.UnitEnum.Year)
                return AddYears ((int)val);
            else if (unit == VallaraDuration.UnitEnum.Month)
                return AddMonths ((int)val);
            else if (unit == VallaraDuration.UnitEnum.Week)
                return AddWeeks ((int)val);
            else if (unit == VallaraDuration.UnitEnum.Day)
                return AddDays ((int)val);
            else if (unit == VallaraDuration.UnitEnum.Millisecond) {
                // convert millisecond value to number of days
                long n = val / VallaraDuration.MillisPerDay;
                // Only whole positive days count. 1.5 days of milliseconds moves one day forward,
                // while less than a day or any negative value returns this date unchanged.
                if (n > 0)
                    return AddDays ((int)n);
                else
                    return this;
            }
            else throw new VallaraException ("bad duration unit for date: " + unit);
        }

        public static VallaraDate Parse(string s) {
            return new VallaraDate (s);
        }

        /// <summary>
        /// Parses with the current culture and an exact format; null input or any parse failure
        /// gives null instead of an exception.
        /// </summary>
        public static VallaraDate TryParse(string s, string fmt) {
            if (s == null) return null;
            try {
                System.DateTime val = System.DateTime.ParseExact (s, fmt, CultureInfo.CurrentCulture);
                return new VallaraDate (val);
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// The timestamp is built from Millis, the same value that IsBefore and IsAfter compare.
        /// </summary>
        public VallaraTimestamp ToTimestamp () {
            return new VallaraTimestamp (Millis);
        }

        public string ToLocalizedString() {
            return Format (VallaraDateTimeStrings.DateFormat);
        }

        public static string LocalizedFormat {
            get {
                return VallaraDateTimeStrings.DateFormat;
            }
        }

        public static string EditFormat {
            get {
                return VallaraDateTimeStringsBase.DateEditFormat;
            }
        }

        public static string ShortEditFormat {
            get {
                return VallaraDateTimeStringsBase.DateShortEditFormat;
            }
        }

        /// <summary>
        /// Both bounds are inclusive, and a null bound leaves that side open.
        /// </summary>
        public bool IsBetween (VallaraDate begin, VallaraDate end) {
            if (begin != null && begin.CompareTo (this) > 0)
                return false;
            if (end != null && end.CompareTo (this) < 0)
                return false;
            return true;
        }

        /// <summary>
        /// Picks the format by what follows the last slash. More than two characters, as in
        /// 15/03/2024, selects EditFormat; two or fewer, as in 24/03/15, selects ShortEditFormat.
        /// Text with no slash and more than two characters gets EditFormat, since n is then -1.
        /// </summary>
        public static VallaraDate FromEditString(string val) {
            if (val == null || val.Length == 0) return null;
            int n = val.LastIndexOf ("/");
            if (n < val.Length - 3) // yyyy/MM/dd
                return VallaraDate.TryParse (val, VallaraDate.EditFormat);
            else  // yy/mm/dd
                return VallaraDate.TryParse (val, VallaraDate.ShortEditFormat);
        }

        /// <summary>
        /// Format is called on val, so null must be handled by the caller, as Domain.EditFormat
        /// does.
        /// </summary>
        public static string ToEditString(VallaraDate val) {
            return val.Format(VallaraDate.EditFormat);
        }

        public override TypeCode GetTypeCode() {
            return TypeCode.DateTime;
        }

        protected internal override System.IConvertible GetConvertible() {
            return ToDateTime();
        }

        protected internal override System.IFormattable GetFormattable() {
            return ToDateTime();
        }

        public override System.DateTime ToDateTime(IFormatProvider provider) {
            return ToDateTime();
        }

        #region ===== Comparing

		/// <summary>
		/// Each flag is 1 shifted by its WeekdayEnum value, so Sunday is 2, Monday 4 and Saturday
		/// 128, and bit 0 is unused.
		/// </summary>
		[Flags] 	public enum WeekdayFlag {
			Monday 	= 1 << WeekdayEnum.Monday,
			Tuesday 	= 1 << WeekdayEnum.Tuesday,
			Wednesday = 1 << WeekdayEnum.Wednesday,
			Thursday 	= 1 << WeekdayEnum.Thursday,
			Friday 	= 1 << WeekdayEnum.Friday,
			Saturday 	= 1 << WeekdayEnum.Saturday,
			Sunday 	= 1 << WeekdayEnum.Sunday,
		}

		[Serializable] public enum WeekdayEnum {
			Sunday = 1, 
			Monday = 2,
			Tuesday = 3,
			Wednesday = 4,
			Thursday = 5,
			Friday = 6,
			Saturday = 7,
		}

		#endregion

		#region ===== DOMAIN

        /// <summary>
        /// Connects VallaraDate to the domain layer; the instance exposed to other code is
        /// DefaultDomain, created in the internals below.
        /// </summary>
        [Serializable] public sealed class Domain : VallaraGenericDomain<VallaraDate> {
            private const string _sdataFormat = "yyyy'-'MM'-'dd";
            private const string _soapFormat = "yyyy-MM-ddTHH:mm:ss.fffffffzzz";

            internal Domain() : base (VallaraTypeCode.Date, typeof (VallaraDate), typeof(VallaraDate).FullName, true) {
            }

            public override int CompareValues(object val1, object val2) {
                if (val1 == val2) return 0; // both null or both the same object
                if (val1 == null) return -1; 
                if (val2 == null) return 1;
                VallaraDate d1 = (VallaraDate)val1;
                VallaraDate d2 = (VallaraDate)val2;

                // An all-zero date cannot be ordered, so it is rejected with an exception instead
                // of being compared.
                if ((d1._year == 0 && d1._month == 0 && d1._day == 0) || (d2._year == 0 && d2._month == 0 && d2._day == 0))
                    throw new VallaraException ("comparing date with zero!");
                return d1.CompareTo (d2);
            }

            public override object GetSqlValue (VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex) {
                // Values read from SQL go through Make, so equal dates can come back as one shared
                // instance.
                return Make (dialect.GetDate(rs, colIndex));
             }

            public override void FillDbParameter (PrinoraSqlDialect dialect, IDbDataParameter parameter) {
                dialect.FillDateParameter(parameter);
            }

            public override string FormatSqlValue(PrinoraSqlDialect dialect, object val)
            {
                return dialect.FormatDate((VallaraDate)val);
            }

            internal override void PutSqlValue(
                PrinoraSqlDialect dialect, 
                object val, 
                IDbDataParameter parameter) {
                dialect.PutDate((VallaraDate)val,  parameter);
            }

            public override object ToSqlValue(object val) {
                return val == null ? null : ((VallaraDate)val).ToDateTime();
            }

            public override string GetSqlTypeString(PrinoraSqlDialect dialect) {
                return dialect.DateTypeString;
            }

            public override object GetIndexNullValue(PrinoraSqlDialect dialect) {
                return dialect.IndexNullDate;
            }

            public override object ParseValue (string s) {
                // Empty text becomes null only for a nullable domain; otherwise it reaches the
                // string constructor, which throws VallaraException.
                if (IsNullable && string.IsNullOrEmpty(s)) return null;
                else return new VallaraDate (s);
            }

            public override bool IsConvertibleFrom(VallaraDomain domain) {
                if (domain.Type == typeof(string) || domain.Type == typeof(System.DateTime))
                    return true;
                return base.IsConvertibleFrom(domain);
            }

            public override object ConvertValue(object val) {
                // Checks run in order: already a date or null, then System.DateTime, then
                // VallaraTimestamp (its LocalDate), then string through the fixed-position parser.
                // Anything else is an internal error.
                if (val is VallaraDate || val == null) return val;
                if (val is System.DateTime) return new VallaraDate ((System.DateTime)val);
                VallaraTimestamp t = val as VallaraTimestamp;
                if (t != null) return t.LocalDate;
                string s = val as string;
                if (s != null) return VallaraDate.Parse (s);
                throw VallaraCore.InternalError ("Cannot convert to date: " + val + ", class=" + val.GetType());
            }

            /**
             * Return domain SDATA type
             */
            public override string SDataType {
                get {return "date";}
            }


            public override string SDataFormat (object val) {
                return val == null
                    ? null
                    : ((VallaraDate)val).ToDateTime().ToString(Domain._sdataFormat, CultureInfo.InvariantCulture);
            }

            public override object SDataParse (string str) {
                // Requires exactly yyyy-MM-dd with the invariant culture; other text throws
                // FormatException.
                return str == null ? null : new VallaraDate (System.DateTime.ParseExact(str, Domain._sdataFormat, CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None));
            }

            public override string EditFormat (object val) {
                return val == null ? "" : VallaraDate.ToEditString((VallaraDate)val);
            }

            /// <summary>
            /// Failures are recorded through AddParseError and null is returned, so callers see
            /// errors in the container rather than as exceptions. FromEditString signals bad text
            /// by returning null, which is turned into an exception here so it is recorded too.
            /// Empty or null input returns null with no error.
            /// </summary>
            public override object EditParse (VallaraPropertyContainer obj, string  propertyName, string val, VallaraErrorContainer errors) {
                try {
                    VallaraDate d = VallaraDate.FromEditString (val);
                    if (d == null && !string.IsNullOrEmpty(val))
                        throw new VallaraException ("Invalid date: " + val);
                    return d;
                } catch (Exception e) {
                    AddParseError (obj, propertyName, val, e, errors);
                    return null;
                }
            }

            public override string FormatValue(object val) {
                // A nullable domain reports a missing value as null, a non-nullable one as an
                // empty string.
                if (val == null) 
                    return IsNullable ? null : "";
                else
                    return ((VallaraDate)val).ToCanonicalString();
            }

            public override string FormatConstant(object val) {
                // Wraps the canonical text, for example date('2024-03-15'); a null value gives
                // date('') in both cases, since a null string concatenates as empty.
                return "date('"+FormatValue(val)+"')";
            }

            public override string SourceString {
                get {return "VallaraDate.DefaultDomain";}
            }

            public override void AddPropertyConstraints (
                VallaraEvaluationContext evalContext,
                Object obj,
                VallaraExpression expression,
                string bindingName,
                VallaraValidateConstraints constraints
                ) {
                base.AddPropertyConstraints (evalContext, obj, expression, bindingName, constraints);
                // Besides the base constraints, adds a date check for the binding that uses the
                // same EditFormat as EditParse, with the error message built from that format.
                constraints.AddDateValidation (
                    bindingName,
                    VallaraDate.EditFormat,
                    string.Format(VallaraDateTimeStringsBase.InvalidDateFormat, VallaraDate.EditFormat)
                );
            }

            public override Type ComponentModelType { get { return typeof(System.DateTime); } }
            public override object ConvertToComponentModelType (object val) {
                VallaraDate d = val as VallaraDate;
                if (d == null) return val;
                return d.ToDateTime();
            }

            /// <summary>
            /// The date is written as midnight with the local zone offset, because the DateTime
            /// from ToDateTime has unspecified kind and zzz then uses the local offset.
            /// </summary>
            public override string SoapFormat(object val) {
                return val == null
                    ? null
                    : ((VallaraDate)val).ToDateTime().ToString(Domain._soapFormat, CultureInfo.InvariantCulture);
            }

            public override object SoapParse(string str) {
                // ParseExact adjusts text carrying an offset to local time before the date part is
                // taken, so the day can differ from the one written.
                return str == null
                    ? null
                    : new VallaraDate(System.DateTime.ParseExact(str, Domain._soapFormat, CultureInfo.InvariantCulture));
            }

        }
        #endregion

        #region ===== Internals
        /// <summary>
        /// Sizes the intern table and also serves as the divisor of 100 in Century, ShortYear and
        /// DecimalInt.
        /// </summary>
        private const int _INTERNED_DATE_COUNT = 100;
        /// <summary>
        /// Days before the first of each month in a non-leap year; DayOffset adds leap days through
        /// its correction term.
        /// </summary>
        private static readonly int[] _monthOffsets = new[] { 0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334 };
        /// <summary>
        /// One slot per hash bucket. Make overwrites a slot when a different date lands in it, so
        /// the table holds only the last date stored per bucket.
        /// </summary>
        private static readonly VallaraDate[] _internedDates = new VallaraDate [_INTERNED_DATE_COUNT]; 
        static public readonly Domain DefaultDomain = new Domain();

        public static VallaraDate Make (VallaraDate val) {
            if (val == null) return null;
            // Math.Abs keeps the slot in 0..99 when the hash is negative.
            int n = Math.Abs (val.GetHashCode() % _INTERNED_DATE_COUNT);
            VallaraDate old = _internedDates[n];
            // An equal date already in the slot is returned in place of the argument; otherwise
            // the argument takes the slot and is returned itself.
            if (old != null && old.Equals (val))
                return old;
            _internedDates[n] = val;
            return val;
        }
		#endregion
		/// <summary>
		/// Readonly fields make an instance unchangeable after construction, which lets Make hand
		/// the same object to many callers.
		/// </summary>
		private readonly int _day;
		private readonly int _month;
		private readonly int _year;
	}
}

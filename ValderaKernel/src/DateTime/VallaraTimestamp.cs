/*
 * Represents a point in time as one long count of milliseconds (_millis), which is the only
 * instance state, so equality, ordering, hashing and arithmetic all work on that number.
 * Constructors turn a wall-clock DateTime into this count by subtracting the UTC offset of a
 * VallaraTimeZone, or no offset when the zone is null. ToDateTime reverses the conversion, either
 * raw (UTC) or by adding VallaraTimeZone.CurrentTimeZone's offset (local). Parsing, formatting and
 * day arithmetic all go through these two conversions, so their results depend on CurrentTimeZone
 * at the moment of the call. The nested Domain class maps values to SQL, edit text, canonical
 * text, SData, SOAP and ComponentModel forms, and interns values read from SQL through a shared
 * static array.
 */
using System;
using System.Data;
using System.Globalization;

using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.DateTime {
  using DateTime = System.DateTime;

  /// <summary>
  /// We cannot use DateTime or TimeSpan directly in the expression language, because the meaning
  /// of a DateTime contains information that cannot be retrieved when it is passed to another
  /// assembly. Instead, VallaraTimestamps behaves like DateTimes, but do include all the necessary
  /// information.
  /// </summary>
  [Serializable]
  public sealed class VallaraTimestamp : VallaraConvertibleValue, IComparable, VallaraScriptable {

    public VallaraTimestamp(DateTime dt, VallaraTimeZone tz) {
      if (tz == null) {
        // With no zone, dt's ticks are taken as they stand and dt.Kind is ignored, so the DateTime
        // is read as already being UTC.
        _millis = DateTimeOriginMillis + dt.Ticks / TicksPerMillisecond;
      }
      else {
        // The offset is looked up in tz at dt itself. For example, 10:00 in a zone with a +02:00
        // offset is stored as the 08:00 instant, so 7,200,000 ms less than the null-zone result.
        long offset = tz.GetUtcOffset(dt).Ticks;
        _millis = DateTimeOriginMillis + (dt.Ticks - offset) / TicksPerMillisecond;
      }
    }

    /// <summary>
    /// The DateTime is read as wall-clock time in VallaraTimeZone.CurrentTimeZone, whatever its
    /// Kind.
    /// </summary>
    public VallaraTimestamp(DateTime dt) : this(dt, VallaraTimeZone.CurrentTimeZone)
     {}

    /// <summary>
    /// Only whole seconds are given. The value goes through the machine's local time and then back
    /// through VallaraTimeZone.CurrentTimeZone.
    /// </summary>
    public static VallaraTimestamp FromUnixTime(long unixTime) {
      DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      return new VallaraTimestamp(origin.AddSeconds(unixTime).ToLocalTime(), VallaraTimeZone.CurrentTimeZone);
    }

    /// <summary>
    /// DateTime.Now is the machine's local clock, which is then read through CurrentTimeZone.
    /// </summary>
    public VallaraTimestamp() : this(DateTime.Now)
    {}

    /// <summary>
    /// The fields are a wall-clock time in CurrentTimeZone. Invalid field values throw
    /// ArgumentOutOfRangeException from the DateTime constructor.
    /// </summary>
    public VallaraTimestamp(int year, int month, int day, int hour, int minute, int second) : 
                                       this(new DateTime(year, month, day, hour, minute, second))
     {}

    public VallaraTimestamp(int year, int month, int day, int hour, int minute, 
                        int second, int millisecond) : 
                                       this(new DateTime(year, month, day, hour, minute, 
                                                         second, millisecond))
    {}

    /// <summary>
    /// A null tz stores the fields as a UTC wall clock, with no offset applied.
    /// </summary>
    public VallaraTimestamp(int year, int month, int day, int hour, int minute, int second,
                        int millisecond, VallaraTimeZone tz) : 
                                       this(new DateTime(year, month, day, hour, minute, second,
                                                         millisecond), tz)
    {}

    /// <summary>
    /// millis is used exactly as stored, on the same scale that Millis returns, so new
    /// VallaraTimestamp(ts.Millis) equals ts.
    /// </summary>
    public VallaraTimestamp(long millis) { _millis = millis; }

    public static VallaraTimestamp MakeFromUtcNow()
    { return new VallaraTimestamp(DateTime.UtcNow, VallaraTimeZone.UTC_TIME_ZONE); }

    /// <summary>
    /// Builds a new instance on every read, and looks up the zone by name each time.
    /// </summary>
    public static VallaraTimestamp UtcNow
    { get { return new VallaraTimestamp(DateTime.UtcNow, VallaraTimeZone.GetTimeZone("UTC")); } }

    public DateTime ToDateTime(bool utc) {
      if (utc) {
        // This inverts the null-zone constructor: ticks = 10000 * (_millis -
        // DateTimeOriginMillis). The result has Kind Unspecified.
        return new DateTime(TicksPerMillisecond * (_millis - DateTimeOriginMillis));
      }
      else {
        DateTime dateTime = 
          new DateTime(TicksPerMillisecond * (_millis - DateTimeOriginMillis), DateTimeKind.Local);
        // The offset is looked up at the UTC value, and it is then added to give the wall-clock
        // time in CurrentTimeZone. The returned DateTime keeps Kind Local.
        TimeSpan utcOffset = VallaraTimeZone.CurrentTimeZone.GetUtcOffset(dateTime);
        return dateTime.Add(utcOffset);
      }
    }

    public DateTime ToDateTime() {
      return ToDateTime(false);
    }

    internal DateTime ToDateTimeWithoutMillis(bool utc) {
      // remove milliseconds
      long chopped = (_millis / 1000) * 1000;
      // Integer division truncates toward zero, so a negative count such as -1500 becomes -1000,
      // which is later in time, not -2000.
      return new VallaraTimestamp(chopped).ToDateTime(utc);
    }

    public long ToUnixTime() {
      DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      // ToDateTime() has Kind Local, so ToUniversalTime uses the machine's own zone rather than
      // CurrentTimeZone. Convert.ToInt64 rounds fractional seconds to the nearest whole number.
      return Convert.ToInt64((ToDateTime().ToUniversalTime() - origin).TotalSeconds);
    }

    public override string ToString() {
      // Shows local wall-clock time in the current culture, to whole seconds only.
      return Format(_defaultFormat);
    }

    public string ToCanonicalString() {
      // Formats the UTC value with the invariant culture. ParseCanonical reads it back with a null
      // zone, so a round trip keeps the same instant, cut to whole seconds.
      return Format(_defaultFormat, CultureInfo.InvariantCulture, true);
    }

    public VallaraDate GetDate(bool utc) {
      return new VallaraDate(ToDateTime(utc));
    }

    public VallaraTime GetTime(bool utc) {
      return new VallaraTime(ToDateTime(utc));
    }

    public VallaraDate GmtDate { get { return GetDate(true); } }

    public VallaraTime GmtTime { get { return GetTime(true); } }

    public VallaraDate LocalDate { get { return GetDate(false); } }

    public VallaraTime LocalTime { get { return GetTime(false); } }

    public VallaraTimestamp ToGmt() {
      // ToDateTime(true) yields the UTC wall clock, which the one-argument constructor then reads
      // as CurrentTimeZone time. With a +02:00 offset, the result is 7,200,000 ms earlier than
      // this value.
      return new VallaraTimestamp(ToDateTime(true));
    }

    public VallaraTimestamp ToLocal() {
      // The local wall clock is stored with a null zone, that is as if it were UTC. With a +02:00
      // offset, the result is 7,200,000 ms later than this value.
      return new VallaraTimestamp(ToDateTime(false), null);
    }

    public static string EditFormat { get {
      return VallaraDateTimeStringsBase.TimestampEditFormat;
    } }

    // IComparable implementation

    ////////////////////////////////////////////////////////////////////////////
    // The IComparable interface requires that this method return a negative  //
    // integer if this object is less than obj, zero if this object is equal  //
    // to obj, and a positive integer if this object is greater than obj.     //
    ////////////////////////////////////////////////////////////////////////////

    public int CompareTo(object obj) {
      // A null or a non-timestamp argument makes this value compare as greater (returns 1) instead
      // of throwing.
      VallaraTimestamp ts = obj as VallaraTimestamp;
      if (ts == null) return 1;
      if (_millis < ts._millis) return -1;
      if (_millis > ts._millis) return 1;
      return 0;
    }

    /// <summary>
    /// when must not be null, since its Millis is read directly.
    /// </summary>
    public bool Before(VallaraTimestamp when) { return Millis < when.Millis; }

    public bool After(VallaraTimestamp when) { return Millis > when.Millis; }

    // Object overrides

    public override bool Equals(object obj) {
      VallaraTimestamp ts = obj as VallaraTimestamp;
      if (ts == null) return false;
      return _millis == ts._millis;
    }

    /// <summary>
    /// Equal values always have equal hashes. All values within the same truncated second share one
    /// hash, for example 1,234,567 ms and 1,234,001 ms both give 1234.
    /// </summary>
    public override int GetHashCode() { return (int)(_millis/1000); }

    // C# conversions

    public static System.DateTime? 
                       ToNullableDateTime(VallaraTimestamp timestamp) {
      // The conversion is local, through CurrentTimeZone, and matches the explicit
      // Nullable<DateTime> operator.
      return timestamp == null ? null : timestamp.ToDateTime();
    }

    public static VallaraTimestamp FromNullableDateTime(System.DateTime? date) {
      if (date.HasValue) return new VallaraTimestamp(date.Value);
      return null;
    }

    public static VallaraTimestamp FromNullableDateTime(System.DateTime? date, bool utc) {
      if (date.HasValue) {
        // With utc set, the DateTime is stored as a UTC wall clock. Otherwise it is read through
        // CurrentTimeZone.
        if (utc) return new VallaraTimestamp(date.Value, null);
        return new VallaraTimestamp(date.Value);
      }
      return null;
    }

    // Properties

    public long Millis { get { return _millis; } }

    // Factory methods

    public static VallaraTimestamp Parse(string s, string fmt, VallaraTimeZone tz, CultureInfo culture) {
      // Any failure, including a null s, surfaces as VallaraException naming both s and fmt.
      try {
        // ParseExact demands an exact match of fmt. Passing a null tz to the constructor treats
        // the parsed text as UTC.
        DateTime dt = DateTime.ParseExact(s, fmt, culture);
        return new VallaraTimestamp(dt, tz);
      }
      catch(Exception e) {
        // The original exception is passed along, so the real cause stays available to the caller.
        throw new VallaraException(e, "bad timestamp: '" + s + "' does not match format '" + fmt + "'");
      }
    }

    public static VallaraTimestamp TryParse(string s, string fmt, VallaraTimeZone tz, CultureInfo culture,
                                        VallaraTimestamp defVal) {
      try {
        // Any exception from Parse gives defVal, which may itself be null.
        return Parse(s, fmt, tz, culture);
      }
      catch(Exception) {
        return defVal;
      }
    }

    /// <summary>
    /// Uses the UTC and invariant setup that ToCanonicalString writes, so canonical text
    /// round-trips without CurrentTimeZone.
    /// </summary>
    public static VallaraTimestamp ParseCanonical(string s)
    { return Parse(s, _defaultFormat, null, CultureInfo.InvariantCulture); }

    public static VallaraTimestamp TryParseCanonical(string s, VallaraTimestamp defVal)
    { return TryParse(s, _defaultFormat, null, CultureInfo.InvariantCulture, defVal); }

    /// <summary>
    /// Parses local wall-clock text in the current culture and returns null on failure.
    /// FromEditString depends on this null.
    /// </summary>
    public static VallaraTimestamp TryParse(string s, string fmt)
    { return TryParse(s, fmt, VallaraTimeZone.CurrentTimeZone, CultureInfo.CurrentCulture, null); }

    // Other date formats

    public string DayAtTimeFormat() {
      return Format(VallaraDateTimeStringsBase.TimestampDayAtTime, CultureInfo.CurrentCulture);
    }

    public string DayAtTimeFormatWithoutGmt() {
      return Format(VallaraDateTimeStringsBase.TimestampDayAtTimeWithoutGmt, CultureInfo.CurrentCulture);
    }

    public string ToLocalizedString()
    { return Format(VallaraDateTimeStringsBase.TimestampFormat, CultureInfo.CurrentCulture); }

    // Formatting

    public string Format(string fmt, CultureInfo culture, bool utc) {
      // utc chooses between the raw UTC value and the CurrentTimeZone wall clock. The other Format
      // overloads and ToString all end here.
      return ToDateTime(utc).ToString(fmt, culture);
    }

    public string Format(string fmt, CultureInfo culture) {
      return Format(fmt, culture, false);
    }

    public string Format(string fmt) {
      return Format(fmt, CultureInfo.CurrentCulture, false);
    }

    // Manipulation

    public VallaraTimestamp PlusMillis(long delta) { return new VallaraTimestamp(_millis + delta); }

    /// <summary>
    /// No overflow check is made: PlusMillis and MinusMillis just add to or subtract from the
    /// stored count.
    /// </summary>
    public VallaraTimestamp MinusMillis (long delta) { return new VallaraTimestamp(_millis - delta); }

    private VallaraDuration Subtract(VallaraTimestamp ts) {
      // ts must not be null. A later ts gives a negative duration.
      return new VallaraDuration(_millis - ts._millis, VallaraDuration.UnitEnum.Millisecond);
    }

    public VallaraTimestamp WithoutMillis() {
      // Like ToDateTimeWithoutMillis, this truncates toward zero, so a negative count moves toward
      // zero.
      return new VallaraTimestamp((_millis/1000) * 1000);
    }

    public VallaraTimestamp PlusDays (int days) {
      // The days are added to the local wall clock, and the result is then read back through
      // CurrentTimeZone. Across a one-hour offset change, one day can be 23 or 25 hours of stored
      // millis rather than 86,400,000.
      return new VallaraTimestamp(ToDateTime().AddDays(days));
    }

    public VallaraTimestamp MinusDays (int days) {
      return new VallaraTimestamp(ToDateTime().AddDays(-days));
    }

    // Work with edit parsing and formatting

    public static VallaraTimestamp FromEditString(string val) {
      // Returns null when val does not match EditFormat. EditParse turns that null into a parse
      // error.
      return VallaraTimestamp.TryParse(val, VallaraTimestamp.EditFormat);
    }

    public static string ToEditString (VallaraTimestamp val) {
      // val must not be null; the domain's EditFormat handles null before calling this.
      return val.Format(VallaraTimestamp.EditFormat);
    }

    public override TypeCode GetTypeCode() { return System.TypeCode.DateTime; }

    protected internal override System.IConvertible GetConvertible() {
      // ToDateTime(false) backs both IConvertible and IFormattable, so generic conversions see
      // local time.
      return ToDateTime();
    }

    protected internal override System.IFormattable GetFormattable() {
      return ToDateTime();
    }

    public override DateTime ToDateTime(IFormatProvider provider) { return ToDateTime(); }

    // Public members

    public static VallaraTimestamp MaxValue = new VallaraTimestamp(DateTime.MaxValue);
    /// <summary>
    /// Both values are converted through VallaraTimeZone.CurrentTimeZone when the class is initialized.
    /// </summary>
    public static VallaraTimestamp MinValue = new VallaraTimestamp(DateTime.MinValue);

    /// <summary>
    /// Adds duration.Millis as raw milliseconds, without regard to calendar or offset changes.
    /// </summary>
    public static VallaraTimestamp operator + (VallaraTimestamp ts, VallaraDuration duration)
    { return ts.PlusMillis(duration.Millis); }

    public static VallaraTimestamp operator - (VallaraTimestamp ts, VallaraDuration duration)
    { return ts.MinusMillis(duration.Millis); }

    /// <summary>
    /// ts1 is subtracted from, so a later ts1 gives a positive duration.
    /// </summary>
    public static VallaraDuration operator - (VallaraTimestamp ts1, VallaraTimestamp ts2)
    { return ts1.Subtract(ts2); }

    /// <summary>
    /// A null v1 throws NullReferenceException, while a null v2 compares as smaller through
    /// CompareTo.
    /// </summary>
    public static bool operator <= (VallaraTimestamp v1, VallaraTimestamp v2)
    { return v1.CompareTo(v2) <= 0; }

    public static bool operator >= (VallaraTimestamp v1, VallaraTimestamp v2)
    { return v1.CompareTo(v2) >= 0; }

    public static bool operator < (VallaraTimestamp v1, VallaraTimestamp v2)
    { return v1.CompareTo(v2) < 0; }

    public static bool operator > (VallaraTimestamp v1, VallaraTimestamp v2)
    { return v1.CompareTo(v2) > 0; }

    public static explicit operator Nullable<DateTime>(VallaraTimestamp ts)
    { return ts == null ? new Nullable<DateTime>() : new Nullable<DateTime>(ts.ToDateTime()); }

    /// <summary>
    /// A null nullable maps to a null reference. Any other value is read through CurrentTimeZone.
    /// </summary>
    public static explicit operator VallaraTimestamp(Nullable<DateTime> dt)
    { return !dt.HasValue ? null : new VallaraTimestamp(dt.Value); }

    // Timestamp interning: under heavy loads, we may end up with many timestamps that are equal but
    // stored in different instance. Interning makes sure that equal timestamps are also identical.
    public static VallaraTimestamp Make(VallaraTimestamp val) {
      // null passes through and is never cached.
      if (val == null) return val;
      // cache interned timestamps, so that Object.Equals can next use ReferenceEquals
      int ix = Math.Abs(val.GetHashCode() % InternedCount);
      VallaraTimestamp ts = _internedTimestamps[ix];
      // Only an equal value in the slot is reused. Otherwise the slot is overwritten and keeps the
      // most recently stored value.
      if (ts != null && ts.Equals(val)) return ts;
      _internedTimestamps[ix] = val;
      return val;
    }

    // Private members

    private readonly long _millis;

    /// <summary>
    /// Has no fractional-seconds part, so any text made with this format drops milliseconds.
    /// </summary>
    private const string _defaultFormat = @"yyyy-MM-dd HH:mm:ss";

    // Constant conversion ratios

    public const long DateTimeOriginMillis = -62135596800000; // number of millis before DateTime.MinValue
    /// <summary>
    /// One DateTime tick is 100 ns, so there are 10,000 ticks per millisecond. Ticks below one
    /// millisecond are dropped by the integer division in the constructors.
    /// </summary>
    public const long TicksPerMillisecond = 10000;

    // Interning

    private const int InternedCount = 100;
    /// <summary>
    /// Has no lock, so a slot holds whichever value was written to it last.
    /// </summary>
    private static readonly VallaraTimestamp[] _internedTimestamps = new VallaraTimestamp[InternedCount];

    // Domain

    [Serializable]
    public class Domain : VallaraGenericDomain<VallaraTimestamp> {

      internal Domain(bool isNullable) : base(13, typeof(VallaraTimestamp), null, isNullable) { }

      public override object DefaultValue { get {
        // A non-nullable domain defaults to the current UTC instant, stored with a null zone so
        // that no offset is applied. Each read gives a new value.
        return IsNullable ? null : new VallaraTimestamp(DateTime.UtcNow, null);
      } }

      public override int CompareValues(object val1, object val2) {
        // Two nulls are reference-equal and compare as 0. A single null sorts before any
        // timestamp.
        if (val1 == val2) return 0;
        if (val1 == null) return -1;
        if (val2 == null) return 1;
        return ((VallaraTimestamp) val1).CompareTo((VallaraTimestamp) val2);
      }

      // Sql handling

      public override string GetSqlTypeString(PrinoraSqlDialect dialect) {
        return dialect.TimestampTypeString;
      }

      public override void FillDbParameter(PrinoraSqlDialect dialect, IDbDataParameter parameter) {
        // Only DbType is set here. PutSqlValue sets the value.
        parameter.DbType = DbType.DateTime;
      }

      public override object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect,
                                         VallaraSqlResultSet rs, int colIndex) {
        VallaraTimestamp val = dialect.GetTimestamp(rs, colIndex);
        // Timestamps read from SQL are interned through Make, so repeated rows can share one
        // instance.
        return val == null ? null : VallaraTimestamp.Make(val);
      }

      public override string FormatSqlValue(PrinoraSqlDialect dialect, object val) {
        return dialect.FormatTimestamp((VallaraTimestamp) val);
      }

      internal override void PutSqlValue(PrinoraSqlDialect dialect, object val,
                                         System.Data.IDbDataParameter parameter) {
        dialect.PutTimestamp((VallaraTimestamp) val, parameter);
      }

      public override object ToSqlValue(object val) {
        // The SQL value is the local DateTime, through CurrentTimeZone.
        return val == null ? null : ((VallaraTimestamp)val).ToDateTime();
      }

      public override string FormatValue(object val) {
        if (val == null) {
          // A nullable domain keeps null, while a non-nullable one shows an empty string.
          return IsNullable ? null : "";
        }
        return ((VallaraTimestamp) val).ToCanonicalString();
      }

      /// <summary>
      /// A null in a nullable domain gives timestamp(''), because concatenating a null string adds
      /// nothing.
      /// </summary>
      public override string FormatConstant(object val)
      { return "timestamp('"+ FormatValue(val) + "')"; }

      public override object ParseValue(string s) {
        // An empty string on a non-nullable domain reaches ParseCanonical and throws VallaraException.
        if (IsNullable && String.IsNullOrEmpty(s)) return null;
        // Canonical text is read as UTC.
        return VallaraTimestamp.ParseCanonical(s);
      }

      public override bool IsConvertibleFrom(VallaraDomain domain) {
        // Type is compared by reference, so any string-typed domain counts as convertible in
        // addition to what the base allows.
        if ((object) domain.Type == (object) typeof(string)) return true;
        return base.IsConvertibleFrom(domain);
      }

      public override object ConvertValue(object val) {
        if (val is VallaraTimestamp || val == null) return val;
        // A DateTime is read through CurrentTimeZone, but a string is read as canonical UTC text,
        // so the two inputs are handled differently.
        if (val is DateTime) return new VallaraTimestamp((DateTime) val);
        VallaraDate date = val as VallaraDate;
        if (date != null) return date.ToTimestamp();
        string str = val as string;
        if (str != null) return VallaraTimestamp.ParseCanonical(str);
        // Any other type, for example an int, throws an internal error that names the value and
        // its class.
        throw VallaraCore.InternalError("Cannot convert to timestamp: " + val + ", class=" + val.GetType());
      }

      // Edit support

      public override string EditFormat(object val)
      { return val == null ? "" : VallaraTimestamp.ToEditString((VallaraTimestamp) val); }

      public override object EditParse(VallaraPropertyContainer obj, string propertyName,
                                       string val, VallaraErrorContainer errors) {
        // val must not be null. Text not matching EditFormat yields null and a parse error.
        if (val.Length == 0) return DefaultValue;
        VallaraTimestamp ts = VallaraTimestamp.FromEditString(val);
        // The error is recorded, but null is still returned, so the caller gets no value for the
        // property.
        if (ts == null) AddParseError(obj, propertyName, val, new VallaraException("Invalid timestamp: " + val), errors);
        return ts;
      }

      public override void AddPropertyConstraints(VallaraEvaluationContext evalContext, object obj,
                                                  VallaraExpression expression, string bindingName,
                                                  VallaraValidateConstraints constraints) {
        base.AddPropertyConstraints(evalContext, obj, expression, bindingName, constraints);
        // Clients check input against the same EditFormat that EditParse uses, and the message
        // shows that format.
        constraints.AddDateValidation(bindingName, VallaraTimestamp.EditFormat,
                                      String.Format(VallaraDateTimeStringsBase.InvalidDateTimeFormat,
                                                    VallaraTimestamp.EditFormat));
      }

      // SData

      public override string SDataType { get { return "dateTime"; } }

      ////////////////////////////////////////////////////////////////////////////////////////////////
      // _sdataFormat is a non-Universal ISO 8601 form. It specifies sortable prefix hours, minutes,
      // and seconds, plus the time zone offset expressed as local time to Coordinated Universal Time
      // (UTC) ("yyyy'-'MM'-'dd'T'HH':'mm':'sszzz"). The following examples display output created
      // using this format to represent 7:45 P.M. (preceded by two spaces) on May 17, 2002 in the
      // Pacific time zone:
      //    2002-05-17T19:45:00-08:00
      // _sdataFormatUtc is a Universal ISO 8601 pattern that specifies sortable prefix hours,
      // minutes, and seconds that are expressed as UTC ("yyyy'-'MM'-'dd'T'HH':'mm':'ssZ").
      // The following example displays output created using this format to represent the same time
      // as above:
      //    2002-05-18T03:45:00Z

      private const string _sdataFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'sszzz";
      /// <summary>
      /// Chosen in SDataParse when the text ends in 'Z'.
      /// </summary>
      private const string _sdataFormatUtc = "yyyy'-'MM'-'dd'T'HH':'mm':'ssZ";

      public override string SDataFormat(object val) {
        // The DateTime has Kind Local, so zzz prints the machine's local offset, while the digits
        // come from CurrentTimeZone.
        return val == null ? null : ((VallaraTimestamp) val).ToDateTime().ToString(_sdataFormat, CultureInfo.InvariantCulture);
      }

      public override object SDataParse(string str) {
        if (str == null) return null;
        // An empty string throws IndexOutOfRangeException. With either pattern, ParseExact returns
        // the machine's local time, which the constructor then reads in
        // VallaraTimeZone.CurrentTimeZone.
        if (str[str.Length-1] == 'Z') return new VallaraTimestamp(DateTime.ParseExact(
          str, _sdataFormatUtc, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal));
        // Text with an explicit offset is parsed with that offset. AssumeUniversal only matters
        // when the text has none.
        return new VallaraTimestamp(DateTime.ParseExact(str, _sdataFormat, CultureInfo.InvariantCulture,
                                                    DateTimeStyles.AssumeUniversal));
      }

      // ComponentModel

      public override Type ComponentModelType { get { return typeof(DateTime); } }

      public override object ConvertToComponentModelType(object val) {
        var ts = val as VallaraTimestamp;
        // Anything other than a timestamp, including null, is returned unchanged.
        if (ts != null) return ts.ToDateTime();
        return val;
      }

      // Soap

      private const string _soapFormat  = "yyyy-MM-ddTHH:mm:ss.fffffffzzz";

      public override string SoapFormat(object val) {
        // Seven fraction digits are written, but only milliseconds are stored, so the last four
        // digits are always 0.
        return val == null ? null : ((VallaraTimestamp) val).ToDateTime().ToString(_soapFormat, CultureInfo.InvariantCulture);
      }

      public override object SoapParse(string str) {
        // Sub-millisecond ticks in the text are cut off by the constructor's division.
        return str == null ? null : new VallaraTimestamp(DateTime.ParseExact(str, _soapFormat, CultureInfo.InvariantCulture));
      }
    }

    /// <summary>
    /// Zero ticks, the same instant as DateTime.MinValue.
    /// </summary>
    public static readonly DateTime DateTimeNull = new DateTime(0);

    /// <summary>
    /// Both domains are shared singletons. DefaultDomain accepts null, and NotNullableDomain
    /// defaults to the current instant.
    /// </summary>
    public static readonly VallaraTimestamp.Domain DefaultDomain = new VallaraTimestamp.Domain(true);
    public static readonly VallaraTimestamp.Domain NotNullableDomain = new VallaraTimestamp.Domain(false);

    // to be used for synchronization timestamps: NotNullable with DefaultValue = null!
    public sealed class SynchronizationDomainClass : VallaraTimestamp.Domain {
      /// <summary>
      /// Built with isNullable true, so empty text parses to null and a null formats as null.
      /// </summary>
      internal SynchronizationDomainClass() : base(true) {}
      /// <summary>
      /// The default is null even when a nullable domain's base rule would change, so an empty edit
      /// always gives null.
      /// </summary>
      public override object DefaultValue { get { return null; } }
    }

    public static readonly SynchronizationDomainClass SynchronizationDomain
      = new SynchronizationDomainClass();

    /// <summary>
    /// Parsed canonically with a null zone, so the wall-clock text is stored as UTC, unaffected by
    /// CurrentTimeZone.
    /// </summary>
    public static readonly VallaraTimestamp LongAgo = ParseCanonical("1900-01-01 00:00:00");
  }
}

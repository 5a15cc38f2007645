/*
 * Integer support for the kernel: boxing with a shared cache of small values, parsing of whole
 * texts or of a run of digits at a parse position, hexadecimal text, and little-endian byte
 * layout. The nested Domain describes one integer width (byte, sbyte, short, int or long) with
 * optional bounds, and handles its conversion, comparison, formatting, arithmetic, SQL mapping and
 * validation. Domains come from MakeDomain, which builds a key from the type, nullability and any
 * narrowed range, and reuses a domain found under that key before constructing a new one. Every
 * domain computes in long and boxes results back to its own width with the helpers above.
 */
using System;
using System.Data;
using System.Globalization;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Helpers and domains of integer values. Byte and sbyte values are kept boxed as int
    /// (BoxByteAsInt), short, int and long in their own type. Small ints are boxed once.
    /// </summary>
    [VallaraScriptable]
    public abstract class VallaraInteger : VallaraStatic
    {
        public const int MaxValue = int.MaxValue;
        public const int MinValue = int.MinValue;
        public const long MaxLongValue = long.MaxValue;

        /// <summary>
        /// The cached range is -128 to 1023, so the cache holds 1023 - (-128) + 1 = 1152 boxes.
        /// </summary>
        private const int _INTERNED_MIN = -128;
        private const int _INTERNED_MAX = 1023;
        /// <summary>
        /// Slot i holds the boxed value i + _INTERNED_MIN. It is filled once, during type
        /// initialization.
        /// </summary>
        private static readonly object[] _interned = _makeInterned();
        private static readonly object _longZero = 0L;

        private static object[] _makeInterned()
        {
            object[] a = new object[_INTERNED_MAX - _INTERNED_MIN + 1];
            // a[0] holds -128 and a[1151] holds 1023.
            for (int i = 0; i < a.Length; i++)
                a[i] = i + _INTERNED_MIN;
            return a;
        }

        // ----------------------------
        // Boxing
        // ----------------------------

        public static object Box(int val)
        {
            // Box(5) returns _interned[133], the same object on every call, while Box(2000)
            // allocates a new box. Reference equality therefore holds only for cached values.
            if (val >= _INTERNED_MIN && val <= _INTERNED_MAX)
                return _interned[val - _INTERNED_MIN];
            return val;
        }

        public static object BoxLong(long val)
        {
            // Only zero shares a single box; every other long gets a new one.
            return val == 0 ? _longZero : val;
        }

        public static object BoxByteAsInt(byte val)
        {
            // Every byte value (0 to 255) lies inside the cache, so the result is always a shared
            // boxed int, never a boxed byte.
            return Box(val);
        }

        public static int Unbox(object obj)
        {
            // Unboxing needs the exact type, so a boxed long, short or byte throws
            // InvalidCastException here.
            return (int)obj;
        }

        public static long UnboxLong(object obj)
        {
            return (long)obj;
        }

        public static short UnboxShort(object obj)
        {
            return (short)obj;
        }

        /// <summary>A byte kept boxed as int (or as byte) back to byte.</summary>
        public static byte UnboxByte(object obj)
        {
            // Accepts a boxed byte or a boxed int; any other boxed type throws
            // InvalidCastException.
            return obj is byte ? (byte)obj : (byte)(int)obj;
        }

        public static bool IsBoxed(object val)
        {
            // Only a boxed int counts; a boxed long, short or byte gives false.
            return val is int;
        }

        /// <summary>Converts a number or a numeric text to a boxed int; false when it cannot.</summary>
        public static bool TryConvert(object val, out object result)
        {
            // Every exception, from Parse or from Convert, is caught and turned into a false
            // return with a null result.
            try
            {
                // A boxed int is passed through as given rather than re-taken from the cache. Text
                // goes through Parse, so bad text throws VallaraException and lands in the catch.
                // Other values use Convert.ToInt32, which gives 0 for null and rounds doubles to
                // the nearest even number (2.5 becomes 2).
                if (val is int)
                    result = val;
                else if (val is string)
                    result = Box(Parse((string)val));
                else
                    result = Box(System.Convert.ToInt32(val, CultureInfo.InvariantCulture));
                return true;
            }
            catch (Exception)
            {
                result = null;
                return false;
            }
        }

        // ----------------------------
        // Parsing and formatting
        // ----------------------------

        public static int Parse(string str)
        {
            int val;
            // NumberStyles.Integer allows surrounding whitespace and one leading sign, but no
            // separators or decimal point. " 42 " parses, while "4,2" and null throw.
            if (int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out val))
                return val;
            throw new VallaraException("Invalid integer value: " + str);
        }

        /// <summary>Like Parse, but null or an unreadable text gives defValue.</summary>
        public static int Parse(string str, int defValue)
        {
            int val;
            // Parse("x", 7) and Parse(null, 7) both give 7.
            if (str != null && int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out val))
                return val;
            return defValue;
        }

        /// <summary>Reads an optionally signed run of digits at pos.</summary>
        public static int Parse(string str, VallaraParsePosition pos)
        {
            // The bounds passed in keep the result within the int range, so the cast cannot lose
            // digits.
            return (int)_parseAt(str, pos, int.MinValue, int.MaxValue);
        }

        public static long ParseLong(string str, VallaraParsePosition pos)
        {
            return _parseAt(str, pos, long.MinValue, long.MaxValue);
        }

        private static long _parseAt(string str, VallaraParsePosition pos, long min, long max)
        {
            // start is read after ParseSpaces has run on pos.
            VallaraString.ParseSpaces(str, pos);
            int start = pos.Index, i = start;
            // At most one sign is taken.
            if (i < str.Length && (str[i] == '-' || str[i] == '+'))
                i++;
            // digits is the index of the first digit, so i == digits means no digit followed.
            // char.IsDigit also accepts non-ASCII decimal digits, which long.TryParse then
            // rejects, so those throw.
            int digits = i;
            while (i < str.Length && char.IsDigit(str[i]))
                i++;
            string num = str.Substring(start, i - start);
            long val;
            // Example: "  -12abc" at index 0 gives start 2 and i 5. num is "-12", the result is
            // -12, and pos.Index becomes 5. For the int overload, "99999999999" parses as a long
            // but exceeds max and throws. pos.Index is only written by this method on success.
            if (i == digits || !long.TryParse(num, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out val) || val < min || val > max)
                throw new VallaraException("Invalid integer value: " + str.Substring(start));
            pos.Index = i;
            return val;
        }

        public static int ParseHex(string str)
        {
            // No "0x" prefix and no sign are accepted. "ff" gives 255, and "FFFFFFFF" gives -1
            // because the digits are read as the raw 32 bits.
            return int.Parse(str, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
        }

        /// <summary>Lower-case hexadecimal digits, without leading zeros.</summary>
        public static string ToHexString(int val)
        {
            // Negative values print their two's-complement bits, so -1 gives "ffffffff", which
            // ParseHex reads back as -1.
            return val.ToString("x", CultureInfo.InvariantCulture);
        }

        // ----------------------------
        // Binary layout (little-endian), used by VallaraZipDiff
        // ----------------------------

        public static void WriteShort(short val, byte[] buf, int offset)
        {
            // Low byte first: 0x1234 writes 0x34 at offset and 0x12 at offset + 1. The buffer must
            // have room, or IndexOutOfRangeException is thrown.
            buf[offset] = (byte)val;
            buf[offset + 1] = (byte)(val >> 8);
        }

        public static void WriteInt(int val, byte[] buf, int offset)
        {
            // Shifting by 8 * i brings byte i to the bottom, and the byte cast keeps only those 8
            // bits.
            for (int i = 0; i < 4; i++)
                buf[offset + i] = (byte)(val >> (8 * i));
        }

        public static void WriteLong(long val, byte[] buf, int offset)
        {
            for (int i = 0; i < 8; i++)
                buf[offset + i] = (byte)(val >> (8 * i));
        }

        /// <summary>The short at offset, sign-extended (so a written -1 reads back as -1).</summary>
        public static short ReadShort(byte[] buf, int offset)
        {
            // Bytes FF FF combine into the int 65535, and the short cast turns that into -1.
            return (short)(buf[offset] | (buf[offset + 1] << 8));
        }

        public static int ReadInt(byte[] buf, int offset)
        {
            int val = 0;
            // Reads from the highest byte down, shifting earlier bytes left. Bytes 78 56 34 12
            // give 0x12345678. Each byte widens without sign extension, so the OR adds only its 8
            // bits.
            for (int i = 3; i >= 0; i--)
                val = (val << 8) | buf[offset + i];
            return val;
        }

        public static long ReadLong(byte[] buf, int offset)
        {
            long val = 0;
            // Same scheme as ReadInt over eight bytes; bytes FF×8 give -1.
            for (int i = 7; i >= 0; i--)
                val = (val << 8) | buf[offset + i];
            return val;
        }

        // This part must go at the end, because statics are loaded according to the declaration order.
        public static readonly Domain ByteDomain = Domain.MakeDomain(typeof(byte), byte.MinValue, byte.MaxValue, false);
        /// <summary>
        /// Each standard domain uses the full range of its type, so its key carries no range
        /// suffix.
        /// </summary>
        public static readonly Domain SByteDomain = Domain.MakeDomain(typeof(sbyte), sbyte.MinValue, sbyte.MaxValue, false);
        public static readonly Domain Int16Domain = Domain.MakeDomain(typeof(short), short.MinValue, short.MaxValue, false);
        public static readonly Domain Int32Domain = Domain.MakeDomain(typeof(int), int.MinValue, int.MaxValue, false);
        public static readonly Domain Int64Domain = Domain.MakeDomain(typeof(long), long.MinValue, long.MaxValue, false);
        /// <summary>
        /// Same width and range as Int64Domain but nullable, so its key is built from long? and
        /// differs.
        /// </summary>
        public static readonly Domain NullableInt64Domain = Domain.MakeDomain(typeof(long), long.MinValue, long.MaxValue, true);

        /// <summary>
        /// Integers of one CLR width (byte, sbyte, short, int, long) between MinValue and MaxValue.
        /// Every width shares the Int32 type code.
        /// </summary>
        [Serializable]
        public sealed class Domain : VallaraDomain
        {
            /// <summary>
            /// Always the non-nullable width, even for nullable domains.
            /// </summary>
            private readonly Type _valueType;
            private readonly long _minValue;
            private readonly long _maxValue;

            /// <summary>
            /// All widths pass the Int32 type code to the base, and a nullable domain passes
            /// Nullable&lt;T&gt; as its CLR type.
            /// </summary>
            private Domain(Type valueType, long minValue, long maxValue, string key, bool isNullable)
                : base(VallaraTypeCode.Int32, isNullable ? typeof(Nullable<>).MakeGenericType(valueType) : valueType, key, isNullable)
            {
                _valueType = valueType;
                _minValue = minValue;
                _maxValue = maxValue;
            }

            /// <summary>
            /// The domain of valueType (a non-nullable integer type) bounded by minValue and
            /// maxValue, made once per key. The full range of the type gives the type's plain
            /// domain.
            /// </summary>
            public static Domain MakeDomain(Type valueType, long minValue, long maxValue, bool isNullable)
            {
                // typeof(int?) is treated as int; nullability comes only from isNullable.
                Type t = Nullable.GetUnderlyingType(valueType) ?? valueType;
                long typeMin, typeMax;
                _range(t, out typeMin, out typeMax);
                // The bounds are clamped to the type. MakeDomain(typeof(byte), -5, 1000, false)
                // becomes 0..255, which is the full range, so it gets the same key as ByteDomain.
                // A narrower range such as 1..10 adds "1..10" to the key.
                minValue = Math.Max(minValue, typeMin);
                maxValue = Math.Min(maxValue, typeMax);
                Type keyType = isNullable ? typeof(Nullable<>).MakeGenericType(t) : t;
                string key = (minValue == typeMin && maxValue == typeMax)
                    ? VallaraDomain.MakeKey(keyType, isNullable, null)
                    : VallaraDomain.MakeKey(keyType, isNullable, minValue + ".." + maxValue);
                // A domain already found under the key is returned instead of a new one, so equal
                // requests can share one instance.
                Domain dom = VallaraDomain.Lookup(key) as Domain;
                if (dom == null)
                    dom = new Domain(t, minValue, maxValue, key, isNullable);
                return dom;
            }

            private static void _range(Type t, out long min, out long max)
            {
                // Any other type, such as decimal, throws VallaraException, so MakeDomain only
                // accepts these five widths.
                if (t == typeof(byte)) { min = byte.MinValue; max = byte.MaxValue; }
                else if (t == typeof(sbyte)) { min = sbyte.MinValue; max = sbyte.MaxValue; }
                else if (t == typeof(short)) { min = short.MinValue; max = short.MaxValue; }
                else if (t == typeof(int)) { min = int.MinValue; max = int.MaxValue; }
                else if (t == typeof(long)) { min = long.MinValue; max = long.MaxValue; }
                else throw new VallaraException("not an integer type: " + t);
            }

            public static string GetTypeErrorMessage()
            {
                return VallaraCoreStringsBase.InvalidNumberFormat;
            }

            /// <summary>
            /// These are the bounds after clamping, and they may be narrower than the type.
            /// </summary>
            public long MinValue { get { return _minValue; } }
            public long MaxValue { get { return _maxValue; } }

            private bool _isLong { get { return _valueType == typeof(long); } }
            private bool _isShort { get { return _valueType == typeof(short); } }

            public override bool IsPrimitiveType { get { return true; } }

            public override bool IgnoreXmlNull() { return true; }

            public override bool NeedsSqlQuotes() { return false; }

            public override bool IsEditFormatNumeric { get { return true; } }

            public override int StorageSize
            {
                // Example: an sbyte domain reports 1 byte and a short domain reports 2.
                get { return _isLong ? 8 : _valueType == typeof(int) ? 4 : _isShort ? 2 : 1; }
            }

            public override VallaraDomain MakeNullable()
            {
                // Keeps width and bounds, adding only nullability.
                return MakeDomain(_valueType, _minValue, _maxValue, true);
            }

            /// <summary>The value in this domain's boxed form (long, short, or int for the other widths).</summary>
            private object _box(long val)
            {
                // A short domain gives a boxed short. A byte, sbyte or int domain gives a boxed
                // int, shared from the cache for -128 to 1023.
                if (_isLong)
                    return BoxLong(val);
                if (_isShort)
                    return (short)val;
                return Box((int)val);
            }

            private static long _toLong(object val)
            {
                // Convert.ToInt64 accepts any boxed width, so a boxed short 3 and a boxed int 3
                // compare and format alike. Null gives 0.
                return System.Convert.ToInt64(val, CultureInfo.InvariantCulture);
            }

            public override object DefaultValue
            {
                // A non-nullable domain defaults to zero in its own boxed form.
                get { return IsNullable ? null : _box(0); }
            }

            public override int CompareValues(object val1, object val2)
            {
                // The same reference, including both null or one cached box, gives 0 without
                // conversion. Null sorts before any value.
                if (object.ReferenceEquals(val1, val2))
                    return 0;
                if (val1 == null)
                    return -1;
                if (val2 == null)
                    return 1;
                return _toLong(val1).CompareTo(_toLong(val2));
            }

            public override object ParseValue(string s)
            {
                // On a nullable domain, null or empty text gives null. On a non-nullable domain,
                // empty text fails to parse and throws VallaraException.
                if (IsNullable && string.IsNullOrEmpty(s))
                    return null;
                long val;
                // The text is parsed as a long first, so "300" in a byte domain passes here and
                // then fails in ConvertValue with OverflowException.
                if (!long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out val))
                    throw new VallaraException(GetTypeErrorMessage() + ": " + s);
                return ConvertValue(val);
            }

            public override string FormatValue(object val)
            {
                // Null formats as "" on a non-nullable domain.
                if (val == null)
                    return IsNullable ? null : "";
                return _toLong(val).ToString(CultureInfo.InvariantCulture);
            }

            /// <summary>Numbers and numeric texts; a value out of the type's range throws OverflowException.</summary>
            public override object ConvertValue(object val)
            {
                if (val == null)
                    return DefaultValue;
                // Text is trimmed and parsed with long.Parse, which throws FormatException on bad
                // text. Other values go through Convert.ToInt64.
                long l = val is string ? long.Parse(((string)val).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture) : _toLong(val);
                long typeMin, typeMax;
                _range(_valueType, out typeMin, out typeMax);
                // Only the type range is checked here. A byte domain bounded to 1..10 still
                // converts 50; the domain bounds are enforced by ValidateRules and
                // AddPropertyConstraints.
                if (l < typeMin || l > typeMax)
                    throw new OverflowException(l + " does not fit in " + _valueType.Name);
                return _box(l);
            }

            public override string GetSqlTypeString(PrinoraSqlDialect dialect)
            {
                // The SQL type follows the width, and sbyte falls through to ByteTypeString.
                if (_isLong)
                    return dialect.LongTypeString;
                if (_valueType == typeof(int))
                    return dialect.IntegerTypeString;
                if (_isShort)
                    return dialect.ShortTypeString;
                return dialect.ByteTypeString;
            }

            public override object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
            {
                // A null column is only detected for nullable domains.
                if (IsNullable && rs.IsNull(colIndex))
                    return null;
                if (_isLong)
                    return BoxLong(dialect.GetLong(rs, colIndex));
                if (_valueType == typeof(int))
                    return Box(dialect.GetInt(rs, colIndex));
                if (_isShort)
                    return dialect.GetShort(rs, colIndex);
                if (_valueType == typeof(byte))
                    return BoxByteAsInt(dialect.GetByte(rs, colIndex));
                // Only sbyte reaches here; it is read as a short and boxed as an int.
                return Box(dialect.GetShort(rs, colIndex));
            }

            public override void FillDbParameter(PrinoraSqlDialect dialect, IDbDataParameter parameter)
            {
                // sbyte maps to Int16, matching PutSqlValue, which sends sbyte values as short.
                if (_isLong)
                    parameter.DbType = DbType.Int64;
                else if (_valueType == typeof(int))
                    parameter.DbType = DbType.Int32;
                else if (_isShort)
                    parameter.DbType = DbType.Int16;
                else if (_valueType == typeof(byte))
                    parameter.DbType = DbType.Byte;
                else
                    parameter.DbType = DbType.Int16;
            }

            internal override void PutSqlValue(PrinoraSqlDialect dialect, object val, IDbDataParameter parameter)
            {
                // A byte domain's value may be a boxed int or a boxed byte, and UnboxByte accepts
                // both.
                if (val == null)
                    parameter.Value = DBNull.Value;
                else if (_valueType == typeof(byte))
                    parameter.Value = UnboxByte(val);
                else if (_valueType == typeof(sbyte))
                    parameter.Value = (short)_toLong(val);
                else
                    parameter.Value = val;
            }

            public override object EvalUnary(VallaraOperator op, object val)
            {
                // Null propagates unchanged.
                if (val == null)
                    return null;
                switch (op.Code)
                {
                    // Only unary minus is handled; any other operator raises an internal error.
                    case VallaraOperator.Minus: return _box(-_toLong(val));
                }
                throw VallaraCore.InternalError("Invalid op: " + op);
            }

            public override object EvalBinary(VallaraOperator op, object val1, object val2)
            {
                // Null in either operand gives null.
                if (val1 == null || val2 == null)
                    return null;
                // Operands of any width are widened to long, and the result is boxed back to this
                // domain's width. Divide truncates toward zero (7 / 2 = 3, -7 / 2 = -3), and a
                // zero divisor throws DivideByZeroException.
                long x = _toLong(val1);
                long y = _toLong(val2);
                switch (op.Code)
                {
                    case VallaraOperator.Plus: return _box(x + y);
                    case VallaraOperator.Minus: return _box(x - y);
                    case VallaraOperator.Multiply: return _box(x * y);
                    case VallaraOperator.Divide: return _box(x / y);
                }
                throw VallaraCore.InternalError("Invalid op: " + op);
            }

            public override void AddPropertyConstraints(VallaraEvaluationContext evalContext, object obj, VallaraExpression expression, string bindingName, VallaraValidateConstraints constraints)
            {
                base.AddPropertyConstraints(evalContext, obj, expression, bindingName, constraints);
                // Bounds are written in invariant culture. For 1..10 the range message ends with
                // ": 1;10".
                string min = _minValue.ToString(CultureInfo.InvariantCulture);
                string max = _maxValue.ToString(CultureInfo.InvariantCulture);
                constraints.AddTypeValidation(bindingName, VallaraValidateElement.FieldTypeEnum.Integer, GetTypeErrorMessage());
                constraints.AddRangeValidation(bindingName, VallaraValidateElement.FieldTypeEnum.Integer, min, max, GetTypeErrorMessage() + ": " + min + ";" + max);
            }

            internal override void ValidateRules(VallaraBaseObject instance, string fieldName, VallaraProperty.ValueGetterDelegate valueGetter, VallaraErrorContainer errors)
            {
                // The base rules run first, then this domain's range check.
                base.ValidateRules(instance, fieldName, valueGetter, errors);
                object val = valueGetter();
                if (val == null)
                    return;
                long l = _toLong(val);
                // A value can fail only one side: below the minimum gives the greater-or-equal
                // message, above the maximum the lower-or-equal one.
                if (l < _minValue)
                    errors.Add(new VallaraError(VallaraError.SeverityEnum.Error, instance, fieldName, VallaraCoreStrings.NumberMustBeGreaterThanOrEqual(_minValue)));
                else if (l > _maxValue)
                    errors.Add(new VallaraError(VallaraError.SeverityEnum.Error, instance, fieldName, VallaraCoreStrings.NumberMustBeLowerThanOrEqual(_maxValue)));
            }

            public override string SourceString
            {
                get
                {
                    // A domain is named by its field only when it is the very instance held there.
                    // Anything else, including NullableInt64Domain, gets the MakeDomain call text.
                    // For example, byte 1..10 gives
                    // "VallaraInteger.Domain.MakeDomain(typeof(Byte), 1, 10, false)".
                    if (this == Int32Domain) return typeof(VallaraInteger).Name + ".Int32Domain";
                    if (this == Int64Domain) return typeof(VallaraInteger).Name + ".Int64Domain";
                    if (this == Int16Domain) return typeof(VallaraInteger).Name + ".Int16Domain";
                    if (this == ByteDomain) return typeof(VallaraInteger).Name + ".ByteDomain";
                    if (this == SByteDomain) return typeof(VallaraInteger).Name + ".SByteDomain";
                    return typeof(VallaraInteger).Name + ".Domain.MakeDomain(typeof(" + _valueType.Name + "), " + _minValue + ", " + _maxValue + ", " + (IsNullable ? "true" : "false") + ")";
                }
            }

            public override string SDataType
            {
                // sbyte is also reported as "byte".
                get { return _isLong ? "long" : _isShort ? "short" : _valueType == typeof(int) ? "int" : "byte"; }
            }
        }
    }
}

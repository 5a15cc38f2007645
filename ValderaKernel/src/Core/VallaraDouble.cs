/*
 * Converts between double values and text, boxes doubles through a small reuse cache, and defines
 * the Domain type through which the kernel compares, formats, parses, reads from SQL and evaluates
 * double values. Text parsing uses the invariant culture and also accepts the words infinity,
 * -infinity and nan. Display formatting builds the digits itself from a scaled, rounded long and
 * inserts the separators taken from VallaraCoreStringsBase. Newly produced values go through Box,
 * so near-zero results share the Zero instance and repeated values often share one box.
 * DefaultDomain and NullableDomain are the two Domain instances handed out: one rejects null and
 * one accepts it.
 */
using System;
using System.Globalization;
using System.Data;
using System.Text;
using System.Xml.Schema;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Expressions;

namespace Valdera.Kernel.Core
{
    public abstract class VallaraDouble : VallaraReal
    {
        /// <summary>
        /// Number of slots in the _interned box cache; Box picks a slot from the value's hash code
        /// modulo this count.
        /// </summary>
        private const int _INTERNED_COUNT = 100;

        // ----------------------------
        // Parsing and formatting
        // ----------------------------

        static private double _parse(string str, double? defValue)
        {
            double val;
            // The invariant culture makes '.' the decimal point and ',' the thousands separator,
            // whatever the machine settings; surrounding spaces, a sign and an exponent are
            // accepted. When that fails, the words infinity, -infinity and nan in any case are
            // tried, then defValue is returned if given, else VallaraException is thrown.
            if (Double.TryParse(str, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
                NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint |
                NumberStyles.AllowThousands | NumberStyles.AllowExponent,
                CultureInfo.InvariantCulture, out val))
                return val;
            else if (str.Equals("infinity", StringComparison.InvariantCultureIgnoreCase))
                return Double.PositiveInfinity;
            else if (str.Equals("-infinity", StringComparison.InvariantCultureIgnoreCase))
                return Double.NegativeInfinity;
            else if (str.Equals("nan", StringComparison.InvariantCultureIgnoreCase))
                return Double.NaN;
            else if (defValue != null)
                return defValue.Value;
            else
                throw new VallaraException("Invalid real value: " + str);
        }

        /// <summary>
        /// Strict parse: throws VallaraException on text that is neither a number nor one of the
        /// infinity or nan words.
        /// </summary>
        static public new double Parse(string str)
        {
            return _parse(str, null);
        }

        /// <summary>
        /// Same rules as the strict Parse, but returns defValue instead of throwing on unreadable
        /// text.
        /// </summary>
        static public double Parse(string str, double defValue)
        {
            return _parse(str, defValue);
        }

        static public double Parse(string str, VallaraParsePosition pos)
        {
        	// Only the numeric text that ParseNumber finds at pos is parsed, with the invariant
        	// culture; any failure is rethrown as VallaraException carrying that text and the
        	// original exception.
        	string numstr = VallaraString.ParseNumber(str, pos);
            try
            {
                return Double.Parse(numstr, CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw new VallaraException(e, "Invalid real value: " + numstr);
            }
        }

        static public double ParseLenient(string str)
        {
            // Turns every comma into a point before the strict parse, so '3,5' is read as 3.5.
            return Parse(str.Replace(',', '.'));
        }

        static public double ParseLenient(string str, double defValue)
        {
            return Parse(str.Replace(',', '.'), defValue);
        }

        /// <summary>
        /// Builds the display text by hand from a scaled integer rather than a .NET format string,
        /// so the separators come from VallaraCoreStringsBase. NaN and infinities fall back to
        /// double.ToString, negatives are formatted as their absolute value behind a '-', and a
        /// non-null unit is appended after a space.
        /// </summary>
        static public string Format(double val, int prec, string unit)
        {
            StringBuilder buf = new StringBuilder("");
            if (IsNaN(val) || Double.IsInfinity(val))
                return val.ToString();
            else if (val < 0)
                return ("-" + Format(-val, prec, unit));
            else
            {
                // Adding 1e-10 pushes exact halves past the midpoint, since Math.Round otherwise
                // rounds them to even: 0.125 with prec 2 gives 12.5 + 1e-10, which rounds to 13
                // instead of 12.
                long value = (long) Math.Round(val * Math.Pow(10.0, prec) + 1e-10);
                buf.Append(value);
                // Pads with leading zeros until at least one digit sits before the fraction: 0.05
                // with prec 2 gives '5', padded to '005', later split into '0' and '05'.
                while (!((buf.ToString().Length > prec)))
                    buf.Insert(0, "0");
                if (prec > 0)
                {
                    StringBuilder result = new StringBuilder();
                    // The last prec digits become the fraction and only the integer part is
                    // grouped: 1234567.891 with prec 2 gives 123456789, then '1,234,567', the
                    // decimal separator and '89' (shown with ',' as thousands separator).
                    result.Append(_thousandsFormat(buf.ToString().Substring(0, buf.ToString().Length - prec)));
                    result.Append(VallaraCoreStringsBase.DecimalSeparator);
                    result.Append(buf.ToString().Substring(buf.ToString().Length - prec));
                    buf = new StringBuilder(result.ToString());
                }
                else
                {
                    buf = new StringBuilder(_thousandsFormat(buf.ToString()));
                }
                
                if (unit != null)
                {
                    buf.Append(" ");
                    buf.Append(unit);
                }
                
                return buf.ToString();
            }
        }

        /// <summary>
        /// Inserts the thousands separator every three digits counted from the right, stepping i
        /// down by 3 while i &gt; 0 so no separator lands in front: '1234567' becomes '1234' + sep
        /// + '567', then '1' + sep + '234' + sep + '567'. A leading '-' is removed first and
        /// restored at the end so it is not counted as a digit. The string must not be empty.
        /// </summary>
        static private string _thousandsFormat(string str)
        {
            bool negate = false;
            if (str[0] == '-')
            {
                str = str.Substring(1, str.Length - 1);
                negate = true;
            }
            for (int i = str.Length - 3; i > 0; i -= 3)
            {
                StringBuilder result = new StringBuilder();
                result.Append(str.Substring(0, i));
                result.Append(VallaraCoreStringsBase.ThousandsSeparator);
                result.Append(str.Substring(i));
                str = result.ToString();
            }
            return negate ? "-" + str : str;
        }


        /// <summary>
        /// Formats with the given precision, then trims up to precision trailing zero decimals.
        /// With '.' as separator, 2.5 at precision 2 gives '2.50' and then '2.5'. For 3, '3.00' has
        /// all its decimals zero, so one more character, the separator, is cut and '3' remains;
        /// that extra cut assumes a one-character decimal separator.
        /// </summary>
        static public string QuantityFormat(double qty, int precision)
        {
            string strQty = Format(qty, precision, null);
            if (precision >= 1 && strQty.Length >= precision + 1)
            {
                // Truncate trailing 0s.
                int zeroCount;
                for (
                    zeroCount = 0;
                    zeroCount < precision && strQty[strQty.Length - zeroCount - 1] == '0';
                    zeroCount++)
                {
                }
                if (zeroCount == precision)
                    zeroCount++; // No decimal digit left: drop the decimal point too.
                return strQty.Substring(0, strQty.Length - zeroCount);
            }
            else
                return strQty;
        }

        static public string PercentFormat(double val, bool addPercent)
        {
            // val is printed as is with two decimals, not multiplied by 100; when both decimals
            // are zero the last three characters, separator and '00', are cut, so 12 gives '12%'
            // while 12.5 gives '12.50%'.
            string strVal = Format(val, 2, null);
            if (strVal.Length > 3 && strVal.Substring(strVal.Length - 2).Equals("00"))
                strVal = strVal.Substring(0, strVal.Length - 3); // Truncate trailing zeros.
            return addPercent ? strVal + "%" : strVal;
        }

        static public string PercentFormat(double val)
        {
            return PercentFormat(val, true);
        }

        static public new bool IsNaN(double val)
        {
            return Double.IsNaN(val);
        }

        /// <summary>
        /// Scales by 10^decimals, rounds to a long with Math.Round's half-to-even rule and no
        /// midpoint nudge, then scales back: Round(1.26, 1) gives 12.6, then 13, then 1.3.
        /// </summary>
        static public new double Round(double val, int decimals)
        {
            if (decimals != 0)
            {
                double x = Math.Pow (10, decimals);
                return  (long) Math.Round(val * x) / x;
            }
            else
            {
                return (long) Math.Round(val); // No decimals at all.
            }
        }

        /// <summary>
        /// Shared boxed 0.0; Box returns it for any value within 1e-300 of zero, and non-nullable
        /// domains use it as their default.
        /// </summary>
        public readonly static object Zero = (double) 0;

        /// <summary>
        /// Hands out boxed doubles from a 100-slot cache keyed by hash code, so equal values boxed
        /// one after another reuse one object. A slot holds only the latest value hashed to it, and
        /// a colliding different value replaces it. Values strictly between -1e-300 and 1e-300,
        /// including -0.0, all come back as Zero, so their sign and tiny magnitude are lost.
        /// </summary>
        static public new object Box(double val)
        {
            if (-1e-300 < val && val < 1e-300)
                return Zero;
            // The remainder of a negative hash code is negative, so Math.Abs maps it into 0..99;
            // the remainder is never int.MinValue, so Abs cannot overflow.
            int bucket = Math.Abs(val.GetHashCode() % _INTERNED_COUNT);
            object obj = _interned[bucket];
            // NaN never equals itself, so each NaN is boxed anew and takes over the slot.
            if (obj != null && Unbox(obj) == val)
                return obj;
            obj = val;
            _interned[bucket] = obj;
            return obj;
        }

        /// <summary>
        /// Declared after Box but still ready before any call, because static field initializers
        /// run before the class is first used.
        /// </summary>
        static private object[] _interned = new object[_INTERNED_COUNT];
        
        static public new double Unbox(object obj)
        {
            return (double) obj;
        }

        static public new bool IsBoxed(object val)
        {
            return val is double;
        }

        static public new object Convert(object val)
        {
            if (val == null)
                return Zero;
            else if (IsBoxed(val))
                return val;
            else if (val is IConvertible && !(val is String))
                return Box(System.Convert.ToDouble((IConvertible) val));
            else
                return Box(Parse(val.ToString()));
        }


        // This part must go at the end, because statics are loaded according to the declaration order.
        static public readonly Domain DefaultDomain = new Domain(null, false);
        static public readonly Domain NullableDomain = new Domain(null, true);

        /// <summary>
        /// Nullable instances use double? as their type and accept null; non-nullable ones map null
        /// to Zero when converting and to an empty string when formatting.
        /// </summary>
        [Serializable]
        public sealed class Domain : VallaraReal.Domain
        {
            /// <summary>
            /// Bounds that _sqlSafe clamps to before values read from a result set are boxed.
            /// </summary>
            internal const double MinSqlValue = -1.0e308;
            internal const double MaxSqlValue = 1.0e308;

            internal Domain(string key, bool isNullable) : base(isNullable ? typeof(double?) : typeof(double), key, isNullable)
            {
                // Outside of this class, non-nullable domain have value VallaraDouble.DefaultDomain
                // and nullable domain have value VallaraDouble.NullableDomain.
            }

            public override int StorageSize
            {
                get { return 8; }
            }

            /// <summary>
            /// Orders null before any value; two values are compared with double.CompareTo, which
            /// places NaN below every number and treats two NaNs as equal.
            /// </summary>
            public override int CompareValues(object val1, object val2)
            {
                if (object.ReferenceEquals (val1, val2)) // Same reference or both nulls.
                    return 0;
                else if (val1 == null) // i.e. val2 != null
                    return -1;
                else if (val2 == null) // i.e. val1 != null
                    return 1;
                double x = Unbox(val1);
                double y = Unbox(val2);
                return x.CompareTo(y);
            }

            public override void FillDbParameter(PrinoraSqlDialect dialect, IDbDataParameter parameter)
            {
                parameter.DbType = DbType.Double;
            }

            /// <summary>
            /// Maps NaN to 0 and clamps infinities and anything beyond ±1e308 to those bounds, so
            /// values read from SQL always come out finite.
            /// </summary>
            static private double _sqlSafe(double val)
            {
                if (VallaraDouble.IsNaN(val))
                {
                    return 0;
                }
                else if (val == Double.PositiveInfinity || val > MaxSqlValue)
                {
                    return MaxSqlValue;
                }
                else if (val == Double.NegativeInfinity || val < MinSqlValue)
                {
                    return MinSqlValue;
                }
                else
                {
                    return val;
                }
            }

            public override object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
            {
                // Only nullable domains check for SQL NULL; a non-nullable domain reads the column
                // directly through the dialect.
                if (IsNullable && rs.IsNull(colIndex))
                    return null;
                else
                    return Box(_sqlSafe(dialect.GetDouble(rs, colIndex)));
            }

            /// <summary>
            /// Uses double.ToString with the invariant culture rather than Format, so the text has
            /// no thousands separators; null yields null for nullable domains and an empty string
            /// otherwise.
            /// </summary>
            public override string FormatValue(object val)
            {
                if (val == null)
                {
                    if (IsNullable)
                        return null;
                    else
                        return "";
                }
                else
                    return Unbox(val).ToString(CultureInfo.InvariantCulture) ?? "";
            }

            public override object DefaultValue
            {
                get
                {
                    if (IsNullable)
                        return null;
                    else
                        return Zero;
                }
            }

            public override object ParseValue(string s)
            {
                // An empty string means null only in a nullable domain; in a non-nullable one it
                // goes to the strict Parse and raises VallaraException.
                if (IsNullable && string.IsNullOrEmpty(s))
                    return null;
                else
                    return Box(Parse(s));
            }

            /// <summary>
            /// A null operand gives null; unary minus is the only supported operator, and any other
            /// is reported as an internal error.
            /// </summary>
            public override object EvalUnary(VallaraOperator op, object val)
            {
                if (val == null)
                    return null;
                
                double x = Unbox(val);
                switch (op.Code)
                {
                    case VallaraOperator.Minus: return Box(-x);
                }
                throw VallaraCore.InternalError("Invalid op: " + op);
            }

			public override object EvalBinary (VallaraOperator op, object val1, object val2)
			{
				// Null in either operand gives null. The four arithmetic operators follow IEEE
				// rules, so dividing by zero yields an infinity or NaN instead of throwing; any
				// other operator is reported as an internal error.
				if (val1 == null || val2 == null)
					return null;
					
				double x = Unbox(val1);
				double y = Unbox(val2);
				switch (op.Code) 
				{
					// Arithmetic operators.
					case VallaraOperator.Plus: return Box(x + y);
					case VallaraOperator.Minus: return Box(x - y);
					case VallaraOperator.Multiply: return Box(x * y);
					case VallaraOperator.Divide: return Box(x / y);
				}

				throw VallaraCore.InternalError("Invalid op: " + op);
			}

            /// <summary>
            /// null becomes DefaultValue, which is null for nullable domains and Zero otherwise;
            /// anything else goes through VallaraDouble.Convert.
            /// </summary>
            public override object ConvertValue(object val)
            {
                if (val == null)
                    return DefaultValue;
                else
                    return Convert(val);
            }

            public override String SourceString
            {
                get { return typeof(VallaraDouble).Name + ".DefaultDomain"; }
            }

            public override String SDataType
            {
                get { return "double"; }
            }

            public override String SDataFormat(object val)
            {
                return FormatValue(val);
            }

            public override object SDataParse(String str)
            {
                return ParseValue(str);
            }
        }
    }
}

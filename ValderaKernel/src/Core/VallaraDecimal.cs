/*
 * Supplies decimal helpers and decimal domains. The helpers are power tables for 10 and 2,
 * invariant parsing, truncating and rounding that also accept negative places, grouped culture
 * formatting, and a check of typed text against a precision and scale. Domain.Make returns a
 * domain for each combination of precision, scale, nullability and scale parameter name, and
 * reuses one found under the same key. A domain parses and formats invariant text and edits with
 * the culture's separators. It rounds to a scale that can come from an object's domain parameter
 * manager, maps to SQL decimal, and reports values with too many integer digits.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Helpers and domains of decimal values. A domain has a precision (digits in all) and a
    /// scale (digits after the point); its scale may also come from a named domain parameter.
    /// </summary>
    [VallaraScriptable]
    public abstract class VallaraDecimal : VallaraStatic
    {
        /// <summary>
        /// Zero is shared as a boxed object. It is returned for null conversions and as the
        /// non-nullable default.
        /// </summary>
        public static readonly decimal One = 1m;
        public static readonly object Zero = 0m;

        /// <summary>
        /// The tables hold 10^0 to 10^28 and 2^0 to 2^95. 10^28 is the largest power of ten that a
        /// decimal can hold.
        /// </summary>
        private static readonly decimal[] _powersOf10 = _makePowers(10m, 29);
        private static readonly decimal[] _powersOf2 = _makePowers(2m, 96);

        /// <summary>
        /// Each entry is the previous one times b.
        /// </summary>
        private static decimal[] _makePowers(decimal b, int count)
        {
            decimal[] a = new decimal[count];
            a[0] = 1m;
            for (int i = 1; i < count; i++)
                a[i] = a[i - 1] * b;
            return a;
        }

        /// <summary>10 to the power n, n from 0 to 28; beyond 28 (more than a decimal holds) decimal.MaxValue.</summary>
        public static decimal GetPowerOf10(int n)
        {
            // 29 and above saturate to decimal.MaxValue instead of failing. A negative n throws
            // IndexOutOfRangeException, which is why Truncate and Round negate a negative prec
            // before calling.
            return n < _powersOf10.Length ? _powersOf10[n] : decimal.MaxValue;
        }

        /// <summary>2 to the power n, n from 0 to 95.</summary>
        public static decimal GetPowerOf2(int n)
        {
            // An n outside 0 to 95 throws IndexOutOfRangeException.
            return _powersOf2[n];
        }

        public static object Box(decimal val)
        {
            // Unlike the other Box methods, this one shares nothing: each call makes a new box.
            return val;
        }

        public static decimal Unbox(object obj)
        {
            return (decimal)obj;
        }

        public static object Convert(object val)
        {
            if (val == null)
                return Zero;
            if (val is decimal)
                return val;
            // Text is read in the invariant form, so "1.5" is one and a half in every culture.
            if (val is string)
                return Box(ParseCanonical((string)val));
            // Other values go through System.Convert with the invariant culture: 3 gives 3m. A
            // double beyond the decimal range, such as 1e30, throws OverflowException.
            return Box(System.Convert.ToDecimal(val, CultureInfo.InvariantCulture));
        }

        /// <summary>Parses the invariant form ("-1234.5").</summary>
        public static decimal ParseCanonical(string str)
        {
            decimal val;
            // A sign, a point, thousands separators, surrounding blanks and an exponent are
            // accepted, so "1.5E3" gives 1500. Null fails TryParse and lands on the throw.
            if (decimal.TryParse(str, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out val))
                return val;
            throw new VallaraException(VallaraCoreStringsBase.InvalidNumberFormat + ": " + str);
        }

        /// <summary>Reads an invariant number at pos and moves pos past it.</summary>
        public static decimal ParseCanonical(string str, VallaraParsePosition pos)
        {
            // VallaraString.ParseNumber supplies the number text at pos, and that text is then
            // read in the invariant form.
            return ParseCanonical(VallaraString.ParseNumber(str, pos));
        }

        /// <summary>Cuts the digits after prec decimals (toward zero).</summary>
        public static decimal Truncate(decimal val, int prec)
        {
            // Truncate(1.239, 2) computes 123.9, cuts it to 123, and gives 1.23; -1.239 gives
            // -1.23. A negative prec cuts whole digits: Truncate(1234, -2) gives 12.34, then 12,
            // then 1200.
            if (prec >= 0)
                return decimal.Truncate(val * GetPowerOf10(prec)) / GetPowerOf10(prec);
            return decimal.Truncate(val / GetPowerOf10(-prec)) * GetPowerOf10(-prec);
        }

        /// <summary>Rounds to prec decimals (midpoints to even); a negative prec rounds to tens, hundreds …</summary>
        public static decimal Round(decimal val, int prec)
        {
            // decimal.Round sends midpoints to even. Round(2.345, 2) gives 2.34, and Round(1250,
            // -2) computes 12.5, rounds it to 12, and gives 1200.
            if (prec >= 0)
                return decimal.Round(val, prec);
            return decimal.Round(val / GetPowerOf10(-prec)) * GetPowerOf10(-prec);
        }

        /// <summary>
        /// prec decimals, the culture's decimal and thousands separators (VallaraCoreStrings),
        /// and " unit" after it when unit is given. 1234.5 with 2 gives "1,234.50".
        /// </summary>
        public static string Format(decimal val, int prec, string unit)
        {
            // Unlike Round, midpoints go away from zero here: 2.345 with 2 gives "2.35".
            // Math.Round accepts a prec only from 0 to 28.
            decimal r = Math.Round(val, prec, MidpointRounding.AwayFromZero);
            // The sign is taken after rounding, so -0.001 with 2 prints "0.00" without a minus.
            bool negative = r < 0;
            // The "F" format with the invariant culture yields plain digits and a '.', so the
            // culture's separators can be put in afterwards.
            string s = Math.Abs(r).ToString("F" + prec, CultureInfo.InvariantCulture);
            int dot = s.IndexOf('.');
            string intPart = dot < 0 ? s : s.Substring(0, dot);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < intPart.Length; i++)
            {
                // A separator goes before each digit that has a multiple of three digits from it
                // to the end of the integer part. For "1234567", one goes in before i = 1 (6
                // digits left) and before i = 4 (3 left), giving 1,234,567.
                if (i > 0 && (intPart.Length - i) % 3 == 0)
                    sb.Append(VallaraCoreStringsBase.ThousandsSeparator);
                sb.Append(intPart[i]);
            }
            // With prec 0 there is no point in the text, so no decimal separator is written.
            if (dot >= 0)
                sb.Append(VallaraCoreStringsBase.DecimalSeparator).Append(s.Substring(dot + 1));
            // The minus goes in only after grouping, so it is not counted as a digit.
            if (negative)
                sb.Insert(0, '-');
            if (unit != null)
                sb.Append(' ').Append(unit);
            return sb.ToString();
        }

        /// <summary>Two decimals, dropped when both are zero, then "%": 15 gives "15%", 2.5 gives "2.50%".</summary>
        public static string PercentFormat(decimal val)
        {
            string strVal = Format(val, 2, null);
            // The last three characters are the decimal separator and the two zeros: 15 formats as
            // "15.00" and becomes "15". The length check keeps a text like "0.00" from being cut
            // below one digit.
            if (strVal.Length > 3 && strVal.Substring(strVal.Length - 2).Equals("00"))
                strVal = strVal.Substring(0, strVal.Length - 3);
            return strVal + "%";
        }

        /// <summary>
        /// Checks a typed decimal (thousands separators and the culture's decimal separator
        /// allowed) against precision and scale. More integer digits than precision - scale
        /// throw a VallaraException; more decimals than scale are rounded away and the rounded
        /// text is returned; otherwise value comes back unchanged. A precision of 0 checks
        /// nothing but the number form.
        /// </summary>
        public static string CheckDecimalFormat(string value, int precision, int scale)
        {
            // Null and "" are returned unchanged, as no value.
            if (string.IsNullOrEmpty(value))
                return value;
            decimal d;
            // The text is canonicalized by VallaraReal.Canonicalize and then read in the invariant
            // form. The exception does not carry the text.
            if (!decimal.TryParse(VallaraReal.Canonicalize(value), NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                throw new VallaraException(VallaraCoreStringsBase.InvalidNumberFormat);
            // A precision of zero or below skips the digit and scale checks.
            if (precision <= 0)
                return value;
            // With precision 5 and scale 2 the limit is 10^3: 999.99 passes and 1000 throws.
            // Math.Max keeps the exponent from going negative when scale is greater than
            // precision.
            if (Math.Abs(decimal.Truncate(d)) >= GetPowerOf10(Math.Max(0, precision - scale)))
                throw new VallaraException(VallaraCoreStrings.InvalidPrecision(precision, scale));
            // The test rounds to even, while the returned text rounds away from zero. With scale
            // 2, "1.005" fails the test, because it rounds to 1.00, and comes back as "1.01" in
            // the culture's format. A negative scale skips this step.
            if (scale >= 0 && decimal.Round(d, scale) != d)
                return Format(decimal.Round(d, scale, MidpointRounding.AwayFromZero), scale, null);
            return value;
        }

        // This part must go at the end, because statics are loaded according to the declaration order.
        public static readonly Domain DefaultDomain = Domain.Make(Domain.DefaultPrecision, Domain.DefaultScale, false, null);

        [Serializable]
        public sealed class Domain : VallaraGenericDomain<decimal>
        {
            /// <summary>
            /// A domain with exactly these values and no scale parameter gets no extra key part.
            /// </summary>
            public const int DefaultPrecision = 28;
            public const int DefaultScale = 10;

            private readonly int _precision;
            private readonly int _scale;
            /// <summary>
            /// Null when the scale is fixed.
            /// </summary>
            private readonly string _scaleParameterName;

            private Domain(int precision, int scale, string scaleParameterName, string key, bool isNullable)
                : base(VallaraTypeCode.Decimal, isNullable ? typeof(decimal?) : typeof(decimal), key, isNullable)
            {
                _precision = precision;
                _scale = scale;
                _scaleParameterName = scaleParameterName;
            }

            /// <summary>The domain of these precision and scale, made once per key.</summary>
            public static Domain Make(int precision, int scale, bool isNullable, string scaleParameterName)
            {
                // "" and null give the same key.
                if (string.IsNullOrEmpty(scaleParameterName))
                    scaleParameterName = null;
                bool plain = precision == DefaultPrecision && scale == DefaultScale && scaleParameterName == null;
                // Make(10, 2, false, "Sc") gives the extra part "10,2,Sc". Make(28, 10, false,
                // null) gives no extra part.
                string extra = plain ? null : precision + "," + scale + (scaleParameterName == null ? "" : "," + scaleParameterName);
                string key = VallaraDomain.MakeKey(isNullable ? typeof(decimal?) : typeof(decimal), isNullable, extra);
                // A domain already found under the key is returned instead of a new one.
                Domain dom = VallaraDomain.Lookup(key) as Domain;
                if (dom == null)
                    dom = new Domain(precision, scale, scaleParameterName, key, isNullable);
                return dom;
            }

            public int Precision { get { return _precision; } }
            public int Scale { get { return _scale; } }

            /// <summary>Name of the domain parameter giving the scale in use, or null.</summary>
            public string ScaleParameterName { get { return _scaleParameterName; } }

            public int GetScaleParameterValue(IVallaraDomainParameterValueManager manager)
            {
                // The parameter name is passed as stored. GetScaleToUse calls this only when a
                // name is set.
                return manager.GetDomainParameterValue(_scaleParameterName);
            }

            /// <summary>The scale parameter's value for the manager of obj, else Scale.</summary>
            public int GetScaleToUse(VallaraTransactable obj)
            {
                // The fixed Scale is used when there is no parameter name, when obj is not a
                // VallaraBaseObject, or when it has no MainManager.
                VallaraBaseObject bo = obj as VallaraBaseObject;
                if (_scaleParameterName != null && bo != null && bo.MainManager != null)
                    return GetScaleParameterValue(bo.MainManager.DomainParameterValueManager);
                return _scale;
            }

            /// <summary>Converts val and rounds it to the scale in use for instance.</summary>
            public object ConvertValue(VallaraBaseObject instance, object val)
            {
                // Null goes to DefaultValue, so a nullable domain returns null, and a non-nullable
                // one rounds Zero.
                object res = ConvertValue(val);
                if (res == null)
                    return null;
                // Rounding sends midpoints to even: with scale 2, 1.005 gives 1.00 and 1.015 gives
                // 1.02.
                return Box(decimal.Round(Unbox(res), GetScaleToUse(instance)));
            }

            public override bool IsPrimitiveType { get { return true; } }

            public override bool IgnoreXmlNull() { return true; }

            public override bool NeedsSqlQuotes() { return false; }

            public override bool IsEditFormatNumeric { get { return true; } }

            /// <summary>
            /// A decimal takes 16 bytes.
            /// </summary>
            public override int StorageSize { get { return 16; } }

            public override VallaraDomain MakeNullable()
            {
                // Precision, scale and the parameter name are carried over into the nullable
                // domain.
                return Make(_precision, _scale, true, _scaleParameterName);
            }

            protected internal override string ArgsFormat()
            {
                // For example "(10,2)". The scale parameter name is not shown.
                return "(" + _precision + "," + _scale + ")";
            }

            public override object DefaultValue
            {
                get { return IsNullable ? null : Zero; }
            }

            public override int CompareValues(object val1, object val2)
            {
                if (object.ReferenceEquals(val1, val2))
                    return 0;
                if (val1 == null)
                    return -1;
                if (val2 == null)
                    return 1;
                // System.Convert lets boxed integers or doubles be compared with decimals.
                return System.Convert.ToDecimal(val1).CompareTo(System.Convert.ToDecimal(val2));
            }

            public override object ParseValue(string s)
            {
                if (IsNullable && string.IsNullOrEmpty(s))
                    return null;
                // A non-nullable domain does not treat "" as empty: ParseCanonical rejects it.
                return Box(ParseCanonical(s));
            }

            public override string FormatValue(object val)
            {
                if (val == null)
                    return IsNullable ? null : "";
                // The invariant text keeps the value's own scale: 1.50m gives "1.50".
                return System.Convert.ToDecimal(val).ToString(CultureInfo.InvariantCulture);
            }

            public override object ConvertValue(object val)
            {
                if (val == null)
                    return DefaultValue;
                return Convert(val);
            }

            public override string EditFormat(object val)
            {
                if (val == null)
                    return "";
                decimal d = System.Convert.ToDecimal(val);
                // A negative scale counts as 0 for display.
                int scale = Math.Max(0, _scale);
                // The number of decimals shown is the value's own decimal count, capped at the
                // scale. With scale 2, 1.5m shows "1.5", 1.50m shows "1.50", and 1.234m shows
                // "1.23". Grouping and separators come from Format.
                return Format(d, Math.Min(scale, Math.Max(_getDecimals(d), 0)), null);
            }

            private static int _getDecimals(decimal d)
            {
                // Bits 16 to 23 of the fourth element of decimal.GetBits hold the value's scale,
                // from 0 to 28.
                return (decimal.GetBits(d)[3] >> 16) & 0xFF;
            }

            public override object EditParse(VallaraPropertyContainer obj, string propertyName, string val, VallaraErrorContainer errors)
            {
                // An empty entry gives the default: null or Zero.
                if (val.Length == 0)
                    return DefaultValue;
                try
                {
                    // Any failure is recorded through AddParseError, and the default is returned,
                    // so the caller always gets a value.
                    return ParseValue(VallaraReal.Canonicalize(val));
                }
                catch (Exception ex)
                {
                    AddParseError(obj, propertyName, val, ex, errors);
                    return DefaultValue;
                }
            }

            public override string GetSqlTypeString(PrinoraSqlDialect dialect)
            {
                return dialect.GetDecimalTypeString(_precision, _scale);
            }

            public override object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
            {
                if (IsNullable && rs.IsNull(colIndex))
                    return null;
                // A database NULL in a non-nullable column reads as Zero.
                if (rs.IsNull(colIndex))
                    return Zero;
                return Box(dialect.GetDecimal(rs, colIndex));
            }

            public override void FillDbParameter(PrinoraSqlDialect dialect, IDbDataParameter parameter)
            {
                parameter.DbType = DbType.Decimal;
                // Precision and scale are set directly on the parameter, not through the dialect.
                // A negative scale is sent as 0.
                parameter.Precision = (byte)_precision;
                parameter.Scale = (byte)Math.Max(0, _scale);
            }

            public override object EvalUnary(VallaraOperator op, object val)
            {
                if (val == null)
                    return null;
                switch (op.Code)
                {
                    // Unary minus is the only unary operator handled here.
                    case VallaraOperator.Minus: return Box(-Unbox(val));
                }
                throw VallaraCore.InternalError("Invalid op: " + op);
            }

            public override object EvalBinary(VallaraOperator op, object val1, object val2)
            {
                // A null operand gives null.
                if (val1 == null || val2 == null)
                    return null;
                // Either operand can be any boxed number that converts to decimal.
                decimal x = System.Convert.ToDecimal(val1);
                decimal y = System.Convert.ToDecimal(val2);
                switch (op.Code)
                {
                    case VallaraOperator.Plus: return Box(x + y);
                    case VallaraOperator.Minus: return Box(x - y);
                    case VallaraOperator.Multiply: return Box(x * y);
                    // Division by zero throws DivideByZeroException, and a result beyond the
                    // decimal range throws OverflowException.
                    case VallaraOperator.Divide: return Box(x / y);
                }
                throw VallaraCore.InternalError("Invalid op: " + op);
            }

            public override void AddPropertyConstraints(VallaraEvaluationContext evalContext, object obj, VallaraExpression expression, string bindingName, VallaraValidateConstraints constraints)
            {
                base.AddPropertyConstraints(evalContext, obj, expression, bindingName, constraints);
                // Client-side rules check the number form first and then the digits, using the
                // domain's own precision and scale.
                constraints.AddTypeValidation(bindingName, VallaraValidateElement.FieldTypeEnum.Decimal, VallaraCoreStringsBase.InvalidNumberFormat);
                constraints.AddDecimalConstraint(bindingName, VallaraValidateElement.OperatorEnum.LessOrEqual, _scale, _precision, VallaraCoreStrings.InvalidPrecision(_precision, _scale));
            }

            internal override void ValidateRules(VallaraBaseObject instance, string fieldName, VallaraProperty.ValueGetterDelegate valueGetter, VallaraErrorContainer errors)
            {
                base.ValidateRules(instance, fieldName, valueGetter, errors);
                object val = valueGetter();
                // Null values are not checked. A negative scale counts as 0 in the limit:
                // precision 4 with scale -1 allows integer parts below 10^4.
                if (val == null)
                    return;
                // Integer digits beyond precision - scale do not fit the column.
                if (Math.Abs(decimal.Truncate(System.Convert.ToDecimal(val))) >= GetPowerOf10(Math.Max(0, _precision - Math.Max(0, _scale))))
                    errors.Add(new VallaraError(VallaraError.SeverityEnum.Error, instance, fieldName, VallaraCoreStrings.InvalidPrecision(_precision, _scale)));
            }

            public override string SourceString
            {
                get
                {
                    // Only the shared DefaultDomain instance is named by its field.
                    if (this == DefaultDomain)
                        return typeof(VallaraDecimal).Name + ".DefaultDomain";
                    // Any other domain is written as the Make call that rebuilds it: a nullable
                    // default domain, for example, gives Make(28, 10, true, null).
                    return typeof(VallaraDecimal).Name + ".Domain.Make(" + _precision + ", " + _scale + ", " + (IsNullable ? "true" : "false") + ", " + (_scaleParameterName == null ? "null" : VallaraString.JsQuote(_scaleParameterName, true)) + ")";
                }
            }

            public override string SDataType
            {
                get { return "decimal"; }
            }
        }
    }
}

/*
 * Boxes, parses, converts and compares float values, and describes them as a kernel domain for
 * storage, SQL and expressions. The static helpers do the value work, and the nested Domain calls
 * them for each value it reads from SQL, parses, formats or computes. Text is parsed through
 * VallaraDouble and then narrowed to float.
 */
using System;
using System.Data;
using System.Globalization;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Helpers and domain of float values; formatting goes through VallaraDouble. The domains
    /// are VallaraReal.SingleDomain and VallaraReal.SingleNullableDomain.
    /// </summary>
    public abstract class VallaraSingle : VallaraReal
    {
        /// <summary>
        /// A single shared boxed zero, so every zero value Box hands out, Convert(null) and
        /// DefaultValue of a non-nullable domain are the same object.
        /// </summary>
        public readonly static object Zero = (float)0;

        static public new object Box(float val)
        {
            // -0f also equals 0, so it comes back as the positive Zero.
            return val == 0 ? Zero : val;
        }

        static public new float Unbox(object obj)
        {
            // Throws unless obj is a boxed float: a boxed double or int is not converted here, so
            // callers go through Convert first.
            return (float)obj;
        }

        static public new bool IsBoxed(object val)
        {
            return val is float;
        }

        static public new float Parse(string str)
        {
            // Values beyond the float range become infinity when the double is narrowed.
            return (float)VallaraDouble.Parse(str);
        }

        static public new object Convert(object val)
        {
            // Strings are kept off the IConvertible branch so text goes through Parse rather than
            // System.Convert. For example, an int 3 becomes 3f via ToSingle, and "2.5" is parsed.
            // Null gives Zero here even for a nullable domain; ConvertValue checks for null before
            // calling this.
            if (val == null)
                return Zero;
            else if (IsBoxed(val))
                return val;
            else if (val is IConvertible && !(val is String))
                return Box(System.Convert.ToSingle((IConvertible)val));
            else
                return Box(Parse(val.ToString()));
        }

        static public string Format(float val, int prec)
        {
            return VallaraDouble.Format(val, prec, null);
        }

        [Serializable]
        public sealed new class Domain : VallaraReal.Domain
        {
            /// <summary>
            /// A nullable domain is typed float?, but its values are still a boxed float or null.
            /// </summary>
            internal Domain(string key, bool isNullable) : base(isNullable ? typeof(float?) : typeof(float), key, isNullable)
            {
            }

            public override int StorageSize
            {
                get { return 4; }
            }

            public override int CompareValues(object val1, object val2)
            {
                // Reference equality catches two nulls and two shared Zero boxes. Null sorts
                // before every value.
                if (object.ReferenceEquals(val1, val2))
                    return 0;
                else if (val1 == null)
                    return -1;
                else if (val2 == null)
                    return 1;
                return Unbox(val1).CompareTo(Unbox(val2));
            }

            public override void FillDbParameter(PrinoraSqlDialect dialect, IDbDataParameter parameter)
            {
                parameter.DbType = DbType.Single;
            }

            public override object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
            {
                if (IsNullable && rs.IsNull(colIndex))
                    return null;
                return Box(rs.GetFloat(colIndex));
            }

            public override string FormatValue(object val)
            {
                if (val == null)
                    return IsNullable ? null : "";
                // Invariant culture, with no precision, unlike Format, which goes through
                // VallaraDouble.Format.
                return Unbox(val).ToString(CultureInfo.InvariantCulture);
            }

            public override object DefaultValue
            {
                get { return IsNullable ? null : Zero; }
            }

            public override object ParseValue(string s)
            {
                if (IsNullable && string.IsNullOrEmpty(s))
                    return null;
                return Box(Parse(s));
            }

            public override object EvalUnary(VallaraOperator op, object val)
            {
                if (val == null)
                    return null;
                switch (op.Code)
                {
                    // Only unary minus is defined; every other operator throws.
                    case VallaraOperator.Minus: return Box(-Unbox(val));
                }
                throw VallaraCore.InternalError("Invalid op: " + op);
            }

            public override object EvalBinary(VallaraOperator op, object val1, object val2)
            {
                if (val1 == null || val2 == null)
                    return null;
                float x = Unbox(val1);
                float y = Unbox(val2);
                switch (op.Code)
                {
                    case VallaraOperator.Plus: return Box(x + y);
                    case VallaraOperator.Minus: return Box(x - y);
                    case VallaraOperator.Multiply: return Box(x * y);
                    // Float division never throws: a zero divisor gives infinity or NaN.
                    case VallaraOperator.Divide: return Box(x / y);
                }
                throw VallaraCore.InternalError("Invalid op: " + op);
            }

            public override object ConvertValue(object val)
            {
                // For null this is null in a nullable domain and Zero otherwise.
                if (val == null)
                    return DefaultValue;
                return Convert(val);
            }

            public override String SourceString
            {
                // For example "VallaraReal.SingleDomain", naming the static field that holds this
                // domain.
                get { return typeof(VallaraReal).Name + (IsNullable ? ".SingleNullableDomain" : ".SingleDomain"); }
            }

            public override String SDataType
            {
                get { return "float"; }
            }
        }
    }
}

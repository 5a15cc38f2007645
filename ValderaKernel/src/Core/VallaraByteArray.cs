/*
 * Renders byte arrays as hexadecimal and gives them a single, always nullable domain. The domain
 * orders arrays byte by byte and treats arrays with the same bytes as equal. It exchanges them as
 * base 64 text and passes them to SQL through the dialect's byte methods. The domain also reports
 * that such values are loaded on demand.
 */
using System;
using System.Data;
using System.Text;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Helpers and domain of byte[] values (binary columns, always created nullable).
    /// </summary>
    public abstract class VallaraByteArray : VallaraStatic
    {
        /// <summary>Upper-case hexadecimal, two digits a byte: {1, 171} gives "01AB".</summary>
        public static string AsHex(byte[] bytes)
        {
            // The buffer is sized at two characters per byte. An empty array gives "", and a null
            // array throws NullReferenceException.
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        // This part must go at the end, because statics are loaded according to the declaration order.
        public static readonly Domain DefaultDomain = new Domain();

        [Serializable]
        public sealed class Domain : VallaraDomain
        {
            /// <summary>
            /// There is only this one nullable instance, with no non-nullable counterpart and a
            /// null key.
            /// </summary>
            internal Domain() : base(VallaraTypeCode.Binary, typeof(byte[]), null, true)
            {
            }

            public override bool ShouldBeLoadedOnDemand { get { return true; } }

            public override int CompareValues(object val1, object val2)
            {
                if (object.ReferenceEquals(val1, val2))
                    return 0;
                if (val1 == null)
                    return -1;
                if (val2 == null)
                    return 1;
                // Bytes are compared as unsigned values up to the shorter length, and the length
                // then decides. {1, 2} against {1, 3} gives -1. {1} against {1, 0} gives -1,
                // because the prefix sorts first.
                byte[] a = (byte[])val1, b = (byte[])val2;
                for (int i = 0; i < a.Length && i < b.Length; i++)
                    if (a[i] != b[i])
                        return a[i] < b[i] ? -1 : 1;
                return a.Length.CompareTo(b.Length);
            }

            public override bool AreValuesEqual(object val1, object val2)
            {
                // Equality goes by content, not by reference: two separate arrays holding the same
                // bytes are equal.
                return CompareValues(val1, val2) == 0;
            }

            /// <summary>Base 64 text, as FormatValue writes it.</summary>
            public override object ParseValue(string s)
            {
                // Null or "" gives null. Text that is not valid base 64 throws FormatException.
                return string.IsNullOrEmpty(s) ? null : System.Convert.FromBase64String(s);
            }

            public override string FormatValue(object val)
            {
                // An empty array formats as "", and ParseValue reads "" back as null.
                return val == null ? null : System.Convert.ToBase64String((byte[])val);
            }

            public override object ConvertValue(object val)
            {
                // A byte array is returned as the same instance, not a copy. Strings are read as
                // base 64.
                if (val == null || val is byte[])
                    return val;
                if (val is string)
                    return ParseValue((string)val);
                // Any other type is rejected, including numbers and other arrays.
                throw new InvalidCastException("not a byte array: " + val.GetType());
            }

            public override string GetSqlTypeString(PrinoraSqlDialect dialect)
            {
                return dialect.ByteArrayTypeString;
            }

            public override object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
            {
                return dialect.GetBytesValue(rs, colIndex);
            }

            public override string FormatSqlValue(PrinoraSqlDialect dialect, object val)
            {
                return dialect.FormatBytes((byte[])val);
            }

            public override void FillDbParameter(PrinoraSqlDialect dialect, IDbDataParameter parameter)
            {
                dialect.FillBytesParameter(parameter);
            }

            internal override void PutSqlValue(PrinoraSqlDialect dialect, object val, IDbDataParameter parameter)
            {
                dialect.PutBytes((byte[])val, parameter);
            }

            public override string SourceString
            {
                get { return typeof(VallaraByteArray).Name + ".DefaultDomain"; }
            }
        }
    }
}

/*
 * Boxes char values, reusing one box for each ASCII character, and defines the single non-nullable
 * char domain. The domain orders characters by code, reads the first character of a text, and uses
 * a space as the value for null, empty text and database NULL. In SQL the value is a one-character
 * string.
 */
using System;
using System.Data;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Helpers and domain of char values, stored in SQL as a one-character string.
    /// </summary>
    public abstract class VallaraCharacter : VallaraStatic
    {
        /// <summary>
        /// This field is declared above DefaultDomain, so the table is filled before the domain is
        /// built and before Box is called for DefaultValue.
        /// </summary>
        private static readonly object[] _interned = _makeInterned();

        private static object[] _makeInterned()
        {
            object[] a = new object[128];
            for (int i = 0; i < a.Length; i++)
                a[i] = (char)i;
            return a;
        }

        /// <summary>ASCII characters share one box each.</summary>
        public static object Box(char c)
        {
            // Box('A') returns the same object on every call. A character from 128 upward, such as
            // 'é' (233), gets a new box each time.
            return c < 128 ? _interned[c] : c;
        }

        public static char Unbox(object obj)
        {
            return (char)obj;
        }

        // This part must go at the end, because statics are loaded according to the declaration order.
        public static readonly Domain DefaultDomain = new Domain();

        [Serializable]
        public sealed class Domain : VallaraGenericDomain<char>
        {
            internal Domain() : base(VallaraTypeCode.Char, typeof(char), null, false)
            {
            }

            public override bool IsPrimitiveType { get { return true; } }

            public override int StorageSize { get { return 2; } }

            /// <summary>
            /// A space stands in for null and for empty input throughout the domain. Because it
            /// comes from the table, it is always the same object.
            /// </summary>
            public override object DefaultValue { get { return Box(' '); } }

            public override int CompareValues(object val1, object val2)
            {
                if (object.ReferenceEquals(val1, val2))
                    return 0;
                if (val1 == null)
                    return -1;
                if (val2 == null)
                    return 1;
                return Unbox(val1).CompareTo(Unbox(val2));
            }

            /// <summary>The first character of s (DefaultValue for "").</summary>
            public override object ParseValue(string s)
            {
                // Characters after the first are dropped, so "xyz" gives 'x'.
                return string.IsNullOrEmpty(s) ? DefaultValue : Box(s[0]);
            }

            public override object ConvertValue(object val)
            {
                if (val == null)
                    return DefaultValue;
                if (val is char)
                    return val;
                if (val is string)
                    return ParseValue((string)val);
                // Numbers are read as character codes through System.Convert.ToChar, so 65 gives
                // 'A'. A code outside the char range, such as -1, throws OverflowException.
                return Box(System.Convert.ToChar(val));
            }

            public override string GetSqlTypeString(PrinoraSqlDialect dialect)
            {
                // The column is a string of length 1.
                return dialect.GetStringTypeString(1);
            }

            public override object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
            {
                // A database NULL reads back as a space, because the domain is not nullable. A
                // stored "" also gives a space, through ParseValue.
                return rs.IsNull(colIndex) ? DefaultValue : ParseValue(dialect.GetString(rs, colIndex));
            }

            public override void FillDbParameter(PrinoraSqlDialect dialect, IDbDataParameter parameter)
            {
                // Unlike the other domains, this one sets up the parameter itself rather than
                // through the dialect: a string parameter of size 1.
                parameter.DbType = DbType.String;
                parameter.Size = 1;
            }

            internal override void PutSqlValue(PrinoraSqlDialect dialect, object val, IDbDataParameter parameter)
            {
                // The character is written as its one-character string.
                dialect.PutString(val == null ? null : val.ToString(), parameter);
            }

            public override string SourceString
            {
                get { return typeof(VallaraCharacter).Name + ".DefaultDomain"; }
            }

            public override string SDataType
            {
                // Clients see this value as a string.
                get { return "string"; }
            }
        }
    }
}

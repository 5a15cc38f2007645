/*
 * Gives bools a fixed boxed form and a domain for bool columns. Box always hands out one of two
 * shared objects. Parse and Convert turn text and other values into those boxes. The nested Domain
 * builds on them for parsing, the invariant "true"/"false" text, ordering with null first, SQL
 * access through the dialect, and Not/And/Or, where a null operand gives null. Domain.ConvertValue
 * screens null before Convert, so a nullable domain keeps null while Convert alone maps it to
 * False.
 */
using System;
using System.Data;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Helpers and domain of bool values. Booleans are boxed once: True and False are the only
    /// boxes, so they may be compared by reference.
    /// </summary>
    [VallaraScriptable]
    public abstract class VallaraBoolean : VallaraStatic
    {
        /// <summary>
        /// Box and Convert return only these two objects, so a bool they produced can be compared
        /// by reference. A bool boxed anywhere else is a separate object, and CompareValues then
        /// falls through to the value comparison.
        /// </summary>
        public static readonly object True = true;
        public static readonly object False = false;

        public static object Box(bool val)
        {
            return val ? True : False;
        }

        public static bool Unbox(object obj)
        {
            // A box of another type throws InvalidCastException, and null throws
            // NullReferenceException when unboxed to bool.
            return (bool)obj;
        }

        public static bool IsBoxed(object val)
        {
            return val is bool;
        }

        /// <summary>
        /// Reads "true"/"false", "1"/"0" and the localized true, false and yes words (any case);
        /// anything else throws.
        /// </summary>
        public static bool Parse(string str)
        {
            // A null str throws here, so the two-argument Parse filters null out first.
            // Surrounding blanks are ignored: " TRUE " reads as true.
            string s = str.Trim();
            // "1", "0" and the English words are matched in the same way in every culture. The
            // localized words are compared using the current culture's case rules.
            if (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) || _isWord(s, VallaraCoreStringsBase.TrueValue) || _isWord(s, VallaraCoreStringsBase.YesValue))
                return true;
            if (s == "0" || s.Equals("false", StringComparison.OrdinalIgnoreCase) || _isWord(s, VallaraCoreStringsBase.FalseValue))
                return false;
            // The message shows the text as passed in, before trimming.
            throw new VallaraException("Invalid boolean value: " + str);
        }

        /// <summary>Like Parse, but null, "" or an unreadable text gives defValue.</summary>
        public static bool Parse(string str, bool defValue)
        {
            if (string.IsNullOrEmpty(str))
                return defValue;
            try
            {
                return Parse(str);
            }
            catch (VallaraException)
            {
                return defValue;
            }
        }

        private static bool _isWord(string s, string word)
        {
            // An unset or empty localized word never matches. Without this check, a blank text,
            // which is "" after Trim, would equal an empty word and be read as a value.
            return !string.IsNullOrEmpty(word) && s.Equals(word, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>The localized word for val (texts TrueValue and FalseValue).</summary>
        public static string ToLocalizedTrueFalseString(bool val)
        {
            return val ? VallaraCoreStringsBase.TrueValue : VallaraCoreStringsBase.FalseValue;
        }

        public static object Convert(object val)
        {
            // Null becomes False here, not null.
            if (val == null)
                return False;
            if (val is bool)
                return val;
            if (val is string)
                return Box(Parse((string)val));
            // Other values go through System.Convert.ToBoolean, so any non-zero number is true: 2
            // gives True and 0.0 gives False. A value that is not IConvertible throws
            // InvalidCastException.
            return Box(System.Convert.ToBoolean(val));
        }

        // This part must go at the end, because statics are loaded according to the declaration order.
        public static readonly Domain DefaultDomain = new Domain(false);
        public static readonly Domain NullableDomain = new Domain(true);

        [Serializable]
        public sealed class Domain : VallaraGenericDomain<bool>
        {
            /// <summary>
            /// A nullable domain reports bool? as its type. The key argument is null.
            /// </summary>
            internal Domain(bool isNullable)
                : base(VallaraTypeCode.Boolean, isNullable ? typeof(bool?) : typeof(bool), null, isNullable)
            {
            }

            public override bool IsPrimitiveType { get { return true; } }

            public override bool IgnoreXmlNull() { return true; }

            public override int StorageSize { get { return 1; } }

            /// <summary>
            /// Calling this on either instance returns the shared NullableDomain.
            /// </summary>
            public override VallaraDomain MakeNullable() { return NullableDomain; }

            public override bool NeedsSqlQuotes() { return false; }

            public override object DefaultValue
            {
                get { return IsNullable ? null : False; }
            }

            public override int CompareValues(object val1, object val2)
            {
                // Two nulls and two references to the same shared box both return 0 here. Null
                // sorts before any value, so CompareValues(null, True) is -1. Otherwise false
                // sorts before true.
                if (object.ReferenceEquals(val1, val2))
                    return 0;
                if (val1 == null)
                    return -1;
                if (val2 == null)
                    return 1;
                return Unbox(val1).CompareTo(Unbox(val2));
            }

            public override object ParseValue(string s)
            {
                // Only a nullable domain reads "" as null. A non-nullable domain hands "" to
                // Parse, which throws, and it hands null to Parse, which throws at Trim.
                if (IsNullable && string.IsNullOrEmpty(s))
                    return null;
                return Box(Parse(s));
            }

            public override string FormatValue(object val)
            {
                // Null gives null in a nullable domain but "" in a non-nullable one.
                if (val == null)
                    return IsNullable ? null : "";
                // These are fixed English words and are not localized, so ParseValue reads them
                // back the same way in every culture.
                return Unbox(val) ? "true" : "false";
            }

            public override object ConvertValue(object val)
            {
                if (val == null)
                    return DefaultValue;
                return Convert(val);
            }

            public override string GetSqlTypeString(PrinoraSqlDialect dialect)
            {
                return dialect.BooleanTypeString;
            }

            public override object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
            {
                // Only a nullable domain checks for a database NULL. A non-nullable one passes
                // every row to the dialect's reader.
                if (IsNullable && rs.IsNull(colIndex))
                    return null;
                return Box(dialect.GetBooleanValue(rs, colIndex));
            }

            public override string FormatSqlValue(PrinoraSqlDialect dialect, object val)
            {
                return dialect.FormatBoolean(val);
            }

            public override void FillDbParameter(PrinoraSqlDialect dialect, IDbDataParameter parameter)
            {
                dialect.FillBooleanParameter(parameter);
            }

            internal override void PutSqlValue(PrinoraSqlDialect dialect, object val, IDbDataParameter parameter)
            {
                dialect.PutBoolean(val, parameter);
            }

            public override object EvalUnary(VallaraOperator op, object val)
            {
                // A null operand gives null. Not is the only unary operator handled here.
                if (val == null)
                    return null;
                switch (op.Code)
                {
                    case VallaraOperator.Not: return Box(!Unbox(val));
                }
                throw VallaraCore.InternalError("Invalid op: " + op);
            }

            public override object EvalBinary(VallaraOperator op, object val1, object val2)
            {
                // A null on either side gives null, even in cases where the other operand alone
                // would decide the result, such as null And false.
                if (val1 == null || val2 == null)
                    return null;
                switch (op.Code)
                {
                    case VallaraOperator.And: return Box(Unbox(val1) && Unbox(val2));
                    case VallaraOperator.Or: return Box(Unbox(val1) || Unbox(val2));
                }
                throw VallaraCore.InternalError("Invalid op: " + op);
            }

            public override string SourceString
            {
                // Gives "VallaraBoolean.DefaultDomain" or "VallaraBoolean.NullableDomain", the
                // static field that holds this instance.
                get { return typeof(VallaraBoolean).Name + (IsNullable ? ".NullableDomain" : ".DefaultDomain"); }
            }

            public override string SDataType
            {
                get { return "boolean"; }
            }
        }
    }
}

using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Static string helpers of the kernel and the string value domain.
    /// Positions are Java-like: SubString takes a begin and an end index, not a length.
    /// </summary>
    public static class VallaraString
    {
        public static readonly string[] EmptyArray = new string[0];

        // ----------------------------
        // Sub strings, tests, trimming
        // ----------------------------

        /// <summary>The characters from begin to the end of s.</summary>
        public static string SubString(string s, int begin)
        {
            return s.Substring(begin);
        }

        /// <summary>The characters from begin up to (but not including) end; throws on a bad range.</summary>
        public static string SubString(string s, int begin, int end)
        {
            return s.Substring(begin, end - begin);
        }

        /// <summary>True for null, "" or only white space.</summary>
        public static bool IsBlankOrEmpty(string s)
        {
            if (s == null)
                return true;
            for (int i = 0; i < s.Length; i++)
                if (!char.IsWhiteSpace(s[i]))
                    return false;
            return true;
        }

        public static string NullIfEmpty(string s)
        {
            return string.IsNullOrEmpty(s) ? null : s;
        }

        /// <summary>Throws on null; "" gives true.</summary>
        public static bool IsDigitsOnly(string s)
        {
            foreach (char c in s)
                if (c < '0' || c > '9')
                    return false;
            return true;
        }

        /// <summary>Letters and digits only; spaces pass too when acceptSpaces is set.</summary>
        public static bool IsAlphanumeric(string s, bool acceptSpaces)
        {
            if (s == null)
                return false;
            foreach (char c in s)
                if (!char.IsLetterOrDigit(c) && !(acceptSpaces && c == ' '))
                    return false;
            return true;
        }

        /// <summary>Drops the trailing white space only.</summary>
        public static string TailTrim(string s)
        {
            return s == null ? null : s.TrimEnd();
        }

        /// <summary>Trims white space; null stays null.</summary>
        public static string Trim(string s)
        {
            return s == null ? null : s.Trim();
        }

        /// <summary>Cuts s to at most maxLength characters.</summary>
        public static string Truncate(string s, int maxLength)
        {
            return Truncate(s, maxLength, false);
        }

        /// <summary>Cuts s to at most maxLength characters, adding "..." after a cut when addEllipsis is set.</summary>
        public static string Truncate(string s, int maxLength, bool addEllipsis)
        {
            if (s == null || s.Length <= maxLength)
                return s;
            return addEllipsis ? s.Substring(0, maxLength) + "..." : s.Substring(0, maxLength);
        }

        /// <summary>A short sample of s for messages: at most maxLength characters, "..." marking a cut.</summary>
        public static string GlobalSample(string s, int maxLength)
        {
            if (s == null)
                return null;
            s = s.Replace("\r", " ").Replace("\n", " ");
            return Truncate(s, maxLength, true);
        }

        public static string PadLeft(string s, int length, char c)
        {
            return s.PadLeft(length, c);
        }

        /// <summary>Replaces every occurrence of oldValue; a null s stays null.</summary>
        public static string Replace(string s, string oldValue, string newValue)
        {
            return s == null ? null : s.Replace(oldValue, newValue);
        }

        /// <summary>Unifies every line end ("\r\n", "\r" or "\n") to newline.</summary>
        public static string ConvertNewlines(string s, string newline)
        {
            if (s == null)
                return null;
            return s.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", newline);
        }

        /// <summary>Returns the interned instance of s, so equal keys share one string.</summary>
        public static string Make(string s)
        {
            return s == null ? null : string.Intern(s);
        }

        public static string Format(string format, params object[] args)
        {
            return string.Format(format, args);
        }

        public static string Capitalize(string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;
            return char.ToUpper(s[0]) + s.Substring(1);
        }

        public static string Decapitalize(string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;
            return char.ToLower(s[0]) + s.Substring(1);
        }

        /// <summary>Makes a valid identifier: letters, digits and '_' are kept, any other character becomes '_'; a leading digit gets a '_' before it.</summary>
        public static string ToIdentifier(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length + 1);
            foreach (char c in s)
                sb.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
            if (sb.Length == 0 || char.IsDigit(sb[0]))
                sb.Insert(0, '_');
            return sb.ToString();
        }

        /// <summary>Replaces the characters that file names cannot hold by '_'.</summary>
        public static string MakeValidFileName(string s)
        {
            char[] invalid = System.IO.Path.GetInvalidFileNameChars();
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
                sb.Append(System.Array.IndexOf(invalid, c) >= 0 || c == '\\' || c == '/' || c == ':' ? '_' : c);
            return sb.ToString();
        }

        /// <summary>The strings of a list as an array.</summary>
        public static string[] Array(ICollection list)
        {
            string[] result = new string[list.Count];
            list.CopyTo(result, 0);
            return result;
        }

        // ----------------------------
        // Comparisons reached from expressions (VallaraPropertyFilter)
        // ----------------------------

        /// <summary>Compares the start of s, as long as prefix, with prefix.</summary>
        public static int PrefixCompare(string s, string prefix, bool ignoreCase)
        {
            if (s == null)
                return prefix == null ? 0 : -1;
            if (prefix == null)
                return 1;
            string head = s.Length > prefix.Length ? s.Substring(0, prefix.Length) : s;
            return string.Compare(head, prefix, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        public static bool StartsWith(string s, string prefix, bool ignoreCase)
        {
            return s != null && prefix != null && s.StartsWith(prefix, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        public static bool EndsWith(string s, string suffix, bool ignoreCase)
        {
            return s != null && suffix != null && s.EndsWith(suffix, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        public static bool Contains(string s, string part, bool ignoreCase)
        {
            return s != null && part != null && s.IndexOf(part, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0;
        }

        /// <summary>Matches s against a pattern where '*' stands for any run of characters and '?' for one character.</summary>
        public static bool Matches(string s, string pattern, bool ignoreCase)
        {
            if (s == null || pattern == null)
                return false;
            string regex = "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            return Regex.IsMatch(s, regex, ignoreCase ? RegexOptions.IgnoreCase | RegexOptions.Singleline : RegexOptions.Singleline);
        }

        // ----------------------------
        // Quoting and encoding
        // ----------------------------

        /// <summary>SQL-style quoting: 'it''s'.</summary>
        public static string Quote(string s)
        {
            return "'" + s.Replace("'", "''") + "'";
        }

        /// <summary>Quotes the trimmed value; null gives the null keyword.</summary>
        public static string QuoteTrim(string s)
        {
            return s == null ? "null" : Quote(s.Trim());
        }

        /// <summary>
        /// A JavaScript string literal in double quotes, with quotes, backslashes, line ends and
        /// control characters escaped. With nullIfNull a null string gives "null", else "".
        /// </summary>
        public static string JsQuote(string s, bool nullIfNull)
        {
            if (s == null)
                return nullIfNull ? "null" : "\"\"";
            StringBuilder sb = new StringBuilder(s.Length + 2);
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\'': sb.Append("\\'"); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '<': sb.Append("\\x3C"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("X4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>Form-URL encoding in UTF-8 (space as '+').</summary>
        public static string UrlEncode(string s)
        {
            return System.Web.HttpUtility.UrlEncode(s, Encoding.UTF8);
        }

        public static byte[] ToUtfBytes(string s)
        {
            return Encoding.UTF8.GetBytes(s);
        }

        public static string FromUtfBytes(byte[] bytes, int offset, int count)
        {
            return Encoding.UTF8.GetString(bytes, offset, count);
        }

        /// <summary>Drops the accents of s and replaces every character left above 127 by '?'.</summary>
        public static string ToAscii(string s)
        {
            if (s == null)
                return null;
            string d = s.Normalize(NormalizationForm.FormD);
            StringBuilder sb = new StringBuilder(d.Length);
            foreach (char c in d)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark)
                    continue;
                sb.Append(c < 128 ? c : '?');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Makes a header value plain ASCII: '%' and every character above 126 or below ' ' are
        /// written as %XX of their UTF-8 bytes. Demangle undoes it.
        /// </summary>
        public static string Mangle(string s)
        {
            if (s == null)
                return null;
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                if (c == '%' || c < ' ' || c > '~')
                {
                    foreach (byte b in Encoding.UTF8.GetBytes(c.ToString()))
                        sb.Append('%').Append(b.ToString("X2"));
                }
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        public static string Demangle(string s)
        {
            if (s == null || s.IndexOf('%') < 0)
                return s;
            return Uri.UnescapeDataString(s);
        }

        /// <summary>Decodes a password written as base 64 of its UTF-8 bytes (the text after "{crypt}").</summary>
        public static string PasswordDecode(string s)
        {
            return Encoding.UTF8.GetString(System.Convert.FromBase64String(s));
        }

        public static bool IsValidEmail(string s)
        {
            return s != null && Regex.IsMatch(s, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>An absolute http, https, ftp or file URL.</summary>
        public static bool IsValidUrl(string s)
        {
            Uri uri;
            return Uri.TryCreate(s, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeFtp || uri.Scheme == Uri.UriSchemeFile);
        }

        // ----------------------------
        // French bank and identity numbers
        // ----------------------------

        /// <summary>A RIB key has two digits from 01 to 97.</summary>
        public static bool VerifyFrenchRIBKey(string key)
        {
            if (key == null || key.Length != 2 || !IsDigitsOnly(key))
                return false;
            int k = int.Parse(key);
            return k >= 1 && k <= 97;
        }

        /// <summary>A bank or branch code has five letters or digits.</summary>
        public static bool VerifyFrenchRIBBankCode(string code)
        {
            return code != null && code.Length == 5 && IsAlphanumeric(code, false);
        }

        /// <summary>
        /// Checks the RIB key: 97 - ((89 * bank + 15 * branch + 3 * account) mod 97). Letters
        /// stand for digits (A,J=1 B,K,S=2 C,L,T=3 D,M,U=4 E,N,V=5 F,O,W=6 G,P,X=7 H,Q,Y=8 I,R,Z=9),
        /// spaces for 0.
        /// </summary>
        public static bool VerifyFrenchRIB(string bank, string branch, string account, string key)
        {
            if (bank == null || branch == null || account == null || !VerifyFrenchRIBKey(key))
                return false;
            long b, g, c;
            if (!_ribNumber(bank, out b) || !_ribNumber(branch, out g) || !_ribNumber(account, out c))
                return false;
            long rest = (89 * b + 15 * g + 3 * c) % 97;
            return 97 - rest == int.Parse(key);
        }

        private static bool _ribNumber(string s, out long value)
        {
            value = 0;
            foreach (char ch in s.ToUpperInvariant())
            {
                int d;
                if (ch >= '0' && ch <= '9')
                    d = ch - '0';
                else if (ch == ' ')
                    d = 0;
                else if (ch >= 'A' && ch <= 'I')
                    d = ch - 'A' + 1;
                else if (ch >= 'J' && ch <= 'R')
                    d = ch - 'J' + 1;
                else if (ch >= 'S' && ch <= 'Z')
                    d = ch - 'S' + 2;
                else
                    return false;
                // Reduced modulo 97 digit by digit, so an 11-character account never overflows.
                value = (value * 10 + d) % 97;
            }
            return true;
        }

        // ----------------------------
        // Parsing at a VallaraParsePosition
        // ----------------------------

        /// <summary>Moves pos past white space.</summary>
        public static void ParseSpaces(string s, VallaraParsePosition pos)
        {
            int i = pos.Index;
            while (i < s.Length && char.IsWhiteSpace(s[i]))
                i++;
            pos.Index = i;
        }

        /// <summary>After white space, consumes expected if it comes next and tells whether it did.</summary>
        public static bool ParseOptional(string s, string expected, VallaraParsePosition pos)
        {
            ParseSpaces(s, pos);
            if (pos.Index + expected.Length <= s.Length && string.CompareOrdinal(s, pos.Index, expected, 0, expected.Length) == 0)
            {
                pos.Index += expected.Length;
                return true;
            }
            return false;
        }

        /// <summary>Like ParseOptional, but a missing expected text is an error.</summary>
        public static void ParseMandatory(string s, string expected, VallaraParsePosition pos)
        {
            if (!ParseOptional(s, expected, pos))
                throw new VallaraException(VallaraCoreStrings.StringParsingError(expected, s));
        }

        /// <summary>Reads a word of letters, digits and '_' from pos (no spaces skipped); "" if none.</summary>
        public static string ParseWord(string s, VallaraParsePosition pos)
        {
            return ParseWord(s, pos, '_');
        }

        /// <summary>Reads a word of letters, digits, '_' and the character extra (e.g. '-' in a Guid).</summary>
        public static string ParseWord(string s, VallaraParsePosition pos, char extra)
        {
            int start = pos.Index, i = start;
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == extra))
                i++;
            pos.Index = i;
            return s.Substring(start, i - start);
        }

        /// <summary>Reads a number: optional sign, digits, a '.' fraction and an exponent.</summary>
        public static string ParseNumber(string s, VallaraParsePosition pos)
        {
            ParseSpaces(s, pos);
            int start = pos.Index, i = start, l = s.Length;
            if (i < l && (s[i] == '-' || s[i] == '+'))
                i++;
            while (i < l && char.IsDigit(s[i]))
                i++;
            if (i < l && s[i] == '.')
            {
                i++;
                while (i < l && char.IsDigit(s[i]))
                    i++;
            }
            if (i < l && (s[i] == 'e' || s[i] == 'E'))
            {
                int j = i + 1;
                if (j < l && (s[j] == '-' || s[j] == '+'))
                    j++;
                if (j < l && char.IsDigit(s[j]))
                {
                    i = j;
                    while (i < l && char.IsDigit(s[i]))
                        i++;
                }
            }
            pos.Index = i;
            return s.Substring(start, i - start);
        }

        /// <summary>Reads a "..." string at pos; backslash escapes \n, \r, \t and any other character as itself.</summary>
        public static string ParseQuotedString(string s, VallaraParsePosition pos)
        {
            ParseMandatory(s, "\"", pos);
            StringBuilder sb = new StringBuilder();
            for (int i = pos.Index; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"')
                {
                    pos.Index = i + 1;
                    return sb.ToString();
                }
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i];
                    if (c == 'n') c = '\n';
                    else if (c == 'r') c = '\r';
                    else if (c == 't') c = '\t';
                }
                sb.Append(c);
            }
            throw new VallaraException(VallaraCoreStrings.StringIsNotClosed(s));
        }

        /// <summary>Reads a SQL-quoted string at pos: 'it''s' gives it's.</summary>
        public static string ParseSqlQuoted(string s, VallaraParsePosition pos)
        {
            ParseMandatory(s, "'", pos);
            StringBuilder sb = new StringBuilder();
            for (int i = pos.Index; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\'')
                {
                    if (i + 1 < s.Length && s[i + 1] == '\'')
                    {
                        sb.Append('\'');
                        i++;
                        continue;
                    }
                    pos.Index = i + 1;
                    return sb.ToString();
                }
                sb.Append(c);
            }
            throw new VallaraException(VallaraCoreStrings.StringIsNotClosed(s));
        }

        /// <summary>
        /// Reads up to the next unescaped separator (or the end) and moves pos past it. The escape
        /// character makes the next character literal. FormatSeparator writes this form.
        /// </summary>
        public static string ParseSeparator(string s, char separator, char escape, VallaraParsePosition pos)
        {
            StringBuilder sb = new StringBuilder();
            int i = pos.Index;
            for (; i < s.Length; i++)
            {
                char c = s[i];
                if (c == escape && i + 1 < s.Length)
                    sb.Append(s[++i]);
                else if (c == separator)
                {
                    i++;
                    break;
                }
                else
                    sb.Append(c);
            }
            pos.Index = i;
            return sb.ToString();
        }

        /// <summary>Appends value, with separator and escape characters escaped, followed by the separator.</summary>
        public static void FormatSeparator(string value, char separator, char escape, StringBuilder sb)
        {
            if (value != null)
            {
                foreach (char c in value)
                {
                    if (c == separator || c == escape)
                        sb.Append(escape);
                    sb.Append(c);
                }
            }
            sb.Append(separator);
        }

        // ----------------------------
        // Domain
        // ----------------------------

        // This part must go at the end, because statics are loaded according to the declaration order.
        public static readonly Domain DefaultDomain = Domain.Make(Domain.DefaultMaxLength, Domain.CmpEnum.Sensitive, Domain.CharConstraintEnum.None, false, false);

        /// <summary>
        /// String values of at most MaxLength characters, compared as Cmp says. One instance per
        /// (length, comparison, character constraint, password, nullable) key.
        /// </summary>
        [Serializable]
        public class Domain : VallaraGenericDomain<string>
        {
            public const int DefaultMaxLength = 255;

            /// <summary>
            /// How values compare and sort. Several names stand for one rule (callers of several
            /// versions use them): Sensitive (ordinal), CaseInsensitive, Length (shorter first,
            /// then ordinal).
            /// </summary>
            public enum CmpEnum
            {
                Sensitive = 0,
                CmpRaw = Sensitive,
                CmpNone = Sensitive,
                Strict = Sensitive,
                Exact = Sensitive,
                Case = Sensitive,
                CaseSensitive = Sensitive,
                Binary = Sensitive,
                SortCS = Sensitive,
                Lex = Sensitive,
                Default = Sensitive,
                CaseInsensitive = 1,
                Ignore = CaseInsensitive,
                NoCase = CaseInsensitive,
                CaseBlindCompare = CaseInsensitive,
                SortCI = CaseInsensitive,
                Lowercase = CaseInsensitive,
                CmpUpper = CaseInsensitive,
                Length = 2,
            }

            /// <summary>
            /// Characters the values may hold. None (alias NoConstraint, Any): every character;
            /// NoPunct: letters, digits, white space and the characters of names and paths
            /// ('_', '-', '.', '\\', '/', ':'); AcceptsNoChars: no letters;
            /// EscapeCompare: every character, SQL comparisons escape them.
            /// </summary>
            public enum CharConstraintEnum
            {
                None = 0,
                NoConstraint = None,
                Any = None,
                NoPunct = 1,
                AcceptsNoChars = 2,
                EscapeCompare = 3,
            }

            public const CharConstraintEnum CharConstraintDefault = CharConstraintEnum.None;

            private readonly int _maxLength;
            private readonly CmpEnum _cmp;
            private readonly CharConstraintEnum _charConstraint;
            private readonly bool _isPassword;

            protected internal Domain(string key, int maxLength, CmpEnum cmp, CharConstraintEnum charConstraint, bool isPassword, bool isNullable)
                : this(VallaraTypeCode.String, key, maxLength, cmp, charConstraint, isPassword, isNullable)
            {
            }

            protected internal Domain(byte typeCode, string key, int maxLength, CmpEnum cmp, CharConstraintEnum charConstraint, bool isPassword, bool isNullable)
                : base(typeCode, typeof(string), key, isNullable)
            {
                _maxLength = maxLength;
                _cmp = cmp;
                _charConstraint = charConstraint;
                _isPassword = isPassword;
            }

            public static Domain Make(int maxLength)
            {
                return Make(maxLength, CmpEnum.Sensitive, CharConstraintEnum.None, false, false);
            }

            public static Domain Make(int maxLength, bool isNullable)
            {
                return Make(maxLength, CmpEnum.Sensitive, CharConstraintEnum.None, false, isNullable);
            }

            public static Domain Make(int maxLength, CmpEnum cmp, CharConstraintEnum charConstraint)
            {
                return Make(maxLength, cmp, charConstraint, false, false);
            }

            /// <summary>
            /// Looks up the domain of this key, creating it the first time. The plain domain
            /// (DefaultMaxLength, Sensitive, None, no password) is registered under the type's own
            /// key ("System.String", "System.String?"), so VallaraDomain.ForType(typeof(string))
            /// finds it.
            /// </summary>
            public static Domain Make(int maxLength, CmpEnum cmp, CharConstraintEnum charConstraint, bool isPassword, bool isNullable)
            {
                bool plain = maxLength == DefaultMaxLength && cmp == CmpEnum.Sensitive && charConstraint == CharConstraintEnum.None && !isPassword;
                string key = VallaraDomain.MakeKey(typeof(string), isNullable, plain ? null : maxLength + "/" + (int)cmp + "/" + (int)charConstraint + (isPassword ? "/P" : ""));
                Domain dom = VallaraDomain.Lookup(key) as Domain;
                if (dom == null)
                    dom = new Domain(key, maxLength, cmp, charConstraint, isPassword, isNullable);
                return dom;
            }

            public int MaxLength { get { return _maxLength; } }
            public bool IsPassword { get { return _isPassword; } }

            public override int EditMaxLength { get { return _maxLength; } }

            public override int StorageSize { get { return _maxLength; } }

            public override bool IsPrimitiveType { get { return true; } }

            public override string SourceString
            {
                get { return this == DefaultDomain ? typeof(VallaraString).Name + ".DefaultDomain" : typeof(VallaraString).Name + ".Domain.Make(" + _maxLength + ", VallaraString.Domain.CmpEnum." + _cmp + ", VallaraString.Domain.CharConstraintEnum." + _charConstraint + ", " + (_isPassword ? "true" : "false") + ", " + (IsNullable ? "true" : "false") + ")"; }
            }

            protected internal override string ArgsFormat()
            {
                return "(" + _maxLength + ")";
            }

            public override VallaraDomain MakeNullable()
            {
                return Make(_maxLength, _cmp, _charConstraint, _isPassword, true);
            }

            public override object DefaultValue
            {
                get { return IsNullable ? null : ""; }
            }

            public override int CompareValues(object val1, object val2)
            {
                if (object.ReferenceEquals(val1, val2))
                    return 0;
                if (val1 == null)
                    return -1;
                if (val2 == null)
                    return 1;
                string s1 = (string)val1, s2 = (string)val2;
                switch (_cmp)
                {
                    case CmpEnum.CaseInsensitive:
                        return string.Compare(s1, s2, StringComparison.OrdinalIgnoreCase);
                    case CmpEnum.Length:
                        if (s1.Length != s2.Length)
                            return s1.Length < s2.Length ? -1 : 1;
                        return string.CompareOrdinal(s1, s2);
                    default:
                        return string.CompareOrdinal(s1, s2);
                }
            }

            public override bool AreValuesEqual(object val1, object val2)
            {
                return CompareValues(val1, val2) == 0;
            }

            public override object ParseValue(string s)
            {
                if (IsNullable && s == null)
                    return null;
                return s ?? "";
            }

            public override string FormatValue(object val)
            {
                if (val == null)
                    return IsNullable ? null : "";
                return val.ToString();
            }

            public override object ConvertValue(object val)
            {
                if (val == null)
                    return DefaultValue;
                string s = val as string;
                if (s != null)
                    return s;
                if (val is IFormattable)
                    return ((IFormattable)val).ToString(null, CultureInfo.InvariantCulture);
                return val.ToString();
            }

            protected internal override bool NeedsSqlEscape()
            {
                return _charConstraint == CharConstraintEnum.EscapeCompare;
            }

            public override string GetSqlTypeString(PrinoraSqlDialect dialect)
            {
                return dialect.GetStringTypeString(_maxLength);
            }

            public override object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
            {
                if (rs.IsNull(colIndex))
                    return DefaultValue;
                return dialect.GetString(rs, colIndex);
            }

            public override string FormatSqlValue(PrinoraSqlDialect dialect, object val)
            {
                return dialect.FormatString((string)val);
            }

            public override void FillDbParameter(PrinoraSqlDialect dialect, IDbDataParameter parameter)
            {
                dialect.FillStringParameter(parameter, this);
            }

            internal override void PutSqlValue(PrinoraSqlDialect dialect, object val, IDbDataParameter parameter)
            {
                if (val == null)
                    parameter.Value = DBNull.Value;
                else
                    dialect.PutString((string)val, parameter);
            }

            /// <summary>The reason s breaks the domain's rules (too long, forbidden character), or null.</summary>
            public string CheckValue(string s)
            {
                if (s == null)
                    return null;
                if (s.Length > _maxLength)
                    return VallaraCoreStrings.InvalidLength(_maxLength);
                foreach (char c in s)
                {
                    if (_charConstraint == CharConstraintEnum.NoPunct && !(char.IsLetterOrDigit(c) || char.IsWhiteSpace(c) || "_-.\\/:".IndexOf(c) >= 0))
                        return VallaraCoreStrings.StringParsingError(c.ToString(), s);
                    if (_charConstraint == CharConstraintEnum.AcceptsNoChars && char.IsLetter(c))
                        return VallaraCoreStrings.StringParsingError(c.ToString(), s);
                }
                return null;
            }

            public override void AddPropertyConstraints(VallaraEvaluationContext evalContext, object obj, VallaraExpression expression, string bindingName, VallaraValidateConstraints constraints)
            {
                base.AddPropertyConstraints(evalContext, obj, expression, bindingName, constraints);
                constraints.AddStringLengthValidation(bindingName, VallaraValidateElement.OperatorEnum.LessOrEqual, _maxLength, VallaraCoreStrings.InvalidLength(_maxLength));
            }

            internal override void ValidateRules(VallaraBaseObject instance, string fieldName, VallaraProperty.ValueGetterDelegate valueGetter, VallaraErrorContainer errors)
            {
                base.ValidateRules(instance, fieldName, valueGetter, errors);
                string msg = CheckValue(valueGetter() as string);
                if (msg != null)
                    errors.Add(new VallaraError(VallaraError.SeverityEnum.Error, instance, fieldName, msg));
            }

            public override string SDataType
            {
                get { return "string"; }
            }
        }
    }
}

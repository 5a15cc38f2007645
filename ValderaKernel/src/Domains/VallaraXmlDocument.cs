/*
 * Holds the single shared domain that handles XmlDocument values for SQL storage, text parsing,
 * comparison and remoting. All five SQL members hand the work to the dialect they are given: the
 * column type, parameter setup, binding, literal formatting and reading a column back. Comparison
 * and remoting both use the document's OuterXml text. ParseValue, ConvertValue and FromRemote
 * rebuild documents from text through VallaraXml.ParseXml.
 */
using System;
using System.Xml;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Xml;

namespace Valdera.Kernel.Domains
{
    /// <summary> Domain construction</summary>
    public static class VallaraXmlDocument
    {
        /// <summary> Domain used for parameters of type <see cref="XmlDocument" />.</summary>
        public static readonly Domain DefaultDomain = new Domain();

        /// <summary> Domain used for parameters of type <see cref="XmlDocument" />.</summary>
        [Serializable]
        public sealed class Domain : VallaraGenericDomain<XmlDocument>
        {
            internal Domain()
                : base(18, typeof(XmlDocument), typeof(XmlDocument).Name, true)
            {
            }

            public override int CompareValues(object val1, object val2)
            {
                // Reference equality also covers both arguments being null, so two nulls compare
                // equal.
                if (val1 == val2) return 0;
                // A null value sorts before any document.
                if (val1 == null) return -1;
                if (val2 == null) return 1;
                string outerXml1 = ((XmlDocument)val1).OuterXml;
                string outerXml2 = ((XmlDocument)val2).OuterXml;
                // Documents are ordered by their serialized text, so equivalent XML written with
                // different whitespace or attribute order compares as different.
                return outerXml1.CompareTo(outerXml2);
            }

            public override void FillDbParameter(PrinoraSqlDialect dialect, System.Data.IDbDataParameter parameter)
            {
                dialect.FillXmlDocumentParameter(parameter);
            }

            internal override void PutSqlValue(PrinoraSqlDialect dialect, object val, System.Data.IDbDataParameter parameter)
            {
                dialect.PutXmlDocument((XmlDocument)val, parameter);
            }

            public override string GetSqlTypeString(PrinoraSqlDialect dialect)
            {
                return dialect.XmlTypeString;
            }

            public override string FormatSqlValue(PrinoraSqlDialect dialect, object val)
            {
                return dialect.FormatXmlDocument((XmlDocument)val);
            }

            public override object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
            {
                return dialect.GetXmlDocument(rs, colIndex);
            }

            public override object ParseValue(string s)
            {
                return VallaraXml.ParseXml(s);
            }

            public override bool ShouldBeLoadedOnDemand
            {
                get { return true; }
            }

            protected internal override bool NeedsSqlEscape()
            {
                return true;
            }

            public override object ConvertValue(object val)
            {
                // An XmlDocument is returned as the same instance, not a copy.
                if (val is XmlDocument) return val;
                else if (val == null) return null;
                // Any other value is parsed from its ToString text, so a string such as "<a/>"
                // becomes a document with root element a.
                return VallaraXml.ParseXml(val.ToString());
            }

            protected internal override object ToRemote(object val)
            {
                if (val == null) return null;
                // The remote form is plain XML text, which FromRemote reads back by casting to
                // string and parsing.
                return ((XmlDocument)val).OuterXml;
            }

            protected internal override object FromRemote(PrinoraRemoteAgent agent, object val)
            {
                if (val == null) return null;
                return VallaraXml.ParseXml((string)val);
            }

            public override string SourceString
            {
                get { return "VallaraXmlDocument.DefaultDomain"; }
            }
        }
    }
}

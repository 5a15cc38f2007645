// Stand-in for ReportViewer (Microsoft.Reporting.WinForms): the data sources, parameters and
// warnings handed to a local report.
using System.IO;
using System.Text;
using System.Collections.ObjectModel;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>A named data set of the report: an enumerable of rows (their public properties are the fields).</summary>
    public sealed class ReportDataSource
    {
        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    public sealed class ReportDataSourceCollection : Collection<ReportDataSource>
    {
    }

    /// <summary>A report parameter and its value.</summary>
    public sealed class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>A warning of the rendering (this stand-in gives none).</summary>
    public sealed class Warning
    {
        public string Message { get; internal set; }
    }

    /// <summary>Creates the stream a rendered page is written to.</summary>
    public delegate Stream CreateStreamCallback(string name, string extension, Encoding encoding, string mimeType, bool willSeek);
}

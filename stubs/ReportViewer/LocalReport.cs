// Stand-in for ReportViewer (Microsoft.Reporting.WinForms.LocalReport): reads the RDLC definition,
// checks the data sources and parameters against it as the real one does, and renders the report
// plainly: its name, its parameters and the rows of each data set, one line each (PDF: a text-only
// PDF document; other formats: plain text).
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// Renders the report as plain lines rather than laying out its RDLC as ReportViewer does: the
    /// display name, each parameter set through SetParameters, then for each DataSet named in the
    /// definition a bracketed header and one line per row of the matching data source, listing its
    /// properties that are not collections. A PDF request gives a text-only PDF of these lines; any
    /// other format gives UTF-8 text, and deviceInfo is ignored.
    /// </summary>
    public sealed class LocalReport
    {
        private XDocument _definition;
        private ReportDataSourceCollection _dataSources = new ReportDataSourceCollection();
        private List<ReportParameter> _parameters = new List<ReportParameter>();

        public string DisplayName { get; set; }

        public bool EnableExternalImages { get; set; }

        public ReportDataSourceCollection DataSources
        {
            get { return _dataSources; }
        }

        public void LoadReportDefinition(Stream report)
        {
            _definition = XDocument.Load(report);
        }

        /// <summary>Every parameter must be declared in the definition.</summary>
        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            List<string> declared = _names("ReportParameter");
            foreach (ReportParameter p in parameters)
            {
                if (!declared.Contains(p.Name))
                    throw new ArgumentException("The report parameter '" + p.Name + "' is not declared in the report definition.");
                _parameters.RemoveAll(x => x.Name == p.Name);
                _parameters.Add(p);
            }
        }

        public byte[] Render(string format, string deviceInfo, out string mimeType, out string encoding, out string fileNameExtension, out string[] streams, out Warning[] warnings)
        {
            List<string> lines = _lines();
            streams = new string[0];
            warnings = new Warning[0];
            encoding = null;
            if (string.Equals(format, "PDF", StringComparison.OrdinalIgnoreCase))
            {
                mimeType = "application/pdf";
                fileNameExtension = "pdf";
                return _pdf(lines);
            }
            mimeType = "text/plain";
            fileNameExtension = "txt";
            return Encoding.UTF8.GetBytes(string.Join(Environment.NewLine, lines.ToArray()) + Environment.NewLine);
        }

        /// <summary>Writes the plain rendering to one stream made by the callback.</summary>
        public void Render(string format, string deviceInfo, CreateStreamCallback createStream, out Warning[] warnings)
        {
            string mimeType, encoding, extension;
            string[] streams;
            // This overload ignores the requested format and always writes plain text, whereas
            // ReportViewer renders the format that is asked for.
            byte[] bytes = Render("TEXT", deviceInfo, out mimeType, out encoding, out extension, out streams, out warnings);
            Stream stream = createStream(DisplayName ?? "Report", extension, Encoding.UTF8, mimeType, false);
            stream.Write(bytes, 0, bytes.Length);
        }

        private List<string> _names(string element)
        {
            if (_definition == null)
                throw new InvalidOperationException("The report definition for report '" + DisplayName + "' has not been specified.");
            return _definition.Descendants().Where(e => e.Name.LocalName == element)
                .Select(e => (string)e.Attribute("Name")).Where(n => n != null).ToList();
        }

        /// <summary>Each data set of the definition needs its data source.</summary>
        private List<string> _lines()
        {
            List<string> lines = new List<string>();
            lines.Add(DisplayName ?? string.Empty);
            foreach (ReportParameter p in _parameters)
                lines.Add(p.Name + ": " + p.Value);
            foreach (string dataSet in _names("DataSet"))
            {
                ReportDataSource source = _dataSources.FirstOrDefault(s => s.Name == dataSet);
                if (source == null)
                    throw new InvalidOperationException("A data source instance has not been supplied for the data source '" + dataSet + "'.");
                lines.Add("[" + dataSet + "]");
                IEnumerable rows = source.Value as IEnumerable ?? new object[] { source.Value };
                foreach (object row in rows)
                {
                    List<string> fields = new List<string>();
                    foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(row))
                        if (prop.PropertyType == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(prop.PropertyType))
                            fields.Add(prop.Name + "=" + prop.GetValue(row));
                    lines.Add(string.Join("; ", fields.ToArray()));
                }
            }
            List<string> result = new List<string>();
            foreach (string line in lines)
                result.AddRange(line.Replace("\r", "").Split('\n'));
            return result;
        }

        /// <summary>A text-only PDF: 60 lines a page, Helvetica 9pt, WinAnsi (Latin-1) text.</summary>
        private static byte[] _pdf(List<string> lines)
        {
            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");
            int pages = Math.Max(1, (lines.Count + 59) / 60);
            List<string> objects = new List<string>();
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            StringBuilder kids = new StringBuilder();
            for (int i = 0; i < pages; i++)
                kids.Append(4 + 2 * i).Append(" 0 R ");
            objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + pages + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            for (int i = 0; i < pages; i++)
            {
                StringBuilder content = new StringBuilder("BT /F1 9 Tf 11 TL 40 800 Td\n");
                foreach (string line in lines.Skip(60 * i).Take(60))
                    content.Append("(").Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '\n");
                content.Append("ET");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * i) + " 0 R >>");
                objects.Add("<< /Length " + latin1.GetByteCount(content.ToString()) + " >>\nstream\n" + content + "\nendstream");
            }
            MemoryStream pdf = new MemoryStream();
            List<long> offsets = new List<long>();
            Action<string> write = s => { byte[] b = latin1.GetBytes(s); pdf.Write(b, 0, b.Length); };
            write("%PDF-1.4\n");
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                write((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            long xref = pdf.Length;
            write("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long offset in offsets)
                write(offset.ToString("0000000000") + " 00000 n \n");
            write("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return pdf.ToArray();
        }
    }
}

// Stand-in for the declaration portal's employer certificate (the answer to PostAEDeclaration): once the addressee
// accepts an employer certificate (AED), the portal answers with the certificate as a PDF, rendered by the
// ReportViewer stand-in (text only): the employer, the period and the declaration as posted, then each value of
// the posted document (the employee, the reason …) with its path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.Reporting.WinForms;

namespace PortalStandIn
{
	internal static class EmployerCertificate
	{
		private const string Definition = "<Report><ReportParameters><ReportParameter Name=\"Employer\"/><ReportParameter Name=\"Period\"/>"
			+ "<ReportParameter Name=\"Declaration\"/></ReportParameters><DataSets><DataSet Name=\"Document\"/></DataSets></Report>";

		/// <summary>A value of the posted document: its path (its elements, "@" before an attribute) and its text.</summary>
		public sealed class DocumentValue
		{
			public string Path { get; set; }
			public string Value { get; set; }
		}

		/// <summary>The certificate of the accepted declaration: a PDF document, its bytes as ISO 8859-1 text.</summary>
		public static string Answer(PostedDeclaration d)
		{
			XmlDocument posted = new XmlDocument();
			posted.XmlResolver = null;
			posted.LoadXml(d.Document);
			List<DocumentValue> values = new List<DocumentValue>();
			foreach (XmlNode node in posted.SelectNodes("//*[not(*)] | //@*"))
			{
				XmlAttribute attribute = node as XmlAttribute;
				string path = attribute != null ? "@" + node.Name : node.Name;
				for (XmlNode parent = attribute != null ? attribute.OwnerElement : node.ParentNode; parent is XmlElement; parent = parent.ParentNode)
					path = parent.Name + "/" + path;
				values.Add(new DocumentValue { Path = path, Value = node.InnerText });
			}
			LocalReport report = new LocalReport();
			report.DisplayName = "Employer certificate (AED)";
			report.LoadReportDefinition(new MemoryStream(Encoding.UTF8.GetBytes(Definition)));
			report.SetParameters(new[]
			{
				new ReportParameter("Employer", d.TaxDebtorName + " (" + d.TaxDebtorId + ")"),
				new ReportParameter("Period", d.PeriodBegin + " - " + d.PeriodEnd),
				new ReportParameter("Declaration", d.DeclarationId + ", tracking number " + d.TrackingId + ", accepted " + XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Local)),
			});
			report.DataSources.Add(new ReportDataSource("Document", values));
			string mimeType, encoding, extension;
			string[] streams;
			Warning[] warnings;
			return Encoding.GetEncoding("ISO-8859-1").GetString(report.Render("PDF", null, out mimeType, out encoding, out extension, out streams, out warnings));
		}
	}
}

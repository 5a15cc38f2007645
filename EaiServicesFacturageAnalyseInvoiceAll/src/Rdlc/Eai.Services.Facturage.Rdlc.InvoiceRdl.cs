/*
 * Builds a ready-to-render invoice report. It loads the RDLC file named by title from folderRdlc,
 * binds the InvoiceDataReport's four line lists and the invoice itself as data sources, and passes
 * the totals and other texts as report parameters. After construction, the inherited PrintToPdf,
 * PrintToExcel, PrintToRtf or Print produce the output.
 */
using System.IO;

namespace Eai.Services.Facturage.AnalyseInvoiceAll.Rdlc
{
    public class FactureRapportEdition : Edition
    {
        public FactureRapportEdition(InvoiceDataReport rapport, string title,
            string folderRdlc, 
            string parTotalHT, 
            string parPort, 
            string parEscompte,
            string parTotalTPF,
            string parTotalTVA,
            string parTotalTTC,
            string parAcomptes,
            string parNetAPayer,
            string parBeneficiaire,
            string parCommentaire,
            string parNumFacture,
            string parReference):base()
        {
            string folder = folderRdlc;

            // Loading comes first: it reads the orientation from the file, and SetParameters below
            // needs a loaded definition. A missing file makes the constructor throw.
            LoadReport(Path.Combine(folder, title));

            this.Report.DisplayName = title;
            // Each data source name must equal a dataset name in the RDLC file for its rows to be
            // used; the lists themselves are passed, not copies.
            this.Report.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("Eai_Services_Facturage_Desktop_Rdlc_InvoiceLineDataReportTaxe", rapport.LinesTaxe));
            this.Report.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("Eai_Services_Facturage_Desktop_Rdlc_InvoiceLineDataReportAcompte", rapport.LinesAcompte));
            this.Report.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("Eai_Services_Facturage_Desktop_Rdlc_InvoiceLineDataReportEcheance", rapport.LinesEcheance));
            this.Report.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("InvoiceLineDataReport", rapport.Lines));
            // Wrapping the invoice in a one-element array gives its dataset exactly one row.
            this.Report.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("InvoiceDataReport", new InvoiceDataReport[] { rapport }));

            // Each name must be a parameter declared in the report definition; all twelve values
            // are passed as strings exactly as received.
            this.Report.SetParameters(new Microsoft.Reporting.WinForms.ReportParameter[]{
                new Microsoft.Reporting.WinForms.ReportParameter("parTotalHT", parTotalHT),
                new Microsoft.Reporting.WinForms.ReportParameter("parPort", parPort),
                new Microsoft.Reporting.WinForms.ReportParameter("parEscompte", parEscompte),
                new Microsoft.Reporting.WinForms.ReportParameter("parTotalTPF", parTotalTPF),
                new Microsoft.Reporting.WinForms.ReportParameter("parTotalTVA", parTotalTVA),
                new Microsoft.Reporting.WinForms.ReportParameter("parTotalTTC", parTotalTTC),
                new Microsoft.Reporting.WinForms.ReportParameter("parAcomptes", parAcomptes),
                new Microsoft.Reporting.WinForms.ReportParameter("parNetAPayer", parNetAPayer),
                new Microsoft.Reporting.WinForms.ReportParameter("parBeneficiaire", parBeneficiaire),
                new Microsoft.Reporting.WinForms.ReportParameter("parCommentaire", parCommentaire),
                new Microsoft.Reporting.WinForms.ReportParameter("parNumFacture", parNumFacture),
                new Microsoft.Reporting.WinForms.ReportParameter("parReference", parReference),
            });
        }
    }
}

/*
 * Builds the signature report. It loads signature.rdlc from the application's rdlc folder and
 * fills a BkESignatureFichier with the bank, service, file name, type and signer. The summary
 * class picked by the payment type then turns the file into report rows, and the rows, title,
 * images and colours are bound to the report.
 */
using System.Collections.Generic;
using System.IO;

namespace PluginViewer.Signature
{
    /// <summary>
    /// Signature report of a file read by its path (SEPA XML, or any other file whose summary
    /// gives the file's data only), in signature.rdlc.
    /// </summary>
    class EditionFichierSignatureSepa : Eai.Services.BankEbics.PluginViewer.Edition
    {
        internal EditionFichierSignatureSepa(string currentApplicationFolder, string banque,
      string service, string fileData, string typeMDP, string title, string commonName, string imageFiller,
      string imageLogo, System.Drawing.Color titre, System.Drawing.Color sousTitre)
        {
            string Structure = Path.Combine(currentApplicationFolder, "rdlc");
            LoadReport(Path.Combine(Structure, "signature.rdlc"));
            Report.DisplayName = title;
            BkESignatureFichier fichierRecu = new BkESignatureFichier();
            fichierRecu.Banque = banque;
            fichierRecu.NomFichier = fileData;
            fichierRecu.Service = service;
            fichierRecu.TypeFichier = title;
            fichierRecu.Signataire = commonName;
            BkESignatureRens[] rapport = null;
            // The data file path is combined with the rdlc folder, not the application folder.
            // Path.Combine returns fileData unchanged when it is rooted. The rows come back
            // through the ref parameter; the base summary gives a single row that holds only
            // Parent.
            ResumeSignature.GetResumeByType(typeMDP).AnalyseFileSepa(Path.Combine(Structure, fileData), fichierRecu, ref rapport);

            // This name must match the dataset name inside signature.rdlc.
            Report.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("PluginViewer_Signature_BkESignatureRens", rapport));
            Report.EnableExternalImages = true;
            // Colours are sent as #RRGGBB with alpha dropped; for example, R=0, G=102, B=204 gives
            // "#0066CC".
            Report.SetParameters(new Microsoft.Reporting.WinForms.ReportParameter[] {
                new Microsoft.Reporting.WinForms.ReportParameter("ReportTitle", title),
                new Microsoft.Reporting.WinForms.ReportParameter("ImageFiller", imageFiller),
                new Microsoft.Reporting.WinForms.ReportParameter("ImageLogo", imageLogo),
                new Microsoft.Reporting.WinForms.ReportParameter("ColorTitre", string.Format("#{0:X2}{1:X2}{2:X2}", titre.R, titre.G, titre.B)),
                new Microsoft.Reporting.WinForms.ReportParameter("ColorSousTitre", string.Format("#{0:X2}{1:X2}{2:X2}", sousTitre.R, sousTitre.G, sousTitre.B)) });
        }
    }
}

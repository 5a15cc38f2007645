/*
 * Builds the signature report for a CFONB file in its constructor. The service type for typeMDP is
 * looked up in the rdlc folder, and a loader reads the layout model and then the data file.
 * signature.rdlc is then loaded, and ResumeSignature analyses the parsed file into report rows.
 * Those rows, plus title, image and colour parameters, are handed to the report.
 */
using System.Collections.Generic;
using System.IO;
using PluginViewer.CFONB;

namespace PluginViewer.Signature
{
    /// <summary>
    /// Classe qui s'occupe de l'edition du fichier injecter le fichier dans le source RDLC
    /// </summary>
    class EditionFichierSignatureCFonb : Eai.Services.BankEbics.PluginViewer.Edition
    {
        internal EditionFichierSignatureCFonb(string currentApplicationFolder, string banque,
      string service, string fileData, string typeMDP, string title, string commonName, string imageFiller,
      string imageLogo, System.Drawing.Color titre, System.Drawing.Color sousTitre)
        {
            // The models, the report definition and the data file are all resolved under the
            // application's rdlc folder.
            string Structure = Path.Combine(currentApplicationFolder, "rdlc");
            BkECServiceType type = EditionCFonbHelper.GetServiceType(Structure, typeMDP);
            // The loader is sized with the service type's Longueur and loads the model file named
            // by that same type.
            BkECFonbLoader loader = new BkECFonbLoader(banque, service, type.Longueur);
            loader.LoadModele(type.FileName);
            BkECFonbFile fichier = loader.LoadFile(Path.Combine(Structure, fileData), title, typeMDP);

            LoadReport(Path.Combine(Structure, "signature.rdlc"));
            fichier.GetLines();
            Report.DisplayName = title;
            BkESignatureFichier fichierRecu = new BkESignatureFichier();
            fichierRecu.Banque = banque;
            fichierRecu.NomFichier = fileData;
            fichierRecu.Service = service;
            fichierRecu.TypeFichier = title;
            fichierRecu.Signataire = commonName;
            List<BkESignatureFichier> fichiers = new List<BkESignatureFichier>();
            fichiers.Add(fichierRecu);
            // Starts null and is passed by ref so AnalyseFileCFonb can set it; whatever it holds
            // afterwards becomes the report's data source.
            BkESignatureRens[] rapport = null;

            ResumeSignature resumeSignature = ResumeSignature.GetResumeByType(typeMDP);
            resumeSignature.AnalyseFileCFonb(fichier, fichierRecu, ref rapport);

            // The data source name has to match a dataset name declared in signature.rdlc.
            Report.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("PluginViewer_Signature_BkESignatureRens", rapport));
            Report.EnableExternalImages = true;
            Microsoft.Reporting.WinForms.ReportParameter param = new Microsoft.Reporting.WinForms.ReportParameter("ReportTitle", title);
            Microsoft.Reporting.WinForms.ReportParameter paramFilera = new Microsoft.Reporting.WinForms.ReportParameter("ImageFiller", imageFiller);
            Microsoft.Reporting.WinForms.ReportParameter paramLogo = new Microsoft.Reporting.WinForms.ReportParameter("ImageLogo", imageLogo);
            // Colours are written as #RRGGBB with two upper-case hex digits each, so R 255, G 0, B
            // 128 gives "#FF0080".
            Microsoft.Reporting.WinForms.ReportParameter paramColor = new Microsoft.Reporting.WinForms.ReportParameter("ColorTitre",
                string.Format("#{0:X2}{1:X2}{2:X2}", titre.R, titre.G, titre.B));
            Microsoft.Reporting.WinForms.ReportParameter paramColorSousTitre = new Microsoft.Reporting.WinForms.ReportParameter("ColorSousTitre",
                string.Format("#{0:X2}{1:X2}{2:X2}", sousTitre.R, sousTitre.G, sousTitre.B));
            
            // These parameter names must match the parameters declared in the report definition.
            Report.SetParameters(new Microsoft.Reporting.WinForms.ReportParameter[] { param, paramFilera, paramLogo, paramColor, paramColorSousTitre });
        }
    }
}

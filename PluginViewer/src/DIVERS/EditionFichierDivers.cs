/*
 * Builds a report that shows the raw text of a file. The whole file content becomes a single
 * data-source row, and the bank, service, file path, three images and three colours are passed as
 * report parameters.
 */
using System;
using Eai.Services.BankEbics.PluginViewer;
using System.Drawing;
using System.IO;
using System.ComponentModel.Design;
using Microsoft.Reporting.WinForms;

namespace PluginViewer.DIVERS
{
    internal class EditionFichierDivers : Edition
    {
        internal EditionFichierDivers(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string imageBandeau, string imageFiller, string imageLogo, Color Titre, Color sousTitre, Color fondBandeau)
        {
            // This holds the path of the report file itself. Combining it with an empty string at
            // LoadReport leaves it unchanged.
            string folderRdlc = Path.Combine(currentApplicationFolder, "rdlc\\divers.rdlc");

			// Read outside the try block, so a failure to read the file reaches the caller.
			string	Razsoc = File.ReadAllText(fileData);

            try
            {
                LoadReport(Path.Combine(folderRdlc,""));

				EditionContenuFichierDivers[] aDvCredit = new EditionContenuFichierDivers[1];
				aDvCredit[0]		= new EditionContenuFichierDivers();
				aDvCredit[0].Contenu= Razsoc;

                // The data-source name must match the dataset name declared in the report
                // definition.
                Report.DataSources.Add(new ReportDataSource("PluginViewer_DIVERS_EditionContenuFichierDivers", aDvCredit));

                ReportParameter rpBanque = new ReportParameter("Banque", banque);
                ReportParameter rpService = new ReportParameter("Service", service);
                ReportParameter rpFichier = new ReportParameter("Fichier", fileData);

                ReportParameter rpImageBandeau = new ReportParameter("ImageBandeau", imageBandeau);
                ReportParameter rpImageFiller = new ReportParameter("ImageFiller", imageFiller);
                ReportParameter rpImageLogo = new ReportParameter("ImageLogo", imageLogo);

                // Colours go in as #RRGGBB hex, so R=255, G=128, B=0 gives "#FF8000".
                ReportParameter rpColorTitre = new ReportParameter("ColorTitre", string.Format("#{0:X2}{1:X2}{2:X2}", Titre.R, Titre.G, Titre.B));
                ReportParameter rpColorSousTitre = new ReportParameter("ColorSousTitre", string.Format("#{0:X2}{1:X2}{2:X2}", sousTitre.R, sousTitre.G, sousTitre.B));
                ReportParameter rpColorBandeau = new ReportParameter("ColorBandeau", string.Format("#{0:X2}{1:X2}{2:X2}", fondBandeau.R, fondBandeau.G, fondBandeau.B));

                Report.SetParameters(new ReportParameter[] { rpBanque, rpService, rpFichier, rpImageBandeau, rpImageFiller, rpImageLogo, rpColorTitre, rpColorSousTitre, rpColorBandeau });
            }
            catch (Exception)
            {
                // Any failure while loading or configuring the report is ignored, and the steps
                // after it do not run.
                ;
            }
        }
    }
}

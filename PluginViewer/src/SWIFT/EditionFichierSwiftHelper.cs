/*
 * Builds a report from a SWIFT statement file. The message type picks a parser, and the parser
 * processes the file and supplies the report definition name. Its lines become the "Line" data
 * source, with the title, images and colours passed as parameters. A message type other than MT940
 * throws before any report is loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Xsl;
using System.Xml.Schema;

using Microsoft.Reporting.WinForms;

using Eai.Services.BankEbics.PluginViewer;
using System.Drawing;
using PluginViewer.SWIFT.Extend;

namespace PluginViewer.SWIFT
{
    internal class EditionFichierSwiftHelper : Edition
    {
        internal EditionFichierSwiftHelper(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string imageBandeau, string imageFiller, string imageLogo, Color Titre, Color sousTitre, Color fondBandeau)
        {
            string folderRdlc = Path.Combine(currentApplicationFolder, "rdlc");
	        
			BkESwiftFile	file = _getFileProcess(typeMDP);

			// ReportName and GetLines are read only after Process has run on the file.
			file.Process(banque, service, fileData);

            string reportName = Path.Combine(folderRdlc, file.ReportName);

            LoadReport(reportName);

            List<BkESwiftLine> aDvCredit = file.GetLines();

			Report.DisplayName = title;
            // The name "Line" must match the dataset declared in the chosen report definition.
            Report.DataSources.Add(new ReportDataSource("Line", aDvCredit));

            ReportParameter rpReportTitle	= new ReportParameter("ReportTitle", title);

            ReportParameter rpImageBandeau	= new ReportParameter("ImageBandeau", imageBandeau);
            ReportParameter rpImageFiller	= new ReportParameter("ImageFiller", imageFiller);
            ReportParameter rpImageLogo		= new ReportParameter("ImageLogo", imageLogo);

            // Colours go in as #RRGGBB hex, as the report expects for its colour parameters.
            ReportParameter rpColorTitre	= new ReportParameter("ColorTitre", string.Format("#{0:X2}{1:X2}{2:X2}", Titre.R, Titre.G, Titre.B));
            ReportParameter rpColorSousTitre= new ReportParameter("ColorSousTitre", string.Format("#{0:X2}{1:X2}{2:X2}", sousTitre.R, sousTitre.G, sousTitre.B));
            ReportParameter rpColorBandeau	= new ReportParameter("ColorBandeau", string.Format("#{0:X2}{1:X2}{2:X2}", fondBandeau.R, fondBandeau.G, fondBandeau.B));

            Report.SetParameters(new ReportParameter[] { rpReportTitle, rpImageBandeau, rpImageFiller, rpImageLogo, rpColorTitre, rpColorSousTitre, rpColorBandeau });
        }

		/// <summary>
		/// Exact, case-sensitive match on "MT940". Anything else, including null, raises an
		/// exception.
		/// </summary>
		private BkESwiftFile _getFileProcess(string typeMDP)
		{
			if (typeMDP == "MT940")
				return new BkESwiftMT940();
			else
				throw new Exception("Type de fichier inconnu.");
		}
    }
}

/*
 * Builds a report for a SEPA file. The report definition and the data file are both resolved under
 * the rdlc folder of the application. BkESepaLoader, keyed by typeMDP, builds the data source and
 * names the report. The data source is bound, and the title, images and colours are set as
 * parameters. Rendering and printing are left to the Edition base class.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Eai.Services.BankEbics.PluginViewer;
using PluginViewer.SEPA.Xsd.pain00100102;
using Microsoft.Reporting.WinForms;

namespace PluginViewer.SEPA
{
	internal class EditionFichierSepa : Edition
	{
		private BkESepaFichierGenerique _file1;
		private String[] _listSousRapport;
		private List<GroupHeader1> _listHeader;

		internal EditionFichierSepa(String currentApplicationFolder, String banque, String service, String fileData, String typeMDP, String title, String imageBandeau, String imageFiller, String imageLogo, System.Drawing.Color Titre, System.Drawing.Color sousTitre, System.Drawing.Color fondBandeau)
		{
			String path = Path.Combine(currentApplicationFolder, "rdlc");
			
			var loader = new BkESepaLoader(typeMDP, banque, service);
			// If fileData is already an absolute path, Path.Combine returns it unchanged and the
			// rdlc folder is ignored.
			var datasource = loader.CreateDatasource(Path.Combine(path, fileData));

			LoadReport(Path.Combine(path, loader.ReportName));
			Report.DisplayName = title;
			Report.EnableExternalImages = true;

            // The name "Line" must match the dataset name in the report definition.
            Report.DataSources.Add(new ReportDataSource("Line", datasource));
            ReportParameter paramTitre = new ReportParameter("ReportTitle", title);
            ReportParameter _imageBandeau = new ReportParameter("ImageBandeau", imageBandeau); ;
            ReportParameter _imageFiller = new ReportParameter("ImageFiller", imageFiller);
            ReportParameter _imageLogo = new ReportParameter("ImageLogo", imageLogo);
            // Colours become #RRGGBB hex strings; R=255, G=128, B=0 gives "#FF8000".
            ReportParameter _colorTitre = new ReportParameter("ColorTitre", string.Format("#{0:X2}{1:X2}{2:X2}", Titre.R, Titre.G, Titre.B));
            ReportParameter _colorSousTitre = new ReportParameter("ColorSousTitre", string.Format("#{0:X2}{1:X2}{2:X2}", sousTitre.R, sousTitre.G, sousTitre.B));
            ReportParameter _colorBandeau = new ReportParameter("ColorBandeau", string.Format("#{0:X2}{1:X2}{2:X2}", fondBandeau.R, fondBandeau.G, fondBandeau.B));
			// Each parameter name must be declared in the report definition.
			Report.SetParameters(new ReportParameter[] { paramTitre, _imageBandeau, _imageFiller, _imageLogo, _colorTitre, _colorSousTitre, _colorBandeau });
		}
	}
}

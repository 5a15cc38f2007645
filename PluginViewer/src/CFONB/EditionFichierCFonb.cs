/*
 * Prepares a CFONB report: finds the definition for the file type in the rdlc folder, loads it as
 * the parsing model, parses the data file into lines, then loads the report the definition names
 * and binds the lines and display parameters to it. The model must be loaded before LoadFile,
 * since the parser is created from it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Eai.Services.BankEbics.PluginViewer;
using PluginViewer;
using Microsoft.Reporting.WinForms;

namespace PluginViewer.CFONB
{
	class EditionFichierCFonb : Edition
	{
		internal EditionFichierCFonb(String currentApplicationFolder, String banque, String service, String fileData, String typeMDP, String title, String imageBandeau, String imageFiller, String imageLogo, System.Drawing.Color Titre, System.Drawing.Color sousTitre, System.Drawing.Color fondBandeau)
		{
			// Definitions, report files and data files are all looked up under the rdlc folder of
			// the application.
			String path = Path.Combine(currentApplicationFolder, "rdlc");
			
			// Returns null when no definition XML declares this TypeMDP, and the next line then
			// throws.
			BkECServiceType service1 = EditionCFonbHelper.GetServiceType(path, typeMDP);
			BkECFonbLoader loader = new BkECFonbLoader(banque, service, service1.Longueur);
			
			// Chargement du modèle de validation CFONB
			loader.LoadModele(service1.FileName);

			// Any loading or parsing error is passed on to the caller.
			try
			{
				BkECFonbFile file = loader.LoadFile(Path.Combine(path, fileData), title, typeMDP);
				// The report file comes from the deserialised definition, not from the cached
				// service entry.
				LoadReport(Path.Combine(path, loader.DefinitionFile.Rapport));
				List<BkECFonbLine> list = file.GetLines();

				Report.DisplayName = title;
				Report.EnableExternalImages = true;


                // The name Line must match the dataset the report expects.
                Report.DataSources.Add(new ReportDataSource("Line", list));


                ReportParameter paramTitre = new ReportParameter("ReportTitle", title);
                ReportParameter _imageBandeau = new ReportParameter("ImageBandeau", imageBandeau); ;
                ReportParameter _imageFiller = new ReportParameter("ImageFiller", imageFiller);
                ReportParameter _imageLogo = new ReportParameter("ImageLogo", imageLogo);
                // Colours go to the report as #RRGGBB text without alpha; R 255, G 128, B 0 gives
                // "#FF8000".
                ReportParameter _colorTitre = new ReportParameter("ColorTitre", string.Format("#{0:X2}{1:X2}{2:X2}", Titre.R, Titre.G, Titre.B));
                ReportParameter _colorSousTitre = new ReportParameter("ColorSousTitre", string.Format("#{0:X2}{1:X2}{2:X2}", sousTitre.R, sousTitre.G, sousTitre.B));
                ReportParameter _colorBandeau = new ReportParameter("ColorBandeau", string.Format("#{0:X2}{1:X2}{2:X2}", fondBandeau.R, fondBandeau.G, fondBandeau.B));
                Report.SetParameters(new ReportParameter[] { paramTitre, _imageBandeau, _imageFiller, _imageLogo, _colorTitre, _colorSousTitre, _colorBandeau });
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}

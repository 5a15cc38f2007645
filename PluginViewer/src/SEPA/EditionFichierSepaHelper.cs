/*
 * Static entry points for the SEPA report. Each call builds a fresh EditionFichierSepa from the
 * same argument list, so nothing is shared between calls. Edition renders the report to PDF bytes,
 * and Print sends it to the printer.
 */
using System;

namespace PluginViewer.SEPA
{
	public static class EditionFichierSepaHelper
	{
		/// <summary>
		/// Builds the report and returns the byte array from PrintToPdf.
		/// </summary>
		private static Byte[] GetEditionPdf(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string imageBandeau, string imageFiller, string imageLogo, System.Drawing.Color Titre, System.Drawing.Color sousTitre, System.Drawing.Color fondBandeau)
		{
			var Edition = new EditionFichierSepa(currentApplicationFolder, banque, service, fileData, typeMDP, title, imageBandeau, imageFiller, imageLogo, Titre, sousTitre, fondBandeau);
			return Edition.PrintToPdf();
		}

		/// <summary>
		/// Public wrapper that passes every argument unchanged to GetEditionPdf.
		/// </summary>
		public static Byte[] Edition(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string imageBandeau, string imageFiller, string imageLogo, System.Drawing.Color Titre, System.Drawing.Color sousTitre, System.Drawing.Color fondBandeau)
		{			
			return GetEditionPdf(currentApplicationFolder, banque, service, fileData, typeMDP, title, imageBandeau, imageFiller, imageLogo, Titre, sousTitre, fondBandeau);
		}

		/// <summary>
		/// Same construction as the PDF path, but prints the report and returns nothing.
		/// </summary>
		public static void Print(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string imageBandeau, string imageFiller, string imageLogo, System.Drawing.Color Titre, System.Drawing.Color sousTitre, System.Drawing.Color fondBandeau)
		{
			var Edition = new EditionFichierSepa(currentApplicationFolder, banque, service, fileData, typeMDP, title, imageBandeau, imageFiller, imageLogo, Titre, sousTitre, fondBandeau);
			Edition.Print();
		}
	}
}

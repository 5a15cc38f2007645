/*
 * Static entry points for signature summaries of CFONB files, returning PDF or Excel bytes or
 * printing, each by building an EditionFichierSignatureCFonb from the same eleven arguments.
 * Compared with the CFONB edition helper, a common name replaces the banner image and there is no
 * banner colour. GetServiceType fills a static TypeMDP table once from the definition XML files of
 * the first folder given and answers every later lookup from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using PluginViewer.CFONB;

namespace PluginViewer.Signature
{
	public static class EditionSignatureCFonbHelper
	{
		/// <summary>
		/// Keyed by TypeMDP without case under the current culture; null until the first
		/// GetServiceType call, then kept for the process.
		/// </summary>
		private static Dictionary<string, BkECServiceType> _services;

		public static BkECServiceType GetServiceType(string path, String typeMDP)
		{
			// Same loading logic as EditionCFonbHelper.GetServiceType, but with its own cache, so
			// the two tables are filled independently.
			if (_services == null)
			{
				_services = new Dictionary<string, BkECServiceType>(StringComparer.CurrentCultureIgnoreCase);
				// Only .xml files directly in the folder are scanned.
				var xmlFiles = Directory.GetFiles(path, "*.xml");
				foreach (var xmlFile in xmlFiles)
				{
					using (var reader = new StreamReader(xmlFile, System.Text.Encoding.UTF8))
					{
						var settings = new XmlReaderSettings();
						settings.IgnoreWhitespace = true;
						settings.IgnoreComments = true;
						var xmlReader = XmlReader.Create(reader, settings);
						// A file without a BkECFonbFichierDefinition element adds nothing.
						if (xmlReader.ReadToDescendant("BkECFonbFichierDefinition"))
						{
							var service = new BkECServiceType();
							service.FileName = xmlFile;
							// Moves onto the first child of the definition; each Skip below jumps
							// to the next sibling, and the loop ends at the first node that is not
							// an element.
							xmlReader.Read();
							while (xmlReader.NodeType == XmlNodeType.Element)
							{
								if (xmlReader.Name == "TypeMDP")
								{
									service.TypeMDP = xmlReader.ReadString();
								}
								if (xmlReader.Name == "Rapport")
								{
									service.Rapport = xmlReader.ReadString();
								}
								if (xmlReader.Name == "Longueur")
								{
									// Longueur stays text here; the loader parses it as the record
									// length.
									service.Longueur = xmlReader.ReadString();
								}
								xmlReader.Skip();
							}
							// A duplicate TypeMDP throws here, leaving the cache partly filled for
							// later calls.
							_services.Add(service.TypeMDP, service);
						}
					}
				}
			}
			BkECServiceType res = null;
			// An unknown or unlisted type leaves res null instead of throwing.
			_services.TryGetValue(typeMDP, out res);

			return res;
		}

		/// <summary>
		/// The constructor does all loading, so an unknown type or bad data file fails before
		/// rendering.
		/// </summary>
		private static Byte[] GetEditionPdf(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string commonName, string imageFiller, string imageLogo, System.Drawing.Color colorTitre, System.Drawing.Color colorSubTitle)
		{
			var Edition = new EditionFichierSignatureCFonb(currentApplicationFolder, banque, service, fileData, typeMDP, title, commonName, imageFiller, imageLogo, colorTitre, colorSubTitle);
			return Edition.PrintToPdf();
		}

		private static Byte[] GetEditionExcel(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string commonName, string imageFiller, string imageLogo, System.Drawing.Color colorTitre, System.Drawing.Color colorSubTitle)
		{
			// Built from the same file, type and colours as the PDF.
			var Edition = new EditionFichierSignatureCFonb(currentApplicationFolder, banque, service, fileData, typeMDP, title, commonName, imageFiller, imageLogo, colorTitre, colorSubTitle);
			return Edition.PrintToExcel();
		}

		public static Byte[] Edition(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string commonName, string imageFiller, string imageLogo, System.Drawing.Color colorTitre, System.Drawing.Color colorSubTitle)
		{
			// PDF is the default edition; EditionExcel is the spreadsheet counterpart.
			return GetEditionPdf(currentApplicationFolder, banque, service, fileData, typeMDP, title, commonName, imageFiller, imageLogo, colorTitre, colorSubTitle);
		}

		public static Byte[] EditionExcel(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string commonName, string imageFiller, string imageLogo, System.Drawing.Color colorTitre, System.Drawing.Color colorSubTitle)
		{
			return GetEditionExcel(currentApplicationFolder, banque, service, fileData, typeMDP, title, commonName, imageFiller, imageLogo, colorTitre, colorSubTitle);
		}

		/// <summary>
		/// Sends the report to Print instead of returning bytes.
		/// </summary>
		public static void Print(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string commonName, string imageFiller, string imageLogo, System.Drawing.Color colorTitre, System.Drawing.Color colorSubTitle)
		{
			var Edition = new EditionFichierSignatureCFonb(currentApplicationFolder, banque, service, fileData, typeMDP, title, commonName, imageFiller, imageLogo, colorTitre, colorSubTitle);
			Edition.Print();
		}
	}
}

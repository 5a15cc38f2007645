/*
 * Turns a CFONB data file into a PDF byte array, an Excel byte array or a print job, each by
 * building an EditionFichierCFonb from the same twelve arguments and calling one output method on
 * it. GetServiceType is the lookup that object relies on: it scans the definition XML files of a
 * folder once, keeps each file's path with its TypeMDP, Rapport and Longueur values, and answers
 * later requests from that static cache. Edition and EditionExcel only forward to the private
 * builders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.Reporting.WinForms;
using PluginViewer;

namespace PluginViewer.CFONB
{
	public static class EditionCFonbHelper
	{
		/// <summary>
		/// Keyed by TypeMDP and shared by every caller for the life of the process; it stays null
		/// until the first GetServiceType call fills it.
		/// </summary>
		private static Dictionary<string, BkECServiceType> _services;

		public static BkECServiceType GetServiceType(string path, String typeMDP)
		{
			// The service table is built once from the first folder passed in; later calls with
			// another path reuse it. Not guarded against concurrent first calls.
			if (_services == null)
			{
				// Keys compare without case under the current culture, so a request for "pre"
				// finds a definition declaring "PRE".
				_services = new Dictionary<string, BkECServiceType>(StringComparer.CurrentCultureIgnoreCase);
				// Only .xml files directly in the folder are read, not those in subfolders.
				var xmlFiles = Directory.GetFiles(path, "*.xml");
				foreach (var xmlFile in xmlFiles)
				{
					using (var reader = new StreamReader(xmlFile, Encoding.UTF8))
					{
						var settings = new XmlReaderSettings();
						settings.IgnoreWhitespace = true;
						settings.IgnoreComments = true;
						var xmlReader = XmlReader.Create(reader, settings);
						// Files with no BkECFonbFichierDefinition element are passed over and
						// never enter the table.
						if (xmlReader.ReadToDescendant("BkECFonbFichierDefinition"))
						{
							var service = new BkECServiceType();
							// The full path is kept so the loader can later deserialise this same
							// file as the model.
							service.FileName = xmlFile;
							// Steps into the first child; each Skip moves to the next sibling, and
							// the loop stops at the first non-element node.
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
									// Kept as text; BkECFonbLoader turns it into the record length
									// with Int32.Parse.
									service.Longueur = xmlReader.ReadString();
								}
								xmlReader.Skip();
							}
							// Two definition files with the same TypeMDP, compared
							// case-insensitively, make Add throw and leave the table half filled.
							_services.Add(service.TypeMDP, service);
						}
					}
				}
			}
			BkECServiceType res = null;
			// An unknown type gives null rather than throwing.
			_services.TryGetValue(typeMDP, out res);

			return res;
		}

		/// <summary>
		/// All loading and parsing happens in the constructor, so a bad type or data file fails
		/// before any PDF is produced.
		/// </summary>
		private static Byte[] GetEditionPdf(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string imageBandeau, string imageFiller, string imageLogo, System.Drawing.Color Titre, System.Drawing.Color sousTitre, System.Drawing.Color fondBandeau)
		{
			var Edition = new EditionFichierCFonb(currentApplicationFolder, banque, service, fileData, typeMDP, title, imageBandeau, imageFiller, imageLogo, Titre, sousTitre, fondBandeau);
			return Edition.PrintToPdf();
		}

		private static Byte[] GetEditionExcel(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string imageBandeau, string imageFiller, string imageLogo, System.Drawing.Color Titre, System.Drawing.Color sousTitre, System.Drawing.Color fondBandeau)
		{
			// Built from the same file, type and colours as the PDF.
			var Edition = new EditionFichierCFonb(currentApplicationFolder, banque, service, fileData, typeMDP, title, imageBandeau, imageFiller, imageLogo, Titre, sousTitre, fondBandeau);
			return Edition.PrintToExcel();
		}

		public static Byte[] Edition(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string imageBandeau, string imageFiller, string imageLogo, System.Drawing.Color Titre, System.Drawing.Color sousTitre, System.Drawing.Color fondBandeau)
		{			
			return GetEditionPdf(currentApplicationFolder, banque, service, fileData, typeMDP, title, imageBandeau, imageFiller, imageLogo, Titre, sousTitre, fondBandeau);
		}

		public static Byte[] EditionExcel(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string imageBandeau, string imageFiller, string imageLogo, System.Drawing.Color Titre, System.Drawing.Color sousTitre, System.Drawing.Color fondBandeau)
		{
			return GetEditionExcel(currentApplicationFolder, banque, service, fileData, typeMDP, title, imageBandeau, imageFiller, imageLogo, Titre, sousTitre, fondBandeau);
		}

		/// <summary>
		/// Same construction as the byte-returning entry points, but the report goes to Print and
		/// nothing is returned.
		/// </summary>
		public static void Print(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string imageBandeau, string imageFiller, string imageLogo, System.Drawing.Color Titre, System.Drawing.Color sousTitre, System.Drawing.Color fondBandeau)
		{
			var Edition = new EditionFichierCFonb(currentApplicationFolder, banque, service, fileData, typeMDP, title, imageBandeau, imageFiller, imageLogo, Titre, sousTitre, fondBandeau);
			Edition.Print();
		}
	}
}

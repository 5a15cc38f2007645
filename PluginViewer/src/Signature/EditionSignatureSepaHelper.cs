/*
 * Entry points that render a signature file as PDF or Excel bytes or send it to Print. Each one
 * builds a fresh EditionFichierSignatureSepa from the same arguments. GetServiceType keeps a
 * lazily built cache of the service definitions found in the XML files of a folder, keyed
 * case-insensitively by their TypeMDP.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using PluginViewer.CFONB;

namespace PluginViewer.Signature
{
    /// <summary>
    /// Helper static en charge de gérer un cache en lecture seule des fichiers XML CFonb
    /// </summary>
    public static class EditionSignatureSepaHelper
    {
        /// <summary>
        /// Built on the first GetServiceType call and never rebuilt, so the path given on later
        /// calls is ignored.
        /// </summary>
        static Dictionary<string, BkECServiceType> _services = null;
        public static BkECServiceType GetServiceType(string path, string typeMDP)
        {
            if (_services == null)
            {
                // Keys compare case-insensitively under the current culture, so differently cased
                // TypeMDP values find the same definition.
                _services = new Dictionary<string, BkECServiceType>(StringComparer.CurrentCultureIgnoreCase);
                // Only *.xml files directly in the folder are scanned, not subfolders.
                string[] files = Directory.GetFiles(path, "*.xml");
                foreach (string f in files)
                {
                    using (StreamReader rd = new StreamReader(f, Encoding.UTF8))
                    {
                        XmlReaderSettings xrdSet = new XmlReaderSettings();
                        xrdSet.IgnoreWhitespace = true;
                        xrdSet.IgnoreComments = true;
                        XmlReader tr = XmlReader.Create(rd, xrdSet);
                        // Files without a BkECFonbFichierDefinition element are skipped.
                        if (tr.ReadToDescendant("BkECFonbFichierDefinition"))
                        {
                            BkECServiceType programInfo = new BkECServiceType();
                            programInfo.FileName = f;
                            // Moves onto the first child. The loop then reads consecutive child
                            // elements and stops at the first node that is not an element, such as
                            // the closing tag.
                            tr.Read();
                            while (tr.NodeType == XmlNodeType.Element)
                            {
                                if (tr.Name == "TypeMDP")
                                {
                                    programInfo.TypeMDP = tr.ReadString();
                                }
                                if (tr.Name == "Rapport")
                                {
                                    programInfo.Rapport = tr.ReadString();
                                }
                                if (tr.Name == "Longueur")
                                {
                                    programInfo.Longueur = tr.ReadString();
                                }
                                // After ReadString the reader sits on the element's end tag, and
                                // Skip moves past it; for any other element, Skip jumps over its
                                // whole subtree.
                                tr.Skip();
                            }
                            // A second file declaring the same TypeMDP makes Add throw
                            // ArgumentException. _services is already assigned by then, so later
                            // calls do not rescan the folder.
                            _services.Add(programInfo.TypeMDP, programInfo);
                        }
                    }
                }

            }
            BkECServiceType service = null;
            // An unknown typeMDP leaves service null, and null is what the caller receives.
            _services.TryGetValue(typeMDP, out service);
            return service;
        }

        /// <summary>
        /// Renders a new edition to PDF bytes.
        /// </summary>
        private static byte[] GetEditionPdf(string currentApplicationFolder, string banque,
            string service, string fileData, string typeMDP, string title, string commonName,
             string imageFiller, string imageLogo, System.Drawing.Color colorTitre,
            System.Drawing.Color colorSubTitle)
        {
            EditionFichierSignatureSepa edition = new EditionFichierSignatureSepa(currentApplicationFolder,
                 banque, service, fileData, typeMDP, title, commonName, imageFiller,
                 imageLogo, colorTitre, colorSubTitle);
            return edition.PrintToPdf();
        }

        private static byte[] GetEditionExcel(string currentApplicationFolder, string banque,
            string service, string fileData, string typeMDP, string title, string commonName,
             string imageFiller, string imageLogo, System.Drawing.Color colorTitre,
            System.Drawing.Color colorSubTitle)
        {
            // Built from the same file, type and colours as the PDF.
            EditionFichierSignatureSepa edition = new EditionFichierSignatureSepa(currentApplicationFolder,
                 banque, service, fileData, typeMDP, title, commonName, imageFiller,
                 imageLogo, colorTitre, colorSubTitle);
            return edition.PrintToExcel();
        }

        /// <summary>
        /// Public PDF entry point that forwards its arguments unchanged to GetEditionPdf.
        /// </summary>
        public static byte[] Edition(string currentApplicationFolder, string banque,
            string service, string fileData, string typeMDP, string title, string commonName, 
            string imageFiller, string imageLogo, System.Drawing.Color colorTitre,
            System.Drawing.Color colorSubTitle)
        {
            return GetEditionPdf(currentApplicationFolder, banque, service, fileData, typeMDP, title,
                commonName, imageFiller, imageLogo, colorTitre, colorSubTitle);
        }

        /// <summary>
        /// Excel counterpart of Edition, forwarding the same arguments to GetEditionExcel.
        /// </summary>
        public static byte[] EditionExcel(string currentApplicationFolder, string banque,
            string service, string fileData, string typeMDP, string title, string commonName,
             string imageFiller, string imageLogo, System.Drawing.Color colorTitre,
            System.Drawing.Color colorSubTitle)
        {
            return GetEditionExcel(currentApplicationFolder, banque, service, fileData, typeMDP, title,
                commonName, imageFiller, imageLogo, colorTitre, colorSubTitle);
        }

        /// <summary>
        /// Builds an edition and calls its Print method instead of returning bytes.
        /// </summary>
        public static void Print(string currentApplicationFolder, string banque,
            string service, string fileData, string typeMDP, string title, string commonName,
             string imageFiller, string imageLogo, System.Drawing.Color colorTitre,
            System.Drawing.Color colorSubTitle)
        {
            EditionFichierSignatureSepa edition = new EditionFichierSignatureSepa(currentApplicationFolder,
                 banque, service, fileData, typeMDP, title, commonName, imageFiller,
                 imageLogo, colorTitre, colorSubTitle);
            edition.Print();
        }
    }
}

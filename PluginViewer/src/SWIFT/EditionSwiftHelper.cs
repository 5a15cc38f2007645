/*
 * Mirrors the other text-file helper but for SWIFT data: each public method passes its twelve
 * arguments straight through, in order, to a new EditionFichierSwiftHelper. It hands back the
 * result of PrintToPdf or PrintToExcel, or calls Print when output goes to a printer. The class
 * holds no fields, so each call is independent of any earlier one and the methods need no
 * particular calling order.
 */
using Eai.Services.BankEbics.PluginViewer;
using System.Drawing;

namespace PluginViewer.SWIFT
{
    /// <summary>
    /// Public entry points for SWIFT reports: PDF, spreadsheet or direct printing.
    /// </summary>
    public static class EditionSwiftHelper
    {
        /// <summary>
        /// One instance per call; the object is not reused for the spreadsheet or print routes.
        /// </summary>
        private static byte[] GetEditionPdf(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string imageBandeau, string imageFiller, string imageLogo, Color Titre, Color sousTitre, Color fondBandeau)
        {
            EditionFichierSwiftHelper edition = new EditionFichierSwiftHelper(currentApplicationFolder, banque, service, fileData, typeMDP, title, imageBandeau, imageFiller, imageLogo, Titre, sousTitre, fondBandeau);
            return edition.PrintToPdf();
        }

        /// <summary>
        /// Built from the same file, type and colours as the PDF.
        /// </summary>
        private static byte[] GetEditionExcel(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string imageBandeau, string imageFiller, string imageLogo, Color Titre, Color sousTitre, Color fondBandeau)
        {
            EditionFichierSwiftHelper edition = new EditionFichierSwiftHelper(currentApplicationFolder, banque, service, fileData, typeMDP, title, imageBandeau, imageFiller, imageLogo, Titre, sousTitre, fondBandeau);
            return edition.PrintToExcel();
        }

        /// <summary>
        /// Public PDF route; it returns the bytes from GetEditionPdf as they are, with no argument
        /// checks here.
        /// </summary>
        public static byte[] Edition(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string imageBandeau, string imageFiller, string imageLogo, Color Titre, Color sousTitre, Color fondBandeau)
        {
            return GetEditionPdf(currentApplicationFolder, banque, service, fileData, typeMDP, title, imageBandeau, imageFiller, imageLogo, Titre, sousTitre, fondBandeau);
        }

        /// <summary>
        /// Same forwarding as Edition, but the bytes come from PrintToExcel through
        /// GetEditionExcel.
        /// </summary>
        public static byte[] EditionExcel(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string imageBandeau, string imageFiller, string imageLogo, Color Titre, Color sousTitre, Color fondBandeau)
        {
            return GetEditionExcel(currentApplicationFolder, banque, service, fileData, typeMDP, title, imageBandeau, imageFiller, imageLogo, Titre, sousTitre, fondBandeau);
        }

        /// <summary>
        /// Builds its own instance without a private helper and returns nothing, so a caller gets
        /// no bytes back from this route.
        /// </summary>
        public static void Print(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string imageBandeau, string imageFiller, string imageLogo, Color Titre, Color sousTitre, Color fondBandeau)
        {
            EditionFichierSwiftHelper edition = new EditionFichierSwiftHelper(currentApplicationFolder, banque, service, fileData, typeMDP, title, imageBandeau, imageFiller, imageLogo, Titre, sousTitre, fondBandeau);
            edition.Print();
        }
    }
}

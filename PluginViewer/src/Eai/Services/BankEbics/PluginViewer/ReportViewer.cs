/*
 * Routes viewer requests to the helper for the file's norm. LoadDocument and LoadDocumentSignature
 * return the bytes produced by the chosen helper, and Print hands the same inputs to a helper's
 * print routine. The norm is matched by name, ignoring case under the current culture. The colour
 * arguments arrive as object and are cast to System.Drawing.Color before each call, so they must
 * hold boxed Color values.
 */
using System;
using Eai.Services.BankEbics.ViewerFile;
using PluginViewer.CFONB;
using PluginViewer.SEPA;
using PluginViewer.DIVERS;
using PluginViewer.SWIFT;
using System.Drawing;

namespace Eai.Services.BankEbics.PluginViewer
{
    public class ReportViewer : Eai.Services.BankEbics.ViewerFile.InterfaceViewer
    {
        #region Constructor
        public ReportViewer()
        {
        }

        #endregion Constructor

        #region public methods
        /// <summary>
        /// Matches SEPA, CFONB, SWIFT and DIVERS. Any other norm, including null, takes the DIVERS
        /// helper, so an unknown name still produces a document. Returns whatever byte array the
        /// helper gives back.
        /// </summary>
        public byte[] LoadDocument(string currentApplicationFolder, string bankName, string nomService, string cheminFichier, string typeMDP, string title, string typeNorme, string imageBandeau, string imageFiller, string imageLogo, object Titre, object sousTitre, object fondBandeau)
        {
            byte[] bFile = null;

            if (string.Equals(typeNorme, "SEPA", StringComparison.CurrentCultureIgnoreCase))
            {
                // These are unboxing casts: a null or non-Color argument throws before the helper
                // runs.
                bFile = EditionFichierSepaHelper.Edition(currentApplicationFolder, bankName, nomService, cheminFichier, typeMDP, title, imageBandeau, imageFiller, imageLogo, (System.Drawing.Color)Titre, (System.Drawing.Color)sousTitre, (System.Drawing.Color)fondBandeau);
            }
            else
                if (string.Equals(typeNorme, "CFONB", StringComparison.CurrentCultureIgnoreCase))
                {
                    bFile = EditionCFonbHelper.Edition(currentApplicationFolder, bankName, nomService, cheminFichier, typeMDP, title, imageBandeau, imageFiller, imageLogo, (System.Drawing.Color)Titre, (System.Drawing.Color)sousTitre, (System.Drawing.Color)fondBandeau);
                }
                else
                    if (string.Equals(typeNorme, "SWIFT", StringComparison.CurrentCultureIgnoreCase))
                    {
                        bFile = EditionSwiftHelper.Edition(currentApplicationFolder, bankName, nomService, cheminFichier, typeMDP, title, imageBandeau, imageFiller, imageLogo, (System.Drawing.Color)Titre, (System.Drawing.Color)sousTitre, (System.Drawing.Color)fondBandeau);
                    }
                    else  if (string.Equals(typeNorme, "DIVERS", StringComparison.CurrentCultureIgnoreCase))
                    {
                        bFile = EditionDiversHelper.Edition(currentApplicationFolder, bankName, nomService, cheminFichier, typeMDP, title, imageBandeau, imageFiller, imageLogo, (System.Drawing.Color)Titre, (System.Drawing.Color)sousTitre, (System.Drawing.Color)fondBandeau);
                    }
                    else
                    {
                        // Fallback for unknown norms, making the same call as the DIVERS branch.
                        bFile = EditionDiversHelper.Edition(currentApplicationFolder, bankName, nomService, cheminFichier, typeMDP, title, imageBandeau, imageFiller, imageLogo, (System.Drawing.Color)Titre, (System.Drawing.Color)sousTitre, (System.Drawing.Color)fondBandeau);
                    }

            return bFile;
        }

        /// <summary>
        /// Takes commonName instead of a banner image, and only two colours. There is no SWIFT
        /// branch here, so SWIFT files, like any unknown norm, go to the DIVERS signature helper.
        /// </summary>
        public byte[] LoadDocumentSignature(string currentApplicationFolder, string bankName, string nomService, string cheminFichier, string typeMDP, string title, string typeNorme, string commonName, string imageFiller, string imageLogo, object Titre, object sousTitre)
        {
            byte[] bFile = null;

            if (string.Equals(typeNorme, "SEPA", StringComparison.CurrentCultureIgnoreCase))
            {
                bFile = global::PluginViewer.Signature.EditionSignatureSepaHelper.Edition(currentApplicationFolder, bankName, nomService, cheminFichier, typeMDP, title, commonName, imageFiller, imageLogo, (System.Drawing.Color)Titre, (System.Drawing.Color)sousTitre);
            }
            else
                if (string.Equals(typeNorme, "CFONB", StringComparison.CurrentCultureIgnoreCase))
                {
                    bFile = global::PluginViewer.Signature.EditionSignatureCFonbHelper.Edition(currentApplicationFolder, bankName, nomService, cheminFichier, typeMDP, title, commonName, imageFiller, imageLogo, (System.Drawing.Color)Titre, (System.Drawing.Color)sousTitre);
                }
                else if (string.Equals(typeNorme, "DIVERS", StringComparison.CurrentCultureIgnoreCase))
                {
                    bFile = global::PluginViewer.Signature.EditionSignatureDiversHelper.Edition(currentApplicationFolder, bankName, nomService, cheminFichier, typeMDP, title, commonName, imageFiller, imageLogo, (System.Drawing.Color)Titre, (System.Drawing.Color)sousTitre);
                }
                else
                {
                    // Fallback for every other norm, making the same call as the DIVERS branch.
                    bFile = global::PluginViewer.Signature.EditionSignatureDiversHelper.Edition(currentApplicationFolder, bankName, nomService, cheminFichier, typeMDP, title, commonName, imageFiller, imageLogo, (System.Drawing.Color)Titre, (System.Drawing.Color)sousTitre);
                }

            return bFile;
        }

        /// <summary>
        /// Handles only SEPA, CFONB and SWIFT. For DIVERS or any other norm nothing is printed and
        /// no error is raised.
        /// </summary>
        public void Print(string currentApplicationFolder, string bankName, string nomService, string cheminFichier, string typeMDP, string title, string typeNorme, string imageBandeau, string imageFiller, string imageLogo, object Titre, object sousTitre, object fondBandeau)
        {
            if (string.Equals(typeNorme, "SEPA", StringComparison.CurrentCultureIgnoreCase))
            {
                EditionFichierSepaHelper.Print(currentApplicationFolder, bankName, nomService, cheminFichier, typeMDP, title, imageBandeau, imageFiller, imageLogo, (System.Drawing.Color)Titre, (System.Drawing.Color)sousTitre, (System.Drawing.Color)fondBandeau);
            }
            else
                if (string.Equals(typeNorme, "CFONB", StringComparison.CurrentCultureIgnoreCase))
                {
                    EditionCFonbHelper.Print(currentApplicationFolder, bankName, nomService, cheminFichier, typeMDP, title, imageBandeau, imageFiller, imageLogo, (System.Drawing.Color)Titre, (System.Drawing.Color)sousTitre, (System.Drawing.Color)fondBandeau);
                }
                else if (string.Equals(typeNorme, "SWIFT", StringComparison.CurrentCultureIgnoreCase))
                {
                    EditionSwiftHelper.Print(currentApplicationFolder, bankName, nomService, cheminFichier, typeMDP, title, imageBandeau, imageFiller, imageLogo, (System.Drawing.Color)Titre, (System.Drawing.Color)sousTitre, (System.Drawing.Color)fondBandeau);
                }
        }

        #endregion public methods
    }
}

/*
 * Exposes DADSU file splitting to the Eai plugin loader while holding no state of its own. Eclater
 * passes the reader straight to WelviRixDADSUHelper and returns its string result. The factory
 * methods give out DADSU-specific streams typed as plain StreamReader and StreamWriter.
 */
using System.IO;
using Eai.Shell.Plugins;
using AlteTra.CalculsDADSU.WelviRix;
using AlteTra.CalculsDADSU.Tools;

namespace AlteTra.EclatementDADSU
{
    public class DADSUPlugIn : EaiPluginsExtension, IDADSUPlugIn
    {
        #region Constructeur

        /// <summary>Initialisation du plugin</summary>
        public DADSUPlugIn(EaiPluginsLoader loader)
            : base(loader)
        {
            // Rien à faire
        }

        #endregion

        #region Méthodes publiques

        /// <summary>Eclater le fichier transmis en paramètre</summary>
        public string Eclater(StreamReader reader)
        {
            return WelviRixDADSUHelper.Eclater(reader);
        }

        /// <summary>Instancie le DADSUStreamReader</summary>
        public StreamReader CreateReader(string fileName)
        {
            // Each call opens a new reader, so the caller owns it and must dispose it.
            return new DADSUStreamReader(fileName);
        }

        /// <summary>Instancie le DADSUStreamWriter</summary>
        public StreamWriter CreateWriter(string fileName)
        {
            // Each call opens a new writer, so the caller must dispose it to release the file.
            return new DADSUStreamWriter(fileName);
        }

        #endregion
    }
}

/*
 * Collects Document instances deserialized from XML files. Each successful LoadFile appends one,
 * and SepaFile returns the accumulated list itself.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using PluginViewer.SEPA.Xsd.pain00100102;

namespace PluginViewer.SEPA
{
    public class BkESepaFichierGenerique
    {
        private List<Document> _sepaFile;

        public BkESepaFichierGenerique()
        {
            _sepaFile = new List<Document>();
        }
        public List<Document> SepaFile
        {
            get
            {
                return _sepaFile;
            }
        }

        public void LoadFile(string fileName)
        {
            try
            {
                Document fichier;
                // ReadWrite sharing lets the file open even while another process has it open for
                // writing.
                using (System.IO.FileStream streamReader = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    // DTDs are rejected and no external resources are resolved while reading.
                    using (System.Xml.XmlReader xmlReader = new XmlTextReader(streamReader) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })
                    {
                        System.Xml.Serialization.XmlSerializer mySerializer = new System.Xml.Serialization.XmlSerializer(typeof(Document), "");
                        fichier = (Document)mySerializer.Deserialize(xmlReader);
                    }
                }
                // Reached only when deserialization succeeds. Any exception, from opening the file
                // through deserializing it, is caught here and leaves the list unchanged with no
                // signal to the caller.
                _sepaFile.Add(fichier);
            }
            catch (Exception)
            {

            }
        }
    }
}

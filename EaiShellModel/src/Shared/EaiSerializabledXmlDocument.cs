namespace Eai.Shell.Model.Shared {
    using System;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// XmlDocument class can't be serializable, so i create one.
    /// </summary>
    [System.Serializable]
    public class EaiSerializabledXmlDocument {

        private XmlDocument _document;

        /// <summary>
        /// Keeps the reference passed in without copying it, so later edits to doc show through
        /// Document. A null doc is accepted.
        /// </summary>
        public EaiSerializabledXmlDocument(XmlDocument doc) {
            this._document = doc;
        }

        /// <summary>
        /// Gets the wrapped document.
        /// </summary>
        public XmlDocument Document {
            get {
                return this._document;
            }
        }
    }
}

namespace AlteTra.CalculsDADSU.Cahier
{
    using System;
    using System.Xml;

    /// <summary>
    /// </summary>
    [Serializable()]
    public class S47_G60_05_003_006 : SxxDonneeAdresseVoie
    {
        /// <summary>
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="element"></param>
        public S47_G60_05_003_006(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }
}

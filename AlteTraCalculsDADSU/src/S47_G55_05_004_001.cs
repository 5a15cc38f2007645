namespace AlteTra.CalculsDADSU.Cahier
{
    using System;
    using System.Xml;

    /// <summary>
    /// </summary>
    [Serializable()]
    public class S47_G55_05_004_001 : SxxDonnee
    {
        /// <summary>
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="element"></param>
        public S47_G55_05_004_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }
}

namespace AlteTra.CalculsDADSU.Cahier
{
    using System;
    using System.Xml;

    /// <summary>
    /// </summary>
    [Serializable()]
    public class S47_G60_05_003_009 : SxxDonneeAdresseServiceDistribution
    {
        /// <summary>
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="element"></param>
        public S47_G60_05_003_009(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }
}

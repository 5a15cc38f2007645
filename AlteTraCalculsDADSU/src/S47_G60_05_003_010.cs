using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// </summary>
    [Serializable()]
    public class S47_G60_05_003_010 : SxxDonneeAdresseCodePostal
    {
        /// <summary>
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="element"></param>
        public S47_G60_05_003_010(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }
}

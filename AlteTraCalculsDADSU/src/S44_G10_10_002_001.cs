using System;
using System.Xml;

using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

using AlteTra.CalculsDADSU.Cahier;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S44_G10_10_002_001 : SxxDonnee
    {
        #region Constructeurs

        /// <summary>
        /// Only forwards the parent group and XML element to the SxxDonnee constructor.
        /// </summary>
        public S44_G10_10_002_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion
    }
}

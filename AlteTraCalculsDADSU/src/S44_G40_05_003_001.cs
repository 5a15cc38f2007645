using System;
using System.Xml;

using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

using AlteTra.CalculsDADSU.Cahier;
using AlteTra.CalculsDADSU.Fiches;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S44_G40_05_003_001 : SxxDonnee
    {
        #region Constructeurs

        /// <summary>
        /// Forwards the parent group and XML element unchanged to the SxxDonnee constructor.
        /// </summary>
        public S44_G40_05_003_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion
    }
}

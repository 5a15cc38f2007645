/*
 * Field type for S44.G03.05.002, built from its parent group and XML element, with every behaviour
 * inherited from SxxDonnee.
 */
using System;
using System.Xml;

using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

using AlteTra.CalculsDADSU.Cahier;
using AlteTra.CalculsDADSU.Fiches;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Needed on this class itself, since the serializable attribute is not inherited from the base
    /// type.
    /// </summary>
    [Serializable()]
    public class S44_G03_05_002 : SxxDonnee
    {
        #region Constructeurs

        /// <summary>
        /// Field S44.G03.05.002; carries no controls of its own.
        /// </summary>
        public S44_G03_05_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion
    }
}

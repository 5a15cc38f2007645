/*
 * Defines data item S40.G28.15.002, built from its parent group and XML element, with no controls
 * or conditions beyond those SxxDonnee provides.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    #region Donnees
    /// <summary>
    ///  TSxx=Donnees
    /// </summary>
    [Serializable]
    public class S40_G28_15_002 : SxxDonnee
    {
        #region Méthodes d'instance
        
        public S40_G28_15_002(SxxGroupe parent, XmlElement element) : base(parent, element) { }

        #endregion Méthodes d'instance
    }
    #endregion
}

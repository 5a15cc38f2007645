/*
 * Declares the rubric S44.G03.00.001 as a plain data item built from its XML element, adding no
 * control or override of its own.
 */
using System;
using System.Xml;

using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

using AlteTra.CalculsDADSU.Cahier;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S44_G03_00_001 : SxxDonnee
    {
        #region Constructeurs

        public S44_G03_00_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion
    }
}

/*
 * Declares this field as a data item built from its parent group and XML element, with no controls
 * and no conditional presence or obligation rule of its own.
 */
using System;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S65_G43_10_002_002 : SxxDonnee
    {
        public S65_G43_10_002_002(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element)
        {
        }
    }
}

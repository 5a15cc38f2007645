/*
 * Declares this field as a data item with no controls and no conditional presence or obligation
 * rule of its own.
 */
using System;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S65_G47_00_002_001 : SxxDonnee
    {
        public S65_G47_00_002_001(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element)
        {
        }
    }
}

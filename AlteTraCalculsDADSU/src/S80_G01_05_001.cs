/*
 * Declares S80_G01_05_001 as a plain data item with no controls or conditional rules; the
 * constructor only calls the base.
 */
using System;
using System.Xml;

using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S80_G01_05_001 : SxxDonnee
    {
        public S80_G01_05_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }
}

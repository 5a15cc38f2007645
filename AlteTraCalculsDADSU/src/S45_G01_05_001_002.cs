/*
 * Serializable data item; its constructor only passes parent group and XML element to the base.
 */
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S45_G01_05_001_002 : SxxDonnee
    {
        public S45_G01_05_001_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }
}

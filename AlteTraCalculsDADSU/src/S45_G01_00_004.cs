/*
 * Serializable data item whose constructor just forwards parent group and XML element to base.
 */
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S45_G01_00_004 : SxxDonnee
    {
        public S45_G01_00_004(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }
}

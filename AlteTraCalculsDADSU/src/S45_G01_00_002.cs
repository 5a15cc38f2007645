/*
 * Serializable data item whose constructor just forwards parent group and XML element to base.
 */
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S45_G01_00_002 : SxxDonnee
    {
        public S45_G01_00_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }
}

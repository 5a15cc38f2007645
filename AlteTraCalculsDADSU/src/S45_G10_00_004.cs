/*
 * Data item built from its parent group and XML element, registering no controls.
 */
using System;

namespace AlteTra.CalculsDADSU.Cahier
{
    [System.Serializable]
    public class S45_G10_00_004 : SxxDonnee
    {
        public S45_G10_00_004(CalculsDADSU.Cahier.SxxGroupe parent, System.Xml.XmlElement element) : base(parent, element)
        {
        }
    }
}

/*
 * Declares a data item that only inherits SxxDonnee behaviour and adds no controls or conditional
 * rules.
 */
using System;
using AlteTra.CalculsDADSU.Donnees;
using System.Xml;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S48_G55_00_010 : SxxDonnee
    {
        public S48_G55_00_010(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }
}

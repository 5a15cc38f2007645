/*
 * Data rubrique that adds no specific control, so only the generic SxxDonnee checks apply.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S85_G91_00_004 : SxxDonnee
    {
        public S85_G91_00_004(SxxGroupe parent, XmlElement element) : base(parent, element) { }
    }
}

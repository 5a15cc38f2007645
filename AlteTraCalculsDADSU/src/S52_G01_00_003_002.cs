/*
 * Data rubrique with no specific control; its value goes through the generic SxxDonnee checks
 * only.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S52_G01_00_003_002 : SxxDonnee
    {
        public S52_G01_00_003_002(SxxGroupe parent, XmlElement element) : base(parent, element) { }
    }
}

/*
 * Declares the rubric S65.G30.40.003 as a plain data item built from its XML element.
 */
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier {
    [Serializable]
    public class S65_G30_40_003 : SxxDonnee {
        public S65_G30_40_003(SxxGroupe parent, XmlElement element)
            : base(parent, element) { }
    }
}

/*
 * Wraps an XML element as a data item and registers one CSL control. That control sets only its
 * type, severity and index, and inherits its checking from SxxControleNir.
 */
using System;

namespace AlteTra.CalculsDADSU.Cahier
{
    [System.Serializable]
    public class S45_G10_00_003 : SxxDonnee
    {
        public S45_G10_00_003(CalculsDADSU.Cahier.SxxGroupe parent, System.Xml.XmlElement element) : base(parent, element)
        {
            this.Controles.Add(new CSL11(this));
        }

        [System.Serializable]
        class CSL11 : SxxControleNir
        {
            internal CSL11(SxxDonnee rubrique) : base(rubrique)
            { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CSL; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 1; } }
        }
    }
}

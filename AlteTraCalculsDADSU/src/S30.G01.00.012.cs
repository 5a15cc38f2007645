/*
 * Defines data item S30.G01.00.012 with no controls or overrides of its own; all behaviour comes
 * from SxxDonnee.
 */
using System;

using System.Xml;

using AlteTra.Outils;

namespace AlteTra.CalculsDADSU.Cahier
{
    [System.SerializableAttribute()]
    public class S30_G01_00_012 : SxxDonnee
    {
        #region Constructeur

        public S30_G01_00_012(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element)
        {
        }

        #endregion
    }
}

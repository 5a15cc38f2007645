using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Data item for field S40.G10.10.011.001. It registers no controls.
    /// </summary>
    [Serializable]
    public class S40_G10_10_011_001 : SxxDonnee
    {
        public S40_G10_10_011_001(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
        }
    }
}

using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Data item for field S40.G10.10.005.001. It has no controls of its own; its pairing is
    /// checked from S40.G10.10.005.002.
    /// </summary>
    [Serializable]
    public class S40_G10_10_005_001 : SxxDonnee
    {
        public S40_G10_10_005_001(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
        }
    }
}

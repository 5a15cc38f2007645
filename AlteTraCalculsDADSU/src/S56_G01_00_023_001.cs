using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Rubrique with no specific control; only base SxxDonnee behaviour applies.
    /// </summary>
    [Serializable]
    public class S56_G01_00_023_001 : SxxDonnee
    {
        public S56_G01_00_023_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }
}

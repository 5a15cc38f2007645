using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Rubrique with no specific control; only base SxxDonnee behaviour applies.
    /// </summary>
    [Serializable]
    public class S56_G01_00_011 : SxxDonnee
    {
        public S56_G01_00_011(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }
}

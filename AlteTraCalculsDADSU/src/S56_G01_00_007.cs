using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Its value decides whether S56.G01.00.008 is mandatory or forbidden.
    /// </summary>
    [Serializable]
    public class S56_G01_00_007 : SxxDonnee
    {
        public S56_G01_00_007(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }
}

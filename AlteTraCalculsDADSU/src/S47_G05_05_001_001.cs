/*
 * Data-item definition adding nothing to SxxDonnee.
 */
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    [System.Serializable]
    public class S47_G05_05_001_001 : SxxDonnee
    {
        public S47_G05_05_001_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }
}

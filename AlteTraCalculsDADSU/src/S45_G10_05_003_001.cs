/*
 * Data item over an XML element; S45_G10_05_003_002 reads its date as the lower bound.
 */
using AlteTra.CalculsDADSU.Donnees;
namespace AlteTra.CalculsDADSU.Cahier
{
    [System.Serializable]
    public class S45_G10_05_003_001 : SxxDonnee
    {
        public S45_G10_05_003_001(CalculsDADSU.Cahier.SxxGroupe parent, System.Xml.XmlElement element) : base(parent, element)
        {
        }
    }
}

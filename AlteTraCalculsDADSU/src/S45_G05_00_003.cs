/*
 * Data item built from an XML element, whose constructor only forwards its parent and element to
 * the base.
 */
namespace AlteTra.CalculsDADSU.Cahier
{
    [System.Serializable]
    public class S45_G05_00_003 : SxxDonnee
    {
        public S45_G05_00_003(CalculsDADSU.Cahier.SxxGroupe parent, System.Xml.XmlElement element) : base(parent, element)
        {
        }
    }
}

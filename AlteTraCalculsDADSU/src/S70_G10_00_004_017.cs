using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
  [Serializable]
  public class S70_G10_00_004_017 : SxxDonneeAdresseCodeDistributionEtranger
  {
    public S70_G10_00_004_017(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    {
    }
  }
}

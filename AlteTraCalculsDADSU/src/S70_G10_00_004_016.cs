using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
  /// <summary>
  /// Foreign distribution code field, with its rules in the base class.
  /// </summary>
  [Serializable]
  public class S70_G10_00_004_016 : SxxDonneeAdresseCodeDistributionEtranger
  {
    public S70_G10_00_004_016(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    {
    }
  }
}

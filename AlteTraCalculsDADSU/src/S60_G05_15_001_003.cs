using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
  /// <summary>
  /// Field with no control attached, so any value is accepted.
  /// </summary>
  [Serializable]
  public class S60_G05_15_001_003 : SxxDonnee
  {
    public S60_G05_15_001_003(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    {
      // pas de controle sur cette rubrique
    }
  }
}

using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
  /// <summary>
  /// Field with no control attached, so any value is accepted.
  /// </summary>
  [Serializable]
  public class S60_G05_42_002_001 : SxxDonnee
  {
    public S60_G05_42_002_001(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    {
      // pas de controle sur cette rubrique
    }
  }
}

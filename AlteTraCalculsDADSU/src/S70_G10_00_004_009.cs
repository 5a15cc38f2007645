using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Fiches;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
  /// <summary>
  /// Beneficiary address field whose rules come wholly from the base class.
  /// </summary>
  [Serializable]
  public class S70_G10_00_004_009 : SxxDonneeAdresseServiceDistribution
  {
    public S70_G10_00_004_009(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    {
    }
  }
}

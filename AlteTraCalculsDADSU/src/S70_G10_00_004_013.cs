using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Fiches;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
  /// <summary>
  /// Beneficiary country code whose rules come from the base class.
  /// </summary>
  [Serializable]
  public class S70_G10_00_004_013 : SxxDonneeAdresseCodePays
  {
    public S70_G10_00_004_013(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    {
    }
  }
}

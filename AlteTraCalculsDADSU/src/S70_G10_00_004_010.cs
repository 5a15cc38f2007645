using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Fiches;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
  /// <summary>
  /// Beneficiary postcode whose rules come wholly from the base class.
  /// </summary>
  [Serializable]
  public class S70_G10_00_004_010 : SxxDonneeAdresseCodePostal
  {
    public S70_G10_00_004_010(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    {
    }
  }
}

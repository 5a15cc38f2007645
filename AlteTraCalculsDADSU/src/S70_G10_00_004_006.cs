using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Fiches;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
  /// <summary>
  /// Beneficiary street field whose rules come from the base class.
  /// </summary>
  [Serializable]
  public class S70_G10_00_004_006 : SxxDonneeAdresseVoie
  {
    public S70_G10_00_004_006(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    {
    }
  }
}

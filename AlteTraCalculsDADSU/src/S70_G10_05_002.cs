/*
 * Declares S70.G10.05.002 as a plain SxxDonnee. The constructor only forwards parent and element
 * and adds no controls.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Fiches;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
  [Serializable]
  public class S70_G10_05_002 : SxxDonnee
  {
    public S70_G10_05_002(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    {
    }
  }
}

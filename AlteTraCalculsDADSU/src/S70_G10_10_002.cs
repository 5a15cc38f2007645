/*
 * Declares S70.G10.10.002 as a plain SxxDonnee with no controls or overrides.
 */
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
  [Serializable]
  public class S70_G10_10_002 : SxxDonnee
  {
    public S70_G10_10_002(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    {
    }
  }
}

/*
 * Declares the group S70.G10.00. Its only behaviour is that creating its fiche registers the group
 * through AddBeneficiairesHonoraires.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Fiches;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
  [Serializable]
  public class S70_G10_00 : SxxGroupe
  {
    public S70_G10_00(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    { }

    internal override void CreationFiche(DADSUBase dadsu, RubriqueGroupe groupe)
    {
      dadsu.AddBeneficiairesHonoraires(groupe);
    }
  }
}

using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Fiches;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
  [Serializable]
  public class S70_G10_00_002_001 : SxxDonneeIdentiteNom
  {
    public S70_G10_00_002_001(SxxGroupe parent, XmlElement element)
      : base(parent, element, true, true)
    { }

    public override void OnValeurChanged(RubriqueDonnee rubrique, string oldValeur, string newValeur)
    {
      RubriqueGroupe groupeSalarie = rubrique.FindAncetre("S70.G10.00");
      if (groupeSalarie != null)
        groupeSalarie.MemoriseValeur(rubrique.Numero, rubrique.Valeur);
    }

    /// <summary>
    /// Obligation depends only on the beneficiary found for rubrique; message, filters, action and
    /// pourEclatement are ignored.
    /// </summary>
    protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique,
                                                          MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees,
                                                          SxxBase.Action action, bool pourEclatement)
    {
      FBeneficiaireHonoraires beneficiaireHonoraires = rubrique.Dadsu.FindBeneficiaireHonoraires(rubrique);
      return beneficiaireHonoraires.EstPersonnePhysique();
    }
  }
}

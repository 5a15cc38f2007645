using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Fiches;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
  [Serializable]
  public class S70_G10_00_002_002 : SxxDonneeIdentitePrenom
  {
    public S70_G10_00_002_002(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    {
      Controles.Add(new CCH12(this));
    }

    /// <summary>
    /// Stores the current rubrique.Valeur under rubrique.Numero; oldValeur and newValeur are not
    /// used. Nothing is stored without an S70.G10.00 ancestor.
    /// </summary>
    public override void OnValeurChanged(RubriqueDonnee rubrique, string oldValeur, string newValeur)
    {
      RubriqueGroupe groupeSalarie = rubrique.FindAncetre("S70.G10.00");
      if (groupeSalarie != null)
        groupeSalarie.MemoriseValeur(rubrique.Numero, rubrique.Valeur);
    }

    protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique,
                                                          MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees,
                                                          SxxBase.Action action, bool pourEclatement)
    {
      FBeneficiaireHonoraires beneficiaireHonoraires = rubrique.Dadsu.FindBeneficiaireHonoraires(rubrique);
      return beneficiaireHonoraires.EstPersonnePhysique();
    }

    #region CCH-12
    [Serializable]
    class CCH12 : SxxControleDonnee
    {
      // CCH-12 : Si le bénéficiaire n'est ni une personne morale ni une personne physique, le rejet est levé

      internal CCH12(SxxDonnee rubrique) : base(rubrique) { }

      internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
      internal override int Gravite { get { return 1; } }
      protected override int Indice { get { return 2; } }

      protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
        RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
      {
        // valeur is never read, so the result is the same for any value, including an empty one. A
        // missing beneficiary passes.
        FBeneficiaireHonoraires beneficiaireHonoraires = rubrique.Dadsu.FindBeneficiaireHonoraires(rubrique);
        if (beneficiaireHonoraires != null && !beneficiaireHonoraires.EstPersonneMorale() && !beneficiaireHonoraires.EstPersonnePhysique())
        {
          rubriqueErreur = CreateRubriqueErreur(rubrique);
          return false;
        }
        return true;
      }
    }
    #endregion

  }
}

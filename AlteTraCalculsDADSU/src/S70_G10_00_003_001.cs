using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Fiches;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
  [Serializable]
  public class S70_G10_00_003_001 : SxxDonnee
  {
    public S70_G10_00_003_001(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    {
      Controles.Add(new CSL12(this));
    }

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
      // Uses EstPersonneMorale where the name and first-name items use EstPersonnePhysique.
      FBeneficiaireHonoraires beneficiaireHonoraires = rubrique.Dadsu.FindBeneficiaireHonoraires(rubrique);
      return beneficiaireHonoraires.EstPersonneMorale();
    }

    #region CSL-12
    [Serializable]
    class CSL12 : SxxControleSiren
    {
      internal CSL12(SxxDonnee rubrique) : base(rubrique) { }

      internal override ControleGenerique TypeControle { get { return ControleGenerique.CSL; } }
      internal override int Gravite { get { return 1; } }
      protected override int Indice { get { return 2; } }

    }
    #endregion

  }
}

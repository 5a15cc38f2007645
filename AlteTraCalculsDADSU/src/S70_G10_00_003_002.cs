/*
 * Defines S70.G10.00.003.002. The item copies its value onto its S70.G10.00 ancestor, is required
 * when the linked beneficiary reports EstPersonneMorale, and carries control CCH11 built on
 * SxxControleNic. The control's logic lives in that base class; this subclass only sets type,
 * severity, index and the number of the companion item.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Fiches;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
  [Serializable]
  public class S70_G10_00_003_002 : SxxDonnee
  {
    public S70_G10_00_003_002(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    {
      Controles.Add(new CCH11(this));
    }

    /// <summary>
    /// Nothing is stored when no S70.G10.00 ancestor is found.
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
      return beneficiaireHonoraires.EstPersonneMorale();
    }

    #region CCH-11
    [Serializable]
    class CCH11 : SxxControleNic
    {
      internal CCH11(SxxDonnee rubrique) : base(rubrique) { }

      internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
      internal override int Gravite { get { return 1; } }
      protected override int Indice { get { return 1; } }
      /// <summary>
      /// Keep this in step with the number handled by S70_G10_00_003_001, since the base control
      /// receives it as the companion item's number.
      /// </summary>
      protected override string NumeroRubriqueSiren { get { return "S70.G10.00.003.001"; } }
    }
    #endregion

  }
}

using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Fiches;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
  [Serializable]
  public class S60_G05_15_001_002 : SxxDonnee
  {
    public S60_G05_15_001_002(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    {
      Controles.Add(new CCH11(this));
    }

    // CCH-11
    [Serializable]
    class CCH11 : SxxControleDonnee
    {
      // CCH-11 : Si le motif de la période d'inactivité est "507", la valeur doit être "02"

      internal CCH11(SxxDonnee rubrique) : base(rubrique) { }

      internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
      internal override int Gravite { get { return 1; } }
      protected override int Indice { get { return 1; } }

      protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
        RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
      {
        // "02" passes without any lookup. Every other value, including null or empty, triggers the
        // period lookup.
        if (valeur != "02")
        {
          FSalariePeriodeInactivite periodeInactivite = rubrique.Dadsu.FindSalariePeriodeInactivite(rubrique);
          // A missing period, or any reason other than "507", lets the value pass. For example,
          // "01" with reason "507" fails, while "01" with reason "501" passes.
          if (periodeInactivite != null && periodeInactivite.Motif == "507")
          {
            rubriqueErreur = CreateRubriqueErreur(rubrique);
            return false;
          }
        }
        return true;
      }
    }
  }
}

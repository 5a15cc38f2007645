using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Fiches;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
  [Serializable]
  public class S60_G05_00_004 : SxxDonnee
  {
    public S60_G05_00_004(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    {
      Controles.Add(new CCH13(this));
    }

    /// <summary>
    /// Only rubrique is used; message, rubriquesFiltrees, action and pourEclatement are ignored. A
    /// null period returns true, so an item with no matching inactivity period is expected and
    /// required.
    /// </summary>
    private bool _estDansMessageEtObligatoire(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
    {
      FSalariePeriodeInactivite periodeInactivite = rubrique.Dadsu.FindSalariePeriodeInactivite(rubrique);
      if (periodeInactivite == null || periodeInactivite.EstAnterieurPremiereActivite())
        return true;
      return false;
    }

    protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique,
                                                          MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees,
                                                          SxxBase.Action action, bool pourEclatement)
    {
      return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
    }

    protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique,
                                                          MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees,
                                                          SxxBase.Action action, bool pourEclatement)
    {
      return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
    }

    // CCH-13
    [Serializable]
    class CCH13 : SxxControleDonnee
    {
      // CCH-13 : Si en S43.G05.05.001.001, la valeur est "01" ou "02", alors la rubrique doit être à blanc, sinon le rejet
      // est levé (anomalie bloquante). 

      internal CCH13(SxxDonnee rubrique) : base(rubrique) { }

      internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
      internal override int Gravite { get { return 1; } }
      protected override int Indice { get { return 3; } }

      protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
        RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
      {
        // A null or empty value passes at once, so the cross-check only runs when the item is
        // filled in.
        if (!string.IsNullOrEmpty(valeur))
        {
          // If there is no S30.G01.00 ancestor, the check is skipped and the value passes.
          RubriqueGroupe salarieGroupe = rubrique.FindAncetre("S30.G01.00");
          if (salarieGroupe != null)
          {
            // Either listed code is enough. For example, a filled item fails when one descendant
            // S43.G05.05 group holds "02".
            bool estPeriodeCarence = salarieGroupe.ExistsGroupeDescendantContenantValeurs("S43.G05.05",
              "S43.G05.05.001.001", new[] { "01", "02" }, message, null, action);
            if (estPeriodeCarence)
            {
              // rubriqueErreur is assigned only on failure. On success it keeps whatever the
              // caller passed in.
              rubriqueErreur = CreateRubriqueErreur(rubrique);
              return false;
            }
          }
        }
        return true;
      }
    }
  }
}

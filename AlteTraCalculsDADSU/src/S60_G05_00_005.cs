using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
  [Serializable]
  public class S60_G05_00_005 : SxxDonnee
  {
    public S60_G05_00_005(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    {
      Controles.Add(new CCH12(this));
    }

    private bool _estDansMessageEtObligatoire(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
    {
      // For any other message type the helper returns false, so the item is neither expected nor
      // required there.
      if (message == MessageDADSU_Cahier.AttestationEmployeur)
      {
        RubriqueGroupe salarie = rubrique.FindAncetre("S30.G01.00");
        if (salarie != null)
        {
          // The "02" test runs first and the "03" test only if it fails; either match alone
          // returns true. These lookups pass rubriquesFiltrees on, unlike the control below.
          if (salarie.ExistsGroupeDescendantContenantValeur("S40.G01.00", "S40.G10.00.008.002", "02", message, rubriquesFiltrees, action))
          {
            return true;
          }
          else
          {
            if (salarie.ExistsGroupeDescendantContenantValeur("S40.G01.00", "S40.G10.05.012.001", "03", message, rubriquesFiltrees, action))
              return true;
          }
        }
      }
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

    // CCH-12
    [Serializable]
    class CCH12 : SxxControleDonnee
    {
      // CCH-12 : Si la valeur n'est pas identique en S40.G10.05.012.005, le rejet est levé

      internal CCH12(SxxDonnee rubrique) : base(rubrique) { }

      internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
      internal override int Gravite { get { return 1; } }
      protected override int Indice { get { return 2; } }

      protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
        RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
      {
        // Empty values pass, so the comparison only runs for a filled item.
        if (!string.IsNullOrEmpty(valeur))
        {
          RubriqueGroupe salarie = rubrique.FindAncetre("S30.G01.00");
          // Without an S30.G01.00 ancestor, the value passes unchecked.
          if (salarie != null)
          {
            // The item's own value is the searched value. For example, "07" passes only if some
            // S40.G01.00 group holds "07" in S40.G10.05.012.005.
            if (!salarie.ExistsGroupeDescendantContenantValeur("S40.G01.00", "S40.G10.05.012.005", valeur, message, null, action))
            {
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

using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Fiches;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
  [Serializable]
  public class S60_G05_15_003_001 : SxxDonnee
  {
    public S60_G05_15_003_001(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    {
    }

    private bool _estObligatoire(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
    {
      // Only rubrique is used. A missing period, or any other reason code, makes the item
      // optional.
      FSalariePeriodeInactivite periodeInactivite = rubrique.Dadsu.FindSalariePeriodeInactivite(rubrique);
      if (periodeInactivite != null && periodeInactivite.Motif == "507")
      {
        return true;
      }
      return false;
    }

    protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique,
                                                          MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees,
                                                          SxxBase.Action action, bool pourEclatement)
    {
      return _estObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
    }
  }
}

/*
 * Defines the group S60.G05.15. Its presence and obligation depend on the activity periods that
 * cover the inactivity period linked to the rubrique. The group is expected as soon as one
 * covering activity passes any of four membership tests. With no inactivity period, or with no
 * matching activity, it is neither present nor required. The group adds no controls of its own.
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
  public class S60_G05_15 : SxxGroupe
  {
    public S60_G05_15(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    { }

    private bool _estDansMessageEtObligatoire(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
    {
      FSalariePeriodeInactivite periodeInactivite = rubrique.Dadsu.FindSalariePeriodeInactivite(rubrique);
      if (periodeInactivite != null)
      {
        // Activities are scanned in list order and the helper returns at the first match. An empty
        // list yields false.
        List<FSalariePeriodeActivite> activitesCouvrant = periodeInactivite.FindActivitesCouvrant();
        foreach (FSalariePeriodeActivite activite in activitesCouvrant)
        {
          // The || chain short-circuits, so once one test returns true the remaining tests are not
          // evaluated.
          if (activite.EstAgircArrco(message, rubriquesFiltrees, action) ||
              activite.EstCIBTP(message, rubriquesFiltrees, action) ||
              activite.EstCNBF(message, rubriquesFiltrees, action) ||
              activite.EstPrevoyance(message, rubriquesFiltrees, action))
          {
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
  }
}

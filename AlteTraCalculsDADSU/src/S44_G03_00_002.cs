/*
 * Makes the rubric S44.G03.00.002 conditionally mandatory. Its override walks a chain of
 * conditions, starting from the employee activity period that contains the rubric. Every test must
 * pass in turn: population code "10", structure nature "08" under the period's group, affiliation
 * code "300", and sister rubric S44.G03.00.001 equal to "01". Any missing object or other value
 * leaves the rubric optional.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

using AlteTra.CalculsDADSU.Cahier;
using AlteTra.CalculsDADSU.Fiches;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S44_G03_00_002 : SxxDonnee
    {
        #region Constructeurs

        public S44_G03_00_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion

        #region Surcharges de SxxBase

        #region Est dans le message / obligatoire conditionnel

        // Est obligatoire conditionnel bis
        protected override Boolean EstObligatoireConditionnelBis(
            RubriqueBase rubrique,
            MessageDADSU_Cahier message,
            List<RubriqueBase> rubriquesFiltrees,
            Action action,
            Boolean pourEclatement
        )
        {
            // Régle : S44.G03.TOP300 suppose S44.G03.00.002
            FSalariePeriodeActivite periodeSalarie = rubrique.Dadsu.FindSalariePeriodeActivite(rubrique);
            // Without an activity period there is nothing to test, so the rubric is not mandatory.
            if (null != periodeSalarie)
                if (periodeSalarie.CodePopulation == "10")
                {
                    RubriqueGroupe groupe = periodeSalarie.Groupe;
                    if (null != groupe)
                    {
                        // Nature de structure codée 08.
                        String structureNature = groupe.FindValeurDonneeDescendant_AsString("S40.G10.05.013.004", message, rubriquesFiltrees, action);
                        if (structureNature == "08")
                        {
                            // Structure d'affiliation en tant que Entreprise.
                            String structureAffiliationEnTantQueCode = groupe.FindValeurDonneeDescendant_AsString("S40.G20.00.018.004", message, rubriquesFiltrees, action);
                            if (structureAffiliationEnTantQueCode == "300")
                            {
                                // S.3044 Dans le cas d'un ES-IC associatif seul le toplet 300 est rempli : 290+300
                                // Régle : S44.G03.TOP300 suppose S44.G03.00.001
                                String n = rubrique.FindValeurDonneeSoeur_AsString("S44.G03.00.001", message, rubriquesFiltrees, action);
                                if (n == "01")
                                    return true;
                            }
                        }
                    }
                }

            // Reached whenever any test in the chain fails, or when an object along it is null.
            return false;
        }

        #endregion

        #endregion
    }
}

/*
 * Attaches one CCH control to the rubric S44.G40.05.001. The control rejects a filled value when
 * the employee activity period that contains the rubric has the end reason "098". Otherwise the
 * control passes.
 */
using System;
using System.Xml;

using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

using AlteTra.CalculsDADSU.Cahier;
using AlteTra.CalculsDADSU.Fiches;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S44_G40_05_001 : SxxDonnee
    {
        #region Constructeurs

        public S44_G40_05_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
        }

        #endregion

        #region Classes spécifiques

        // CCH11 : Doit être vide si "S.11014" = 098 dans la situation principale
        [Serializable]
        private class CCH11 : SxxControleDonnee
        {
            // Constructeurs

            internal CCH11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            // Surcharge de ControleGenerique

            internal override ControleGenerique TypeControle
            {
                get
                {
                    return ControleGenerique.CCH;
                }
            }

            /// <summary>
            /// Gravity 1, like the other CCH controls in these rubrics.
            /// </summary>
            internal override Int32 Gravite
            {
                get
                {
                    return 1;
                }
            }

            /// <summary>
            /// Index 1 identifies this as the rubric's only specific control.
            /// </summary>
            protected override Int32 Indice
            {
                get
                {
                    return 1;
                }
            }

            // Métier
            protected override Boolean Validation(
                String valeur,
                ref RubriqueErreur rubriqueErreur,
                RubriqueBase rubrique,
                MessageDADSU_Cahier message,
                Action action,
                Boolean pourEclatement
            )
            {
                // An empty value always passes, so the rule only ever rejects a filled-in value.
                if (!String.IsNullOrEmpty(valeur))
                {
                    // If no activity period is found, the value is accepted.
                    FSalariePeriodeActivite periodeSalarie = rubrique.Dadsu.FindSalariePeriodeActivite(rubrique);
                    if (null != periodeSalarie)
                        if (periodeSalarie.MotifFin == "098")
                        {
                            // For example, a filled value in a period whose MotifFin is "098"
                            // produces an error here, and the method returns false.
                            rubriqueErreur = CreateRubriqueErreur(rubrique);

                            return false;
                        }
                }

                return true;
            }
        }

        #endregion
    }
}

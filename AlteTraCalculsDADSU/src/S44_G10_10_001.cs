using System;
using System.Xml;
using System.Collections.Generic;

using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

using AlteTra.CalculsDADSU.Cahier;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S44_G10_10_001 : SxxDonnee
    {
        #region Constructeurs

        /// <summary>
        /// Field S44.G10.10.001; its value is the activity category that other fields, such as
        /// 003.001, read as a sibling.
        /// </summary>
        public S44_G10_10_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
        }

        #endregion

        #region Classes spécifiques

        // CCH11 : Rubrique contenue dans un groupe CHAMP (Unicité des rubriques au sein d'un groupe)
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

            internal override Int32 Gravite
            {
                get
                {
                    return 1;
                }
            }

            protected override Int32 Indice
            {
                get
                {
                    return 1;
                }
            }

            // Méthodes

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
                // An empty value is never counted as a duplicate.
                if (!String.IsNullOrEmpty(valeur))
                {
                    //    S.3010-S.3011 Unicité au sein de la catégorie du montant d'activité (de N10010-N10011-N10012-N10013 et de N10014-N10015-N10016)
                    // Régle N.2200 Un seul groupe de chaque type peut figurer dans le groupe structure
                    RubriqueGroupe lignePopulationAncetre = rubrique.FindAncetre("S40.G01.00");
                    if (null != lignePopulationAncetre)
                    {
                        // Collects every S44.G10.10 group under S40.G01.00 whose same-numbered
                        // field holds this value.
                        List<RubriqueGroupe> controlesTemp = lignePopulationAncetre.FindGroupesDescendantsContenantValeur("S44.G10.10", rubrique.Numero, valeur, message, null, action);

                        // On doit trouver la rubrique sur elle-même
                        // Il doit y avoir un seul exemplaire de celle-ci dans le parent.
                        if (1 < controlesTemp.Count)
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);

                            return false;
                        }
                    }
                }

                return true;
            }
        }

        #endregion
    }
}

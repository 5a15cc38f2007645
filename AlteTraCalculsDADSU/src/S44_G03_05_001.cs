/*
 * Attaches two CCH controls of gravity 1 to the rubric S44.G03.05.001, with indices 1 and 2. Both
 * controls accept an empty value outright. The first rejects a value that does not end in C or G
 * plus three digits, but only when the state group holds the indicator "01" and no S44.G03.05
 * group under S44.G03.00 holds a value that does. The second rejects a value that appears in more
 * than one S44.G03.05 group under the S40.G01.00 ancestor.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

using AlteTra.CalculsDADSU.Cahier;
using AlteTra.CalculsDADSU.Fiches;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class S44_G03_05_001 : SxxDonnee
    {
        #region Constructeurs

        public S44_G03_05_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // The controls keep the order in which they are added. CCH11 and CCH12 differ in
            // behaviour, and their Indice values (1 and 2) tell their results apart.
            Controles.Add(new CCH11(this));
            Controles.Add(new CCH12(this));
        }

        #endregion

        #region Classes spécifiques

        // CCH11 : Rubrique contenue dans un groupe CHAMP (Valeur non remplie doit être remplie)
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
                if (!String.IsNullOrEmpty(valeur))
                {
                    // The pattern is anchored only at the end. "C123" and "XC123" both match,
                    // while "C12" and "c123" do not.
                    Regex regex = new Regex(@"[CG][0-9]{3}$");

                    if (!regex.IsMatch(valeur))
                    {
                        // With no S40.G01.00 ancestor, the remaining checks cannot run and the
                        // control passes.
                        RubriqueGroupe groupeEtat = rubrique.FindAncetre("S40.G01.00");
                        if (null != groupeEtat)
                        {
                            String n = groupeEtat.FindValeurDonneeDescendant_AsString("S40.G10.05.015.002", message, rubrique, action);
                            // Only the indicator value "01" triggers the search below; any other
                            // value, or no value, lets the rubric pass.
                            if (n == "01")
                            {
                                RubriqueGroupe lignePopulationAncetre = rubrique.FindAncetre("S44.G03.00");
                                if (null != lignePopulationAncetre)
                                {
                                    Boolean contientR11 = false;

                                    // Passing null as the filter scans every S44.G03.05 group
                                    // under S44.G03.00. The current rubric's own value already
                                    // failed the pattern, so only a value found in its own or
                                    // another group can satisfy the rule.
                                    foreach (RubriqueGroupe typeIdentificationGroupe in lignePopulationAncetre.FindGroupesDescendants("S44.G03.05", message, null, action))
                                    {
                                        String valeurR11 = typeIdentificationGroupe.FindValeurDonneeDescendant_AsString("S44.G03.05.001", message, rubrique, action);
                                        if (!String.IsNullOrEmpty(valeurR11))
                                        {
                                            // The scan stops at the first non-empty value that
                                            // matches. For example, if the current value is "ABC"
                                            // and another group holds "G001", the control passes.
                                            if (regex.IsMatch(valeurR11))
                                            {
                                                contientR11 = true;

                                                break;
                                            }
                                        }
                                    }

                                    if (!contientR11)
                                    {
                                        // CreateRubriqueErreur fills the ref parameter, and
                                        // returning false reports the failure to the caller.
                                        rubriqueErreur = CreateRubriqueErreur(rubrique);

                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }

                return true;
            }
        }

        // CCH12 : Rubrique contenue dans un groupe CHAMP (Unicité des rubriques au sein d'un groupe)
        [Serializable]
        private class CCH12 : SxxControleDonnee
        {
            // Constructeurs

            internal CCH12(SxxDonnee rubrique)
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
                    return 2;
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
                // Empty values are never checked for duplicates.
                if (!String.IsNullOrEmpty(valeur))
                {
                    RubriqueGroupe lignePopulationAncetre = rubrique.FindAncetre("S40.G01.00");
                    if (null != lignePopulationAncetre)
                    {
                        // The search covers the whole S40.G01.00 ancestor. It counts the
                        // S44.G03.05 groups whose rubric with this Numero holds the same value.
                        // Because the rubric's own group is counted, a count of 1 is the normal
                        // case.
                        List<RubriqueGroupe> groupes = lignePopulationAncetre.FindGroupesDescendantsContenantValeur("S44.G03.05", rubrique.Numero, valeur, message, null, action);

                        // On doit trouver la rubrique sur elle-même
                        // Il doit y avoir un seul exemplaire de celle-ci dans le parent.
                        if (1 < groupes.Count)
                        {
                            // With two groups both holding "C100", the count is 2, so this check
                            // fails for each occurrence that runs it.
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

/*
 * Holds the contract end date of an activity period and its three CCH checks, registered with
 * indices 1, 2 and 3. OnValeurChanged copies each change onto the nearest S40.G01.00 ancestor.
 * Each check either passes, returning true with rubriqueErreur set to null, or builds the error
 * with CreateRubriqueErreur and returns false. Every lookup passes on the same message and action,
 * so values are read as they stand for the message being checked.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Contract end date of an activity period. Each change is copied to the enclosing period.
    /// </summary>
    [Serializable]
    public class S40_G01_00_003 : SxxDonnee
    {
        /// <summary>
        /// The checks are listed in the same order as their Indice values, 1 to 3.
        /// </summary>
        public S40_G01_00_003(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
            Controles.Add(new CCH12(this));
            Controles.Add(new CCH13(this));
        }

        /// <summary>
        /// The value stored is rubrique.Valeur under rubrique.Numero, so the period group keeps the
        /// current end date. Without an S40.G01.00 ancestor nothing is stored.
        /// </summary>
        public override void OnValeurChanged(RubriqueDonnee rubrique, string oldValeur, string newValeur)
        {
            RubriqueGroupe activite = rubrique.FindAncetre("S40.G01.00");
            if (activite != null)
            {
                activite.MemoriseValeur(rubrique.Numero, rubrique.Valeur);
            }
        }

        [Serializable]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            /// <summary>
            /// Type, severity and index together identify this check in the error it reports.
            /// </summary>
            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            internal override int Gravite
            {
                get { return 1; }
            }

            protected override int Indice
            {
                get { return 1; }
            }

            /// <summary>
            /// This is the same pay-period and employment-period test as the start date check. The
            /// end date gets an error only when it lies outside both ranges.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
                                               RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
            {
                //Si fin_du_contrat est renseignée
                if (!string.IsNullOrEmpty(valeur))
                {
                    // The contract nature is searched below the parent group, so it comes from the
                    // same period as this date.
                    RubriqueGroupe groupe = rubrique.Parent;
                    //Controle de S40.G10.00.009.001 si CCH 3 ou 4
                    string natureContrat = groupe.FindValeurDonneeDescendant_AsString("S40.G10.00.009.001", message, rubrique, action);
                    // Contract natures 03 and 04 are not range-checked here.
                    if (natureContrat != "03" && natureContrat != "04")
                    {
                        RubriqueGroupe periodePaie = rubrique.FindAncetre("S20.G01.00");
                        if (periodePaie != null)
                        {
                            string debut = periodePaie.FindValeurDonneeDescendant_AsString("S20.G01.00.003.001", message, rubrique, action);
                            string fin = periodePaie.FindValeurDonneeDescendant_AsString("S20.G01.00.003.002", message, rubrique, action);
                            // Example: take a pay period of 01/01 to 31/03 and an employment
                            // period of 01/01 to 30/06. An end date of 15/05 misses the first
                            // range but falls in the second, so it passes. An end date of 15/07
                            // misses both and fails.
                            if (DADSUDateHelper.CompareStringDateTime(valeur, debut) < 0 || DADSUDateHelper.CompareStringDateTime(valeur, fin) > 0)
                            {
                                //Erreur uniuement s'il est en dehors de la période d'emploi, sinon alerte sur CCH2
                                debut = periodePaie.FindValeurDonneeDescendant_AsString("S20.G01.00.006.001", message, rubrique, action);
                                fin = periodePaie.FindValeurDonneeDescendant_AsString("S20.G01.00.006.002", message, rubrique, action);
                                if (DADSUDateHelper.CompareStringDateTime(valeur, debut) < 0 || DADSUDateHelper.CompareStringDateTime(valeur, fin) > 0)
                                {
                                    rubriqueErreur = CreateRubriqueErreur(rubrique);
                                    return false;
                                }
                            }
                        }
                    }
                }

                // Empty values, natures 03 and 04, and dates with no pay-period ancestor all reach
                // this point and pass.
                rubriqueErreur = null;
                return true;
            }
        }

        [Serializable]
        private class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            internal override int Gravite
            {
                get { return 1; }
            }

            protected override int Indice
            {
                get { return 2; }
            }

            /// <summary>
            /// The end date must not be earlier than the start date of the same group. Equal dates
            /// pass.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
                                               RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
            {
                if (!string.IsNullOrEmpty(valeur))
                {
                    // The start date is the sibling S40.G01.00.001 of the same group. Example: a
                    // start of 10/04 with an end of 09/04 compares below zero and fails.
                    string debutDate = rubrique.FindValeurDonneeSoeur_AsString("S40.G01.00.001", message, null, action);
                    if (DADSUDateHelper.CompareStringDateTime(valeur, debutDate) < 0)
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }

                rubriqueErreur = null;
                return true;
            }
        }

        [Serializable]
        private class CCH13 : SxxControleDonnee
        {
            internal CCH13(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            internal override int Gravite
            {
                get { return 1; }
            }

            protected override int Indice
            {
                get { return 3; }
            }

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
                                               RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
            {
                // Only the employer certificate message is checked. In any other message, and for
                // an empty value, the check passes.
                if (!string.IsNullOrEmpty(valeur) && message == MessageDADSU_Cahier.AttestationEmployeur)
                {
                    DateTime? date = DADSUDateHelper.StringToNullableDateTime(valeur);
                    // If either date is missing or does not parse, no span is measured and the
                    // value passes.
                    DateTime? debutDate = rubrique.FindValeurDonneeSoeur_AsDateTime("S40.G01.00.001", message, null, action);
                    if (debutDate != null && date != null)
                    {
                        // TotalDays is the end minus the start. Example: a start of 01/03 and an
                        // end of 01/04 give 31 days and pass, while an end of 02/04 gives 32 and
                        // fails. An end before the start gives a negative span and passes here,
                        // and CCH12 rejects that case.
                        if ((date.Value - debutDate.Value).TotalDays >= 32)
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }

                rubriqueErreur = null;
                return true;
            }
        }
    }
}

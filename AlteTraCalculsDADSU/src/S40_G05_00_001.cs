/*
 * Holds the S40.G05.00.001 value and its three checks. CCH11 compares the value with the
 * activity's S40.G01.00.005 when the sibling S40.G05.00.070 is empty. CCH12 runs the shared NIC
 * check with a SIREN taken from S40.G05.00.070 or, failing that, from S20.G01.00.001. CSL11
 * rejects a value made only of zeros.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S40_G05_00_001 : SxxDonnee
    {
        public S40_G05_00_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // Checks run in the order added, with indices 1 and 2 for CCH and 1 for CSL.
            Controles.Add(new CCH11(this));
            Controles.Add(new CCH12(this));
            Controles.Add(new CSL11(this));
        }

        /// <summary>
        /// Fails only when the value is set, the sibling S40.G05.00.070 is empty, and the value
        /// equals the activity's S40.G01.00.005. A filled S40.G05.00.070 or a missing activity lets
        /// the value pass.
        /// </summary>
        [Serializable]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique)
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
                get { return 1; }
            }

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
                                               RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
            {
                if (!string.IsNullOrEmpty(valeur))
                {
                    string nicFormateur = rubrique.FindValeurDonneeSoeur_AsString("S40.G05.00.070", message, null, action);
                    if (string.IsNullOrEmpty(nicFormateur))
                    {
                        RubriqueGroupe activite = rubrique.FindAncetre("S40.G01.00");
                        if (activite != null)
                        {
                            string NicEtablissement = activite.FindValeurDonneeDescendant_AsString("S40.G01.00.005", message, rubrique, action);
                            // An exact string match is required; no padding or trimming is applied
                            // here.
                            if (NicEtablissement == valeur)
                            {
                                rubriqueErreur = CreateRubriqueErreur(rubrique);
                                return false;
                            }
                        }
                    }
                }
                
                rubriqueErreur = null;
                return true;
            }
        }

        [Serializable]
        private class CCH12 : SxxControleNic
        {
            internal CCH12(SxxDonnee rubrique) : base(rubrique) { }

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
            /// Returns null here; this class supplies its SIREN through FindSiren.
            /// </summary>
            protected override string NumeroRubriqueSiren
            {
                get { return null; }
            }

            /// <summary>
            /// Takes the sibling S40.G05.00.070 first. When that is null or empty, it falls back to
            /// S20.G01.00.001 of the S20.G01.00 ancestor, and returns null or empty if neither
            /// exists.
            /// </summary>
            protected override string FindSiren(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
            {
                string siren = rubrique.FindValeurDonneeSoeur_AsString("S40.G05.00.070", message, rubriquesFiltrees, action);
                if (string.IsNullOrEmpty(siren))
                {
                    RubriqueGroupe identification = rubrique.FindAncetre("S20.G01.00");
                    if (identification != null)
                    {
                        siren = identification.FindValeurDonneeDescendant_AsString("S20.G01.00.001", message, rubriquesFiltrees, action);
                    }
                }

                return siren;
            }
        }

        /// <summary>
        /// Inherits its validation from SxxControleChaineAZero; this class only sets the type,
        /// severity and index.
        /// </summary>
        [Serializable]
        private class CSL11 : SxxControleChaineAZero
        {
            internal CSL11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CSL; }
            }

            internal override int Gravite
            {
                get { return 1; }
            }

            protected override int Indice
            {
                get { return 1; }
            }
        }
    }
}

/*
 * Holds the exit motive of an activity period. OnValeurChanged copies each change onto the
 * enclosing S40.G01.00 group. The single CCH check, with index 2, rejects motives 112 and 114 for
 * activities whose S40.G10.00.005 code begins with '4'.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Exit motive of an activity period. Each change is copied to the enclosing period.
    /// </summary>
    [Serializable]
    public class S40_G01_00_004_001 : SxxDonnee
    {
        public S40_G01_00_004_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH12(this));
        }

        /// <summary>
        /// The current value is stored under the item number. With no S40.G01.00 ancestor, the
        /// change is dropped.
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
            /// Motives 112 and 114 are refused when the activity's S40.G10.00.005 code starts with
            /// '4'. This is the counterpart of the start-reason rule.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
                                               RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
            {
                //Si le motif = 112 ou 114
                if (valeur == "112" || valeur == "114")
                {
                    // This is reached only when the value is exactly 112 or 114, so other motives
                    // and empty values pass without any lookup.
                    RubriqueGroupe activite = rubrique.FindAncetre("S40.G01.00");
                    if (activite != null)
                    {
                        string code = activite.FindValeurDonneeDescendant_AsString("S40.G10.00.005", message, rubrique, action);
                        // An empty or missing code passes. Example: code "41" with motive 112
                        // fails, while code "14" passes because only the first character is
                        // tested.
                        if (!string.IsNullOrEmpty(code) && code[0] == '4')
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

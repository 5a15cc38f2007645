using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Establishment identifier of an activity period. Each change is copied to the enclosing
    /// period.
    /// </summary>
    [Serializable]
    public class S40_G01_00_005 : SxxDonnee
    {
        public S40_G01_00_005(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // The check class and its error code are both named after the S80 item it compares
            // against.
            Controles.Add(new S80_G01_00_001_002_CCH12(this));
        }

        /// <summary>
        /// Stores the current value on the period group. Nothing is stored outside an S40.G01.00
        /// group.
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
        private class S80_G01_00_001_002_CCH12 : SxxControleDonnee
        {
            internal S80_G01_00_001_002_CCH12(SxxDonnee rubrique)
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
            /// An error is raised when exactly one S80.G01.00 group of the pay period carries this
            /// identifier and that group has an end date.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
                                               RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
            {
                if (!string.IsNullOrEmpty(valeur))
                {
                    // The search is rooted at the S20.G01.00 ancestor. Without one, the value
                    // passes.
                    RubriqueGroupe periode = rubrique.FindAncetre("S20.G01.00");
                    if (periode != null)
                    {
                        List<RubriqueGroupe> periodeSupp = periode.FindGroupesDescendantsContenantValeur("S80.G01.00", "S80.G01.00.001.002", valeur, message, null, action);
                        // No match, or several matches, leaves the value accepted.
                        if (periodeSupp != null && periodeSupp.Count == 1)
                        {
                            string dateFin = periodeSupp[0].FindValeurDonneeDescendant_AsString("S80.G01.00.004.002", message, rubrique, action);
                            if (!string.IsNullOrEmpty(dateFin))
                            {
                                // The error carries the explicit code S80.G01.00.001.002.CCH-12,
                                // which matches the name of this check class.
                                rubriqueErreur = CreateRubriqueErreur(rubrique, "S80.G01.00.001.002.CCH-12", null);
                                return false;
                            }
                        }
                    }
                }
                rubriqueErreur = null;
                return true;
            }
        }
    }
}

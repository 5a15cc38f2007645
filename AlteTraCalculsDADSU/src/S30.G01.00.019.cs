using System;
using System.Text.RegularExpressions;

using System.Xml;

using AlteTra.Outils;

namespace AlteTra.CalculsDADSU.Cahier
{
    [System.SerializableAttribute()]
    public class S30_G01_00_019 : SxxDonnee
    {
        public S30_G01_00_019(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element)
        {
            this.Controles.Add(new CCH11(this));
            this.Controles.Add(new CCH12(this));
        }

        /// <summary>
        /// Stores the item's current Valeur under its Numero on the nearest S30.G01.00 ancestor
        /// group; nothing is stored when no such ancestor exists.
        /// </summary>
        public override void OnValeurChanged(Donnees.RubriqueDonnee rubrique, string oldValeur, string newValeur)
        {
            Donnees.RubriqueGroupe groupe = rubrique.FindAncetre("S30.G01.00");
            if (groupe != null)
                groupe.MemoriseValeur(rubrique.Numero, rubrique.Valeur);
        }

        #region Classe interne : Contrôle de valeur (CCH11)

        [System.SerializableAttribute()]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override Int32 Gravite { get { return 1; } }
            protected override Int32 Indice { get { return 1; } }

            protected override bool Validation(
                string valeur,
                ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique,
                Main.MessageDADSU_Cahier message, Action action,
                bool pourEclatement)
            {
                // Valeur non modifiable.
                // Quand on a AT spécifié pour une activité avec un risque = 134
                // le logiciel ne sait pas calculer ce taux et donc S30.G01.00.019 ne peut pas 
                // être calculée !!!
                if( string.IsNullOrEmpty(valeur) )
                {
                    // On teste s'il existe une activité S40.G20.00.018.002, .003 ou .004
                    // avec un risque = 134
                    if (rubrique.ExistsGroupeDescendantContenantValeur("S40.G20.00", "S40.G20.00.018.002", "134", message, null, action)
                    || rubrique.ExistsGroupeDescendantContenantValeur("S40.G20.00", "S40.G20.00.018.003", "134", message, null, action)
                    || rubrique.ExistsGroupeDescendantContenantValeur("S40.G20.00", "S40.G20.00.018.004", "134", message, null, action))
                    {
                        // Reached only for an empty value when at least one of the three lookups
                        // finds 134; the || chain stops at the first match, so later lookups are
                        // skipped.
                        rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
                        return false;
                    }
                }
                // A non-empty value, or an empty one with no such activity, passes; its format is
                // left to CCH12.
                return true;
            }
        }

        #endregion

        #region Classe interne : Contrôle de valeur (CCH12)

        [System.SerializableAttribute()]
        private class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique)
                : base(rubrique)
            {
            }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override Int32 Gravite { get { return 1; } }
            protected override Int32 Indice { get { return 2; } }

            protected override bool Validation(
                string valeur,
                ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique,
                Main.MessageDADSU_Cahier message, Action action, bool pourEclatement)
            {
                if( !string.IsNullOrEmpty(valeur) )
                {
                    // Exactly seven digits followed by one upper-case letter, e.g. '1234567A';
                    // '123456A' or '1234567a' fail.
                    Regex regExp = new Regex("^[0-9]{7}[A-Z]$");
                    if( !regExp.IsMatch(valeur))
                    {
                        // Valeur non modifiable.
                        // Quand on a AT spécifié pour une activité avec un risque = 134
                        // le logiciel ne sait pas calculer ce taux et donc S30.G01.00.019 ne peut pas 
                        // être calculée !!!
                        // On teste s'il existe une activité S40.G20.00.018.002, .003 ou .004
                        // avec un risque = 134
                        if (rubrique.ExistsGroupeDescendantContenantValeur("S40.G20.00", "S40.G20.00.018.002", "134", message, null, action)
                        || rubrique.ExistsGroupeDescendantContenantValeur("S40.G20.00", "S40.G20.00.018.003", "134", message, null, action)
                        || rubrique.ExistsGroupeDescendantContenantValeur("S40.G20.00", "S40.G20.00.018.004", "134", message, null, action))
                        {
                            // A malformed value is an error only when a descendant holds 134, and
                            // it is reported with the default code, unlike the mandatory-value
                            // code used by CCH11; with no such descendant '123456A' is accepted.
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }


                    }
                }
                // Empty values are left to CCH11 and always pass here.
                return true;
            }
        }

        #endregion

    }
}

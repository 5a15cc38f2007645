/*
 * Base check that rejects a value consisting solely of zeros, reporting the zero-string error code
 * and message. Null or empty values are not checked, and derived checks supply the type, severity
 * and index.
 */
using System;
using System.Text.RegularExpressions;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    abstract class SxxControleChaineAZero : SxxControleDonnee
    {
        internal override string CodeErreur { get { return DADSUMessages.CodeErreurChaineAZero; } }

        internal SxxControleChaineAZero(SxxDonnee rubrique) : base(rubrique) { }

        protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
        {
            if (!string.IsNullOrEmpty(valeur))
            {
                // Example: "000" matches and fails, while "010" passes.
                Regex r = new Regex("^0+$");

                if (r.IsMatch(valeur))
                {
                    rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.ChaineAZero);
                    return false;
                }
            }

            rubriqueErreur = null;
            return true;
        }
    }
}

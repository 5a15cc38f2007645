/*
 * Defines data item S30.G01.00.010: its value is written to the file through
 * PaieOutils.MajusculesSansAccents, its string check is delegated to CSL01, and the constructor
 * registers CCH01. CSL01 restricts the characters a non-empty value may hold. CCH01 makes the
 * value required unless the sibling item S30.G01.00.011 holds "99".
 */
using System;
using System.Text.RegularExpressions;

using System.Xml;

using AlteTra.Outils;

namespace AlteTra.CalculsDADSU.Cahier
{
    [System.SerializableAttribute()]
    public class S30_G01_00_010 : SxxDonnee
    {
        #region Constructeur

        public S30_G01_00_010(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element)
        {
            this.Controles.Add(new CCH01(this));
        }

        #endregion

        #region ValeurPourFichierSpecifique

        protected override string ValeurPourFichierSpecifique(
            string valeur, 
            Donnees.RubriqueDonnee rubrique, 
            Main.MessageDADSU_Cahier message)
        {
            // A null value is passed through as null instead of being transformed.
            if (valeur == null)
                return null;

            return PaieOutils.MajusculesSansAccents(valeur);
        }

        #endregion

        #region ValideChaineSpecifique

        /// <summary>
        /// Replaces the generic string check with a fresh CSL01 control on each call; the error, if
        /// any, comes back through rubriqueErreur.
        /// </summary>
        protected override bool ValideChaineSpecifique(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message)
        {
            CSL01 controleValidationCSL01 = new CSL01(this);
            return controleValidationCSL01.Valide(valeur, ref rubriqueErreur, rubrique, message);
        }

        #endregion

        #region Classe interne : Contrôle de valeur (CSL01)

        [System.SerializableAttribute()]
        private class CSL01 : SxxControleDonnee
        {
            internal CSL01(SxxDonnee rubrique) : base(rubrique)
            {
            }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CSL; } }
            internal override Int32 Gravite { get { return 0; } }
            protected override Int32 Indice { get { return 1; } }

            protected override bool Validation(
                string valeur,
                ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique,
                Main.MessageDADSU_Cahier message, Action action, 
                bool pourEclatement)
            {
                // Ne peut contenir que les caractères suivants : A-Z, 0-9, espace, apostrophe et tiret,
                // et pas uniquement des espaces, apostrophes ou tirets
                if (!string.IsNullOrEmpty(valeur))
                {
                    // Case matters: lower-case and accented letters fail, so 'Élise' is rejected
                    // while 'JEAN-PIERRE' passes this pattern.
                    Regex regExp = new Regex("^[A-Z0-9 '-]*$");
                    if (!regExp.IsMatch(valeur))
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                    // A value made only of separators, such as "' -", passes the first pattern but
                    // is rejected here.
                    regExp = new Regex("^[ '-]*$");
                    if (regExp.IsMatch(valeur))
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                // Null or empty values are accepted by this control; whether they are allowed is
                // decided by CCH01.
                return true;
            }
        }

        #endregion

        #region Classe interne : Contrôle coherence (CCH01)

        [System.SerializableAttribute()]
        private class CCH01 : SxxControleDonnee
        {
            internal CCH01(SxxDonnee rubrique) : base(rubrique)
            {
            }

            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override Int32 Gravite { get { return 0; } }
            protected override Int32 Indice { get { return 1; } }

            protected override bool Validation(
                string valeur,
                ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique,
                Main.MessageDADSU_Cahier message, Action action,
                bool pourEclatement)
            {
                // Validation si prénom non saisi
                if (string.IsNullOrEmpty(valeur))
                {
                    // Pas d'erreur si l'indicateur S30.G01.00.011 = 99
                    string indicateurNIR = rubrique.FindValeurDonneeSoeur_AsString("S30.G01.00.011", message, null, action);
                    // Any result other than "99", null included, makes the empty value an error
                    // reported with the mandatory-value code and message.
                    if (indicateurNIR != "99")
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
                        return false;
                    }
                }
                // A non-empty value always passes this control, whatever the sibling holds.
                return true;
            }
        }

        #endregion
    }
}

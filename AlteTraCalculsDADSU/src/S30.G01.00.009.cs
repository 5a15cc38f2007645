/*
 * Defines data item S30.G01.00.009, which the framework validates through three nested controls.
 * The numeric check is delegated to CSL11, which accepts an 8-character day, month and year value
 * either as a date the helper accepts or with day or month set to 99. The constructor registers
 * CCH11 and CCH12, which both derive the birth year from the value through _getAnneeNaissance.
 * CCH11 compares the two-digit year with the year taken from the sibling NIR item, and CCH12
 * bounds the four-digit year by the current clock; both pass silently when no year can be derived.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using System.Xml;

using AlteTra.Outils;

namespace AlteTra.CalculsDADSU.Cahier
{
    [System.SerializableAttribute()]
    public class S30_G01_00_009 : SxxDonnee
    {
        #region Constructeur

        public S30_G01_00_009(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element)
        {
            this.Controles.Add(new CCH11(this));
            this.Controles.Add(new CCH12(this));
        }

        #endregion

        #region ValideNumeriqueSpecifique

        /// <summary>
        /// Replaces the generic numeric check with a CSL11 control built on each call, returning
        /// its verdict and any error through rubriqueErreur.
        /// </summary>
        protected override bool ValideNumeriqueSpecifique(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message)
        {
            CSL11 controleValidationCSL11 = new CSL11(this);
            return controleValidationCSL11.Valide(valeur, ref rubriqueErreur, rubrique, message);
        }

        #endregion

        #region Spécifique

        /// <summary>
        /// Returns the birth year, or -1 when none can be found: empty input gives -1, and a value
        /// the date helper converts gives its year. Otherwise an 8-character value whose last four
        /// characters parse as an integer gives those, so if the helper rejects '99991985' the
        /// result is 1985. Without century the year is reduced modulo 100, e.g. 1985 becomes 85.
        /// </summary>
        private int _getAnneeNaissance(string valeur, bool avecSiecle)
        {
            if (string.IsNullOrEmpty(valeur))
                return -1;

            DateTime? dtNaissance = DADSUDateHelper.StringToNullableDateTime(valeur);

            int anneeNaissance;
            if (dtNaissance != null)
            {
                if (!avecSiecle)
                    return dtNaissance.Value.Year % 100;
                else
                    return dtNaissance.Value.Year;
            }
            else
            {
                if (valeur.Length == 8 && int.TryParse(valeur.Substring(4, 4), out anneeNaissance))
                {
                    if (!avecSiecle)
                        return anneeNaissance % 100;
                    else
                        return anneeNaissance;
                }
                return -1;
            }
        }

        #endregion

        #region Classe interne : Contrôle de valeur (CSL11)

        [System.SerializableAttribute()]
        private class CSL11 : SxxControleDonnee
        {
            internal CSL11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CSL; } }
            internal override Int32 Gravite { get { return 1; } }
            protected override Int32 Indice { get { return 1; } }

            protected override bool Validation(
                string valeur,
                ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique,
                Main.MessageDADSU_Cahier message, Action action, 
                bool pourEclatement)
            {
                bool idenfiantInvalide = false;

                /* 
                 * Formats acceptés :
                 * - jour(2) + mois(2) + annee(4) formant une date valide
                 * - jour et/ou mois à 99 (inconnus) + annee(4)
                 */
                if( !string.IsNullOrEmpty(valeur) )
                {
                    // First pattern picks out 8-digit values whose first or second pair of digits
                    // is 99; any other value, including 8 plain digits, must pass the date helper
                    // instead.
                    Regex regExp = new Regex("^(9{2}\\d{2}|\\d{2}9{2})\\d{4}$");
                    if (!regExp.IsMatch(valeur))
                    {
                        if (! DADSUDateHelper.IsDateStringValid(valeur))
                            idenfiantInvalide = true;
                    }
                    else
                    {
                        // Second pattern then checks ranges: the day is 01 to 31 or 99 and the
                        // month 01 to 12 or 99, so '15991990' passes while '99131990' fails on
                        // month 13.
                        regExp = new Regex("^((0[1-9]|[1-2][0-9]|3[0-1])|99)((0[1-9]|1[0-2])|99)\\d{4}$");
                        if( !regExp.IsMatch(valeur))
                        {
                            idenfiantInvalide = true;
                        }
                    }

                    // Erreur ?
                    if (idenfiantInvalide)
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                }

                // Empty or null values skip both checks and count as valid; only an invalid value
                // sets rubriqueErreur.
                return !idenfiantInvalide;
            }
        }

        #endregion

        #region CCH : Contrôle de cohérence contre le NIR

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
                // A year without century is taken so it can be compared with the result of
                // GetYearFromNir, e.g. '15061985' gives 85.
                int anneeNaissance = (Rubrique as S30_G01_00_009)._getAnneeNaissance(valeur, /*avecSiecle*/false);
                if (anneeNaissance == -1)
                    return true;  // Problème sur la date de naissance ... controle non prioritaire

                string nir = rubrique.FindValeurDonneeSoeur_AsString("S30.G01.00.001", message, null, action);
                int? anneeFromNir = DADSUChaineHelper.GetYearFromNir(nir);
                // A NIR year of 99 disables the check; otherwise the years must be equal, so a
                // birth year of 85 against a NIR year of 84 records an error.
                if (anneeFromNir != 99 && anneeFromNir != anneeNaissance)
                {
                    rubriqueErreur = CreateRubriqueErreur(rubrique);
                    return false;
                }

                return true;
            }
        }

        #endregion

        #region CCH : Contrôle de cohérence de la date de naissance à 4 positions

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
                Main.MessageDADSU_Cahier message, Action action, 
                bool pourEclatement)
            {
                // Here the full four-digit year is needed so the range check below is exact.
                int anneeNaissance = (Rubrique as S30_G01_00_009)._getAnneeNaissance(valeur, /*avecSiecle*/ true);
                if (anneeNaissance == -1)
                    return true;  // Problème sur la date de naissance ... controle non prioritaire

                // The window depends on the system clock: a birth year from 120 years before the
                // current year up to the current year inclusive passes, while 121 years back or
                // any later year fails.
                int anneeActuelle = DateTime.Now.Year;
                int anneeMaxi = anneeActuelle - 120;

                if (anneeNaissance >= anneeMaxi && anneeNaissance <= anneeActuelle)
                    return true;

                rubriqueErreur = CreateRubriqueErreur(rubrique);
                return false;
            }
        }

        #endregion
    }
}

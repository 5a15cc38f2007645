/*
 * Models one data rubrique of the technical specification and validates a value for it. Validation
 * first normalizes the value through ValeurPourFichier, which trims and collapses spaces, blanks
 * numeric zeros, applies the subclass hook, replaces disallowed characters and caches the result
 * per rubrique in Dadsu. The normalized value then goes through a fixed chain: mandatory, nature,
 * length, date, list, regular expression, then the SxxControleDonnee controls that subclasses
 * register. The chain stops at the first failure and returns that RubriqueErreur by ref; only the
 * list check sees the raw value.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Classe pour une rubrique donnée du cahier technique.
    /// </summary>
    [Serializable()]
    public class SxxDonnee : SxxBase
    {
        /// <summary>
        /// Table the list check actually uses: either the master itself or a SxxTable built from it
        /// for this rubrique's Numero (see the setter).
        /// </summary>
        private SxxTable _tableAssociee;
        /// <summary>
        /// Master table last assigned through TableAssociee; it is kept so that a later
        /// reassignment can unregister this rubrique's Numero from it.
        /// </summary>
        private SxxTable _tableAssocieeMaitre;
        /// <summary>
        /// Specific controls registered by subclass constructors; _valideControlesSpecifiques sorts
        /// this list in place by Gravite, then Indice, before each run.
        /// </summary>
        internal List<SxxControleDonnee> Controles = new List<SxxControleDonnee>();

        /// <summary>
        /// Constructeur par défaut.
        /// </summary>
        public SxxDonnee()
        {
            // Only this constructor sets the profile in this class; the XML constructor does not
            // set it here.
            this.ProfilRubrique = TypeProfilRubrique.Donnee;
        }

        /// <summary>
        /// Constructeur d'une rubrique donnée.
        /// </summary>
        /// <param name="parent">groupe parent de cette rubrique donnée.</param>
        /// <param name="element">élement XML du cahier technique lié.</param>
        public SxxDonnee(SxxGroupe parent, XmlElement element) : base(parent, element) { }

        /// <summary>
        /// Treats null and whitespace-only strings as empty, unlike the string.IsNullOrEmpty checks
        /// below: "  " counts as empty here but not there.
        /// </summary>
        private bool _estVide(string valeur)
        {
            return ((valeur == null) || (valeur.Trim() == String.Empty));
        }

        /// <summary>
        /// Internal entry to the same emptiness rule, used by _valideObligatoire.
        /// </summary>
        internal bool EstVideDonnee(string valeur)
        {
            return this._estVide(valeur);
        }

        /// <summary>
        /// La table associée si il y en a une.
        /// </summary>
        public SxxTable TableAssociee
        {
            get
            {
                return this._tableAssociee;
            }
            // Reassigning unregisters this Numero from the previous master, registers it with the
            // new one, then decides which table the list check sees.
            set
            {
                if (this._tableAssocieeMaitre != null && this._tableAssocieeMaitre != value)
                {
                    this._tableAssocieeMaitre.NumerosRubrique.Remove(this.Numero);
                }
                this._tableAssocieeMaitre = value;
                // value must not be null: it is dereferenced right after assignment.
                this._tableAssocieeMaitre.NumerosRubrique.Add(this.Numero);
                // When the master's values exclude this rubrique or carry inclusion rules, a
                // dedicated SxxTable is built from the master and this Numero; otherwise the
                // master is shared as is.
                if (this._tableAssocieeMaitre.Valeurs.PresenceRubriqueExclue(this.Numero) || this._tableAssocieeMaitre.Valeurs.PresenceRubriquesInclues())
                {
                    this._tableAssociee = new SxxTable(this._tableAssocieeMaitre, this.Numero);
                }
                else
                {
                    this._tableAssociee = this._tableAssocieeMaitre;
                }
            }
        }

        /// <summary>
        /// Runs first in Validation. Every later check accepts empty values, so an empty mandatory
        /// rubrique can only be caught here; the error carries no control code.
        /// </summary>
        private bool _valideObligatoire(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message)
        {
            if (this.EstObligatoire(rubrique, message, null, Action.Controle))
            {
                if (this.EstVideDonnee(valeur))
                {
                    rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
                    return false;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Dispatches on Nature to the matching check and accepts natures other than string, date
        /// and numeric. Each target repeats the nature test, so it stays correct when called
        /// directly.
        /// </summary>
        private bool _valideNature(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message)
        {
            switch (this.Nature)
            {
                case TypeNature.Chaine:
                    return this._valideChaine(valeur, ref rubriqueErreur, rubrique, message);
                case TypeNature.Date:
                    return this._valideDate(valeur, ref rubriqueErreur, rubrique, message);
                case TypeNature.Numerique:
                    return this._valideNumerique(valeur, ref rubriqueErreur, rubrique, message);
            }
            return true;
        }

        /// <summary>
        /// Override point for the allowed character set; both the filter and the string check query
        /// it once for each character of the value.
        /// </summary>
        protected virtual List<char> GetListeCaracteresAutorises()
        {
            return CaracteresAutorises.Instance;
        }

        /// <summary>
        /// Used inside ValeurPourFichier: each character missing from the allowed list becomes a
        /// space, and runs of spaces collapse to one. Example with '#' disallowed: "A##B" gives "A
        /// B", then "A B". Null or empty input is returned unchanged.
        /// </summary>
        protected string FiltreCaracteresInterdits(string valeur)
        {
            if (string.IsNullOrEmpty(valeur))
            {
                return valeur;
            }

            string valeurResult = null;
            foreach (char caractere in valeur.ToCharArray())
            {
                if (this.GetListeCaracteresAutorises().Exists(delegate(char item) { return item == caractere; }))
                {
                    // valeurResult starts null, and concatenating null with a char yields a
                    // one-character string, so no empty starting string is needed.
                    valeurResult = valeurResult + caractere;
                }
                else
                {
                    valeurResult = valeurResult + ' ';
                }
            }
            // One Replace pass can leave double spaces (four spaces become two), hence the loop
            // until none remain.
            while (valeurResult.Contains("  "))
            {
                valeurResult = valeurResult.Replace("  ", " ");
            }
            return valeurResult;
        }

        /// <summary>
        /// Expects a non-null value, since its only caller filters out null and empty. It collects
        /// each disallowed character in order, repeats included: "a#b#" gives "##", which is passed
        /// as the error's format argument.
        /// </summary>
        private bool _valideCaracteres(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique)
        {
            List<char> carList = new List<char>();

            foreach (char caractere in valeur.ToCharArray())
            {
                if (!this.GetListeCaracteresAutorises().Exists(delegate(char item) { return item == caractere; }))
                {
                    carList.Add(caractere);
                }
            }
            if (carList.Count == 0)
            {
                return true;
            }
            rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurChaineInvalide, DADSUMessages.ChaineInvalide, new string(carList.ToArray()));
            return false;
        }

        /// <summary>
        /// Hook for subclass string rules; it is reached only for a non-empty string whose
        /// characters all passed.
        /// </summary>
        protected virtual bool ValideChaineSpecifique(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message)
        {
            return true;
        }

        private bool _valideChaine(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message)
        {
            if (this.Nature != TypeNature.Chaine)
            {
                return true;
            }
            // Empty values pass here, because emptiness is judged only by _valideObligatoire.
            if (String.IsNullOrEmpty(valeur))
            {
                return true;
            }
            if (!this._valideCaracteres(valeur, ref rubriqueErreur, rubrique))
            {
                return false;
            }
            if (!this.ValideChaineSpecifique(valeur, ref rubriqueErreur, rubrique, message))
            {
                return false;
            }
            return true;
        }

        private bool _valideDate(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message)
        {
            if (this.Nature != TypeNature.Date)
            {
                return true;
            }
            if (String.IsNullOrEmpty(valeur))
            {
                return true;
            }
            // The error message receives the offending value as its argument.
            if (!DADSUDateHelper.IsDateStringValid(valeur))
            {
                rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurDateInvalide, DADSUMessages.DateInvalide, valeur);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hook for subclass numeric rules; it is reached only after the value has parsed as a
        /// decimal.
        /// </summary>
        protected virtual bool ValideNumeriqueSpecifique(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message)
        {
            return true;
        }

        private bool _valideNumerique(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message)
        {
            decimal outValue;

            //La rubrique qu'on teste peut être n'importe quelle rubrique du cahier.
            //Il faut s'assurer que cette rubrique est une rubrique numérique.
            if (this.Nature != TypeNature.Numerique)
            {
                return true;
            }
            if (String.IsNullOrEmpty(valeur))
            {
                return true;
            }
            try
            {
                // In Validation, ValeurPourFichier has normally already turned commas into dots,
                // so parsing sees the dot form. NumberStyles.Number also admits surrounding
                // whitespace, a leading or trailing sign and thousands separators, read through
                // DadsuCultureInfo.
                if (!decimal.TryParse(valeur, NumberStyles.Number, CultureInfoHelper.DadsuCultureInfo, out outValue))
                {
                    rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurNumeriqueInvalide, DADSUMessages.NumeriqueInvalide);
                    return false;
                }
                if (!this.ValideNumeriqueSpecifique(valeur, ref rubriqueErreur, rubrique, message))
                {
                    return false;
                }
                return true;
            }
            catch
            {
                rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurNumeriqueInvalide, DADSUMessages.NumeriqueInvalide);
                return false;
            }
        }

        /// <summary>
        /// Checks the length of the normalized value. With equal bounds the length must match
        /// exactly; otherwise it must lie between them. Example with LongueurMin 2 and LongueurMax
        /// 5: "abcdef" (6) fails the maximum, "a" fails the minimum and "abc" passes. With both
        /// bounds at 8, any other length fails the fixed-length rule.
        /// </summary>
        private bool _valideLongueur(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message)
        {
            // Empty values pass; checking that a value is present is _valideObligatoire's job.
            if (String.IsNullOrEmpty(valeur))
            {
                return true;
            }
            int longueur = (valeur == null) ? 0 : valeur.Length;

            if (this.LongueurMin == this.LongueurMax)
            {
                if (longueur != this.LongueurMin)
                {
                    rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurLongueurFixeInvalide, DADSUMessages.LongueurFixeInvalide, this.LongueurMin);
                    return false;
                }
            }
            else if (longueur > this.LongueurMax)
            {
                rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurLongueurMaxInvalide, DADSUMessages.LongueurMaxInvalide, this.LongueurMax);
                return false;
            }
            else if (longueur < this.LongueurMin)
            {
                rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurLongueurMinInvalide, DADSUMessages.LongueurMinInvalide, this.LongueurMin);
                return false;
            }
            return true;
        }

        private bool _valideListe(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message)
        {
            // No table, or a table with no values, means there is no list constraint.
            if ((this.TableAssociee == null) || (this.TableAssociee.Valeurs.Count == 0))
            {
                return true;
            }
            if (String.IsNullOrEmpty(valeur))
            {
                return true;
            }
            // The value here is untransformed, so spaces or characters that the file
            // transformation would remove are still present when ExistsCode looks it up. The error
            // names the table.
            if (!this.TableAssociee.ExistsCode(valeur))
            {
                rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurContenuInvalide, DADSUMessages.ContenuInvalide, TableAssociee.Nom);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The pattern comes from the rubrique argument, not from this object. Regex.Match succeeds
        /// on a match anywhere in the value unless the pattern is anchored, so the pattern "[0-9]"
        /// accepts "A1". The error has no code, only the message.
        /// </summary>
        private bool _valideExpressionReguliere(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message)
        {
            if (String.IsNullOrEmpty(valeur) || String.IsNullOrEmpty(rubrique.ExpressionReguliere))
            {
                return true;
            }
            if (!Regex.Match(valeur, rubrique.ExpressionReguliere).Success)
            {
                rubriqueErreur = new RubriqueErreur(rubrique, null, null, DADSUMessages.ErreurExpressionReguliere);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the registered specific controls in ascending Gravite, then Indice order, and stops
        /// at the first failure, leaving its error in rubriqueErreur. When both filter lists are
        /// null or empty, every control runs.
        /// </summary>
        private bool _valideControlesSpecifiques(string valeur, ref RubriqueErreur rubriqueErreur, List<ControleGenerique> controlesGeneriques, List<int> gravites, RubriqueBase rubrique, MessageDADSU_Cahier message)
        {
            if (this.Controles.Count == 0)
            {
                return true;
            }
            // The in-place sort uses SxxControle.CompareTo: controls (gravity 2, index 1) and
            // (gravity 1, index 3) run with (1, 3) first.
            this.Controles.Sort();
            List<SxxControleDonnee> controles;
            if (((controlesGeneriques != null) && (controlesGeneriques.Count != 0)) || ((gravites != null) && (gravites.Count != 0)))
            {
                // A control is kept when its TypeControle is in controlesGeneriques (or that list
                // is null) and its Gravite is in gravites (or that list is null). A non-null list
                // takes part even when empty, so an empty list next to a non-empty one keeps no
                // control.
                controles = this.Controles.FindAll(
                    delegate(SxxControleDonnee item)
                    {
                        bool utiliser = false;
                        if (controlesGeneriques != null)
                        {
                            foreach (ControleGenerique cg in controlesGeneriques)
                            {
                                if (item.TypeControle == cg)
                                {
                                    utiliser = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            utiliser = true;
                        }
                        if (utiliser && (gravites != null))
                        {
                            utiliser = false;
                            foreach (int gravite in gravites)
                            {
                                if (item.Gravite == gravite)
                                {
                                    utiliser = true;
                                    break;
                                }
                            }
                        }
                        return utiliser;
                    }
                );
            }
            else
            {
                controles = this.Controles;
            }
            foreach (SxxControleDonnee controle in controles)
            {
                // Each control's Valide supplies Action.Controle and the pourEclatement flag
                // itself.
                if (!controle.Valide(valeur, ref rubriqueErreur, rubrique, message))
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Procédure permettant de vérifier si la valeur saisie pour la rubrique est conforme au cahier.
        /// </summary>
        /// <param name="valeur">valeur de la rubrique que l'on veut vérifier</param>
        /// <param name="rubriqueErreur">rubrique contenat une erreur qu'il y aurait eu sur la valeur</param>
        /// <returns>True si la valeur passée en paramètre est conforme au cahier sinon false.</returns>
        internal override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, List<ControleGenerique> controlesGeneriques, List<int> gravites, RubriqueBase rubrique, MessageDADSU_Cahier message)
        {
            // Kept because the list check compares the raw value, while every other check uses the
            // normalized one.
            string valeurDonneeInitiale = valeur;

            // Cleared first, so when all checks pass the caller never sees an error left from a
            // previous call.
            rubriqueErreur = null;
            {
                if (this != null)
                {
                    // rubrique must be a RubriqueDonnee here, because the cast result is passed on
                    // and its Dadsu is read inside ValeurPourFichier. Normalization can turn the
                    // value into null, for instance a numeric zero when GarderValeurZero is false.
                    valeur = this.ValeurPourFichier(valeur, rubrique as RubriqueDonnee, message);
                }
            }

            // Each check ends the chain on failure, so only the first error is reported.
            if (!this._valideObligatoire(valeur, ref rubriqueErreur, rubrique, message)) { return false; }
            if (!this._valideNature(valeur, ref rubriqueErreur, rubrique, message)) { return false; }
            if (!this._valideLongueur(valeur, ref rubriqueErreur, rubrique, message)) { return false; }
            if (!this._valideDate(valeur, ref rubriqueErreur, rubrique, message)) { return false; }
            if (!this._valideListe(valeurDonneeInitiale, ref rubriqueErreur, rubrique, message)) { return false; } //ici, on ne teste pas avec la valeur de la donnée transformée pour le fichier...
            if (!this._valideExpressionReguliere(valeur, ref rubriqueErreur, rubrique, message)) { return false; }
            // Specific controls run last, on the normalized value; null filters mean every
            // registered control runs.
            if (!this._valideControlesSpecifiques(valeur, ref rubriqueErreur, controlesGeneriques, gravites, rubrique, message)) { return false; }
            return true;
        }


        /// <summary>
        /// Permet de retourner la valeur calculée pour cette rubrique donnée à partir des rubriques qu'elle soutient pour l'édition du cahier technique.
        /// </summary>
        /// <returns>la valeur calculée de cette rubrique</returns>
        public virtual string ValeurCahierTechnique()
        {
            // Virtual default for the technical-specification edition: no computed value unless a
            // subclass supplies one.
            return null;
        }

        public virtual string ValeurCalculee(RubriqueBase rubrique)
        {
            // Virtual default: no value is computed for the given rubrique.
            return null;
        }

        /// <summary>
        /// Acts on numeric rubriques only: commas become dots, and unless GarderValeurZero is set,
        /// a value that parses to zero becomes null and so counts as empty. Example: "0,00" gives
        /// "0.00"; if that parses to 0 the result is null, and a mandatory rubrique then fails
        /// _valideObligatoire. A value that does not parse is kept as is.
        /// </summary>
        private string _valeurPourFichierSelonNature(string valeur)
        {
            if (string.IsNullOrEmpty(valeur))
            {
                return valeur;
            }
            if (this.Nature == TypeNature.Numerique)
            {
                valeur = valeur.Replace(",", ".");
                decimal numValeur;
                if (!this.GarderValeurZero && Decimal.TryParse(valeur, NumberStyles.Number, CultureInfoHelper.DadsuCultureInfo, out numValeur))
                {
                    if (numValeur == 0)
                    {
                        return null;
                    }
                }
            }
            return valeur;
        }

        /// <summary>
        /// Subclass hook applied after the nature rules and before character filtering and the
        /// final trim, so whatever it returns is still filtered.
        /// </summary>
        protected virtual string ValeurPourFichierSpecifique(string valeur, RubriqueDonnee rubrique, MessageDADSU_Cahier message)
        {
            return valeur;
        }

        /// <summary>
        /// Permet de renvoyer la valeur trimée. 
        /// </summary>
        /// <param name="valeur">la valeur à trimer.</param>
        /// <returns>la valeur trimée</returns>
        public string ValeurPourFichier(string valeur, RubriqueDonnee rubrique, MessageDADSU_Cahier message)
        {
            string oldValeur;
            // Dadsu holds one file value per rubrique. Once one is stored, it is returned and the
            // valeur argument is ignored, so a changed input is not normalized again for that
            // rubrique.
            bool valeurDejaDefinie = rubrique.Dadsu.GetValeurFichier(rubrique, out oldValeur);
            if (valeurDejaDefinie)
            {
                return oldValeur;
            }
            else
            {
                oldValeur = valeur;
                //Trim
                if (oldValeur != null)
                {
                    // Trims, then collapses inner runs of spaces: "  A   B " becomes "A B".
                    oldValeur = oldValeur.Trim();
                    while (oldValeur.Contains("  "))
                    {
                        oldValeur = oldValeur.Replace("  ", " ");
                    }
                }
                oldValeur = this._valeurPourFichierSelonNature(oldValeur);
                oldValeur = this.ValeurPourFichierSpecifique(oldValeur, rubrique, message);
                oldValeur = this.FiltreCaracteresInterdits(oldValeur);
                if (oldValeur != null)
                {
                    // Trimmed again because filtering can create spaces at the edges: "#A" with
                    // '#' disallowed becomes " A", then "A".
                    oldValeur = oldValeur.Trim();
                }
                // Stores the result so later calls on this rubrique reuse it.
                rubrique.Dadsu.SetValeurFichier(rubrique, oldValeur);
                return oldValeur;
            }
        }

        /// <summary>
        /// Virtual hook; by default the value passes through unchanged.
        /// </summary>
        public virtual string ValeurPourMessage(string valeur, RubriqueDonnee rubrique, MessageDADSU_Cahier message, bool pourEclatement)
        {
            return valeur;
        }

        /// <summary>
        /// Notification hook with an empty default body; nothing happens unless a subclass
        /// overrides it.
        /// </summary>
        public virtual void OnValeurChanged(RubriqueDonnee rubrique, string oldValeur, string newValeur)
        {

        }
    }
}

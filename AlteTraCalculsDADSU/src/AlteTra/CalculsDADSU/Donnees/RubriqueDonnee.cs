/*
 * Represents one data item in the declaration tree and links it to its technical definition
 * (SxxDonnee) and its parent group. At construction, the item registers itself with the parent as
 * a nature, amount or key item. The raw text is kept in _valeur. The Valeur setter stores the
 * text, runs the CSL check when Dadsu.DoValidations is on, then notifies the definition and the
 * AfterValueChanged delegate. Reads go through the definition's ValeurPourMessage unless the item
 * is read-only. Numeric values become DADS-U text: they are rounded or truncated, padded to a
 * fixed number of decimals, and a zero becomes null unless zero must be kept.
 */
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Cahier;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Donnees
{
    [System.Serializable]
    public abstract class RubriqueDonnee : RubriqueBase
    {
        /// <summary>
        /// When true, the Valeur getter returns the stored text as is, skipping the definition's
        /// per-message transformation.
        /// </summary>
        private bool _lectureSeule = false;

        public delegate void AfterValueChangedDelegate();
        /// <summary>
        /// Called last in the Valeur setter, and only when the value really changed, after
        /// validation and OnValeurChanged have run.
        /// </summary>
        public AfterValueChangedDelegate AfterValueChanged;

        // Méthodes et propriétés overridées
        public override DADSUBase Dadsu
        {
            get
            {
                // The item has no Dadsu of its own: reads and writes go to the parent, so every
                // item under that parent sees the same instance.
                return this.Parent.Dadsu;
            }
            set
            {
                this.Parent.Dadsu = value;
            }
        }

        // Constructeurs
        public RubriqueDonnee(RubriqueGroupe parent, SxxBase rubriqueCahierTechnique)
            : base(parent, rubriqueCahierTechnique)
        {
            // Registration with a parent that exposes a nature definition. The item becomes the
            // nature item if its number is the nature number; otherwise it joins the amount list
            // if its number is one of the value numbers.
            IRubriqueGroupeNature parentAvecNature = parent as IRubriqueGroupeNature;
            if (parentAvecNature != null)
            {
                if (parentAvecNature.SxxRubriqueNature.NumeroRubriqueNature == rubriqueCahierTechnique.Numero)
                {
                    parentAvecNature.RubriqueNature = this;
                }
                else if (parentAvecNature.SxxRubriqueNature.NumerosRubriqueValeur.Exists(item => item == rubriqueCahierTechnique.Numero))
                {
                    parentAvecNature.RubriquesMontant.Add(this);
                }
            }
            // These two checks run whatever the block above decided, so one item can be registered
            // in more than one role.
            if (parent.EstNumeroRubriqueCle(rubriqueCahierTechnique.Numero))
            {
                parent.RubriquesCle.Add(this);
            }
            if (parent.EstNumeroRubriqueNature(rubriqueCahierTechnique.Numero))
            {
                parent.RubriqueNature = this;
            }
        }

        /// <summary>
        /// Comes from the parent group; an empty or null code is one of the conditions that make
        /// _genereZero keep zeros.
        /// </summary>
        public string CodeNature
        {
            get
            {
                return this.Parent.CodeNature;
            }
        }

        // Propriétés
        protected bool LectureSeule
        {
            get { return _lectureSeule; }
            set { _lectureSeule = value; }
        }

        #region "Méthodes de conversion des valeurs"

        /// <summary>
        /// Zero is written out when the definition asks to keep zero values, or when the item is
        /// mandatory for the message being evaluated and the parent has no nature code; otherwise
        /// zero converts to null.
        /// </summary>
        private bool _genereZero()
        {
            return this.RubriqueCahierTechnique.GarderValeurZero || (this.EstObligatoireMessageEnCoursEvaluation() && string.IsNullOrEmpty(this.CodeNature));
        }

        /// <summary>
        /// Text that does not parse is treated as 0, so "abc" gives null unless _genereZero is
        /// true.
        /// </summary>
        public string DecimalStringToString(string value)
        {
            decimal? decimalValue = StringToDecimal(value);
            return this.DecimalToString((decimalValue.HasValue ? decimalValue.Value : 0));
        }

        public string FormatValue(string value, SxxBase rubrique)
        {
            // Null or empty text is returned unchanged; only numeric items are normalised. For
            // example, with the default settings "1 234,4" becomes "1234.4", is rounded to 1234
            // and is written "1234.00".
            if (string.IsNullOrEmpty(value)) return value;
            if (rubrique != null && rubrique.Nature == TypeNature.Numerique)
            {
                // On remplace les espaces (séparateur de milliers) et les virgules par des points
                value = value.Replace(" ", "");
                value = value.Replace(",", ".");
                value = DecimalStringToString(value);
            }
            return value;
        }

        public string FormatValue(string value)
        {
            return this.FormatValue(value, this.RubriqueCahierTechnique);
        }
        /// <summary>
        /// Retourne le nombre de décimales à utiliser pour la valeur numérique.
        /// Par défaut, 2.
        /// </summary>
        /// <returns></returns>
        private int _getNbDecimales()
        {
            // Two decimal places are used when the definition sets no count.
            if (NbDecimales.HasValue) return NbDecimales.Value;
            return 2;
        }

        private SxxBase.ExpressionMontantEnum _getExpressionMontant()
        {
            // Rounding to a whole number is the default when the definition sets no mode.
            if (ExpressionMontant.HasValue) return ExpressionMontant.Value;
            return SxxBase.ExpressionMontantEnum.Arrondir;
        }

        /// <summary>
        /// Cette méthode retourne la valeur de la chaine passée en paramètre au format décimal
        /// </summary>
        /// <param name="value">chaine représentant la valeur</param>
        /// <returns>Valeur décimale</returns>
        public decimal? StringToDecimal(string value)
        {
            // The DADS-U culture is tried first with NumberStyles.Number (sign, group and decimal
            // separators), then the current culture. Null comes back when both fail, which
            // includes null or empty input.
            decimal result;
            // Tentative de transformation de la chaîne au format dadsu (15 123)
            if (decimal.TryParse(value, System.Globalization.NumberStyles.Number,
                                 Cahier.CultureInfoHelper.DadsuCultureInfo, out result))
            {
                return result;
            }
            else if (decimal.TryParse(value, out result))
            {
                return result;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Cette methode retourne la valeur de la decimale passée en paramètre en chaine de caractères
        /// en fonction du type d'expression montant et du nombre de décimales utilisés par la rubrique
        /// </summary>
        /// <param name="value">Decimale représentant la valeur</param>
        /// <returns> string représentant la valeur</returns>
        protected string DecimalToString(decimal value)
        {
            decimal valueArrondie;
            // Arrondir and Tronquer reduce the value before formatting. Sans and any other mode
            // round to the configured number of decimals.
            switch (this._getExpressionMontant())
            {
                case SxxBase.ExpressionMontantEnum.Arrondir:
                    valueArrondie = Outils.PaieOutils.ArrondiDecimales(value, 0);
                    break;
                case SxxBase.ExpressionMontantEnum.Tronquer:
                    valueArrondie = Outils.PaieOutils.TronqueDecimales(value);
                    break;
                case SxxBase.ExpressionMontantEnum.Sans:
                default:
                    valueArrondie = Outils.PaieOutils.ArrondiDecimales(value, this._getNbDecimales());
                    break;
            }
            // A value that ends up as 0 gives null unless zeros must be kept; for example, 0.4
            // under Arrondir becomes 0 and then null.
            if ((valueArrondie != 0) || this._genereZero())
            {
                string result = null;
                if (this._getNbDecimales() > 0)
                {
                    // The format is "0." padded with '0' to NbDecimales + 2 characters, so 2 gives
                    // "0.00" and 3 gives "0.000", and the output always has exactly that many
                    // decimals.
                    result = valueArrondie.ToString("0.".PadRight(this._getNbDecimales() + 2, '0'));
                }
                else
                {
                    // With zero (or negative) decimals, the default ToString is used, so the
                    // digits shown follow the rounded decimal's own scale.
                    result = valueArrondie.ToString();
                }
                // The current culture may use ','; the output is forced to '.'.
                return result?.Replace(',', '.'); // Séparateur décimal toujours '.'
            }
            return null;
        }

        /// <summary>
        /// A missing value gives null even when zeros must be kept; only an actual 0 goes through
        /// the zero rule.
        /// </summary>
        protected string NullableDecimalToString(decimal? value)
        {
            if (value.HasValue)
                return DecimalToString(value.Value);
            return null;
        }

        protected string IntToString(int value)
        {
            // Same zero rule as DecimalToString, with no rounding or decimal formatting.
            if ((value != 0) || this._genereZero())
            {
                return value.ToString();
            }
            return null;
        }

        protected string NullableIntToString(int? value)
        {
            if (value.HasValue)
                return IntToString(value.Value);
            return null;
        }

        protected string Int64ToString(long value)
        {
            if ((value != 0) || this._genereZero())
            {
                return value.ToString();
            }
            return null;
        }

        protected string NullableInt64ToString(long? value)
        {
            if (value.HasValue)
                return Int64ToString(value.Value);
            return null;
        }

        #endregion

        /// <summary>
        /// The caller must pass null, a boxed DateTime, a decimal, or a string matching Nature; any
        /// other runtime type makes the cast throw. The result goes through the Valeur setter, so
        /// validation and notifications run.
        /// </summary>
        internal void Update(object valeur)
        {
            string tmpValeur = null;
            if (Nature == TypeNature.Date)
            {
                tmpValeur = Cahier.DADSUDateHelper.NullableDateTimeToString((System.DateTime?)valeur);
            }
            else if (Nature == TypeNature.Numerique)
            {
                tmpValeur = NullableDecimalToString((decimal?)valeur);
            }
            else
            {
                tmpValeur = (string)valeur;
            }
            Valeur = tmpValeur;
        }

        internal void TesteValeur()
        {
            // Only the CSL generic control is run, with null severities, against the message being
            // evaluated.
            this.Validation(new List<ControleGenerique> { ControleGenerique.CSL }, null, this.Dadsu.MessageEnCoursEvaluation);
        }

        /// <summary>
        /// _valeur is the raw stored text. The sent and initial values below are only stored and
        /// returned here.
        /// </summary>
        private string _valeur = null;
        private string _valeurEnvoyee = null;
        private string _valeurInitiale = null;
        public string Valeur
        {
            get
            {
                // Outside read-only mode the value is reshaped per message and split flag, so
                // Valeur can differ from GetValeurPourSauvegarde.
                if (LectureSeule)
                {
                    return _valeur;
                }
                else
                {
                    return ((SxxDonnee)RubriqueCahierTechnique).ValeurPourMessage(
                        _valeur, this, Dadsu.MessageEnCoursEvaluation, Dadsu.PourEclatement(Dadsu.MessageEnCoursEvaluation));
                }
            }
            set
            {
                // Assigning the same string does nothing: no validation, no notification.
                if (_valeur != value) // Attention, une string vide est différente d'une string null !
                {
                    // NB. On ne peut pas utiliser une méthode pour gérer les différentes interactions
                    // avec une rubrique lors de la modification de sa valeur.
                    // En effet, certaines méthodes (ex. : Créer des blocs d'erreurs) sont réservées
                    // aux assemblages ne dépendant pas du Layer2.
                    // Pour remédier à ce problème, on s'appuie sur la classe SxxRubrique

                    string oldValue = _valeur;
                    // Stored before validation because TesteValeur reads the new value back
                    // through the Valeur getter.
                    _valeur = value;

                    if (Dadsu.DoValidations)
                        TesteValeur();

                    ((SxxDonnee)RubriqueCahierTechnique).OnValeurChanged(this, oldValue, value);
                    // The external callback runs after the definition's own change handling.
                    if (this.AfterValueChanged != null)
                    {
                        this.AfterValueChanged();
                    }
                }
            }
        }

        public string ValeurEnvoyee
        {
            get { return _valeurEnvoyee; }
            set { _valeurEnvoyee = value; }
        }

        /// <summary>
        /// Returns the raw text without the per-message transformation, for persistence.
        /// </summary>
        public string GetValeurPourSauvegarde()
        {
            return _valeur;
        }

        public string ValeurInitiale
        {
            get { return _valeurInitiale; }
            set { _valeurInitiale = value; }
        }
        public override SourceDADSU_Cahier Source
        {
            get { return Parent.Source; }
        }
        public TypeNature Nature
        {
            get { return ((SxxDonnee)RubriqueCahierTechnique).Nature; }
        }
        #region Validation
        internal override bool Validation(List<ControleGenerique> controlesGeneriques, List<int> gravites, MessageDADSU_Cahier message)
        {
            // Validates the transformed Valeur, not the raw text. The inherited rubriqueErreur
            // field is passed by ref so the definition can set or replace the error record.
            return ((SxxDonnee)RubriqueCahierTechnique).Validation(Valeur, ref rubriqueErreur, controlesGeneriques, gravites, this, message);
        }
        #endregion

        #region Menu erreurs/fiches
        /// <summary>
        /// A data item has at most one error record, so the count is 0 or 1.
        /// </summary>
        public override int NbErreurs
        {
            get
            {
                if (Erreur != null)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        public override string CodeErreur
        {
            get
            {
                if (Erreur == null)
                {
                    return null;
                }
                else
                {
                    return Erreur.CodeErreur;
                }
            }
        }

        public override string MessageErreur
        {
            get
            {
                if (Erreur == null)
                {
                    return null;
                }
                else
                {
                    return Erreur.MessageErreur;
                }
            }
        }

        public override string MessageErreurRtf
        {
            get
            {
                if (Erreur == null)
                {
                    return null;
                }
                else
                {
                    return Erreur.MessageErreurRtf;
                }
            }
        }

        #endregion

        public SxxTable TableAssociee
        {
            get
            {
                // A table with no rows is reported as null, so callers treat it the same as no
                // table.
                SxxTable tableAssociee = ((SxxDonnee)RubriqueCahierTechnique).TableAssociee;
                if ((tableAssociee != null) && (tableAssociee.Valeurs.Count > 0))
                {
                    return tableAssociee;
                }
                else
                {
                    return null;
                }
            }
        }

        private string _getLibelleTable(string valeur)
        {
            // Empty values have no label. A code missing from the table comes back as the code
            // itself from LibelleFromCode.
            if (string.IsNullOrEmpty(valeur)) return null;
            SxxTable tableAssociee = TableAssociee;
            if (tableAssociee != null)
            {
                return tableAssociee.LibelleFromCode(valeur);
            }
            return null;
        }

        public string LibelleTable
        {
            get
            {
                return _getLibelleTable(this.Valeur);
            }
        }

        /// <summary>
        /// Retourne le libellé correspondant à la valeur obtenue par un code table.
        /// </summary>
        /// <returns></returns>
        public string ValeurEtLibelle
        {
            get
            {
                // A value "01" with label "Libellé" gives "01 - Libellé". A code missing from the
                // table makes the label equal the value, so just "01" is returned.
                string valeur = this.Valeur;
                if (string.IsNullOrEmpty(valeur)) return null;
                string libelle = _getLibelleTable(valeur);
                if (string.IsNullOrEmpty(libelle) || libelle == valeur)
                {
                    return valeur;
                }
                else
                {
                    return valeur + " - " + libelle;
                }
            }
        }

    }

    /// <summary>
    /// Typed list of data items with no behaviour beyond ListeRubriques.
    /// </summary>
    [System.Serializable]
    public class ListeRubriquesDonnees : ListeRubriques<RubriqueDonnee>
    {
        public ListeRubriquesDonnees()
        {
        }
    }
}

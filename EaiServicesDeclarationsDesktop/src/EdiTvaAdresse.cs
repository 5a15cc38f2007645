/*
 * Copies address data between an IEdiTVAAdresse object and the local EdiTvaAdresse class, and
 * defines small id/label pairs for combo lists. The constructor reads every field from the source
 * address. CreateToTva later writes them back onto a target address. The street number is stored
 * as a short but exposed as a string, so empty text and zero stand for the same value. Each of the
 * three combo classes pairs a key with the text to display.
 */
using System.Xml.Serialization;
using SageEdiTvaLib;
namespace Eai.Services.Declarations.Desktop
{
    /// <summary>
    /// Gestion des adresses
    /// </summary>
    public class EdiTvaAdresse
    {
        /// <summary>
        /// Voie
        /// </summary>
        private string _voie;
        public string Voie 
        { 
            get { return (_voie); } 
            set { _voie = value; } 
        }
        private string _bureauDistributeur;
        public string BureauDistributeur 
        {
            get { return (_bureauDistributeur); }
            set { _bureauDistributeur = value; }
        }
        private string _pays;
        public string Pays
        {
            get { return (_pays); }
            set { _pays = value; }
        }
        private string _ville;
        public string Ville
        {
            get { return (_ville); }
            set { _ville = value; }
        }
        private short _numero;
        public string Numero
        {
            get 
            {
                // Zero is shown as empty text so that an unset number displays as blank rather
                // than as "0".
                if (_numero == 0)
                {
                    return ("");
                }
                else
                {
                    return (_numero.ToString()); 
                }
            }
            set 
            {
                // Null or empty text clears the number to 0, which the getter then turns back into
                // "".
                if (!string.IsNullOrEmpty(value))
                {
                    try
                    {
                        // Parsing uses the current culture. For example "12" stores 12.
                        _numero = short.Parse(value);
                    }
                    catch
                    {
                        // Non-numeric text such as "bis", or a number outside the short range such
                        // as "40000", makes the parse throw. The number is then reset to 0 instead
                        // of the error reaching the caller.
                        _numero = 0;
                    }
                }
                else
                {
                    _numero = 0;
                }
            }
        }
        private string _codePostal;
        public string CodePostal
        {
            get { return (_codePostal); }
            set { _codePostal = value; }
        }
        private string _codeEtendu;
        public string CodeEtendu
        {
            get { return (_codeEtendu); }
            set { _codeEtendu = value; }
        }
        private string _codeInsee;
        public string CodeInsee
        {
            get { return (_codeInsee); }
            set { _codeInsee = value; }
        }

        private string _codePays;
        public string CodePays
        {
            get { return (_codePays); }
            set { _codePays = value; }
        }
        private string _complement;
        public string Complement
        {
            get { return (_complement); }
            set { _complement = value; }
        }
        private string _entree;
        public string Entree
        {
            get { return (_entree); }
            set { _entree = value; }
        }
        private string _lieudit;
        public string Lieudit
        {
            get { return (_lieudit); }
            set { _lieudit = value; }
        }
        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="adresse">Source pour declarationGlobal</param>
        public EdiTvaAdresse(IEdiTVAAdresse adresse)
        {
            // When the source is null, every string field stays null and the number stays 0.
            // CreateToTva will then write only Numero.
            if (adresse != null)
            {
                _voie = adresse.Voie;
                _bureauDistributeur = adresse.BureauDistributeur;
                _pays = adresse.Pays;
                _ville = adresse.Ville;
                _numero = adresse.Numero;
                _codePostal = adresse.CodePostal;
                _codeEtendu = adresse.CodeEtendu;
                _codeInsee= adresse.CodeInsee;
                _codePays= adresse.CodePays;
                _complement = adresse.Complement;
                _entree = adresse.Entree;
                _lieudit = adresse.Lieudit;
            }
        }
        /// <summary>
        /// Remplir adresse
        /// </summary>
        /// <param name="adresse">Source pour declarationGlobal</param>
        public void CreateToTva(IEdiTVAAdresse adresse)
        {
           
            // Each string field is copied only when it is non-null. Fields never filled here leave
            // the target's existing values in place rather than overwriting them with null.
            if (_voie != null)
            {
                adresse.Voie = _voie;
            }
            if (_bureauDistributeur!= null)
            {
                adresse.BureauDistributeur = _bureauDistributeur;
            }
            if (_pays != null)
            {
                adresse.Pays = _pays;
            }
            if (_ville != null)
            {
                adresse.Ville = _ville;
            }
             // Unlike the strings, the number is always written, so a 0 here overwrites whatever
             // number the target already had.
             adresse.Numero = _numero;
            if (_codePostal != null)
            {
                adresse.CodePostal = _codePostal;
            }
            if (_codeEtendu != null)
            {
                adresse.CodeEtendu = _codeEtendu;
            }
            if (_codeInsee!= null)
            {
                adresse.CodeInsee = _codeInsee;
            }
            if (_codePays != null)
            {
                adresse.CodePays = _codePays;
            }
            if (_complement != null)
            {
                adresse.Complement = _complement;
            }
            if (_entree != null)
            {
                adresse.Entree = _entree;
            }
            if (_lieudit != null)
            {
                adresse.Lieudit = _lieudit;
            }
        }
    }
    /// <summary>
    /// Classe utiliser pour contenir la liste des valeur a afficher dans un combo
    /// </summary>
    internal class EdiTvaComboInt
    {
        /// <summary>
        /// Pairs an integer key with a display label. The values are fixed at construction and
        /// exposed read-only.
        /// </summary>
        internal EdiTvaComboInt(int id, string value)
        {
            mId = id;
            mValue = value;
        }
        private int mId;
        private string mValue;
        public int Id
        {
            get
            {
                return mId;
            }
        }
        public string Value
        {
            get
            {
                return mValue;
            }
        }
        /// <summary>
        /// Returning the label lets a list or combo control that renders items through ToString
        /// show the text, while Id keeps the key for the selected item.
        /// </summary>
        public override string ToString()
        {
            return (mValue);
        }
    }
    /// <summary>
    /// Classe utiliser pour contenir la liste des valeur a afficher dans un combo
    /// </summary>
    public class EdiTvaComboPayment
    {
        /// <summary>
        /// Same id/label pattern as EdiTvaComboInt, keyed by a payment-mode value.
        /// </summary>
        public EdiTvaComboPayment(EdiTvaModePaiement id, string value)
        {
            mId = id;
            mValue = value;
        }
        private EdiTvaModePaiement mId;
        private string mValue;
        public EdiTvaModePaiement Id
        {
            get
            {
                return mId;
            }
        }
        public string Value
        {
            get
            {
                return mValue;
            }
        }
        /// <summary>
        /// The label is what a control displays for this entry. The payment mode is read back
        /// through Id after selection.
        /// </summary>
        public override string ToString()
        {
            return (mValue);
        }
    }
    /// <summary>
    /// Classe utiliser pour contenir la liste des valeur a afficher dans un combo
    /// </summary>
    public class EdiTvaComboTypology
    {
        /// <summary>
        /// Same id/label pattern, keyed by a typology value so a selection maps straight back to
        /// that value through Id.
        /// </summary>
        public EdiTvaComboTypology(EdiTvaTypologie id, string value)
        {
            mId = id;
            mValue = value;
        }
        private EdiTvaTypologie mId;
        private string mValue;
        public EdiTvaTypologie Id
        {
            get
            {
                return mId;
            }
        }
        public string Value
        {
            get
            {
                return mValue;
            }
        }
        /// <summary>
        /// Gives the label as the display text, matching the other combo classes.
        /// </summary>
        public override string ToString()
        {
            return (mValue);
        }
    }
}

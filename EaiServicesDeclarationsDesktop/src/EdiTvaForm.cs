/*
 * Holds a tax form as an integer type code and a Hashtable of EdiTvaTaxe objects keyed by tax id.
 * The table is filled from an IEdiTVAFormulaire2 when constructed, and callers can then edit it
 * through Taxe and AddEdiTaxe. SetFormulaire writes the entries into an IEdiTVAPivot12 under the
 * form of the same type. TraceFormulaire returns a one-line text dump of the entries.
 */
using System;
using System.Collections;
using SageEdiTvaLib;
namespace Eai.Services.Declarations.Desktop
{
    public class EdiTvaForm
    {
        Hashtable _taxes;
        int _type;

        #region Constructors
        /// <summary>
        /// A null form leaves the table empty and _type at 0. Hashtable.Add throws if the source
        /// form contains the same tax id twice.
        /// </summary>
        internal EdiTvaForm(IEdiTVAFormulaire2 ediForm)
        {
            IEdiTVATaxe ediTaxe = null;
            EdiTvaTaxe tvaTaxe = null;
            int i;
            _taxes = new Hashtable();
            if (ediForm != null)
            {
                _type = (int)ediForm.Type;
                for (i = 1; i <= ediForm.Taxes.Count; i++)
                {
                    ediTaxe = ediForm.Taxes[i];
                    tvaTaxe = new EdiTvaTaxe(this, ediTaxe);
                    _taxes.Add(tvaTaxe.Id, tvaTaxe);
                }
            }
        }
        #endregion

        #region Properties
        public Hashtable Taxes
        {
            get { return _taxes; }
        }
        /// <summary>
        /// Works as get-or-create: an unknown id gets a new tax that is stored in the table, so
        /// later calls with that id return the same instance.
        /// </summary>
        public EdiTvaTaxe Taxe(string id)
        {
            if (!_taxes.Contains(id))
            {
                EdiTvaTaxe taxe = new EdiTvaTaxe(this, id);
                _taxes.Add(id, taxe);
            }
            return (EdiTvaTaxe)_taxes[id];
        }
        /// <summary>
        /// Inserts the tax or replaces an existing entry with the same Id, so the last tax added
        /// wins.
        /// </summary>
        internal void AddEdiTaxe(EdiTvaTaxe taxe)
        {
            if (!_taxes.Contains(taxe.Id))
            {
                _taxes.Add(taxe.Id, taxe);
            }
            else
            {
                _taxes[taxe.Id] = taxe;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Empties the taxes but keeps _type.
        /// </summary>
        internal void Clear()
        {
            if (_taxes != null) { _taxes.Clear(); }
        }

        #endregion

        #region Information
        /// <summary>
        /// Maps _type values 0 to 9 to fixed names; any other value gives "INCONNU".
        /// </summary>
        public string Name
        {
           get
           {
               switch (_type)
               {
                   case 0:
                       return "T3310CA3";
                   case 1:
                       return "T3310A";
                   case 2:
                       return "T3310TER";
                   case 3:
                       return "T3515SD";
                   case 4:
                       return "T3517SCA12";
                   case 5:
                       return "T3517SCA12E";
                   case 6:
                       return "T3525BIS";
                   case 7:
                       return "T3517BCA12A";
                   case 8:
                       return "T3519";
                   case 9:
                       return "T3514";
                   default:
                       return "INCONNU";
               }
           }
        }

        public string TraceFormulaire()
        {
            string f = Name + ":";
            EdiTvaTaxe taxe;

            // Taxes are appended with no separator between them, in the Hashtable's enumeration
            // order rather than insertion order.
            foreach (DictionaryEntry dic in _taxes)
            {
                taxe = (EdiTvaTaxe)dic.Value;

                if (taxe != null)
                {
                    f = f + taxe.Id + "/" + taxe.Intitule + "/" + taxe.Valeur.ToString() + "/" + taxe.Coche.ToString();
                }
            }
            return f;
        }
        #endregion

        public void SetFormulaire(IEdiTVAPivot12 pivot)
        {
            IEdiTVAFormulaire2 formulaire = null;
            // Reuses the pivot's existing form of this type and adds one only when none exists.
            if ((formulaire = pivot.Formulaires.get_Formulaire((EdiTVAFormulaireType)_type)) == null)
            {
                formulaire = pivot.Formulaires.AddNew((EdiTVAFormulaireType)_type);
            }

            EdiTvaTaxe ediTaxe;
            IEdiTVATaxe tvaTaxe;
            foreach (DictionaryEntry dic in _taxes)
            {
                ediTaxe = (EdiTvaTaxe)dic.Value;
                tvaTaxe = null;
                // A tax is added only if its value is non-zero or its label is non-empty, so a tax
                // with value 0 and a null label is skipped. Coche is never written here.
                if (ediTaxe.Valeur != 0 || !string.IsNullOrEmpty(ediTaxe.Intitule))
                {
                    tvaTaxe = formulaire.Taxes.AddNew(ediTaxe.Id);
                    tvaTaxe.Valeur = ediTaxe.Valeur;
                    // Replaces a null label with an empty string; this case is reached only when
                    // the value is non-zero.
                    if (ediTaxe.Intitule == null)
                    {
                        tvaTaxe.Intitule = "";
                    }
                    else
                    {
                        tvaTaxe.Intitule = ediTaxe.Intitule;
                    }
                }
            }
           
        }
    }
}

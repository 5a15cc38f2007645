/*
 * Represents one tax line of a declaration form by id, with a numeric value and a label that also
 * encodes a tick box: the label "X" means checked. The Coche setter keeps the label in step, but
 * setting Intitule directly does not update Coche.
 */
using System;
namespace Eai.Services.Declarations.Desktop
{
    public class EdiTvaTaxe
    {
        #region Attributs
        private const string COCHE = "X";
        private EdiTvaForm _form;
        private string _id;
        private string _intitule;
        private double _doubleValeur;
        private bool _boolValeur;

        #endregion

        #region Constructeurs
        /// <summary>
        /// Leaves the value at 0, the label null and Coche false.
        /// </summary>
        internal EdiTvaTaxe(EdiTvaForm form, string id)
        {
            this._form = form;
            this._id = id;
        }

       internal EdiTvaTaxe(EdiTvaForm form, SageEdiTvaLib.IEdiTVATaxe ediTaxe)
        {
            this._form = form;
            this._id = ediTaxe.ID;
            this._doubleValeur = ediTaxe.Valeur;
            this._intitule = ediTaxe.Intitule;
            // The comparison is exact and case-sensitive, so "x" or " X" read as unchecked.
            this._boolValeur = (((ediTaxe.Intitule == COCHE) ? true : false));
        }
        #endregion


        #region Propriétés
        public string Id
        {
            get { return _id; }
        }

        public double Valeur
        {
            get { return _doubleValeur; }
            set { _doubleValeur = value; }
        }

        public string Intitule
        {
            get { return _intitule; }
            set { _intitule = value; }
        }

        public bool Coche
        {
            get { return _boolValeur; }
            set
            {
                _boolValeur = value;
                if (_boolValeur)
                {
                    _intitule = COCHE;
                }
                else
                {
                    // Clearing the box erases any label text, not only an "X".
                    _intitule = String.Empty;
                }
            }
        }
        #endregion

    }
}

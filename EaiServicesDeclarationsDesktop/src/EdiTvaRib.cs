/*
 * Copies the eight parts of a bank account record (bank, branch, account, key, complement, holder,
 * IBAN and BIC) from an IEdiTVARib3 object and back. The values are stored and written as strings
 * without padding or checks. EdiTvaRemboursement owns one and calls CreateToTva on its refund's
 * Rib.
 */
namespace Eai.Services.Declarations.Desktop
{
    public class EdiTvaRib
    {
        #region Attributs
        private string _banque;

        private string _cle;

        private string _complement;

        private string _compte;

        private string _guichet;

        private string _titulaire;

        private string _iban;

        private string _codebic;
        #endregion

        #region Constructeurs
        /// <summary>
        /// Reads each property once, so later edits to the source object are not seen here.
        /// </summary>
        public EdiTvaRib(SageEdiTvaLib.IEdiTVARib3 rib)
        {
            this._banque = rib.Banque;
            this._cle = rib.Cle;
            this._complement = rib.Complement;
            this._compte = rib.Compte;
            this._guichet = rib.Guichet;
            this._titulaire = rib.Titulaire;
            this._iban = rib.IBAN;
            this._codebic = rib.BIC;
        }
        #endregion

        #region Methodes internes
        /// <summary>
        /// Writes every field, nulls included, so a null value here replaces whatever the target
        /// held.
        /// </summary>
        public void CreateToTva(SageEdiTvaLib.IEdiTVARib3 rib)
        {
            rib.Banque = _banque;
            rib.Cle = _cle;
            rib.Complement = _complement;
            rib.Compte = _compte;
            rib.Guichet = _guichet;
            rib.Titulaire = _titulaire;
            rib.IBAN = _iban;
            rib.BIC = _codebic;
        }
        #endregion

        #region Propriétés
        public string Banque
        {
            get { return _banque; }
            set { _banque = value; }
        }

        public string Cle
        {
            get { return _cle; }
            set { _cle = value; }
        }

        public string Complement
        {
            get { return _complement; }
            set { _complement = value; }
        }

        public string Compte
        {
            get { return _compte; }
            set { _compte = value; }
        }

        public string Guichet
        {
            get { return _guichet; }
            set { _guichet = value; }
        }

        public string Titulaire
        {
            get { return _titulaire; }
            set { _titulaire = value; }
        }

        public string Iban
        {
            get { return _iban; }
            set { _iban = value; }
        }

        /// <summary>
        /// Backed by _codebic, which maps to the target's BIC, just as Iban maps to IBAN.
        /// </summary>
        public string CodeBic
        {
            get { return _codebic; }
            set { _codebic = value; }
        }
        #endregion

    }
}

/*
 * Mirrors the declaration writer's address and contact details. The constructor reads them from an
 * IEdiTVARedacteur object, and CreateToTva writes them back to one, address first, through
 * EdiTvaAdresse.
 */
namespace Eai.Services.Declarations.Desktop
{
    public class EdiTvaRedacteur
    {
        #region Attributs
        private EdiTvaAdresse _adresse;
        private string _eMail;
        private string _nom;
        private string _sIRET;
        private string _sMS;
        private string _telephone;
        #endregion

        #region Constructeur
        /// <summary>
        /// The address is wrapped in a new EdiTvaAdresse, and the strings are taken as they are,
        /// nulls included.
        /// </summary>
        public EdiTvaRedacteur(SageEdiTvaLib.IEdiTVARedacteur redacteur)
        {
            this._adresse = new EdiTvaAdresse(redacteur.Adresse);
            this._eMail = redacteur.EMail;
            this._nom = redacteur.Nom;
            this._sIRET = redacteur.SIRET;
            this._sMS = redacteur.SMS;
            this._telephone = redacteur.Telephone;
        }
        #endregion
        #region Methodes internes
        /// <summary>
        /// Fields that are null are skipped, so the target keeps whatever it already held for them.
        /// Nothing in this class changes the fields after construction.
        /// </summary>
        public void CreateToTva(SageEdiTvaLib.IEdiTVARedacteur redacteur)
        {
            _adresse.CreateToTva(redacteur.Adresse);
            if (_eMail != null)
            {
                redacteur.EMail = _eMail;
            }
            if (_nom != null)
            {
                redacteur.Nom = _nom;
            }
            if (_sIRET != null)
            {
                redacteur.SIRET = _sIRET;
            }
            if (_sMS != null)
            {
                redacteur.SMS = _sMS;
            }
            if (_telephone != null)
            {
                redacteur.Telephone = _telephone;
            }
        }
        #endregion
    }
}

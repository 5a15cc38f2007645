/*
 * Takes a snapshot of the seven string fields of an IEdiEmetteur2 sender when constructed.
 * CreateToTva later copies that snapshot onto a target sender, which can be a different object.
 * The two objects share no state after construction, so later changes to the source are not seen.
 */
using SageEdiTvaLib;

namespace Eai.Services.Declarations.Desktop
{
    public class EdiTvaEmetteur
    {
        #region Fields

        string _code;
        string _codeApplication;
        string _eMail;
        string _nom;
        string _nomApplication;
        string _sMS;
        string _versionApplication;

        #endregion

        #region Constructors

        public EdiTvaEmetteur(IEdiEmetteur2 emetteur)
        {
            _code = emetteur.Code;
            _codeApplication = emetteur.CodeApplication;
            _eMail = emetteur.EMail;
            _nom = emetteur.Nom;
            _nomApplication = emetteur.NomApplication;
            _sMS = emetteur.SMS;
            _versionApplication = emetteur.VersionApplication;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Only non-null fields are written. A field that was null when read leaves the target's
        /// existing value unchanged, while an empty string still overwrites it.
        /// </summary>
        public void CreateToTva(IEdiEmetteur2 emetteur)
        {
            if (_code != null) { emetteur.Code = _code;}
            if (_codeApplication != null) { emetteur.CodeApplication = _codeApplication; }
            if (_eMail != null) { emetteur.EMail = _eMail; }
            if (_nom != null) { emetteur.Nom = _nom; }
            if (_nomApplication != null) { emetteur.NomApplication = _nomApplication; }
            if (_sMS != null) { emetteur.SMS = _sMS; }
            if (_versionApplication != null) { emetteur.VersionApplication = _versionApplication; }
        }
        #endregion
    }
}

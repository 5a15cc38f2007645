namespace Eai.Services.BankEbics.Model.Bank
{
	using System.Xml.Serialization;

	using Valdera.Kernel.Collections;
    using Valdera.Kernel.DateTime;

	using Eai.Services.BankEbics.Model.Main;

    using Eai.Shell.Model;
    using Eai.Shell.Model.Services;
    using Eai.Shell.Model.SagePortal;

    public interface BkEBankEbicsCapabilities:
        Eai.Shell.Model.Services.EaiServiceCapabilities
    {
        /// <summary>
        /// Checks the <see cref="SuiviCapabilities.InformationsUrl"/> exists
        /// </summary>
        /// <returns>True if exists otherwise False</returns>
        bool HasInformationUrl();
        string AuthorizationBankEbicsPortalUrl
        {
            get;
        }
        EbicsRights DroitAbonnement
        {
            get;
            set;
        }
        /// <summary>
        /// Takes the login and password as plain strings and returns the post data as a single
        /// string.
        /// </summary>
        string GetAuthorizationPostData(string login, string password);
        string DefaultAuthorizationPortalUrl 
		{
			get;
		}
        string DefaultEbicsServiceUrl 
		{
			get;
		}
        bool IsCryptoApi
        {
            get;
            set;
        }
        bool FichierTemoin
        {
            get;
            set;
        }
        string RdlcImageEntete
        {
            get;
        }
        string RdlcImageFiller
        {
            get;
        }
        string RdlcImageLogo
        {
            get;
        }
        /// <summary>
        /// The RDLC colours are typed as object, so callers must cast them to whatever colour type
        /// their report uses.
        /// </summary>
        object RdlcCouleurTitre
        {
            get;
        }
        object RdlcCouleurSousTitre
        {
            get;
        }
        object RdlcCouleurBkBandeau
        {
            get;
        }
        string DefaultBankServicePath
        {
            get;
        }
        bool CanUseTelbacData
        {
            get;
        }
        string RdlcCopyright
        {
            get;
        }
    }
}

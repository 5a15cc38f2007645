/*
 * Describes the product's capabilities to the shell. A base class returns fixed identity values,
 * resource images, the help path and feature switches, and two subclasses add the declaration and
 * bank-transfer interfaces on top of it. Most members return constants or resource entries. The
 * only state is two in-memory flags, a rights field, a persisted boolean setting and a lazily
 * resolved folder path. Status texts are built by formatting localized templates with the product
 * or portal name, and ByCommandLine turns a prefixed command-line argument into a bank order run
 * through the shell's adaptor manager.
 */
using System;
using Eai.Shell.Model.Services;
using Eai.Products.Welvirix.Properties;
using Eai.Shell.Desktop;
using Eai.Shell.Adaptor;
using Eai.Shell.Kernel;
using Valdera.Kernel.Core;



namespace Eai.Products.Welvirix {
	/// <summary>
	/// Base capabilities shared by both subclasses. Most members are non-virtual, so a subclass can
	/// hide them but not override them; only the AED, DADS-U and IJSS disposition checks are
	/// virtual.
	/// </summary>
	public class EaiWelvirixServiceCapabilities : EaiServiceCapabilities {
		#region EaiWelvirixServiceCapabilities Membres
		public EaiWelvirixServiceCapabilities() {	
		}
		public EaiServiceCapabilitiesProductTypeEnum ProductType {
			get {
				return EaiServiceCapabilitiesProductTypeEnum.SageLigne100;
			}
		}

		public bool HasIntegratedHelp() {
			return true;
		}

        public string DataBaseFileName
        {
            get { return "Welvirix"; }
        }

		/// <summary>
		/// Read from the resource file, so it follows the resource culture; several status labels
		/// and messages below embed this value.
		/// </summary>
		public string ProductName {
            get { return Resources.ProductName; }
		}

		public string ProductId {
			get { return "Pilote"; }
		}

        public string ProductVersion
        {
            get { return EaiEnvironment.ProductVersion; }
        }

        public string ProductInternalVersion
        {
            get { return EaiEnvironment.InternalVersion; }
        }

        public string CompanyName
        {
            get { return Resources.CompanyName; }
        }

		/// <summary>
		/// Resolved through EaiProductsWelvirixStrings, which inherits its base's static resource
		/// accessors, so the text is looked up again in the resource culture on every read.
		/// </summary>
		public string AuthorizationPortalName {
			get {
				return EaiProductsWelvirixStrings.AuthorizationPortalName;
			}
		}
		public string AuthorizationPortalArchiveName {
			get {
				return EaiProductsWelvirixStrings.AuthorizationPortalArchiveName;
			}
		}

		public ServiceOpCoCodeEnum OpCoCode {
			get {
				return ServiceOpCoCodeEnum.Sage;
			}
		}

        public object ApplicationIcon
        {
            get
            {
                return Resources.Pilote;
            }
        }

		public object AboutDialogImage {
			get {
				// ToBitmap creates a new bitmap from the icon on every read, so each caller gets
				// its own image object.
				return Resources.Pilote.ToBitmap();
			}
		}

        public string CopyrightText
        {
            get
            {
                return Resources.LabelCopyright;
            }
        }

		public object AboutBackgroundImage {
			get {
				return Resources.AboutBackgroundImage;
			}
		}

        public object ApplicationSplashScreen
        {
			get {
                return Resources.SplashSage;
			}
		}

        public object InfoWizardImage
        {
			get {
                return Resources.InfoWizard;
			}
		}

        public object WizardSmallImage
        {
			get {
				return Resources.WizardSmallImage;
			}
		}

        public string HelpFullPath
        {
            // Built by plain concatenation onto the installation folder; the path is returned
            // whether or not the file exists.
            get { return VallaraApplicationData.InstallationFolder + @"\Help\Fra\WelviRix.chm"; }
        }

		/// <summary>
		/// Vérifie si la disposition DUE est accessible.
		/// </summary>
		public bool IsUsabledDue() {
			return true;
		}

		/// <summary>
		/// Vérifie si la disposition AED est accessible.
		/// </summary>
		public virtual bool IsUsabledAed() {
			return true;
		}

		/// <summary>
		/// Vérifie si la disposition DADS-U / Assur est accessible.
		/// </summary>
		public virtual bool IsUsabledDadsu_Assur() {
            return true;
		}

		/// <summary>
		/// Vérifie si la disposition IJSS est accessible.
		/// </summary>
		public virtual bool IsUsabledIjss() {
            // IJSS is the only IsUsabled disposition reported as unavailable; because the method
            // is virtual, a subclass can turn it on.
            return false;
		}

		/// <summary>
		/// Vérifie si la disposition Télépaiement est accessible.
		/// </summary>
		public bool IsUsabledEdiPmt() {
            return true;
        }

		/// <summary>
		/// Vérifie si la disposition Archivage électronique est accessible.
		/// </summary>
		public bool IsUsabledArchive() {
			return true;
		}

        /// <summary>
        /// Vérifie si la disposition EBICS est accessible.
        /// </summary>
        public bool IsUsabledEbics() {
            return true;
        }

		/// <summary>
		/// Vérifie si la logique d'acceptation des conditions générales d'utilisation 
        /// est prise en compte.
		/// </summary>
		public bool IsValidateCGU() {
			return true;
		}

        public int IndexPortailImage
		{
            get { return 7; }
		}

        public int IndexPortailImageList
		{
            get { return 0; }
		}

		public string FullApplicationName {
			get { return Resources.FullApplicationName; }
        }

        public string ErrorDucsTestMessage
        {
            get { return EaiProductsWelvirixStrings.ErrorDucsTestMessage; }
        }

        public object ToasterBackground
        {
            get { return Resources.ToasterPanelBackground; }
        }

        public bool IsEdiRibToIban()
        {
            return true;
        }

        /// <summary>
        /// Plain in-memory flags that are false on construction and not stored anywhere, unlike
        /// FichierTemoin, which is kept in the common settings.
        /// </summary>
        private bool _notificationActive = false;
        private bool _isProxy = false;

        public bool NotificationActive
        {
            get { return _notificationActive; }
            set { _notificationActive = value; }
        }

        public bool IsProxy
        {
            get { return _isProxy; }
            set { _isProxy = value; }
        }

        public object SageUpdateImage
        {
            get { return Resources.Ico_Assist_Config; }
        }

        public string ProductInternalName
        {
            get { return "Welvirix"; }
        }

        public bool IsUsableCerfaTva
        {
            get { return true; }
        }

        /// <summary>
        /// Expects a three-character prefix (/A_, /S_, /T_ or /F_) followed by the parameter, which
        /// may be wrapped in double quotes. For example, /F_"orders.xml" gives a Fichier order
        /// whose parameter is orders.xml. A null command throws, and so does one shorter than three
        /// characters, in Substring. An unrecognised prefix leaves OrderType as
        /// CreateBankEbicsOrder set it, and the parameter is still sent.
        /// </summary>
        public void ByCommandLine(string command)
        {
            EaiAdaptorManager adaptorManager = new EaiAdaptorManager();

            // The launch option and the portal name are set on the manager before the adaptor is
            // requested from it.
            IEaiOptionSet optionSet = adaptorManager;
            optionSet.SetOption("launchArgs", "VATBankEbics");
            
             var appInfo = adaptorManager.ApplicationInfo;
            
            var portalInfo = adaptorManager.PortalInfo;
            portalInfo.PortalName = "SageFrance";



            // The adaptor is looked up by the GUID of the IEbicsAdaptor interface and then cast to
            // the concrete EbicsAdaptor, so any other implementation returned here makes the cast
            // throw InvalidCastException.
            var adapter = (Eai.Services.BankEbics.Adaptor.EbicsAdaptor)adaptorManager.GetAdaptor(typeof(Eai.Services.BankEbics.Adaptor.IEbicsAdaptor).GUID);

            Eai.Services.BankEbics.Protocol.BankEbicsOrder order = adapter.CreateBankEbicsOrder();

            // Drops the prefix. One quote is then stripped from each end independently, so a value
            // quoted on one side only is still accepted, and inner quotes are kept.
            string ordre = command.Substring(3);

            if (ordre.StartsWith("\""))
            {
                ordre = ordre.Substring(1);
            }
            if (ordre.EndsWith("\""))
            {
                ordre = ordre.Substring(0, ordre.Length - 1);
            }
            // The prefix is tested on the raw command rather than on ordre, and the test is
            // case-sensitive, so /f_ matches no branch.
            if (command.StartsWith("/A_"))
            {
                order.OrderType = Eai.Services.BankEbics.Protocol.BkEBankEbicsOrderType.ServiceName;
            } 
            else if (command.StartsWith("/S_"))
            {
                order.OrderType = Eai.Services.BankEbics.Protocol.BkEBankEbicsOrderType.Session;
            }
            else if (command.StartsWith("/T_"))
            {
                order.OrderType = Eai.Services.BankEbics.Protocol.BkEBankEbicsOrderType.ServiceType;
            }
            else if (command.StartsWith("/F_"))
            {
                order.OrderType = Eai.Services.BankEbics.Protocol.BkEBankEbicsOrderType.Fichier;
            }

            order.Parameter = ordre;

            // Nothing is caught here, so any exception thrown by the transfer reaches the caller
            // of ByCommandLine.
            adapter.ExecuteTransfert(order);
        }

		#endregion
	}

	/// <summary>
	/// Adds the declaration capabilities: status labels and messages, portal addresses, and the
	/// form data used to log in to the portal.
	/// </summary>
	public class EaiWelvirixDeclarationCapabilities :
		EaiWelvirixServiceCapabilities,
		Eai.Services.Declarations.Model.Declaration.EdiDeclarationCapabilities {
        #region Disposition DUE
        #region EdiDeclarationCapabilities Membres
        /// <summary>
        /// Maps four bizlog statuses to localized labels and returns null for every other status,
        /// so callers must cope with a missing label.
        /// </summary>
        public string GetStatusName(Eai.Services.Declarations.Protocol.DeclarationBizlogStatusEnum status)
        {
            if (status.Equals(Eai.Services.Declarations.Protocol.DeclarationBizlogStatusEnum.ReceivedBySBM))
			{
				// ReceivedBySBM is the only status worded with the product name; the others
				// use the authorization portal name.
				return EaiProductsWelvirixStrings.ReceivedBySageProductStatus(this.ProductName);
			}
            if (status.Equals(Eai.Services.Declarations.Protocol.DeclarationBizlogStatusEnum.SageSendError))
			{
				return EaiProductsWelvirixStrings.SageSendErrorStatus(this.AuthorizationPortalName);
			}
            if (status.Equals(Eai.Services.Declarations.Protocol.DeclarationBizlogStatusEnum.AuthorizedBySage))
			{
				return EaiProductsWelvirixStrings.AuthorizedBySageStatus(this.AuthorizationPortalName);
			}
            if (status.Equals(Eai.Services.Declarations.Protocol.DeclarationBizlogStatusEnum.RejectedBySage))
			{
				return EaiProductsWelvirixStrings.RejectedBySageStatus(this.AuthorizationPortalName);
			}
            return null;
        }

        /// <summary>
        /// Unlike GetStatusName, SageSendError has no message here and returns null.
        /// </summary>
        public string GetStatusMessage(Eai.Services.Declarations.Protocol.DeclarationBizlogStatusEnum status)
        {
            // Checks three statuses and formats each with a message template that differs from the
            // label template GetStatusName uses for the same status.
            if (status.Equals(Eai.Services.Declarations.Protocol.DeclarationBizlogStatusEnum.AuthorizedBySage))
			{
				return EaiProductsWelvirixStrings.DeclarationAuthorizedBySageMessage(this.AuthorizationPortalName);
			}
            if (status.Equals(Eai.Services.Declarations.Protocol.DeclarationBizlogStatusEnum.ReceivedBySBM))
			{
				return EaiProductsWelvirixStrings.DeclarationReceivedBySageProductMessage(this.ProductName);
			}
            if (status.Equals(Eai.Services.Declarations.Protocol.DeclarationBizlogStatusEnum.RejectedBySage))
			{
				return EaiProductsWelvirixStrings.DeclarationRejectedBySageMessage(this.AuthorizationPortalName);
			}
            return null;
        }

		#endregion

        public string AuthorizationPortalUrl
        {
            get { return "https://www.portal.example/services/index_linkmenu.asp"; }
        }

        public string DefaultAuthorizationPortalUrl
        {
            get { return "https://www.portal.example/portail/home/index_home.asp"; }
        }

        /// <summary>
        /// Builds a form body of name=value pairs joined by &amp;. Login and password go through
        /// VallaraString.UrlEncode, while the country, language, service and page fields are fixed
        /// literals.
        /// </summary>
        public string GetAuthorizationPostData(string login, string password)
        {
            string AMP = "&";
            return "CUSTOMERID=" + VallaraString.UrlEncode(login) + AMP +
                "PASSWORD=" + VallaraString.UrlEncode(password) + AMP +
                "COUNTRY=FRA" + AMP +
                "LANGUAGE=FRA" + AMP +
                "SERVICE=EDI" + AMP +
                "PAGE=index_TableauDeBord.asp";
        }

        public string ContratDsijPortalUrl
        {
            get { return "https://test-ediw.portal.example/Screen/Commun/EspaceClientDeclarationList.aspx"; }
        }

        public string DefaultContratDsijPortalUrl
        {
            get { return "https://test-ediw.portal.example/Screen/Commun/EspaceClientDeclarationList.aspx"; }
        }

        /// <summary>
        /// Produces exactly the same body as GetAuthorizationPostData, field for field.
        /// </summary>
        public string GetContratDsijPostData(string login, string password)
        {
            string AMP = "&";
            return "CUSTOMERID=" + VallaraString.UrlEncode(login) + AMP +
                "PASSWORD=" + VallaraString.UrlEncode(password) + AMP +
                "COUNTRY=FRA" + AMP +
                "LANGUAGE=FRA" + AMP +
                "SERVICE=EDI" + AMP +
                "PAGE=index_TableauDeBord.asp";
        }

		public bool DADSUExportTxt {
            get { return false; }
		}
        public bool ImportCsv
        {
            get { return true; }
        }

		#endregion

		#region EdiDeclarationCapabilities Membres

		/// <summary>
		/// Formatted again with the current portal name on every read.
		/// </summary>
		public string ConnectionTestProductFailed {
			get {
				return EaiProductsWelvirixStrings.ConnectionTestProductFailed(this.AuthorizationPortalName);
			}
		}

		#endregion

        #region EaiServiceCapabilities Membres

        public bool HasInformationUrl()
        {
            return false;
        }

        public string LogoFile
        {
            get {
                return "logo-sage.png";
            }
        }

        public string EnteteBgFile
        {
            get {
                return "entete-bg.jpg";
            }
        }

        public string BodyBgFile
        {
            get {
                return "body-bg.png";
            }
        }

        #endregion
    }

	/// <summary>
	/// Adds the bank-transfer capabilities: portal addresses and login data, report images and
	/// colours, a persisted witness-file setting, and the folder used for exchanged files.
	/// </summary>
	public class EaiWelvirixBankEbicsCapabilities : 
		EaiWelvirixServiceCapabilities,
		Eai.Services.BankEbics.Model.Bank.BkEBankEbicsCapabilities {

	    #region Disposition EBICS

		#region BkEBankEbicsCapabilities Membres

		/// <summary>
		/// Backing field for DroitAbonnement; it keeps its default value until something assigns
		/// the property.
		/// </summary>
		private Eai.Shell.Model.SagePortal.EbicsRights _droitAbonnement;

		public string AuthorizationBankEbicsPortalUrl {
			get { return "https://www.portal.example/services/index_linkmenu.asp"; }
		}

		public string DefaultAuthorizationPortalUrl {
			get { return "https://www.portal.example/portail/home/index_home.asp"; }
		}

        public bool HasInformationUrl()
        {
            return false;
        }

		/// <summary>
		/// Gets or sets droit abonnement value.
		/// </summary>
		public Eai.Shell.Model.SagePortal.EbicsRights DroitAbonnement {
			get {
				return this._droitAbonnement; 
			}
			set {
                this._droitAbonnement = value;
			}
		}

        /// <summary>
        /// Encoded the same way as the declaration login data, but the SERVICE and PAGE fields
        /// select a different portal page.
        /// </summary>
        public string GetAuthorizationPostData(string login, string password)
        {
            string AMP = "&";
            return "CUSTOMERID=" + VallaraString.UrlEncode(login) + AMP +
                "PASSWORD=" + VallaraString.UrlEncode(password) + AMP +
                "COUNTRY=FRA" + AMP +
                "LANGUAGE=FRA" + AMP +
                "SERVICE=directDeclaration" + AMP +
                "PAGE=index_TableauFluxEbics.asp";
        }

		public string DefaultEbicsServiceUrl {
			get { return "http://www.portal.example/services/GetPortalServices3.asp"; }
		}

		/// <summary>
		/// Always reads false, and any value assigned is ignored.
		/// </summary>
		public bool IsCryptoApi {
			get {
				return false;
			}
            set
            {
            }
		}

		/// <summary>
		/// Gets or sets fichier témoin value.
		/// </summary>
		public bool FichierTemoin {
			// Stored in the shared application settings under the key FichierTemoin, so the value
			// outlives this instance and other instances see it; it reads false when never set.
			get {
                return VallaraApplicationData.CommonSettings.GetBooleanValue("FichierTemoin", false);
			}
			set {
                VallaraApplicationData.CommonSettings.SetBooleanValue("FichierTemoin", value);
			}
		}

		/// <summary>
		/// Nom du fichier (avec l'extension) de l'image de bande de contenu de rapport.
		/// </summary>
		public string RdlcImageEntete {
			get { return Resources.NomEbicsImageBandeau;  }
		}

		/// <summary>
		/// Nom du fichier (avec l'extension) de l'image de fond de bande de contenu de rapport.
		/// </summary>
		public string RdlcImageFiller {
			get { return Resources.NomEbcisImageFiller; }
		}

		/// <summary>
		/// Nom du fichier (avec l'extension) de l'image du logo du service. (Logo du comprehensif)
		/// </summary>
		public string RdlcImageLogo {
			get { 
				return Resources.NomEbicsImageLogo;
			}
		}

		/// <summary>
		/// RGB components of the report colours; the properties below return these structs boxed as
		/// object.
		/// </summary>
		private System.Drawing.Color _rdlcCouleurTitre = System.Drawing.Color.FromArgb(168, 180, 0);
		private System.Drawing.Color _rdlcCouleurSousTitre = System.Drawing.Color.FromArgb(40, 119, 98);
		private System.Drawing.Color _rdlcCouleurBkBandeau = System.Drawing.Color.FromArgb(216, 226, 225);

		/// <summary>
		/// Couleur du titre dans le rapport
		/// </summary>
		public object RdlcCouleurTitre {
			get { return this._rdlcCouleurTitre; }
		}
		/// <summary>
		/// Couleur du sous-titre dans le rapport
		/// </summary>
		public object RdlcCouleurSousTitre {
			get { return this._rdlcCouleurSousTitre; }
		}
		/// <summary>
		/// Couleur de fond du bandeau
		/// </summary>
		public object RdlcCouleurBkBandeau {
			get { return this._rdlcCouleurBkBandeau; }
		}
		#endregion

        private string _defaultBakServicePath;
        public string DefaultBankServicePath
        {
            get
            {
                // Resolved on first read and cached for the instance's lifetime. Every branch
                // below ends with a non-empty path, so later reads return the cached value without
                // touching the registry or disk.
                if (string.IsNullOrEmpty(_defaultBakServicePath))
                {

                    // OpenSubKey with a single argument opens the vendor key read-only; when the
                    // key is absent, the common application-data fallback below is used.
                    Microsoft.Win32.RegistryKey rkSage = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\SAGE\Cbase");

                    if (rkSage != null)
                    {
                        // A non-empty Communication value takes precedence over the default folder
                        // under common application data.
                        _defaultBakServicePath = (string) rkSage.GetValue("Communication");

                        if (string.IsNullOrEmpty(_defaultBakServicePath))
                        {
                            // The three subfolders are created only when the parent folder is
                            // missing; each CreateDirectory call also creates the parent on the
                            // way.
                            if (!System.IO.Directory.Exists(VallaraApplicationData.CommonApplicationData + @"\Sage\Communication"))
                            {
                                System.IO.Directory.CreateDirectory(VallaraApplicationData.CommonApplicationData + @"\Sage\Communication\Recus");
                                System.IO.Directory.CreateDirectory(VallaraApplicationData.CommonApplicationData + @"\Sage\Communication\Emis");
                                System.IO.Directory.CreateDirectory(VallaraApplicationData.CommonApplicationData + @"\Sage\Communication\Traites");
                            }
                            _defaultBakServicePath = VallaraApplicationData.CommonApplicationData + @"\Sage\Communication";
                        }
                        else
                        {
                            // A configured path is created if it is absent, but without the three
                            // subfolders that the default layout gets.
                            if (!System.IO.Directory.Exists(_defaultBakServicePath))
                            {
                                System.IO.Directory.CreateDirectory(_defaultBakServicePath);
                            }
                        }
                    }
                    else
                    {
                        if (!System.IO.Directory.Exists(VallaraApplicationData.CommonApplicationData + @"\Sage\Communication"))
                        {
                            System.IO.Directory.CreateDirectory(VallaraApplicationData.CommonApplicationData + @"\Sage\Communication\Recus");
                            System.IO.Directory.CreateDirectory(VallaraApplicationData.CommonApplicationData + @"\Sage\Communication\Emis");
                            System.IO.Directory.CreateDirectory(VallaraApplicationData.CommonApplicationData + @"\Sage\Communication\Traites");
                        }
                        _defaultBakServicePath = VallaraApplicationData.CommonApplicationData + @"\Sage\Communication";
                    }
                }
                return _defaultBakServicePath;
            }
        }


        public bool CanUseTelbacData
        {
            get { return true; }
        }

        public string RdlcCopyright
        {
            get { return Resources.LabelCopyright; }
        }
	    #endregion
	}
}

/*
 * Declares the stored contract for one bank's EBICS connection. It holds the bank's identity
 * strings (host, user and partner IDs), a BkEBankState status, order IDs and dates for the INI,
 * HIA and HPB steps, and child lists of services, H003 option parameters, signers and signer
 * links. It extends both IBkEEbicsTransactable and VallaraTransactable, so an implementing object
 * takes part in Vallara transactions. Each of the six certificate roles is exposed twice: once as
 * a nullable Guid and once as a BkECertificatX509 object.
 */
namespace Eai.Services.BankEbics.Model.Bank
{
	using System; // ce using est utile car on ne peut pas construire Guid dans le inc.cs
	using System.Collections; // ce using est utile car on ne peut pas construire Guid dans le inc.cs
	using System.Xml.Schema;
	using System.Xml.XPath;
	using System.Xml.Xsl;
	using System.IO;
	using System.Xml.Serialization;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;

	using Valdera.Kernel;
	using Valdera.Kernel.DateTime;
	using Valdera.Kernel.Expressions;
	using Valdera.Kernel.Collections;
	using Valdera.Kernel.Meta;
	using Valdera.Kernel.Core;

    using Eai.Shell.Model;



	/// <summary>
	/// file read-only
	/// </summary>
	public interface BkEBankEbics:
		Eai.Services.BankEbics.Model.Main.IBkEEbicsTransactable,
		Valdera.Kernel.Meta.VallaraTransactable
	{
        // File read-only


        string Nom { get; set;  }
        string CodeBank { get; set;  }
        string ContactBank { get; set;  }
        /// <summary>
        /// StatusBank is settable, while the StatusLabelBank text below is get-only and cannot be
        /// assigned through this interface.
        /// </summary>
        BkEBankState StatusBank { get; set;  }
        string UrlBank { get; set;  }
        string HostID { get; set;  }
        string UserID { get; set;  }
        string PartnerID { get; set;  }
        /// <summary>
        /// A null value means no certificate is referenced for this role.
        /// </summary>
        System.Nullable<System.Guid> CertifE002 { get; set;  }
        /// <summary>
        /// Browsable(false) hides this object-valued property from designer property grids, while
        /// the matching Guid above stays visible.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        Eai.Services.BankEbics.Model.Bank.BkECertificatX509 CertificatX509_E002 { get; set;  }
        System.Nullable<System.Guid> CertifX002 { get; set;  }
        [System.ComponentModel.Browsable(false)]
        Eai.Services.BankEbics.Model.Bank.BkECertificatX509 CertificatX509_X002 { get; set;  }
        System.Nullable<System.Guid> CertifBankE002 { get; set;  }
        System.Nullable<System.Guid> CertifA005 { get; set;  }
        /// <summary>
        /// Order IDs are plain strings, one per initialisation order type; dates are kept only for
        /// INI and HIA, and there is no HPB date property.
        /// </summary>
        string OrderIDINI { get; set;  }
        string OrderIDHIA { get; set;  }
        string OrderIDHPB { get; set;  }
        Valdera.Kernel.DateTime.VallaraTimestamp DateINI { get; set;  }
        Valdera.Kernel.DateTime.VallaraTimestamp DateHIA { get; set;  }
        string StatusLabelBank { get;  }
        System.Nullable<System.Guid> CertifBankX002 { get; set;  }
        /// <summary>
        /// Takes a certificate role and a certificate and returns a BkEBankEbics, so calls can be
        /// chained.
        /// </summary>
        Eai.Services.BankEbics.Model.Bank.BkEBankEbics UpdateBankEbicsCertificat( Eai.Services.BankEbics.Model.Bank.BkETypeCertificat @type ,  Eai.Services.BankEbics.Model.Bank.BkECertificatX509 certificat );
        bool UpdateBankState( Eai.Services.BankEbics.Model.Bank.BkEBankState @status );
        /// <summary>
        /// Sets the editable bank fields in one call and takes five certificate roles as objects
        /// rather than Guids; the SSL bank certificate is not among its parameters.
        /// </summary>
        Eai.Services.BankEbics.Model.Bank.BkEBankEbics UpdateBankData( string codeBank ,  string contactBank ,  string hostID ,  string nom ,  string partnerID ,  string url ,  string userID ,  Eai.Services.BankEbics.Model.Bank.BkEBankState @status ,  Eai.Services.BankEbics.Model.Bank.BkECertificatX509 certifE002 ,  Eai.Services.BankEbics.Model.Bank.BkECertificatX509 certifX002 ,  Eai.Services.BankEbics.Model.Bank.BkECertificatX509 certifA005 ,  Eai.Services.BankEbics.Model.Bank.BkECertificatX509 certifBankE002 ,  Eai.Services.BankEbics.Model.Bank.BkECertificatX509 certifBankX002 ,  string libelle ,  string countryCode );
        string OrderID { get; set;  }
        System.Nullable<System.Guid> CertifBankSsl { get; set;  }
        [System.ComponentModel.Browsable(false)]
        Eai.Services.BankEbics.Model.Bank.BkECertificatX509 CertificatX509BankE002 { get; set;  }
        [System.ComponentModel.Browsable(false)]
        Eai.Services.BankEbics.Model.Bank.BkECertificatX509 CertificatX509_A005 { get; set;  }
        [System.ComponentModel.Browsable(false)]
        Eai.Services.BankEbics.Model.Bank.BkECertificatX509 CertificatX509BankX002 { get; set;  }
        [System.ComponentModel.Browsable(false)]
        Eai.Services.BankEbics.Model.Bank.BkECertificatX509 CertificatX509_BankSSL { get; set;  }
        string LibelleInitialisation { get; set;  }
        /// <summary>
        /// RsaKey, PSR, CountryCode and UseSSL3 are settable here and are also passed to
        /// SetOrderIdBank as useRSA, orderPSR, countryCode and useSsl3.
        /// </summary>
        bool RsaKey { get; set;  }
        string PSR { get; set;  }
        string LastError { get; set;  }
        bool IsBankDataOkForInitialisation { get; }
        Eai.Services.BankEbics.Model.Bank.BkEServiceBank CreateServiceBank( string nom ,  string typeFichier ,  string CheminFichier ,  string typeEbics ,  bool test ,  Eai.Services.BankEbics.Model.Bank.BkETypeSens mode ,  string mdpCode ,  bool print ,  Eai.Services.BankEbics.Model.Bank.BkETypeFichier tf ,  bool crlf ,  bool paramH003 ,  int nbSignatures ,  bool AjoutCRLFCFonb );
        bool IncrementBankOrder();
        /// <summary>
        /// The INI and HIA dates come in as nullable System.DateTime, whereas the DateINI and
        /// DateHIA properties hold VallaraTimestamp.
        /// </summary>
        bool SetOrderIdBank( string ini ,  string hia ,  string hpb ,  string orderId ,  string orderPSR ,  bool useRSA ,  System.Nullable<System.DateTime> dateIni ,  System.Nullable<System.DateTime> dateHia ,  string countryCode ,  bool useSsl3 );
        /// <summary>
        /// Services can be looked up in two ways: by name string here, or by Guid with
        /// GetFromServiceBank.
        /// </summary>
        Eai.Services.BankEbics.Model.Bank.BkEServiceBank GetServiceByName( string nomService );
        Eai.Services.BankEbics.Model.Bank.BkEServiceBank GetFromServiceBank( System.Guid identifiantBanque );
        string CountryCode { get; set;  }
        [System.ComponentModel.Browsable(false)]
        Valdera.Kernel.Collections.VallaraList<Eai.Services.BankEbics.Model.Bank.BkEServiceBank> ServiceBank { get; }
        System.Guid ClefPrimaire { get; }
        bool UseSSL3 { get; set;  }
        string CertificatA005File { get; set;  }
        bool SignatureExterne { get; set;  }
        bool UpdateBankSignatureExterne( bool useSecurite ,  string fileName );
        [System.ComponentModel.Browsable(false)]
        Valdera.Kernel.Collections.VallaraList<Eai.Services.BankEbics.Model.Bank.BkEParamOptionH003> ParamOptionH003 { get; }
        Eai.Services.BankEbics.Model.Bank.BkEParamOptionH003 GetFromParamOptionH003( System.Nullable<System.Guid> instanceIdExternBank );
        /// <summary>
        /// Returns a BkEBankEbicsToSignataireLink, and the bank reaches its signers both directly
        /// through Signataire and through Links, which GetFromLinks searches by signer instance ID.
        /// </summary>
        Eai.Services.BankEbics.Model.Bank.BkEBankEbicsToSignataireLink AddSignataire( Eai.Services.BankEbics.Model.Bank.BkESignataire signataire );
        [System.ComponentModel.Browsable(false)]
        Valdera.Kernel.Collections.VallaraList<Eai.Services.BankEbics.Model.Bank.BkESignataire> Signataire { get; }
        [System.ComponentModel.Browsable(false)]
        Valdera.Kernel.Collections.VallaraList<Eai.Services.BankEbics.Model.Bank.BkEBankEbicsToSignataireLink> Links { get; }
        Eai.Services.BankEbics.Model.Bank.BkEBankEbicsToSignataireLink GetFromLinks( System.Guid targetSignataireInstanceId );
    }
}

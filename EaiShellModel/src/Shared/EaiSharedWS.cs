/*
 * Declares shared model contracts: an enumeration of XSL transform types, a certificate
 * description, a portal process and a large manager interface. The manager and the portal process
 * point at each other through the PortailSage and Manager properties, so code holding either one
 * can reach the other. The manager groups several concerns. It builds portal service proxies and
 * authentication headers, compresses and XSL-transforms XML, and handles signatures and passwords.
 * It also gives create, lookup, query and delete access to logins, notification e-mails, event
 * logs, settings, XSL transforms and category options. Every member here is a signature; behaviour
 * lives in implementing classes.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using Sage.Shared.Core;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.XPath;
using System.Threading;
using System.IO;
using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Collections;

namespace Eai.Shell.Model.Shared
{
	#region Enumerations

	/// <summary>
	/// Enumeration of XSL transform kinds, backed by long; CreateXslTransform and GetXslTransform
	/// take a value of this type to tag or look up a stored transform.
	/// </summary>
	[EnumSqlType(typeof(long), ResourceManagerHolder=typeof(global::Eai.Shell.Model.Shared.EaiSharedBaseStrings))]
	[EnumOrderedMembersAttribute(true)]
	public enum EaiXslTransformTransformTypeEnum : long 
	{

		/// <summary>
		/// Each member carries a position that is separate from its numeric value: XslTva has value
		/// 1 but position 0, while None has value 0 but position 9.
		/// </summary>
		[EnumMemberPositionAttribute(0)]
		XslTva=1,
		[EnumMemberPositionAttribute(1)]
		XslDucs=2,
		[EnumMemberPositionAttribute(2)]
		XslTdfc=3,
		[EnumMemberPositionAttribute(3)]
		XslBanking=4,
		[EnumMemberPositionAttribute(4)]
		XslDads=5,
		[EnumMemberPositionAttribute(5)]
		XslDue=6,
		[EnumMemberPositionAttribute(6)]
		XslDna=7,
		[EnumMemberPositionAttribute(7)]
		XslIjss=8,
		[EnumMemberPositionAttribute(8)]
		XslDadsuAssur=9,
		/// <summary>
		/// None sits in the middle of the order even though its value is 0. Values 1 to 9 take
		/// positions 0 to 8 (position = value − 1), and values 10 to 17 take equal positions.
		/// </summary>
		[EnumMemberPositionAttribute(9)]
		None=0,
		/// <summary>
		/// From here on position and value match: XslIjssInscription is value 10 at position 10.
		/// </summary>
		[EnumMemberPositionAttribute(10)]
		XslIjssInscription=10,
		[EnumMemberPositionAttribute(11)]
		XslRibToIban=11,
		[EnumMemberPositionAttribute(12)]
		XslFacturage=12,
		[EnumMemberPositionAttribute(13)]
		XslDadsInscription=13,
		[EnumMemberPositionAttribute(14)]
		XslPaiement=14,
		[EnumMemberPositionAttribute(15)]
		XslAttestationEmployeur=15,
		[EnumMemberPositionAttribute(16)]
		XslEdiRequete=16,
		/// <summary>
		/// Last member, value 17 at position 17; a new member needs both an unused value and its
		/// own position, since the two are set independently.
		/// </summary>
		[EnumMemberPositionAttribute(17)]
		XslDsn=17
	}

	#endregion // Enumerations


	#region Interfaces

	/// <summary>
	/// Describes one X.509 certificate as plain values: issuer, subject, validity window, serial
	/// number, algorithm, version and where it is stored. GetListCertificat returns a list of
	/// these.
	/// </summary>
	public interface IEaiCertificatValue
	{
#pragma warning disable 108
		/// <summary>
		/// The raw certificate bytes can only be read, unlike most other properties here, which
		/// have setters.
		/// </summary>
		System.Byte[] Certificat { get;}
		/// <summary>
		/// Uses the framework StoreLocation enumeration, while GetListCertificat chooses the
		/// location with a plain bool named StoreLocationUser.
		/// </summary>
		global::System.Security.Cryptography.X509Certificates.StoreLocation LocationStore { get; set; }
		string Store { get; set; }
		bool HasPrivateKey { get; set; }
		string Issuer { get; set; }
		System.DateTime NotBefore { get; set; }
		System.DateTime NotAfter { get; set; }
		string SerialNumber { get; set; }
		string Subject { get; set; }
		string SignatureAlgorithm { get; set; }
		int Version { get; set; }
		/// <summary>
		/// Read-only like Certificat; every other member in between can also be set.
		/// </summary>
		string Handle { get; }
		#pragma warning restore 108
	}
	/// <summary>
	/// A process contract that adds web proxy lookup and a link back to the shared manager on top
	/// of IProcess.
	/// </summary>
	public interface IEaiPortailSage : Valdera.Kernel.Meta.IProcess

{

#pragma warning disable 108
		/// <summary>
		/// Returns the proxy to use for a given address, as a framework IWebProxy.
		/// </summary>
		System.Net.IWebProxy GetWebProxy (string adresse);
		/// <summary>
		/// Back reference to the manager; IEaiSharedManager.PortailSage points the other way.
		/// </summary>
		global::Eai.Shell.Model.Shared.IEaiSharedManager Manager { get; }
		#pragma warning restore 108
}

	/// <summary>
	/// Manager contract for the shared model, extending VallaraManager. Entity access follows one
	/// pattern. Each query exists with and without a leading PrinoraQueryContext, lookups go by
	/// Guid instanceId or by a natural key, and deletes that take a VallaraErrorContainer return a
	/// bool.
	/// </summary>
	public interface IEaiSharedManager : Valdera.Kernel.Meta.VallaraManager
	{

		#pragma warning disable 108
		/// <summary>
		/// Registers a thread with the manager; FreeThreadToKill takes no argument and acts on
		/// whatever has been registered.
		/// </summary>
		void AddThreadToKill (System.Threading.Thread t);
		void FreeThreadToKill ();
		/// <summary>
		/// Takes a SagePortal.AuthorizationInfo but returns the EdiPortal AuthenticationHeader. Two
		/// different AuthenticationHeader types with the same name exist in the EdiPortal and
		/// SagePortal namespaces, hence the fully qualified names.
		/// </summary>
		global::Eai.Shell.Model.EdiPortal.AuthenticationHeader GetEdiSendAuthenticationHeader (global::Eai.Shell.Model.SagePortal.AuthorizationInfo authorizationInfo);
		/// <summary>
		/// Builds the EdiPortal header for status calls from an operation key, both portal URLs and
		/// a method name, rather than from an AuthorizationInfo.
		/// </summary>
		global::Eai.Shell.Model.EdiPortal.AuthenticationHeader GetEdiStatusAuthenticationHeader (string operationKey, string sagePortalUrl, string trackingUrl, string methode);
		/// <summary>
		/// Returns the SagePortal header type, not the EdiPortal one used by the two methods above.
		/// </summary>
		global::Eai.Shell.Model.SagePortal.AuthenticationHeader GetSageAuthenticationHeader (string operationKey, string subOpe);
		global::Eai.Shell.Model.SagePortal.SagePortalService GetSageService (string adresse);
		global::Eai.Shell.Model.EdiPortal.EdiPortalService GetEdiService (string adresse);
		/// <summary>
		/// Counterpart of the two ZipXmlDocument overloads: takes a compressed document and returns
		/// the expanded one.
		/// </summary>
		global::System.Xml.XPath.IXPathNavigable UnZipXmlDocument (System.Xml.XPath.IXPathNavigable zippedDocument);
		global::System.Xml.XPath.IXPathNavigable ZipXmlDocument (System.Xml.XPath.IXPathNavigable document);
		/// <summary>
		/// Second compression entry point that starts from raw characters instead of an already
		/// parsed document.
		/// </summary>
		global::System.Xml.XPath.IXPathNavigable ZipXmlDocument (char[] text);
		/// <summary>
		/// Writes the transform result to a file path; an overload further down writes to a Stream
		/// instead, and TransformByXSL returns the result as a document.
		/// </summary>
		void TransformByXSLView (System.Xml.XPath.IXPathNavigable doc, string stylesheet, string fileOutput);
		/// <summary>
		/// Returns the transformed document rather than writing it out.
		/// </summary>
		global::System.Xml.XPath.IXPathNavigable TransformByXSL (System.Xml.XPath.IXPathNavigable doc, string stylesheet);
		global::Eai.Shell.Model.Main.IEaiMainManager MainManager { get; }
		/// <summary>
		/// The portal process, whose Manager property leads back to this interface.
		/// </summary>
		global::Eai.Shell.Model.Shared.IEaiPortailSage PortailSage { get; }
		void RemoveVolatileLogins (string identifiant);
		string GetNotificationEMails (global::Eai.Shell.Kernel.ServiceTypeEnum type, string reference);
		bool VerifyLogin ();
		string GetProductName ();
		global::Eai.Shell.Model.Shared.EaiLogin GetAuthorizationPortalLogin ();
		global::Eai.Shell.Model.Shared.EaiLogin CreateTmpPortalLogin (string loginName, string password, bool keepPassword);
		global::Eai.Shell.Model.Shared.EaiNotificationEMail UpdateNotificationEmail (string sbmId, string email, bool persistantEmail);
		global::Eai.Shell.Model.Shared.EaiNotificationEMail CreateNotificationEmail (global::Eai.Shell.Kernel.ServiceTypeEnum type, string email, bool persistantEmail, string reference);
		/// <summary>
		/// Full form of event logging, with separate user and error messages and an explicit
		/// VallaraTimestamp.
		/// </summary>
		global::Eai.Shell.Model.Shared.EaiEventLog LogEvent (string codeEvent, string itemIdentification, string serviceName, global::Eai.Shell.Model.Shared.EaiEventLogSeverityEnum severity, string userMessage, string errorMessage, global::Valdera.Kernel.DateTime.VallaraTimestamp stamp);
		/// <summary>
		/// Short form with no user message and no timestamp argument.
		/// </summary>
		global::Eai.Shell.Model.Shared.EaiEventLog LogEvent (string codeEvent, string itemIdentification, string serviceName, global::Eai.Shell.Model.Shared.EaiEventLogSeverityEnum severity, string errorMessage);
		global::Eai.Shell.Model.Shared.EaiConfigurationInfo LoadConnexionConfiguration ();
		void SaveConnexionConfiguration (global::Eai.Shell.Model.Shared.EaiConfigurationInfo configuration);
		/// <summary>
		/// Takes the same five inputs as ComputeSignature plus the signature to check, so a value
		/// produced by ComputeSignature can be checked with the same arguments.
		/// </summary>
		bool CompareSignature (string login, string password, string operationKey, System.DateTime stamp, string seed, string signature);
		string ComputeSignature (string login, string password, string operationKey, System.DateTime stamp, string seed);
		void CreatePortalLogin (string portalName, string loginName, string password, bool keepPassword);
		/// <summary>
		/// Four-argument overload that records a stylesheet of a given transform type; the
		/// parameterless CreateXslTransform near the end only creates the object.
		/// </summary>
		void CreateXslTransform (string authorisationUrl, string fileName, global::Eai.Shell.Model.Shared.EaiXslTransformTransformTypeEnum xslTransformType, string identificateur);
		bool TestConnectionEdiPortal (string adresse);
		string TestConnectionSagePortal (global::Eai.Shell.Model.Shared.EaiConfigurationInfo configuration, global::Eai.Shell.Model.Shared.EaiLogin testLogin);
		bool RetrieveFormTvaConfig (string adresse);
		bool RecoverPassword (string codeClient, string serialNumber, string emailresponse);
		void DeleteLogin (string serviceName);
		void DeleteLogin (global::Eai.Shell.Model.Shared.EaiLogin login);
		void DownloadAllStyleSheet ();
		bool DownloadStyleSheet (string fileName, bool bancaire);
		/// <summary>
		/// UnZipDocumentToByte and ZipBytesDocumentToString form a pair in which the compressed
		/// form travels as a string and the plain form as bytes.
		/// </summary>
		byte[] UnZipDocumentToByte (string innerText);
		string ZipBytesDocumentToString (byte[] document);
		/// <summary>
		/// Takes a seed, like the signature methods above; EncryptPassword takes only the password
		/// and returns an array of strings.
		/// </summary>
		string DecryptedPassword (string str, string seed);
		string[] EncryptPassword (string password);
		string ConvertTypeLabelToTypeString (string label);
		global::Eai.Shell.Model.Shared.EaiLogin CreateLogin (string serviceName, string login, string pwd, bool keep);
		/// <summary>
		/// GetEbicsRight and CountTransfertEbics share the same parameters and both return
		/// EbicsRights; CreateTransfertEbics builds the array elements they take.
		/// </summary>
		global::Eai.Shell.Model.SagePortal.EbicsRights GetEbicsRight (string urlWS, global::Eai.Shell.Model.SagePortal.EbicsTransfert[] tabTransfert, global::Eai.Shell.Model.SagePortal.ProductInfo productInfo);
		/// <summary>
		/// Builds one EbicsTransfert from bank, direction and type fields, for use in the arrays
		/// passed to GetEbicsRight and CountTransfertEbics.
		/// </summary>
		global::Eai.Shell.Model.SagePortal.EbicsTransfert CreateTransfertEbics (string codeBic, string identifiant, bool isTest, string resultat, string sens, string typeTransfert, string serviceType, string bankCode, string bankName, bool signataire);
		global::Eai.Shell.Model.SagePortal.EbicsRights CountTransfertEbics (string urlWS, global::Eai.Shell.Model.SagePortal.EbicsTransfert[] tabTransfert, global::Eai.Shell.Model.SagePortal.ProductInfo productInfo);
		string StyleSheetDir ();
		string DefaultSagePortalUrl ();
		bool NeedVerifyLoginPassword (string identifiant, string authorizationPortalName);
		void DeleteNotificationEMail (global::Eai.Shell.Model.Shared.EaiNotificationEMail Email);
		/// <summary>
		/// Uploads the stream under a name and reports success as a bool.
		/// </summary>
		bool DataUpload (string refName, global::System.IO.Stream refStream);
		/// <summary>
		/// The stream is passed by ref, so an implementation may assign a different Stream object
		/// back to the caller's variable.
		/// </summary>
		bool DataDownload (string refName, ref global::System.IO.Stream refStream);
		/// <summary>
		/// Overload that takes an XmlDocument and writes the result into an open Stream instead of
		/// a file path.
		/// </summary>
		void TransformByXSLView (System.Xml.XmlDocument doc, string stylesheet, System.IO.Stream outputFile);
		bool TestServeur ();
		global::Eai.Shell.Model.Shared.EaiCategoryOption CreateCategory (string Name, string Valeur);
		/// <summary>
		/// Three of the filters are nullable bools, so each can be passed with no value in addition
		/// to true or false.
		/// </summary>
		System.Collections.Generic.List<global::Eai.Shell.Model.Shared.IEaiCertificatValue> GetListCertificat (string store, bool StoreLocationUser, bool? hasPrivateKey, bool? ExportPrivateKey, bool? withAutority);
		void DeleteLogEvents (string[] tabIdentifiant);
		bool IsServerNotFailed ();
		bool FileExist (string fileName, bool fromDataRacine);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiEventLog> GetAllEventLogs ();
		/// <summary>
		/// Same query as the parameterless overload above, run within the given query context; this
		/// pairing repeats for every query method below.
		/// </summary>
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiEventLog> GetAllEventLogs (global::Valdera.Kernel.Meta.PrinoraQueryContext queryContext);
		global::Eai.Shell.Model.Shared.EaiEventLog GetEventLog (string sBMId);
		/// <summary>
		/// Delete returns a bool and takes a VallaraErrorContainer for reporting, the pattern
		/// shared by every Delete that takes an error container.
		/// </summary>
		bool DeleteEventLog (global::Eai.Shell.Model.Shared.EaiEventLog eventLog, global::Valdera.Kernel.Core.VallaraErrorContainer errorContainer);
		/// <summary>
		/// Free-form query taking three strings for the condition, distinct fields and sort order.
		/// </summary>
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiEventLog> GetEventLogs (string suchThat, string distinctOn, string sortedBy);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiEventLog> GetEventLogs (global::Valdera.Kernel.Meta.PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		global::Eai.Shell.Model.Shared.EaiEventLog GetEventLog (global::System.Guid instanceId);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiEventLog> GetEventLogByByIdentifiant (string itemIdentification);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiEventLog> GetEventLogByByIdentifiant (global::Valdera.Kernel.Meta.PrinoraQueryContext queryContext, string itemIdentification);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiXslTransform> GetXslTransforms ();
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiXslTransform> GetXslTransforms (global::Valdera.Kernel.Meta.PrinoraQueryContext queryContext);
		/// <summary>
		/// Looks up a transform by its type enumeration value, so the type works as a natural key
		/// beside the Guid lookup.
		/// </summary>
		global::Eai.Shell.Model.Shared.EaiXslTransform GetXslTransform (global::Eai.Shell.Model.Shared.EaiXslTransformTransformTypeEnum transformType);
		bool DeleteXslTransform (global::Eai.Shell.Model.Shared.EaiXslTransform xslTransform, global::Valdera.Kernel.Core.VallaraErrorContainer errorContainer);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiXslTransform> GetXslTransforms (string suchThat, string distinctOn, string sortedBy);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiXslTransform> GetXslTransforms (global::Valdera.Kernel.Meta.PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		global::Eai.Shell.Model.Shared.EaiXslTransform GetXslTransform (global::System.Guid instanceId);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiSetting> GetAllSettings ();
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiSetting> GetAllSettings (global::Valdera.Kernel.Meta.PrinoraQueryContext queryContext);
		/// <summary>
		/// Settings are looked up by a string key.
		/// </summary>
		global::Eai.Shell.Model.Shared.EaiSetting GetSetting (string key);
		bool DeleteSetting (global::Eai.Shell.Model.Shared.EaiSetting setting, global::Valdera.Kernel.Core.VallaraErrorContainer errorContainer);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiSetting> GetSettings (string suchThat, string distinctOn, string sortedBy);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiSetting> GetSettings (global::Valdera.Kernel.Meta.PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		global::Eai.Shell.Model.Shared.EaiSetting GetSetting (global::System.Guid instanceId);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiLogin> GetAllLogins ();
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiLogin> GetAllLogins (global::Valdera.Kernel.Meta.PrinoraQueryContext queryContext);
		global::Eai.Shell.Model.Shared.EaiLogin GetLogin (string sBMId);
		/// <summary>
		/// Third DeleteLogin overload. The two above take a service name or a login and return
		/// nothing, while this one reports through an error container and returns a bool.
		/// </summary>
		bool DeleteLogin (global::Eai.Shell.Model.Shared.EaiLogin login, global::Valdera.Kernel.Core.VallaraErrorContainer errorContainer);
		global::Eai.Shell.Model.Shared.EaiLogin GetLoginByServiceName (string serviceName);
		/// <summary>
		/// Matches on four values at once, including the keepPassword flag and a user name.
		/// </summary>
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiLogin> GetLoginByLogin_ServiceName (string login, string serviceName, bool keepPassword, string user);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiLogin> GetLoginByLogin_ServiceName (global::Valdera.Kernel.Meta.PrinoraQueryContext queryContext, string login, string serviceName, bool keepPassword, string user);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiLogin> GetLogins (string suchThat, string distinctOn, string sortedBy);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiLogin> GetLogins (global::Valdera.Kernel.Meta.PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		global::Eai.Shell.Model.Shared.EaiLogin GetLogin (global::System.Guid instanceId);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiNotificationEMail> GetAllNotificationEMails ();
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiNotificationEMail> GetAllNotificationEMails (global::Valdera.Kernel.Meta.PrinoraQueryContext queryContext);
		global::Eai.Shell.Model.Shared.EaiNotificationEMail GetNotificationEMail (string sBMId);
		bool DeleteNotificationEMail (global::Eai.Shell.Model.Shared.EaiNotificationEMail notificationEMail, global::Valdera.Kernel.Core.VallaraErrorContainer errorContainer);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiNotificationEMail> GetNotificationEMailByType (global::Eai.Shell.Kernel.ServiceTypeEnum type);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiNotificationEMail> GetNotificationEMailByType (global::Valdera.Kernel.Meta.PrinoraQueryContext queryContext, global::Eai.Shell.Kernel.ServiceTypeEnum type);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiNotificationEMail> GetNotificationEMailByEmail_Type (string eMail, global::Eai.Shell.Kernel.ServiceTypeEnum type);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiNotificationEMail> GetNotificationEMailByEmail_Type (global::Valdera.Kernel.Meta.PrinoraQueryContext queryContext, string eMail, global::Eai.Shell.Kernel.ServiceTypeEnum type);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiNotificationEMail> GetNotificationEMails (string suchThat, string distinctOn, string sortedBy);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiNotificationEMail> GetNotificationEMails (global::Valdera.Kernel.Meta.PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		global::Eai.Shell.Model.Shared.EaiNotificationEMail GetNotificationEMail (global::System.Guid instanceId);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiCategoryOption> GetAllCategoryOptions ();
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiCategoryOption> GetAllCategoryOptions (global::Valdera.Kernel.Meta.PrinoraQueryContext queryContext);
		global::Eai.Shell.Model.Shared.EaiCategoryOption GetCategoryOption (global::System.Guid instanceId);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiCategoryOption> GetCategoryOptions (string suchThat, string distinctOn, string sortedBy);
		global::Valdera.Kernel.Collections.VallaraList<global::Eai.Shell.Model.Shared.EaiCategoryOption> GetCategoryOptions (global::Valdera.Kernel.Meta.PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		/// <summary>
		/// Parameterless factories, one for each of the six entity types the manager handles.
		/// </summary>
		global::Eai.Shell.Model.Shared.EaiEventLog CreateEventLog ();
		global::Eai.Shell.Model.Shared.EaiXslTransform CreateXslTransform ();
		global::Eai.Shell.Model.Shared.EaiSetting CreateSetting ();
		global::Eai.Shell.Model.Shared.EaiLogin CreateLogin ();
		global::Eai.Shell.Model.Shared.EaiNotificationEMail CreateNotificationEMail ();
		global::Eai.Shell.Model.Shared.EaiCategoryOption CreateCategoryOption ();
		#pragma warning restore 108
}

	/// <summary>
	/// Parameterless void delegate.
	/// </summary>
	public delegate void SuiviVisuel ();
	#endregion // Interfaces

}

/*
 * Keeps the shell's shared records (logins, notification addresses, event log entries, settings,
 * category options and style sheet records) through the cache database's generic instance calls,
 * and keeps the connection configuration and uploaded data as files under the common data folder.
 * The nested Factory builds the manager and the six sub factories that the create and lookup
 * methods reach through _f. Writes open a VallaraTransactionScope and commit, then read the record
 * back through its index so the caller gets the stored instance. Style sheet and form downloads
 * build a new portal proxy on each call and write what it returns to disk; the style sheet path
 * first reads the portal address from the saved connection configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Eai.Shell.Kernel;
using Eai.Shell.Model.Main;
using Eai.Shell.Model.Services;
using Eai.Shell.Model.Shared;
using Eai.Shell.Bizlog.Main;
using SagePortal = Eai.Shell.Model.SagePortal;
using EdiPortal = Eai.Shell.Model.EdiPortal;

namespace Eai.Shell.Bizlog.Shared
{
	/// <summary>
	/// The shared manager of the shell: logins, notification e-mails, the event log, settings,
	/// category options and style sheets, in the cache database; the connection configuration in
	/// the common data folder.
	/// </summary>
	[Serializable]
	public sealed class EaiSharedManager : VallaraManagerObject, IEaiSharedManager
	{
		/// <summary>
		/// Builds the shared manager and holds the models of its record types. The manager's
		/// constructor is private, so NewInstance here is the only way to create one.
		/// </summary>
		[Serializable]
		public sealed class Factory : EaiSharedManagerModel
		{
			internal Factory(VallaraBaseWorld world) : base(world, typeof(EaiSharedManager), "EaiSharedManager", "SharedManager")
			{
			}

			/// <summary>
			/// Each model set here is the one that the manager's matching Create, Get and Delete
			/// methods pass to CreateInstance and to the index lookups through _f.
			/// </summary>
			protected override void InitSubFactories()
			{
				EventLogModel = new EaiEventLogObject.Factory(WorldObject);
				XslTransformModel = new EaiXslTransformObject.Factory(WorldObject);
				SettingModel = new EaiSettingObject.Factory(WorldObject);
				LoginModel = new EaiLoginObject.Factory(WorldObject);
				NotificationEMailModel = new EaiNotificationEMailObject.Factory(WorldObject);
				CategoryOptionModel = new EaiCategoryOptionObject.Factory(WorldObject);
			}

			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new EaiSharedManager(this, mainMng);
			}
		}

		/// <summary>
		/// Both the load and the save of the connection configuration join this name to the common
		/// data folder, so they stay on the same file.
		/// </summary>
		private const string ConnexionConfigurationFile = "ConnexionConfiguration.xml";

		/// <summary>
		/// Threads registered for FreeThreadToKill to abort; the field is left out when the manager
		/// is serialized. The list itself is the lock object for both thread methods.
		/// </summary>
		[NonSerialized]
		private List<Thread> _threadsToKill = new List<Thread>();

		private EaiSharedManager(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng)
		{
		}

		/// <summary>
		/// The factory this manager was built with, cast back so that its sub factories can be
		/// reached.
		/// </summary>
		private Factory _f { get { return (Factory)GetFactory(); } }

		private VallaraCache _cache { get { return ((PrinoraBaseMainManager)VallaraMainManager).Cache; } }

		public IEaiMainManager MainManager { get { return (IEaiMainManager)VallaraMainManager; } }

		public IEaiPortailSage PortailSage { get { return null; } }

		#region Threads
		/// <summary>
		/// Only records the thread; it is not started or checked here, and the same thread added
		/// twice is stored twice.
		/// </summary>
		public void AddThreadToKill(Thread t)
		{
			lock (_threadsToKill)
				_threadsToKill.Add(t);
		}

		/// <summary>Aborts the registered threads that still run, and forgets them all.</summary>
		public void FreeThreadToKill()
		{
			// Holding the lock for the whole pass keeps AddThreadToKill from changing the list
			// during the foreach, which would otherwise throw.
			lock (_threadsToKill)
			{
				foreach (Thread t in _threadsToKill)
					if (t.IsAlive)
						t.Abort();
				// The list is cleared after the pass, so finished threads are dropped too and a
				// second call does nothing until new threads are added.
				_threadsToKill.Clear();
			}
		}
		#endregion

		#region Logins
		public string GetProductName()
		{
			return ServiceCapabilities.Instance.ProductName;
		}

		/// <summary>
		/// Null when no login is stored under the authorization portal's service name.
		/// </summary>
		public EaiLogin GetAuthorizationPortalLogin()
		{
			return GetLoginByServiceName(ServiceCapabilities.Instance.AuthorizationPortalName);
		}

		/// <summary>True when the authorization portal has a login with its password.</summary>
		public bool VerifyLogin()
		{
			// Password holds the encrypted text, so this checks that a password is stored, not
			// that it is correct; a login saved with an empty password fails, because
			// DecryptPassword stores an empty one as empty.
			EaiLogin login = GetAuthorizationPortalLogin();
			return login != null && !string.IsNullOrEmpty(login.Login) && !string.IsNullOrEmpty(login.Password);
		}

		/// <summary>
		/// Looks up the declaration's own login, whose service name is the portal name followed by
		/// the identifiant; e.g. portal P and identifiant 42 give P42. Returns true when there is
		/// no such login or it carries no password.
		/// </summary>
		public bool NeedVerifyLoginPassword(string identifiant, string authorizationPortalName)
		{
			EaiLogin login = GetLoginByServiceName(authorizationPortalName + identifiant);
			return login == null || string.IsNullOrEmpty(login.Password);
		}

		public EaiLogin CreateTmpPortalLogin(string loginName, string password, bool keepPassword)
		{
			return CreateLogin(ServiceCapabilities.Instance.AuthorizationPortalName, loginName, password, keepPassword);
		}

		/// <summary>
		/// A null portalName falls back to the authorization portal; the stored login is not
		/// returned.
		/// </summary>
		public void CreatePortalLogin(string portalName, string loginName, string password, bool keepPassword)
		{
			CreateLogin(portalName ?? ServiceCapabilities.Instance.AuthorizationPortalName, loginName, password, keepPassword);
		}

		/// <summary>Creates the login of the service, or changes the one it has.</summary>
		public EaiLogin CreateLogin(string serviceName, string login, string pwd, bool keep)
		{
			// When a login with this service name is found, ModifyLogin rewrites it inside its own
			// transaction scope and no second record is made.
			EaiLogin existing = GetLoginByServiceName(serviceName);
			if (existing != null)
			{
				existing.ModifyLogin(serviceName, login, pwd, keep);
				// Reads the record back through the index so the caller gets it as stored after
				// the change.
				return GetLoginByServiceName(serviceName);
			}
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
				// A new record gets a fresh GUID as SBMId and the current user name from
				// Environment as User. Setting DecryptPassword encrypts the password with a new
				// seed before it is stored.
				EaiLoginObject created = (EaiLoginObject)CreateInstance(_f.LoginModel);
				created.SBMId = Guid.NewGuid().ToString();
				created.ServiceName = serviceName;
				created.Login = login;
				created.DecryptPassword = pwd;
				created.KeepPassword = keep;
				created.User = Environment.UserName;
				scope.Commit();
			}
			// The read-back runs after the scope has closed, so it sees the committed record.
			return GetLoginByServiceName(serviceName);
		}

		/// <summary>
		/// Deletes the logins whose password is not to be kept once the send of the declaration identifiant is done,
		/// its own (the portal's name followed by the declaration's id) with them; the other declarations' own stay
		/// for their send.
		/// </summary>
		public void RemoveVolatileLogins(string identifiant)
		{
			// With portal P and identifiant 42, the non-kept logins P and P42 are deleted, P17
			// stays for the send of declaration 17, and any login whose name does not start with
			// P, such as X, is deleted too. The prefix test is ordinal, so case counts.
			string portal = ServiceCapabilities.Instance.AuthorizationPortalName;
			foreach (EaiLogin login in GetLogins("KeepPassword = false", null, null))
				if (login.ServiceName == portal || login.ServiceName == portal + identifiant || !login.ServiceName.StartsWith(portal, StringComparison.Ordinal))
					DeleteLogin(login);
		}

		/// <summary>
		/// Does nothing when the service has no login.
		/// </summary>
		public void DeleteLogin(string serviceName)
		{
			EaiLogin login = GetLoginByServiceName(serviceName);
			if (login != null)
				DeleteLogin(login);
		}

		public void DeleteLogin(EaiLogin login)
		{
			// Uses a fresh error container that the caller does not see.
			DeleteLogin(login, new VallaraErrorContainer());
		}

		/// <summary>
		/// Wrapper over EaiPasswordCipher; the seed must be the one that was stored with the
		/// encrypted text.
		/// </summary>
		public string DecryptedPassword(string str, string seed)
		{
			return EaiPasswordCipher.Decrypt(str, seed);
		}

		/// <summary>
		/// Returns the encrypted text and its new seed. Each call draws a new seed, so the same
		/// password encrypts differently every time.
		/// </summary>
		public string[] EncryptPassword(string password)
		{
			return EaiPasswordCipher.Encrypt(password);
		}
		#endregion

		#region Notification e-mails
		/// <summary>
		/// The persistent address of the service type, else the one tied to the reference; null when
		/// there is none.
		/// </summary>
		public string GetNotificationEMails(ServiceTypeEnum type, string reference)
		{
			string tied = null;
			// A persistent address is returned at once, in the order the type index gives them;
			// otherwise the last address whose IdentifiantRattachement equals reference is kept.
			// E.g. a tied to R1 then b persistent gives b; a tied to R1 then c tied to R1, with
			// reference R1, gives c. A null reference never matches, so then only a persistent
			// address can come back.
			foreach (EaiNotificationEMail email in GetNotificationEMailByType(type))
			{
				if (email.Persistent)
					return email.EMail;
				if (reference != null && reference == email.IdentifiantRattachement)
					tied = email.EMail;
			}
			return tied;
		}

		public EaiNotificationEMail CreateNotificationEmail(ServiceTypeEnum type, string email, bool persistantEmail, string reference)
		{
			// The id is made before the scope so the record can be read back by it after the
			// commit.
			string sbmId = Guid.NewGuid().ToString();
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
				EaiNotificationEMailObject created = (EaiNotificationEMailObject)CreateInstance(_f.NotificationEMailModel);
				created.SBMId = sbmId;
				created.EMail = email;
				created.Type = type;
				created.Persistent = persistantEmail;
				created.IdentifiantRattachement = reference;
				scope.Commit();
			}
			return GetNotificationEMail(sbmId);
		}

		/// <summary>
		/// Only the address and the persistent flag change; type and IdentifiantRattachement stay
		/// as they are. Returns null, writing nothing, when sbmId matches no record.
		/// </summary>
		public EaiNotificationEMail UpdateNotificationEmail(string sbmId, string email, bool persistantEmail)
		{
			EaiNotificationEMail existing = GetNotificationEMail(sbmId);
			if (existing == null)
				return null;
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
				existing.EMail = email;
				existing.Persistent = persistantEmail;
				scope.Commit();
			}
			return GetNotificationEMail(sbmId);
		}

		public void DeleteNotificationEMail(EaiNotificationEMail Email)
		{
			// Fresh error container, not handed back to the caller.
			DeleteNotificationEMail(Email, new VallaraErrorContainer());
		}
		#endregion

		#region Event log
		public EaiEventLog LogEvent(string codeEvent, string itemIdentification, string serviceName, EaiEventLogSeverityEnum severity, string errorMessage)
		{
			// Short form with no user message, so the description is errorMessage alone; the stamp
			// is a new VallaraTimestamp.
			return LogEvent(codeEvent, itemIdentification, serviceName, severity, null, errorMessage, new VallaraTimestamp());
		}

		/// <summary>Writes an event; its description is the user message, then the error message.</summary>
		public EaiEventLog LogEvent(string codeEvent, string itemIdentification, string serviceName, EaiEventLogSeverityEnum severity, string userMessage, string errorMessage, VallaraTimestamp stamp)
		{
			// E.g. user message Send failed and error Timeout give Send failed : Timeout. An empty
			// user message gives Timeout, and an empty error gives Send failed. When both are
			// empty the result is errorMessage as passed, which _cut turns into an empty string if
			// it is null.
			string description = string.IsNullOrEmpty(userMessage) ? errorMessage : (string.IsNullOrEmpty(errorMessage) ? userMessage : userMessage + " : " + errorMessage);
			// A null stamp means now. The moment is later split into a date and a whole-second
			// time, so milliseconds are dropped.
			System.DateTime at = stamp == null ? System.DateTime.Now : stamp.ToDateTime();
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
				EaiEventLogObject created = (EaiEventLogObject)CreateInstance(_f.EventLogModel);
				string sbmId = Guid.NewGuid().ToString();
				created.SBMId = sbmId;
				// Each text field is cut to its stored length, 50 characters for the code and 512
				// for the others; null becomes empty.
				created.CodeEvent = _cut(codeEvent, 50);
				created.ItemIdentification = _cut(itemIdentification, 512);
				created.Service = _cut(serviceName, 512);
				created.Severity = severity;
				created.Description = _cut(description, 512);
				created.CreationDate = new VallaraDate(at.Year, at.Month, at.Day);
				created.CreationTime = new VallaraTime(at.Hour, at.Minute, at.Second);
				created.SaveFolder = "";
				scope.Commit();
				// Read back by the SBMId made above, inside the scope but after Commit.
				return GetEventLog(sbmId);
			}
		}

		public void DeleteLogEvents(string[] tabIdentifiant)
		{
			// For each identifiant, every event whose ItemIdentification equals it is deleted; an
			// identifiant with no events is passed over. A null array throws.
			foreach (string id in tabIdentifiant)
				foreach (EaiEventLog e in GetEventLogByByIdentifiant(id))
					DeleteEventLog(e, new VallaraErrorContainer());
		}

		private static string _cut(string s, int max)
		{
			// E.g. a 600-character text with max 512 keeps its first 512 characters; shorter text
			// is kept whole, and null gives an empty string.
			return s != null && s.Length > max ? s.Substring(0, max) : (s ?? "");
		}
		#endregion

		#region Connection configuration and files
		/// <summary>
		/// The connection configuration saved in the common data folder, or a new one.
		/// </summary>
		public EaiConfigurationInfo LoadConnexionConfiguration()
		{
			// Load and save use the same path: the common data folder joined with the fixed file
			// name.
			string path = Path.Combine(VallaraApplicationData.CommonFolder, ConnexionConfigurationFile);
			if (File.Exists(path))
			{
				XmlDocument doc = new XmlDocument();
				// With no resolver, external resources named in the file, such as a DTD or
				// external entities, are not fetched while it loads.
				doc.XmlResolver = null;
				doc.Load(path);
				// Rebuilds the configuration from the root element of the file.
				return (EaiConfigurationInfo)EaiConfigurationInfo.FACTORY.CreateFromXmlElement(EaiWorld.Instance, null, doc.DocumentElement);
			}
			// A missing file gives a new empty configuration; nothing is written to disk here.
			return new EaiConfigurationInfo(null);
		}

		public void SaveConnexionConfiguration(EaiConfigurationInfo configuration)
		{
			// Creates the folder on the first save and leaves an existing one as it is; Save then
			// overwrites any earlier file.
			Directory.CreateDirectory(VallaraApplicationData.CommonFolder);
			configuration.ToXmlDocument().Save(Path.Combine(VallaraApplicationData.CommonFolder, ConnexionConfigurationFile));
		}

		/// <summary>Stores the stream under the common data folder, at the referenced path.</summary>
		public bool DataUpload(string refName, Stream refStream)
		{
			// Leading backslashes of refName are dropped, so \in\a.xml and in\a.xml both map to
			// the folder in under the common data folder. Any subfolders named in the path are
			// created.
			string path = _dataPath(refName);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// FileMode.Create replaces an existing file. The copy starts at the stream's current
			// position, and the stream is left open for the caller.
			using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
				refStream.CopyTo(fs);
			// Every path that does not throw returns true; failures come out only as exceptions.
			return true;
		}

		/// <summary>Opens the referenced file of the common data folder into refStream.</summary>
		public bool DataDownload(string refName, ref Stream refStream)
		{
			string path = _dataPath(refName);
			// A missing file returns false and leaves refStream as it was.
			if (!File.Exists(path))
				return false;
			// The opened stream belongs to the caller, who must dispose of it to release the file.
			refStream = new FileStream(path, FileMode.Open, FileAccess.Read);
			return true;
		}

		public bool FileExist(string fileName, bool fromDataRacine)
		{
			// With fromDataRacine the name is taken under the common data folder; otherwise it is
			// used as given.
			return File.Exists(fromDataRacine ? _dataPath(fileName) : fileName);
		}

		private static string _dataPath(string refName)
		{
			// Joins with a backslash, so the result is a Windows-style path; a null refName
			// throws.
			return VallaraApplicationData.CommonFolder + "\\" + refName.TrimStart('\\');
		}

		public string StyleSheetDir()
		{
			// Folder that DownloadStyleSheet writes into.
			return VallaraApplicationData.CommonFolder + "\\StyleSheets";
		}

		/// <summary>The authorization portal's address of the connection configuration, else of the program's settings.</summary>
		public string DefaultSagePortalUrl()
		{
			// Reads the configuration file on each call. An empty or missing DeclarationSageUrl
			// falls back to the Url that a new SagePortalService carries.
			string url = LoadConnexionConfiguration().DeclarationSageUrl;
			return string.IsNullOrEmpty(url) ? new SagePortal.SagePortalService().Url : url;
		}
		#endregion

		#region Style sheets
		/// <summary>Downloads again the style sheets whose expiry date has passed.</summary>
		public void DownloadAllStyleSheet()
		{
			// Compared against today's date: a record with no expiry date, or one dated before
			// today, is fetched again. A record made by CreateXslTransform carries the day it was
			// made, so it is fetched again from the next day on.
			VallaraDate today = new VallaraDate();
			foreach (EaiXslTransform transform in GetXslTransforms())
				if (transform.ExpirationDate == null || transform.ExpirationDate.CompareTo(today) < 0)
					DownloadStyleSheet(transform.TransformType.ToString() + ".xsl", false);
		}

		/// <summary>Fetches the style sheet from the portal into the style sheet folder.</summary>
		public bool DownloadStyleSheet(string fileName, bool bancaire)
		{
			// Builds a proxy to the configured portal on each call and asks it for the named
			// sheet.
			SagePortal.TransformationInfo info = GetSageService(DefaultSagePortalUrl()).GetPortalXslStyleSheet(fileName);
			// No answer or no content returns false and leaves any existing file untouched.
			if (info == null || info.Content == null)
				return false;
			Directory.CreateDirectory(StyleSheetDir());
			// Written under the file name that was asked for, replacing an older copy.
			File.WriteAllText(Path.Combine(StyleSheetDir(), fileName), info.Content);
			return true;
		}

		/// <summary>
		/// Fetches the VAT form tool's form solution from the portal into the file that the tool loads;
		/// false when the portal has none.
		/// </summary>
		public bool RetrieveFormTvaConfig(string adresse)
		{
			// Asks the portal at adresse for the form configuration; a missing answer or empty
			// data returns false without writing anything.
			SagePortal.PortalXmlData data = GetSageService(adresse).GetPortalXmlData(SagePortal.XmlDataId.FormTvaConfig);
			if (data == null || data.Data == null)
				return false;
			// A fixed folder under the machine-wide common application data folder, created if
			// needed; the file in it is overwritten each time.
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Sage", "FormTvaAx");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "F3310CA3.xml"), data.Data.OuterXml);
			return true;
		}

		public SagePortal.SagePortalService GetSageService(string adresse)
		{
			// A new proxy on each call, pointed at adresse; the caller owns it.
			SagePortal.SagePortalService service = new SagePortal.SagePortalService();
			service.Url = adresse;
			return service;
		}

		public EdiPortal.EdiPortalService GetEdiService(string adresse)
		{
			EdiPortal.EdiPortalService service = new EdiPortal.EdiPortalService();
			service.Url = adresse;
			return service;
		}

		/// <summary>Records the style sheet of the type (DownloadAllStyleSheet refreshes it once expired) and fetches it from the portal.</summary>
		public void CreateXslTransform(string authorisationUrl, string fileName, EaiXslTransformTransformTypeEnum xslTransformType, string identificateur)
		{
			// One record per transform type is made here: only when none exists, with today as its
			// expiry date. An existing record is left unchanged, and the sheet is downloaded in
			// both cases.
			if (GetXslTransform(xslTransformType) == null)
				using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
				{
					EaiXslTransformObject created = (EaiXslTransformObject)CreateInstance(_f.XslTransformModel);
					created.TransformType = xslTransformType;
					created.ExpirationDate = new VallaraDate();
					scope.Commit();
				}
			DownloadStyleSheet(fileName, false);
		}
		#endregion

		#region Category options
		public EaiCategoryOption CreateCategory(string Name, string Valeur)
		{
			// Creates the option in its own transaction, then reads back the first option with
			// that name. When several options share the name, the one returned may be an earlier
			// one.
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
				EaiCategoryOptionObject created = (EaiCategoryOptionObject)CreateInstance(_f.CategoryOptionModel);
				created.Name = Name;
				created.StringValue = Valeur;
				scope.Commit();
			}
			return GetCategoryOptions("Name = " + VallaraString.Quote(Name), null, null).FirstElement;
		}
		#endregion

		#region Portal operations that this program does not call
		private static NotSupportedException _notCalled(string name)
		{
			return new NotSupportedException("EaiSharedManager." + name + " is not used by this program");
		}

		public EdiPortal.AuthenticationHeader GetEdiSendAuthenticationHeader(SagePortal.AuthorizationInfo authorizationInfo) { throw _notCalled("GetEdiSendAuthenticationHeader"); }
		public EdiPortal.AuthenticationHeader GetEdiStatusAuthenticationHeader(string operationKey, string sagePortalUrl, string trackingUrl, string methode) { throw _notCalled("GetEdiStatusAuthenticationHeader"); }
		public SagePortal.AuthenticationHeader GetSageAuthenticationHeader(string operationKey, string subOpe) { throw _notCalled("GetSageAuthenticationHeader"); }
		public IXPathNavigable UnZipXmlDocument(IXPathNavigable zippedDocument) { throw _notCalled("UnZipXmlDocument"); }
		public IXPathNavigable ZipXmlDocument(IXPathNavigable document) { throw _notCalled("ZipXmlDocument"); }
		public IXPathNavigable ZipXmlDocument(char[] text) { throw _notCalled("ZipXmlDocument"); }
		public void TransformByXSLView(IXPathNavigable doc, string stylesheet, string fileOutput) { throw _notCalled("TransformByXSLView"); }
		public IXPathNavigable TransformByXSL(IXPathNavigable doc, string stylesheet) { throw _notCalled("TransformByXSL"); }
		public void TransformByXSLView(XmlDocument doc, string stylesheet, Stream outputFile) { throw _notCalled("TransformByXSLView"); }
		public bool CompareSignature(string login, string password, string operationKey, System.DateTime stamp, string seed, string signature) { throw _notCalled("CompareSignature"); }
		public string ComputeSignature(string login, string password, string operationKey, System.DateTime stamp, string seed) { throw _notCalled("ComputeSignature"); }
		public bool TestConnectionEdiPortal(string adresse) { throw _notCalled("TestConnectionEdiPortal"); }
		public string TestConnectionSagePortal(EaiConfigurationInfo configuration, EaiLogin testLogin) { throw _notCalled("TestConnectionSagePortal"); }
		public bool RecoverPassword(string codeClient, string serialNumber, string emailresponse) { throw _notCalled("RecoverPassword"); }
		public byte[] UnZipDocumentToByte(string innerText) { throw _notCalled("UnZipDocumentToByte"); }
		public string ZipBytesDocumentToString(byte[] document) { throw _notCalled("ZipBytesDocumentToString"); }
		public string ConvertTypeLabelToTypeString(string label) { throw _notCalled("ConvertTypeLabelToTypeString"); }
		public SagePortal.EbicsRights GetEbicsRight(string urlWS, SagePortal.EbicsTransfert[] tabTransfert, SagePortal.ProductInfo productInfo) { throw _notCalled("GetEbicsRight"); }
		public SagePortal.EbicsTransfert CreateTransfertEbics(string codeBic, string identifiant, bool isTest, string resultat, string sens, string typeTransfert, string serviceType, string bankCode, string bankName, bool signataire) { throw _notCalled("CreateTransfertEbics"); }
		public SagePortal.EbicsRights CountTransfertEbics(string urlWS, SagePortal.EbicsTransfert[] tabTransfert, SagePortal.ProductInfo productInfo) { throw _notCalled("CountTransfertEbics"); }
		public bool TestServeur() { return true; }
		public bool IsServerNotFailed() { return true; }
		public List<IEaiCertificatValue> GetListCertificat(string store, bool StoreLocationUser, bool? hasPrivateKey, bool? ExportPrivateKey, bool? withAutority) { throw _notCalled("GetListCertificat"); }
		#endregion

		#region Entity access
		/// <summary>
		/// Each record type follows one pattern. GetAll returns all records, the string id
		/// overloads go through the SecondaryKey index, and the Guid overloads go through the
		/// primary key. The suchThat overloads pass the filter, distinctOn and sortedBy texts to
		/// GetAllInstances.
		/// </summary>
		public VallaraList<EaiEventLog> GetAllEventLogs() { return (VallaraList<EaiEventLog>)GetAllInstances(_f.ColEventLogProperty); }
		public VallaraList<EaiEventLog> GetAllEventLogs(PrinoraQueryContext queryContext) { return (VallaraList<EaiEventLog>)GetAllInstances(queryContext, _f.ColEventLogProperty); }
		public EaiEventLog GetEventLog(string sBMId) { return (EaiEventLog)GetInstanceFromIndex(_f.EventLogModel.SecondaryKey, new object[] { sBMId }); }
		public EaiEventLog GetEventLog(Guid instanceId) { return (EaiEventLog)GetInstanceFromPK(_f.EventLogModel, instanceId); }
		public bool DeleteEventLog(EaiEventLog eventLog, VallaraErrorContainer errorContainer) { return Delete((VallaraBaseObject)eventLog, errorContainer); }
		public VallaraList<EaiEventLog> GetEventLogs(string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EaiEventLog>)GetAllInstances(_f.ColEventLogProperty, suchThat, distinctOn, sortedBy); }
		public VallaraList<EaiEventLog> GetEventLogs(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EaiEventLog>)GetAllInstances(queryContext, _f.ColEventLogProperty, suchThat, distinctOn, sortedBy); }
		public VallaraList<EaiEventLog> GetEventLogByByIdentifiant(string itemIdentification) { return (VallaraList<EaiEventLog>)GetInstancesFromIndex(_f.EventLogModel.ByIdentifiantIndex, new object[] { itemIdentification }); }
		/// <summary>
		/// With a query context the lookup is a query text instead of the index;
		/// VallaraString.Quote wraps the value so that it reads as one string literal.
		/// </summary>
		public VallaraList<EaiEventLog> GetEventLogByByIdentifiant(PrinoraQueryContext queryContext, string itemIdentification) { return GetEventLogs(queryContext, "ItemIdentification = " + VallaraString.Quote(itemIdentification), null, null); }

		public VallaraList<EaiXslTransform> GetXslTransforms() { return (VallaraList<EaiXslTransform>)GetAllInstances(_f.ColXslTransformProperty); }
		public VallaraList<EaiXslTransform> GetXslTransforms(PrinoraQueryContext queryContext) { return (VallaraList<EaiXslTransform>)GetAllInstances(queryContext, _f.ColXslTransformProperty); }
		public EaiXslTransform GetXslTransform(EaiXslTransformTransformTypeEnum transformType) { return (EaiXslTransform)GetInstanceFromIndex(_f.XslTransformModel.SecondaryKey, new object[] { transformType }); }
		public EaiXslTransform GetXslTransform(Guid instanceId) { return (EaiXslTransform)GetInstanceFromPK(_f.XslTransformModel, instanceId); }
		public bool DeleteXslTransform(EaiXslTransform xslTransform, VallaraErrorContainer errorContainer) { return Delete((VallaraBaseObject)xslTransform, errorContainer); }
		public VallaraList<EaiXslTransform> GetXslTransforms(string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EaiXslTransform>)GetAllInstances(_f.ColXslTransformProperty, suchThat, distinctOn, sortedBy); }
		public VallaraList<EaiXslTransform> GetXslTransforms(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EaiXslTransform>)GetAllInstances(queryContext, _f.ColXslTransformProperty, suchThat, distinctOn, sortedBy); }

		public VallaraList<EaiSetting> GetAllSettings() { return (VallaraList<EaiSetting>)GetAllInstances(_f.ColSettingProperty); }
		public VallaraList<EaiSetting> GetAllSettings(PrinoraQueryContext queryContext) { return (VallaraList<EaiSetting>)GetAllInstances(queryContext, _f.ColSettingProperty); }
		public EaiSetting GetSetting(string key) { return (EaiSetting)GetInstanceFromIndex(_f.SettingModel.SecondaryKey, new object[] { key }); }
		public EaiSetting GetSetting(Guid instanceId) { return (EaiSetting)GetInstanceFromPK(_f.SettingModel, instanceId); }
		public bool DeleteSetting(EaiSetting setting, VallaraErrorContainer errorContainer) { return Delete((VallaraBaseObject)setting, errorContainer); }
		public VallaraList<EaiSetting> GetSettings(string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EaiSetting>)GetAllInstances(_f.ColSettingProperty, suchThat, distinctOn, sortedBy); }
		public VallaraList<EaiSetting> GetSettings(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EaiSetting>)GetAllInstances(queryContext, _f.ColSettingProperty, suchThat, distinctOn, sortedBy); }

		public VallaraList<EaiLogin> GetAllLogins() { return (VallaraList<EaiLogin>)GetAllInstances(_f.ColLoginProperty); }
		public VallaraList<EaiLogin> GetAllLogins(PrinoraQueryContext queryContext) { return (VallaraList<EaiLogin>)GetAllInstances(queryContext, _f.ColLoginProperty); }
		public EaiLogin GetLogin(string sBMId) { return (EaiLogin)GetInstanceFromIndex(_f.LoginModel.SecondaryKey, new object[] { sBMId }); }
		public EaiLogin GetLogin(Guid instanceId) { return (EaiLogin)GetInstanceFromPK(_f.LoginModel, instanceId); }
		public bool DeleteLogin(EaiLogin login, VallaraErrorContainer errorContainer) { return Delete((VallaraBaseObject)login, errorContainer); }
		public EaiLogin GetLoginByServiceName(string serviceName) { return (EaiLogin)GetInstanceFromIndex(_f.LoginModel.IdxServiceNameIndex, new object[] { serviceName }); }
		/// <summary>
		/// Index lookup on four fields at once: login, service name, keep flag and user must all
		/// match.
		/// </summary>
		public VallaraList<EaiLogin> GetLoginByLogin_ServiceName(string login, string serviceName, bool keepPassword, string user) { return (VallaraList<EaiLogin>)GetInstancesFromIndex(_f.LoginModel.IdxLogin_ServiceNameIndex, new object[] { login, serviceName, keepPassword, user }); }
		/// <summary>
		/// Query form of the same lookup, with the keep flag written as the literal true or false.
		/// </summary>
		public VallaraList<EaiLogin> GetLoginByLogin_ServiceName(PrinoraQueryContext queryContext, string login, string serviceName, bool keepPassword, string user) { return GetLogins(queryContext, "Login = " + VallaraString.Quote(login) + " and ServiceName = " + VallaraString.Quote(serviceName) + " and KeepPassword = " + (keepPassword ? "true" : "false") + " and User = " + VallaraString.Quote(user), null, null); }
		public VallaraList<EaiLogin> GetLogins(string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EaiLogin>)GetAllInstances(_f.ColLoginProperty, suchThat, distinctOn, sortedBy); }
		public VallaraList<EaiLogin> GetLogins(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EaiLogin>)GetAllInstances(queryContext, _f.ColLoginProperty, suchThat, distinctOn, sortedBy); }

		public VallaraList<EaiNotificationEMail> GetAllNotificationEMails() { return (VallaraList<EaiNotificationEMail>)GetAllInstances(_f.ColNotificationEMailProperty); }
		public VallaraList<EaiNotificationEMail> GetAllNotificationEMails(PrinoraQueryContext queryContext) { return (VallaraList<EaiNotificationEMail>)GetAllInstances(queryContext, _f.ColNotificationEMailProperty); }
		public EaiNotificationEMail GetNotificationEMail(string sBMId) { return (EaiNotificationEMail)GetInstanceFromIndex(_f.NotificationEMailModel.SecondaryKey, new object[] { sBMId }); }
		public EaiNotificationEMail GetNotificationEMail(Guid instanceId) { return (EaiNotificationEMail)GetInstanceFromPK(_f.NotificationEMailModel, instanceId); }
		public bool DeleteNotificationEMail(EaiNotificationEMail notificationEMail, VallaraErrorContainer errorContainer) { return Delete((VallaraBaseObject)notificationEMail, errorContainer); }
		public VallaraList<EaiNotificationEMail> GetNotificationEMailByType(ServiceTypeEnum type) { return (VallaraList<EaiNotificationEMail>)GetInstancesFromIndex(_f.NotificationEMailModel.IdxTypeIndex, new object[] { type }); }
		/// <summary>
		/// The enum goes into the query text as its integer value.
		/// </summary>
		public VallaraList<EaiNotificationEMail> GetNotificationEMailByType(PrinoraQueryContext queryContext, ServiceTypeEnum type) { return GetNotificationEMails(queryContext, "Type = " + (int)type, null, null); }
		public VallaraList<EaiNotificationEMail> GetNotificationEMailByEmail_Type(string eMail, ServiceTypeEnum type) { return (VallaraList<EaiNotificationEMail>)GetInstancesFromIndex(_f.NotificationEMailModel.IdxEmail_TypeIndex, new object[] { eMail, type }); }
		public VallaraList<EaiNotificationEMail> GetNotificationEMailByEmail_Type(PrinoraQueryContext queryContext, string eMail, ServiceTypeEnum type) { return GetNotificationEMails(queryContext, "EMail = " + VallaraString.Quote(eMail) + " and Type = " + (int)type, null, null); }
		public VallaraList<EaiNotificationEMail> GetNotificationEMails(string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EaiNotificationEMail>)GetAllInstances(_f.ColNotificationEMailProperty, suchThat, distinctOn, sortedBy); }
		public VallaraList<EaiNotificationEMail> GetNotificationEMails(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EaiNotificationEMail>)GetAllInstances(queryContext, _f.ColNotificationEMailProperty, suchThat, distinctOn, sortedBy); }

		public VallaraList<EaiCategoryOption> GetAllCategoryOptions() { return (VallaraList<EaiCategoryOption>)GetAllInstances(_f.ColCategoryOptionProperty); }
		public VallaraList<EaiCategoryOption> GetAllCategoryOptions(PrinoraQueryContext queryContext) { return (VallaraList<EaiCategoryOption>)GetAllInstances(queryContext, _f.ColCategoryOptionProperty); }
		public EaiCategoryOption GetCategoryOption(Guid instanceId) { return (EaiCategoryOption)GetInstanceFromPK(_f.CategoryOptionModel, instanceId); }
		public VallaraList<EaiCategoryOption> GetCategoryOptions(string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EaiCategoryOption>)GetAllInstances(_f.ColCategoryOptionProperty, suchThat, distinctOn, sortedBy); }
		public VallaraList<EaiCategoryOption> GetCategoryOptions(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { return (VallaraList<EaiCategoryOption>)GetAllInstances(queryContext, _f.ColCategoryOptionProperty, suchThat, distinctOn, sortedBy); }

		/// <summary>
		/// These make a bare record of each type, with no transaction scope and no property set;
		/// the caller fills it in.
		/// </summary>
		public EaiEventLog CreateEventLog() { return (EaiEventLog)CreateInstance(_f.EventLogModel); }
		public EaiXslTransform CreateXslTransform() { return (EaiXslTransform)CreateInstance(_f.XslTransformModel); }
		public EaiSetting CreateSetting() { return (EaiSetting)CreateInstance(_f.SettingModel); }
		public EaiLogin CreateLogin() { return (EaiLogin)CreateInstance(_f.LoginModel); }
		public EaiNotificationEMail CreateNotificationEMail() { return (EaiNotificationEMail)CreateInstance(_f.NotificationEMailModel); }
		public EaiCategoryOption CreateCategoryOption() { return (EaiCategoryOption)CreateInstance(_f.CategoryOptionModel); }
		#endregion
	}
}

/*
 * Keeps EDI declarations and their related records (status details, authorizations, grid view
 * entries and OGA entries) in the cache database, and moves declarations between that store and
 * files. Creation, duplication and backup import build a declaration inside a transaction, start
 * it at ReadyToBeSent through _initStatus, and then reload it by SBMId. Where a document comes
 * with it (CSV file, backup), the document is set afterwards and then its checksum is written. A
 * per-declaration portal login is stored in the shared manager under the authorization portal name
 * followed by the SBMId; the portal calls and the backup code look up the same key. Backups
 * round-trip the header fields as XML attributes and the document as Base64 text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Eai.Shell.Adaptor;
using Eai.Shell.Kernel;
using Eai.Shell.Model.Shared;
using Eai.Shell.Plugins;
using Eai.Services.Declarations.Protocol;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Model.Main;
using Eai.Services.Declarations.Bizlog.Declaration.Files;

namespace Eai.Services.Declarations.Bizlog.Declaration
{
	/// <summary>
	/// The declaration manager: the declarations, their status details, authorizations, views and
	/// OGAs in the cache database, their files, their backups, and the portal calls
	/// (EdiDeclarationManager.Portal.cs).
	/// </summary>
	[Serializable]
	public sealed partial class EdiDeclarationManager : VallaraManagerObject, IEdiDeclarationManager
	{
		/// <summary>
		/// Registers the manager's model and builds its sub-factories. The manager's constructor is
		/// private, so outside code gets a manager through NewInstance, bound to the given main
		/// manager.
		/// </summary>
		[Serializable]
		public sealed class Factory : EdiDeclarationManagerModel
		{
			internal Factory(VallaraBaseWorld world) : base(world, typeof(EdiDeclarationManager), "EdiDeclarationManager", "DeclarationManager")
			{
			}

			/// <summary>
			/// These sub-factories are the models that the CreateInstance calls in this class build
			/// from.
			/// </summary>
			protected override void InitSubFactories()
			{
				DeclarationModel = new EdiDeclarationObject.Factory(WorldObject);
				StatusDetailModel = new EdiStatusDetailObject.Factory(WorldObject);
				AuthorizationModel = new EdiAuthorizationObject.Factory(WorldObject);
				DeclarationVisuelModel = new EdiDeclarationVisuelObject.Factory(WorldObject);
				TvaOgaUsedModel = new EdiTvaOgaUsedObject.Factory(WorldObject);
			}

			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new EdiDeclarationManager(this, mainMng);
			}
		}

		private EdiDeclarationManager(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng)
		{
		}

		/// <summary>
		/// Casts the factory this manager was built with back to the Factory above, to reach its
		/// sub-factories.
		/// </summary>
		private Factory _f { get { return (Factory)GetFactory(); } }

		private VallaraCache _cache { get { return ((PrinoraBaseMainManager)VallaraMainManager).Cache; } }

		public IEdiMainManager MainManager { get { return (IEdiMainManager)VallaraMainManager; } }

		/// <summary>
		/// Holds the portal logins and builds the web service clients used by the portal calls.
		/// </summary>
		private IEaiSharedManager _sharedManager { get { return MainManager.EaiMainManager.SharedManager; } }

		/// <summary>The DUCS plug-in of the install folder, if any.</summary>
		public object DUCSPlugIn { get { return new EaiPluginsLoader().DUCSPlugIn; } }

		public IEdiAnalyseFichierDonnee AnalyseFichierDonnee
		{
			// Any read of this property throws NotSupportedException.
			get { throw new NotSupportedException("IEdiDeclarationManager.AnalyseFichierDonnee is not used by this program"); }
		}

		public void Dispose()
		{
			DeleteTrackingInfo();
		}

		#region Labels and names
		internal static string StatusName(DeclarationBizlogStatusEnum status)
		{
			// Uses the capabilities' name for the status. With no capabilities instance, or an
			// empty name, it falls back to the member name, such as ErrorChecksum.
			EdiDeclarationCapabilities capabilities = DeclarationCapabilities.Instance;
			string name = capabilities == null ? null : capabilities.GetStatusName(status);
			return string.IsNullOrEmpty(name) ? status.ToString() : name;
		}

		/// <summary>The label of an enum member of the model, from the model's strings; its name when it has none.</summary>
		internal static string EnumLabel(Enum value)
		{
			// The resource key is the enum type name followed by the member name: member EdiTva of
			// EdiDeclarationDeclarationTypeEnum gives EdiDeclarationDeclarationTypeEnumEdiTva. If
			// that key has no label, the same key with a trailing underscore is tried.
			string key = value.GetType().Name + value;
			string label = EdiDeclarationBaseStrings.ResourceManager.GetString(key) ?? EdiDeclarationBaseStrings.ResourceManager.GetString(key + "_");
			return label ?? value.ToString();
		}

		internal static string FormatPeriod(VallaraDate begin, VallaraDate end)
		{
			// With no begin date the result is empty, and with no end date the begin date appears
			// on both sides of au. The / in the pattern is replaced by the current culture's date
			// separator.
			if (begin == null)
				return "";
			string b = begin.ToDateTime().ToString("dd/MM/yyyy", DateTimeFormatInfo.CurrentInfo);
			return b + " au " + (end == null ? b : end.ToDateTime().ToString("dd/MM/yyyy", DateTimeFormatInfo.CurrentInfo));
		}

		public string ConvertStringDeclarationTypeEnumToLabel(EdiDeclarationDeclarationTypeEnum type)
		{
			return EnumLabel(type);
		}

		public string GetDeclarationTypeName(EdiDeclarationDeclarationTypeEnum type)
		{
			return type.ToString();
		}

		/// <summary>
		/// The service of the declaration type, by name; TDS declarations go with the DADS service.
		/// </summary>
		public ServiceTypeEnum ConvertServiceTypeFromAdaptor(EdiDeclarationDeclarationTypeEnum declarationType)
		{
			ServiceTypeEnum service;
			// Types are matched by member name, so EdiDads maps to EdiDads. TDS has no service of
			// its own and goes to EdiDads. Any other type without a service of the same name
			// throws ArgumentException.
			if (Enum.TryParse(declarationType.ToString(), out service))
				return service;
			if (declarationType == EdiDeclarationDeclarationTypeEnum.EdiTds)
				return ServiceTypeEnum.EdiDads;
			throw new ArgumentException("No service for the declaration type " + declarationType);
		}

		/// <summary>Factoring declarations are written to a folder for another program; the others go to the portal.</summary>
		public bool IsDeclarationTypeDirect(EdiDeclarationDeclarationTypeEnum type)
		{
			// Only EdiAffacturage is indirect; _post has no web method for it.
			return type != EdiDeclarationDeclarationTypeEnum.EdiAffacturage;
		}

		/// <summary>"&lt;common data folder&gt;\Edi Files\indirect\&lt;type&gt;", created when missing.</summary>
		public string GetDeclarationIndirectFolder(EdiDeclarationDeclarationTypeEnum type)
		{
			string folder = Path.Combine(VallaraApplicationData.CommonFolder, "Edi Files", "indirect", GetDeclarationTypeName(type));
			// CreateDirectory does nothing when the folder exists, so this can be called on every
			// use.
			Directory.CreateDirectory(folder);
			return folder;
		}

		public bool HasBilan(EdiDeclaration declaration)
		{
			// True only when the result file named by EaiDeclarationFile exists on disk.
			return File.Exists(EaiDeclarationFile.Create(this, declaration).BilanFileName);
		}
		#endregion

		#region Creation and deletion
		/// <summary>
		/// A new declaration, not sent yet (ReadyToBeSent), from the adaptor's information; its
		/// document is written afterwards (SetDeclarationDocument). A login in the portal info is
		/// kept as the declaration's portal login.
		/// </summary>
		public EdiDeclaration CreateDeclaration(EdiDeclarationDeclarationTypeEnum type, EaiApplicationInfo applicationInfo, EaiPortalInfo portalInfo, bool keepPassword, DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, bool isXmlFormat, bool fileResponse, bool isFromImport, DateTime createTime)
		{
			// The new GUID serves as both SBMId and RefDossier.
			string sbmId = Guid.NewGuid().ToString();
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
			EdiDeclarationObject d = (EdiDeclarationObject)CreateInstance(_f.DeclarationModel);
			d.SBMId = sbmId;
			d.RefDossier = sbmId;
			d.Type = type;
			d.IsXmlFormat = isXmlFormat;
			d.FileResponse = fileResponse;
			d.IsFromImport = isFromImport;
			d.CreationStamp = new VallaraTimestamp(createTime);
			d.LastModificationStamp = new VallaraTimestamp(createTime);
			// With no application info, ProductId, ProductName and Version become empty strings,
			// while SerialNumber becomes null.
			d.ProductId = applicationInfo != null && applicationInfo.ProductId != null ? applicationInfo.ProductId : "";
			d.ProductName = applicationInfo != null && applicationInfo.Name != null ? applicationInfo.Name : "";
			d.Version = applicationInfo != null && applicationInfo.Version != null ? applicationInfo.Version : "";
			d.SerialNumber = applicationInfo == null ? null : applicationInfo.SerialNumber;
			d.Origine = d.ProductName;
			d.PortalName = portalInfo == null ? null : portalInfo.PortalName;
			// Destination falls back to the type name, such as EdiTva, when there is no portal
			// name.
			d.Destination = portalInfo != null && portalInfo.PortalName != null ? portalInfo.PortalName : GetDeclarationTypeName(type);
			d.NotificationEmail = portalInfo == null ? null : portalInfo.EMail;
			if (taxDebtor != null)
			{
				d.TaxDebtorId = taxDebtor.TaxDebtorId;
				d.TaxDebtorName = taxDebtor.TaxDebtorName;
			}
			// OpCo stays Unknown when there is no declaration info. When the name matches no
			// member, TryParse sets the enum's zero value instead.
			ServiceOpCoCodeEnum opCo = ServiceOpCoCodeEnum.Unknown;
			if (declarationInfo != null)
			{
				d.Description = declarationInfo.Description;
				d.Comment = declarationInfo.Comments;
				d.IsTest = declarationInfo.TestFile;
				Enum.TryParse(declarationInfo.OpCoCode.ToString(), out opCo);
				// A period is kept only when its begin date is set. A missing end (MinValue)
				// repeats the begin date, which gives a one-day period.
				if (declarationInfo.Period != null && declarationInfo.Period.Begin != DateTime.MinValue)
				{
					d.PeriodBegin = new VallaraDate(declarationInfo.Period.Begin);
					d.PeriodEnd = new VallaraDate(declarationInfo.Period.End == DateTime.MinValue ? declarationInfo.Period.Begin : declarationInfo.Period.End);
				}
			}
			d.OpCoCode = opCo;
			d.SaveFolder = "";
			d.Nature = EdiDeclarationNatureEnum.Unknown;
			d.TypeDeclaration = EdiDeclarationTypeEnum.Normale;
			_initStatus(d);
			scope.Commit();
			}
			// The login is stored after the commit, under portal name + SBMId, the key that
			// _getLogin and BackupDeclarationOnDisk read back.
			if (portalInfo != null && !string.IsNullOrEmpty(portalInfo.Login))
				_sharedManager.CreateLogin(DeclarationCapabilities.Instance.AuthorizationPortalName + sbmId, portalInfo.Login, portalInfo.Password, keepPassword);
			// Returns the declaration reloaded from the store rather than the edited object.
			return GetDeclaration(sbmId);
		}

		private static void _initStatus(EdiDeclarationObject d)
		{
			d.Status = DeclarationBizlogStatusEnum.ReadyToBeSent;
			// The previous status is set equal to the current one, so both read ReadyToBeSent.
			d.SetPreviousStatus(DeclarationBizlogStatusEnum.ReadyToBeSent);
			d.StatusName = StatusName(DeclarationBizlogStatusEnum.ReadyToBeSent);
			d.IsFinalStatus = false;
			d.IsArchive = false;
			d.IsSendBack = false;
			d.StoreStatusFlags();
		}

		/// <summary>A copy of the declaration's header, as a new declaration not sent yet.</summary>
		internal EdiDeclaration Duplicate(EdiDeclarationObject source)
		{
			string sbmId = Guid.NewGuid().ToString();
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
			EdiDeclarationObject d = (EdiDeclarationObject)CreateInstance(_f.DeclarationModel);
			// Only the header fields copied by _copyHeader carry over; the document, status
			// details, authorization and portal login do not.
			_copyHeader(source, d);
			d.SBMId = sbmId;
			d.RefDossier = sbmId;
			d.CreationStamp = new VallaraTimestamp();
			d.LastModificationStamp = d.CreationStamp;
			d.IsFromImport = false;
			d.SaveFolder = "";
			_initStatus(d);
			scope.Commit();
			}
			return GetDeclaration(sbmId);
		}

		private static void _copyHeader(EdiDeclaration s, EdiDeclarationObject d)
		{
			// SBMId, RefDossier, the stamps, the status fields, IsFromImport and SaveFolder are
			// not copied; Duplicate sets them itself.
			d.Type = s.Type;
			d.IsXmlFormat = s.IsXmlFormat;
			d.FileResponse = s.FileResponse;
			d.PeriodBegin = s.PeriodBegin;
			d.PeriodEnd = s.PeriodEnd;
			d.Origine = s.Origine;
			d.Destination = s.Destination;
			d.TaxDebtorName = s.TaxDebtorName;
			d.TaxDebtorId = s.TaxDebtorId;
			d.ProductId = s.ProductId;
			d.ProductName = s.ProductName;
			d.PortalName = s.PortalName;
			d.OpCoCode = s.OpCoCode;
			d.Version = s.Version;
			d.SerialNumber = s.SerialNumber;
			d.Description = s.Description;
			d.Comment = s.Comment;
			d.NotificationEmail = s.NotificationEmail;
			d.IsTest = s.IsTest;
			d.IsCSV = s.IsCSV;
			d.Nature = s.Nature;
			d.Establishment = s.Establishment;
			d.TypeDeclaration = s.TypeDeclaration;
		}

		/// <summary>
		/// Deletes the declaration with its status details, its authorization and its view entries.
		/// </summary>
		public void DeleteDeclarationWithVisuel(EdiDeclaration declaration)
		{
			string sbmId = declaration.SBMId;
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
			// Everything is deleted in one transaction: the status details, the authorizations,
			// the view entries whose SBMid equals the declaration's, and then the declaration
			// itself. Each id is quoted before it goes into the filter text.
			foreach (EdiStatusDetail detail in GetStatusDetails("DeclarationSBMId = " + VallaraString.Quote(sbmId), null, null))
				((VallaraBaseObject)detail).Delete();
			foreach (EdiAuthorization authorization in GetAuthorizations("DeclarationSBMId = " + VallaraString.Quote(sbmId), null, null))
				((VallaraBaseObject)authorization).Delete();
			foreach (EdiDeclarationVisuel visuel in GetDeclarationVisuels("SBMid = " + VallaraString.Quote(sbmId), null, null))
				((VallaraBaseObject)visuel).Delete();
			((VallaraBaseObject)GetDeclaration(sbmId)).Delete();
			scope.Commit();
			}
		}

		/// <summary>Sets the save folder of each declaration.</summary>
		public void UpdateDeclarationFolderTag(IList<EdiDeclaration> vallaraCol, string nameFolder)
		{
			// The whole list is updated in one transaction, and a null folder name is stored as
			// empty.
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
			foreach (EdiDeclaration declaration in vallaraCol)
			{
				EdiDeclarationObject edited = (EdiDeclarationObject)declaration;
				edited.SaveFolder = nameFolder ?? "";
				edited.LastModificationStamp = new VallaraTimestamp();
			}
			scope.Commit();
			}
		}

		/// <summary>
		/// Sets whether the grid groups of the label are expanded; the first time, the label's entry is created.
		/// </summary>
		public void ChangeDeclarationVisuelExpandByLabel(string label, bool state)
		{
			// Read before the transaction. With no entry for the label, a new entry is created
			// with a new GUID, and the loop below runs zero times.
			VallaraList<EdiDeclarationVisuel> visuels = GetDeclarationVisuels("Label = " + VallaraString.Quote(label), null, null);
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
			if (visuels.Count == 0)
			{
				EdiDeclarationVisuelObject created = (EdiDeclarationVisuelObject)CreateInstance(_f.DeclarationVisuelModel);
				created.SBMid = Guid.NewGuid().ToString();
				created.Label = label;
				created.IsExpanded = state;
				created.LastModificationStamp = new VallaraTimestamp();
			}
			foreach (EdiDeclarationVisuel visuel in visuels)
			{
				EdiDeclarationVisuel edited = visuel;
				edited.IsExpanded = state;
				edited.LastModificationStamp = new VallaraTimestamp();
			}
			scope.Commit();
			}
		}

		public EdiTvaOgaUsed CreateTvaOgaUsed(string sirenClient, string numeroOga, string nom, string voie, string ville, string sirenOga, string codePostal, string ReferenceInterne, string numeroVoie)
		{
			string sbmId = Guid.NewGuid().ToString();
			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
			// Stores the fields as given in one transaction, and the method then returns the entry
			// reloaded by its new GUID.
			EdiTvaOgaUsedObject created = (EdiTvaOgaUsedObject)CreateInstance(_f.TvaOgaUsedModel);
			created.SBMId = sbmId;
			created.SirenClient = sirenClient;
			created.NumeroOga = numeroOga;
			created.Nom = nom;
			created.Voie = voie;
			created.Ville = ville;
			created.SirenOga = sirenOga;
			created.CodePostal = codePostal;
			created.ReferenceInterne = ReferenceInterne;
			created.NumeroVoie = numeroVoie;
			scope.Commit();
			}
			return GetTvaOgaUsed(sbmId);
		}

		public void DeleteTvaOgaUsed(EdiTvaOgaUsed tvaOga)
		{
			// Delegates to the overload, passing a new error container.
			DeleteTvaOgaUsed(tvaOga, new VallaraErrorContainer());
		}
		#endregion

		#region CSV
		/// <summary>A declaration of the type whose document is the CSV file's text.</summary>
		public EdiDeclaration CreateDeclarationFromCSVFile(EdiDeclarationDeclarationTypeEnum type, string fileName)
		{
			// Read as ISO-8859-1, so each byte becomes exactly one character.
			string text = File.ReadAllText(fileName, VallaraCore.EncodingIso88591);
			DeclarationInfo info = new DeclarationInfo();
			info.Description = Path.GetFileName(fileName);
			// With no application or portal info, the declaration gets empty product fields and
			// the type name as its destination, and it is marked as imported.
			EdiDeclaration declaration = CreateDeclaration(type, null, null, false, info, null, false, false, true, DateTime.Now);
			((EdiDeclarationObject)declaration).Modify(d => d.IsCSV = true);
			declaration = GetDeclaration(declaration.SBMId);
			declaration.SetDeclarationDocument(text);
			declaration.WriteChecksumDeclaration();
			return GetDeclaration(declaration.SBMId);
		}

		/// <summary>Writes the declaration's result file when it has one, else its document, to the file.</summary>
		public void CreateCSVFileFromDeclaration(EdiDeclaration decl, string fileName)
		{
			EaiDeclarationFile file = EaiDeclarationFile.Create(this, decl);
			// An existing result file is copied, overwriting fileName. Otherwise the document text
			// is written as ISO-8859-1, the encoding the CSV import reads.
			if (File.Exists(file.BilanFileName))
				File.Copy(file.BilanFileName, fileName, true);
			else
				File.WriteAllText(fileName, decl.GetDeclarationDocument(false), VallaraCore.EncodingIso88591);
		}
		#endregion

		#region Backups
		/// <summary>
		/// The root element name that backups are written with and that _loadBackup requires.
		/// </summary>
		private const string BackupRoot = "EdiDeclarationBackup";

		/// <summary>
		/// Writes the declaration, its portal login name and its document to an XML file. For an
		/// indirect transfer the file is the one handed over, and the declaration is then taken as
		/// posted to its destination.
		/// </summary>
		public void BackupDeclarationOnDisk(string declarationId, string fileName, bool transfertIndirect)
		{
			EdiDeclaration declaration = GetDeclaration(declarationId);
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement(BackupRoot);
			doc.AppendChild(root);
			XmlElement decl = doc.CreateElement("Declaration");
			root.AppendChild(decl);
			decl.SetAttribute("SBMId", declaration.SBMId);
			decl.SetAttribute("Type", declaration.Type.ToString());
			// Booleans are written as lowercase true or false, the only form
			// ImportBackupDeclaration reads as true.
			decl.SetAttribute("IsXmlFormat", declaration.IsXmlFormat ? "true" : "false");
			decl.SetAttribute("FileResponse", declaration.FileResponse ? "true" : "false");
			decl.SetAttribute("IsTest", declaration.IsTest ? "true" : "false");
			decl.SetAttribute("IsCSV", declaration.IsCSV ? "true" : "false");
			// The creation stamp is written to the second and the period dates as yyyy-MM-dd, in
			// the invariant culture, matching the ParseExact formats in ImportBackupDeclaration.
			decl.SetAttribute("CreationStamp", declaration.CreationStamp.ToDateTime().ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));
			if (declaration.PeriodBegin != null)
				decl.SetAttribute("PeriodBegin", declaration.PeriodBegin.ToDateTime().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
			if (declaration.PeriodEnd != null)
				decl.SetAttribute("PeriodEnd", declaration.PeriodEnd.ToDateTime().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
			// _setAttribute skips nulls. On import, _attribute turns a missing attribute back into
			// null, but Origine, Destination, ProductId, ProductName and Version are read with
			// GetAttribute and come back as empty strings.
			_setAttribute(decl, "Origine", declaration.Origine);
			_setAttribute(decl, "Destination", declaration.Destination);
			_setAttribute(decl, "TaxDebtorId", declaration.TaxDebtorId);
			_setAttribute(decl, "TaxDebtorName", declaration.TaxDebtorName);
			_setAttribute(decl, "ProductId", declaration.ProductId);
			_setAttribute(decl, "ProductName", declaration.ProductName);
			_setAttribute(decl, "PortalName", declaration.PortalName);
			_setAttribute(decl, "OpCoCode", declaration.OpCoCode.ToString());
			_setAttribute(decl, "Version", declaration.Version);
			_setAttribute(decl, "SerialNumber", declaration.SerialNumber);
			_setAttribute(decl, "Description", declaration.Description);
			_setAttribute(decl, "Comment", declaration.Comment);
			_setAttribute(decl, "NotificationEmail", declaration.NotificationEmail);
			_setAttribute(decl, "Nature", declaration.Nature.ToString());
			_setAttribute(decl, "Establishment", declaration.Establishment);
			_setAttribute(decl, "TypeDeclaration", declaration.TypeDeclaration.ToString());
			// Same lookup as _getLogin: the declaration's own login, else the general portal
			// login. Only the login name is saved, not the password.
			EaiLogin login = _sharedManager.GetLoginByServiceName(DeclarationCapabilities.Instance.AuthorizationPortalName + declaration.SBMId) ?? _sharedManager.GetAuthorizationPortalLogin();
			if (login != null)
			{
				XmlElement l = doc.CreateElement("Login");
				l.SetAttribute("Name", login.Login);
				root.AppendChild(l);
			}
			XmlElement document = doc.CreateElement("Document");
			// The document is saved as Base64 of its UTF-8 bytes, so any characters or markup in
			// it survive inside the backup XML.
			document.InnerText = Convert.ToBase64String(Encoding.UTF8.GetBytes(declaration.GetDeclarationDocument(false)));
			root.AppendChild(document);
			// Creates the target folder first; GetFullPath lets a bare file name resolve against
			// the current directory.
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
			doc.Save(fileName);
			// For an indirect transfer, the declaration is marked PostedToDestination and final,
			// after the file is saved.
			if (transfertIndirect)
				declaration.UpdateFinalStatus(DeclarationBizlogStatusEnum.PostedToDestination, true);
		}

		private static void _setAttribute(XmlElement e, string name, string value)
		{
			if (value != null)
				e.SetAttribute(name, value);
		}

		private static XmlElement _loadBackup(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			// With a null resolver, loading does not fetch external resources; a file with any
			// other root name is refused with an exception.
			doc.XmlResolver = null;
			doc.Load(fileName);
			if (doc.DocumentElement == null || doc.DocumentElement.Name != BackupRoot)
				throw new VallaraException(fileName + " is not a declaration backup");
			return doc.DocumentElement;
		}

		/// <summary>The portal login names saved in the backup file.</summary>
		public string[] GetLoginFromBackupDeclaration(string fileName)
		{
			List<string> logins = new List<string>();
			// Reads the Login elements directly under the root. A backup written without a login
			// gives an empty array.
			foreach (XmlElement l in _loadBackup(fileName).SelectNodes("Login"))
				logins.Add(l.GetAttribute("Name"));
			return logins.ToArray();
		}

		/// <summary>
		/// The declaration of the backup file, created again (not sent yet) unless it is there
		/// already; a login given is kept as the portal login of the declaration.
		/// </summary>
		public EdiDeclaration ImportBackupDeclaration(string fileName, string login, string pwd, ref bool alreadyExist)
		{
			XmlElement root = _loadBackup(fileName);
			XmlElement e = (XmlElement)root.SelectSingleNode("Declaration");
			string sbmId = e.GetAttribute("SBMId");
			EdiDeclaration existing = GetDeclaration(sbmId);
			// If the SBMId is already in the store, that declaration is returned unchanged with
			// alreadyExist true, and the file's document and login are not applied.
			alreadyExist = existing != null;
			if (existing != null)
				return existing;

			using (VallaraTransactionScope scope = new VallaraTransactionScope(VallaraMainManager))
			{
			EdiDeclarationObject d = (EdiDeclarationObject)CreateInstance(_f.DeclarationModel);
			d.SBMId = sbmId;
			d.RefDossier = sbmId;
			// Enum.Parse throws on a type name the current enum does not have; the same holds
			// below for OpCoCode, Nature and TypeDeclaration.
			d.Type = (EdiDeclarationDeclarationTypeEnum)Enum.Parse(typeof(EdiDeclarationDeclarationTypeEnum), e.GetAttribute("Type"));
			d.IsXmlFormat = e.GetAttribute("IsXmlFormat") == "true";
			d.FileResponse = e.GetAttribute("FileResponse") == "true";
			d.IsTest = e.GetAttribute("IsTest") == "true";
			d.IsCSV = e.GetAttribute("IsCSV") == "true";
			// ParseExact accepts only the exact backup format; any other text throws
			// FormatException.
			d.CreationStamp = new VallaraTimestamp(DateTime.ParseExact(e.GetAttribute("CreationStamp"), "yyyyMMddHHmmss", CultureInfo.InvariantCulture));
			d.LastModificationStamp = new VallaraTimestamp();
			if (e.HasAttribute("PeriodBegin"))
				d.PeriodBegin = new VallaraDate(DateTime.ParseExact(e.GetAttribute("PeriodBegin"), "yyyy-MM-dd", CultureInfo.InvariantCulture));
			if (e.HasAttribute("PeriodEnd"))
				d.PeriodEnd = new VallaraDate(DateTime.ParseExact(e.GetAttribute("PeriodEnd"), "yyyy-MM-dd", CultureInfo.InvariantCulture));
			d.Origine = e.GetAttribute("Origine");
			d.Destination = e.GetAttribute("Destination");
			d.TaxDebtorId = _attribute(e, "TaxDebtorId");
			d.TaxDebtorName = _attribute(e, "TaxDebtorName");
			d.ProductId = e.GetAttribute("ProductId");
			d.ProductName = e.GetAttribute("ProductName");
			d.PortalName = _attribute(e, "PortalName");
			d.OpCoCode = (ServiceOpCoCodeEnum)Enum.Parse(typeof(ServiceOpCoCodeEnum), e.GetAttribute("OpCoCode"));
			d.Version = e.GetAttribute("Version");
			d.SerialNumber = _attribute(e, "SerialNumber");
			d.Description = _attribute(e, "Description");
			d.Comment = _attribute(e, "Comment");
			d.NotificationEmail = _attribute(e, "NotificationEmail");
			d.Nature = (EdiDeclarationNatureEnum)Enum.Parse(typeof(EdiDeclarationNatureEnum), e.GetAttribute("Nature"));
			d.Establishment = _attribute(e, "Establishment");
			d.TypeDeclaration = (EdiDeclarationTypeEnum)Enum.Parse(typeof(EdiDeclarationTypeEnum), e.GetAttribute("TypeDeclaration"));
			// An imported declaration starts over at ReadyToBeSent, because the backup holds no
			// status.
			d.IsFromImport = true;
			d.SaveFolder = "";
			_initStatus(d);
			scope.Commit();
			}

			EdiDeclaration declaration = GetDeclaration(sbmId);
			XmlNode document = root.SelectSingleNode("Document");
			// Reverses the Base64 and UTF-8 encoding of BackupDeclarationOnDisk, on the
			// declaration reloaded after the commit; the checksum is written after the document is
			// set.
			declaration.SetDeclarationDocument(Encoding.UTF8.GetString(Convert.FromBase64String(document.InnerText)));
			declaration.WriteChecksumDeclaration();
			// keepPassword is false here, unlike CreateDeclaration, which takes it from the
			// caller.
			if (!string.IsNullOrEmpty(login))
				_sharedManager.CreateLogin(DeclarationCapabilities.Instance.AuthorizationPortalName + sbmId, login, pwd, false);
			return GetDeclaration(sbmId);
		}

		private static string _attribute(XmlElement e, string name)
		{
			// Returns null for a missing attribute, where GetAttribute would return an empty
			// string; this matches the nulls that _setAttribute left out.
			return e.HasAttribute(name) ? e.GetAttribute(name) : null;
		}
		#endregion
	}
}

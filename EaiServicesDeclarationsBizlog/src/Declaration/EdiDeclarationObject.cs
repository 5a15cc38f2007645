/*
 * Holds one declaration record as a business object whose typed properties read and write through
 * the base object's accessors, keyed by the property descriptors of the nested Factory. The status
 * flags are computed from Status on each read, and StoreStatusFlags copies them into their own
 * stored columns. Every Update method and WriteChecksumDeclaration goes through Modify, which runs
 * the change inside a transaction scope on the main manager, stamps the modification time,
 * refreshes the stored flags and commits. Document operations each build a new EaiDeclarationFile
 * for this declaration through the manager, and the XSL view renders an XML file through a style
 * sheet into a stream.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Eai.Shell.Kernel;
using Eai.Shell.Model.Shared;
using Eai.Services.Declarations.Protocol;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Model.Main;
using Eai.Services.Declarations.Bizlog.Declaration.Files;

namespace Eai.Services.Declarations.Bizlog.Declaration
{
	/// <summary>
	/// A declaration (table EdiDeclaration). Its document is a file (see EaiDeclarationFile); the
	/// Is*Status flags are worked out from its status, and stored with it so that queries can use them.
	/// </summary>
	[Serializable]
	public sealed class EdiDeclarationObject : VallaraBaseObject, EdiDeclaration
	{
		/// <summary>
		/// Registers the class with its world under the name "EdiDeclaration"; because the object's
		/// constructor is private, NewInstance is the way instances of this class are built.
		/// </summary>
		[Serializable]
		public sealed class Factory : EdiDeclarationModel
		{
			internal Factory(VallaraBaseWorld world) : base(world, typeof(EdiDeclarationObject), "EdiDeclaration") { }
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new EdiDeclarationObject(this, mainMng); }
		}

		private EdiDeclarationObject(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
		/// <summary>
		/// Casts whatever GetFactory returns to Factory; every property accessor below takes its
		/// descriptor from here.
		/// </summary>
		private Factory _f { get { return (Factory)GetFactory(); } }

		/// <summary>
		/// Explicit interface member that hands out the same main manager, cast to IEdiMainManager.
		/// </summary>
		IEdiMainManager IEdiDeclTransactable.MainManager { get { return (IEdiMainManager)MainManager; } }
		/// <summary>
		/// Two casts in a row: the main manager must be an IEdiMainManager and its
		/// DeclarationManager an EdiDeclarationManager, or the cast throws InvalidCastException.
		/// </summary>
		private EdiDeclarationManager _manager { get { return (EdiDeclarationManager)((IEdiMainManager)MainManager).DeclarationManager; } }

		/// <summary>
		/// Read-only here: the class has no setter for InstanceId.
		/// </summary>
		public Guid InstanceId { get { return GuidPropertyValue(_f.InstanceIdProperty); } }
		public string SBMId { get { return StringPropertyValue(_f.SBMIdProperty); } set { SetStringPropertyValue(_f.SBMIdProperty, value); } }
		public EdiDeclarationDeclarationTypeEnum Type { get { return (EdiDeclarationDeclarationTypeEnum)EnumPropertyValue(_f.TypeProperty); } set { SetEnumPropertyValue(_f.TypeProperty, value); } }
		public bool IsXmlFormat { get { return BooleanPropertyValue(_f.IsXmlFormatProperty); } set { SetBooleanPropertyValue(_f.IsXmlFormatProperty, value); } }
		public DeclarationBizlogStatusEnum Status { get { return (DeclarationBizlogStatusEnum)EnumPropertyValue(_f.StatusProperty); } set { SetEnumPropertyValue(_f.StatusProperty, value); } }
		public string StatusName { get { return StringPropertyValue(_f.StatusNameProperty); } set { SetStringPropertyValue(_f.StatusNameProperty, value); } }
		public bool IsFinalStatus { get { return BooleanPropertyValue(_f.IsFinalStatusProperty); } set { SetBooleanPropertyValue(_f.IsFinalStatusProperty, value); } }
		public string InformationUrl { get { return StringPropertyValue(_f.InformationUrlProperty); } set { SetStringPropertyValue(_f.InformationUrlProperty, value); } }
		public VallaraTimestamp CreationStamp { get { return TimestampPropertyValue(_f.CreationStampProperty); } set { SetTimestampPropertyValue(_f.CreationStampProperty, value); } }
		public VallaraTimestamp LastModificationStamp { get { return TimestampPropertyValue(_f.LastModificationStampProperty); } set { SetTimestampPropertyValue(_f.LastModificationStampProperty, value); } }
		public VallaraDate PeriodBegin { get { return DatePropertyValue(_f.PeriodBeginProperty); } set { SetDatePropertyValue(_f.PeriodBeginProperty, value); } }
		public VallaraDate PeriodEnd { get { return DatePropertyValue(_f.PeriodEndProperty); } set { SetDatePropertyValue(_f.PeriodEndProperty, value); } }
		public string Origine { get { return StringPropertyValue(_f.OrigineProperty); } set { SetStringPropertyValue(_f.OrigineProperty, value); } }
		public string Destination { get { return StringPropertyValue(_f.DestinationProperty); } set { SetStringPropertyValue(_f.DestinationProperty, value); } }
		public string TaxDebtorName { get { return StringPropertyValue(_f.TaxDebtorNameProperty); } set { SetStringPropertyValue(_f.TaxDebtorNameProperty, value); } }
		public string TaxDebtorId { get { return StringPropertyValue(_f.TaxDebtorIdProperty); } set { SetStringPropertyValue(_f.TaxDebtorIdProperty, value); } }
		public string ProductId { get { return StringPropertyValue(_f.ProductIdProperty); } set { SetStringPropertyValue(_f.ProductIdProperty, value); } }
		public string ProductName { get { return StringPropertyValue(_f.ProductNameProperty); } set { SetStringPropertyValue(_f.ProductNameProperty, value); } }
		public string PortalName { get { return StringPropertyValue(_f.PortalNameProperty); } set { SetStringPropertyValue(_f.PortalNameProperty, value); } }
		public ServiceOpCoCodeEnum OpCoCode { get { return (ServiceOpCoCodeEnum)EnumPropertyValue(_f.OpCoCodeProperty); } set { SetEnumPropertyValue(_f.OpCoCodeProperty, value); } }
		public string Version { get { return StringPropertyValue(_f.VersionProperty); } set { SetStringPropertyValue(_f.VersionProperty, value); } }
		public string SerialNumber { get { return StringPropertyValue(_f.SerialNumberProperty); } set { SetStringPropertyValue(_f.SerialNumberProperty, value); } }
		public string Description { get { return StringPropertyValue(_f.DescriptionProperty); } set { SetStringPropertyValue(_f.DescriptionProperty, value); } }
		public string Comment { get { return StringPropertyValue(_f.CommentProperty); } set { SetStringPropertyValue(_f.CommentProperty, value); } }
		public string NotificationEmail { get { return StringPropertyValue(_f.NotificationEmailProperty); } set { SetStringPropertyValue(_f.NotificationEmailProperty, value); } }
		public bool FileResponse { get { return BooleanPropertyValue(_f.FileResponseProperty); } set { SetBooleanPropertyValue(_f.FileResponseProperty, value); } }
		public bool IsArchive { get { return BooleanPropertyValue(_f.IsArchiveProperty); } set { SetBooleanPropertyValue(_f.IsArchiveProperty, value); } }
		public string AuthorizationSBMId { get { return StringPropertyValue(_f.AuthorizationSBMIdProperty); } set { SetStringPropertyValue(_f.AuthorizationSBMIdProperty, value); } }
		public string TraductEdiFileName { get { return StringPropertyValue(_f.TraductEdiFileNameProperty); } set { SetStringPropertyValue(_f.TraductEdiFileNameProperty, value); } }
		public string SaveFolder { get { return StringPropertyValue(_f.SaveFolderProperty); } set { SetStringPropertyValue(_f.SaveFolderProperty, value); } }
		public bool IsFromImport { get { return BooleanPropertyValue(_f.IsFromImportProperty); } set { SetBooleanPropertyValue(_f.IsFromImportProperty, value); } }
		public bool IsTest { get { return BooleanPropertyValue(_f.IsTestProperty); } set { SetBooleanPropertyValue(_f.IsTestProperty, value); } }
		public string ChecksumDeclaration { get { return StringPropertyValue(_f.ChecksumDeclarationProperty); } set { SetStringPropertyValue(_f.ChecksumDeclarationProperty, value); } }
		public string RefDossier { get { return StringPropertyValue(_f.RefDossierProperty); } set { SetStringPropertyValue(_f.RefDossierProperty, value); } }
		public bool IsSendBack { get { return BooleanPropertyValue(_f.IsSendBackProperty); } set { SetBooleanPropertyValue(_f.IsSendBackProperty, value); } }
		public bool IsCSV { get { return BooleanPropertyValue(_f.IsCSVProperty); } set { SetBooleanPropertyValue(_f.IsCSVProperty, value); } }
		public EdiDeclarationNatureEnum Nature { get { return (EdiDeclarationNatureEnum)EnumPropertyValue(_f.NatureProperty); } set { SetEnumPropertyValue(_f.NatureProperty, value); } }
		public string Establishment { get { return StringPropertyValue(_f.EstablishmentProperty); } set { SetStringPropertyValue(_f.EstablishmentProperty, value); } }
		public EdiDeclarationTypeEnum TypeDeclaration { get { return (EdiDeclarationTypeEnum)EnumPropertyValue(_f.TypeDeclarationProperty); } set { SetEnumPropertyValue(_f.TypeDeclarationProperty, value); } }
		/// <summary>
		/// Has no public setter; SetPreviousStatus writes it, and UpdateFinalStatus calls that
		/// before replacing Status.
		/// </summary>
		public DeclarationBizlogStatusEnum PreviousStatus { get { return (DeclarationBizlogStatusEnum)EnumPropertyValue(_f.PreviousStatusProperty); } }

		public VallaraList<EdiStatusDetail> StatusDetails { get { return (VallaraList<EdiStatusDetail>)CollectionPropertyValue(_f.StatusDetailsProperty); } }

		#region Status flags
		/// <summary>
		/// These flags are worked out from the current Status on every read; their stored copies
		/// change only when StoreStatusFlags runs, so they lag until the next Modify.
		/// </summary>
		public bool IsErrorStatus { get { return EdiStatusKinds.IsError(Status); } }
		public bool IsClientStatus { get { return EdiStatusKinds.IsClient(Status); } }
		public bool IsCompositeStatus { get { return EdiStatusKinds.IsComposite(Status); } }
		public bool IsSendErrorStatus { get { return EdiStatusKinds.IsSendError(Status); } }
		public bool IsDestinationStatus { get { return EdiStatusKinds.IsDestination(Status); } }
		/// <summary>
		/// Unlike the others, these two flags compare Status with a single value instead of asking
		/// EdiStatusKinds.
		/// </summary>
		public bool IsRescueStatus { get { return Status == DeclarationBizlogStatusEnum.Rescue; } }
		public bool IsRedirectTransfertStatus { get { return Status == DeclarationBizlogStatusEnum.RedirectTransfert; } }
		public bool IsSagePortalStatus { get { return EdiStatusKinds.IsSagePortal(Status); } }
		public bool IsEdiPortalStatus { get { return EdiStatusKinds.IsEdiPortal(Status); } }
		public bool IsFinalStatusOther { get { return EdiStatusKinds.IsFinalOther(Status); } }
		/// <summary>A declaration can be deleted until it is sent, after a send error, and once it has its final status.</summary>
		public bool IsDeletable { get { return IsClientStatus || IsSendErrorStatus || IsFinalStatus; } }
		/// <summary>
		/// Gives the same value as IsFinalStatus.
		/// </summary>
		public bool IsGoodStatusForArchiveSavePurge { get { return IsFinalStatus; } }
		/// <summary>Sent and still waiting for its final status: followed by the status timer.</summary>
		public bool IsStatusTimer { get { return !IsFinalStatus && !IsClientStatus && !IsSendErrorStatus; } }

		/// <summary>
		/// Stores the flags worked out from the status (the model's result columns).
		/// </summary>
		internal void StoreStatusFlags()
		{
			// IsFinalStatus is not written here because it is a stored property of its own;
			// IsDeletable, IsGoodStatusForArchiveSavePurge and IsStatusTimer read it, so it must
			// already hold its new value when this runs.
			SetBooleanPropertyValue(_f.IsErrorStatusProperty, IsErrorStatus);
			SetBooleanPropertyValue(_f.IsDeletableProperty, IsDeletable);
			SetBooleanPropertyValue(_f.IsClientStatusProperty, IsClientStatus);
			SetBooleanPropertyValue(_f.IsCompositeStatusProperty, IsCompositeStatus);
			SetBooleanPropertyValue(_f.IsSendErrorStatusProperty, IsSendErrorStatus);
			SetBooleanPropertyValue(_f.IsDestinationStatusProperty, IsDestinationStatus);
			SetBooleanPropertyValue(_f.IsRescueStatusProperty, IsRescueStatus);
			SetBooleanPropertyValue(_f.IsRedirectTransfertStatusProperty, IsRedirectTransfertStatus);
			SetBooleanPropertyValue(_f.IsSagePortalStatusProperty, IsSagePortalStatus);
			SetBooleanPropertyValue(_f.IsEdiPortalStatusProperty, IsEdiPortalStatus);
			SetBooleanPropertyValue(_f.IsGoodStatusForArchiveSavePurgeProperty, IsGoodStatusForArchiveSavePurge);
			SetBooleanPropertyValue(_f.IsFinalStatusOtherProperty, IsFinalStatusOther);
			SetBooleanPropertyValue(_f.IsStatusTimerProperty, IsStatusTimer);
		}

		/// <summary>
		/// The only writer of PreviousStatus.
		/// </summary>
		internal void SetPreviousStatus(DeclarationBizlogStatusEnum status)
		{
			SetEnumPropertyValue(_f.PreviousStatusProperty, status);
		}
		#endregion

		#region Grid columns
		/// <summary>
		/// Reads the StatusDetails collection, so it is true as soon as it holds one element.
		/// </summary>
		public bool HasStatusDetails { get { return StatusDetails.Count > 0; } }
		public string TypeLabel { get { return _manager.ConvertStringDeclarationTypeEnumToLabel(Type); } }
		/// <summary>
		/// Gives "Test" for a test declaration and "Réel" for any other.
		/// </summary>
		public string IsTestLabel { get { return IsTest ? "Test" : "Réel"; } }
		public string NatureLabel { get { return EdiDeclarationManager.EnumLabel(Nature); } }
		public string TypeDeclarationLabel { get { return EdiDeclarationManager.EnumLabel(TypeDeclaration); } }
		#endregion

		/// <summary>
		/// "dd/MM/yyyy au dd/MM/yyyy"; with no end date the begin date twice; empty without a period.
		/// </summary>
		public string PeriodCalcule
		{
			// The formatting is left to the manager; the setter below parses the same shape back.
			get { return EdiDeclarationManager.FormatPeriod(PeriodBegin, PeriodEnd); }
			set
			{
				// Splits on " au ": "d1 au d2" gives two parts, "d1" one part, and null or "" one
				// empty part; any part after the second is ignored.
				string[] dates = (value ?? "").Split(new string[] { " au " }, StringSplitOptions.None);
				// An empty first part clears PeriodBegin; otherwise it must match dd/MM/yyyy
				// exactly or ParseExact throws FormatException before any date is set.
				PeriodBegin = dates[0].Length == 0 ? null : new VallaraDate(DateTime.ParseExact(dates[0], "dd/MM/yyyy", CultureInfo.InvariantCulture));
				// With no " au " the end date is set to the begin date, so an empty value clears
				// both, and a single date gives a one-day period.
				PeriodEnd = dates.Length < 2 ? PeriodBegin : new VallaraDate(DateTime.ParseExact(dates[1], "dd/MM/yyyy", CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// Every argument goes straight to the manager's lookup; none of this declaration's own
		/// fields enter the query.
		/// </summary>
		public EdiStatusDetail GetFromStatusDetails(string declarationId, string taxDebtorId, string recipientId, string facilityId, VallaraDate periodBegin, VallaraDate periodEnd, string statusId)
		{
			return _manager.GetStatusDetail(declarationId, taxDebtorId, recipientId, facilityId, periodBegin, periodEnd, statusId);
		}

		#region Updates
		/// <summary>
		/// Changes the declaration in a transaction scope of its main manager (the declarations world
		/// works in scope mode); the modification stamp and the status flags follow.
		/// </summary>
		internal void Modify(Action<EdiDeclarationObject> change)
		{
			// Commit is only reached when the change, the stamp and the flag update all finish; an
			// exception from any of them leaves the scope through Dispose without it.
			using (VallaraTransactionScope scope = new VallaraTransactionScope(MainManager))
			{
				change(this);
				// Every successful change gets a new modification stamp, including changes that
				// set a field to the value it already had.
				LastModificationStamp = new VallaraTimestamp();
				// Runs after the change so the stored flags follow the status it may have just
				// set.
				StoreStatusFlags();
				scope.Commit();
			}
		}

		public void UpdateIsSendBack(bool value)
		{
			// Logs the old and the new value before the change, so the log line is written even
			// when Modify then fails.
			VallaraLog.Info("EdiDeclaration", "Declaration " + SBMId + " IsSendBack : " + IsSendBack + " -> " + value);
			Modify(d => d.IsSendBack = value);
		}

		/// <summary>
		/// The status, its name and whether it is final; the status it had is kept as the previous one.
		/// </summary>
		public void UpdateFinalStatus(DeclarationBizlogStatusEnum status, bool isFinalStatus)
		{
			Modify(d =>
			{
				// The old status has to be saved first: once Status is assigned on the next line,
				// it is gone.
				d.SetPreviousStatus(d.Status);
				d.Status = status;
				d.StatusName = EdiDeclarationManager.StatusName(status);
				// Set inside the same change so StoreStatusFlags, which runs after it, computes
				// IsDeletable and IsStatusTimer from the new final flag.
				d.IsFinalStatus = isFinalStatus;
			});
		}

		public void UpdateDeclarationNotificationEmail(string EmailNot)
		{
			Modify(d => d.NotificationEmail = EmailNot);
		}

		public void UpdateDeclarationRefDossier(string refDossier, string fichierTraduit)
		{
			Modify(d => { d.RefDossier = refDossier; d.TraductEdiFileName = fichierTraduit; });
		}

		public void UpdateDeclarationAsTest(bool test)
		{
			Modify(d => d.IsTest = test);
		}

		/// <summary>Dates as yyyy-MM-dd.</summary>
		public void UpdateDeclarationPeriode(string deb, string fin)
		{
			// The Period is built before Modify, so whatever it does with the two strings happens
			// before the transaction scope opens.
			Period period = new Period(deb, fin);
			Modify(d => { d.PeriodBegin = new VallaraDate(period.Begin); d.PeriodEnd = new VallaraDate(period.End); });
		}

		public void UpdateDeclarationSociete(string societe, string siren)
		{
			Modify(d => { d.TaxDebtorName = societe; d.TaxDebtorId = siren; });
		}

		public void UpdateDeclarationNature(EdiDeclarationNatureEnum nature)
		{
			Modify(d => d.Nature = nature);
		}

		public void UpdateDeclarationType(EdiDeclarationTypeEnum type)
		{
			Modify(d => d.TypeDeclaration = type);
		}

		public void UpdateDeclarationEstablishment(string establishment)
		{
			Modify(d => d.Establishment = establishment);
		}
		#endregion

		#region Document
		/// <summary>
		/// The document's text; converted gives it as the hexadecimal of its UTF-8 bytes.
		/// </summary>
		public string GetDeclarationDocument(bool converted)
		{
			// A new file object is made on each call; nothing is cached on the declaration.
			string text = EaiDeclarationFile.Create(_manager, this).ReadDocument();
			if (!converted)
				return text;
			// Each UTF-8 byte becomes two uppercase hexadecimal digits: "A" gives "41", and "é"
			// (bytes C3 A9) gives "C3A9".
			StringBuilder hex = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(text))
				hex.Append(b.ToString("X2", CultureInfo.InvariantCulture));
			return hex.ToString();
		}

		/// <summary>
		/// Writes the document file; a document that its type's file refuses raises an exception
		/// whose inner exception tells why.
		/// </summary>
		public void SetDeclarationDocument(string declarationDoc)
		{
			try
			{
				// The document file's type is decided by EaiDeclarationFile.Create from this
				// declaration and the manager.
				EaiDeclarationFile.Create(_manager, this).WriteDocument(declarationDoc);
			}
			catch (Exception e)
			{
				// Any exception is wrapped; the original becomes the inner exception and its
				// message is reused.
				throw new VallaraException(e, e.Message);
			}
		}

		public string GetDeclarationDocumentFileName()
		{
			return EaiDeclarationFile.Create(_manager, this).FileName;
		}

		public bool VerifyChecksumDocument()
		{
			// The comparison ignores case, so hexadecimal in either case matches; a stored
			// checksum that is null only matches a null computed one.
			return string.Equals(EaiDeclarationFile.Create(_manager, this).ComputeChecksum(), ChecksumDeclaration, StringComparison.OrdinalIgnoreCase);
		}

		public void WriteChecksumDeclaration()
		{
			// The checksum is computed from the file before the scope opens; only storing it
			// happens inside Modify.
			string checksum = EaiDeclarationFile.Create(_manager, this).ComputeChecksum();
			Modify(d => d.ChecksumDeclaration = checksum);
		}

		/// <summary>
		/// A new declaration, not sent, with this one's header; its document is written by the caller.
		/// </summary>
		public EdiDeclaration DuplicateDeclaration()
		{
			return _manager.Duplicate(this);
		}

		public void CreateCSVFileFromDeclaration(string FileName)
		{
			// The manager writes the CSV file under the given name from this declaration.
			_manager.CreateCSVFileFromDeclaration(this, FileName);
		}

		/// <summary>
		/// Applies the portal's style sheet of the declaration type ("XslTva.xsl" …, from the shell's
		/// style sheet folder, fetched from the portal and recorded for its refreshes when missing there),
		/// or the style sheet of a path, to the document file and writes the result to the stream; the
		/// style ("bilan" for the return report, "" for the preview) is the sheet's parameter "style".
		/// False when it fails.
		/// </summary>
		public bool TransformDeclarationTransformByXSLView(Stream outputFile, string style, string xmlDocFilename, EdiDeclarationDeclarationTypeEnum type)
		{
			try
			{
				IEaiSharedManager shared = ((IEdiMainManager)MainManager).EaiMainManager.SharedManager;
				string styleSheet = style;
				// A rooted style is used as the style sheet path as it stands; any other value
				// picks the sheet from the declaration type.
				if (!Path.IsPathRooted(style))
				{
					EaiXslTransformTransformTypeEnum xslType;
					// The enum name is "Xsl" followed by the type name without "Edi" and
					// underscores, so EdiTva gives XslTva, while EdiRequete keeps its whole name;
					// a name that does not parse gives None.
					if (!Enum.TryParse("Xsl" + (type == EdiDeclarationDeclarationTypeEnum.EdiRequete ? "EdiRequete" : type.ToString().Replace("Edi", "").Replace("_", "")), out xslType))
						xslType = EaiXslTransformTransformTypeEnum.None;
					styleSheet = Path.Combine(shared.StyleSheetDir(), xslType + ".xsl");
					// When the sheet is missing, the shared manager is asked to create it from the
					// default portal; Load below is attempted on the same path either way.
					if (!File.Exists(styleSheet))
						shared.CreateXslTransform(shared.DefaultSagePortalUrl(), xslType + ".xsl", xslType, SBMId);
				}
				XslCompiledTransform xsl = new XslCompiledTransform();
				xsl.Load(styleSheet);
				XmlDocument doc = new XmlDocument();
				// With no resolver, external references in the document, such as a DTD, are not
				// fetched while it loads.
				doc.XmlResolver = null;
				doc.Load(xmlDocFilename);
				XsltArgumentList arguments = new XsltArgumentList();
				// The raw style string is passed as the parameter, so with a rooted path the sheet
				// receives that path as "style".
				arguments.AddParam("style", "", style);
				xsl.Transform(doc, arguments, outputFile);
				return true;
			}
			catch (Exception e)
			{
				// Every failure, from picking the sheet to the transform, is logged and turned
				// into false instead of being thrown.
				VallaraLog.Exception(e);
				return false;
			}
		}
		#endregion
	}
}

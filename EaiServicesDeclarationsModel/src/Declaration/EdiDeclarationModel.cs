/*
 * Describes how a declaration record is stored and looked up. The constructor builds each
 * VallaraProperty with its value domain and flags, then the indexes over those properties, then a
 * secondary key on SBMId, then a reference from SBMId to EdiStatusDetail's DeclarationSBMId, and
 * finally the table name. Derived classes pass in the world, type and name, and the base class
 * always receives the string "Declaration". The list methods return collections typed to
 * EdiDeclaration, so callers get typed lists without casting. The two remaining overrides return a
 * fixed registration key and the resource manager of EdiDeclarationBaseStrings.
 */
namespace Eai.Services.Declarations.Model.Declaration {
	using System;
	
	using Valdera;
	using Valdera.Kernel;
	using Valdera.Kernel.Core;
	using Valdera.Kernel.DateTime;
	using Valdera.Kernel.Meta;
	using Valdera.Kernel.Collections;
	using Valdera.Kernel.Domains;
	using Valdera.Kernel.Expressions;

	using Eai;
	using Eai.Services.Declarations.Protocol;
	using Eai.Services.Declarations.Model.Main;
	using Eai.Shell.Kernel;

	/// <summary>
	/// Abstract metadata for a stored declaration sent to or received from a portal. Each field is
	/// a VallaraProperty built once in the constructor. Index and key definitions refer to those
	/// fields, so a field must be created before any index, key or reference that uses it.
	/// </summary>
	[Serializable]
	public abstract class EdiDeclarationModel : EdiDeclTransactableModel {
		/// <summary>
		/// SBMId is what ties a declaration to its status details: the secondary key, the
		/// StatusDetails lookup expression and the property reference to EdiStatusDetail all use
		/// it, either through this field or through the name "SBMId".
		/// </summary>
		public readonly VallaraProperty SBMIdProperty;
		public readonly VallaraProperty TypeProperty;
		public readonly VallaraProperty IsXmlFormatProperty;
		/// <summary>
		/// Status and PreviousStatus share the DeclarationBizlogStatusEnum domain, but only
		/// PreviousStatus is marked with SetIsResult in the constructor.
		/// </summary>
		public readonly VallaraProperty StatusProperty;
		public readonly VallaraProperty StatusNameProperty;
		public readonly VallaraProperty IsFinalStatusProperty;
		public readonly VallaraProperty InformationUrlProperty;
		public readonly VallaraProperty CreationStampProperty;
		public readonly VallaraProperty LastModificationStampProperty;
		public readonly VallaraProperty PeriodBeginProperty;
		public readonly VallaraProperty PeriodEndProperty;
		public readonly VallaraProperty OrigineProperty;
		public readonly VallaraProperty DestinationProperty;
		public readonly VallaraProperty TaxDebtorNameProperty;
		public readonly VallaraProperty TaxDebtorIdProperty;
		public readonly VallaraProperty ProductIdProperty;
		public readonly VallaraProperty ProductNameProperty;
		public readonly VallaraProperty PortalNameProperty;
		public readonly VallaraProperty OpCoCodeProperty;
		public readonly VallaraProperty VersionProperty;
		public readonly VallaraProperty SerialNumberProperty;
		public readonly VallaraProperty DescriptionProperty;
		public readonly VallaraProperty CommentProperty;
		public readonly VallaraProperty NotificationEmailProperty;
		public readonly VallaraProperty FileResponseProperty;
		public readonly VallaraProperty IsArchiveProperty;
		public readonly VallaraProperty AuthorizationSBMIdProperty;
		public readonly VallaraProperty TraductEdiFileNameProperty;
		public readonly VallaraProperty SaveFolderProperty;
		public readonly VallaraProperty IsFromImportProperty;
		public readonly VallaraProperty IsTestProperty;
		public readonly VallaraProperty IsErrorStatusProperty;
		public readonly VallaraProperty ChecksumDeclarationProperty;
		public readonly VallaraProperty RefDossierProperty;
		public readonly VallaraProperty IsSendBackProperty;
		public readonly VallaraProperty IsCSVProperty;
		public readonly VallaraProperty IsDeletableProperty;
		public readonly VallaraProperty IsClientStatusProperty;
		public readonly VallaraProperty IsCompositeStatusProperty;
		public readonly VallaraProperty IsSendErrorStatusProperty;
		public readonly VallaraProperty IsDestinationStatusProperty;
		public readonly VallaraProperty IsRescueStatusProperty;
		public readonly VallaraProperty IsRedirectTransfertStatusProperty;
		public readonly VallaraProperty IsSagePortalStatusProperty;
		public readonly VallaraProperty IsEdiPortalStatusProperty;
		public readonly VallaraProperty IsGoodStatusForArchiveSavePurgeProperty;
		public readonly VallaraProperty IsFinalStatusOtherProperty;
		public readonly VallaraProperty IsStatusTimerProperty;
		public readonly VallaraProperty PreviousStatusProperty;
		public readonly VallaraProperty NatureProperty;
		public readonly VallaraProperty EstablishmentProperty;
		public readonly VallaraProperty TypeDeclarationProperty;
		/// <summary>
		/// StatusDetails is the only property built with the collection domain and a lookup
		/// expression instead of a single-value domain, and the only one created with Flags.None.
		/// </summary>
		public readonly VallaraProperty StatusDetailsProperty;

		/// <summary>
		/// Each index lists its properties in a fixed order. All six RefDossier indexes put
		/// RefDossier first and differ only in which of IsFinalStatus, IsSendBack and IsArchive
		/// follow it.
		/// </summary>
		public readonly VallaraIndex IdxTypeIndex;
		/// <summary>
		/// KeyDecAuthorization is the only index built with a single false argument; every other
		/// index passes the pair false, true.
		/// </summary>
		public readonly VallaraIndex KeyDecAuthorizationIndex;
		public readonly VallaraIndex IdxRefDossierIndex;
		public readonly VallaraIndex IdxRefDossierIsFinalIndex;
		public readonly VallaraIndex IdxRefDossierIsFinalIsSendBackIndex;
		public readonly VallaraIndex IdxRefDossierIsFinalIsArchiveIndex;
		public readonly VallaraIndex IdxRefDossierIsFinalIsSendBackIsArchiveIndex;
		public readonly VallaraIndex IdxRefDossierIsArchiveIndex;

		/// <summary>
		/// Called as the very last step of the constructor, after the table name is set, so code
		/// placed here can use every property, index and key declared in this class.
		/// </summary>
		private void ConstructorUserCode() {
		}

		/// <summary>
		/// Protected because the class is abstract, so only a derived model calls it. The base
		/// receives the given world, type and name together with the fixed string "Declaration".
		/// </summary>
		protected EdiDeclarationModel(VallaraBaseWorld world, Type type, string name) : 
				base(world, type, name, "Declaration") {
			// In this constructor, every string property built with the trailing false, true
			// arguments is created without the Mandatory flag. Every mandatory string property
			// uses the three-argument Make.
			SBMIdProperty = new VallaraProperty(this, "SBMId", VallaraString.Domain.Make(64, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint, false, true));
			// A new declaration starts with a GUID-formatted default rather than no value. Records
			// that keep this default all carry the same SBMId, both in the secondary key and in
			// the EdiStatusDetail link.
			SBMIdProperty.DefaultValue = Guid.Empty.ToString();

			// Type, Nature and TypeDeclaration get their domain from
			// VallaraCSharpEnum.Domain.MakeDomain with false. Status, PreviousStatus and OpCoCode
			// use VallaraDomain.ForType instead.
			TypeProperty = new VallaraProperty(this, "Type", VallaraCSharpEnum.Domain.MakeDomain(typeof(EdiDeclarationDeclarationTypeEnum), false), VallaraProperty.Flags.Mandatory);
			IsXmlFormatProperty = new VallaraProperty(this, "IsXmlFormat", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			StatusProperty = new VallaraProperty(this, "Status", VallaraDomain.ForType(typeof(DeclarationBizlogStatusEnum)), VallaraProperty.Flags.Mandatory);
			StatusNameProperty = new VallaraProperty(this, "StatusName", VallaraString.Domain.Make(150, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint), VallaraProperty.Flags.Mandatory);
			IsFinalStatusProperty = new VallaraProperty(this, "IsFinalStatus", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			InformationUrlProperty = new VallaraProperty(this, "InformationUrl", VallaraString.Domain.Make(250, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint, false, true));
			// CreationStamp uses the not-nullable timestamp domain and is mandatory.
			// LastModificationStamp uses the default timestamp domain and has no flags.
			CreationStampProperty = new VallaraProperty(this, "CreationStamp", VallaraTimestamp.NotNullableDomain, VallaraProperty.Flags.Mandatory);
			LastModificationStampProperty = new VallaraProperty(this, "LastModificationStamp", VallaraTimestamp.DefaultDomain);
			// PeriodBegin and PeriodEnd are separate optional dates, and nothing in this class
			// checks that the begin date is not after the end date.
			PeriodBeginProperty = new VallaraProperty(this, "PeriodBegin", VallaraDate.DefaultDomain);
			PeriodEndProperty = new VallaraProperty(this, "PeriodEnd", VallaraDate.DefaultDomain);
			OrigineProperty = new VallaraProperty(this, "Origine", VallaraString.Domain.Make(80, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint), VallaraProperty.Flags.Mandatory);
			DestinationProperty = new VallaraProperty(this, "Destination", VallaraString.Domain.Make(80, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint), VallaraProperty.Flags.Mandatory);
			TaxDebtorNameProperty = new VallaraProperty(this, "TaxDebtorName", VallaraString.Domain.Make(150, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint, false, true));
			TaxDebtorIdProperty = new VallaraProperty(this, "TaxDebtorId", VallaraString.Domain.Make(80, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint, false, true));
			ProductIdProperty = new VallaraProperty(this, "ProductId", VallaraString.Domain.Make(80, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint), VallaraProperty.Flags.Mandatory);
			ProductNameProperty = new VallaraProperty(this, "ProductName", VallaraString.Domain.Make(80, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint), VallaraProperty.Flags.Mandatory);
			PortalNameProperty = new VallaraProperty(this, "PortalName", VallaraString.Domain.Make(100, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint, false, true));
			OpCoCodeProperty = new VallaraProperty(this, "OpCoCode", VallaraDomain.ForType(typeof(ServiceOpCoCodeEnum)), VallaraProperty.Flags.Mandatory);
			VersionProperty = new VallaraProperty(this, "Version", VallaraString.Domain.Make(10, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint), VallaraProperty.Flags.Mandatory);
			SerialNumberProperty = new VallaraProperty(this, "SerialNumber", VallaraString.Domain.Make(250, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint, false, true));
			DescriptionProperty = new VallaraProperty(this, "Description", VallaraString.Domain.Make(100, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint, false, true));
			CommentProperty = new VallaraProperty(this, "Comment", VallaraString.Domain.Make(250, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint, false, true));
			NotificationEmailProperty = new VallaraProperty(this, "NotificationEmail", VallaraString.Domain.Make(250, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint, false, true));
			FileResponseProperty = new VallaraProperty(this, "FileResponse", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			// This overload takes the name twice. IsArchive, TraductEdiFileName, SaveFolder,
			// IsTest, ChecksumDeclaration, Nature and TypeDeclaration each pass the same string in
			// both places.
			IsArchiveProperty = new VallaraProperty(this, "IsArchive", "IsArchive", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			AuthorizationSBMIdProperty = new VallaraProperty(this, "AuthorizationSBMId", VallaraString.Domain.Make(64, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint, false, true));
			// This is the same GUID-formatted default as SBMId. AuthorizationSBMId is the only
			// property in KeyDecAuthorization, so declarations left at this default all share one
			// value in that index.
			AuthorizationSBMIdProperty.DefaultValue = Guid.Empty.ToString();

			// TraductEdiFileName is the only string property compared case-sensitively; every
			// other string property here uses CaseInsensitive.
			TraductEdiFileNameProperty = new VallaraProperty(this, "TraductEdiFileName", "TraductEdiFileName", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.CaseSensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint, false, true));
			SaveFolderProperty = new VallaraProperty(this, "SaveFolder", "SaveFolder", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint, false, true));
			IsFromImportProperty = new VallaraProperty(this, "IsFromImport", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IsTestProperty = new VallaraProperty(this, "IsTest", "IsTest", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			// Each flag is marked as a result by SetIsResult right after it is built. Do the same
			// when adding or changing such a flag, here and for the other derived status flags.
			IsErrorStatusProperty = new VallaraProperty(this, "IsErrorStatus", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IsErrorStatusProperty.SetIsResult();
			ChecksumDeclarationProperty = new VallaraProperty(this, "ChecksumDeclaration", "ChecksumDeclaration", VallaraString.Domain.Make(64, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint, false, true));
			// RefDossier is optional and limited to 50 characters, yet it is the leading property
			// of six of the eight indexes declared below.
			RefDossierProperty = new VallaraProperty(this, "RefDossier", VallaraString.Domain.Make(50, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint, false, true));
			IsSendBackProperty = new VallaraProperty(this, "IsSendBack", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IsCSVProperty = new VallaraProperty(this, "IsCSV", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IsDeletableProperty = new VallaraProperty(this, "IsDeletable", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IsDeletableProperty.SetIsResult();
			IsClientStatusProperty = new VallaraProperty(this, "IsClientStatus", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IsClientStatusProperty.SetIsResult();
			IsCompositeStatusProperty = new VallaraProperty(this, "IsCompositeStatus", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IsCompositeStatusProperty.SetIsResult();
			IsSendErrorStatusProperty = new VallaraProperty(this, "IsSendErrorStatus", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IsSendErrorStatusProperty.SetIsResult();
			IsDestinationStatusProperty = new VallaraProperty(this, "IsDestinationStatus", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IsDestinationStatusProperty.SetIsResult();
			IsRescueStatusProperty = new VallaraProperty(this, "IsRescueStatus", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IsRescueStatusProperty.SetIsResult();
			IsRedirectTransfertStatusProperty = new VallaraProperty(this, "IsRedirectTransfertStatus", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IsRedirectTransfertStatusProperty.SetIsResult();
			IsSagePortalStatusProperty = new VallaraProperty(this, "IsSagePortalStatus", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IsSagePortalStatusProperty.SetIsResult();
			IsEdiPortalStatusProperty = new VallaraProperty(this, "IsEdiPortalStatus", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IsEdiPortalStatusProperty.SetIsResult();
			IsGoodStatusForArchiveSavePurgeProperty = new VallaraProperty(this, "IsGoodStatusForArchiveSavePurge", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IsGoodStatusForArchiveSavePurgeProperty.SetIsResult();
			IsFinalStatusOtherProperty = new VallaraProperty(this, "IsFinalStatusOther", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IsFinalStatusOtherProperty.SetIsResult();
			IsStatusTimerProperty = new VallaraProperty(this, "IsStatusTimer", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IsStatusTimerProperty.SetIsResult();
			// PreviousStatus is mandatory and marked with SetIsResult, so it is declared as a
			// result like the Is... status flags built before it.
			PreviousStatusProperty = new VallaraProperty(this, "PreviousStatus", VallaraDomain.ForType(typeof(DeclarationBizlogStatusEnum)), VallaraProperty.Flags.Mandatory);
			PreviousStatusProperty.SetIsResult();
			NatureProperty = new VallaraProperty(this, "Nature", "Nature", VallaraCSharpEnum.Domain.MakeDomain(typeof(EdiDeclarationNatureEnum), false), VallaraProperty.Flags.Mandatory);
			EstablishmentProperty = new VallaraProperty(this, "Establishment", VallaraString.Domain.Make(150, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.NoConstraint, false, true));
			TypeDeclarationProperty = new VallaraProperty(this, "TypeDeclaration", "TypeDeclaration", VallaraCSharpEnum.Domain.MakeDomain(typeof(EdiDeclarationTypeEnum), false), VallaraProperty.Flags.Mandatory);
			// The lookup string names EdiStatusDetail.ByDeclaration with SBMId as the first of
			// eight arguments and wildcards for the other seven. It is plain text and is not
			// checked at compile time, so renaming SBMId means editing this string by hand.
			StatusDetailsProperty = new VallaraProperty(this, "StatusDetails", VallaraCollection.DefaultDomain, "EdiStatusDetail.ByDeclaration(SBMId,*,*,*,*,*,*,*)", VallaraProperty.Flags.None);

			// Indexes must be created only after every property they list, because the arrays read
			// the property fields. A field not yet assigned at this point would go into the array
			// as null.
			IdxTypeIndex = new VallaraIndex(this, "IdxType", new VallaraProperty[] {
						TypeProperty}, false, true);
			KeyDecAuthorizationIndex = new VallaraIndex(this, "KeyDecAuthorization", new VallaraProperty[] {
						AuthorizationSBMIdProperty}, false);
			IdxRefDossierIndex = new VallaraIndex(this, "IdxRefDossier", new VallaraProperty[] {
						RefDossierProperty}, false, true);
			IdxRefDossierIsFinalIndex = new VallaraIndex(this, "IdxRefDossierIsFinal", new VallaraProperty[] {
						RefDossierProperty, 
						IsFinalStatusProperty}, false, true);
			IdxRefDossierIsFinalIsSendBackIndex = new VallaraIndex(this, "IdxRefDossierIsFinalIsSendBack", new VallaraProperty[] {
						RefDossierProperty, 
						IsFinalStatusProperty, 
						IsSendBackProperty}, false, true);
			IdxRefDossierIsFinalIsArchiveIndex = new VallaraIndex(this, "IdxRefDossierIsFinalIsArchive", new VallaraProperty[] {
						RefDossierProperty, 
						IsFinalStatusProperty, 
						IsArchiveProperty}, false, true);
			IdxRefDossierIsFinalIsSendBackIsArchiveIndex = new VallaraIndex(this, "IdxRefDossierIsFinalIsSendBackIsArchive", new VallaraProperty[] {
						RefDossierProperty, 
						IsFinalStatusProperty, 
						IsSendBackProperty, 
						IsArchiveProperty}, false, true);
			IdxRefDossierIsArchiveIndex = new VallaraIndex(this, "IdxRefDossierIsArchive", new VallaraProperty[] {
						RefDossierProperty, 
						IsArchiveProperty}, false, true);
			// The key array reads SBMIdProperty, so this call must stay after that property is
			// built.
			MakeSecondaryKey(new VallaraProperty[] {
						SBMIdProperty}, true);
			// Assigning this array replaces any references already set on SBMIdProperty. It names
			// EdiStatusDetail and DeclarationSBMId as strings, so if either name changes, this
			// line and the StatusDetails lookup both need the same edit.
			SBMIdProperty.PropertyReferences = new VallaraPropertyThunk[] {
					new VallaraPropertyThunk(WorldObject, "EdiStatusDetail", "DeclarationSBMId")};
			// TableName is set after all properties, indexes and the key are in place. It is a
			// different string from the "Declaration" passed to the base constructor.
			TableName = "EdiDeclaration";
			ConstructorUserCode();
		}

		#region 'LIST Methods' 
		/// <summary>
		/// The cast holds because the override below always builds a VallaraList of EdiDeclaration,
		/// assuming the base method delegates to it. Changing the list type there breaks this cast
		/// at run time.
		/// </summary>
		public new VallaraList<EdiDeclaration> NewCollection() {
			return (VallaraList<EdiDeclaration>)(base.NewCollection());
		}

		/// <summary>
		/// Passes every argument unchanged to the VallaraList&lt;EdiDeclaration&gt; constructor,
		/// with this model as the first argument. The parameterless NewCollection depends on this
		/// override for its cast.
		/// </summary>
		public override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, 
				int sortBits, object[] restrictingValues, bool readOnly) {
			return (new VallaraList<EdiDeclaration>(this, contents, sortExpressions, sortBits, 
					restrictingValues, readOnly));
		}
		#endregion 'LIST Methods' 

		#region 'Registration Key'
		/// <summary>
		/// The key is this file's namespace followed by "EdiDeclaration", written as a fixed
		/// string. Moving or renaming that type leaves the key unchanged unless this text is edited
		/// too.
		/// </summary>
		protected override string GetDefaultRegistrationKey() {
			return ("Eai.Services.Declarations.Model.Declaration.EdiDeclaration");
		}
		#endregion 'Registration Key'

		#region 'Resources'
		/// <summary>
		/// Returns the resource manager of EdiDeclarationBaseStrings for every instance, whichever
		/// derived model is in use.
		/// </summary>
		public override System.Resources.ResourceManager GetResourceManager() {
			return (EdiDeclarationBaseStrings.ResourceManager);
		}
		#endregion 'Resources'
	}
}

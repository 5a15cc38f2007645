/*
 * Four stored entity classes and one in-memory switch board. Each entity class pairs with a nested
 * Factory that binds the class to its model and table name and builds instances through
 * NewInstance. The private constructor means objects come only from that factory. Every stored
 * property reads and writes through the framework's typed accessors, keyed by the descriptors the
 * factory exposes. EdiStatusDetailObject also works out flags from its Status and reads a few
 * values from its linked declaration. EdiTvaOgaUsedObject rewrites its address fields inside one
 * transaction. EdiNotificationServerObject keeps one locked boolean per notification kind, in
 * memory only.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Eai.Services.Declarations.Protocol;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Model.Main;

namespace Eai.Services.Declarations.Bizlog.Declaration
{
	/// <summary>
	/// Status of a declaration at one addressee (table EdiStatusDetail). Its flags are worked out from
	/// its status; PeriodCalcule, ParentType, CreationDeclaration and SaveFolder come from its declaration.
	/// </summary>
	[Serializable]
	public sealed class EdiStatusDetailObject : VallaraBaseObject, EdiStatusDetail
	{
		/// <summary>
		/// Binds EdiStatusDetailObject to the "EdiStatusDetail" model; the framework calls
		/// NewInstance to make objects, passing the main manager that the new object keeps.
		/// </summary>
		[Serializable]
		public sealed class Factory : EdiStatusDetailModel
		{
			internal Factory(VallaraBaseWorld world) : base(world, typeof(EdiStatusDetailObject), "EdiStatusDetail") { }
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new EdiStatusDetailObject(this, mainMng); }
		}

		/// <summary>
		/// Private, so only the nested Factory (through NewInstance) can build an instance.
		/// </summary>
		private EdiStatusDetailObject(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
		/// <summary>
		/// Casts the object's factory back to Factory so the typed property descriptors can be
		/// reached; the cast throws InvalidCastException if the object was built by another
		/// factory.
		/// </summary>
		private Factory _f { get { return (Factory)GetFactory(); } }

		/// <summary>
		/// Explicit interface member: it exposes the inherited manager as IEdiMainManager, and the
		/// cast throws if the manager does not implement that interface.
		/// </summary>
		IEdiMainManager IEdiDeclTransactable.MainManager { get { return (IEdiMainManager)MainManager; } }

		/// <summary>
		/// Read-only: there is no setter, so the key cannot be changed through this object.
		/// </summary>
		public Guid InstanceId { get { return GuidPropertyValue(_f.InstanceIdProperty); } }
		public string DeclarationId { get { return StringPropertyValue(_f.DeclarationIdProperty); } set { SetStringPropertyValue(_f.DeclarationIdProperty, value); } }
		public string TaxDebtorName { get { return StringPropertyValue(_f.TaxDebtorNameProperty); } set { SetStringPropertyValue(_f.TaxDebtorNameProperty, value); } }
		public string TaxDebtorId { get { return StringPropertyValue(_f.TaxDebtorIdProperty); } set { SetStringPropertyValue(_f.TaxDebtorIdProperty, value); } }
		public string RecipientName { get { return StringPropertyValue(_f.RecipientNameProperty); } set { SetStringPropertyValue(_f.RecipientNameProperty, value); } }
		public string RecipientId { get { return StringPropertyValue(_f.RecipientIdProperty); } set { SetStringPropertyValue(_f.RecipientIdProperty, value); } }
		public string FacilityName { get { return StringPropertyValue(_f.FacilityNameProperty); } set { SetStringPropertyValue(_f.FacilityNameProperty, value); } }
		public string FacilityId { get { return StringPropertyValue(_f.FacilityIdProperty); } set { SetStringPropertyValue(_f.FacilityIdProperty, value); } }
		public bool IsFinalStatus { get { return BooleanPropertyValue(_f.IsFinalStatusProperty); } set { SetBooleanPropertyValue(_f.IsFinalStatusProperty, value); } }
		public VallaraTimestamp LastModificationStamp { get { return TimestampPropertyValue(_f.LastModificationStampProperty); } set { SetTimestampPropertyValue(_f.LastModificationStampProperty, value); } }
		/// <summary>
		/// Stored as an enum property and cast back on read; the flags below and StoreStatusFlags
		/// all derive from this value.
		/// </summary>
		public DeclarationBizlogStatusEnum Status { get { return (DeclarationBizlogStatusEnum)EnumPropertyValue(_f.StatusProperty); } set { SetEnumPropertyValue(_f.StatusProperty, value); } }
		public string StatusName { get { return StringPropertyValue(_f.StatusNameProperty); } set { SetStringPropertyValue(_f.StatusNameProperty, value); } }
		public string DeclarationSBMId { get { return StringPropertyValue(_f.DeclarationSBMIdProperty); } set { SetStringPropertyValue(_f.DeclarationSBMIdProperty, value); } }
		public VallaraDate PeriodBegin { get { return DatePropertyValue(_f.PeriodBeginProperty); } set { SetDatePropertyValue(_f.PeriodBeginProperty, value); } }
		public VallaraDate PeriodEnd { get { return DatePropertyValue(_f.PeriodEndProperty); } set { SetDatePropertyValue(_f.PeriodEndProperty, value); } }
		public int Periodicite { get { return IntPropertyValue(_f.PeriodiciteProperty); } set { SetIntPropertyValue(_f.PeriodiciteProperty, value); } }
		public string Montant { get { return StringPropertyValue(_f.MontantProperty); } set { SetStringPropertyValue(_f.MontantProperty, value); } }
		public bool IsLinked { get { return BooleanPropertyValue(_f.IsLinkedProperty); } set { SetBooleanPropertyValue(_f.IsLinkedProperty, value); } }
		public bool IsArchive { get { return BooleanPropertyValue(_f.IsArchiveProperty); } set { SetBooleanPropertyValue(_f.IsArchiveProperty, value); } }
		public string TypeDocument { get { return StringPropertyValue(_f.TypeDocumentProperty); } set { SetStringPropertyValue(_f.TypeDocumentProperty, value); } }
		public string StatusId { get { return StringPropertyValue(_f.StatusIdProperty); } set { SetStringPropertyValue(_f.StatusIdProperty, value); } }
		public string Entreprise { get { return StringPropertyValue(_f.EntrepriseProperty); } set { SetStringPropertyValue(_f.EntrepriseProperty, value); } }
		public string Salaried { get { return StringPropertyValue(_f.SalariedProperty); } set { SetStringPropertyValue(_f.SalariedProperty, value); } }
		public string Matricule { get { return StringPropertyValue(_f.MatriculeProperty); } set { SetStringPropertyValue(_f.MatriculeProperty, value); } }
		public string NIR { get { return StringPropertyValue(_f.NIRProperty); } set { SetStringPropertyValue(_f.NIRProperty, value); } }
		public string Motif { get { return StringPropertyValue(_f.MotifProperty); } set { SetStringPropertyValue(_f.MotifProperty, value); } }
		public VallaraDate DateArret { get { return DatePropertyValue(_f.DateArretProperty); } set { SetDatePropertyValue(_f.DateArretProperty, value); } }
		/// <summary>
		/// Link to the owning declaration; SaveFolder, ParentType and CreationDeclaration read
		/// through it, and each falls back to a default when it is null.
		/// </summary>
		public EdiDeclaration Declaration { get { return (EdiDeclaration)GetPropertyValue(_f.DeclarationProperty); } set { SetPropertyValue(_f.DeclarationProperty, value); } }

		/// <summary>
		/// Computed from Status on every read, not read from the stored IsClientStatus column, so
		/// it always matches the current Status.
		/// </summary>
		public bool IsClientStatus { get { return EdiStatusKinds.IsClient(Status); } }
		public bool IsEdiPortalStatus { get { return EdiStatusKinds.IsEdiPortal(Status); } }
		/// <summary>
		/// True for both kinds of failure: a plain error status and a send error status both count.
		/// </summary>
		public bool IsErrorStatus { get { return EdiStatusKinds.IsError(Status) || EdiStatusKinds.IsSendError(Status); } }

		/// <summary>
		/// Copies the three computed flags into their stored columns. Shown code writes those
		/// columns only here, so after Status changes they stay stale until this is called.
		/// </summary>
		internal void StoreStatusFlags()
		{
			SetBooleanPropertyValue(_f.IsClientStatusProperty, IsClientStatus);
			SetBooleanPropertyValue(_f.IsEdiPortalStatusProperty, IsEdiPortalStatus);
			SetBooleanPropertyValue(_f.IsErrorStatusProperty, IsErrorStatus);
		}

		/// <summary>
		/// Derived text: the getter formats PeriodBegin and PeriodEnd through
		/// EdiDeclarationManager.FormatPeriod, and the setter throws so no one can store a value
		/// that differs from the dates.
		/// </summary>
		public string PeriodCalcule
		{
			get { return EdiDeclarationManager.FormatPeriod(PeriodBegin, PeriodEnd); }
			set { throw new NotSupportedException("EdiStatusDetail.PeriodCalcule comes from PeriodBegin and PeriodEnd"); }
		}

		public string SaveFolder
		{
			// Reads the declaration once into a local, so the null check and the read use the same
			// object; with no declaration the result is "" rather than null.
			get { EdiDeclaration d = Declaration; return d == null ? "" : d.SaveFolder; }
			set { throw new NotSupportedException("EdiStatusDetail.SaveFolder is its declaration's"); }
		}

		public EdiDeclarationDeclarationTypeEnum ParentType
		{
			// With no declaration this gives EdiDeclarationDeclarationTypeEnum.Unknown, and
			// TypeLabel then converts Unknown.
			get { EdiDeclaration d = Declaration; return d == null ? EdiDeclarationDeclarationTypeEnum.Unknown : d.Type; }
			set { throw new NotSupportedException("EdiStatusDetail.ParentType is its declaration's"); }
		}

		public VallaraTimestamp CreationDeclaration
		{
			// Unlike SaveFolder, a missing declaration gives null here, not an empty value, so
			// callers must check for null.
			get { EdiDeclaration d = Declaration; return d == null ? null : d.CreationStamp; }
			set { throw new NotSupportedException("EdiStatusDetail.CreationDeclaration is its declaration's"); }
		}

		/// <summary>Grid column: the label of the declaration's type.</summary>
		public string TypeLabel
		{
			// Uses the manager's own conversion of ParentType, so the label follows the
			// declaration's type and falls back to the label of Unknown when there is no
			// declaration.
			get { return ((IEdiMainManager)MainManager).DeclarationManager.ConvertStringDeclarationTypeEnumToLabel(ParentType); }
		}
	}

	/// <summary>
	/// Authorization given by the authorization portal for sending a declaration (table EdiAuthorization).
	/// </summary>
	[Serializable]
	public sealed class EdiAuthorizationObject : VallaraBaseObject, EdiAuthorization
	{
		/// <summary>
		/// Binds EdiAuthorizationObject to the "EdiAuthorization" model, the same way as the status
		/// detail factory.
		/// </summary>
		[Serializable]
		public sealed class Factory : EdiAuthorizationModel
		{
			internal Factory(VallaraBaseWorld world) : base(world, typeof(EdiAuthorizationObject), "EdiAuthorization") { }
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new EdiAuthorizationObject(this, mainMng); }
		}

		/// <summary>
		/// Private, so instances come only from Factory.NewInstance.
		/// </summary>
		private EdiAuthorizationObject(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
		private Factory _f { get { return (Factory)GetFactory(); } }

		/// <summary>
		/// The same explicit manager exposure as the other entities; the cast throws if the manager
		/// is not an IEdiMainManager.
		/// </summary>
		IEdiMainManager IEdiDeclTransactable.MainManager { get { return (IEdiMainManager)MainManager; } }

		public Guid InstanceId { get { return GuidPropertyValue(_f.InstanceIdProperty); } }
		public string SBMId { get { return StringPropertyValue(_f.SBMIdProperty); } set { SetStringPropertyValue(_f.SBMIdProperty, value); } }
		public VallaraTimestamp DeclarationStamp { get { return TimestampPropertyValue(_f.DeclarationStampProperty); } set { SetTimestampPropertyValue(_f.DeclarationStampProperty, value); } }
		public string PortalLogin { get { return StringPropertyValue(_f.PortalLoginProperty); } set { SetStringPropertyValue(_f.PortalLoginProperty, value); } }
		public string PortalName { get { return StringPropertyValue(_f.PortalNameProperty); } set { SetStringPropertyValue(_f.PortalNameProperty, value); } }
		/// <summary>
		/// Held and stored as a plain string, with no check or transformation in this class.
		/// </summary>
		public string MD5Key { get { return StringPropertyValue(_f.MD5KeyProperty); } set { SetStringPropertyValue(_f.MD5KeyProperty, value); } }
		public AuthenticationMethod AuthenticationMethod { get { return (AuthenticationMethod)EnumPropertyValue(_f.AuthenticationMethodProperty); } set { SetEnumPropertyValue(_f.AuthenticationMethodProperty, value); } }
		public string OperationKey { get { return StringPropertyValue(_f.OperationKeyProperty); } set { SetStringPropertyValue(_f.OperationKeyProperty, value); } }
		public string Seed { get { return StringPropertyValue(_f.SeedProperty); } set { SetStringPropertyValue(_f.SeedProperty, value); } }
		public string DeclarationUrl { get { return StringPropertyValue(_f.DeclarationUrlProperty); } set { SetStringPropertyValue(_f.DeclarationUrlProperty, value); } }
		public string TrackingUrl { get { return StringPropertyValue(_f.TrackingUrlProperty); } set { SetStringPropertyValue(_f.TrackingUrlProperty, value); } }
		public string DeclarationSBMId { get { return StringPropertyValue(_f.DeclarationSBMIdProperty); } set { SetStringPropertyValue(_f.DeclarationSBMIdProperty, value); } }
		public string CustomerCode { get { return StringPropertyValue(_f.CustomerCodeProperty); } set { SetStringPropertyValue(_f.CustomerCodeProperty, value); } }
		public string Pseudo { get { return StringPropertyValue(_f.PseudoProperty); } set { SetStringPropertyValue(_f.PseudoProperty, value); } }
	}

	/// <summary>
	/// Whether a group of the declarations grid is expanded (table DeclarationVisuel).
	/// </summary>
	[Serializable]
	public sealed class EdiDeclarationVisuelObject : VallaraBaseObject, EdiDeclarationVisuel
	{
		/// <summary>
		/// Binds EdiDeclarationVisuelObject to the "EdiDeclarationVisuel" model.
		/// </summary>
		[Serializable]
		public sealed class Factory : EdiDeclarationVisuelModel
		{
			internal Factory(VallaraBaseWorld world) : base(world, typeof(EdiDeclarationVisuelObject), "EdiDeclarationVisuel") { }
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new EdiDeclarationVisuelObject(this, mainMng); }
		}

		private EdiDeclarationVisuelObject(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
		private Factory _f { get { return (Factory)GetFactory(); } }

		IEdiMainManager IEdiDeclTransactable.MainManager { get { return (IEdiMainManager)MainManager; } }

		public Guid InstanceId { get { return GuidPropertyValue(_f.InstanceIdProperty); } }
		public string SBMid { get { return StringPropertyValue(_f.SBMidProperty); } set { SetStringPropertyValue(_f.SBMidProperty, value); } }
		public string Label { get { return StringPropertyValue(_f.LabelProperty); } set { SetStringPropertyValue(_f.LabelProperty, value); } }
		/// <summary>
		/// Nullable: null means no expanded state has been stored for the group, as distinct from
		/// true or false.
		/// </summary>
		public bool? IsExpanded { get { return NullableBooleanPropertyValue(_f.IsExpandedProperty); } set { SetBooleanPropertyValue(_f.IsExpandedProperty, value); } }
		public VallaraTimestamp LastModificationStamp { get { return TimestampPropertyValue(_f.LastModificationStampProperty); } set { SetTimestampPropertyValue(_f.LastModificationStampProperty, value); } }
	}

	/// <summary>
	/// OGA (approved management body) used in a VAT declaration (table TvaOgaUsed).
	/// </summary>
	[Serializable]
	public sealed class EdiTvaOgaUsedObject : VallaraBaseObject, EdiTvaOgaUsed
	{
		/// <summary>
		/// Binds EdiTvaOgaUsedObject to the "EdiTvaOgaUsed" model.
		/// </summary>
		[Serializable]
		public sealed class Factory : EdiTvaOgaUsedModel
		{
			internal Factory(VallaraBaseWorld world) : base(world, typeof(EdiTvaOgaUsedObject), "EdiTvaOgaUsed") { }
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new EdiTvaOgaUsedObject(this, mainMng); }
		}

		private EdiTvaOgaUsedObject(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
		private Factory _f { get { return (Factory)GetFactory(); } }

		IEdiMainManager IEdiDeclTransactable.MainManager { get { return (IEdiMainManager)MainManager; } }

		public Guid InstanceId { get { return GuidPropertyValue(_f.InstanceIdProperty); } }
		public string CodePostal { get { return StringPropertyValue(_f.CodePostalProperty); } set { SetStringPropertyValue(_f.CodePostalProperty, value); } }
		public string Nom { get { return StringPropertyValue(_f.NomProperty); } set { SetStringPropertyValue(_f.NomProperty, value); } }
		public string NumeroOga { get { return StringPropertyValue(_f.NumeroOgaProperty); } set { SetStringPropertyValue(_f.NumeroOgaProperty, value); } }
		public string NumeroVoie { get { return StringPropertyValue(_f.NumeroVoieProperty); } set { SetStringPropertyValue(_f.NumeroVoieProperty, value); } }
		public string ReferenceInterne { get { return StringPropertyValue(_f.ReferenceInterneProperty); } set { SetStringPropertyValue(_f.ReferenceInterneProperty, value); } }
		/// <summary>
		/// Key of the RefClientIndex look-up in the manager; ModifyTvaOga does not change it.
		/// </summary>
		public string SirenClient { get { return StringPropertyValue(_f.SirenClientProperty); } set { SetStringPropertyValue(_f.SirenClientProperty, value); } }
		public string SirenOga { get { return StringPropertyValue(_f.SirenOgaProperty); } set { SetStringPropertyValue(_f.SirenOgaProperty, value); } }
		public string Ville { get { return StringPropertyValue(_f.VilleProperty); } set { SetStringPropertyValue(_f.VilleProperty, value); } }
		public string Voie { get { return StringPropertyValue(_f.VoieProperty); } set { SetStringPropertyValue(_f.VoieProperty, value); } }
		public string SBMId { get { return StringPropertyValue(_f.SBMIdProperty); } set { SetStringPropertyValue(_f.SBMIdProperty, value); } }

		/// <summary>
		/// Sets all eight address and identity fields as one transaction. SirenClient and SBMId are
		/// left as they are.
		/// </summary>
		public void ModifyTvaOga(string numeroOga, string nom, string voie, string ville, string numeroVoie, string codePostal, string sirenOga, string referenceInterne)
		{
			using (VallaraTransactionScope scope = new VallaraTransactionScope(MainManager))
			{
			// The local alias only names the object being edited; every assignment below still
			// goes to this instance.
			EdiTvaOgaUsedObject edited = this;
			edited.NumeroOga = numeroOga;
			edited.Nom = nom;
			edited.Voie = voie;
			edited.Ville = ville;
			edited.NumeroVoie = numeroVoie;
			edited.CodePostal = codePostal;
			edited.SirenOga = sirenOga;
			edited.ReferenceInterne = referenceInterne;
			// Commit is reached only after all eight setters succeed; if one throws, the scope is
			// disposed without Commit.
			scope.Commit();
			}
		}
	}

	/// <summary>
	/// Whether the declarations page follows the changes of the declarations and of their status
	/// details as they come (one switch per kind); the page reads it when it refreshes.
	/// </summary>
	public class EdiNotificationServerObject : IEdiNotificationServerObject
	{
		/// <summary>
		/// One slot per value of TypeNotificationServerEdi, indexed by the value cast to int; all
		/// slots start false. A value whose int is not below that count throws
		/// IndexOutOfRangeException.
		/// </summary>
		private readonly bool[] _started = new bool[Enum.GetValues(typeof(TypeNotificationServerEdi)).Length];

		/// <summary>
		/// Takes the lock on the array itself, so starts, stops and reads from different threads
		/// are serialized.
		/// </summary>
		public void StartNotificationServer(TypeNotificationServerEdi type)
		{
			lock (_started)
				_started[(int)type] = true;
		}

		public void StopNotificationServer(TypeNotificationServerEdi type)
		{
			lock (_started)
				_started[(int)type] = false;
		}

		/// <summary>
		/// Returns false for a kind that was never started or that was stopped last.
		/// </summary>
		public bool GetNotificationServer(TypeNotificationServerEdi type)
		{
			lock (_started)
				return _started[(int)type];
		}
	}
}

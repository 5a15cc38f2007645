/*
 * Defines the metadata for the bank EBICS entity: its constructor creates one descriptor per
 * column, a name index and the table mapping. These sit on top of the Guid InstanceId primary key,
 * which the base constructor creates first along with the external name "BankEbics". Scalar
 * columns are declared first. Six Guid certificate columns follow, each paired with a navigation
 * property that finds a BkECertificatX509 row through IdxPrimaryKey. Three collection properties
 * gather rows of other entities keyed by this row's InstanceId. The class is abstract, yet its
 * collection factories, registration key and resource manager all target the concrete BkEBankEbics
 * type.
 */
using System;
using Valdera.Kernel;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.DateTime;

namespace Eai.Services.BankEbics.Model.Bank
{
	/// <summary>
	/// dans l'espace de nommage Eai.Services.BankEbics.Model.Bank<br></br>
	/// Cette Classe de Base de type Décorée Privée permet d'avoir accès à certaines propriétés.<br></br>
	/// <p></p>
	/// Ne peut servir à la création d'objets. 
	/// </summary> 
	[Serializable]
	public abstract  class BkEBankEbicsModel : Eai.Services.BankEbics.Model.Main.BkEEbicsTransactableModel
	{
		#region Properties
		#region Standard Properties.
		/// <summary>
		/// One readonly descriptor per column or relation, each assigned exactly once in the
		/// constructor; together with the InstanceIdProperty inherited from the base class they
		/// make up the full column set of the BkEBankEbics table.
		/// </summary>
		public readonly VallaraProperty NomProperty;
		public readonly VallaraProperty CodeBankProperty;
		public readonly VallaraProperty ContactBankProperty;
		public readonly VallaraProperty StatusBankProperty;
		public readonly VallaraProperty UrlBankProperty;
		public readonly VallaraProperty HostIDProperty;
		public readonly VallaraProperty UserIDProperty;
		public readonly VallaraProperty PartnerIDProperty;
		public readonly VallaraProperty CertifE002Property;
		public readonly VallaraProperty CertifX002Property;
		public readonly VallaraProperty CertifBankE002Property;
		public readonly VallaraProperty CertifA005Property;
		public readonly VallaraProperty OrderIDINIProperty;
		public readonly VallaraProperty OrderIDHIAProperty;
		public readonly VallaraProperty OrderIDHPBProperty;
		public readonly VallaraProperty DateINIProperty;
		public readonly VallaraProperty DateHIAProperty;
		public readonly VallaraProperty StatusLabelBankProperty;
		public readonly VallaraProperty CertifBankX002Property;
		public readonly VallaraProperty OrderIDProperty;
		public readonly VallaraProperty CertifBankSslProperty;
		public readonly VallaraProperty LibelleInitialisationProperty;
		public readonly VallaraProperty RsaKeyProperty;
		public readonly VallaraProperty PSRProperty;
		public readonly VallaraProperty LastErrorProperty;
		public readonly VallaraProperty CountryCodeProperty;
		public readonly VallaraProperty UseSSL3Property;
		public readonly VallaraProperty CertificatA005FileProperty;
		public readonly VallaraProperty SignatureExterneProperty;
		public readonly VallaraProperty IsBankDataOkForInitialisationProperty;
		public readonly VallaraProperty CertificatX509_E002Property;
		public readonly VallaraProperty CertificatX509_X002Property;
		public readonly VallaraProperty ServiceBankProperty;
		public readonly VallaraProperty CertificatX509BankE002Property;
		public readonly VallaraProperty CertificatX509_A005Property;
		public readonly VallaraProperty CertificatX509BankX002Property;
		public readonly VallaraProperty CertificatX509_BankSSLProperty;
		public readonly VallaraProperty ParamOptionH003Property;
		public readonly VallaraProperty LinksProperty;
		/// <summary>
		/// Built in the constructor over the single property Nom.
		/// </summary>
		public readonly VallaraIndex BankNameIndex;

		#endregion
		#endregion
		#region Constructors
		/// <summary>
		/// Constructor constructor for pure abstract type.
		/// </summary>
		/// <param name="world">Class loaded in this world.</param>
		/// <param name="type">Type of mapped .Net class.</param>
		/// <param name="name">Name of this class.</param>
		protected BkEBankEbicsModel(VallaraBaseWorld world, Type type, string name)
						  : base(world, type, name, "BankEbics")
		{
			// Every Mandatory string column here calls Make with three arguments, while every
			// non-mandatory one passes the extra false, true pair (ContactBank, the OrderID
			// columns, LibelleInitialisation, LastError, CountryCode, CertificatA005File); keep
			// that pairing when adding a column.
			NomProperty = new VallaraProperty(this, "Nom", VallaraString.Domain.Make(250, VallaraString.Domain.CmpEnum.SortCI, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);
			CodeBankProperty = new VallaraProperty(this, "CodeBank", VallaraString.Domain.Make(100, VallaraString.Domain.CmpEnum.SortCS, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);
			ContactBankProperty = new VallaraProperty(this, "ContactBank", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.SortCI, VallaraString.Domain.CharConstraintEnum.None, false, true));
			// The domain is derived from the BkEBankState enum, so the values allowed for
			// StatusBank follow that enum's members.
			StatusBankProperty = new VallaraProperty(this, "StatusBank", VallaraCSharpEnum.Domain.MakeDomain(typeof(BkEBankState), false), VallaraProperty.Flags.Mandatory);
			UrlBankProperty = new VallaraProperty(this, "UrlBank", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.SortCI, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);
			HostIDProperty = new VallaraProperty(this, "HostID", VallaraString.Domain.Make(35, VallaraString.Domain.CmpEnum.SortCI, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);
			UserIDProperty = new VallaraProperty(this, "UserID", VallaraString.Domain.Make(36, VallaraString.Domain.CmpEnum.SortCI, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);
			PartnerIDProperty = new VallaraProperty(this, "PartnerID", VallaraString.Domain.Make(36, VallaraString.Domain.CmpEnum.SortCI, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);
			// The first of six nullable Guid columns (E002, X002, BankE002, A005, BankX002,
			// BankSsl) that hold the InstanceId of a certificate row; each gets a
			// PropertyReferences entry further down and a matching CertificatX509 navigation
			// property.
			CertifE002Property = new VallaraProperty(this, "CertifE002", VallaraGuid.NullableDomain);
			CertifX002Property = new VallaraProperty(this, "CertifX002", VallaraGuid.NullableDomain);
			CertifBankE002Property = new VallaraProperty(this, "CertifBankE002", VallaraGuid.NullableDomain);
			CertifA005Property = new VallaraProperty(this, "CertifA005", VallaraGuid.NullableDomain);
			// OrderIDINI, OrderIDHIA, OrderIDHPB and OrderID share the same optional string
			// domain, with 4 passed as the first Make argument.
			OrderIDINIProperty = new VallaraProperty(this, "OrderIDINI", VallaraString.Domain.Make(4, VallaraString.Domain.CmpEnum.SortCI, VallaraString.Domain.CharConstraintEnum.None, false, true));
			OrderIDHIAProperty = new VallaraProperty(this, "OrderIDHIA", VallaraString.Domain.Make(4, VallaraString.Domain.CmpEnum.SortCI, VallaraString.Domain.CharConstraintEnum.None, false, true));
			OrderIDHPBProperty = new VallaraProperty(this, "OrderIDHPB", VallaraString.Domain.Make(4, VallaraString.Domain.CmpEnum.SortCI, VallaraString.Domain.CharConstraintEnum.None, false, true));
			// DateINI and DateHIA carry no Mandatory flag, unlike most scalar columns here.
			DateINIProperty = new VallaraProperty(this, "DateINI", VallaraTimestamp.DefaultDomain);
			DateHIAProperty = new VallaraProperty(this, "DateHIA", VallaraTimestamp.DefaultDomain);
			StatusLabelBankProperty = new VallaraProperty(this, "StatusLabelBank", VallaraString.Domain.Make(100, VallaraString.Domain.CmpEnum.SortCI, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);
			// StatusLabelBank and IsBankDataOkForInitialisation are the only two properties marked
			// with SetIsResult, and both are also Mandatory.
			StatusLabelBankProperty.SetIsResult();
			CertifBankX002Property = new VallaraProperty(this, "CertifBankX002", VallaraGuid.NullableDomain);
			OrderIDProperty = new VallaraProperty(this, "OrderID", VallaraString.Domain.Make(4, VallaraString.Domain.CmpEnum.SortCI, VallaraString.Domain.CharConstraintEnum.None, false, true));
			CertifBankSslProperty = new VallaraProperty(this, "CertifBankSsl", VallaraGuid.NullableDomain);
			LibelleInitialisationProperty = new VallaraProperty(this, "LibelleInitialisation", VallaraString.Domain.Make(200, VallaraString.Domain.CmpEnum.SortCI, VallaraString.Domain.CharConstraintEnum.None, false, true));
			RsaKeyProperty = new VallaraProperty(this, "RsaKey", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			PSRProperty = new VallaraProperty(this, "PSR", VallaraString.Domain.Make(40, VallaraString.Domain.CmpEnum.SortCI, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);
			// Rows get this PSR value unless one is assigned; because the column is Mandatory, the
			// default supplies a value when none is set.
			PSRProperty.DefaultValue = "pain.002.001.02";
			LastErrorProperty = new VallaraProperty(this, "LastError", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.SortCS, VallaraString.Domain.CharConstraintEnum.None, false, true));
			CountryCodeProperty = new VallaraProperty(this, "CountryCode", VallaraString.Domain.Make(5, VallaraString.Domain.CmpEnum.SortCI, VallaraString.Domain.CharConstraintEnum.None, false, true));
			UseSSL3Property = new VallaraProperty(this, "UseSSL3", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			CertificatA005FileProperty = new VallaraProperty(this, "CertificatA005File", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.SortCI, VallaraString.Domain.CharConstraintEnum.None, false, true));
			SignatureExterneProperty = new VallaraProperty(this, "SignatureExterne", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IsBankDataOkForInitialisationProperty = new VallaraProperty(this, "IsBankDataOkForInitialisation", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IsBankDataOkForInitialisationProperty.SetIsResult();
			// The domain is given as a type-name thunk rather than a direct type reference. The
			// expression looks up IdxPrimaryKey, the InstanceId key the base class creates for
			// every transactable entity, with the Guid stored in CertifE002. If CertifE002 is
			// null, no key value is available for that lookup.
			CertificatX509_E002Property = new VallaraProperty(this, "CertificatX509_E002", new VallaraDomainThunk("Eai.Services.BankEbics.Model.Bank.BkECertificatX509"), "BkECertificatX509.IdxPrimaryKey(CertifE002)", VallaraProperty.Flags.None);
			CertificatX509_X002Property = new VallaraProperty(this, "CertificatX509_X002", new VallaraDomainThunk("Eai.Services.BankEbics.Model.Bank.BkECertificatX509"), "BkECertificatX509.IdxPrimaryKey(CertifX002)", VallaraProperty.Flags.None);
			// A collection of BkEServiceBank rows, found through their LienBanque key using this
			// bank's InstanceId; ParamOptionH003 below follows the same pattern with
			// ParamH003VersBank.
			ServiceBankProperty = new VallaraProperty(this, "ServiceBank", VallaraCollection.DefaultDomain, "BkEServiceBank.LienBanque(InstanceId)", VallaraProperty.Flags.None);
			// Same lookup as the other certificate navigations, keyed by CertifBankE002; the six
			// navigation expressions differ only in which Guid column they read, so renaming a
			// Certif column means updating its expression string too.
			CertificatX509BankE002Property = new VallaraProperty(this, "CertificatX509BankE002", new VallaraDomainThunk("Eai.Services.BankEbics.Model.Bank.BkECertificatX509"), "BkECertificatX509.IdxPrimaryKey(CertifBankE002)", VallaraProperty.Flags.None);
			CertificatX509_A005Property = new VallaraProperty(this, "CertificatX509_A005", new VallaraDomainThunk("Eai.Services.BankEbics.Model.Bank.BkECertificatX509"), "BkECertificatX509.IdxPrimaryKey(CertifA005)", VallaraProperty.Flags.None);
			CertificatX509BankX002Property = new VallaraProperty(this, "CertificatX509BankX002", new VallaraDomainThunk("Eai.Services.BankEbics.Model.Bank.BkECertificatX509"), "BkECertificatX509.IdxPrimaryKey(CertifBankX002)", VallaraProperty.Flags.None);
			CertificatX509_BankSSLProperty = new VallaraProperty(this, "CertificatX509_BankSSL", new VallaraDomainThunk("Eai.Services.BankEbics.Model.Bank.BkECertificatX509"), "BkECertificatX509.IdxPrimaryKey(CertifBankSsl)", VallaraProperty.Flags.None);
			ParamOptionH003Property = new VallaraProperty(this, "ParamOptionH003", VallaraCollection.DefaultDomain, "BkEParamOptionH003.ParamH003VersBank(InstanceId)", VallaraProperty.Flags.None);
			// The "*" leaves the second component of IdxSecondaryKey unconstrained, so every link
			// row whose first key part equals this InstanceId belongs to the collection.
			LinksProperty = new VallaraProperty(this, "Links", VallaraCollection.DefaultDomain, "BkEBankEbicsToSignataireLink.IdxSecondaryKey(InstanceId,*)", VallaraProperty.Flags.None);
			{
				// The nested block scopes this one-element array to the index construction; any
				// column added to the array would become part of the BankName index.
				var nameIdx = new VallaraProperty[1];
				nameIdx[0] = NomProperty;
				BankNameIndex = new VallaraIndex(this, "BankName", nameIdx, true, true, "", true);
			}
			// Each of the six Guid certificate columns is declared as referring to InstanceId on
			// IBkEEbicsTransactable, the interface name resolved through WorldObject, which ties
			// the stored Guid to a transactable row's primary key.
			CertifE002Property.PropertyReferences = new VallaraPropertyThunk[] { new VallaraPropertyThunk(WorldObject, "IBkEEbicsTransactable", "InstanceId") };
			CertifX002Property.PropertyReferences = new VallaraPropertyThunk[] { new VallaraPropertyThunk(WorldObject, "IBkEEbicsTransactable", "InstanceId") };
			CertifBankE002Property.PropertyReferences = new VallaraPropertyThunk[] { new VallaraPropertyThunk(WorldObject, "IBkEEbicsTransactable", "InstanceId") };
			CertifA005Property.PropertyReferences = new VallaraPropertyThunk[] { new VallaraPropertyThunk(WorldObject, "IBkEEbicsTransactable", "InstanceId") };
			CertifBankX002Property.PropertyReferences = new VallaraPropertyThunk[] { new VallaraPropertyThunk(WorldObject, "IBkEEbicsTransactable", "InstanceId") };
			CertifBankSslProperty.PropertyReferences = new VallaraPropertyThunk[] { new VallaraPropertyThunk(WorldObject, "IBkEEbicsTransactable", "InstanceId") };
			// Maps the descriptor to the BkEBankEbics table, the concrete type name rather than
			// this abstract class's name.
			TableName = "BkEBankEbics";
			// Runs last, after every property, index, reference and the table name are set, so
			// code placed in it can rely on all of them.
			ConstructorUserCode();
		}
		#endregion
		#region Methods
		/// <summary>
		/// Create a new standard BkEBankEbics collection.
		/// </summary>
		/// <returns>A new BkEBankEbics collection. Never null.</returns>
		public VallaraList<BkEBankEbics> NewCollection()
		{
			// This cast holds because the override below always builds a VallaraList<BkEBankEbics>. If
			// that override changes its return type, this cast throws.
			return (VallaraList<BkEBankEbics>)(base.NewCollection());
		}
		/// <summary>
		/// Create a new, custom BkEBankEbics collection.
		/// </summary>
		/// <param name="contents">Contents of created collection. Can be null.</param>
		/// <param name="sortExpressions">Expressions defining sorting order of the created collection. Can be null.</param>
		/// <param name="sortBits">BitSet if ascending/descending sorting is needed. Can be null.</param>
		/// <param name="restrictingValues">Desired values for restricting the type of objects constituting the created collection, i.e. some internal use only objects. Can be null.</param>
		/// <param name="readOnly">If true, creates a read only collection.</param>
		/// <returns>A BkEBankEbics collection. Neverr null.</returns>
		public override VallaraCollection NewCollection(object[] contents,
                                VallaraExpression[] sortExpressions,
                                int sortBits,
                                object[] restrictingValues,
                                bool readOnly)
		{
			// Passes every argument through unchanged into a list typed to BkEBankEbics. The
			// parameterless NewCollection above casts the base result to this type, so both
			// overloads yield the same list type.
			return new VallaraList<BkEBankEbics>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
		}
		override protected string GetDefaultRegistrationKey()
		{
			// Registers under the concrete BkEBankEbics full name, matching the naming used in the
			// domain thunks; changing either string separately would make them refer to different
			// registrations.
			return "Eai.Services.BankEbics.Model.Bank.BkEBankEbics";
		}
		#endregion
		#region Regional Methods
		/// <summary>
		/// Utility method to provide a ResourceManager specific to this class factory base.
		/// </summary>
		/// <returns>A ResourceManager containing strings specific to this class.</returns>
		public override System.Resources.ResourceManager GetResourceManager()
		{
			// Returns the shared resource manager of BkEBankBaseStrings.
			return BkEBankBaseStrings.ResourceManager;
		}
		#endregion
		private void ConstructorUserCode()
		{
		}
	}
}

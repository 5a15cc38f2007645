/*
 * Holds configuration for the shell's online services as plain string and boolean values. These
 * cover declaration, banking, validation, archive and EBICS addresses, subscription and membership
 * form addresses, and acceptance text paired with status flags. Each value sits in a private field
 * behind a get/set property. The nested Factory declares a VallaraProperty, named after the
 * matching public property, for most of them. The constructor hands the static FACTORY to the
 * base, and Factory.CreateObject builds new instances around a parent.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Eai.Shell.Model.Main;


namespace Eai.Shell.Model.Shared
{
	/// <summary>
	/// Summary description for EaiConfigurationInfo.
	/// </summary>
	[Serializable]
	public sealed class EaiConfigurationInfo : VallaraSerializableObject
	{
		#region Private Fields

		//Declaration
		private string _version;
		/// <summary>
		/// String fields here stay null until assigned, and most getters return them as stored,
		/// without a fallback.
		/// </summary>
		private string _declarationSageUrl;
		private string _declarationEdiUrl;
		private string _declarationEdiTrackingUrl;
		private string _declarationEdiRescueUrl;
		private string _declarationPortalEdiSageUrl;

		//Declaration (new)
		private string _declarationEdiNewSageUrl;
		/// <summary>
		/// Neither of these two "new" declaration fields, nor _declarationEdiNewSageUrl, has a
		/// VallaraProperty in Factory.
		/// </summary>
		private string _declarationEdiNewSageTrackingUrl;

		//Banking
		private string _bankingSageUrl;
		private string _bankingEdiUrl;
		private string _bankingEdiTrackingUrl;

		//Validation edi
		private string _validationUrl;
		/// <summary>
		/// Boolean flags such as this one read false until set.
		/// </summary>
		private bool _validationStatus;

		//Telereglement tva
		private string _formSouscriptionTVA;
		/// <summary>
		/// Each TVA and DUCS form address below has a matching string descriptor in Factory.
		/// </summary>
		private string _formAdhesionTelereglementTVA;

		//Telereglement ducs
		private string _formSouscriptionDUCS;
		private string _formAdhesionTelereglementDUCS;

		//Telereglement tdfc
		private string _formSouscriptionTDFC;

		//Telereglement edi-paiement et edi-fiscal
		private string _formAdhesionEdiPaiement;
		/// <summary>
		/// This is the only field whose getter substitutes a fallback value when it is empty.
		/// </summary>
		private string _formAdhesionEdiFiscal;
		

		//Archives
		private string _archiveServiceUrl;
		/// <summary>
		/// The archive values form a URL pair, plus a validation text and its boolean status.
		/// </summary>
		private string _archivePortalUrl;
		private string _archiveValidationCGU;
		private bool _archiveValidationCGUStatus;

		//Ebics
		private string _ebicsDeclarationUrl;
		/// <summary>
		/// The EBICS values mirror the archive group: addresses, then a validation text and its
		/// status flag.
		/// </summary>
		private string _ebicsFluxUrl;
		private string _ebicsUpsellUrl;
		private string _ebicsValidationCGU;
		private bool _ebicsValidationCGUStatus;
		#endregion

		#region FormAdhesionEdiFiscal

		/// <summary>
		/// Lazy fallback: when the stored value is null or empty, the getter writes a fixed
		/// document address into the field and returns it, so reads never yield null or empty.
		/// Factory declares no VallaraProperty with this name.
		/// </summary>
		public string FormAdhesionEdiFiscal
		{
			get
			{
				// Catches both the unset null state and an explicit "". For example, after setting
				// "", the next read returns the fallback and stores it.
				if (string.IsNullOrEmpty(_formAdhesionEdiFiscal))
				{
					_formAdhesionEdiFiscal = "http://www.portal.example/Documents/Portail/pdf/Adhesion_EDI_fiscal.pdf";
				}
				return _formAdhesionEdiFiscal;
			}
			set
			{
				// Accepts anything, including null; the fallback is applied on the next read, not
				// here.
				_formAdhesionEdiFiscal = value;
			}
		}
		#endregion FormAdhesionEdiFiscal

		#region FormAdhesionEdiPaiement

		/// <summary>
		/// Plain pass-through, unlike FormAdhesionEdiFiscal, so an unset value reads as null.
		/// </summary>
		public string FormAdhesionEdiPaiement
		{
			get
			{
				return this._formAdhesionEdiPaiement;
			}
			set
			{
				this._formAdhesionEdiPaiement = value;
			}
		}
		#endregion FormAdhesionEdiPaiement
	
		#region DeclarationEdiNewSageUrl

		/// <summary>
		/// Has a backing field and property but no descriptor in Factory, the same as
		/// DeclarationEdiNewSageTrackingUrl.
		/// </summary>
		public string DeclarationEdiNewSageUrl
		{
			get
			{
				return this._declarationEdiNewSageUrl;
			}
			set
			{
				this._declarationEdiNewSageUrl = value;
			}
		}
		#endregion DeclarationEdiNewSageUrl

		#region DeclarationEdiNewSageTrackingUrl

		public string DeclarationEdiNewSageTrackingUrl
		{
			get
			{
				return this._declarationEdiNewSageTrackingUrl;
			}
			set
			{
				this._declarationEdiNewSageTrackingUrl = value;
			}
		}
		#endregion DeclarationEdiNewSageTrackingUrl

		#region Constructors & Destructors
		/// <summary>
		/// Constructor for EaiConfigurationInfo
		/// </summary>
		/// <param name="parent">The parent object</param>
		public EaiConfigurationInfo(object parent):base(FACTORY,parent)
		{
		}
		#endregion Constructors & Destructor

		#region ArchiveServiceUrl
		/// <summary>
		/// ArchiveServiceUrl
		/// </summary>
		public string ArchiveServiceUrl
		{
			// Returns null if nothing was assigned; no default address is supplied.
			get
			{
				return _archiveServiceUrl;
			}
			set
			{
				this._archiveServiceUrl = value;
			}
		}

		#endregion

		#region ArchivePortalUrl
		/// <summary>
		/// ArchivePortalUrl
		/// </summary>
		public string ArchivePortalUrl
		{
			get
			{
				return _archivePortalUrl;
			}
			set
			{
				this._archivePortalUrl = value;
			}
		}
		#endregion

		#region ArchiveValidationCGU
		/// <summary>
		/// Paired with ArchiveValidationCGUStatus; the two are stored independently, and neither
		/// setter touches the other.
		/// </summary>
		public string ArchiveValidationCGU
		{
			get
			{	
				return _archiveValidationCGU;
			}
			set
			{
				this._archiveValidationCGU = value;
			}
		}
		#endregion

		#region ArchiveValidationCGUStatus
		/// <summary>
		/// Defaults to false; nothing in this class sets it from ArchiveValidationCGU.
		/// </summary>
		public bool ArchiveValidationCGUStatus
		{
			get
			{
				return this._archiveValidationCGUStatus;
			}
			set
			{
				this._archiveValidationCGUStatus = value;
			}
		}
		#endregion


		#region Version
		/// <summary>
		/// Version
		/// </summary>
		public string Version
		{
			// Stored as given; nothing in this class parses or compares it.
			get
			{
				return this._version;
			}
			set
			{
				this._version = value;
			}
		}

		#endregion

		#region DeclarationSageUrl
		/// <summary>
		/// DeclarationSageUrl
		/// </summary>
		public string DeclarationSageUrl
		{
			// This property and the declaration properties below are plain field accessors, each
			// with a same-named descriptor in Factory.
			get
			{
				return this._declarationSageUrl;
			}
			set
			{
				this._declarationSageUrl = value;
			}
		}

		#endregion

		#region DeclarationEdiUrl
		/// <summary>
		/// DeclarationEdiUrl
		/// </summary>
		public string DeclarationEdiUrl
		{
			get
			{
				return this._declarationEdiUrl;
			}
			set
			{
				this._declarationEdiUrl = value;
			}
		}

		#endregion

		#region DeclarationPortalEdiSageUrl
		/// <summary>
		/// DeclarationPortalEdiSageUrl
		/// </summary>
		public string DeclarationPortalEdiSageUrl
		{
			get
			{
				return this._declarationPortalEdiSageUrl;
			}
			set
			{
				this._declarationPortalEdiSageUrl = value;
			}
		}

		#endregion

		#region DeclarationEdiTrackingUrl
		/// <summary>
		/// DeclarationEdiTrackingUrl
		/// </summary>
		public string DeclarationEdiTrackingUrl
		{
			get
			{
				return this._declarationEdiTrackingUrl;
			}
			set
			{
				this._declarationEdiTrackingUrl = value;
			}
		}

		#endregion

		#region DeclarationEdiRescueUrl
		/// <summary>
		/// DeclarationEdiRescueUrl
		/// </summary>
		public string DeclarationEdiRescueUrl
		{
			get
			{
				return this._declarationEdiRescueUrl;
			}
			set
			{
				this._declarationEdiRescueUrl = value;
			}
		}

		#endregion

		#region BankingSageUrl
		/// <summary>
		/// BankingSageUrl
		/// </summary>
		public string BankingSageUrl
		{
			// The banking properties follow the same plain pattern and are null until set.
			get
			{
				return this._bankingSageUrl;
			}
			set
			{
				this._bankingSageUrl = value;
			}
		}

		#endregion

		#region BankingEdiUrl
		/// <summary>
		/// BankingEdiUrl
		/// </summary>
		public string BankingEdiUrl
		{
			get
			{
				return this._bankingEdiUrl;
			}
			set
			{
				this._bankingEdiUrl = value;
			}
		}

		#endregion

		#region BankingEdiTrackingUrl
		/// <summary>
		/// BankingEdiTrackingUrl
		/// </summary>
		public string BankingEdiTrackingUrl
		{
			get
			{
				return this._bankingEdiTrackingUrl;
			}
			set
			{
				this._bankingEdiTrackingUrl = value;
			}
		}

		#endregion

		#region ConnectionTest
		/// <summary>
		/// ConnectionTest
		/// </summary>
		public bool ConnectionTest
		{
			// Always returns false, whatever was assigned. No field backs it, yet Factory still
			// declares a boolean ConnectionTest descriptor.
			get
			{
				return false;
			}
			// Discards the value, so a read straight after a set still returns false.
			set
			{
			}
		}
		#endregion


		#region FormSouscriptionTVA
		/// <summary>
		/// FormSouscriptionTVA
		/// </summary>
		public string FormSouscriptionTVA
		{
			get
			{
				return this._formSouscriptionTVA;
			}
			set
			{
				this._formSouscriptionTVA = value;
			}
		}

		#endregion

		#region FormAdhesionTelereglementTVA
		/// <summary>
		/// FormAdhesionTelereglementTVA
		/// </summary>
		public string FormAdhesionTelereglementTVA
		{
			get
			{
				return this._formAdhesionTelereglementTVA;
			}
			set
			{
				this._formAdhesionTelereglementTVA = value;
			}
		}

		#endregion

		#region FormSouscriptionTDFC
		/// <summary>
		/// FormSouscriptionTDFC
		/// </summary>
		public string FormSouscriptionTDFC
		{
			get
			{
				return this._formSouscriptionTDFC;
			}
			set
			{
				this._formSouscriptionTDFC = value;
			}
		}

		#endregion

		#region FormSouscriptionDUCS
		/// <summary>
		/// FormSouscriptionDUCS
		/// </summary>
		public string FormSouscriptionDUCS
		{
			get
			{
				return this._formSouscriptionDUCS;
			}
			set
			{
				this._formSouscriptionDUCS = value;
			}
		}

		#endregion

		#region FormAdhesionTelereglementDUCS
		/// <summary>
		/// FormAdhesionTelereglementDUCS
		/// </summary>
		public string FormAdhesionTelereglementDUCS
		{
			get
			{
				return this._formAdhesionTelereglementDUCS;
			}
			set
			{
				this._formAdhesionTelereglementDUCS = value;
			}
		}

		#endregion

		#region ValidationUrl
		/// <summary>
		/// ValidationUrl
		/// </summary>
		public string ValidationUrl
		{
			// ValidationUrl and ValidationStatus are independent: setting one does not change the
			// other.
			get
			{
				return this._validationUrl;
			}
			set
			{
				this._validationUrl = value;
			}
		}

		#endregion

		#region ValidationStatus
		/// <summary>
		/// ValidationStatus
		/// </summary>
		public bool ValidationStatus
		{
			get
			{
				return this._validationStatus;
			}
			set
			{
				this._validationStatus = value;
			}
		}
		#endregion

		#region EbicsDeclarationUrl
		/// <summary>
		/// EbicsDeclarationUrl
		/// </summary>
		public string EbicsDeclarationUrl
		{
			// Each EBICS property is a plain accessor with a same-named descriptor in Factory.
			get 
			{ 
				return this._ebicsDeclarationUrl; 
			}
			set 
			{ 
				this._ebicsDeclarationUrl = value; 
			}
		}
		#endregion

		#region EbicsFluxUrl
		/// <summary>
		/// EbicsFluxUrl
		/// </summary>
		public string EbicsFluxUrl
		{
			get 
			{ 
				return this._ebicsFluxUrl; 
			}
			set 
			{ 
				this._ebicsFluxUrl = value; 
			}
		}
		#endregion

		#region EbicsUpsellUrl
		/// <summary>
		/// EbicsUpsellUrl
		/// </summary>
		public string EbicsUpsellUrl
		{
			get 
			{ 
				return this._ebicsUpsellUrl; 
			}
			set 
			{ 
				this._ebicsUpsellUrl = value; 
			}
		}
		#endregion

		#region EbicsValidationCGU
		public string EbicsValidationCGU
		{
			get
			{	
				return _ebicsValidationCGU;
			}
			set
			{
				this._ebicsValidationCGU = value;
			}
		}
		#endregion

		#region EbicsValidationCGUStatus
		/// <summary>
		/// Defaults to false and is not tied to EbicsValidationCGU by any code here.
		/// </summary>
		public bool EbicsValidationCGUStatus
		{
			get
			{
				return this._ebicsValidationCGUStatus;
			}
			set
			{
				this._ebicsValidationCGUStatus = value;
			}
		}
		#endregion

		/// <summary>
		/// Static but not readonly. The constructor passes whatever FACTORY holds at that moment,
		/// so replacing it changes the factory every later instance reports. It is typed as the
		/// base factory, so Factory's internal descriptor fields are reachable only by casting.
		/// </summary>
		public static VallaraSerializableObject.Factory FACTORY = new Factory("EaiConfigurationInfo", typeof(EaiConfigurationInfo));
		/// <summary>
		/// Internal and sealed, so outside this assembly the factory is seen only through FACTORY's
		/// base type.
		/// </summary>
		[Serializable]
		internal sealed class Factory:VallaraSerializableObject.Factory
		{
			/// <summary>
			/// One VallaraProperty per persisted value, each declared against this factory with the
			/// name of the matching public property.
			/// </summary>
			internal readonly VallaraProperty _versionProperty;
			internal readonly VallaraProperty _declarationSageUrlProperty;
			internal readonly VallaraProperty _declarationEdiUrlProperty;
			/// <summary>
			/// The field is spelt with a lowercase t, but the name it is declared with is
			/// DeclarationEdiTrackingUrl, matching the public property.
			/// </summary>
			internal readonly VallaraProperty _declarationEditrackingUrlProperty;
			internal readonly VallaraProperty _declarationEdiRescueUrlProperty;
			internal readonly VallaraProperty _declarationPortalEdiSageUrlProperty;
			
			internal readonly VallaraProperty _bankingSageUrlProperty;
			internal readonly VallaraProperty _bankingEdiUrlProperty;
			internal readonly VallaraProperty _bankingEditrackingUrlProperty;
		
			/// <summary>
			/// Descriptor for ConnectionTest, whose getter always returns false.
			/// </summary>
			internal readonly VallaraProperty _connectionTestProperty;

			/// <summary>
			/// This field and those below share names with the outer class's private fields, but
			/// they are separate Factory members holding descriptors, not values.
			/// </summary>
			internal readonly VallaraProperty _validationUrl;
			internal readonly VallaraProperty _validationStatus;

			internal readonly VallaraProperty _formSouscriptionTVA;
			internal readonly VallaraProperty _formAdhesionTelereglementTVA;

			internal readonly VallaraProperty _formSouscriptionTDFC;

			internal readonly VallaraProperty _formSouscriptionDUCS;
			internal readonly VallaraProperty _formAdhesionTelereglementDUCS;

			internal readonly VallaraProperty _archiveServiceUrl;
			internal readonly VallaraProperty _archivePortalUrl;
			internal readonly VallaraProperty _archiveValidationCGU;
			internal readonly VallaraProperty _archiveValidationCGUStatus;

			internal readonly VallaraProperty _ebicsDeclarationUrl;
			internal readonly VallaraProperty _ebicsFluxUrl;
			internal readonly VallaraProperty _ebicsUpsellUrl;
			internal readonly VallaraProperty _ebicsValidationCGU;
			internal readonly VallaraProperty _ebicsValidationCGUStatus;

			/// <summary>
			/// FormAdhesionEdiPaiement gets a descriptor here; FormAdhesionEdiFiscal,
			/// DeclarationEdiNewSageUrl and DeclarationEdiNewSageTrackingUrl get none.
			/// </summary>
			internal readonly VallaraProperty _formAdhesionEdiPaiement;
			
			/// <summary>
			/// Name strings match the outer class's public property names exactly; keep them in
			/// step when renaming a property. Strings use VallaraString.DefaultDomain, flags
			/// VallaraBoolean.DefaultDomain.
			/// </summary>
			internal Factory(String name, Type type):base(name,type)
			{
				this._versionProperty = new VallaraProperty(this, "Version", VallaraString.DefaultDomain);
				
				this._declarationSageUrlProperty = new VallaraProperty(this, "DeclarationSageUrl", VallaraString.DefaultDomain);
				this._declarationEdiUrlProperty = new VallaraProperty(this, "DeclarationEdiUrl", VallaraString.DefaultDomain);
				this._declarationEditrackingUrlProperty = new VallaraProperty(this, "DeclarationEdiTrackingUrl", VallaraString.DefaultDomain);
				this._declarationEdiRescueUrlProperty = new VallaraProperty(this, "DeclarationEdiRescueUrl", VallaraString.DefaultDomain);
				this._declarationPortalEdiSageUrlProperty = new VallaraProperty(this, "DeclarationPortalEdiSageUrl", VallaraString.DefaultDomain);
			
				this._bankingSageUrlProperty = new VallaraProperty(this, "BankingSageUrl", VallaraString.DefaultDomain);
				this._bankingEdiUrlProperty = new VallaraProperty(this, "BankingEdiUrl", VallaraString.DefaultDomain);
				this._bankingEditrackingUrlProperty = new VallaraProperty(this, "BankingEdiTrackingUrl", VallaraString.DefaultDomain);

				// Declared with the boolean domain, although the public property never returns
				// anything but false.
				this._connectionTestProperty = new VallaraProperty(this, "ConnectionTest", VallaraBoolean.DefaultDomain);

				this._validationUrl = new VallaraProperty(this, "ValidationUrl", VallaraString.DefaultDomain);
				this._formSouscriptionTVA = new VallaraProperty(this, "FormSouscriptionTVA", VallaraString.DefaultDomain);
				this._formAdhesionTelereglementTVA = new VallaraProperty(this, "FormAdhesionTelereglementTVA", VallaraString.DefaultDomain);
				this._formSouscriptionTDFC = new VallaraProperty(this, "FormSouscriptionTDFC", VallaraString.DefaultDomain);
				this._formSouscriptionDUCS = new VallaraProperty(this, "FormSouscriptionDUCS", VallaraString.DefaultDomain);
				this._formAdhesionTelereglementDUCS = new VallaraProperty(this, "FormAdhesionTelereglementDUCS", VallaraString.DefaultDomain);
				// Created after the form descriptors, although its field is declared next to
				// _validationUrl; each descriptor is built separately, one per readonly field.
				this._validationStatus = new VallaraProperty(this, "ValidationStatus", VallaraBoolean.DefaultDomain);

				this._archiveServiceUrl = new VallaraProperty(this, "ArchiveServiceUrl", VallaraString.DefaultDomain);
				this._archivePortalUrl = new VallaraProperty(this, "ArchivePortalUrl", VallaraString.DefaultDomain);
				this._archiveValidationCGU = new VallaraProperty(this, "ArchiveValidationCGU", VallaraString.DefaultDomain);
				this._archiveValidationCGUStatus = new VallaraProperty(this, "ArchiveValidationCGUStatus", VallaraBoolean.DefaultDomain);

				this._ebicsDeclarationUrl = new VallaraProperty(this, "EbicsDeclarationUrl", VallaraString.DefaultDomain);
				this._ebicsFluxUrl = new VallaraProperty(this, "EbicsFluxUrl", VallaraString.DefaultDomain);
				this._ebicsUpsellUrl = new VallaraProperty(this, "EbicsUpsellUrl", VallaraString.DefaultDomain);
				this._ebicsValidationCGU = new VallaraProperty(this, "EbicsValidationCGU", VallaraString.DefaultDomain);
				this._ebicsValidationCGUStatus = new VallaraProperty(this, "EbicsValidationCGUStatus", VallaraBoolean.DefaultDomain);

				this._formAdhesionEdiPaiement = new VallaraProperty(this, "FormAdhesionEdiPaiement", VallaraString.DefaultDomain);
			}
			/// <summary>
			/// Builds a fresh instance for the given parent. That instance's constructor passes the
			/// static FACTORY to the base, not necessarily this factory object.
			/// </summary>
			public override VallaraSerializableObject CreateObject(object parent)
			{
				return new EaiConfigurationInfo(parent); 
			}
		}
	}
}

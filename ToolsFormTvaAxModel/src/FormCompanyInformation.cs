/*
 * Holds a company's form details (string identifiers, an address, an integer profile, several
 * boolean flags, an optional third party and a list of legal representatives) and moves them to
 * and from an XML file. The nested Factory describes each serialized value as a VallaraProperty
 * with a domain, and the public or private properties below keep the matching values. Load reads a
 * file, builds the instance through FACTORY inside FormTvaMetaWorld.THIS, calls Verify and
 * remembers the path. Save writes ToXmlDocument back to that remembered path, so it depends on
 * Load having run first.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Collections;

namespace Tools.FormTvaAx.Model
{
	/// <summary>
	/// Description résumée de FormCompanyInformation.
	/// </summary>
	public sealed class FormCompanyInformation : VallaraSerializableObject, IFormCompanyInformation
	{
		/// <summary>
		/// Single shared factory describing this type's serialized properties. It is declared "new"
		/// because it hides the base class FACTORY field, so code that reaches it through
		/// VallaraSerializableObject gets the base factory instead.
		/// </summary>
		public static readonly new FormCompanyInformation.Factory FACTORY = new FormCompanyInformation.Factory () ;
		/// <summary>
		/// Describes every property that is read from and written to XML. Each VallaraProperty name
		/// given here is the XML name, which need not match the C# member name (for example
		/// "Version" for VersionProperty).
		/// </summary>
		public sealed new class Factory : VallaraSerializableObject.Factory
		{	
			/// <summary>
			/// These descriptors are readonly and each is assigned once in the Factory constructor.
			/// Adding a serialized value therefore takes a field here, a line in the constructor
			/// and a C# member named after its XML name.
			/// </summary>
			internal readonly VallaraProperty TvaAmount;
			internal readonly VallaraProperty RibKey;
			internal readonly VallaraProperty GuichetCode;
			internal readonly VallaraProperty BankAccountNumber;
			internal readonly VallaraProperty BankCode;
			internal readonly VallaraProperty TvaIntracomNumber;
			internal readonly VallaraProperty FrpNumber;
			/// <summary>
			/// The only descriptor with an integer domain (Int32Domain), matching the int property
			/// CompanyProfile. The flags below use VallaraBoolean.DefaultDomain and match the bool
			/// properties.
			/// </summary>
			internal readonly VallaraProperty CompanyProfile;
			internal readonly VallaraProperty TeledeclarationSubscription;
			internal readonly VallaraProperty TelepaymentSubscription;
			internal readonly VallaraProperty Termination;
			/// <summary>
			/// The declaration period bounds use the string domain, so they are kept and written as
			/// text and are not parsed as dates here.
			/// </summary>
			internal readonly VallaraProperty DeclarationDateBegin;
			internal readonly VallaraProperty DeclarationDateEnd;
			/// <summary>
			/// HasThirdParty is a separate flag: nothing in this class clears or checks the
			/// ThirdParty fields that follow when it is false.
			/// </summary>
			internal readonly VallaraProperty HasThirdParty;
			internal readonly VallaraProperty ThirdPartyCompany;
			internal readonly VallaraProperty ThirdPartyAddress;
			internal readonly VallaraProperty ThirdPartyAdditionalAddress;
			internal readonly VallaraProperty ThirdPartyPostalCode;
			internal readonly VallaraProperty ThirdPartyCity;
			internal readonly VallaraProperty ThirdPartySiretNumber;
			internal readonly VallaraProperty ThirdPartyPhone;
			internal readonly VallaraProperty ThirdPartyEmail;
			/// <summary>
			/// From here on, descriptors carry a Property suffix in C# but are registered under the
			/// shorter name, for example CompanyCodeProperty under "CompanyCode".
			/// </summary>
			internal readonly VallaraProperty VersionProperty;
			internal readonly VallaraProperty CompanyCodeProperty;
			internal readonly VallaraProperty StreetNumberProperty;
			internal readonly VallaraProperty StreetProperty;
			internal readonly VallaraProperty PostalCodeProperty;
			internal readonly VallaraProperty CityProperty;
			internal readonly VallaraProperty SiretProperty;
			internal readonly VallaraProperty FormLegalCompanyRepresentantsProperty;
			/// <summary>
			/// These three short descriptors are registered under the XML names MentionCA3,
			/// AnnexeMentionCA3 and PaiementImputation. That is why private alias properties with
			/// those names appear further down.
			/// </summary>
			internal readonly VallaraProperty MECA3 ;
			internal readonly VallaraProperty MEA ;
			internal readonly VallaraProperty PI ;

			/// <summary>
			/// Passes the name "FormCompanyInformation" and the CLR type to the base factory, then
			/// builds every descriptor with this factory as its first argument.
			/// </summary>
			public Factory () : base ("FormCompanyInformation", typeof (FormCompanyInformation))
			{
                TvaAmount = new VallaraProperty (this, "TvaAmount", VallaraString.DefaultDomain);
                RibKey = new VallaraProperty(this, "RibKey", VallaraString.DefaultDomain);
                GuichetCode = new VallaraProperty(this, "GuichetCode", VallaraString.DefaultDomain);
                BankAccountNumber = new VallaraProperty(this, "BankAccountNumber", VallaraString.DefaultDomain);
                BankCode = new VallaraProperty(this, "BankCode", VallaraString.DefaultDomain);
                TvaIntracomNumber = new VallaraProperty(this, "TvaIntracomNumber", VallaraString.DefaultDomain);
                FrpNumber = new VallaraProperty(this, "FrpNumber", VallaraString.DefaultDomain);
                CompanyProfile = new VallaraProperty(this, "CompanyProfile", VallaraInteger.Int32Domain);
                TeledeclarationSubscription = new VallaraProperty(this, "TeledeclarationSubscription", VallaraBoolean.DefaultDomain);
                TelepaymentSubscription = new VallaraProperty(this, "TelepaymentSubscription", VallaraBoolean.DefaultDomain);
                Termination = new VallaraProperty(this, "Termination", VallaraBoolean.DefaultDomain);
                DeclarationDateBegin = new VallaraProperty(this, "DeclarationDateBegin", VallaraString.DefaultDomain);
                DeclarationDateEnd = new VallaraProperty(this, "DeclarationDateEnd", VallaraString.DefaultDomain);
                HasThirdParty = new VallaraProperty(this, "HasThirdParty", VallaraBoolean.DefaultDomain);
                ThirdPartyCompany = new VallaraProperty(this, "ThirdPartyCompany", VallaraString.DefaultDomain);
                ThirdPartyAddress = new VallaraProperty(this, "ThirdPartyAddress", VallaraString.DefaultDomain);
                ThirdPartyAdditionalAddress = new VallaraProperty(this, "ThirdPartyAdditionalAddress", VallaraString.DefaultDomain);
                ThirdPartyPostalCode = new VallaraProperty(this, "ThirdPartyPostalCode", VallaraString.DefaultDomain);
                ThirdPartyCity = new VallaraProperty(this, "ThirdPartyCity", VallaraString.DefaultDomain);
                ThirdPartySiretNumber = new VallaraProperty(this, "ThirdPartySiretNumber", VallaraString.DefaultDomain);
                ThirdPartyPhone = new VallaraProperty(this, "ThirdPartyPhone", VallaraString.DefaultDomain);
                ThirdPartyEmail = new VallaraProperty(this, "ThirdPartyEmail", VallaraString.DefaultDomain);
                VersionProperty = new VallaraProperty(this, "Version", VallaraString.DefaultDomain);
                CompanyCodeProperty = new VallaraProperty(this, "CompanyCode", VallaraString.DefaultDomain);
                StreetNumberProperty = new VallaraProperty(this, "StreetNumber", VallaraString.DefaultDomain);
                StreetProperty = new VallaraProperty(this, "Street", VallaraString.DefaultDomain);
                PostalCodeProperty = new VallaraProperty(this, "PostalCode", VallaraString.DefaultDomain);
                CityProperty = new VallaraProperty(this, "City", VallaraString.DefaultDomain);
                SiretProperty = new VallaraProperty(this, "Siret", VallaraString.DefaultDomain);
                MECA3 = new VallaraProperty(this, "MentionCA3", VallaraBoolean.DefaultDomain);
                MEA = new VallaraProperty(this, "AnnexeMentionCA3", VallaraBoolean.DefaultDomain);
                PI = new VallaraProperty(this, "PaiementImputation", VallaraBoolean.DefaultDomain);
                // Built last and the only collection descriptor. Its element domain reads
                // FormLegalCompanyRepresentant.FACTORY, so that class's static factory is
                // initialized before this one finishes.
                FormLegalCompanyRepresentantsProperty = new VallaraProperty(this, "FormLegalCompanyRepresentants", VallaraCollection.MakeDomain(FormLegalCompanyRepresentant.FACTORY));
			}

			#region CreateObject
			/// <summary>
			/// Returns a new, empty instance under the given parent. The constructor attaches it to
			/// FACTORY and gives it an empty representative list.
			/// </summary>
			public override VallaraSerializableObject CreateObject(object parent)
			{
				return new FormCompanyInformation(parent);
			}
			#endregion
		}
		
		#region CONSTRUCTEURS
		/// <summary>
		/// Every instance starts with an empty representative collection made by
		/// FormLegalCompanyRepresentant.FACTORY, so FormLegalCompanyRepresentants is never null.
		/// Scalar fields keep their CLR defaults (null strings, 0, false) until set.
		/// </summary>
		public FormCompanyInformation (object parent) : base (FACTORY, parent)
		{
			_legalCompanyRepresentants = FormLegalCompanyRepresentant.FACTORY.NewCollection();
		}
		#endregion
        #region PROPRIETES

        #region TvaAmount

        /// <summary>
        /// Setters in this class store values unchanged, so an empty string stays empty rather than
        /// becoming null. FormDeclaration and FormLegalCompanyRepresentant differ: they pass values
        /// through VallaraString.NullIfEmpty.
        /// </summary>
        private string _tvaAmount;
        public string TvaAmount
        {
            get { return _tvaAmount; }
            set 
            { 
                _tvaAmount = value;
            }
        }
        #endregion
        #region RibKey

        private string _ribKey;
        public string RibKey
        {
            get { return _ribKey; }
            set
            {
                _ribKey = value;
            }
        }
        #endregion
        #region GuichetCode

        private string _guichetCode;
        public string GuichetCode
        {
            get { return _guichetCode; }
            set
            {
                _guichetCode = value;
            }
        }
        #endregion
        #region BankAccountNumber

        private string _bankAccountNumber;
        public string BankAccountNumber
        {
            get { return _bankAccountNumber; }
            set
            {
                _bankAccountNumber = value;
            }
        }
        #endregion
        #region BankCode

        private string _bankCode;
        public string BankCode
        {
            get { return _bankCode; }
            set
            {
                _bankCode = value;
            }
        }
        #endregion
        #region TvaIntracomNumber

        private string _tvaIntracomNumber;
        public string TvaIntracomNumber
        {
            get { return _tvaIntracomNumber; }
            set
            {
                _tvaIntracomNumber = value;
            }
        }
        #endregion
        #region FrpNumber

        private string _frpNumber;
        public string FrpNumber
        {
            get { return _frpNumber; }
            set
            {
                _frpNumber = value;
            }
        }
        #endregion
        #region CompanyProfile

        /// <summary>
        /// A plain int that defaults to 0; no range check is applied to the profile value here.
        /// </summary>
        private int _companyProfile;
        public int CompanyProfile
        {
            get { return _companyProfile; }
            set
            {
                _companyProfile = value;
            }
        }
        #endregion
        #region TeledeclarationSubscription

        private bool _teledeclarationSubscription;
        public bool TeledeclarationSubscription
        {
            get { return _teledeclarationSubscription; }
            set
            {
                _teledeclarationSubscription = value;
            }
        }
        #endregion
        #region TelepaymentSubscription

        private bool _telepaymentSubscription;
        public bool TelepaymentSubscription
        {
            get { return _telepaymentSubscription; }
            set
            {
                _telepaymentSubscription = value;
            }
        }
        #endregion
        #region Termination

        private bool _termination;
        public bool Termination
        {
            get { return _termination; }
            set
            {
                _termination = value;
            }
        }
        #endregion
        #region DeclarationDateBegin

        private string _declarationDateBegin;
        public string DeclarationDateBegin
        {
            get { return _declarationDateBegin; }
            set
            {
                _declarationDateBegin = value;
            }
        }
        #endregion
        #region DeclarationDateEnd

        /// <summary>
        /// The backing field is named _declarationEndDate, while the property and the XML name are
        /// DeclarationDateEnd.
        /// </summary>
        private string _declarationEndDate;
        public string DeclarationDateEnd
        {
            get { return _declarationEndDate; }
            set
            {
                _declarationEndDate = value;
            }
        }
        #endregion
        #region HasThirdParty

        private bool _hasThirdParty;
        public bool HasThirdParty
        {
            get { return _hasThirdParty; }
            set
            {
                _hasThirdParty = value;
            }
        }
        #endregion
        #region ThirdPartyCompany

        private string _thirdPartyCompany;
        public string ThirdPartyCompany
        {
            get { return _thirdPartyCompany; }
            set
            {
                _thirdPartyCompany = value;
            }
        }
        #endregion
        #region ThirdPartyAddress

        private string _thirdPartyAddress;
        public string ThirdPartyAddress
        {
            get { return _thirdPartyAddress; }
            set
            {
                _thirdPartyAddress = value;
            }
        }
        #endregion
        #region ThirdPartyAdditionalAddress

        private string _thirdPartyAdditionalAddress;
        public string ThirdPartyAdditionalAddress
        {
            get { return _thirdPartyAdditionalAddress; }
            set
            {
                _thirdPartyAdditionalAddress = value;
            }
        }
        #endregion
        #region ThirdPartyPostalCode

        private string _thirdPartyPostalCode;
        public string ThirdPartyPostalCode
        {
            get { return _thirdPartyPostalCode; }
            set
            {
                _thirdPartyPostalCode = value;
            }
        }
        #endregion
        #region ThirdPartyCity

        private string _thirdPartyCity;
        public string ThirdPartyCity
        {
            get { return _thirdPartyCity; }
            set
            {
                _thirdPartyCity = value;
            }
        }
        #endregion
        #region ThirdPartySiretNumber

        private string _thirdPartySiretNumber;
        public string ThirdPartySiretNumber
        {
            get { return _thirdPartySiretNumber; }
            set
            {
                _thirdPartySiretNumber = value;
            }
        }
        #endregion
        #region ThirdPartyPhone

        private string _thirdPartyPhone;
        public string ThirdPartyPhone
        {
            get { return _thirdPartyPhone; }
            set
            {
                _thirdPartyPhone = value;
            }
        }
        #endregion
        #region ThirdPartyEmail

        private string _thirdPartyEmail;
        public string ThirdPartyEmail
        {
            get { return _thirdPartyEmail; }
            set
            {
                _thirdPartyEmail = value;
            }
        }
        #endregion
        #region FormLegalCompanyRepresentants

        /// <summary>
        /// Created in the constructor and never replaced, because the property has no setter.
        /// Callers change the representatives by adding to or removing from the returned list.
        /// </summary>
        private VallaraCollection _legalCompanyRepresentants;
        /// <summary>
        /// Exposed as the non-generic System.Collections.IList, so items come back typed as object
        /// and need a cast to FormLegalCompanyRepresentant.
        /// </summary>
        public System.Collections.IList FormLegalCompanyRepresentants
		{
			get	{	return _legalCompanyRepresentants;		}
		}
        #endregion
        #region Version

        private string _version;
		public string Version
		{
			get	{	return _version;		}
			set	
			{	
				_version = value;
			}
		}
        #endregion
        #region CompanyCode

        private string _companyCode;
        public string CompanyCode
        {
            get { return _companyCode; }
            set
            {
                _companyCode = value;
            }
        }
        #endregion
        #region StreetNumber

        private string _streetNumber;
        public string StreetNumber
        {
            get { return _streetNumber; }
            set
            {
                _streetNumber = value;
            }
        }
        #endregion
        #region Street

        private string _street;
        public string Street
        {
            get { return _street; }
            set
            {
                _street = value;
            }
        }
        #endregion
        #region City

        private string _city;
        public string City
        {
            get { return _city; }
            set
            {
                _city = value;
            }
        }
        #endregion
        #region PostalCode

        private string _postalCode;
        public string PostalCode
        {
            get { return _postalCode; }
            set
            {
                _postalCode = value;
            }
        }
        #endregion
        #region Siret

        private string _siret;
        public string Siret
        {
            get { return _siret; }
            set
            {
                _siret = value;
            }
        }


       	#endregion
		#endregion

		#region METHODES PUBLIQUES
		/// <summary>
		/// Performs no checks and returns true for every instance; Load calls it and does not use
		/// the result.
		/// </summary>
		public bool Verify()
		{
			return true;
		}

        #region MECA3
        /// <summary>
        /// This backing field is shared by the public MECA3 property and the private MentionCA3
        /// alias. A value read under the XML name MentionCA3 is therefore what MECA3 returns.
        /// </summary>
        private bool _mECA3;
        public bool MECA3
        {
            get { return _mECA3; }
            set 
            { 
                _mECA3 = value;
            }
        }
        #endregion
        #region MEA
        private bool _mEA;
        public bool MEA
        {
            get { return _mEA; }
            set 
            { 
                _mEA = value;
            }
        }
        #endregion
        #region PI
        private bool _pI;
        public bool PI
        {
            get
            {
                return _pI;
            }
            set
            {
                _pI = value;
            }
        }
        #endregion
        // The kernel reads and writes a property through the member of its XML name.
        private bool MentionCA3 { get { return _mECA3; } set { _mECA3 = value; } }
        /// <summary>
        /// The same sharing applies here: AnnexeMentionCA3 uses MEA's field, and PaiementImputation
        /// below uses PI's field.
        /// </summary>
        private bool AnnexeMentionCA3 { get { return _mEA; } set { _mEA = value; } }
        private bool PaiementImputation { get { return _pI; } set { _pI = value; } }
		#endregion METHODES PUBLIQUES

		#region OPERATIONS
		/// <summary>
		/// Reads the XML document at fileName, asks FACTORY to build the object inside
		/// FormTvaMetaWorld.THIS and casts the result. If the document yields another object type,
		/// the cast throws InvalidCastException.
		/// </summary>
		public static FormCompanyInformation Load(string fileName)
		{
			System.Xml.XmlDocument document = Valdera.Kernel.IO.VallaraFile.LoadXmlDocument (fileName);
			FormCompanyInformation thisObject = (FormCompanyInformation)FACTORY.CreateFromXmlDocument(FormTvaMetaWorld.THIS, document);
			thisObject.Verify();
			// Set last, after building and Verify, so a later Save writes back to this same path.
			thisObject._fileName = fileName;
			return thisObject;
		}

		/// <summary>
		/// Serializes the current state with ToXmlDocument and overwrites the file recorded by
		/// Load. _fileName is assigned nowhere else, so calling this requires an instance that came
		/// from Load.
		/// </summary>
		public void Save()
		{
			Valdera.Kernel.IO.VallaraFile.SaveXmlDocument (_fileName, ToXmlDocument());
		}
	private string _fileName ;		
		#endregion

	}
}

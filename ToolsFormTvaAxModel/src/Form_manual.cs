using System;
using System.Collections;

using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;

namespace Tools.FormTvaAx.Model
{
	#region FormTvaMetaWorld class

	/// <summary>
	/// Meta world specification for FormTvaModel;
	/// </summary>
	public class FormTvaMetaWorld : VallaraBaseWorld
	{
		/// <summary>
		/// Constructeur
		/// </summary>
		public FormTvaMetaWorld() : base("FormTva", "1")
		{
			// A new serializable type used by these forms needs its factory added here, so the
			// world passed to CreateFromXmlDocument knows it.
			AddDomain(FormSolution.FACTORY);
			AddDomain(FormTvaItem.FACTORY);
			AddDomain(FormDeclaration.FACTORY);
			AddDomain(FormCompanyInformation.FACTORY);
			AddDomain(FormLegalCompanyRepresentant.FACTORY);
			AddDomain(FormDeclarationReference.FACTORY);
			// Runs after every AddDomain, so each registered factory is checked as part of the
			// complete world.
			Verify();
		}

		/// <summary>
		/// FormTva Singleton instance
		/// </summary>
		public static readonly FormTvaMetaWorld THIS = new FormTvaMetaWorld();
	}

	#endregion FormTvaMetaWorld class

	#region IFormCompanyInformation interface

	/// <summary>
	/// Business interface FormCompanyInformation
	/// </summary>
	public interface IFormCompanyInformation
	{
		/// <summary>
		/// TvaAmount property
		/// </summary>
		string TvaAmount
		{
			// The amount is kept as text, and nothing here parses or checks it as a number.
			get;
			set;
		}

		/// <summary>
		/// TvaIntracomNumber property
		/// </summary>
		string TvaIntracomNumber
		{
			get;
			set;
		}

		/// <summary>
		/// BankCode property
		/// </summary>
		string BankCode
		{
			get;
			set;
		}

		/// <summary>
		/// BankAccountNumber property
		/// </summary>
		string BankAccountNumber
		{
			// Bank details are split into separate string parts (bank, guichet, account, key). No
			// format or length is enforced here.
			get;
			set;
		}

		/// <summary>
		/// GuichetCode property
		/// </summary>
		string GuichetCode
		{
			get;
			set;
		}

		/// <summary>
		/// RibKey property
		/// </summary>
		string RibKey
		{
			get;
			set;
		}

		/// <summary>
		/// FrpNumber property
		/// </summary>
		string FrpNumber
		{
			get;
			set;
		}

		/// <summary>
		/// CompanyProfile property
		/// </summary>
		int CompanyProfile
		{
			// Kept as an int, unlike the other codes in this interface, which are strings.
			get;
			set;
		}

		/// <summary>
		/// TeledeclarationSubscription property
		/// </summary>
		bool TeledeclarationSubscription
		{
			get;
			set;
		}

		/// <summary>
		/// TelepaymentSubscription property
		/// </summary>
		bool TelepaymentSubscription
		{
			get;
			set;
		}

		/// <summary>
		/// Termination property
		/// </summary>
		bool Termination
		{
			get;
			set;
		}

		/// <summary>
		/// DeclarationDateBegin property
		/// </summary>
		string DeclarationDateBegin
		{
			// Declaration dates are strings, so ordering and format are not checked at this level.
			get;
			set;
		}

		/// <summary>
		/// DeclarationDateEnd property
		/// </summary>
		string DeclarationDateEnd
		{
			get;
			set;
		}

		/// <summary>
		/// HasThirdParty property
		/// </summary>
		bool HasThirdParty
		{
			// A flag separate from the ThirdParty fields below. Nothing in this interface ties
			// them together.
			get;
			set;
		}

		/// <summary>
		/// ThirdPartyCompany property
		/// </summary>
		string ThirdPartyCompany
		{
			get;
			set;
		}

		/// <summary>
		/// ThirdPartyAddress property
		/// </summary>
		string ThirdPartyAddress
		{
			get;
			set;
		}

		/// <summary>
		/// ThirdPartyAdditionalAddress property
		/// </summary>
		string ThirdPartyAdditionalAddress
		{
			get;
			set;
		}

		/// <summary>
		/// ThirdPartyPostalCode property
		/// </summary>
		string ThirdPartyPostalCode
		{
			get;
			set;
		}

		/// <summary>
		/// ThirdPartyCity property
		/// </summary>
		string ThirdPartyCity
		{
			get;
			set;
		}

		/// <summary>
		/// ThirdPartySiretNumber property
		/// </summary>
		string ThirdPartySiretNumber
		{
			get;
			set;
		}

		/// <summary>
		/// ThirdPartyPhone property
		/// </summary>
		string ThirdPartyPhone
		{
			get;
			set;
		}

		/// <summary>
		/// ThirdPartyEmail property
		/// </summary>
		string ThirdPartyEmail
		{
			get;
			set;
		}

		/// <summary>
		/// FormLegalCompanyRepresentants collection
		/// </summary>
		IList FormLegalCompanyRepresentants
		{
			// Has a getter only. Representatives are added to or removed from the returned list
			// itself.
			get;
		}

		/// <summary>
		/// Version property
		/// </summary>
		string Version
		{
			get;
			set;
		}

		/// <summary>
		/// CompanyCode property
		/// </summary>
		string CompanyCode
		{
			get;
			set;
		}

		/// <summary>
		/// StreetNumber property
		/// </summary>
		string StreetNumber
		{
			get;
			set;
		}

		/// <summary>
		/// Street property
		/// </summary>
		string Street
		{
			get;
			set;
		}

		/// <summary>
		/// City property
		/// </summary>
		string City
		{
			get;
			set;
		}

		/// <summary>
		/// PostalCode property
		/// </summary>
		string PostalCode
		{
			get;
			set;
		}

		/// <summary>
		/// Siret property
		/// </summary>
		string Siret
		{
			get;
			set;
		}

		/// <summary>
		/// MECA3 property
		/// </summary>
		bool MECA3
		{
			// The name is used as it stands and has a serialized counterpart, so renaming it
			// changes the stored data.
			get;
			set;
		}

		/// <summary>
		/// MEA property
		/// </summary>
		bool MEA
		{
			get;
			set;
		}

		/// <summary>
		/// PI property
		/// </summary>
		bool PI
		{
			get;
			set;
		}
	}
	#endregion IFormCompanyInformation interface

	#region IFormLegalCompanyRepresentant interface

	/// <summary>
	/// Business interface FormLegalCompanyRepresentant
	/// </summary>
	public interface IFormLegalCompanyRepresentant
	{

		/// <summary>
		/// FirstName property
		/// </summary>
		string FirstName
		{
			get;
			set;
		}

		/// <summary>
		/// LastName property
		/// </summary>
		string LastName
		{
			get;
			set;
		}

		/// <summary>
		/// Fonction property
		/// </summary>
		string Fonction
		{
			get;
			set;
		}

		/// <summary>
		/// Phone property
		/// </summary>
		string Phone
		{
			get;
			set;
		}

		/// <summary>
		/// Email property
		/// </summary>
		string Email
		{
			get;
			set;
		}

	}
	#endregion IFormLegalCompanyRepresentant interface
}

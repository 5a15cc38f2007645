/*
 * Holds one legal representative of the company: five text fields, each registered with the string
 * domain and stored through VallaraString.NullIfEmpty. FormCompanyInformation uses this class's
 * FACTORY as the element domain of its FormLegalCompanyRepresentants collection, so instances
 * appear as items of that list.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Collections;

namespace Tools.FormTvaAx.Model
{
	/// <summary>
	/// Description résumée de FormLegalCompanyRepresentant.
	/// </summary>
	public sealed class FormLegalCompanyRepresentant : VallaraSerializableObject, IFormLegalCompanyRepresentant
	{
		public static readonly new FormLegalCompanyRepresentant.Factory FACTORY = new FormLegalCompanyRepresentant.Factory () ;
		/// <summary>
		/// Describes the five serialized fields. The XML names match the C# property names; only
		/// the descriptor fields carry a Property suffix.
		/// </summary>
		public sealed new class Factory : VallaraSerializableObject.Factory
		{	
			internal readonly VallaraProperty FirstNameProperty;
			internal readonly VallaraProperty LastNameProperty;
			internal readonly VallaraProperty FonctionProperty;
			internal readonly VallaraProperty PhoneProperty;
			internal readonly VallaraProperty EmailProperty;

			public Factory () : base ("FormLegalCompanyRepresentant", typeof (FormLegalCompanyRepresentant))
			{
				FirstNameProperty = new VallaraProperty (this, "FirstName", VallaraString.DefaultDomain);
				LastNameProperty = new VallaraProperty (this, "LastName", VallaraString.DefaultDomain);
				FonctionProperty = new VallaraProperty (this, "Fonction", VallaraString.DefaultDomain);
				PhoneProperty = new VallaraProperty (this, "Phone", VallaraString.DefaultDomain);
				EmailProperty = new VallaraProperty (this, "Email", VallaraString.DefaultDomain);
			}

			#region CreateObject
			public override VallaraSerializableObject CreateObject(object parent)
			{
				return new FormLegalCompanyRepresentant (parent);
			}
			#endregion
		}
		
		#region CONSTRUCTEURS
		/// <summary>
		/// All fields start null, and the class has no Verify, so nothing here checks that any of
		/// them is filled.
		/// </summary>
		public FormLegalCompanyRepresentant (object parent) : base (FACTORY, parent)
		{
		}
		#endregion

		#region PROPRIETES
		#region FirstName

		private string _firstName;

		public string FirstName
		{
			get	{	return _firstName;		}
			set	
			{	
				// Empty input is stored as null: FirstName = "" leaves FirstName null, the same as
				// never setting it. The four setters below behave the same way.
				_firstName = VallaraString.NullIfEmpty(value);
			}
		}
		#endregion
		#region LastName

		private string _lastName;

		public string LastName
		{
			get	{	return _lastName;		}
			set	
			{	
				_lastName = VallaraString.NullIfEmpty(value);
			}
		}
		#endregion
		#region Fonction

		private string _fonction;

		public string Fonction
		{
			get	{	return _fonction;		}
			set	
			{	
				_fonction = VallaraString.NullIfEmpty(value);
			}
		}
		#endregion
		#region Phone

		private string _phone;

		public string Phone
		{
			get	{	return _phone;		}
			set	
			{	
				_phone = VallaraString.NullIfEmpty(value);
			}
		}
		#endregion
		#region Email

		private string _email;

		public string Email
		{
			get	{	return _email;		}
			set	
			{	
				_email = VallaraString.NullIfEmpty(value);
			}
		}
		#endregion
		#endregion
	}
}

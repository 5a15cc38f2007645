/*
 * Points to another declaration by name and resolves that name through FormSolution during
 * verification. Only Name is a serialized property; the resolved FormDeclaration is held in
 * memory.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Tools.FormTvaAx.Model
{
	/// <summary>
	/// Summary description for FormDeclarationReference.
	/// </summary>
	public sealed class FormDeclarationReference : VallaraSerializableObject 
	{
		public static FormDeclarationReference.Factory FACTORY = new FormDeclarationReference.Factory() ;

		public sealed class Factory : VallaraSerializableObject.Factory
		{
			internal readonly VallaraProperty NameProperty ;

			public Factory() : base("FormDeclarationReference", typeof(FormDeclarationReference))
			{
				NameProperty = new VallaraProperty(this, "Name", VallaraString.DefaultDomain) ;
			}

			public override VallaraSerializableObject CreateObject(object parent)
			{
				return new FormDeclarationReference(parent) ;
			}
		}

		#region CONSTRUCTEURS
		public FormDeclarationReference (object parent) : base (FACTORY, parent)
		{
		}
		/// <summary>
		/// Copies declaration.Code into Name and caches the declaration, so the reference starts
		/// resolved without a lookup.
		/// </summary>
		public FormDeclarationReference(object parent, FormDeclaration declaration) : base(FACTORY, parent)
		{
			_name = declaration.Code ;
			_declaration = declaration ;
		}
		#endregion CONSTRUCTEURS

		#region PROPRIETES
		private string _name ;
		public string Name
		{
			get	{	return _name ;	}
			set	{	_name = value ;	}
		}

		private FormDeclaration _declaration ;
		public FormDeclaration Declaration
		{
			get	{	return _declaration ;	}
		}
		#endregion PROPRIETES

		#region METHODES PUBLIQUES

		/// <summary>
		/// Replaces the cached declaration with solution.LookupDeclaration(Name). On a null result
		/// it adds an error and Declaration becomes null; otherwise it verifies the found
		/// declaration too. Setting Name alone leaves Declaration unchanged until this runs.
		/// </summary>
		public void Verify(FormSolution solution)
		{
			_declaration = solution.LookupDeclaration(_name) ;
			if (_declaration == null) solution.AddError(Properties.Resources.DeclarationReferenceError);
			else
			{
				_declaration.Verify(solution) ;
			}
		}

		#endregion METHODES PUBLIQUES
	}
}

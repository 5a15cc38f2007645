/*
 * Describes one declaration entry: a code, a label, a sub-declaration flag, a collection of
 * FormTvaItem, and a collection of references to other declarations, checked against a
 * FormSolution. Verify records a missing code as an error, then verifies every reference and every
 * item, each reporting into the same solution.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Collections;

namespace Tools.FormTvaAx.Model
{
	/// <summary>
	/// Summary description for FormDeclaration.
	/// </summary>
	public sealed class FormDeclaration : VallaraSerializableObject 
	{
		public static FormDeclaration.Factory FACTORY = new FormDeclaration.Factory() ;

		public sealed class Factory : VallaraSerializableObject.Factory
		{
			internal readonly VallaraProperty CodeProperty ;
			internal readonly VallaraProperty SubDeclarationProperty ;
			internal readonly VallaraProperty LabelProperty ;
			internal readonly VallaraProperty TvaItemsProperty ;
			internal readonly VallaraProperty SubFormDeclarationsProperty ;

			public Factory() : base("FormDeclaration", typeof(FormDeclaration))
			{
				CodeProperty = new VallaraProperty(this, "Code", VallaraString.DefaultDomain) ;
				SubDeclarationProperty = new VallaraProperty (this, "SubDeclaration", VallaraBoolean.DefaultDomain);
				LabelProperty = new VallaraProperty (this, "Label", VallaraString.DefaultDomain);
				TvaItemsProperty = new VallaraProperty(this, "TvaItems", VallaraCollection.MakeDomain(FormTvaItem.FACTORY)) ;
				SubFormDeclarationsProperty = new VallaraProperty(this, "SubFormDeclarations", VallaraCollection.MakeDomain(FormDeclarationReference.FACTORY)) ;
			}

			public override VallaraSerializableObject CreateObject(object parent)
			{
				return new FormDeclaration(parent) ;
			}

		}

		#region CONSTRUCTEURS
		/// <summary>
		/// Both collections are created empty here, so TvaItems and SubFormDeclarations are never
		/// null and Verify can loop over them directly.
		/// </summary>
		public FormDeclaration (object parent) : base (FACTORY, parent)
		{
			_tvaItems = FormTvaItem.FACTORY.NewCollection();
			_subFormDeclarations = FormDeclarationReference.FACTORY.NewCollection();
		}
		#endregion CONSTRUCTEURS

		#region PROPRIETES
		private string _code ;

		public string Code
		{
			get	{	return _code	 ;}
			// NullIfEmpty turns "" into null, so an empty code assigned here is caught by the null
			// test in Verify.
			set	{	_code = VallaraString.NullIfEmpty(value) ;	 }
		}

		private string _label ;
		public string Label
		{
			get	{	return _label ;	 }
			set	{	_label = VallaraString.NullIfEmpty(value) ;	 }
		}

		private bool _subDeclaration ;
		public bool SubDeclaration 
		{
			get	{	return _subDeclaration ;	 }
			set	{	_subDeclaration = value ;	 }
		}

		private VallaraCollection _tvaItems ;
		public VallaraCollection TvaItems
		{
			get	{	return _tvaItems;	}
		}

		private VallaraCollection _subFormDeclarations ;
		public VallaraCollection SubFormDeclarations
		{
			get	{	return _subFormDeclarations ;	}
		}
		#endregion PROPRIETES

		#region METHODES PUBLIQUES
		/// <summary>
		/// Nothing here returns early after AddError, so one call can collect several errors.
		/// References are checked before items, and each reference also verifies the declaration it
		/// resolves to.
		/// </summary>
		public void Verify(FormSolution solution)
		{
			if (_code == null) solution.AddError(Properties.Resources.DeclarationCodeError);
			foreach (FormDeclarationReference subDecl in _subFormDeclarations)
			{
				subDecl.Verify(solution) ;
			}
			foreach (FormTvaItem tvaItem in _tvaItems)
			{
				tvaItem.Verify(solution) ;
			}
		}
		#endregion METHODES PUBLIQUES
	}
}

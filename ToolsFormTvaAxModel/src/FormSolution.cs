using System;

using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;

namespace Tools.FormTvaAx.Model
{
	#region FormSolution class

	/// <summary>
	/// Base class for form solution
	/// </summary>
	public sealed class FormSolution : VallaraSerializableObject
	{
		#region manual code

		private string _version;
		private VallaraCollection _formDeclarations;
		private VallaraList<string> _errors;
		private string _fileName;

		/// <summary>
		///construcor
		/// </summary>
		public FormSolution(object parent) : base(FACTORY, parent) 
		{
			// Both collections are created here, so FormDeclarations and Errors are never null.
			_formDeclarations = FormDeclaration.FACTORY.NewCollection();
			_errors = VallaraString.DefaultDomain.NewCollection();
		}

		/// <summary>
		/// HasError
		/// </summary>
		public bool HasError
		{
			get { return _errors.Count > 0; }
		}



		/// <summary>
		/// Version property
		/// </summary>
		public string Version
		{
			get { return _version; }
			set { _version = value; }
		}

		/// <summary>
		/// FormDeclarations collection
		/// </summary>
		public VallaraCollection FormDeclarations
		{
			get { return _formDeclarations; }
		}

		/// <summary>
		/// AddError
		/// </summary>
		/// <param name="error">Error</param>
		public void AddError(string error)
		{
			_errors.Add(error);
		}


		/// <summary>
		/// Errors collection
		/// </summary>
		public VallaraList<string> Errors
		{
			get { return _errors; }
		}



		/// <summary>
		/// Verify
		/// </summary>
		/// <returns>Bool</returns>
		public bool Verify()
		{
			// Errors are appended and never cleared. Calling Verify twice repeats every message,
			// and HasError stays true after the data is corrected.
			foreach (FormDeclaration formDeclaration in _formDeclarations)
				formDeclaration.Verify(this);

			// Returns true only when no error was ever recorded, including errors added through
			// AddError before this call.
			return _errors.Count > 0 ? false : true;
		}


		#endregion manual code

		/// <summary>
		/// Singleton factory
		/// </summary>
		public static readonly new FormSolution.Factory FACTORY = new FormSolution.Factory();
		
		/// <summary>
		/// FormSolution factory class
		/// </summary>
		public sealed class Factory : VallaraSerializableObject.Factory
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public Factory() : base("FormSolution", typeof(FormSolution))
			{
				VersionProperty = new VallaraProperty(this, "Version", VallaraString.DefaultDomain);
				// These strings are the XML element names, so renaming one stops existing solution
				// files from loading into that property.
				FormDeclarationsProperty = new VallaraProperty(this, "FormDeclarations", VallaraCollection.MakeDomain(FormDeclaration.FACTORY));
			}


			/// <summary>
			/// CreateObject
			/// </summary>
			/// <param name="parent">Parent</param>
			/// <returns>FormSolution</returns>
			public override VallaraSerializableObject CreateObject(object parent) 
			{
				return new FormSolution(parent);
			}

			internal readonly VallaraProperty VersionProperty;
			internal readonly VallaraProperty FormDeclarationsProperty;
		}
		/// <summary>
		/// Load
		/// </summary>
		/// <param name="fileName">FileName</param>
		/// <returns>FormSolution</returns>
		public static FormSolution Load(string fileName)
		{
			System.Xml.XmlDocument doc = Valdera.Kernel.IO.VallaraFile.LoadXmlDocument(fileName);
			FormSolution solution = (FormSolution) FormSolution.FACTORY.CreateFromXmlDocument(FormTvaMetaWorld.THIS, doc);

			// Load runs Verify but never throws on errors. The solution is returned even when
			// invalid, so callers must check HasError or Errors.
			solution.Verify();

			solution._fileName = fileName;

			return solution;
		}
		/// <summary>
		/// Save
		/// </summary>
		public void Save()
		{
			// _fileName is set only by Load. A solution built with the constructor has no file
			// name to save to.
			Valdera.Kernel.IO.VallaraFile.SaveXmlDocument(_fileName, this.ToXmlDocument());
		}

		/// <summary>
		///  LookupDeclaration
		/// </summary>
		/// <param name="code">code</param>
		/// <returns>FormDeclaration</returns>
		public FormDeclaration LookupDeclaration(string code)
		{
			// Returns the first match when codes repeat. Declarations without a code are skipped,
			// and a null code returns null.
			foreach (FormDeclaration item in _formDeclarations)
				if (item.Code != null && item.Code.Equals(code))
					return item;

			return null;
		}
	}

	#endregion FormSolution class
}

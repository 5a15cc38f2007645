/*
 * Serializable holder of eight string settings for a standard service type. Every field starts
 * null, and each property reads or writes its field directly.
 */
namespace Eai.Services.BankEbics.Model.Bank
{
	using System;

	[Serializable]
	public class BkETypeServiceStandard
	{
		private string _typeEbics;
		private string _typeLibelle;
		private string _typeMDP;
		private string _codeBic;
		private string _sens;
		private string _typeNorme;
		private string _nommageMDP;
		private string _typeFichier;

		/// <summary>
		/// Leaves all eight fields null; callers fill them through the setters.
		/// </summary>
		public BkETypeServiceStandard( )
		{
		}

		#region Properties

		/// <summary>
		/// No property trims, checks or defaults its value, so null and empty strings pass through
		/// unchanged.
		/// </summary>
		public string TypeEbics 
		{
			get {return _typeEbics;}
			set {_typeEbics = value;}
		}

		public string TypeLibelle 
		{
			get {return _typeLibelle;}
			set {_typeLibelle = value;}
		}

		public string TypeMDP 
		{
			get {return _typeMDP;}
			set {_typeMDP = value;}
		}

		public string NommageMDP 
		{
			get {return _nommageMDP;}
			set {_nommageMDP = value;}
		}

		public string TypeFichier 
		{
			get {return _typeFichier;}
			set {_typeFichier = value;}
		}

		public string CodeBic 
		{
			get {return _codeBic;}
			set {_codeBic = value;}
		}

		public string Sens 
		{
			get {return _sens;}
			set {_sens = value;}
		}

		public string TypeNorme 
		{
			get {return _typeNorme;}
			set {_typeNorme = value;}
		}


		#endregion //Properties


	}
}

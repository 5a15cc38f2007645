// Stand-in for the EDI-TVA COM library (SageEdiTvaLib): the forms of the VAT return (CA3 and its
// 3310A annex) and the validation errors; only the members that part 029 calls.
using System.Collections.Generic;

namespace SageEdiTvaLib
{
	public enum EdiTVAFormulaireType
	{
		ediFormulaire3310CA3Simple,
		ediFormulaire3310A,
	}

	/// <summary>A form of the return; its values are built from the pivot when it is validated or written</summary>
	public class EdiTVAFormulaire
	{
		private EdiTVAFormulaireType _type;
		private List<KeyValuePair<string, string>> _valeurs = new List<KeyValuePair<string, string>>();

		internal EdiTVAFormulaire(EdiTVAFormulaireType type)
		{
			_type = type;
		}

		public EdiTVAFormulaireType Type { get { return _type; } }

		/// <summary>The form's code on the return: 3310CA3 or 3310A</summary>
		public string Code
		{
			get { return _type == EdiTVAFormulaireType.ediFormulaire3310A ? "3310A" : "3310CA3"; }
		}

		/// <summary>The form's boxes, in order: name and value</summary>
		public List<KeyValuePair<string, string>> Valeurs { get { return _valeurs; } }
	}

	public class EdiTVAFormulaires : List<EdiTVAFormulaire>
	{
		public EdiTVAFormulaire AddNew(EdiTVAFormulaireType type)
		{
			EdiTVAFormulaire formulaire = new EdiTVAFormulaire(type);
			Add(formulaire);
			return formulaire;
		}
	}

	public class EdiTVAError
	{
		private string _text;

		internal EdiTVAError(string text)
		{
			_text = text;
		}

		public string Text { get { return _text; } }
	}

	/// <summary>The errors of the last validation, numbered from 1 like the COM collection</summary>
	public class EdiTVAErrors
	{
		private List<EdiTVAError> _errors = new List<EdiTVAError>();

		public int Count { get { return _errors.Count; } }

		public EdiTVAError this[int index] { get { return _errors[index - 1]; } }

		internal void Add(string text)
		{
			_errors.Add(new EdiTVAError(text));
		}

		internal void Clear()
		{
			_errors.Clear();
		}
	}
}

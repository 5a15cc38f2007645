// Stand-in for the EDI-TVA COM library (SageEdiTvaLib): the forms of the VAT return (CA3, its
// 3310A annex, the 3514 and the 3519 refund claim), their boxes (taxes) and the validation errors;
// only the members that the VAT form tool (Tools.FormTvaAx.Desktop) and the declarations service
// (Eai.Services.Declarations.Desktop) call.
using System.Collections;
using System.Collections.Generic;

namespace SageEdiTvaLib
{
	public enum EdiTVAFormulaireType
	{
		ediFormulaire3310CA3Simple,
		ediFormulaire3310A,
		tvar3519 = 8,
		tvar3514preela,
		/// <summary>The CA3 under the name that the declarations service's version of the library gives it</summary>
		tvar1015 = ediFormulaire3310CA3Simple,
	}

	/// <summary>A collection of the library, numbered from 1 like the COM collections</summary>
	public class EdiTVACollection<T> : IEnumerable<T>
	{
		internal List<T> Items = new List<T>();

		public int Count { get { return Items.Count; } }

		public T this[int index] { get { return Items[index - 1]; } }

		public void Delete(int index)
		{
			Items.RemoveAt(index - 1);
		}

		internal T Add(T item)
		{
			Items.Add(item);
			return item;
		}

		public IEnumerator<T> GetEnumerator() { return Items.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return Items.GetEnumerator(); }
	}

	public interface IEdiTVATaxe
	{
		string ID { get; }
		double Valeur { get; set; }
		string Intitule { get; set; }
	}

	/// <summary>A box of a form: an amount, or a text (a ticked box holds "X")</summary>
	public class EdiTVATaxe : IEdiTVATaxe
	{
		internal EdiTVATaxe(string id)
		{
			ID = id;
		}

		public string ID { get; private set; }
		public double Valeur { get; set; }
		public string Intitule { get; set; }
	}

	public class EdiTVATaxes : EdiTVACollection<EdiTVATaxe>
	{
		public EdiTVATaxe AddNew(string id)
		{
			return Add(new EdiTVATaxe(id));
		}
	}

	public interface IEdiTVAFormulaire2
	{
		EdiTVAFormulaireType Type { get; }
		EdiTVATaxes Taxes { get; }
	}

	/// <summary>A form of the return; the boxes of the CA3 and 3310A are built from the pivot when it is validated or written</summary>
	public class EdiTVAFormulaire : IEdiTVAFormulaire2
	{
		private EdiTVAFormulaireType _type;
		private EdiTVATaxes _taxes = new EdiTVATaxes();

		internal EdiTVAFormulaire(EdiTVAFormulaireType type)
		{
			_type = type;
		}

		public EdiTVAFormulaireType Type { get { return _type; } }

		/// <summary>The form's code on the return: 3310CA3, 3310A, 3514 or 3519</summary>
		public string Code
		{
			get
			{
				switch (_type)
				{
					case EdiTVAFormulaireType.ediFormulaire3310A: return "3310A";
					case EdiTVAFormulaireType.tvar3519: return "3519";
					case EdiTVAFormulaireType.tvar3514preela: return "3514";
					default: return "3310CA3";
				}
			}
		}

		/// <summary>The form's boxes, in order</summary>
		public EdiTVATaxes Taxes { get { return _taxes; } }
	}

	public class EdiTVAFormulaires : List<EdiTVAFormulaire>
	{
		public EdiTVAFormulaire AddNew(EdiTVAFormulaireType type)
		{
			EdiTVAFormulaire formulaire = new EdiTVAFormulaire(type);
			Add(formulaire);
			return formulaire;
		}

		/// <summary>The form of that type, null when the return has none</summary>
		public EdiTVAFormulaire get_Formulaire(EdiTVAFormulaireType type)
		{
			return Find(f => f.Type == type);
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

	public interface IEdiTVAErrors
	{
		int Count { get; }
		EdiTVAError this[int index] { get; }
	}

	/// <summary>The errors of the last validation, numbered from 1 like the COM collection</summary>
	public class EdiTVAErrors : IEdiTVAErrors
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

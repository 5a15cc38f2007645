/*
 * Loads the nature descriptions of a cahier from XML and finds them by group number. Each
 * SxxRubriqueNature records a group number, the number of its nature rubrique, and its value
 * rubrique numbers with optional table labels. ListeSxxRubriqueNature gathers the descriptions of
 * one TypeListeRubriqueNature. ListesSxxRubriqueNature maps each list-type name to its list, built
 * from child elements whose name parses as that enum. Lookups return the first match.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class SxxRubriqueNature
	{
		TypeListeRubriqueNature _typeListe;

		string _numeroGroupe;
		string _numeroRubriqueNature;
		/// <summary>
		/// Only value numbers that carry a LibelleTableau attribute get an entry here, keyed by the
		/// number.
		/// </summary>
		Dictionary<string, string> _libellesRubriqueValeur = new Dictionary<string, string>();
		List<string> _numerosRubriqueValeur = new List<string>();

		SxxRubriqueNature()
		{
		}

		public TypeListeRubriqueNature TypeListe
		{
			get { return _typeListe; }
		}

		public string NumeroGroupe
		{
			get { return _numeroGroupe; }
		}

		static string _getNumeroGroupeFromXml(XmlElement element)
		{
			return element.GetAttribute("NumeroGroupe");
		}

		public string NumeroRubriqueNature
		{
			get { return _numeroRubriqueNature; }
		}

		static string _getNumeroRubriqueNatureFromXml(XmlElement element)
		{
			return element.GetAttribute("NumeroRubriqueNature");
		}

		public Dictionary<string, string> LibellesRubriqueValeur
		{
			get { return _libellesRubriqueValeur; }
		}

		public List<string> NumerosRubriqueValeur
		{
			get { return _numerosRubriqueValeur; }
		}

		/// <summary>
		/// Only child elements named NumeroRubriqueValeur count, their text being the number. A
		/// number repeated with a label makes Dictionary.Add throw ArgumentException; repeated
		/// without a label, it is simply listed twice.
		/// </summary>
		void _fillNumerosRubriqueValeurFromXml(XmlElement element)
		{
			foreach (XmlNode node in element)
			{
				if (node.NodeType == XmlNodeType.Element && node.Name == "NumeroRubriqueValeur")
				{
					string _numero = node.InnerText;
					_numerosRubriqueValeur.Add(_numero);
					string _libelleTableau = (node as XmlElement).GetAttribute("LibelleTableau");
					if (!string.IsNullOrEmpty(_libelleTableau))
						_libellesRubriqueValeur.Add(_numero, _libelleTableau);
				}
			}
		}

		internal SxxRubriqueNature(XmlElement element, TypeListeRubriqueNature typeListe)
		{
			if (element != null)
			{
				_numeroGroupe = _getNumeroGroupeFromXml(element);

				_numeroRubriqueNature = _getNumeroRubriqueNatureFromXml(element);

				_fillNumerosRubriqueValeurFromXml(element);
			}

			// Set even when element is null, so an empty description still knows its list type.
			_typeListe = typeListe;
		}

        /// <summary>
        /// True when the number equals the group number, the nature rubrique number or any value
        /// rubrique number, using exact string comparison.
        /// </summary>
        public bool NumeroRubriqueEstPresent(string numeroRubrique)
        {
            if (numeroRubrique == this.NumeroGroupe || numeroRubrique == this.NumeroRubriqueNature)
                return true;
            if (NumerosRubriqueValeur.Find(delegate(string numero) { return numero == numeroRubrique; }) != null)
                return true;

            return false;
        }
	}

	[Serializable]
	public class ListeSxxRubriqueNature : List<SxxRubriqueNature>
	{
		TypeListeRubriqueNature _typeListe;

		ListeSxxRubriqueNature()
		{
		}

		public TypeListeRubriqueNature TypeListe
		{
			get { return _typeListe; }
		}

		public ListeSxxRubriqueNature(TypeListeRubriqueNature typeListe)
		{
			_typeListe = typeListe;
		}

		/// <summary>
		/// Returns the first description in list order with that group number, or null.
		/// </summary>
		public SxxRubriqueNature FindRubriqueNatureByNumeroGroupe(string numeroGroupe)
		{
			return Find(
				delegate(SxxRubriqueNature item)
					{
						return item.NumeroGroupe == numeroGroupe;
					});
		}

		SxxRubriqueNature _addRubriqueNature(XmlElement element)
		{
			// Each description takes the list's type.
			SxxRubriqueNature result = new SxxRubriqueNature(element, _typeListe);
			Add(result);
			return result;
		}

		internal void FillRubriquesNature(XmlElement elementParent)
		{
			// Every child element becomes a description, whatever its name.
			foreach (XmlNode node in elementParent)
				if (node.NodeType == XmlNodeType.Element)
				{
					XmlElement element = (XmlElement) node;
					_addRubriqueNature(element);
				}
		}
	}

	[Serializable]
	public class ListesSxxRubriqueNature : Dictionary<string, ListeSxxRubriqueNature>
	{
		public ListesSxxRubriqueNature()
		{
		}

		/// <summary>
		/// Tries each list type in the order Enum.GetValues yields them (sorted by underlying
		/// value) and returns the first hit. A group number present under several types therefore
		/// resolves to the first of those types in that order.
		/// </summary>
		public SxxRubriqueNature FindRubriqueNatureByNumeroGroupe(string numeroGroupe)
		{
			foreach (TypeListeRubriqueNature typeListeEnumeration in Enum.GetValues(typeof(TypeListeRubriqueNature)))
			{
				SxxRubriqueNature result = FindRubriqueNatureByNumeroGroupe(typeListeEnumeration, numeroGroupe);
				if (result != null)
					return result;
			}
			return null;
		}

		public SxxRubriqueNature FindRubriqueNatureByNumeroGroupe(TypeListeRubriqueNature typeListe, string numeroGroupe)
		{
			ListeSxxRubriqueNature list = FindListeRubriqueNature(typeListe);
			if (list == null)
				return null;
			return list.FindRubriqueNatureByNumeroGroupe(numeroGroupe);
		}

		public ListeSxxRubriqueNature FindListeRubriqueNature(TypeListeRubriqueNature typeListe)
		{
			// Keys are the enum names, which match the XML element names used when filling.
			return _FindListeRubriqueNature(typeListe.ToString());
		}

        ListeSxxRubriqueNature _FindListeRubriqueNature(string typeListe)
        {
            ListeSxxRubriqueNature list;
            if (TryGetValue(typeListe, out list))
                return list;
            return null;
        }

		/// <summary>
		/// Enum.Parse is case-sensitive here and throws for unknown names; the exception becomes
		/// null, so such elements are skipped when filling.
		/// </summary>
		Nullable<TypeListeRubriqueNature> _ConvertStringToTypeListe(string typeListe)
		{
			try
			{
				return (TypeListeRubriqueNature)Enum.Parse(typeof(TypeListeRubriqueNature), typeListe);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Each child element names a list type. Repeating a type name appends its descriptions to
		/// the existing list instead of adding a second key.
		/// </summary>
		internal void FillRubriquesNature(XmlElement elementParent)
		{
			foreach (XmlNode node in elementParent)
				if (node.NodeType == XmlNodeType.Element)
				{
					XmlElement elementTypeListe = (XmlElement)node;

					Nullable<TypeListeRubriqueNature> typeListe = _ConvertStringToTypeListe(elementTypeListe.Name);
                    if (typeListe != null)
                    {
                        ListeSxxRubriqueNature list = _FindListeRubriqueNature(elementTypeListe.Name);

                        if (list == null)
                        {
                            list = new ListeSxxRubriqueNature(typeListe.Value);
                            this.Add(elementTypeListe.Name, list);
                        }

                        if (list != null)
                            list.FillRubriquesNature(elementTypeListe);
                    }
				}
		}
	}
}

/*
 * Builds motifs from XML: each child element of a parent becomes one SxxMotifEvenementPrevoyance
 * holding its Code attribute and two flag values parsed from the TypesDispo and TypeDefaut
 * attributes. ListeSxxMotifsEvenementsPrevoyance keeps them in document order and looks them up by
 * code.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
	public class SxxMotifEvenementPrevoyance
	{
		private string _code;
		private TypeMotifEnum _typesDispo;
		private TypeMotifEnum _typeDefaut;

		public string Code
		{
			get
			{
				return _code;
			}
		}

		static internal string GetCodeFromXml(XmlElement element)
		{
			// XmlElement.GetAttribute returns an empty string when the attribute is absent, so
			// Code is then "" rather than null.
			return element.GetAttribute("Code");
		}

		public TypeMotifEnum TypesDispo
		{
			get
			{
				return _typesDispo;
			}
		}

		static internal TypeMotifEnum GetTypesDispoFromXml(XmlElement element)
		{
			TypeMotifEnum type = TypeMotifEnum.Aucun;
			string val = element.GetAttribute("TypesDispo");
			// Enum.Parse takes combined flags separated by commas, so "Debut|Changement" becomes
			// "Debut,Changement" and parses to 5.
			val = val.Replace("|", ",");
			try
			{
				type = (TypeMotifEnum)Enum.Parse(typeof(TypeMotifEnum), val);
			}
			catch(Exception)
			{}
			return type;
		}

		public TypeMotifEnum TypeDefaut
		{
			get
			{
				return _typeDefaut;
			}
		}

		static internal TypeMotifEnum GetTypeDefautFromXml(XmlElement element)
		{
			TypeMotifEnum type = TypeMotifEnum.Aucun;
			// No "|" replacement is done here, so a combined value such as "Debut|Changement"
			// fails to parse and gives Aucun.
			string val = element.GetAttribute("TypeDefaut");

			try
			{
				type = (TypeMotifEnum)Enum.Parse(typeof(TypeMotifEnum), val);
			}
			catch(Exception)
			{}
			return type;
		}

		internal SxxMotifEvenementPrevoyance(XmlElement element)
		{
			// A null element leaves Code null and both types at Aucun, the enum's zero value.
			if (element != null)
			{
				_code = GetCodeFromXml(element);
				_typesDispo = GetTypesDispoFromXml(element);
				_typeDefaut = GetTypeDefautFromXml(element);
			}
		}

		///<remarks>Ces codes correspondent à la spécification de la norme DADS-U au cahier S46.G01.02.005.</remarks>
		[Flags]		
		public enum TypeMotifEnum
		{
			///<summary>Aucun</summary>
			Aucun = 0,
			///<summary>Dé|Début</summary>
			Debut = 1,
			///<summary>In|Interruption</summary>
			Interruption = 2,
			///<summary>Ch|Changement</summary>
			Changement = 4
		}
	}

	[Serializable()]
	public class ListeSxxMotifsEvenementsPrevoyance : List<SxxMotifEvenementPrevoyance>
	{
		public SxxMotifEvenementPrevoyance FindMotifByCode(string code)
		{
			// Returns the first motif whose code matches, so with duplicate codes the earlier
			// element wins; returns null when none match.
			return this.Find( delegate(SxxMotifEvenementPrevoyance item)
			{
				return item.Code == code;
			}
			);
		}

		private SxxMotifEvenementPrevoyance _addMotif(XmlElement element)
		{
			SxxMotifEvenementPrevoyance motif = new SxxMotifEvenementPrevoyance(element);
			Add( motif );
			return motif;
		}

		internal void FillMotifs(XmlElement elementParent)
		{
			foreach (System.Xml.XmlNode node in elementParent)
			{
				// Comments, text and whitespace nodes are skipped; every element child produces a
				// motif, whatever its name.
				if ( node.NodeType== XmlNodeType.Element )
				{
					XmlElement nodeElement = (XmlElement) node;
                    _addMotif(nodeElement);
				}
			}
		}
	}
}

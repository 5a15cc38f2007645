/*
 * Describes one kind of CFONB line: its type, an identifier that may list several comma-separated
 * values, its field definitions, and nested complement line definitions. Clone splits such an
 * identifier into separate deep copies, and BkECFonbFichierDefinition uses this to flatten its
 * lists.
 */
using System;
using System.Collections.Generic;

namespace PluginViewer.CFONB
{
	[Serializable]
	public class BkECFonbLigneDefinition
	{
		private	BkECFonbLigneType						_type;
		private string									_identifiant;
		private List<BkECFonbChampDefinition>			_listChamp;
		/// <summary>
		/// Complement lines nested under this line. Clone and the multi-identifier check both
		/// require this list to be non-null.
		/// </summary>
		private List<BkECFonbLigneDefinition>			_subLineDefinition;

		
		public BkECFonbLigneDefinition()
		{
		}

		/// <summary>
		/// The field list is kept by reference, and the complement list is left null.
		/// </summary>
		public BkECFonbLigneDefinition(BkECFonbLigneType type, string identifiant, List<BkECFonbChampDefinition> listChamp)
		{
			_type			= type;
			_identifiant	= identifiant;
			_listChamp		= listChamp;
		}

		public BkECFonbLigneType	TypeLigne			{ set { _type			= value; } get { return _type; } }
		public string				Identifiant			{ set { _identifiant	= value; } get { return _identifiant; } }
		public List<BkECFonbChampDefinition> ListeChamps		{ set { _listChamp		= value; } get { return _listChamp; } }
		public List<BkECFonbLigneDefinition> ListeMouvementComplement { set { _subLineDefinition = value; } get { return _subLineDefinition; } }

		

		/// <summary>
		/// "01,02" gives true and "01" gives false. The identifier must not be null.
		/// </summary>
		public bool ContainsMultiIdents()
		{
			return _identifiant.Split(',').Length > 1;
		}

		/// <summary>
		/// Returns one copy per identifier value, so "01,02" gives two definitions with the same
		/// fields. Complements are cloned recursively, so a complement "X,Y" becomes two entries in
		/// each copy.
		/// </summary>
		public BkECFonbLigneDefinition[] Clone()
		{
			string[] ident = _identifiant.Split(',');
			BkECFonbLigneDefinition[] resultat = new BkECFonbLigneDefinition[ident.Length];

			for (int j = 0; j < ident.Length; j++)
			{
				BkECFonbLigneDefinition	ligne = new BkECFonbLigneDefinition();
				resultat[j] = ligne;

				ligne._type			= _type;
				ligne._identifiant	= ident[j];

				ligne._listChamp	= new List<BkECFonbChampDefinition>();
				ligne._subLineDefinition = new List<BkECFonbLigneDefinition>();
				for (int i = 0; i < _listChamp.Count; i++)
					ligne._listChamp.Add(_listChamp[i].Clone());
				for (int i = 0; i < _subLineDefinition.Count; i++)
				{
					BkECFonbLigneDefinition[] lignes = _subLineDefinition[i].Clone();
					ligne._subLineDefinition.AddRange(lignes);
				}
			}
			
			return resultat;
		}

	}

}

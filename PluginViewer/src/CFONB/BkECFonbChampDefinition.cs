/*
 * Describes one fixed-width field of a CFONB line layout: its type, start offset, length, name and
 * an optional list of key/value entries. Clone gives a fully separate copy, which the line
 * definitions use when they duplicate their fields.
 */
using System;
using System.Collections.Generic;

namespace PluginViewer.CFONB
{
	[Serializable]
	public class BkECFonbChampDefinition
	{
		private BkECFonbChampType	_type;
		private int					_posDep;
		private int					_longueur;
		private string				_nom;

		/// <summary>
		/// Optional key/value pairs. Neither constructor sets them, so this stays null until Liste
		/// is assigned.
		/// </summary>
		private List<Entree>		_liste;
		
		
		public BkECFonbChampDefinition()
		{
		}

		/// <summary>
		/// Nom and Liste stay unset with this constructor.
		/// </summary>
		public BkECFonbChampDefinition(BkECFonbChampType type, int posDep, int longueur)
		{
			_type		= type;
			_posDep		= posDep;
			_longueur	= longueur;
		}

		public BkECFonbChampType TypeChamp
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
			}
		}
		public int			PositionDepart			{ set { _posDep		= value; } get { return _posDep; } }
		public int			LongueurChamp			{ set { _longueur	= value; } get { return _longueur; } }
		public string		Nom						{ set { _nom		= value; } get { return _nom; } }

		public List<Entree> Liste					{ set { _liste		= value; } get { return _liste; } }
		

		/// <summary>
		/// Deep copy: the list and each Entree are new objects, so edits to the copy never reach
		/// this definition. An unset list gives an empty list in the copy.
		/// </summary>
		public BkECFonbChampDefinition Clone()
		{
			BkECFonbChampDefinition	champ = new BkECFonbChampDefinition();

			champ._liste	= new List<Entree>();
			champ._longueur = _longueur;
			champ._nom		= _nom;
			champ._posDep	= _posDep;
			champ._type		= _type;

			// Each Entree is rebuilt from its Cle and Valeur. Any other state an Entree might hold
			// is not carried over.
			for (int i = 0; _liste != null && i < _liste.Count; i++)
				champ._liste.Add(new Entree(_liste[i].Cle, _liste[i].Valeur));
	
			return champ;
		}
		
	}


	/// <summary>
	/// Key/value pair stored with a field definition. Both strings are null after the default
	/// constructor.
	/// </summary>
	[Serializable]
	public class Entree
	{
		private string   _cle;
		private string   _valeur;

		public Entree()
		{ }

		public Entree(string cle, string valeur)
		{
			_cle	= cle;
			_valeur	= valeur;
		}

		public string Cle		{ set { _cle	= value; } get { return _cle;	}}
		public string	Valeur	{ set { _valeur = value; } get { return _valeur; }}
	}

}

/*
 * Holds a whole file layout: header, movement and footer line definitions, plus the type, class
 * name and report strings. Normalize rewrites any of the three lists that holds a line whose
 * identifier is a comma-separated list. The rewritten list has one definition per identifier,
 * built by BkECFonbLigneDefinition.Clone.
 */
using System;
using System.Collections.Generic;


namespace PluginViewer.CFONB
{
	[Serializable]
	public class BkECFonbFichierDefinition
	{
		private string							_typeMDP;
		private string							_className;
		private string							_rapport;
		private List<BkECFonbLigneDefinition>	_listEntete;
		private List<BkECFonbLigneDefinition>	_listMouvement;
		private List<BkECFonbLigneDefinition>	_listPied;


		/// <summary>
		/// The lists start empty so Normalize can loop over them at once. A setter can still
		/// replace one with null.
		/// </summary>
		public BkECFonbFichierDefinition()
		{
			_listEntete		= new List<BkECFonbLigneDefinition>();
			_listMouvement	= new List<BkECFonbLigneDefinition>();
			_listPied		= new List<BkECFonbLigneDefinition>();
		}
		
		
		public string TypeMDP				
		{
			set { _typeMDP			= value; }
			get { return _typeMDP; }
		}

		public string	Rapport				
		{
			set { _rapport			= value; }
			get { return _rapport; }
		}

		public string ClassName				
		{
			set { _className		= value; }
			get { return _className; }
		}
		
		public List<BkECFonbLigneDefinition>	ListeEntete
		{
			set { _listEntete	= value; }
			get { return _listEntete; }
		}

		public List<BkECFonbLigneDefinition>	ListeMouvement
		{
			set { _listMouvement	= value; }
			get { return _listMouvement; }
		}

		public List<BkECFonbLigneDefinition>	ListePied
		{
			set { _listPied		= value; }
			get { return _listPied; }
		}
		
		/// <summary>
		/// Checks the line and its direct complement lines only, not deeper levels.
		/// ListeMouvementComplement must not be null.
		/// </summary>
		private bool _containsMultiIdents(BkECFonbLigneDefinition line)
		{
			if (line.ContainsMultiIdents())	return true;
			for (int i = 0; i < line.ListeMouvementComplement.Count; i++)
				if (line.ListeMouvementComplement[i].ContainsMultiIdents())	return true;
			return false;
		}
		
		/// <summary>
		/// Every line is cloned, not only the split ones, so the result holds only new objects. For
		/// example, lines with identifiers "A" and "B,C" give three definitions, A, B and C, in
		/// that order.
		/// </summary>
		private List<BkECFonbLigneDefinition> _normalize(List<BkECFonbLigneDefinition> list)
		{
			List<BkECFonbLigneDefinition>	nouvelle = new List<BkECFonbLigneDefinition>();

			for (int i = 0; i < list.Count; i++)
				nouvelle.AddRange(list[i].Clone());

			return nouvelle;
		}

		/// <summary>
		/// Each list is checked on its own and rebuilt only if one of its lines needs splitting.
		/// The break ends the scan once that list has been replaced.
		/// </summary>
		public void Normalize()
		{
			for (int i = 0; i < _listEntete.Count; i++)
			{
				if (_containsMultiIdents(_listEntete[i]))
				{
					_listEntete = _normalize(_listEntete);
					break;
				}
			}

			for (int i = 0; i < _listMouvement.Count; i++)
			{
				if (_containsMultiIdents(_listMouvement[i]))
				{
					_listMouvement = _normalize(_listMouvement);
					break;
				}
			}

			for (int i = 0; i < _listPied.Count; i++)
			{
				if (_containsMultiIdents(_listPied[i]))
				{
					_listPied = _normalize(_listPied);
					break;
				}
			}
		}

	}

}

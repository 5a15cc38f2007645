using System.Collections.Generic;

namespace PluginViewer.SWIFT
{
	/// <summary>
	/// Définition d'un block Swift (header, body, footer)
	/// </summary>
	public class BkESwiftBlock
	{
		/// <summary>
		/// Fichier d'apprtenance
		/// </summary>
		private BkESwiftFile _parentFile;
		/// <summary>
		/// Groupe des lignes du corps du massage 
		/// </summary>
		private BkESwiftGroup _groupBody;
		/// <summary>
		/// Groupe des lignes d'entete du message
		/// </summary>
		private BkESwiftGroup _groupHeader;
		/// <summary>
		/// Groupe des lignes du pied du message
		/// </summary>
		private BkESwiftGroup _groupFooter;
		/// <summary>
		/// Nom du block
		/// </summary>
		private string _blockName;
		/// <summary>
		/// Indice du block
		/// </summary>
		private int _indexBlock = 0;

		/// <summary>
		/// Constructeur de classe
		/// </summary>
		/// <param name="file"></param>
		public BkESwiftBlock(BkESwiftFile file, int indexBlock)
		{
			// All three groups are created at once, so Header, Body and Footer are never null.
			_groupBody = new BkESwiftGroup(this, BkESwiftGroupType.Body);
			_groupHeader = new BkESwiftGroup(this, BkESwiftGroupType.Header);
			_groupFooter = new BkESwiftGroup(this, BkESwiftGroupType.Footer);
			_parentFile = file;
			_indexBlock = indexBlock;
		}

		/// <summary>
		/// Nom du block Swift
		/// 
		/// Exemple :
		/// 
		/// leadingZeros -> Block1
		/// startHeader -> Block2
		/// startBank -> Block3
		/// startCustomer -> Block4
		/// endTrailer -> Block5
		/// leadingZeros -> Block6 
		/// </summary>
		public string BlockName
		{
			get { return this._blockName; }
			set { this._blockName = value; }
		}

		/// <summary>
		/// Indice du block SWIFT
		/// 1 pour le Block1
		/// 2 pour le Block2
		/// 3 pour le Block3
		/// 4 pour le Block4
		/// 5 pour le Block5
		/// 6 pour le Block6 
		/// </summary>
		public int Id
		{
			get { return this._indexBlock; }
		}

		/// <summary>
		/// Fichier d'appartenances du block
		/// </summary>
		public BkESwiftFile ParentFile
		{
			get { return this._parentFile; }
		}

		/// <summary>
		/// Groupe des lignes d'entete de message
		/// </summary>
		public BkESwiftGroup Header
		{
			get { return this._groupHeader; }
		}

		/// <summary>
		/// Groupe des lignes du corps du message
		/// </summary>
		public BkESwiftGroup Body
		{
			get { return this._groupBody; }
		}

		/// <summary>
		/// Groupe des lignes du pied du message
		/// </summary>
		public BkESwiftGroup Footer
		{
			get { return this._groupFooter; }
		}

		/// <summary>
		/// Recherche de l'indice d'un group au sein du block
		/// </summary>
		/// <param name="group"></param>
		/// <returns></returns>
		public int IndexOf(BkESwiftGroup group)
		{
			// Returns 1, 2 or 3 in header, body, footer order; -1 when the group is not from this
			// block.
			if (_groupHeader == group)
				return 1;
			else if (_groupBody == group)
				return 2;
			else if (_groupFooter == group)
				return 3;
			else
				return -1;
		}

		/// <summary>
		/// Remplissage de la liste de lignes composant le block courant en cours
		/// </summary>
		/// <param name="group">Group de ligne</param>
		/// <param name="dest">Collection de ligne de destination</param>
		private void _getLines(BkESwiftGroup group, List<BkESwiftLine> dest)
		{
			for (int i = 0; i < group.Count; i++)
			{
				// Each line is followed directly by its sub-lines, so the result keeps the display
				// order.
				dest.Add(group[i]);
				for (int j = 0; j < group[i].SubLines.Count; j++)
					dest.Add(group[i].SubLines[j]);
			}
		}

		/// <summary>
		/// Remplissage de la liste de lignes composant le block courant en cours
		/// </summary>
		/// <param name="lines"></param>
		public void GetLines(List<BkESwiftLine> lines)
		{
			// Lines are appended to the caller's list without clearing it; the order is header,
			// then body, then footer.
			this._getLines(_groupHeader, lines);
			this._getLines(_groupBody, lines);
			this._getLines(_groupFooter, lines);
		}
	}
}

using System;
using System.Collections.Generic;

namespace PluginViewer.CFONB
{
	/// <summary>Kind of a field of a line definition, naming the function that computes its text.</summary>
	public enum BkECFonbChampType
	{
		chaine,
		Montant14,
		Montant16,
		Date6,
		Date8,
		// Computed by the file class from the field's name (ComputeCustomData).
		Specifique
	}

	/// <summary>Group of a block a line belongs to.</summary>
	public enum BkECFonbGroupType
	{
		Header,
		Body,
		Footer
	}

	/// <summary>Kind of a line definition: header, movement, footer, or a primary line that opens a block.</summary>
	public enum BkECFonbLigneType
	{
		entete,
		mouvement,
		pied,
		Primary
	}

	/// <summary>
	/// A fixed-width bank file read against its definition: each line is matched to a line
	/// definition by its identifier (the record code it starts with) and cut into fields. A
	/// header line opens a new block; a line matching a complement definition of the last
	/// movement becomes its sub-line.
	/// </summary>
	public class BkECFonbFile
	{
		protected BkECFonbFichierDefinition _definition;
		protected Dictionary<BkECFonbChampType, Func<BkECFonbLine, BkECFonbChampDefinition, string>> _computeFunctions;
		protected List<BkECFonbBlock> _blocks;
		protected BkECFonbBlock _currentBlock;

		private string _banque;
		private string _service;
		private string _fileName;
		private string _title;
		private string _typeMDP;

		public BkECFonbFile(BkECFonbFichierDefinition def)
		{
			_definition = def;
			_blocks = new List<BkECFonbBlock>();
			_computeFunctions = new Dictionary<BkECFonbChampType, Func<BkECFonbLine, BkECFonbChampDefinition, string>>();
			CreateDataTypeFunction();
		}

		public string Banque { get { return _banque; } set { _banque = value; } }
		public string Service { get { return _service; } set { _service = value; } }
		public string FileName { get { return _fileName; } set { _fileName = value; } }
		public string Title { get { return _title; } set { _title = value; } }
		public string TypeMDP { get { return _typeMDP; } set { _typeMDP = value; } }

		/// <summary>The closed blocks; the block being read joins them in GetLines.</summary>
		public IList<BkECFonbBlock> Blocks { get { return _blocks.AsReadOnly(); } }

		protected virtual void CreateDataTypeFunction()
		{
			_computeFunctions[BkECFonbChampType.chaine] = _computeString;
			_computeFunctions[BkECFonbChampType.Montant14] = _computeAmount;
			_computeFunctions[BkECFonbChampType.Montant16] = _computeAmount;
			_computeFunctions[BkECFonbChampType.Date6] = _computeDate6;
			_computeFunctions[BkECFonbChampType.Date8] = _computeDate8;
		}

		/// <summary>The field's characters; a short line gives what it has.</summary>
		private string _computeString(BkECFonbLine line, BkECFonbChampDefinition def)
		{
			string s = line.SourceLine;
			if (s.Length <= def.PositionDepart) return "";
			return s.Substring(def.PositionDepart, Math.Min(def.LongueurChamp, s.Length - def.PositionDepart));
		}

		/// <summary>Digits with two implied decimals: "0000012345" gives "     123,45".</summary>
		private string _computeAmount(BkECFonbLine line, BkECFonbChampDefinition def)
		{
			string s = _computeString(line, def);
			if (s.Length < 3) return s;
			char[] c = (s.Substring(0, s.Length - 2) + "," + s.Substring(s.Length - 2)).ToCharArray();
			for (int i = 0; i < c.Length - 4 && c[i] == '0'; i++)
				c[i] = ' ';
			return new string(c);
		}

		/// <summary>DDMMYY gives DD/MM/YY.</summary>
		private string _computeDate6(BkECFonbLine line, BkECFonbChampDefinition def)
		{
			string s = line.SourceLine;
			if (s.Length < def.PositionDepart + 6) return "";
			return s.Substring(def.PositionDepart, 2) + "/" + s.Substring(def.PositionDepart + 2, 2) + "/" + s.Substring(def.PositionDepart + 4, 2);
		}

		/// <summary>DDMMYYYY gives DD/MM/YYYY.</summary>
		private string _computeDate8(BkECFonbLine line, BkECFonbChampDefinition def)
		{
			string s = line.SourceLine;
			if (s.Length < def.PositionDepart + 8) return "";
			return s.Substring(def.PositionDepart, 2) + "/" + s.Substring(def.PositionDepart + 2, 2) + "/" + s.Substring(def.PositionDepart + 4, 4);
		}

		/// <summary>Fields of the Specifique kind that the file class does not know are read as text.</summary>
		protected virtual string ComputeCustomData(BkECFonbLine line, BkECFonbChampDefinition def)
		{
			return _computeFunctions[BkECFonbChampType.chaine](line, def);
		}

		/// <summary>Keeps the source line and computes every field of its definition.</summary>
		protected virtual void ParseLine(string sLine, BkECFonbLine line)
		{
			line.SourceLine = sLine;
			List<BkECFonbChampDefinition> champs = line.Definition.ListeChamps;
			for (int i = 0; i < champs.Count; i++)
			{
				if (champs[i].TypeChamp == BkECFonbChampType.Specifique)
					line.SetRawField(i, ComputeCustomData(line, champs[i]));
				else
					line.SetRawField(i, _computeFunctions[champs[i].TypeChamp](line, champs[i]));
			}
		}

		public virtual string GetData(BkECFonbLine line, int nField)
		{
			return line.GetRawField(nField);
		}

		/// <summary>A new block, not yet among the file's blocks.</summary>
		protected BkECFonbBlock AddBlock()
		{
			return new BkECFonbBlock(this);
		}

		protected void BuildLine(BkECFonbGroup group, BkECFonbLigneDefinition defLine, string sLine)
		{
			BkECFonbLine line = group.AddLine(defLine);
			ParseLine(sLine, line);
		}

		/// <summary>A header line closes the current block and opens a new one; the others go into the current block.</summary>
		protected virtual void AddLine(BkECFonbLigneDefinition defLine, string sLine)
		{
			if (defLine.TypeLigne == BkECFonbLigneType.entete)
			{
				if (_currentBlock != null)
					_blocks.Add(_currentBlock);
				_currentBlock = AddBlock();
				BuildLine(_currentBlock.Header, defLine, sLine);
				return;
			}
			if (_currentBlock == null)
				_currentBlock = AddBlock();
			if (defLine.TypeLigne == BkECFonbLigneType.pied)
				BuildLine(_currentBlock.Footer, defLine, sLine);
			else
				BuildLine(_currentBlock.Body, defLine, sLine);
		}

		private static BkECFonbLigneDefinition _find(List<BkECFonbLigneDefinition> list, string sLine)
		{
			if (list != null)
				foreach (BkECFonbLigneDefinition def in list)
					if (sLine.StartsWith(def.Identifiant))
						return def;
			return null;
		}

		/// <summary>One record of the file; a record that no definition knows is skipped.</summary>
		public virtual void ProcessLine(string sLine)
		{
			BkECFonbLigneDefinition def = _find(_definition.ListeEntete, sLine) ?? _find(_definition.ListeMouvement, sLine) ?? _find(_definition.ListePied, sLine);
			if (def != null)
			{
				AddLine(def, sLine);
			}
			else if (_currentBlock != null && _currentBlock.Body.Count > 0)
			{
				BkECFonbLine parent = _currentBlock.Body[_currentBlock.Body.Count - 1];
				def = _find(parent.Definition.ListeMouvementComplement, sLine);
				if (def != null)
					ParseLine(sLine, parent.AddLine(def));
			}
		}

		/// <summary>Closes the block being read, then lists every line of every block in order.</summary>
		public List<BkECFonbLine> GetLines()
		{
			if (_currentBlock != null && !_blocks.Contains(_currentBlock))
				_blocks.Add(_currentBlock);
			List<BkECFonbLine> result = new List<BkECFonbLine>();
			foreach (BkECFonbBlock block in _blocks)
				block.GetLines(result);
			return result;
		}
	}
}

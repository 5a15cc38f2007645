/*
 * Adapts the CFONB file reader to one layout. 14-character amounts get their own formatting, and
 * fields named NbLigne and Devise are computed rather than copied from the line.
 */
using System;
using System.Text;


namespace PluginViewer.CFONB
{
	public class BkECFonbFilePrel : BkECFonbFile
	{
		public BkECFonbFilePrel(BkECFonbFichierDefinition def)
			: base(def)
		{
		}

		/// <summary>
		/// Blanks the leading zeros of the 14 characters, adds a comma if the 14th is not blank,
		/// then appends the two characters that follow. For example, "00000000012345" followed by
		/// "E " gives "12345,E" after trimming.
		/// </summary>
		protected string _analyseMontant(BkECFonbLine line, BkECFonbChampDefinition def)
		{
			if (line.SourceLine.Length < def.PositionDepart + 14)	return "";

			StringBuilder	s = new StringBuilder(line.SourceLine.Substring(def.PositionDepart, 14) + "   ");

			for(int i = 0; i < 14; i++)
			{
				if (s[i] != '0')
				{
					break;
				}
				else
					s[i] = ' ';
			}

			if (line.SourceLine[def.PositionDepart + 13] != ' ')
				s[14] = ',';

			s[15] = line.SourceLine[def.PositionDepart + 14];			// devise
			s[16] = line.SourceLine[def.PositionDepart + 15];			// negatif

			return s.ToString().Trim();
		}


		protected override void CreateDataTypeFunction()
		{
			base.CreateDataTypeFunction();

			// Replaces the base formatter for Montant14 fields only. The other types keep the base
			// functions.
			_computeFunctions[BkECFonbChampType.Montant14]	= _analyseMontant;
		}


		protected override string ComputeCustomData(BkECFonbLine line, BkECFonbChampDefinition def)
		{
			// Counts the body lines of the enclosing block instead of reading the line itself.
			if (def.Nom == "NbLigne")
				return line.ParentGroup.ParentBlock.Body.Count.ToString();

			// A currency of E or a single blank reads as EURO and F as FRANC. Any other code is
			// returned as read.
			if (def.Nom == "Devise")
			{
				string dev = _computeFunctions[BkECFonbChampType.chaine](line, def);
				if (dev == "E" || dev == " ")
					return "EURO";
				if (dev == "F")
					return "FRANC";
				return dev;
			}
			return base.ComputeCustomData(line, def);
		}

		protected override void ParseLine(string sLine, BkECFonbLine line)
		{
			base.ParseLine(sLine, line);
		}

	}

}

/*
 * Adapts the CFONB reader to one transfer layout. After the base parse it rewrites some fields:
 * the header Champ2 becomes a dd/mm/yy-style date, the footer Champ2 becomes the body line count,
 * and each body Champ6 gets a second line of text. It also labels currency and operation codes and
 * formats 14-character amounts.
 */
using System;
using System.Text;


namespace PluginViewer.CFONB
{
	public class BkECFonbFileVirement : BkECFonbFile
	{
		public BkECFonbFileVirement(BkECFonbFichierDefinition def)
			: base(def)
		{
		}

		protected override void ParseLine(string sLine, BkECFonbLine line)
		{
			base.ParseLine(sLine, line);

			if (line.ParentGroup.Type == BkECFonbGroupType.Header)
				line.Champ2 = _transDate(line.Champ2, 5);
			else if (line.ParentGroup.Type == BkECFonbGroupType.Footer)
				line.Champ2 = line.ParentGroup.ParentBlock.Body.Count.ToString();
			else if (line.ParentGroup.Type == BkECFonbGroupType.Body)
			{
				// An empty Champ6 becomes "-" so the first line is not blank. The 24 characters
				// from column 54 then go on a second line.
				if (string.IsNullOrEmpty(line.Champ6.Trim()))
					line.Champ6 = "-";
				line.Champ6 += "\n" + line.SourceLine.Substring(54, 24);
			}
		}


		protected override void	CreateDataTypeFunction()
		{
			base.CreateDataTypeFunction();

			_computeFunctions[BkECFonbChampType.Montant14]	= _computeAmount;
		}


		/// <summary>
		/// Inserts slashes after the first two pairs of characters. With lg 5, a two-digit year is
		/// formed from the last digit: above '7' it is prefixed with 0, otherwise with 1. For
		/// example, "12039" gives "12/03/09" and "12035" gives "12/03/15". Any other lg copies two
		/// year characters.
		/// </summary>
		private string _transDate(string s, int lg)
		{
			StringBuilder	date = new StringBuilder();
			date.Length	= 8;
			date[0] = s[0];
			date[1] = s[1];
			date[2] = '/';
			date[3] = s[2];
			date[4] = s[3];
			date[5] = '/';
			if (lg == 5)
			{
				if (s[4] > '7')
					date[6] = '0';
				else
					date[6] = '1';
				date[7] = s[4];
			}
			else
			{
				date[6] = s[4];
				date[7] = s[5];
			}

			return date.ToString();
		}

		protected override string ComputeCustomData(BkECFonbLine line, BkECFonbChampDefinition def)
		{
			if (def.Nom == "Devise")
			{
				string dev = _computeFunctions[BkECFonbChampType.chaine](line, def);
				if (dev == "E" || dev == " ")
					return "EURO";
				if (dev == "F")
					return "FRANC";
				return dev;
			}
			if (def.Nom == "Operation")
			{
				string _operation = _computeFunctions[BkECFonbChampType.chaine](line, def);

				// Known operation codes map to labels. Any other code is returned unchanged.
				switch (_operation)
				{
					case "02":
						return "Virements ordinaires";
					case "29":
						return "Virements à vérifier";
					case "22":
						return "Virements particuliers";
					case "27":
						return "Virements à échéance 'E-3'";
					case "28":
						return "Virements à échéance 'E-2'";
					case "76":
						return "Virements de trésorerie";
				}
				return _operation;
			}
			return base.ComputeCustomData(line, def);
		}

		/// <summary>
		/// Blanks the leading zeros of 14 characters and forces the last one back to '0', so an
		/// all-zero amount shows "0". A comma is added when the character at offset 15 is not
		/// blank, followed by the characters at offsets 14 and 15.
		/// </summary>
		private string _computeAmount(BkECFonbLine line, BkECFonbChampDefinition def)
		{
			if (line.SourceLine.Length < def.PositionDepart + 16)	return "";
			
			StringBuilder	s	= new StringBuilder(line.SourceLine.Substring(def.PositionDepart, 14) + "   ");

			for (int i = 0; i < 14; i++)
			{
				if (s[i] != '0')
				{
					break;
				}
				else
					s[i] = ' ';
			}

			if (line.SourceLine[def.PositionDepart + 15] != ' ')
				s[14] = ',';

			if (s[13] == ' ')
				s[13] = '0';

			s[15] = line.SourceLine[def.PositionDepart + 14];			// devise
			s[16] = line.SourceLine[def.PositionDepart + 15];			// negatif

			return s.ToString();
		}

	}

}

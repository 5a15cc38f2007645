/*
 * Adapts the CFONB reader to a layout that carries a currency code in columns 317-319. The
 * header's code is kept in _devise and reused for the footer and for body lines whose own code is
 * blank. Amounts in 14 columns use a following exponent digit to place the decimal comma, while
 * the footer total is read from 18 columns. Headers must be parsed before the lines of their block
 * for _devise to be set.
 */
using System;
using System.Text;


namespace PluginViewer.CFONB
{
	public class BkECFonbFileVirInt	: BkECFonbFile
	{
		/// <summary>
		/// Set by the most recent header line parsed, then read by the body and footer lines that
		/// follow it.
		/// </summary>
		private string			_devise;

		public BkECFonbFileVirInt(BkECFonbFichierDefinition def)
			: base(def)
		{
		}

		protected override void ParseLine(string sLine, BkECFonbLine line)
		{
			base.ParseLine(sLine, line);

			if (line.ParentGroup.Type == BkECFonbGroupType.Header)
				_devise = line.SourceLine.Substring(317, 3);
			else if (line.ParentGroup.Type == BkECFonbGroupType.Footer)
			{
				// Footer values are computed: Champ1 is the body line count, Champ2 is the amount
				// in the second field, and Champ3 is the header currency.
				line.Champ1	= line.ParentGroup.ParentBlock.Body.Count.ToString();
				line.Champ2	= _computeAmount18(line, line.Definition.ListeChamps[1]);
				line.Champ3 = _devise;
			}
			else if (line.ParentGroup.Type == BkECFonbGroupType.Body)
			{
				// Mouvement bénéficiaire, il faut prendre la monnaie du compte du donneur d'ordre
				if (line.SourceLine[317] == ' ' && line.SourceLine[318] == ' ' && line.SourceLine[319] == ' ')
				{
					line.Champ5 = _devise;
				}
				else
				{
					line.Champ5 = line.SourceLine.Substring(317, 3);
				}
			}
		}


		protected override void	CreateDataTypeFunction()
		{
			base.CreateDataTypeFunction();

			_computeFunctions[BkECFonbChampType.Montant14]	= _computeAmount;
		}


		/// <summary>
		/// Works on 16 characters: blanks the leading zeros, writes a comma at index 16 if the 16th
		/// character is not blank, then copies the next two characters. The result is not trimmed,
		/// so the leading spaces remain.
		/// </summary>
		private string _computeAmount18(BkECFonbLine line, BkECFonbChampDefinition def)
		{
			if (line.SourceLine.Length < def.PositionDepart + 18)	return "";
			
			string txt	= line.SourceLine.Substring(def.PositionDepart, 16);
			StringBuilder	s	= new StringBuilder(txt + "   ");

			for (int i = 0; i < 16; i++)
			{
				if (s[i] != '0')
				{
					break;
				}
				else
					s[i] = ' ';
			}

			if (line.SourceLine[def.PositionDepart + 15] != ' ')
				s[16] = ',';

			s[17]	 = line.SourceLine[def.PositionDepart + 16];			// devise
			s[18] = line.SourceLine[def.PositionDepart + 17];			// negatif

			return s.ToString();

		}

		/// <summary>
		/// The character after the 14 digits gives the number of decimals. For example, digits
		/// "00000000012345" with exponent '2' blank the first nine characters. The character at
		/// offset 11, '3', is not blank, so index 12 becomes ',' and "45" moves to indexes 13-14.
		/// The result is "         123,45".
		/// </summary>
		private string _computeAmount(BkECFonbLine line, BkECFonbChampDefinition def)
		{
			int		posExposant = def.PositionDepart + 14;
			int	exposant = 0;

			if (line.SourceLine.Length < def.PositionDepart + 14)	return "";
			
			StringBuilder	s	= new StringBuilder(line.SourceLine.Substring(def.PositionDepart, 14) + " ");

			// A blank exponent means no decimals.
			if (line.SourceLine[posExposant] == ' ')
				exposant	= 0;
			else				
				exposant	= Convert.ToInt32(line.SourceLine[posExposant]) - '0';

			for (int i = 0; i < 14 - exposant; i++)
			{
				if (s[i] != '0')
				{
					break;
				}
				else
					s[i] = ' ';
			}

			if (exposant > 0)
			{
				if (line.SourceLine[def.PositionDepart + 13 - exposant] != ' ')
				{
					s[14 - exposant] = ',';

					for (int i = 0; i < exposant; i++)
						s[15 - exposant + i]	= line.SourceLine[def.PositionDepart + 14 - exposant + i];
				}
				else
				{
					// A blank last integer position gives a leading 0 before the comma, and blank
					// decimal positions become 0, so the amount reads like 0,xx.
					s[13 - exposant] = '0';
					s[14 - exposant] = ',';

					for (int i = 1; i <= exposant; i++)
					{
						if (line.SourceLine[def.PositionDepart + 14 - i] == ' ')
							s[15 - i]	= '0';
						else
							s[15 - i]	= line.SourceLine[def.PositionDepart + 14 - i];
					}
				}
				s.Length	= 15;
			}
			else
			{
				// With no decimals, a blank last digit becomes 0 and the trailing padding is cut.
				if (line.SourceLine[def.PositionDepart + 13] == ' ')
					s[13] = '0';
				s.Length	= 14;
			}

			return s.ToString();
		}

	}

}

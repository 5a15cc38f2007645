using System;
using System.Text;

namespace PluginViewer.CFONB
{
	public class BkECFonbFileRelCMP : BkECFonbFile
	{
		public BkECFonbFileRelCMP(BkECFonbFichierDefinition def) : base(def) { }


		/// <summary>
		/// Formate les six caracteres de date de la ligne avec des separateurs /
		/// </summary>
		/// <param name="line"></param>
		/// <param name="start"></param>
		private String _computeDataToDate(BkECFonbLine line, int start)
		{
			String dt = line.SourceLine.Substring(start, 2);
			dt += "/";
			dt += line.SourceLine.Substring(start + 2, 2);
			dt += "/";
			dt += line.SourceLine.Substring(start + 4, 2);
			return dt;
		}

		protected void _analyseMontant(BkECFonbLine line, out string debit, out string credit)
		{
			int decal = 19;
			int calDecLIgne = 16; // Nbr de caractere du blanc que l'on retire
			bool laChaineEstnegative = false;
			int nbrDecimal = 0;
			debit = "";
			credit = "";

			// Copies the 14-character amount field at column 90 and pads one extra slot, so the
			// decimal shift below can move digits one place right without overflowing.
			StringBuilder montant = new StringBuilder(line.SourceLine.Substring(90, 14) + " ");

			if (line.SourceLine[decal] != ' ')
			{
				// A blank in columns 16 to 18 makes the digit count at column 19 unusable, so two
				// decimals are assumed.
				if (line.SourceLine[calDecLIgne] == ' ' || line.SourceLine[calDecLIgne + 1] == ' ' || line.SourceLine[calDecLIgne + 2] == ' ')
				{
					nbrDecimal = 2;
				}
				else
				{
					nbrDecimal = line.SourceLine[decal] - '0';
				}
			}
			else
			{
				nbrDecimal = 2;
			}

			// The last digit carries the sign as an overpunched character: '{' and 'A'..'I' mean
			// negative 0..9, '}' and 'J'..'R' mean positive 0..9. For example 'A' (65) minus 16
			// gives '1', 'J' (74) minus 25 gives '1'.
			int lastChar = Convert.ToInt32(montant[13]);

			if (lastChar == 125)
			{
				montant[13] = '0';
				laChaineEstnegative = false;
			}
			else if (lastChar == 123)
			{
				montant[13] = '0';
				laChaineEstnegative = true;
			}

			if (lastChar >= 65 && lastChar <= 73)
			{
				laChaineEstnegative = true;
				montant[13] = Convert.ToChar(lastChar - 16);
			}
			else if (lastChar >= 74 && lastChar <= 82)
			{
				montant[13] = Convert.ToChar(lastChar - 25);
				laChaineEstnegative = false;
			}

			// Leading zeros become blanks so the amount prints without padding; an all-zero field
			// is emptied completely.
			int i = 0;
			for (; i < 14; i++)
			{
				if (montant[i] != '0')
				{
					break;
				}
				else
				{
					montant[i] = ' ';
				}
			}


			string test = montant.ToString();
			i = 0;
			// Shifts the last nbrDecimal digits one place right and puts the comma in the freed
			// slot. With two decimals, "   12345" becomes "   123,45".
			for (; i < nbrDecimal; i++)
			{
				montant[14 - i] = montant[13 - i];
			}

			montant[14 - i] = ',';

			if (montant[13 - i] == ' ')
				montant[13 - i] = '0';

			for (int j = 15 - i; j < 14; j++)
			{
				if (montant[j] == ' ' && montant[14] != ' ')
				{
					montant[j] = '0';
				}
			}



			// A zero amount leaves both debit and credit empty; negative amounts go to credit,
			// positive ones to debit.
			if (!String.Equals(montant.ToString().Trim(), "0,"))
			{
				if (laChaineEstnegative)
				{
					credit = montant.ToString();
				}
				else
				{
					debit = montant.ToString();
				}
			}
		}

		protected override void ParseLine(string sLine, BkECFonbLine line)
		{
			base.ParseLine(sLine, line);


			string debit, credit;
			debit = "";
			credit = "";

			//Si on est à une fin de block on met tout à null
			if (line.Definition.Identifiant == "05")
			{
				line.Champ2 = ""; //Cet identifiant est ecrit sur la meme ligne que la precedante ( pas important )
				line.Champ3 = ""; // changement de bloc
				line.Champ7 = ""; // total du bloc
				line.Champ8 = ""; // total du bloc
				line.Champ10 = ""; // total du fichier
				line.Champ11 = ""; // total du fichier
				return;
			}

			_analyseMontant(line, out debit, out credit);

			// Body lines put amounts in Champ10/Champ11, header and footer lines in Champ7/Champ8.
			if (line.ParentGroup.Type == BkECFonbGroupType.Body)
			{
				line.Champ10 = debit;
				line.Champ11 = credit;
			}
			else
			{
				line.Champ8 = credit;
				line.Champ7 = debit;
			}
		}
	}
}

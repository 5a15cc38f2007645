using System;
using System.Text;

namespace PluginViewer.CFONB
{
	/// <summary>
	/// classe correspondant a la gestion des Relevés de comptes
	/// 
	/// </summary>
	public class BkECFonbFileMCF : BkECFonbFile
	{
		/// <summary>
		/// Valeur de retour pour le signe du Montant
		/// </summary>
		private int _iRetour = 0;
		/// <summary>
		/// Nombre de chiffres apres la virgule de la chaine de caractere
		/// </summary>
		private int _nbDigit;

		public BkECFonbFileMCF(BkECFonbFichierDefinition def)
            : base(def)
		{
        }

		protected string _analyseMontant(BkECFonbLine line, BkECFonbChampDefinition def)
		{
			// Integer digits = 14 minus the decimals taken from the header. Example with 2
			// decimals: 12 integer digits, a comma, then 2 decimals.
			int nLength = 14 - _nbDigit;

			if (line.SourceLine.Length < def.PositionDepart + 14)
				return "";
			StringBuilder res = new StringBuilder(line.SourceLine.Substring(def.PositionDepart, nLength) + "," + line.SourceLine.Substring(def.PositionDepart + nLength, _nbDigit));
			// 14 digits plus the comma. The last character is the sign-coded digit and is replaced
			// below.
			res.Length = 15;
			int i = 0;
			// Suppression de tous les 0 en entete

			for (i = 0; i < nLength; i++)
			{
				if (res[i] != '0')
					break;
				res[i] = ' ';
			}

			// Analyse du signe du montant
			if ((line.SourceLine[def.PositionDepart + 13] >= 'A') && (line.SourceLine[def.PositionDepart + 13] <= 'I'))
			{
				res[14] = Convert.ToChar(Convert.ToInt32(line.SourceLine[def.PositionDepart + 13]) - 16);
				_iRetour = 1;
			}
			else if (line.SourceLine[def.PositionDepart + 13] == '{')
			{
				res[14] = '0';
				_iRetour = 1;
			}
			else if (line.SourceLine[def.PositionDepart + 13] == '}')
			{
				res[14] = '0';
				_iRetour = 0;
			}
			else
			{
				// Any other character is shifted down by 25, which maps 'J'..'R' to '1'..'9' with
				// bit 1 cleared (shown as "D").
				res[14] = Convert.ToChar(Convert.ToInt32(line.SourceLine[def.PositionDepart + 13]) - 25);
				_iRetour = 0;
			}

			// Bit 2 of _iRetour is set when all integer zeros were blanked and the last three
			// characters are '0'.
			if (i == nLength && res[14] == '0' && res[13] == '0' && res[12] == '0')
			{
				_iRetour += 2;
			}

			return res.ToString();
		}

		protected override void CreateDataTypeFunction()
		{
			base.CreateDataTypeFunction();
			_computeFunctions[BkECFonbChampType.Montant14] = _analyseMontant;
		}

		/// <summary>
		/// Evaluation des champs spécifiques à ce type de fichier
		/// </summary>
		/// <param name="line"></param>
		/// <param name="def"></param>
		/// <returns></returns>
		protected override string ComputeCustomData(BkECFonbLine line, BkECFonbChampDefinition def)
		{
			if (def.Nom == "RIBHeader")
			{
				return line.SourceLine.Substring(2, 5) + " " + line.SourceLine.Substring(11, 5) + " " + line.SourceLine.Substring(21, 11);
			}
			else if (def.Nom == "Heure")
			{
				return line.SourceLine.Substring(def.PositionDepart, 2) + ":" + line.SourceLine.Substring(def.PositionDepart + 2, 2) + ":" + line.SourceLine.Substring(def.PositionDepart + 4, 2);
			}
			else if(def.Nom == "Exoneration")
			{
				if (line.SourceLine[89] != '1')
					return " ";
				else
					return "1";
			}
			else if (def.Nom == "Sens")
			{
				// Depends on the amount of the same line having been analysed before this field,
				// because _iRetour holds the last result.
				if ((_iRetour & 1) > 0)
					return "C";
				else
					return "D";
			}
			else if (def.Nom == "LibComp")
			{
				return line.SourceLine.Substring(def.PositionDepart, 40) + " " + line.SourceLine.Substring(def.PositionDepart+ 40, 40) + " " + line.SourceLine.Substring(def.PositionDepart + 80, 40);
			}
			else if (def.Nom == "DebitTotal")
			{
				string s = _analyseMontant(line, def);
				if ((_iRetour & 2) > 0)
					return s;
				else
					return "";
			}
			else if (def.Nom == "CreditTotal")
			{
				string s = _analyseMontant(line, def);
				if ((_iRetour & 2) > 0)
					return s;
				else
					return "";
			}
			return base.ComputeCustomData(line, def);
		}

		/// <summary>
		/// Interprétation d'une ligne spécifique
		/// Afin de recupérer le nombre de chiffres decimaux pour l'interprétation du montant
		/// </summary>
		/// <param name="sLine"></param>
		/// <param name="line"></param>
		protected override void ParseLine(string sLine, BkECFonbLine line)
		{
			base.ParseLine(sLine, line);

			if (line.ParentGroup.Type == BkECFonbGroupType.Header)
			{
				// The header line gives the decimal count at position 19; when it is blank, 2
				// decimals are assumed. This must run before body amounts are analysed.
				if (line.SourceLine[19] != ' ')
					_nbDigit = int.Parse(line.SourceLine.Substring(19, 1));
				else
					_nbDigit = 2;
			}
		}
	}
}

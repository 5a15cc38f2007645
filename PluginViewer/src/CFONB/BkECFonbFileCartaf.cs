using System;
using System.Text;

namespace PluginViewer.CFONB
{
	/// <summary>
	/// Cette classe correspond a la gestion spécifique des Adhésion Mandat de prélèvement
	/// </summary>
	public class BkECFonbFileCartaf : BkECFonbFile
	{
		/// <summary>
		/// Total Des TC, TL
		/// </summary>
		private decimal _total = 0;
		/// <summary>
		/// Liste des devises pour lesquels il n'y a pas de virgules
		/// </summary>
		private string[] _tabDevise0 = new string[] {"ADP", "BIF", "DJF", "ESB", "GNF", "JPY", "KMF", "KRW", "MGF", "MRO", "PYG", "RWF", "TJS", "TPE", "UGX", "XAF", "XOF", "XPF" };
		
		/// <summary>
		/// Liste des devises pour lesquels il y a 3 chiffres apres la virgule
		/// </summary>
		private string[] _tabDevise3 = new string[] { "BHD", "IQD", "JOD", "KWD", "LYD", "OMR", "TND" };

		/// <summary>
		/// Appel du constructeur de la classe mère
		/// </summary>
		/// <param name="def"></param>
		public BkECFonbFileCartaf(BkECFonbFichierDefinition def)
			: base(def)
		{ }

		/// <summary>
		/// Application de la virgule a la valeur du montant sur la chaine de caractere extraite
		/// </summary>
		/// <param name="line"></param>
		/// <param name="def"></param>
		/// <param name="nvirgule">Nombre de chiffres apres la virgule</param>
		/// <returns></returns>
		protected string _analyseMontant(BkECFonbLine line, BkECFonbChampDefinition def, int nvirgule)
		{
			// The amount field is 12 characters from PositionDepart; a shorter source line yields
			// an empty string rather than an exception.
			if (line.SourceLine.Length < def.PositionDepart + 12)
				return "";

			// Three trailing spaces give room to shift the decimal digits one place right and
			// insert the comma at index 12 - nvirgule.
			StringBuilder res = new StringBuilder(line.SourceLine.Substring(def.PositionDepart, 12) + "   ");

			int i = 0;
			// Suppression de tous les 0 en entete
			for (i = 0; i < 12; i++)
			{
				// Leading zeros become spaces so the amount is right-aligned; an all-zero field
				// leaves twelve spaces before the decimal handling.
				if (res[i] != '0')
					break;
				res[i] = ' ';
			}

			// Application de la virgule s'il y en a une
			if (nvirgule > 0)
			{
				// Copies the last nvirgule digits one position to the right. Example with 2
				// decimals: "000000012345" becomes "      123,45".
				for (i = 0; i < nvirgule; i++)
					res[12 - i] = line.SourceLine[def.PositionDepart + 11 - i];

				// After the loop i equals nvirgule, so the comma lands just before the copied
				// decimals.
				res[12 - i] = ',';
				//Apres la virgule, si il y a un Blanc, il devient un 0
				if (res[11 - i] == ' ')
					res[11 - i] = '0';

				//S'il n'y a pas de valeur apres la virgule, on le met par defaut a 0
				for (int j = 13 - i; (res[j] == ' ') && (j < 12); j++)
					res[j] = '0';

				// 12 source characters plus the comma; any unused padding is cut off.
				res.Length = 13;
			}
			else
			{
				// Without decimals the value keeps its original 12-character width.
				res.Length = 12;
			}

			return res.ToString();
		}

		/// <summary>
		/// Recherche de la virgule en fonction de la devise
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		private int _rechercheVirgule(string s)
		{
			int i = 0;
			for (i = 0; i < 18; i++)
			{
				// Currency code is compared exactly, so it must be the three upper-case letters
				// with no padding.
				if (string.Equals(s, _tabDevise0[i]))
					return 0;
			}
			for (i = 0; i < 7; i++)
			{
				if (string.Equals(s, _tabDevise3[i]))
					return 3;
			}
			// Every currency not listed in either table is shown with two decimals.
			return 2;
		}

		/// <summary>
		/// Evaluation des champs spécifiques à ce type de fichier
		/// </summary>
		/// <param name="line"></param>
		/// <param name="def"></param>
		/// <returns></returns>
		protected override string ComputeCustomData(BkECFonbLine line, BkECFonbChampDefinition def)
		{
			// The currency is always shown as EUR, whatever the line contains.
			if (def.Nom == "devise")
				return "EUR";

			// Value accumulated by ParseLine over the lines read so far, so a Total field shows
			// only the amounts parsed before it.
			if (def.Nom == "Total")
				return _total.ToString();

			if (def.Nom == "RIBCotisation")
			{
				// Requires at least 109 characters, because the last slice ends at index 108.
				if (line.SourceLine.Length < 109)
					return "";
				// Fields are reordered for display: positions 104, 88, then the 11 characters from
				// 93.
				return line.SourceLine.Substring(104, 5) + " " + line.SourceLine.Substring(88, 5) + " " + line.SourceLine.Substring(93, 11);
			}

			if (def.Nom == "Montant2")
			{
				return _analyseMontant(line, def, 2);
			}

			if (def.Nom == "MontantFlot")
			{
				if (line.SourceLine.Length < (def.LongueurChamp + 3))
					return "";
				// The three characters right after the field length hold the currency code that
				// decides the decimal count.
				int nVirgule = _rechercheVirgule(line.SourceLine.Substring(def.LongueurChamp, 3));

				return _analyseMontant(line, def, nVirgule);
			}

			if (def.Nom == "Mouvement14")
			{
				string s = "";

				//MotifRef
				def.PositionDepart = 47;
				def.LongueurChamp = 30;
				// def is overwritten for each sub-field, so the definition does not keep its
				// original position or length after this call.
				s += _computeFunctions[BkECFonbChampType.chaine](line, def);
				s += " ";

				//DerniereDate
				def.PositionDepart = 41;
				def.LongueurChamp = 3;
				s += _computeFunctions[BkECFonbChampType.chaine](line, def);
				s += " ";

				//RejetIndicateur
				def.PositionDepart = 44;
				def.LongueurChamp = 3;
				s += _computeFunctions[BkECFonbChampType.chaine](line, def);
				return s;
			}

			if ((def.Nom == "Mouvement17"))
			{
				string s = "";

				//Premier evenement :
				// Premiere date
				def.PositionDepart = 87;
				def.LongueurChamp = 14;
				// Only the 8 characters from 87 are read as a date; the next field starts at 95.
				s += _computeFunctions[BkECFonbChampType.Date8](line, def);
				s += " ";

				//Premiere date d'effet
				def.PositionDepart = 95;
				def.LongueurChamp = 15;
				s += _computeFunctions[BkECFonbChampType.chaine](line, def);
				s += " ";

				//Premiere reference
				def.PositionDepart = 122;
				def.LongueurChamp = 10;
				s += _computeFunctions[BkECFonbChampType.chaine](line, def);
				s += " ";

				//Premiere heure
				def.PositionDepart = 132;
				def.LongueurChamp = 4;
				s += _computeFunctions[BkECFonbChampType.chaine](line, def);
				s += "min ";
				// Prenmière seconde
				def.PositionDepart = 136;
				def.LongueurChamp = 2;
				s += _computeFunctions[BkECFonbChampType.chaine](line, def);
				s += "sec   ";
				
				// Premier Montant
				def.PositionDepart = 110;
				def.LongueurChamp = 2;
				// _analyseMontant reads 12 characters from PositionDepart and ignores
				// LongueurChamp, so the length 2 here has no effect.
				s += _analyseMontant(line, def, 2);
				s += "\n";

				//DeuxiemeEvenement
				if (line.SourceLine.Length > 138 && line.SourceLine[138] != ' ' && line.SourceLine[138] != '0')
				{
					// Deuxieme date
					def.PositionDepart = 138;
					def.LongueurChamp = 14;
					s += _computeFunctions[BkECFonbChampType.Date8](line, def);
					s += " ";

					//Deuxieme date d'effet
					def.PositionDepart = 146;
					def.LongueurChamp = 15;
					s += _computeFunctions[BkECFonbChampType.chaine](line, def);
					s += " ";

					//Deuxieme reference
					def.PositionDepart = 173;
					def.LongueurChamp = 10;
					s += _computeFunctions[BkECFonbChampType.chaine](line, def);
					s += " ";

					//Deuxieme heure
					def.PositionDepart = 183;
					def.LongueurChamp = 4;
					s += _computeFunctions[BkECFonbChampType.chaine](line, def);
					s += "min ";

					// Deuxieme seconde
					def.PositionDepart = 187;
					def.LongueurChamp = 2;
					s += _computeFunctions[BkECFonbChampType.chaine](line, def);
					s += "sec ";

					// Deuxieme Montant
					def.PositionDepart = 161;
					def.LongueurChamp = 2;
					s += _analyseMontant(line, def, 2);
					s += "\n";

					//Troisième événement
					if (line.SourceLine.Length > 189 && line.SourceLine[189] != ' ' && line.SourceLine[189] != '0')
					{
						//Troisieme date
						def.PositionDepart = 189;
						def.LongueurChamp = 14;
						s += _computeFunctions[BkECFonbChampType.Date8](line, def);
						s += " ";

						//Troisième date d'effet
						def.PositionDepart = 197;
						def.LongueurChamp = 15;
						s += _computeFunctions[BkECFonbChampType.chaine](line, def);
						s += " ";

						//Troisieme reference
						def.PositionDepart = 224;
						def.LongueurChamp = 10;
						s += _computeFunctions[BkECFonbChampType.chaine](line, def);
						s += " ";

						//Troisieme heure
						def.PositionDepart = 234;
						def.LongueurChamp = 4;
						s += _computeFunctions[BkECFonbChampType.chaine](line, def);
						s += "min ";

						// Troisieme seconde
						def.PositionDepart = 238;
						def.LongueurChamp = 2;
						s += _computeFunctions[BkECFonbChampType.chaine](line, def);
						s += "sec ";

						// Troisieme Montant
						def.PositionDepart = 213;
						def.LongueurChamp = 2;
						s += _analyseMontant(line, def, 2);
						s += "\n";
					}
				}
				return s;
			}
			
			return base.ComputeCustomData(line, def);
		}


		/// <summary>
		/// Interprétation d'une ligne spécifique
		/// Afin de récupérer le total
		/// </summary>
		/// <param name="sLine"></param>
		/// <param name="line"></param>
		protected override void ParseLine(string sLine, BkECFonbLine line)
		{
			base.ParseLine(sLine, line);

			// Amounts of line types 29 and 19 are added to the running total; an unparsable Champ2
			// leaves the TryParse result at zero, so it adds nothing.
			if ((line.Definition.Identifiant == "29") )
			{
				decimal valeur = new decimal(0, 0, 0, false, 1);
				decimal.TryParse(line.Champ2, out valeur);
				_total += valeur;
			}

			if ((line.Definition.Identifiant == "19"))
			{
				decimal valeur = new decimal(0, 0, 0, false, 1);
				decimal.TryParse(line.Champ2, out valeur);
				_total += valeur;
			}
		}

		/// <summary>
		/// Remplacement de la fonction de construction de lignes
		/// Les lignes primaires doivent systématiquement etre la premiere ligne d'un nouveau block
		/// </summary>
		/// <param name="defLine"></param>
		/// <param name="sLine"></param>
		protected override void AddLine(BkECFonbLigneDefinition defLine, string sLine)
		{
			// A primary line always closes the current block and opens a new one, so a primary
			// line is never attached to a previous block.
			if (defLine.TypeLigne == BkECFonbLigneType.Primary)
			{
				// Before the first primary line there is no open block to store.
				if (_currentBlock != null)
					this._blocks.Add(_currentBlock);
				this._currentBlock = AddBlock();
				BuildLine(this._currentBlock.Header, defLine, sLine);
			}
			else
				base.AddLine(defLine, sLine);
		}
	}
}

/*
 * Customises the generic fixed-width parser for one file layout. The constructor builds _perms,
 * which turns a two-digit code into an index into _labels. ComputeCustomData uses that table and
 * reads other computed fields from fixed positions of the source line. CreateDataTypeFunction
 * installs a parser for Montant14 amounts. After the base parse, ParseLine folds several body
 * fields into multi-line cells.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PluginViewer.CFONB
{
    public class BkECFonbFileVirRej : BkECFonbFile
    {
        /// <summary>
        /// Indexed by a _perms value minus one, so the order must stay aligned with the values set
        /// in the constructor.
        /// </summary>
        private string[] _labels = new string[]
        {
        "ENDOS. ERRONE",
	"ECHEANCE HORS LIMITE",
	"DATE INCOHERENTE",
	"RECLAMATION PARTIELLE",
	"RECLAMATION TOTALE",
	"RETOUR DE NON ACCEPTATION",
	"ANNULATION BANCAIRE",
	"RIB INEXPLOITABLE",
	"CREANCE NON IDENTIFIABLE",
	"COMPTE SOLDE, VIRE, CLOS",
	"COMPTE VIRE",
	"DESTINATAIRE NON RECONNU",
	"COMPTE DE NON-RESIDENT",
	"EMETTEUR NON-PRECISE",
	"CREANCE CEDEE A AUTRE BANQUE",
	"PROVISION INSUFFISANTE",
	"PAS D'ORDRE DE PAYER",
	"DECISION JUDICIAIRE",
	"DEPOT DE BILAN",
	"OPPOSITION SUR COMPTE",
	"TITULAIRE DECEDE",
	"NE PAIE QUE LCRA OU BOR",
	"TIRAGE CONTESTE",
	"RECU A TORT",
	"CODE ACCEPTATION ERRONE",
	"MONTANT CONTESTE",
	"DATE ECHEANCE CONTESTEE",
	"DEMANDE DE PROROGATION",
	"RECLAMATION TARDIVE",
	"OPERATION DEJA REJETEE",
	"OPERATION NON PARVENU",
	"REGULARISATION D'AP",
	"BANQUE HORS ECHANGE",
	"PAIEMENT PARTIEL DU TIRE",
	"OPERATION NON ADMISE"
        };
        /// <summary>
        /// Key is 1100 plus the two-digit code, and the value is one more than the label index.
        /// 1100 itself maps to 0, which becomes -1 in ComputeCustomData, and the raw code is
        /// returned instead.
        /// </summary>
        private Dictionary<int, int> _perms;

        public BkECFonbFileVirRej(BkECFonbFichierDefinition def)
            : base(def)
        {
            _perms = new Dictionary<int, int>();
            _perms[1100] = 0;
            _perms[1101] = 1;
            _perms[1102] = 2;
            _perms[1103] = 3;
            _perms[1104] = 4;
            _perms[1105] = 5;
            _perms[1106] = 6;
            _perms[1111] = 7;
            _perms[1112] = 8;
            _perms[1113] = 9;
            _perms[1114] = 10;
            _perms[1115] = 11;
            _perms[1116] = 12;
            _perms[1117] = 13;
            _perms[1118] = 14;
            _perms[1119] = 15;
            _perms[1120] = 16;
            _perms[1131] = 17;
            _perms[1132] = 18;
            _perms[1133] = 19;
            _perms[1134] = 20;
            _perms[1135] = 21;
            _perms[1139] = 22;
            _perms[1170] = 23;
            _perms[1171] = 24;
            _perms[1172] = 25;
            _perms[1173] = 26;
            _perms[1174] = 27;
            _perms[1175] = 28;
            _perms[1176] = 29;
            _perms[1177] = 30;
            _perms[1178] = 31;
            _perms[1180] = 32;
            _perms[1188] = 33;
            _perms[1190] = 34;
            _perms[1199] = 35;
        }

        #region Json Data

        /// <summary>
        /// Formats a ten-character integer part and the two characters after it as a decimal with a
        /// comma. Leading zeros among the first nine characters become spaces, so "0000012345"
        /// followed by "67" gives "     12345,67". If the tenth character is a space, the result
        /// ends in "0,00". A line too short for the field gives an empty string.
        /// </summary>
        protected string _analyseMontant(BkECFonbLine line, BkECFonbChampDefinition def)
        {
            if (line.SourceLine.Length < def.PositionDepart + 10)
                return "";
            // The three extra spaces make room for the comma and two decimals at indexes 10 to 12.
            StringBuilder s = new StringBuilder(line.SourceLine.Substring(def.PositionDepart, 10) + "   ");
            // Only nine positions are blanked, so an all-zero field keeps its last 0 and reads
            // "0,00".
            for (int i = 0; i < 9; i++)
            {
                if (s[i] != '0')
                    break;
                s[i] = ' ';
            }
            if (line.SourceLine[def.PositionDepart + 9] != ' ')
            {
                s[10] = ',';
                s[11] = line.SourceLine[def.PositionDepart + 10];
                s[12] = line.SourceLine[def.PositionDepart + 11];
            }
            else
            {
                s[9] = '0';
                s[10] = ',';
                s[11] = '0';
                s[12] = '0';
            }
            return s.ToString();
        }

        protected override string ComputeCustomData(BkECFonbLine line, BkECFonbChampDefinition def)
        {
            // Always starts at index 152: 32 characters when character 8 is '2' or '8' and
            // character 9 is '3', and 31 characters in every other case.
            if (def.Nom == "Libellés")
            {
                switch (line.SourceLine[8])
                {
                    case '2':
                        if (line.SourceLine[9] == '3')
                            return line.SourceLine.Substring(152, 32);
                        return line.SourceLine.Substring(152, 31);
                    case '8':
                        if (line.SourceLine[9] == '3')
                            return line.SourceLine.Substring(152, 32);
                        return line.SourceLine.Substring(152, 31);
                    default:
                        return line.SourceLine.Substring(152, 31);
                }
            }
            // Yields "1" when indexes 226 and 227 are both '0' or both spaces, and "0" for
            // anything else.
            if (def.Nom == "RefBancaire")
            {
                if (line.SourceLine[226] == '0' && line.SourceLine[227] == '0')
                    return "1";
                if (line.SourceLine[226] == ' ' && line.SourceLine[227] == ' ')
                    return "1";
                return "0";
            }
            if (def.Nom == "MotifRejet")
            {
                string s = line.SourceLine.Substring(def.PositionDepart, 1);
                if (line.SourceLine[def.PositionDepart] == ' ' && line.SourceLine[def.PositionDepart + 1] == ' ')
                    return "";
                // Convert.ToInt32 on a char gives its character code, so subtracting '0' yields
                // the digit. "17" gives 1117, _perms gives 13, and the label at index 12 is
                // returned. A pair whose key is not in _perms makes the indexer throw
                // KeyNotFoundException.
                int i = (Convert.ToInt32(line.SourceLine[def.PositionDepart]) - '0') * 10;
                i += Convert.ToInt32(line.SourceLine[def.PositionDepart + 1]) - '0' + 1100;
                i = _perms[i] - 1;
                if (i < 0)
                    return line.SourceLine.Substring(def.PositionDepart, 2);
                return _labels[i];
            }
            return base.ComputeCustomData(line, def);
        }


        protected override void CreateDataTypeFunction()
        {
            // Base registration runs first, so this assignment replaces whatever it set for
            // Montant14.
            base.CreateDataTypeFunction();
            _computeFunctions[BkECFonbChampType.Montant14] = _analyseMontant;
        }

        #endregion

        protected override void ParseLine(string sLine, BkECFonbLine line)
        {
            base.ParseLine(sLine, line);
            // Only top-level body lines are folded. A blank lead field becomes "-" and is joined
            // by a newline to its companion fields, so Champ3 becomes its own value over Champ4,
            // Champ5 and Champ6 separated by spaces.
            if (line.ParentGroup.Type == BkECFonbGroupType.Body && line.IsSubLine == false)
            {
                if (string.IsNullOrEmpty(line.Champ3.Trim()))
                    line.Champ3 = "-";
                if (string.IsNullOrEmpty(line.Champ7.Trim()))
                    line.Champ7 = "-";
                if (string.IsNullOrEmpty(line.Champ11.Trim()))
                    line.Champ11 = "-";
                line.Champ3 = line.Champ3 + "\n" + line.Champ4 + " " + line.Champ5 + " " + line.Champ6;
                line.Champ7 = line.Champ7 + "\n" + line.Champ8 + " " + line.Champ9 + " " + line.Champ10;
                line.Champ11 = line.Champ11 + "\n" + line.Champ12;
                // When Champ14 is "1", it is rebuilt from three fixed slices starting at 184 and
                // appended under Champ13. Otherwise 31 characters from 183 are appended under
                // Champ15.
                if (line.Champ14 == ("1"))
                {
                    string data = line.SourceLine.Substring(184, 5); // BIC
                    data += " " + line.SourceLine.Substring(189, 5); // Code Cui
                    data += " " + line.SourceLine.Substring(194, 11); // Num compte
                    line.Champ14 = data;
                    if (string.IsNullOrEmpty(line.Champ13.Trim()))
                        line.Champ13 = "-";
                    line.Champ13 = line.Champ13 + "\n" + line.Champ14;
                }
                else
                {
                    line.Champ14 = line.SourceLine.Substring(183, 31);
                    if (string.IsNullOrEmpty(line.Champ15.Trim()))
                        line.Champ15 = "-";
                    line.Champ15 = line.Champ15 + "\n" + line.Champ14;                    
                }
            }
        }
    }
}

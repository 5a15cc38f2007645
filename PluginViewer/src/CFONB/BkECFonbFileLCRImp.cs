/*
 * Produces display text for one fixed-width bank record layout. After the base class splits a line
 * into fields, ComputeCustomData builds the text for named fields by reading fixed character
 * positions. Most of those positions depend on the record code at characters 8 and 9, which the
 * method packs into one integer. ParseLine then folds pairs of body fields into two-line cells.
 * Amounts go through _analyseMontant, and two-digit reject codes become labels through _perms and
 * _labels.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace PluginViewer.CFONB
{
    public class BkECFonbFileLCRImp : BkECFonbFile
    {
        /// <summary>
        /// Maps 1100 plus a two-digit reject code to one more than its index in _labels. Code 00
        /// maps to 0, which becomes -1 after the subtraction and so gives no label.
        /// </summary>
        private Dictionary<int, int> _perms;

        private string[] _labels = new string[]
        {
            "ENDOS. ERRONE", "ECHEANCE HORS LIMITE", "DATE INCOHERENTE", "RECLAMATION PARTIELLE", "RECLAMATION TOTALE",
            "RETOUR DE NON ACCEPTATION", "ANNULATION BANCAIRE", "RIB INEXPLOITABLE", "CREANCE NON IDENTIFIABLE",
            "COMPTE SOLDE, VIRE, CLOS", "COMPTE VIRE", "DESTINATAIRE NON RECONNU", "COMPTE DE NON-RESIDENT",
            "EMETTEUR NON-PRECISE", "CREANCE CEDEE A AUTRE BANQUE", "PROVISION INSUFFISANTE", "PAS D'ORDRE DE PAYER",
            "DECISION JUDICIAIRE", "DEPOT DE BILAN", "OPPOSITION SUR COMPTE", "TITULAIRE DECEDE",
            "NE PAIE QUE LCRA OU BOR", "TIRAGE CONTESTE", "RECU A TORT", "CODE ACCEPTATION ERRONE", "MONTANT CONTESTE",
            "DATE ECHEANCE CONTESTEE", "DEMANDE DE PROROGATION", "RECLAMATION TARDIVE", "OPERATION DEJA REJETEE",
            "OPERATION NON PARVENU", "REGULARISATION D'AP", "BANQUE HORS ECHANGE", "PAIEMENT PARTIEL DU TIRE",
            "OPERATION NON ADMISE"
        };

        public BkECFonbFileLCRImp(BkECFonbFichierDefinition def) : base(def)
        {
            // Codes missing from this table, such as 07 or 10, have no key, so a lookup for them
            // throws KeyNotFoundException.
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

        /// <summary>
        /// Formats the 10 characters at def.PositionDepart as the integer part, blanking leading
        /// zeros, and puts the next two characters after a comma. Only PositionDepart is used;
        /// LongueurChamp is ignored. Example: "000001234567" gives "     12345,67".
        /// </summary>
        protected string _analyseMontant(BkECFonbLine line, BkECFonbChampDefinition def)
        {
            if (line.SourceLine.Length < def.PositionDepart + 10) return "";
            StringBuilder result = new StringBuilder(line.SourceLine.Substring(def.PositionDepart, 10) + "   ");
            // Blanks at most 9 zeros so the units digit survives: "0000000000" followed by "05"
            // gives "         0,05".
            for (int i = 0; i < 9; ++i)
            {
                if (result[i] != '0') break;
                result[i] = ' ';
            }
            // A blank units digit writes "0,00" over the last four positions.
            if (line.SourceLine[def.PositionDepart + 9] != ' ')
            {
                result[10] = ',';
                result[11] = line.SourceLine[def.PositionDepart + 10];
                result[12] = line.SourceLine[def.PositionDepart + 11];
            }
            else
            {
                result[9] = '0';
                result[10] = ',';
                result[11] = '0';
                result[12] = '0';
            }
            return result.ToString();
        }

        /// <summary>
        /// Example: "01" gives key 1101, _perms gives 1, minus one gives index 0, which is "ENDOS.
        /// ERRONE". "00" gives -1 and so an empty string.
        /// </summary>
        private string _traduitCodeErreur(string s)
        {
            int o = Convert.ToInt32(s[0] - '0') * 10;
            o += Convert.ToInt32(s[1] - '0') + 1100;
            o = _perms[o] - 1;
            if (o < 0) return "";
            return _labels[o];
        }

        /// <summary>
        /// Branches that delegate to _computeFunctions first write the position and length into
        /// def, because the formatter reads them from there. Those values stay in def after the
        /// call. Names not listed here fall through to the base class.
        /// </summary>
        protected override string ComputeCustomData(BkECFonbLine line, BkECFonbChampDefinition def)
        {
            // Code enregistrement (positions 9 et 10) : 13875 = "63", 13873 = "61"
            int r = line.SourceLine[9] | (line.SourceLine[8] << 8);

            #region Section Entête
            // Three groups of 5, 5 and 11 characters from positions 21, 26 and 31, joined by
            // single spaces. RIB_Tire does the same from 77, 82 and 87.
            if (def.Nom == "RIB_Header")
            {
                return line.SourceLine.Substring(21, 5) + " "
                    + line.SourceLine.Substring(26, 5) + " "
                    + line.SourceLine.Substring(31, 11);
            }
            #endregion

            if (def.Nom == "RIB_Tire")
            {
                return line.SourceLine.Substring(77, 5) + " "
                    + line.SourceLine.Substring(82, 5) + " "
                    + line.SourceLine.Substring(87, 11);
            }
            if (def.Nom == "EcheanceInit")
            {
                // Record codes 63 and 61 read this date at 212; every other code reads it at 158.
                if (r != 13875 && r != 13873)
                {
                    def.PositionDepart = 158;
                    def.LongueurChamp = 8;
                    return _computeFunctions[BkECFonbChampType.Date6].Invoke(line, def);
                }
                def.PositionDepart = 212;
                def.LongueurChamp = 8;
                return _computeFunctions[BkECFonbChampType.Date6].Invoke(line, def);
            }
            if (def.Nom == "DateCreate")
            {
                // Only record code 63 yields an empty string here.
                if (r != 13875)
                {
                    def.PositionDepart = 158;
                    def.LongueurChamp = 8;
                    return _computeFunctions[BkECFonbChampType.Date6].Invoke(line, def);
                }
                return "";
            }
            if (def.Nom == "RefTireur")
            {
                if (r != 13875)
                {
                    def.PositionDepart = 138;
                    def.LongueurChamp = 10;
                    return _computeFunctions[BkECFonbChampType.chaine].Invoke(line, def);
                }
                def.PositionDepart = 154;
                def.LongueurChamp = 10;
                return _computeFunctions[BkECFonbChampType.chaine].Invoke(line, def);
            }
            if (def.Nom == "RefTire")
            {
                if (r != 13875)
                {
                    def.PositionDepart = 148;
                    def.LongueurChamp = 10;
                    return _computeFunctions[BkECFonbChampType.chaine].Invoke(line, def);
                }
                // && binds tighter than ||, so either "00" or two blanks at 226–227 builds the
                // 5/5/11 groups from 189, 194 and 199. Any other reject code gives an empty
                // string.
                if (line.SourceLine[226] == '0' && line.SourceLine[227] == '0'
                    || line.SourceLine[226] == ' ' && line.SourceLine[227] == ' ')
                {
                    string s;
                    s = line.SourceLine.Substring(189, 5);
                    s += " ";
                    s += line.SourceLine.Substring(194, 5);
                    s += " ";
                    s += line.SourceLine.Substring(199, 11);
                    return s;
                }
                return "";
            }
            if (def.Nom == "MotifRejet")
            {
                // Two blanks are caught first because they would give key 924, which is not in
                // _perms.
                if (line.SourceLine[226] == ' ' && line.SourceLine[227] == ' ') return "";
                return _traduitCodeErreur(line.SourceLine.Substring(226, 2));
            }
            if (def.Nom == "TypeEffet")
            {
                if (r != 13875)
                {
                    // For codes other than 63, only the digit 1 at position 137 gives "accepté".
                    int n = line.SourceLine[137] - '0';
                    if (n == 1)
                        return "accepté";
                    return "";
                }
                return "";
            }
            if (def.Nom == "MontantOrigine")
            {
                // Code 63 reads the amount at 228, the same position MontantImpaye always uses;
                // other codes read it at 200.
                if (r != 13875)
                {
                    def.PositionDepart = 200;
                    def.LongueurChamp = 10;
                    return _computeFunctions[BkECFonbChampType.Montant16].Invoke(line, def);
                }
                def.PositionDepart = 228;
                def.LongueurChamp = 10;
                return _computeFunctions[BkECFonbChampType.Montant16].Invoke(line, def);
            }
            if (def.Nom == "MontantImpaye")
            {
                def.PositionDepart = 228;
                def.LongueurChamp = 10;
                return _computeFunctions[BkECFonbChampType.Montant16].Invoke(line, def);
            }
            return base.ComputeCustomData(line, def);
        }

        protected override void CreateDataTypeFunction()
        {
            base.CreateDataTypeFunction();
            // Must follow the base call so this formatter replaces the base Montant16 entry.
            _computeFunctions[BkECFonbChampType.Montant16] = _analyseMontant;
        }

        protected override void ParseLine(string sLine, BkECFonbLine line)
        {
            base.ParseLine(sLine, line);
            // Only top-level body lines are merged; header lines and sublines keep the base parse
            // result.
            if (line.ParentGroup.Type == BkECFonbGroupType.Body && !line.IsSubLine)
            {
                // Each odd field gets the following field on a second line, so "A" and "B" become
                // "A\nB".
                line.Champ5 += "\n" + line.Champ6;
                line.Champ7 += "\n" + line.Champ8;
                line.Champ9 += "\n" + line.Champ10;
                line.Champ11 += "\n" + line.Champ12;
                line.Champ13 += "\n" + line.Champ14;
            }
        }

    }
}

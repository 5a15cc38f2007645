/*
 * Produces display text for a second fixed-width bank record layout. ComputeCustomData supplies
 * three computed fields: a label whose width depends on the record code, a "1"/"0" flag from the
 * characters at 226–227, and the reject-code label. ParseLine then merges body fields into
 * multi-line cells, and the value of Champ14 chooses between two layouts. Amounts use
 * _analyseMontant, registered for Montant14. The reject-code tables match those in
 * BkECFonbFileLCRImp.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace PluginViewer.CFONB
{
    public class BkECFonbFilePreImp : BkECFonbFile
    {
        /// <summary>
        /// Maps 1100 plus a two-digit reject code to one more than its _labels index; code 00 maps
        /// to 0 and so to no label.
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

        public BkECFonbFilePreImp(BkECFonbFichierDefinition def)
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

        /// <summary>
        /// Same formatter as in BkECFonbFileLCRImp: 10 integer characters from def.PositionDepart
        /// with leading zeros blanked, then a comma and the next two characters. A blank units
        /// digit gives "0,00".
        /// </summary>
        protected string _analyseMontant(BkECFonbLine line, BkECFonbChampDefinition def)
        {
            if (line.SourceLine.Length < def.PositionDepart + 10) return "";
            StringBuilder result = new StringBuilder(line.SourceLine.Substring(def.PositionDepart, 10) + "   ");
            for (int i = 0; i < 9; ++i)
            {
                if (result[i] != '0') break;
                result[i] = ' ';
            }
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

        protected override string ComputeCustomData(BkECFonbLine line, BkECFonbChampDefinition def)
        {
            // Record codes 23 and 83 take 32 characters from 152; every other code takes 31.
            if (def.Nom == "Libellés")
            {
                char c1 = line.SourceLine[8];
                char c2 = line.SourceLine[9];

                if (c1 == '2' && c2 == '3'
                    || c1 == '8' && c2 == '3')
                    return line.SourceLine.Substring(152, 32);
                return line.SourceLine.Substring(152, 31);
            }
            else if (def.Nom == "RefBancaire")
            {
                char c1 = line.SourceLine[226];
                char c2 = line.SourceLine[227];

                // "00" or two blanks gives "1" and any other pair gives "0"; ParseLine branches on
                // Champ14 being "1".
                if (c1 == '0' && c2 == '0'
                    || c1 == ' ' && c2 == ' ')
                    return "1";
                return "0";
            }
            else if (def.Nom == "MotifRejet")
            {
                // Reads the code at def.PositionDepart rather than a fixed position. Example: "35"
                // gives key 1135, _perms gives 21, and index 20 is "TITULAIRE DECEDE".
                if (line.SourceLine[def.PositionDepart] == ' ' && line.SourceLine[def.PositionDepart + 1] == ' ') return "";
                int o = (Convert.ToInt32(line.SourceLine[def.PositionDepart] - '0')) * 10;
                o += Convert.ToInt32(line.SourceLine[def.PositionDepart + 1] - '0') + 1100;
                // A code missing from _perms throws KeyNotFoundException here.
                o = _perms[o] - 1;
                if (o < 0) return "";
                return _labels[o];                
            }
            return base.ComputeCustomData(line, def);
        }

        protected override void CreateDataTypeFunction()
        {
            base.CreateDataTypeFunction();
            // Runs after the base defaults so it replaces the Montant14 entry.
            _computeFunctions[BkECFonbChampType.Montant14] = _analyseMontant;
        }

        protected override void ParseLine(string sLine, BkECFonbLine line)
        {
            base.ParseLine(sLine, line);
            if (line.ParentGroup.Type == BkECFonbGroupType.Body && !line.IsSubLine)
            {
                // Blank leading fields become "-" so the first line of each merged cell is never
                // empty.
                if (string.IsNullOrEmpty(line.Champ3.Trim())) line.Champ3 = "-";
                if (string.IsNullOrEmpty(line.Champ7.Trim())) line.Champ7 = "-";
                if (string.IsNullOrEmpty(line.Champ11.Trim())) line.Champ11 = "-";

                // Champ3 gets fields 4, 5 and 6, joined by spaces, on a second line. Champ7 gets 8
                // to 10 the same way, and Champ11 gets 12.
                line.Champ3 = line.Champ3 + "\n" + line.Champ4 + " " + line.Champ5 + " " + line.Champ6;
                line.Champ7 = line.Champ7 + "\n" + line.Champ8 + " " + line.Champ9 + " " + line.Champ10;
                line.Champ11 = line.Champ11 + "\n" + line.Champ12;

                // When "1", Champ14 is rebuilt from 5/5/11 groups at 184, 189 and 194 and appended
                // to Champ13. Otherwise it becomes 31 characters from 183 and is appended to
                // Champ15.
                if (line.Champ14 == "1")
                {
                    string s;
                    s = line.SourceLine.Substring(184, 5);
                    s += " ";
                    s += line.SourceLine.Substring(189, 5);
                    s += " ";
                    s += line.SourceLine.Substring(194, 11);
                    line.Champ14 = s;
                    if (string.IsNullOrEmpty(line.Champ13.Trim())) line.Champ13 = "-";
                    line.Champ13 = line.Champ13 + "\n" + line.Champ14;
                }
                else
                {
                    line.Champ14 = line.SourceLine.Substring(183, 31);
                    if (string.IsNullOrEmpty(line.Champ15.Trim())) line.Champ15 = "-";
                    line.Champ15 = line.Champ15 + "\n" + line.Champ14;
                }
            }
        }
    }
}

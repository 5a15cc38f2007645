/*
 * Formats one CFONB file type for display. It puts its own Montant14 formatter in the map, which
 * turns a fixed-width zero-padded amount into text with a comma and two decimals. After the base
 * parse, it folds groups of body fields into three multi-line cells. CreateDataTypeFunction calls
 * the base first, so this Montant14 entry is set after the base map is built and wins over any
 * earlier one. ParseLine likewise lets the base fill the fields before merging them.
 */
using System;
using System.Text;

namespace PluginViewer.CFONB
{
    public class BkECFonbFileAvisPre : BkECFonbFile
    {
        public BkECFonbFileAvisPre(BkECFonbFichierDefinition def)
            : base(def) { }
        /// <summary>
        /// Reads ten characters at PositionDepart, plus the two after them as decimals, and returns
        /// empty text when the line is shorter than PositionDepart + 10. Leading zeros in the first
        /// nine places become spaces, so the tenth character always stays. Example: source
        /// 00000012345678 gives "      1234,56". When the tenth character is a space, the tail
        /// becomes "0,00", so ten spaces give "         0,00".
        /// </summary>
        protected string _analyseMontant(BkECFonbLine line, BkECFonbChampDefinition def)
        {
            if (line.SourceLine.Length < def.PositionDepart + 10)
                return "";

            StringBuilder sb = new StringBuilder(line.SourceLine.Substring(def.PositionDepart, 10) + "   ");
            for (int i = 0; i < 9; i++)
            {
                if (sb[i] != '0')
                    break;
                sb[i] = ' ';
            }
            if (line.SourceLine[def.PositionDepart + 9] != ' ')
            {
                sb[10] = ',';
                sb[11] = line.SourceLine[def.PositionDepart + 10];
                sb[12] = line.SourceLine[def.PositionDepart + 11];
            }
            else
            {
                sb[9] = '0';
                sb[10] = ',';
                sb[11] = '0';
                sb[12] = '0';
            }

            return sb.ToString();
        }

        protected override void CreateDataTypeFunction()
        {
            base.CreateDataTypeFunction();
            _computeFunctions[BkECFonbChampType.Montant14] = _analyseMontant;
        }
        protected override void ParseLine(string sLine, BkECFonbLine line)
        {
            base.ParseLine(sLine, line);
            
            // Only main body lines are merged. An empty first part is replaced by "-" so the cell
            // still has a first line. For example, Champ3 "", Champ4 "A", Champ5 "B" and Champ6
            // "C" give "-\nA B C".
            if (line.ParentGroup.Type == BkECFonbGroupType.Body && !line.IsSubLine)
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
            }
        }


    }

}

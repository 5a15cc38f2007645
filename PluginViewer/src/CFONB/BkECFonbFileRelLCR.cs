/*
 * Extends the CFONB file parser for one record layout: it plugs its own amount formatter into
 * Montant16 fields, labels an effect-type digit, and reshapes the fields of body and header lines
 * after the base parse. ParseLine calls base.ParseLine first, so the Champ values it edits are
 * those the base has already filled.
 */
using System;
using System.Text;

namespace PluginViewer.CFONB
{
    public class BkECFonbFileRelLCR : BkECFonbFile
    {
        public BkECFonbFileRelLCR(BkECFonbFichierDefinition def)
            : base(def)
        {
        }

        /// <summary>
        /// Copies 10 characters from PositionDepart into a 13-character buffer, blanks leading
        /// zeros, then adds a comma and two decimals. Example: "0000012345" followed by "67" gives
        /// "     12345,67".
        /// </summary>
        protected string _analyseMontant(BkECFonbLine line, BkECFonbChampDefinition def)
        {
            if (line.SourceLine.Length < def.PositionDepart + 10)
                return "";
            StringBuilder res = new StringBuilder(line.SourceLine.Substring(def.PositionDepart, 10) + "   ");
            int i = 0;
            // Suppression de tous les 0 en entete
            for (i = 0; i < 9; i++)
            {
                // The loop stops before index 9, so the tenth character is never blanked and an
                // all-zero field still shows its last digit.
                if (res[i] != '0')
                    break;
                res[i] = ' ';
            }
            //applique double zero aprés la virgule
            
                   
            if (line.SourceLine[def.PositionDepart + 9] != ' ')
            {
                // When the tenth character is present, the two characters just after the
                // 10-character field become the decimals.
                res[10] = ','; 
                res[11] = line.SourceLine[def.PositionDepart + 10];
                res[12] = line.SourceLine[def.PositionDepart + 11];
                
            }
            else
            {
                // A blank tenth character is shown as 0,00.
                res[9] = '0';
                res[10] = ',';
                res[11] = '0';
                res[12] = '0';
            }
            return res.ToString();
        }

        /// <summary>
        /// Evaluation des champs spécifiques à ce type de fichier
        /// </summary>
        /// <param name="line"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        protected override string ComputeCustomData(BkECFonbLine line, BkECFonbChampDefinition def)
        {
            if (def.Nom == "TypeEffet")
            {
                // Only the digit 1 yields the label; any other character returns an empty string.
                int b = line.SourceLine[def.PositionDepart] - '0';
                if (b==1  )  
                    return "accepté";
                else return "";

            }
            

            return base.ComputeCustomData(line, def);
        }

        protected override void CreateDataTypeFunction()
        {
            base.CreateDataTypeFunction();
            // Montant16 fields use _analyseMontant instead of the base handler.
            _computeFunctions[BkECFonbChampType.Montant16] = _analyseMontant;
        }
        

        protected override void ParseLine(string sLine, BkECFonbLine line)
        {
            base.ParseLine(sLine, line);

            if (line.ParentGroup.Type == BkECFonbGroupType.Body)
            {
                if (!line.IsSubLine)
                {
                    // Blank fields become "-" so each stacked pair keeps a visible first row.
                    if (string.IsNullOrEmpty(line.Champ2.Trim()))
                        line.Champ2 = "-";

                    if (string.IsNullOrEmpty(line.Champ6.Trim()))
                        line.Champ6 = "-";

                    if (string.IsNullOrEmpty(line.Champ8.Trim()))
                        line.Champ8 = "-";

                    if (string.IsNullOrEmpty(line.Champ10.Trim()))
                        line.Champ10 = "-";

                     if (string.IsNullOrEmpty(line.Champ13.Trim()))
                        line.Champ13 = "-";


                     // Rebuilt from three slices of 5, 5 and 11 characters starting at position
                     // 21, joined by spaces; it must be set before Champ6 appends it.
                     line.Champ7 = line.SourceLine.Substring(21, 5) + " " + line.SourceLine.Substring(26, 5) + " " + line.SourceLine.Substring(31, 11);

                     // Each pair is stacked with a newline, e.g. "-" and "ABC" give "-\nABC".
                     line.Champ2 +="\n";
                     line.Champ2 += line.Champ4;
                     line.Champ6 += "\n";
                     line.Champ6 += line.Champ7;
                     line.Champ8 += "\n";
                     line.Champ8 += line.Champ9;
                     line.Champ10 += "\n";
                     line.Champ10 += line.Champ11;
                     line.Champ13 += "\n";
                     line.Champ13 += line.Champ14;

                     
                }
                else
                {
                    // Sub lines and header lines use the same 5/5/11 slices, starting at position
                    // 77.
                    line.Champ6 = line.SourceLine.Substring(77, 5) + " " + line.SourceLine.Substring(82, 5) + " " + line.SourceLine.Substring(87, 11);
                }
            }
            else if (line.ParentGroup.Type == BkECFonbGroupType.Header)
            {

                line.Champ5 = line.SourceLine.Substring(77, 5) + " " + line.SourceLine.Substring(82, 5) + " " + line.SourceLine.Substring(87, 11);
            }

        }

    }
}

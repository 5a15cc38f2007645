/*
 * Formats a CFONB file type whose movement records can be followed by extra records with
 * identifier 07 or 16. These are parsed and then folded into the preceding body line instead of
 * staying as lines of their own. The class also registers its own Montant14 formatter and turns
 * the one-digit "Acp" field into a text label. In GetData it joins body fields 1, 3, 6 and 9 with
 * the field after each one. CreateDataTypeFunction runs the base first so that this Montant14
 * entry takes effect.
 */
using System;
using System.Text;

namespace PluginViewer.CFONB
{
    public class BkECFonbFileRemiseLCR : BkECFonbFile
    {
        public BkECFonbFileRemiseLCR(BkECFonbFichierDefinition def)
            : base(def) { }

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

        protected override string ComputeCustomData(BkECFonbLine line, BkECFonbChampDefinition def)
        {
            // The "Acp" field is one character. The digits 0, 1 and 2 map to the three labels; any
            // other digit, or a non-digit, gives empty text. Other field names go to the base.
            if (def.Nom == "Acp")
            {

                int v = 0;
                if (int.TryParse(line.SourceLine.Substring(def.PositionDepart, 1), out v))
                {
                    if (v == 0)
                        return "Non acceptée";
                    if (v == 1)
                        return "Acceptée";
                    if (v == 2)
                        return "Billet à ordre";
                }

                return "";
            }
            return base.ComputeCustomData(line, def);
        }

        protected override void CreateDataTypeFunction()
        {
            base.CreateDataTypeFunction();
            _computeFunctions[BkECFonbChampType.Montant14] = _analyseMontant;
        }
        /// <summary>
        /// Movement records go into the body of the current block, and a block is created first
        /// when none exists yet. Other record types go to the base.
        /// </summary>
        protected override void AddLine(BkECFonbLigneDefinition defLine, string sLine)
        {
            if (defLine.TypeLigne == BkECFonbLigneType.mouvement)
            {
                if (_currentBlock == null)
                    _currentBlock = AddBlock();

                BkECFonbLine line = _currentBlock.Body.AddLine(defLine);
                ParseLine(sLine, line);
                // Count is checked after the new line was added, so a count above one means a
                // previous body line exists. A 07 or 16 record that is the first body line
                // therefore stays as a normal line. A 07 record is removed, its Champ1 goes into
                // the previous line's Champ3, and that line's Champ5 is set to "Endossé".
                if (line.Definition.Identifiant == "07" && _currentBlock.Body.Count > 1)
                {
                    //recup montant endossement
                    _currentBlock.Body.RemoveLine(line);
                    BkECFonbLine line1 = _currentBlock.Body[_currentBlock.Body.Count - 1];
                    line1.Champ5 = "Endossé";
                    line1.Champ3 = line.Champ1;
                }
                else
                    if (line.Definition.Identifiant == "16" && _currentBlock.Body.Count > 1)
                    {
                        //recup referenece de l'impaye 
                        _currentBlock.Body.RemoveLine(line);
                        // A 16 record is removed and its Champ1 is added as a new line under the
                        // previous line's Champ9. An empty Champ9 is first replaced by "-", so ""
                        // and "X" give "-\nX".
                        BkECFonbLine line1 = _currentBlock.Body[_currentBlock.Body.Count - 1];
                        if (string.IsNullOrEmpty(line1.Champ9.Trim()))
                            line1.Champ9 = "-";
                        line1.Champ9 += "\n" + line.Champ1;
                    }
            }
            else
                base.AddLine(defLine, sLine);
        }

        /// <summary>
        /// For body lines, field 1, 3, 6 or 9 is joined with the next field as first and second
        /// line. The result is written back into the requested field and then returned. A "-" keeps
        /// an empty first part visible, but when the joined text trims to "-", because both parts
        /// are blank, the field becomes empty. Other fields and other groups return the raw field
        /// unchanged.
        /// </summary>
        public override string GetData(BkECFonbLine line, int nField)
        {
            if (line.ParentGroup.Type == BkECFonbGroupType.Body)
            {
                if (nField == 1)
                {
                    if (string.IsNullOrEmpty(line.GetRawField(1).Trim()))
                        line.SetRawField(1, "-");
                    line.SetRawField(1, line.GetRawField(1) + '\n' + line.GetRawField(2));
                    if (line.GetRawField(1).Trim() == "-")
                        line.SetRawField(1, "");
                }
                else
                    if (nField == 3)
                    {
                        if (string.IsNullOrEmpty(line.GetRawField(3).Trim()))
                            line.SetRawField(3, "-");
                        line.SetRawField(3, line.GetRawField(3) + '\n' + line.GetRawField(4));
                        if (line.GetRawField(3).Trim() == "-")
                            line.SetRawField(3, "");
                    }
                    else
                        if (nField == 6)
                        {
                            if (string.IsNullOrEmpty(line.GetRawField(6).Trim()))
                                line.SetRawField(6, "-");
                            line.SetRawField(6, line.GetRawField(6) + '\n' + line.GetRawField(7));
                            if (line.GetRawField(6).Trim() == "-")
                                line.SetRawField(6, "");
                        }
                        else
                            if (nField == 9)
                            {
                                if (string.IsNullOrEmpty(line.GetRawField(9).Trim()))
                                    line.SetRawField(9, "-");
                                line.SetRawField(9, line.GetRawField(9) + '\n' + line.GetRawField(10));
                                if (line.GetRawField(9).Trim() == "-")
                                    line.SetRawField(9, "");
                            }
            }
            return line.GetRawField(nField);
        }

        protected override void ParseLine(string sLine, BkECFonbLine line)
        {
            base.ParseLine(sLine, line);
        }
    }
}

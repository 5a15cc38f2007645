/*
 * Models one parsed line as a node in a tree: a top-level line belongs to a group, and AddLine
 * hangs sublines off it that share that group and record their index. Field values live in a
 * 30-slot list that SetRawField creates on first use. The Champ properties write those slots
 * directly but read through the owning file's GetData, reached via the group, block and file
 * chain. Id packs the group, the position in the group and the subline offset into one integer.
 */
using System;
using System.Collections.Generic;

namespace PluginViewer.CFONB
{
    public class BkECFonbLine
    {
        // Ligne retournée par la banque
        private string _sLine;

        // Si une erreur est détectée
        private bool _isError;

        // Sous lignes
        private List<BkECFonbLine> _subLines;

        // Groupe parent
        private BkECFonbGroup _parentGroup;

        // Ligne parente
        private BkECFonbLine _parentLine;

        // Les champs de la ligne servant à l'affichage
        private List<string> _fields;
        
        // Position dans la ligne parente
        int _posInParentLine;

        // Classe à utiliser en HTML
        string _lineClass;

        // Un titre à afficher
        string _lineTitle;

        // Définition de la ligne
        private BkECFonbLigneDefinition _definition;

        // Ligne de début de groupe
        public BkECFonbLine(BkECFonbLigneDefinition def, BkECFonbGroup group)
        {
            // A top-level line has no parent line and -1 as its subline index; its field list
            // stays empty until SetRawField fills it.
            _definition = def;
            _parentGroup = group;
            _parentLine = null;
            _posInParentLine = -1;
            _isError = false;
            _subLines = new List<BkECFonbLine>();
            _fields = new List<string>();
        }

        // Sous ligne
        public BkECFonbLine(BkECFonbLigneDefinition def, BkECFonbLine line, int index)
        {
            _definition = def;
            // A subline takes its parent's group, so GetField resolves through the same group,
            // block and file.
            _parentGroup = line.ParentGroup;
            _parentLine = line;
            _posInParentLine = index;
            _isError = false;
            _subLines = new List<BkECFonbLine>();
            _fields = new List<string>();
        }

        /// <summary>
        /// Top-level lines encode group and position. Example: group 2, position 3 gives
        /// (2&lt;&lt;28)+(3&lt;&lt;10) = 536873984. A subline adds its index plus one to its parent's Id.
        /// </summary>
        public int Id
        {
            get
            {
                // The group Id sits from bit 28 up, the position in bits 10 to 27, and the subline
                // offset in the low 10 bits. The offset is index plus one, so a first subline's Id
                // differs from its parent's.
                if (_parentLine != null)
                    return _parentLine.Id + _posInParentLine + 1;
                return (_parentGroup.Id << 28) + (PositionInParentGroup << 10);
            }
        }

        public string LineClass
        {
            get { return _lineClass; }
            set { _lineClass = value; }
        }

        public string LineTitle 
        {
            get { return _lineTitle; }
            set { _lineTitle = value; }
        }

        public BkECFonbGroup ParentGroup { get { return _parentGroup; } }
        public BkECFonbLine ParentLine { get { return _parentLine; } }
        public BkECFonbLigneDefinition Definition { get { return _definition; } }
        /// <summary>
        /// Returns a read-only wrapper over the live list, so callers see later additions but must
        /// go through AddLine to add.
        /// </summary>
        public IList<BkECFonbLine> SubLines { get { return _subLines.AsReadOnly(); } }

        public string SourceLine
        {
            get { return _sLine; }
            set { _sLine = value; }
        }
        /// <summary>
        /// Searched in the group on each read, not stored.
        /// </summary>
        public int PositionInParentGroup { get { return _parentGroup.IndexOf(this); } }
        public int PositionInParentLine { get { return _posInParentLine; } }
        public bool HasSubLines { get { return _subLines.Count > 0; } }
        public bool IsSubLine { get { return _parentLine != null; } }
        public bool IsError { get { return _isError; } }
        
        // Champs "bruts" d'une ligne
        public string Champ1 { get { return GetField(0); } set { _fields[0] = value; } }
        /// <summary>
        /// Getters go through GetField and the file's GetData. Setters write the raw slot, so they
        /// need the 30 slots SetRawField creates, or List indexing throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string Champ2 { get { return GetField(1); } set { _fields[1] = value; } }
        public string Champ3 { get { return GetField(2); } set { _fields[2] = value; } }
        public string Champ4 { get { return GetField(3); } set { _fields[3] = value; } }
        public string Champ5 { get { return GetField(4); } set { _fields[4] = value; } }
        public string Champ6 { get { return GetField(5); } set { _fields[5] = value; } }
        public string Champ7 { get { return GetField(6); } set { _fields[6] = value; } }
        public string Champ8 { get { return GetField(7); } set { _fields[7] = value; } }
        public string Champ9 { get { return GetField(8); } set { _fields[8] = value; } }
        public string Champ10 { get { return GetField(9); } set { _fields[9] = value; } }
        public string Champ11 { get { return GetField(10); } set { _fields[10] = value; } }
        public string Champ12 { get { return GetField(11); } set { _fields[11] = value; } }
        public string Champ13 { get { return GetField(12); } set { _fields[12] = value; } }
        public string Champ14 { get { return GetField(13); } set { _fields[13] = value; } }
        public string Champ15 { get { return GetField(14); } set { _fields[14] = value; } }
        public string Champ16 { get { return GetField(15); } set { _fields[15] = value; } }
        public string Champ17 { get { return GetField(16); } set { _fields[16] = value; } }
        public string Champ18 { get { return GetField(17); } set { _fields[17] = value; } }
        public string Champ19 { get { return GetField(18); } set { _fields[18] = value; } }
        public string Champ20 { get { return GetField(19); } set { _fields[19] = value; } }
        public string Champ21 { get { return GetField(20); } set { _fields[20] = value; } }
        public string Champ22 { get { return GetField(21); } set { _fields[21] = value; } }
        public string Champ23 { get { return GetField(22); } set { _fields[22] = value; } }
        public string Champ24 { get { return GetField(23); } set { _fields[23] = value; } }
        public string Champ25 { get { return GetField(24); } set { _fields[24] = value; } }
        public string Champ26 { get { return GetField(25); } set { _fields[25] = value; } }
        public string Champ27 { get { return GetField(26); } set { _fields[26] = value; } }
        public string Champ28 { get { return GetField(27); } set { _fields[27] = value; } }
        public string Champ29 { get { return GetField(28); } set { _fields[28] = value; } }
        public string Champ30 { get { return GetField(29); } set { _fields[29] = value; } }

        /// <summary>
        /// Returns the stored value without passing through the file's GetData.
        /// </summary>
        public string GetRawField(int n)
        {
            return _fields[n];
        }

        public void SetRawField(int n, string value)
        {
            // Creates all 30 empty slots only while the list is empty, so later calls never resize
            // it and n must be 0 to 29.
            if (_fields.Count == 0)
            {
                for (int i = 0; i < 30; ++i) _fields.Add(string.Empty);
            }
            _fields[n] = value;
        }

        public string GetField(int n)
        {
            // Needs the group to have a block and the block a file; the file decides the value
            // shown for field n.
            return _parentGroup.ParentBlock.ParentFile.GetData(this, n);
        }

        /// <summary>
        /// Returns the new subline so the caller can fill its fields, while this line keeps it in
        /// _subLines.
        /// </summary>
        public BkECFonbLine AddLine(BkECFonbLigneDefinition def)
        {
            // The new line's index is its position in _subLines. That position plus one is its Id
            // offset from the parent.
            BkECFonbLine line = new BkECFonbLine(def, this, _subLines.Count);
            _subLines.Add(line);
            return line;
        }
    }
}

/*
 * Holds the ordered lines of one group inside a block and is the place that creates them, so each
 * line is bound to this group as its parent. Lines are only appended at the end, and they can be
 * removed. Enumeration walks the underlying list, so adding or removing lines while enumerating
 * throws.
 */
using System;
using System.Collections.Generic;

namespace PluginViewer.CFONB
{
    public class BkECFonbGroup : IEnumerable<BkECFonbLine>
    {
        private List<BkECFonbLine> _lines;
        private BkECFonbGroupType _type;
        private BkECFonbBlock _parentBlock;
        private string _groupName;

        public BkECFonbGroup(BkECFonbBlock block, BkECFonbGroupType type)
        {
            _parentBlock = block;
            _type = type;
            _lines = new List<BkECFonbLine>();
        }

        /// <summary>
        /// Recomputed on every read as this group's position in its parent block.
        /// </summary>
        public int Id { get { return _parentBlock.IndexOf(this); } }
        public string GroupName { get { return _groupName; } set { _groupName = value; } }
        public BkECFonbBlock ParentBlock { get { return _parentBlock; } }
        public BkECFonbGroupType Type { get { return _type; } }
        public string TypeName { get { return _type.ToString(); } }
        public BkECFonbLine this[int i] { get { return _lines[i]; } }
        public int Count { get { return _lines.Count; } }

        public int IndexOf(BkECFonbLine line)
        {
            return _lines.IndexOf(line);
        }
        /// <summary>
        /// Creates the line with this group as parent and appends it. Callers then fill its fields,
        /// as the CFONB parsers do through ParseLine.
        /// </summary>
        public BkECFonbLine AddLine(BkECFonbLigneDefinition def)
        {
            BkECFonbLine line = new BkECFonbLine(def,this);
            _lines.Add(line);
            return line;
        }
        /// <summary>
        /// Returns false when the line is not in this group.
        /// </summary>
        public bool RemoveLine(BkECFonbLine line)
        {
            return _lines.Remove(line);
        }
        #region IEnumerable<BkECFonbLine> Members

        public IEnumerator<BkECFonbLine> GetEnumerator()
        {
            return _lines.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _lines.GetEnumerator();
        }

        #endregion
    }

}

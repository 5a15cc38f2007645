using System.Collections.Generic;

namespace PluginViewer.SWIFT
{
	/// <summary>Group of a SWIFT block a line belongs to.</summary>
	public enum BkESwiftGroupType
	{
		Header,
		Body,
		Footer
	}

	/// <summary>
	/// Ordered lines of one group of a SWIFT block; line order is file order.
	/// </summary>
	public class BkESwiftGroup
	{
		private List<BkESwiftLine> _lines = new List<BkESwiftLine>();
		private BkESwiftGroupType _type;
		private BkESwiftBlock _parentBlock;

		public BkESwiftGroup(BkESwiftBlock block, BkESwiftGroupType type)
		{
			_parentBlock = block;
			_type = type;
		}

		public int Id { get { return _parentBlock.IndexOf(this); } }
		public BkESwiftBlock ParentBlock { get { return _parentBlock; } }
		public BkESwiftGroupType Type { get { return _type; } }
		public BkESwiftLine this[int i] { get { return _lines[i]; } }
		public int Count { get { return _lines.Count; } }

		public int IndexOf(BkESwiftLine line)
		{
			return _lines.IndexOf(line);
		}

		/// <summary>Adds an empty line at the end of the group.</summary>
		public BkESwiftLine AddLine()
		{
			BkESwiftLine line = new BkESwiftLine(this, null);
			_lines.Add(line);
			return line;
		}
	}
}

using System.Collections.Generic;

namespace PluginViewer.SWIFT
{
	/// <summary>
	/// One line of a SWIFT report: up to 10 text fields, read through the owning file's GetData.
	/// A line belongs to a group, or to a parent line as a sub-line.
	/// </summary>
	public class BkESwiftLine
	{
		private BkESwiftGroup _parentGroup;
		private BkESwiftLine _parentLine;
		private List<BkESwiftLine> _subLines = new List<BkESwiftLine>();
		private List<string> _fields = new List<string>();

		public BkESwiftLine(BkESwiftGroup group, BkESwiftLine parentLine)
		{
			_parentGroup = group;
			_parentLine = parentLine;
			for (int i = 0; i < 10; ++i) _fields.Add(string.Empty);
		}

		public int BlockId { get { return _parentGroup.ParentBlock.Id; } }
		public string TypeName { get { return _parentGroup.Type.ToString(); } }
		public bool IsSubLine { get { return _parentLine != null; } }
		public IList<BkESwiftLine> SubLines { get { return _subLines.AsReadOnly(); } }

		public string Champ1 { get { return GetField(0); } }
		public string Champ2 { get { return GetField(1); } }
		public string Champ3 { get { return GetField(2); } }
		public string Champ4 { get { return GetField(3); } }
		public string Champ5 { get { return GetField(4); } }
		public string Champ6 { get { return GetField(5); } }
		public string Champ7 { get { return GetField(6); } }
		public string Champ8 { get { return GetField(7); } }
		public string Champ9 { get { return GetField(8); } }
		public string Champ10 { get { return GetField(9); } }

		public string GetRawField(int n)
		{
			return _fields[n];
		}

		public void SetRawField(int n, string value)
		{
			_fields[n] = value;
		}

		public string GetField(int n)
		{
			return _parentGroup.ParentBlock.ParentFile.GetData(this, n);
		}

		/// <summary>Adds an empty sub-line to this line.</summary>
		public BkESwiftLine AddLine()
		{
			BkESwiftLine line = new BkESwiftLine(_parentGroup, this);
			_subLines.Add(line);
			return line;
		}
	}
}

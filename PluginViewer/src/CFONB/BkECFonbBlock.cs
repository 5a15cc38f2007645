using System.Collections.Generic;

namespace PluginViewer.CFONB
{
	/// <summary>
	/// One block of a bank file: its header, body and footer lines.
	/// </summary>
	public class BkECFonbBlock
	{
		private BkECFonbFile _parentFile;
		private BkECFonbGroup _groupHeader;
		private BkECFonbGroup _groupBody;
		private BkECFonbGroup _groupFooter;

		public BkECFonbBlock(BkECFonbFile file)
		{
			_parentFile = file;
			_groupHeader = new BkECFonbGroup(this, BkECFonbGroupType.Header);
			_groupBody = new BkECFonbGroup(this, BkECFonbGroupType.Body);
			_groupFooter = new BkECFonbGroup(this, BkECFonbGroupType.Footer);
		}

		public BkECFonbFile ParentFile { get { return _parentFile; } }
		public BkECFonbGroup Header { get { return _groupHeader; } }
		public BkECFonbGroup Body { get { return _groupBody; } }
		public BkECFonbGroup Footer { get { return _groupFooter; } }

		/// <summary>1, 2 or 3 for header, body, footer; -1 for a group of another block.</summary>
		public int IndexOf(BkECFonbGroup group)
		{
			if (group == _groupHeader) return 1;
			if (group == _groupBody) return 2;
			if (group == _groupFooter) return 3;
			return -1;
		}

		/// <summary>Appends header, body and footer lines, each followed by its sub-lines.</summary>
		public void GetLines(List<BkECFonbLine> lines)
		{
			foreach (BkECFonbGroup group in new BkECFonbGroup[] { _groupHeader, _groupBody, _groupFooter })
				foreach (BkECFonbLine line in group)
				{
					lines.Add(line);
					lines.AddRange(line.SubLines);
				}
		}
	}
}

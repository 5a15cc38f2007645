using System.Xml;
using Valdera.Kernel.Xml;

namespace Valdaza.Kernel.Tools.Error
{
	/// <summary>
	/// Where a page element was read: file, element name, line and column (-1 when unknown).
	/// </summary>
	public class ValdazaFilePosition
	{
		private string _source;
		private string _sourcestring;
		private int _lineNumber = -1;
		private int _charNumber = -1;

		/// <summary>
		/// Takes the position that VallaraXml.FillLineNumberCache recorded for the node.
		/// </summary>
		public void InitFromNode(XmlNode node)
		{
			_source = node.OwnerDocument != null ? node.OwnerDocument.BaseURI : node.BaseURI;
			_sourcestring = node.Name;
			_lineNumber = VallaraXml.GetLineNumber(node);
			_charNumber = VallaraXml.GetCharNumber(node);
		}

		public string Source { get { return _source; } }
		public string Sourcestring { get { return _sourcestring; } }
		public int LineNumber { get { return _lineNumber; } }
		public int CharNumber { get { return _charNumber; } }
	}
}

/*
 * Provides static XML helpers for parsing with wrapped errors, setting the declaration, indenting
 * raw markup and finding child elements. FillLineNumberCache re-reads the file a document came
 * from, walks the nodes in document order and matches each start tag against successive lines. The
 * resulting line and column for each node go into a shared static table keyed by the document's
 * hash code. GetLineNumber and GetCharNumber look positions up there and return -1 when the
 * document or node was never cached. Wrapper lets any object serializable by XmlSerializer stand
 * where an XmlNode is written.
 */
namespace Valdera.Kernel.Xml
{
	using System;
	using System.Collections;
	using System.Text;
	using System.IO;
	using System.Xml;
	using System.Xml.Serialization;

	using Valdera.Kernel.Core;
	using Valdera.Kernel.Collections;
	

	/// <summary>
	/// The Valdera XML helper
	/// </summary>
	public static class VallaraXml
	{
		#region Private

		/// <summary>
		/// The outer table maps a document hash code to an inner table, which maps a node hash code
		/// to int[]{line, char}; each level is locked through its SyncRoot.
		/// </summary>
		static VallaraHashtable _nodePosInfoCol = new VallaraHashtable();

		#endregion
		#region utilitaire
		/// <summary>
		/// parse XML string and return a xmlDocument
		/// </summary>
		/// <param name="xml"></param>
		/// <returns></returns>
		public static XmlDocument ParseXml(string xml)
		{
			XmlDocument doc = new XmlDocument();
			try 
			{
				doc.LoadXml(xml);
			}
			catch (Exception e) 
			{
				// Any load failure is rethrown wrapped in VallaraException, with the original
				// kept as the inner exception.
				throw new VallaraException(e, "error durring VallaraXml parsing");
			}

			return doc;
		}
		
		public static int GetLineNumber(System.Xml.XmlNode node)
		{

			VallaraHashtable nodePosInfo;
			
			lock(_nodePosInfoCol.SyncRoot)
			{
				// The lookup goes through OwnerDocument, so only nodes of a document passed to
				// FillLineNumberCache can be found.
				nodePosInfo = (VallaraHashtable)_nodePosInfoCol[node.OwnerDocument.GetHashCode()];
			}

			if(nodePosInfo == null)
				return -1;


			lock(nodePosInfo.SyncRoot)
			{
				int[] pos = (int[])nodePosInfo[node.GetHashCode()];
				if(pos == null)
					return -1;
				// Lines are counted from 1, because the counter is incremented before each match
				// is stored.
				return pos[0];
			}
		}		

		public static int GetCharNumber(System.Xml.XmlNode node)
		{

			VallaraHashtable nodePosInfo;
			
			lock(_nodePosInfoCol.SyncRoot)
			{
				nodePosInfo = (VallaraHashtable)_nodePosInfoCol[node.OwnerDocument.GetHashCode()];
			}

			if(nodePosInfo == null)
				return -1;


			lock(nodePosInfo.SyncRoot)
			{
				int[] pos = (int[])nodePosInfo[node.GetHashCode()];
				if(pos == null)
					return -1;
				// This is the 0-based index of the first '<' in the raw line, taken before tabs
				// are removed.
				return pos[1];
			}
		}		

		public static void SetHeader(XmlDocument doc, string version, string encoding)
		{
			// The declaration is created and placed first in the document, replacing any existing one.
			XmlDeclaration decl = doc.CreateXmlDeclaration( version, encoding, null);
			if (doc.FirstChild is XmlDeclaration)
				doc.ReplaceChild(decl, doc.FirstChild);
			else
				doc.InsertBefore(decl, doc.FirstChild);
		}
		#endregion

		#region XML indentation
		private static void _begLine(StringBuilder sbuf, int n)
		{
			sbuf.Append("\r\n");
			for (int i=0; i<n; i++)
				sbuf.Append("  ");
		}

		public static string Beautify(string src)
		{
			StringBuilder sbuf = new StringBuilder();
			int beg = 0 , end = 0;
			int level =0;

			// Each tag and each text run starts a new line indented two spaces per level;
			// "<a><b/>x</a>" gives "\r\n<a>\r\n  <b/>\r\n  x\r\n</a>".
			while ((beg=src.IndexOf('<', end)) >= 0) 
			{
				if (beg > end) 
				{
					_begLine(sbuf, level);
					sbuf.Append(src.Substring(end, beg - end));
				}
				end = src.IndexOf('>', beg);
				if (end < 0)
					throw VallaraCore.InternalError("missing '>'");
				if (src[beg+1]=='/') 
				{
					level--;
					_begLine(sbuf, level);
					sbuf.Append(src.Substring(beg, end+1-beg));
				}
				else 
				{
					_begLine(sbuf, level);
					sbuf.Append(src.Substring(beg, end+1-beg));
					// Self-closing tags, processing instructions and "<!" constructs do not open a
					// level.
					if (src[end-1] != '/' && src[beg+1] != '?' && src[beg+1] != '!')
						level ++;
				}
				end++;
			}
			if (end < src.Length)
				sbuf.Append(src.Substring(end));

			return sbuf.ToString();
		}
				
		public static IList SelectChildrenElements(XmlElement parent, string tagName)
		{
			VallaraArrayList elements = new VallaraArrayList();

			// Only direct children are examined, compared by their qualified Name.
			for (XmlNode node = parent.FirstChild;
				node != null; 
				node = node.NextSibling)
			{
				if (node.NodeType == XmlNodeType.Element && node.Name.Equals(tagName))
				{
					elements.Add(node);
				}
			}

			return elements;
		}

		public static XmlElement SelectChildElement(XmlElement parent, string tagName)
		{
			for (XmlNode node = parent.FirstChild;
				node != null; 
				node = node.NextSibling)
			{
				if (node.NodeType == XmlNodeType.Element && node.Name.Equals(tagName))
				{
					return (XmlElement)node;
				}
			}
			return null;
		}
		#endregion

		#region Public
		public static string FormatXmlDocument(XmlDocument doc, int indent)
		{
			StringBuilder sb = new StringBuilder();
			using (XmlTextWriter writer = new XmlTextWriter(new StringWriter(sb)))
			{
				writer.Formatting = Formatting.Indented;
				writer.Indentation = indent;
				doc.Save(writer);
			}
			return sb.ToString();

		}
		#endregion

		#region Utility
		private static void _fillLineNumberCache(XmlDocument doc, XmlNode node, StreamReader stream, ref int lineNumber, VallaraHashtable nodePosInfo)
		{
			// Comments and text nodes are skipped without consuming any source lines.
			if(node is XmlComment)
				return;

			if(node is XmlText)
				return;

			string n = node.OuterXml;
			int p;

			// The search key is the start tag cut at its first space, or just past '>'; OuterXml
			// "<item id=\"3\">..." gives "<item".
			p = n.IndexOf(">") + 1;
			int s = n.IndexOf(" ");
			if(s < p && s != -1)
			{
				p = s;
			}
			if(p >= 0)
			{
				n = VallaraString.SubString(n, 0, p);
			}

			int charNumber = 0;

			bool foundNode = false;
			string current = "";
			// The reader is shared across the recursion and only moves forward, so each node is
			// searched for after the previous match; if a node is never found, the rest of the
			// file is consumed and later nodes are not found either.
			while(foundNode == false && (current = stream.ReadLine()) != null)
			{
				lineNumber++;
				charNumber = current.IndexOf("<");
				current = current.Replace("\t", "");
				current = current.Trim();
				// The source line is trimmed and cut the same way, so "\t<item id=\"3\">" also
				// becomes "<item" and matches.
				p = current.IndexOf(">");
				s = current.IndexOf(" ");
				
				if(s < p && p != -1)
				{
					p = s;
				}

				if(p >= 0)
					current = VallaraString.SubString(current,0, p);
					
				if(current.Length > 0)
				{
					if(current.IndexOf(n) >= 0)
					{
						foundNode = true;
						break;
					}
				}
			}

			if(foundNode)
			{
				lock(nodePosInfo.SyncRoot)
				{
					nodePosInfo[node.GetHashCode()] = new int[] {lineNumber, charNumber};
				}
			}
			// Only elements recurse; attributes are not in ChildNodes and get no position.
			XmlElement nodeElm = node as XmlElement;
			if(nodeElm == null)
				return;
			
			foreach(XmlNode n1 in nodeElm.ChildNodes)
				_fillLineNumberCache(doc, n1, stream, ref lineNumber, nodePosInfo);
		}

		public static void FillLineNumberCache(XmlDocument doc, string filePath)
		{
			using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
			{
				using (StreamReader reader = new StreamReader(stream))
				{
					VallaraHashtable nodePosInfo = new VallaraHashtable();
					int lineNumber = 0;
					_fillLineNumberCache(doc, doc.DocumentElement, reader, ref lineNumber, nodePosInfo);
					lock(_nodePosInfoCol.SyncRoot)
					{
						// Any earlier cache stored under the same document hash code is replaced.
						_nodePosInfoCol[doc.GetHashCode()] = nodePosInfo;
					}
				}
			}

		}

		public static XmlNode WrapAsXmlNode(object serializable)
		{
			if (serializable == null)
				return null;

			return new Wrapper(serializable);
		}

		#endregion

		#region Wrapper class
		public class Wrapper : XmlElement
		{
			private object    _serializable;

			/// <summary>
			/// The base element belongs to a fresh throwaway document, and its name is not emitted
			/// because WriteTo writes the serializer output instead.
			/// </summary>
			public Wrapper(object serializable) : base("dummy","xml", "", new XmlDocument())
			{
				_serializable = serializable;
			}

			public override void WriteTo(XmlWriter w)
			{
				// A serializer is built for the object's runtime type on each write.
				XmlSerializer serializer = new XmlSerializer(_serializable.GetType());
				serializer.Serialize(w, _serializable);
			}
		}

		#endregion
	}
}

using System;
using System.Xml;
using System.IO;
using System.Text;

namespace Valdera.Kernel.Xml
{
	using Valdera.Kernel.Core;
	using Valdera.Kernel.Collections;

	/// <summary>
	/// This class is used for generating xml code containing html code.
	/// </summary>
	public class VallaraXmlHtmlWriter : XmlTextWriter
	{
        #region Attribut

		/// <summary>
		/// Tags that must always close with a full end tag rather than "/&gt;"; shared by all
		/// instances and read-only after the first construction.
		/// </summary>
		static VallaraHashtable			_fullEndElement;

		private bool				_writeXmlHeader;

		/// <summary>
		/// Tracks open element local names so WriteEndElement can decide how to close the current
		/// element.
		/// </summary>
		private VallaraStack			_stack;

		private bool				_forceFormat;

		private bool				_forceHandleAmp;

		private bool				_inAttribWrite;

		#endregion

		

		#region constructeur
		public VallaraXmlHtmlWriter(TextWriter writer) : base(writer)
		{
			_initHash();

			_stack = new VallaraStack();
		}

		public VallaraXmlHtmlWriter(Stream stream, Encoding encoding) : base(stream, encoding)
		{
			_initHash();

			_stack = new VallaraStack();
		}

		/// <summary>
		/// Builds the table only once; later constructors return early.
		/// </summary>
		private static void _initHash()
		{
			if(_fullEndElement != null)
				return;

			_fullEndElement = new VallaraHashtable();

			_fullEndElement["table"] = "";
			_fullEndElement["td"] = "";
			_fullEndElement["tr"] = "";
			_fullEndElement["form"] = "";
			_fullEndElement["html"] = "";
			_fullEndElement["body"] = "";
			_fullEndElement["head"] = "";

			_fullEndElement.SetReadOnly();
		}
		#endregion

		/// <summary>
		/// CDATA content is written raw, without a CDATA section.
		/// </summary>
		public override void WriteCData(string cdata)
		{
			this.WriteRaw(cdata);
		}

		#region Propriétés

		public bool WriteXmlHeader
		{
			get 
			{
				return _writeXmlHeader;
			}
			set 
			{
				_writeXmlHeader = value;
			}
		}

		#endregion

		#region XmlWriter override
		public override void WriteStartDocument ()
		{
			if(_writeXmlHeader)
				base.WriteStartDocument();
		}

		public override void WriteStartDocument(bool standalone) 
		{
			if(_writeXmlHeader)
				base.WriteStartDocument(standalone);
		}

		/// <summary>
		/// Write the element start.
		/// </summary>
		/// <param name="prefix"></param>
		/// <param name="localName"></param>
		/// <param name="ns"></param>
		public override void WriteStartElement(string prefix, string localName, string ns)
		{
			base.WriteStartElement(prefix, localName, ns);
			_stack.Push(localName);
		}

		/// <summary>
		/// Return true if "localName" requires a full end tag.
		/// </summary>
		/// <param name="localName"></param>
		/// <returns></returns>
		public static bool NeedFullEnd(string localName)
		{
			// Lookup is case-sensitive, so "TABLE" is not matched.
			return _fullEndElement[localName] != null;
		}

		public override void WriteEndElement()
		{
			// Peek here; the pop happens in WriteFullEndElement or after base.WriteEndElement, so
			// each element is popped exactly once.
			string el = (string)_stack.Peek();
			if(NeedFullEnd(el))
				this.WriteFullEndElement();
			else
			{
				base.WriteEndElement();
				_stack.Pop();
			}
		}

		public string PeekElementName()
		{
			return (string)_stack.Peek();
		}

		/// <summary>
		/// Write a full end tag.
		/// </summary>
		public override void WriteFullEndElement()
		{
			base.WriteFullEndElement ();
			_stack.Pop();
		}
		#endregion

		#region public Propriétés
		/// <summary>
		/// Force Indentation even if XmlFormatting is not indented.
		/// </summary>
		public bool ForceFormat 
		{
			get
			{
				return _forceFormat;
			}
			set
			{
				_forceFormat = value;
			}
		}

		/// <summary>
		/// Force to accept "&" in raw mode.
		/// Ex: href="bienvenu.aspx?pageId=2&langId=1"
		/// </summary>
		public bool ForceHandleAmp
		{
			get
			{
				return _forceHandleAmp;
			}
			set
			{
				_forceHandleAmp = value;
			}
		}

		#endregion

		#region Attribut
		public override void WriteStartAttribute(string prefix, string localName, string ns)
		{
			_inAttribWrite = true;
			base.WriteStartAttribute (prefix, localName, ns);
		}
		
		public override void WriteEndAttribute ()
		{
			base.WriteEndAttribute ();
			_inAttribWrite = false;
		}

		public override void WriteString(string text)
		{
			// Inside attributes, '&' is kept unescaped so query strings such as
			// "a=1&b=2" stay unescaped; quotes and angle brackets are still escaped.
			if(_inAttribWrite)
			{
				if(text.IndexOf("&") >= 0)
					base.WriteRaw(text.Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;"));
				else
					base.WriteString(text);
			}
			else
			{
				// Element text with '&' is written raw only when ForceHandleAmp is set.
				if(text.IndexOf("&") >= 0 && _forceHandleAmp)
					base.WriteRaw(text);
				else
					base.WriteString (text);
			}
		}
		#endregion
	}
}

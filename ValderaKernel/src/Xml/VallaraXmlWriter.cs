namespace Valdera.Kernel.Xml
{
	using System;
	using System.Xml;
	using System.IO;
	using System.Text;

	/// <summary>
	/// The Valdera XML writer
	/// </summary>
	public class VallaraXmlWriter : XmlTextWriter
	{
		/// <summary>
		/// add XML header
		/// </summary>
		private bool		_writeXmlHeader;

		/// <summary>
		/// A compatability with old ASP
		/// </summary>
		private bool		_aspNetCompat;

		/// <summary>
		/// Prefix, local name and namespace of the pending attribute, kept so the start tag is
		/// written only when its value arrives.
		/// </summary>
		private string		_atrPrefix;

		private string		_atrLocalName;

		private string		_atrNs;

		/// <summary>
		/// True between WriteStartAttribute and the first WriteString; the attribute start is held
		/// back until then.
		/// </summary>
		private bool		_inAttribWrite;

		/// <summary>
		/// XmlWriter Method
		/// </summary>
		/// <param name="writer"></param>
		#region XmlTextWriter constructor
		public VallaraXmlWriter(TextWriter writer) : base(writer)
		{
		}

		/// <summary>
		/// XmlWriter Method
		/// </summary>
		/// <param name="filePath"></param>
		/// <param name="encoding"></param>
		public VallaraXmlWriter(string filePath, Encoding encoding) : base(filePath, encoding)
		{
		}

		/// <summary>
		/// XmlWriter Method
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="encoding"></param>
		public VallaraXmlWriter(Stream stream, Encoding encoding) : base(stream, encoding)
		{
		}
		#endregion


		#region Propriétés
		/// <summary>
		/// When false, both WriteStartDocument overloads write nothing, so no XML declaration is
		/// emitted.
		/// </summary>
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

		/// <summary>
		/// The setter stores the value passed; compatibility mode can be turned on and off.
		/// </summary>
		public bool AspNetCompat
		{
			get 
			{
				return _aspNetCompat;
			}
			set
			{
				_aspNetCompat = value;
			}
		}
		#endregion

		#region XmlWriter Override Method
		/// <summary>
		/// XmlWriter Method
		/// </summary>
		public override void WriteStartDocument ()
		{
			if(_writeXmlHeader)
				base.WriteStartDocument();
		}


		/// <summary>
		/// XmlWriter Method
		/// </summary>
		/// <param name="standalone"></param>
		public override void WriteStartDocument(bool standalone) 
		{
			if(_writeXmlHeader)
				base.WriteStartDocument(standalone);
		}


		/// <summary>
		/// XmlWriter Method
		/// </summary>
		/// <param name="text"></param>
		public override void WriteString(string text)
		{
			// In compat mode, text containing "<%" or "%>" is written raw so server tags survive,
			// and "&nbsp;" is kept unescaped.
			if(_aspNetCompat)
			{
				if(text == null)
					text = String.Empty;
				char chr = QuoteChar;
				if(text.IndexOf("\"") >= 0)
				{
					// A value holding a double quote is delimited with single quotes so it needs
					// no escaping; the old QuoteChar is put back after the attribute start is
					// written.
					QuoteChar = '\'';
				}

				if(_inAttribWrite)
				{
					// The deferred attribute start is written here, after QuoteChar is chosen,
					// because the quote character is fixed when the attribute opens.
					base.WriteStartAttribute(_atrPrefix,_atrLocalName, _atrNs);
					_inAttribWrite = false;
				}

				if(text.IndexOf("\"") >= 0)
				{
					QuoteChar = chr;
				}
				if(text.IndexOf("<%") >= 0 || text.IndexOf("%>") >= 0)
					base.WriteRaw(text);
				else
					if(text.IndexOf("&nbsp;") >= 0)
				{
					// Pieces between entities are escaped and the entity itself is written raw;
					// for example "a&nbsp;b" gives "a", raw "&nbsp;", then "b".
					string[] arr = text.Split(new string[]{"&nbsp;"}, StringSplitOptions.None);
					for(int i=0;i<arr.Length;i++)
					{
						base.WriteString(arr[i]);
						if(i < (arr.Length-1))
							base.WriteRaw("&nbsp;");
					}
				}
				else
					base.WriteString(text);
			}
			else
				base.WriteString(text);
		}

		/// <summary>
		/// XmlWriter Method
		/// </summary>
		/// <param name="prefix"></param>
		/// <param name="localName"></param>
		/// <param name="ns"></param>
		public override void WriteStartAttribute(string prefix, string localName, string ns)
		{
			// In compat mode only records the attribute; the base start is deferred to WriteString.
			// Outside compat mode the start is written to base at once.
			if(!_aspNetCompat)
			{
				base.WriteStartAttribute(prefix, localName, ns);
				return;
			}
			_atrPrefix = prefix;
			_atrLocalName = localName;
			_atrNs = ns;
			_inAttribWrite = true;
		}

		public override void WriteEndAttribute ()
		{
			base.WriteEndAttribute();
		}

		/// <summary>
		/// XmlWriter Method
		/// </summary>
		/// <param name="localName"></param>
		/// <param name="ns"></param>
		public override void WriteQualifiedName(string localName, string ns)
		{
			// Qualified names whose namespace contains "xmnls" are dropped entirely.
			if(ns.IndexOf("xmnls")< 0)
				base.WriteQualifiedName(localName, ns);
		}
		#endregion

	}
}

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
	public class VallaraXmlHtmlFullIndentWriter : VallaraXmlHtmlWriter
	{
		private int				_indentLevel;

		private int				_actIndent;

		/// <summary>
		/// Depth of open "a" elements; while it is above zero, no new lines or indents are added,
		/// so link contents stay on one line.
		/// </summary>
		private int				_hrefLevel;

		/// <summary>
		/// State_ElementStart is 0, so the check for 0 in WriteStartElement means that the previous
		/// call started an element.
		/// </summary>
		private int				_state = State_None;

		#region constructeur
		const int State_ElementStart = 0;
		const int State_EndElement = 1;
		const int State_None = 2;

		public VallaraXmlHtmlFullIndentWriter(TextWriter writer) : base(writer)
		{

		}

		public VallaraXmlHtmlFullIndentWriter(Stream stream, Encoding encoding) : base(stream, encoding)
		{

		}

		#endregion


		#region XmlWriter override
		/// <summary>
		/// Write the element start.
		/// </summary>
		/// <param name="prefix"></param>
		/// <param name="localName"></param>
		/// <param name="ns"></param>
		public override void WriteStartElement(string prefix, string localName, string ns)
		{
			// Indentation is written manually as raw text, so it applies when ForceFormat is set
			// even if Formatting is not Indented.
			if(this.Formatting == Formatting.Indented || ForceFormat)
			{
				if(_state == 0 && _hrefLevel == 0)
					WriteRaw("\n");
					
				if(localName.Equals("a"))
				{
					_hrefLevel++;
				}

				// Only pads for the part of the level not already written by the last end element;
				// _actIndent records that part.
				if(_actIndent < _indentLevel && _indentLevel > 0)
				{
					_doIndent(_indentLevel - _actIndent);
				}

				_actIndent = 0;

				_state = State_ElementStart;
				_indentLevel++;
			}
			base.WriteStartElement(prefix, localName, ns);
		}

		/// <summary>
		/// Peeks the name before closing, because the base class pops it off the stack.
		/// </summary>
		public override void WriteEndElement()
		{
			
			string el = this.PeekElementName();
			if(NeedFullEnd(el))
				this.WriteFullEndElement();
			else
			{
				base.WriteEndElement();
				if(this.Formatting == Formatting.Indented || ForceFormat)
				{
					_indentLevel--;
					if(el.Equals("a"))
						_hrefLevel--;

					if(_hrefLevel == 0)
					{
						WriteRaw("\n");
						// After a close, the next line is pre-indented one level below the new
						// depth, and _actIndent records that.
						_doIndent(_indentLevel-1);
					}
					_state = State_EndElement;
					_actIndent = _indentLevel-1;
				}	
			}
		}

		/// <summary>
		/// We need a specific handling for full end element because these kind of element cannot
		/// be written at the same indent level because of troubles caused with client side scripting.
		/// </summary>
		public override void WriteFullEndElement()
		{
			string el = this.PeekElementName();
			base.WriteFullEndElement ();
			if(this.Formatting == Formatting.Indented || ForceFormat)
			{
				_indentLevel--;
				if(el.Equals("a"))
					_hrefLevel--;

				if(_hrefLevel == 0)
				{
					WriteRaw("\n");
					_doIndent(_indentLevel-1);
				}
				_state = State_EndElement;
				_actIndent = _indentLevel-1;
			}
		}

		private void _doIndent(int indentLevel)
		{
			// Writes indentLevel times Indentation copies of IndentChar; zero or negative levels
			// write nothing.
			for(int i = 0; i < indentLevel*this.Indentation; i++)
			{
				this.WriteRaw(this.IndentChar.ToString());
			}
		}

		#endregion

	}

}

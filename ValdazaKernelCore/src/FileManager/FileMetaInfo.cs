/*
 * Holds a set of string name/value properties for a file and stores them in an XML side file. The
 * side file's path is the given name with its extension replaced by .xml. LoadFromFile reads an
 * existing side file into the table through _parse, while SetProperties and Clear change the table
 * and set the modified flag. SaveToFile and PrintToScreen both go through _createDomTree, which
 * rebuilds the DOM only when that flag is set and then clears it. An unchanged object therefore
 * writes or prints the document it last loaded or built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.IO;

using Valdaza.Kernel.Core.Globalization;

namespace Valdaza.Kernel.Core.FileManager
{
	public sealed class FileMetaInfo
	{
		/// <summary>
		/// Property names mapped to string values; the only state that Equals and GetHashCode
		/// compare.
		/// </summary>
		private VallaraHashtable _properties;
		/// <summary>
		/// The last loaded or built DOM. While it is null, nothing is saved or printed.
		/// </summary>
		private XmlDocument _doc;
		private XmlNode _root;
		private string _fileName;
		private bool _isModified;
		/// <summary>
		/// Taken from the root's version attribute on load, and left unchanged when that attribute
		/// is absent.
		/// </summary>
		private string _version = "def";

		public FileMetaInfo ()
		{			
			_properties = new VallaraHashtable ();
			_isModified = false;
		}

		public void LoadFromFile (String fileName)
		{
			// A missing file leaves the properties and the DOM untouched. Any exception, including
			// an invalid node reported by _parse, is logged and swallowed, so the table may be
			// left cleared or partly filled and the modified flag keeps its old value.
			try
			{
				_fileName = _getXmlFilePath(fileName);
				System.IO.FileInfo fileInfo = new System.IO.FileInfo(_fileName);

				if(fileInfo.Exists)
				{
					_doc = VallaraFile.LoadXmlDocument(_fileName);					
					_root = _doc.DocumentElement;
					_parse();
					
					_isModified = false;
				}
			}
			catch (Exception e)
			{
				VallaraLog.Exception(e);
			}
		}

		public void SaveToFile (String fileName)
		{
			_fileName = _getXmlFilePath(fileName);
			// With no change since the last load or build, the existing DOM is saved as it is,
			// including its original version attribute.
			_createDomTree();
			if (_doc != null)
			{				
				VallaraFile.SaveXmlDocument(_fileName, _doc);			
			}
		}

		public void PrintToScreen ()
		{	
			_createDomTree();
			if (_doc != null)
			{				 
				string s = _doc.OuterXml;
				Console.WriteLine(s);
			}
		}

		public void Clear()
		{
			_properties.Clear();
			_isModified = true;
		}

		public void SetProperties (string name, string val)
		{
			// A null value is ignored and leaves any existing entry in place; an existing name is
			// overwritten.
			if(val == null)
			{
				return;
			}

			_properties[name] = val;
			_isModified = true;
		}

		public string GetProperties (string name)
		{
			return (string)_properties[name];
		}

		#region Overrides from Object
		/// <summary>
		/// Two objects are equal when they hold the same number of properties and each name here
		/// has an equal value, or null on both sides, in the other.
		/// </summary>
		public override bool Equals (Object obj)
		{
			FileMetaInfo metaInfo = obj as FileMetaInfo;
			if (metaInfo == null)
			{
				return false;
			}

			if (metaInfo._properties.Count != _properties.Count)
			{
				return false;
			}

			IEnumerator ie = _properties.Keys.GetEnumerator ();
			while (ie.MoveNext ())
			{
				string name = (string)ie.Current;

				string value1 = (string)_properties[name];
				string value2 = (string)metaInfo._properties[name];
				
				if (value1 != null && value2 != null)
				{
					if (!value1.Equals(value2))
					{
						return false;
					}
				}
				else if (value1 != null || value2 != null)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Only the value hashes are summed, so the result ignores enumeration order, as Equals
		/// does. The int sum wraps on overflow in the default unchecked context.
		/// </summary>
		public override int GetHashCode ()
		{
			int hashCode = 0;

			IEnumerator ie = _properties.Keys.GetEnumerator ();
			while (ie.MoveNext ())
			{
				string name = (string)ie.Current;
				string value = (string)_properties[name];

				hashCode += value.GetHashCode();
			}		
			
			return hashCode;
		}
		#endregion


		/// <summary>
		/// Only a dot in the final path segment is replaced. For "dir/report.doc", pos 10 &gt; sep
		/// 3, giving "dir/report.xml". For "dir.v2/readme", pos 3 &lt; sep 6, so the name is
		/// returned unchanged, as is a name with no dot.
		/// </summary>
		private static string _getXmlFilePath(string fileName)
		{
			if(fileName == null)
			{
				return null;
			}

			int pos = fileName.LastIndexOf(".");
			int sep = Math.Max(fileName.LastIndexOf('\\'), fileName.LastIndexOf('/'));
			string str = fileName;
			if(pos > sep)
			{
				str = VallaraString.SubString(fileName, 0, pos);
				str += ".xml";
			}
			return str;
		}

		#region Parsing
		private void _parse()
		{
			XmlNamedNodeMap atts = null;
            
			// check the root
			if (!_root.Name.Equals("fileMetaInfo"))
			{
				throw new VallaraException(EngineLocalizedStringsBase.ERR_INVALID_METAINFO_ROOTNODE);
			}

			atts = _root.Attributes;
			if(atts != null)
			{
				XmlNode ver = atts.GetNamedItem("version");
				if(ver != null)
				{
					_version = ver.Value;
				}
			}
			
			// The table is cleared only after the root check, so a wrong root leaves the existing
			// properties intact.
			_properties.Clear();

			// Only direct children named fileMetaProperty are read, and a later duplicate name
			// overwrites an earlier one. A node missing name or value aborts the parse with
			// earlier entries already stored.
			for (XmlNode child = _root.FirstChild; child != null; child = child.NextSibling)
			{
				if (child.Name.Equals("fileMetaProperty"))
				{
					atts = child.Attributes;
					if(atts != null)
					{
						XmlNode xmlName = atts.GetNamedItem("name");
						XmlNode xmlValue = atts.GetNamedItem("value");

						if(xmlName == null || xmlValue == null)
						{
							throw new VallaraException(EngineLocalizedStringsBase.ERR_INVALID_METAINFO_NODE + child.Value);
						}

						_properties[xmlName.Value] = xmlValue.Value;
					}
				}
			}
		}

		#endregion

		#region Construction DOM		
		private void _createDomTree()
		{
			if(!_isModified)
			{
				return;
			}

			_doc = new XmlDocument();
			
			XmlElement nodeMetaInfo = _doc.CreateElement("fileMetaInfo");
			// A rebuilt document always carries version 1.0, whatever version was loaded.
			nodeMetaInfo.SetAttribute("version", "1.0");
			_doc.AppendChild(nodeMetaInfo);
			
			IEnumerator ie = _properties.Keys.GetEnumerator ();
			while (ie.MoveNext ())
			{
				string name = (string)ie.Current;
				string value = (string)_properties[name];

				XmlElement nodePropertie = _doc.CreateElement("fileMetaProperty");
				nodePropertie.SetAttribute("name", name);
				nodePropertie.SetAttribute("value", value);
				
				nodeMetaInfo.AppendChild(nodePropertie);
			}

			_isModified = false;
		}

		#endregion


		public static void Main (string[] args)
		{
			FileMetaInfo fminfo = new FileMetaInfo();
			fminfo.LoadFromFile("c:\\test.xml");
			fminfo.PrintToScreen();
			fminfo.SaveToFile("c:\\test2.xml");
		}

	}
}

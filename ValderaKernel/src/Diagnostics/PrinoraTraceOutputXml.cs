/*
 * Records trace sections as a nested XML tree held in memory and writes it to FilePath when Flush
 * is called. FlushData adds one element per section under the current parent, Push makes the last
 * added element the parent of later sections, and Pop returns to the previous parent.
 */
using System;
using System.Xml;

using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.IO;

namespace Valdera.Kernel.Diagnostics
{
	public class PrinoraTraceOutputXml: PrinoraTraceOutput
	{
		// PUBLIC
		public PrinoraTraceOutputXml()
		{
			_doc = new XmlDocument();
			_doc.AppendChild( _doc.CreateElement("root"));
			_topElement = _doc.DocumentElement;
		}

		public void Flush()
		{
			VallaraFile.SaveXmlDocument(_filePath,_doc);
		}


		// METHODS

		public void FlushData(int maxLevel,PrinoraTraceMonitorInfo info)
		{
            // The section name becomes the element name, so CreateElement throws an XmlException
            // if it is not a valid XML name.
            _currentElement = _doc.CreateElement(info.SectionName);
            _topElement.AppendChild(_currentElement);
            _currentElement.SetAttribute("SectionLevel", info.Level + "");
            _currentElement.SetAttribute("SectionName", info.SectionName);


			if (info.SectionArgs!=null)
			{
				for (int i=0;i<info.SectionArgs.Length;i++)
				{
					// Each argument gets its own numbered attribute: two arguments give
					// SectionArgs0 and SectionArgs1.
					_currentElement.SetAttribute("SectionArgs"+i,info.SectionArgs[i]+"");
				}
			}

			_currentElement.SetAttribute("SectionResult",info.SectionResult+"");
			_currentElement.SetAttribute("EllapseTime",VallaraDouble.Round(info.EllapseTime,2)+"");
			_currentElement.SetAttribute("CpuTime",info.CpuTime+"");
			_currentElement.SetAttribute("ThreadTime",info.ThreadTime+"");
			_currentElement.SetAttribute("Memory",info.Memory+"");
			_currentElement.SetAttribute("ThreadId",VallaraCurrentThread.ThreadId+"");
		}

		public void Push()
		{
			// Needs an earlier FlushData, otherwise the parent becomes null; match each Push with
			// one Pop.
			_topElement = _currentElement;
		}
		
		public void Pop()
		{
			_topElement = (XmlElement)_topElement.ParentNode;
		}

		// GETTER & SETTER
		public string FilePath
		{
			get{return _filePath;}
			set{_filePath = value;}
		}

		public void WriteHeader(int maxLevel)
		{

		}


		// ATTRIBUTES
		private XmlDocument _doc = null;
		private XmlElement _currentElement = null;
		private XmlElement _topElement = null;
		private string _filePath = null;
	}
}

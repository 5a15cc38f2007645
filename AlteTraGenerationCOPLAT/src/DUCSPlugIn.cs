/*
 * Exposes DUCS file handling as a shell plugin. Eclater wraps a stream in an XML reader and hands
 * it to WelviRixDUCSHelper, and the other two methods open DUCS-specific readers and writers by
 * file name.
 */
#region Using Directives

using System.IO;
using System.Xml;
using AlteTra.GenerationCOPLAT.Tools;
using Eai.Shell.Plugins;

#endregion

namespace AlteTra.GenerationCOPLAT
{
	public class DUCSPlugIn : EaiPluginsExtension, IDUCSPlugIn
	{		
		#region Constructors

		public DUCSPlugIn(EaiPluginsLoader loader) : base(loader)
		{}		

		#endregion

		#region IDUCSPlug Implementation

		public string Eclater(StreamReader reader)
		{
			XmlTextReader xmlReader = new XmlTextReader(reader);
			// A null resolver keeps the reader from loading external DTDs or entities that the
			// document refers to.
			xmlReader.XmlResolver = null;
			return WelviRix.WelviRixDUCSHelper.Eclater(xmlReader);
		}

		public StreamReader CreateReader(string fileName)
			{ return new DUCSStreamReader(fileName); }
			
		public StreamWriter CreateWriter(string fileName)
			{ return new DUCSStreamWriter(fileName); }

		#endregion
	}
}

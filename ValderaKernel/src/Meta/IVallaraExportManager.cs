/*
 * Manages export configurations: it lists them, fetches one by id, creates one from a name and
 * configuration string, and deletes one. It moves data through XML by importing a document under a
 * configuration and exporting with or without an explicit set of instances. Dictionary entries can
 * be listed, or found by type or by alias.
 */
using System.Collections;
using System.Xml;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// Summary description for IVallaraExportManager.
	/// </summary>
	public interface IVallaraExportManager
	{
		VallaraList<IVallaraExportConfiguration> GetAllExportConfigurations();
		IVallaraExportConfiguration GetExportConfiguration(int exportId);
		IVallaraExportConfiguration CreateExportConfiguration(string name, string configuration);
		bool Delete(IVallaraExportConfiguration instance, VallaraErrorContainer errorContainer);
		/// <summary>
		/// Unlike the export methods, import returns its error container rather than taking one as
		/// a parameter.
		/// </summary>
		VallaraErrorContainer ImportXmlDocument(XmlDocument document, IVallaraExportConfiguration importConfiguration, bool allowCreations, bool useSecondaryKeys, bool acceptWarnings);
		XmlDocument ExportToXmlDocument(IVallaraExportConfiguration exportConfiguration, VallaraErrorContainer errors);
		/// <summary>
		/// Same as the overload above, but it takes the instances as any IEnumerable.
		/// </summary>
		XmlDocument ExportToXmlDocument(IVallaraExportConfiguration exportConfiguration, IEnumerable instances, VallaraErrorContainer errors);
		VallaraList<IVallaraExportDictionaryEntry> DictionaryEntries
		{
			get;
		}
		IVallaraExportDictionaryEntry GetDictionaryEntryByType(string factoryName, string propertyName, string typeName);
		IVallaraExportDictionaryEntry GetDictionaryEntryByAlias(string factoryName, string alias);
	}
}

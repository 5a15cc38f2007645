/*
 * Export dictionary entry that pairs a class name and a property name with an alias and an alias
 * type name, all as settable strings.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// Summary description for IVallaraExportDictionaryEntry.
	/// </summary>
	public interface IVallaraExportDictionaryEntry
	{
		string ClassName
		{
			get;
			set;
		}
		string PropertyName
		{
			get;
			set;
		}
		string Alias
		{
			get;
			set;
		}		
		string AliasTypeName
		{
			get;
			set;
		}
	}
}

/*
 * Export configuration record with a numeric id, a name, the configuration as a string and a view
 * configuration, each readable and writable.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// Summary description for IVallaraExportConfiguration.
	/// </summary>
	public interface IVallaraExportConfiguration
	{
		int Id     
		{
			get;
			set;
		}
		string Name 
		{
			get;
			set;
		}
		string Configuration
		{
			get;
			set;
		}
		Sage.Shared.MetaModel.MetaViewConfiguration ViewConfiguration
		{
			get;
			set;
		}
	}
}

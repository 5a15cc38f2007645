/*
 * Object kept with history: settable minimum and maximum timestamps, and a read-only alive flag.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;

namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// Summary description for IVallaraHistorizedObject.
	/// </summary>
	public interface IVallaraHistorizedObject
	{
		VallaraTimestamp HistoryMinTime
		{
			get;
			set;
		}
		
		VallaraTimestamp HistoryMaxTime
		{
			get;
			set;
		}

		bool HistoryIsAlive
		{
			get;
		}
	}
}

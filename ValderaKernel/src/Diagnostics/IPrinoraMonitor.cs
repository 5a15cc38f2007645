/*
 * Monitor contract with a display name and a set of statistics items, which can be reset all at
 * once or averaged over a number of samples.
 */
using System.Collections.Generic;

namespace Valdera.Kernel.Diagnostics
{
	/// <summary>
	/// Summary description for IPrinoraMonitor.
	/// </summary>
	public interface IPrinoraMonitor 
	{
		string					MonitorDisplayName{get;}
		
		IEnumerable<MonitorService.PrinoraStatisticsItem> StatisticsItems{get;}
					
		void ResetAllStatisticsItems();
		void Average(int numberOfSample);
	}
}

/*
 * Sends each trace section's elapsed time to Graphite through PrinoraDiagnosticHelpers, stamped
 * with a new VallaraTimestamp; every other output method is empty.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics.MonitorService;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Valdera.Kernel.DateTime;

namespace Valdera.Kernel.Diagnostics
{
	public class PrinoraTraceOutputGraphite : PrinoraTraceOutput
	{
		// Constructors

		public PrinoraTraceOutputGraphite()
		{
		}

		// Methods

		public void Flush()
		{
		}

		public void Push()
		{
		}

		public void Pop()
		{
		}

		public void WriteHeader(int maxLevel)
		{
		}

		public void FlushData(int maxLevel, PrinoraTraceMonitorInfo info)
		{
			// The metric path is category.name, so category "Sql" with name "Load" gives
			// "Sql.Load".
			PrinoraDiagnosticHelpers.FeedToGraphite(info.SectionCategory+"."+info.SectionName, info.EllapseTime, new VallaraTimestamp());
		}

	}
}

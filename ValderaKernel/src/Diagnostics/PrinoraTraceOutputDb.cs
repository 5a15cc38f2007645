/*
 * Records a trace section's elapsed time as a diagnostics row in the database. FlushData opens a
 * transaction scope on the main manager and looks up the data group named after the section,
 * creating one if it is missing. It then creates a data object that holds the elapsed time, a new
 * VallaraTimestamp and that group, and commits. The MainManager setter must run before FlushData,
 * because it supplies both managers used there. The other output methods do nothing, except Flush,
 * which writes 'F' to the console.
 */
using System;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics.MonitorService;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Valdera.Kernel.DateTime;

namespace Valdera.Kernel.Diagnostics
{
	public class PrinoraTraceOutputDb : PrinoraTraceOutput
	{
		// Fields

		private PrinoraBaseMainManager	_mainMng;
		private PrinoraDiagnosticsManager _diagMng;
		// Constructors

		public PrinoraTraceOutputDb()
		{
		}

		// Methods

		public void Flush()
		{
			Console.Out.Write('F');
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
			using (VallaraTransactionScope tscope = new VallaraTransactionScope(_mainMng))
			{
				// Retreives or creates Diag
				PrinoraDiagnosticsDataGroupObject diagGroup = _diagMng.GetDiagnosticsDataGroup(info.SectionName);
				// A missing group is created and named inside the same transaction scope as the
				// data row.
				if(diagGroup == null)
				{
					diagGroup = _diagMng.CreateDiagnosticDataGroup();
					diagGroup.Name = info.SectionName;
				}

				PrinoraDiagnosticsDataObject diagData = _diagMng.CreateDiagnosticData();
				diagData.TimeStamp = new VallaraTimestamp();
				diagData.Value= info.EllapseTime;
				diagData.DataGroup = diagGroup;
				diagData.Label = "Label";
				diagData.Tooltip = "Tootip BBBB AAAA";

				
				VallaraErrorContainer errors = new VallaraErrorContainer();

				// Errors from the commit are gathered in the container, and any that are not
				// accepted are rethrown as a single exception.
				tscope.Commit(errors, false);
				if (!errors.IsAccepted(false))
					throw errors.ToException();
				
			}
			
		}

		// Properties
		public PrinoraBaseMainManager MainManager
		{
			set 
			{ 
				_mainMng = value; 
				// The diagnostics manager is read from the main manager's cache when the property
				// is assigned, so assigning null throws here.
				_diagMng = _mainMng.Cache.DiagnosticManager;
			}
		}
	}
}

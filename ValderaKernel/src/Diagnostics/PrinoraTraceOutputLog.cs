/*
 * Writes each trace section to VallaraLog as one line, using a logger name, category and severity
 * that can be configured. FlushData indents the line by the section's level and writes the call as
 * category.name(args) = Résultat(result). It pads that text to a fixed width, then adds elapsed,
 * CPU and thread times rounded to two places, the memory value and the current thread id, each
 * left-aligned in its own column. The other output methods do nothing.
 */
using System.Text;

using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics.MonitorService;

namespace Valdera.Kernel.Diagnostics
{
	public class PrinoraTraceOutputLog : PrinoraTraceOutput
	{
		private StringBuilder _outputBuilder = new StringBuilder();
		private string _loggerName = VallaraLog.LoggerNameServer;
		private string _logCategory = "ProcessTracer";
		private VallaraLog.SeverityEnum _logSeverity = VallaraLog.SeverityEnum.Info;
		/// <summary>
		/// Widths in order: call text, elapsed, CPU, thread, memory, thread id. Text longer than
		/// its width is not cut; the columns after it simply shift.
		/// </summary>
		private int[] _colSize	= new int[] { 70, 14, 14, 14, 14, 14 };
		private string _sep		= "    ";

		// Constructors

		public PrinoraTraceOutputLog()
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

		private string _format(int size)
		{
			// For a size of 14 this returns "{0,-14}", which left-aligns the value and pads it
			// with trailing spaces to 14 characters.
			return "{0,-"+size+"}";
		}

		public void FlushData(int maxLevel, PrinoraTraceMonitorInfo info)
		{
			StringBuilder o = new StringBuilder();
			StringBuilder buffer = new StringBuilder();
			int iLevel = 0;
			// Each level adds one _sep, so a section at level 2 starts with eight spaces.
			for (; iLevel < info.Level; iLevel++)
				buffer.Append(_sep);
			buffer.Append(info.SectionCategory+"."+info.SectionName + "(");

			if (info.SectionArgs != null)
			{
				// iLevel is reused here as the argument index. Arguments are joined with ", ", and
				// a null array gives empty parentheses.
				for (iLevel = 0; iLevel < info.SectionArgs.Length; iLevel++)
				{
					if (iLevel > 0)
						buffer.Append(", " + info.SectionArgs[iLevel]);
					else
						buffer.Append(info.SectionArgs[iLevel]);
				}
			}

			buffer.Append(") = Résultat(");
			buffer.Append(info.SectionResult);
			buffer.Append(")");
			
			o.Append(string.Format(_format(_colSize[0]), buffer.ToString()));
			o.Append(", Ellaspe=");
			o.Append(string.Format(_format(_colSize[1]), VallaraDouble.Round(info.EllapseTime, 2)));
			o.Append(", Cpu=");
			o.Append(string.Format(_format(_colSize[2]), VallaraDouble.Round(info.CpuTime, 2)));
			o.Append(", Thread=");
			o.Append(string.Format(_format(_colSize[3]), VallaraDouble.Round(info.ThreadTime, 2)));
			o.Append(", Memory=");
			o.Append(string.Format(_format(_colSize[4]), info.Memory));
			o.Append(", ThreadId=");
			o.Append(string.Format(_format(_colSize[5]), VallaraCurrentThread.ThreadId));
			VallaraLog.Log(_loggerName, _logSeverity, _logCategory, o.ToString());
		}

		public string LogCategory
		{
			get { return _logCategory; }
			set { _logCategory = value; }
		}
		public VallaraLog.SeverityEnum LogSeverity
		{
			get { return _logSeverity; }
			set { _logSeverity = value; }
		}

		public string LoggerName
		{
			get { return _loggerName; }
			set { _loggerName = value; }
		}

	}
}

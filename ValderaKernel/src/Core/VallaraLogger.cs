/*
 * Logging contract for progress reports, exception headers and full exceptions, severity-tagged
 * events and raw data lines, each call carrying an event id; a logger also exposes its filter and
 * a sub-logger. The filter interface below can judge an event with detail, a plain message, or an
 * exception.
 */
using System;

namespace Valdera.Kernel.Core
{
	public interface VallaraLogger
	{
		void Advert(long eventId, string text, int cur, int max, int curTotal, int maxTotal);
		void LogExceptionHeader(long eventId, Exception e);
		void LogException(long eventId, Exception e);
		void Log(long eventId, VallaraLog.SeverityEnum severity, string evt, string detail);
		void DataLog(long eventId, bool addPrefix, string message);
		VallaraLoggerFilter GetFilter();
		VallaraLogger GetSubLogger();
	}

	public interface VallaraLoggerFilter
	{
		bool shouldFilter(string evt, string detail);
		bool shouldFilter(string msg);
		bool shouldFilter(Exception e);
	}
}

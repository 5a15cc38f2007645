using System;
using System.Collections.Generic;
using System.Threading;
using Valdera.Kernel.Core.Log4Net;
using Valdera.Kernel.Util;

namespace Valdera.Kernel.Core
{
	/// <summary>
	/// The kernel's log. Messages go to the logger registered under a name (AddLogger): events to
	/// LoggerNameServer, exception details to LoggerNameException, data lines to
	/// LoggerNameDataLog, debug lines to LoggerNameDebug; without one, to Logger. A message given
	/// with a logger name (one of LogDomains, or any other) goes to that logger when there is one
	/// (with log4net, one is made for each name), else to Logger; when Logging.ActiveLoggers lists
	/// names, the other named messages are dropped.
	/// </summary>
	public static class VallaraLog
	{
		/// <summary>The value is the letter written in the log line.</summary>
		public enum SeverityEnum
		{
			Info = 'I',
			Warning = 'W',
			Error = 'E',
			Exception = 'X',
		}

		public const string LoggerNameServer = "Application";
		public const string LoggerNameException = "Exceptions";
		public const string LoggerNameDataLog = "Other";
		public const string LoggerNameDebug = "Debug";

		/// <summary>Logger names of the kernel's subsystems.</summary>
		public static class LogDomains
		{
			public const string Config = "Config";
			public const string Locks = "Locks";
			public const string Memory = "Memory";
			public const string ClassMaps = "ClassMaps";
			public const string DataBaseUpgrade = "DataBaseUpgrade";
			public const string DistributedCache = "DistributedCache";
			public const string CacheInvalidation = "CacheInvalidation";
		}

		/// <summary>Event names.</summary>
		public static class Category
		{
			public const string COUNTERS = "COUNTERS";
		}

		private static VallaraLogger _logger;
		private static readonly Dictionary<string, VallaraLogger> _loggers = new Dictionary<string, VallaraLogger>();
		private static long _lastEventId;

		/// <summary>The logger used where no named logger is registered.</summary>
		public static VallaraLogger Logger
		{
			get { return _logger; }
			set { _logger = value; }
		}

		/// <summary>
		/// Registers the logger of a name: with log4net, the log4net logger of that name (its
		/// configuration chooses the file); otherwise a file of the common data folder's "log"
		/// folder.
		/// </summary>
		public static void AddLogger(string loggerName, string fileName)
		{
			VallaraLogger logger;
			if (PrinoraCoreConfigContainer.UseLog4Net) logger = new PrinoraLog4NetLoggerWrapper(loggerName);
			else logger = new VallaraFileLog(VallaraApplicationData.CommonFolder + "\\log", fileName);
			lock (_loggers) _loggers[loggerName] = logger;
		}

		#region Info, Warning, Error
		public static void Info(string title, string msg) { Log(SeverityEnum.Info, title, msg); }
		public static void Info(string loggerName, string title, string msg) { Log(loggerName, SeverityEnum.Info, title, msg); }

		public static void Warning(string title, string msg) { Log(SeverityEnum.Warning, title, msg); }
		public static void Warning(string loggerName, string title, string msg) { Log(loggerName, SeverityEnum.Warning, title, msg); }

		public static void Error(string title, string msg) { Log(SeverityEnum.Error, title, msg); }
		public static void Error(string loggerName, string title, string msg) { Log(loggerName, SeverityEnum.Error, title, msg); }

		public static void Log(SeverityEnum severity, string title, string msg)
		{
			_log(_getLogger(LoggerNameServer), severity, title, msg);
		}

		public static void Log(string loggerName, SeverityEnum severity, string title, string msg)
		{
			if (!_isActive(loggerName)) return;
			_log(_getNamedLogger(loggerName), severity, title, msg);
		}
		#endregion

		#region Exception
		/// <summary>
		/// A one-line header goes to the events, the traces to the exceptions logger; both carry the
		/// same event id, by which VallaraFileLog.GetExceptionDetails finds the traces again.
		/// </summary>
		public static void Exception(Exception e)
		{
			_exception(_getLogger(LoggerNameServer), _getLogger(LoggerNameException), e);
		}

		public static void Exception(string loggerName, Exception e)
		{
			if (!_isActive(loggerName)) return;
			VallaraLogger logger = _getNamedLogger(loggerName);
			_exception(logger, logger, e);
		}
		#endregion

		#region Debug
		public static void Debug(string msg)
		{
			_log(_getLogger(LoggerNameDebug), SeverityEnum.Info, "DEBUG", msg);
		}

		/// <summary>The domain drops the message when it logs too often.</summary>
		public static void Debug(string msg, PrinoraLogDomain domain)
		{
			if (domain.CanLog(msg)) Debug(msg);
		}

		public static void Debug(Exception e)
		{
			VallaraLogger logger = _getLogger(LoggerNameDebug);
			_exception(logger, logger, e);
		}
		#endregion

		#region DataLog
		/// <summary>
		/// A plain timestamped line in the logger of that name, else in the data logger with the
		/// name in front.
		/// </summary>
		public static void DataLog(string loggerName, string msg)
		{
			if (!_isActive(loggerName)) return;
			VallaraLogger logger;
			lock (_loggers)
				if (_loggers.TryGetValue(loggerName, out logger)) { logger.DataLog(_nextEventId(), true, msg); return; }
			DataLog(_getLogger(LoggerNameDataLog), loggerName + "\t" + msg);
		}

		public static void DataLog(VallaraLogger logger, string msg)
		{
			if (logger != null) logger.DataLog(_nextEventId(), true, msg);
		}
		#endregion

		#region private
		private static long _nextEventId()
		{
			return Interlocked.Increment(ref _lastEventId);
		}

		private static VallaraLogger _getLogger(string loggerName)
		{
			VallaraLogger logger;
			lock (_loggers)
				if (_loggers.TryGetValue(loggerName, out logger)) return logger;
			return _logger;
		}

		private static VallaraLogger _getNamedLogger(string loggerName)
		{
			if (loggerName == null) return _getLogger(LoggerNameServer);
			lock (_loggers)
			{
				VallaraLogger logger;
				if (_loggers.TryGetValue(loggerName, out logger)) return logger;
				if (!PrinoraCoreConfigContainer.UseLog4Net) return _getLogger(LoggerNameServer);
				logger = new PrinoraLog4NetLoggerWrapper(loggerName);
				_loggers[loggerName] = logger;
				return logger;
			}
		}

		/// <summary>Logging.ActiveLoggers: names separated by ',' or ';'; unset lets all write.</summary>
		private static bool _isActive(string loggerName)
		{
			string active = PrinoraCoreConfigContainer.ActiveLoggersAsString;
			if (string.IsNullOrEmpty(active) || loggerName == null) return true;
			foreach (string name in active.Split(',', ';'))
				if (name.Trim().Equals(loggerName, StringComparison.InvariantCultureIgnoreCase)) return true;
			return false;
		}

		private static void _log(VallaraLogger logger, SeverityEnum severity, string title, string msg)
		{
			if (logger == null) return;
			VallaraLoggerFilter filter = logger.GetFilter();
			if (filter != null && filter.shouldFilter(title, msg)) return;
			logger.Log(_nextEventId(), severity, title, msg);
		}

		private static void _exception(VallaraLogger headerLogger, VallaraLogger logger, Exception e)
		{
			if (logger == null || e == null) return;
			VallaraLoggerFilter filter = logger.GetFilter();
			if (filter != null && filter.shouldFilter(e)) return;
			long eventId = _nextEventId();
			if (headerLogger != null) headerLogger.LogExceptionHeader(eventId, e);
			logger.LogException(eventId, e);
		}
		#endregion
	}

	/// <summary>Event names of the kernel's own checks.</summary>
	public static class PrinoraLogDomains
	{
		public const string DEBUG_PRINORA = "DEBUG_PRINORA";
		public const string DISTRIBUTED_PATCH = "DISTRIBUTED_PATCH";
	}
}

/*
 * Maps the VallaraLogger calls onto one named log4net logger. The static constructor configures
 * log4net from a file once, before the first wrapper is used, and keeps watching that file. Each
 * logging call funnels into _log. _log builds a LoggingEvent and fills its Properties with the
 * values PrinoraLog4NetPatternLayout reads. One of these is a one-char event type, which
 * PrinoraLog4NetDataLogFilter uses to split data logs ('D') from the rest.
 */
using System;
using System.Web.Hosting;
using System.IO;
using log4net;
using log4net.Config;
using log4net.Core;
using Valdera.Kernel.Reflection;
using Valdera.Kernel.Util;

namespace Valdera.Kernel.Core.Log4Net
{
    internal sealed class PrinoraLog4NetLoggerWrapper : VallaraLogger
    {
        private ILog _logger;

        /// <summary>
        /// If the file is missing this throws, so the type fails to initialize and every later use
        /// of it throws a TypeInitializationException.
        /// </summary>
        static PrinoraLog4NetLoggerWrapper()
        {
            var log4NetConfigFilename = PrinoraCoreConfigContainer.Log4NetConfigurationFile;
            // A leading '~' marks a path relative to the web application, which the hosting
            // environment resolves. Other paths are used as given.
            if (log4NetConfigFilename.StartsWith("~", StringComparison.InvariantCultureIgnoreCase))
                log4NetConfigFilename = HostingEnvironment.MapPath(log4NetConfigFilename);
            var log4NetConfigFile = new FileInfo(log4NetConfigFilename);
            if (!log4NetConfigFile.Exists)
                throw new VallaraException("Log4Net : The configuration filename '" + log4NetConfigFile.FullName + "' could not be found");
            XmlConfigurator.ConfigureAndWatch(log4NetConfigFile);
        }
        
        internal PrinoraLog4NetLoggerWrapper(string loggerName)
        {
            _logger = LogManager.GetLogger(loggerName);
        }

        #region _log()
        private bool _log(long eventId, char eventType, Level level, string section, string message, Exception exception)
        {
            // Newlines become '|' so a multi-line message renders as a single line.
            message = message.Replace(Environment.NewLine, "|");
            // Returns false without building an event when the requested level is not enabled for
            // this logger.
            if (!_logger.Logger.IsEnabledFor(level))
                return false;

            LoggingEvent loggingEvent = new LoggingEvent(_logger.Logger.GetType(), _logger.Logger.Repository, _logger.Logger.Name, level, message, exception);
            // Captures all volatile event data now, so appenders that process the event later
            // still see the values from this moment.
            loggingEvent.Fix = FixFlags.All; // Set fix of full message

            loggingEvent.Properties[PrinoraLog4NetPatternLayout.Pattern_DateTime] = VallaraFileLog.GetLogPrefix(false);
            loggingEvent.Properties[PrinoraLog4NetPatternLayout.Pattern_EventId] = eventId;
            loggingEvent.Properties[PrinoraLog4NetPatternLayout.Pattern_ThreadId] = VallaraCurrentThread.ThreadId;
            loggingEvent.Properties[PrinoraLog4NetPatternLayout.Pattern_Tab] = "\t";
            if (loggingEvent.ExceptionObject != null)
                loggingEvent.Properties[PrinoraLog4NetPatternLayout.Pattern_ExceptionFullStackTrace] = VallaraException.GetFullStackTrace(loggingEvent.ExceptionObject);
            if (loggingEvent.ExceptionObject != null)
                loggingEvent.Properties[PrinoraLog4NetPatternLayout.Pattern_ExceptionErrorTrace] = VallaraException.GetErrorTrace(loggingEvent.ExceptionObject);
            loggingEvent.Properties[PrinoraLog4NetPatternLayout.Pattern_EventType] = eventType;
            loggingEvent.Properties[PrinoraLog4NetPatternLayout.Pattern_Section] = section;
            loggingEvent.Properties[PrinoraLog4NetPatternLayout.Pattern_ServerId] = PrinoraCoreConfigContainer.ServerId;
            
            _logger.Logger.Log(loggingEvent);
            return true;
        }

        /// <summary>
        /// Maps Exception to Fatal, Error to Error and Warning to Warn. Every other severity maps
        /// to Info.
        /// </summary>
        private static Level _getLevel(VallaraLog.SeverityEnum severity)
        {
            if (severity == VallaraLog.SeverityEnum.Error)
                return Level.Error;
            
            else if (severity == VallaraLog.SeverityEnum.Exception)
                return Level.Fatal;
            
            else if (severity == VallaraLog.SeverityEnum.Warning)
                return Level.Warn;
            
            else
                return Level.Info;
        }
        #endregion

        internal ILog Logger { get { return _logger; } }

        #region VallaraLogger Members
        /// <summary>
        /// Advert and LogExceptionHeader write nothing here.
        /// </summary>
        public void Advert(long eventId, string text, int cur, int max, int curTotal, int maxTotal)
        {
        }
        public void LogExceptionHeader(long eventId, Exception e)
        {
        }
        public void LogException(long eventId, Exception ex)
        {
            // The message is the exception's full type name followed by its full message, logged
            // with type 'X', level Fatal and section "EXCEPTION".
            string message = ex.GetType().FullName + ": " + VallaraException.GetFullMessage(ex);

            _log(eventId, 'X', Level.Fatal, "EXCEPTION", message, ex);
        }
        public void Log(long eventId, VallaraLog.SeverityEnum severity, string evt, string detail)
        {
            // The event type is the first letter of the severity name; for example, Warning gives
            // 'W' at level Warn.
            _log(eventId, severity.ToString()[0], _getLevel(severity), evt, detail, null);
        }
        public void DataLog(long eventId, bool addPrefix, string message)
        {
            // Data logs carry type 'D' at Info with no section, which is the case
            // PrinoraLog4NetDataLogFilter matches.
            _log(eventId, 'D', Level.Info, null, message, null);
        }
        /// <summary>
        /// No filter or sub-logger is provided; both of these return null.
        /// </summary>
        public VallaraLoggerFilter GetFilter() 
        {
            return null;
        }
        public VallaraLogger GetSubLogger()
        {
            return null; 
        }
        #endregion
    }
}

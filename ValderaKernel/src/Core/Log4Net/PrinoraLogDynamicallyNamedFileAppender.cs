/*
 * Writes each rendered log4net event to a file named after the event's logger: "<loggerName>.log"
 * in the log folder under the common application data folder. One VallaraFileLog per logger name
 * is created on first use and kept in the dictionary for the appender's lifetime.
 */
using System.Collections.Generic;
using log4net.Core;
using Valdera.Kernel.Util;

namespace Valdera.Kernel.Core.Log4Net
{
    /// <summary>
    /// determines the logfile using logger.Name, writes normally
    /// </summary>
    public sealed class PrinoraLogDynamicallyNamedFileAppender : PrinoraLogFileAppender
    {
        private Dictionary<string, VallaraFileLog> _fileLogs = new Dictionary<string, VallaraFileLog>();
        
        public PrinoraLogDynamicallyNamedFileAppender()
            : base()
        {
        }

        private VallaraFileLog _getFileLog(string loggerName)
        {
            VallaraFileLog fileLog;
            // The lock covers only lookup and creation, so concurrent appends for a new name end
            // up sharing one file log. The write itself happens outside the lock.
            lock (_fileLogs)
            {
                if (!_fileLogs.TryGetValue(loggerName, out fileLog))
                {
                    var fileName = loggerName + ".log";
                    fileLog = new VallaraFileLog(VallaraApplicationData.CommonFolder + @"\log", fileName);
                    _fileLogs[loggerName] = fileLog;
                }
                return fileLog;
            }
            
        }

        protected override void Append(LoggingEvent loggingEvent)
        {
            _getFileLog(loggingEvent.LoggerName).DirectWrite(this.RenderLoggingEvent(loggingEvent));
        }
    }
}

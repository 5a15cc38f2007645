using log4net.Core;
using log4net.Repository.Hierarchy;
using Valdera.Kernel.Util;

namespace Valdera.Kernel.Core.Log4Net {
    /// <summary>
    /// Appender writing into a log file in the "log" folder of the common application data folder;
    /// the file is named after FileName or, when it is empty, after the logger name
    /// </summary>
    public class PrinoraLogFileAppender : log4net.Appender.AppenderSkeleton {

        #region constructor
        public PrinoraLogFileAppender() {
        }
        #endregion

        private VallaraFileLog _fileLogger;

        private string _fileName;

        public string FileName {
            get { return _fileName; }
            set { _fileName = value; }
        }

        protected override void Append(LoggingEvent loggingEvent) {
            // The first event creates the file. Afterwards FileName changes and other logger names
            // are ignored, so without FileName the first logger that writes names the file for all
            // events.
            if (_fileLogger == null) // we create the log file only if we need it
            {
                string fileName = FileName;
                if (string.IsNullOrEmpty(fileName))
                    fileName = loggingEvent.LoggerName + ".log";
                _fileLogger = new VallaraFileLog(VallaraApplicationData.CommonFolder + "\\log", fileName);
            }

            _fileLogger.DirectWrite(this.RenderLoggingEvent(loggingEvent));
        }
    }
}

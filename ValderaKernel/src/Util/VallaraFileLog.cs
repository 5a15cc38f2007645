/*
 * Appends log lines to one file per day, at dirName\yyyy-MM\yyyy-MM-dd-fileName, and moves to a
 * new file when the date changes. Every write goes through _write, which takes a lock and then
 * calls _ensureOpen to resolve today's path. It writes the text with a single line end, flushes,
 * and swallows any error. Log lines are tab-separated: timestamp, severity character, event, event
 * id, detail. LogException writes a block bounded by "<<<<" and ">>>>" lines, and
 * GetExceptionDetails later finds that block by its day and id and reads it back.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.DateTime;

namespace Valdera.Kernel.Util
{
	public sealed class VallaraFileLog : VallaraLogger
	{
		string _dirPrefix, _fileName;
		VallaraDate _today;
		TextWriter _wr;
		FileStream _fs;
		string _currentFilePath;
		public static void Initialize()
		{
			// The four named loggers are registered with VallaraLog only when the configuration
			// flag is set; otherwise Initialize does nothing.
			if (PrinoraCoreConfigContainer.UseLog4Net)
			{
				VallaraLog.AddLogger(VallaraLog.LoggerNameServer, "application.log");
				VallaraLog.AddLogger(VallaraLog.LoggerNameException, "exceptions.log");
				VallaraLog.AddLogger(VallaraLog.LoggerNameDataLog, "other.log");
				VallaraLog.AddLogger(VallaraLog.LoggerNameDebug, "debug.log");
			}
		}
		public VallaraFileLog(string dirName, string fileName) : this(dirName, fileName, true)
		{
		}
		/// <summary>
		/// Serialises _ensureOpen, the write and the flush, so lines from concurrent callers
		/// neither interleave nor race a file switch.
		/// </summary>
		readonly VallaraLock _writeSyncRoot = new VallaraLock();
		internal VallaraFileLog(string dirName, string fileName, bool append)
		{
			DirectoryInfo di = new DirectoryInfo(dirName);
			di.Create();
			_dirPrefix = dirName + "\\";
			_fileName = fileName;
			_ensureOpen(append);
		}
		/// <summary>
		/// Opens a new stream when there is no file yet, when the dated path has changed, or when
		/// append is false. The file is opened with FileMode.Append in every case, and
		/// FileShare.ReadWrite lets GetExceptionDetails read it while it is open.
		/// </summary>
		void _ensureOpen(bool append)
		{
			string currentFileName = _getFilePrefix() + _fileName;
			if (_currentFilePath == null ||
				!_currentFilePath.Equals(currentFileName) ||
				!append)
			{
				_fs = new FileStream(currentFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
				_wr = new StreamWriter(_fs, PrinoraCoreConfigContainer.LogEncoding);
				_currentFilePath = currentFileName;
			}
		}
		public void Close()
		{
			if (_wr != null)
			{
				_wr.Close();
				_wr = null;
			}
		}
		/// <summary>
		/// Rebuilds the dated prefix on every call, but creates the month directory only when the
		/// date differs from the cached _today. The result has the form dirPrefix + "yyyy-MM\" +
		/// "yyyy-MM-dd-".
		/// </summary>
		string _getFilePrefix()
		{
			VallaraDate newToday = new VallaraDate();
			string newDir = newToday.Format("yyyy-MM");
			if (_today == null || !_today.Equals(newToday))
			{
				Directory.CreateDirectory(_dirPrefix + newDir);
				_today = newToday;
			}
			return _dirPrefix  + newDir + "\\" + _today.Format(@"yyyy-MM-dd-");
		}
		/// <summary>
		/// Builds the same dated path as _getFilePrefix for any given day, without creating
		/// directories.
		/// </summary>
		public string GetLogFileName(int day, int month, int year, string fileName)
		{
			VallaraDate d = new VallaraDate(year, month, day);
			return _dirPrefix  + d.Format("yyyy-MM") + "\\" + d.Format(@"yyyy-MM-dd-") + fileName;
		}
		internal static string GetLogPrefix(bool addTab)
		{
			// Timestamp in "dd/MM/yy HH:mm:ss" with the invariant culture. GetExceptionDetails
			// parses its first eight characters back.
			string s = new VallaraTimestamp().Format("dd/MM/yy HH:mm:ss", CultureInfo.InvariantCulture, true);
			if (addTab) s += '\t';
			return s;
		}
		void _write(string text)
		{
			try
			{
				lock (_writeSyncRoot)
				{
					_ensureOpen(true);
					try
					{
						if (text != null)
						{
							// Text that already ends in a newline is written as is, so a trailing
							// newline never produces an empty line.
							if (text.EndsWith(Environment.NewLine))
								_wr.Write(text);
							else
								_wr.WriteLine(text);
						}
					}
					finally
					{
						// Flushing in finally pushes each entry to disk even when the write fails,
						// before the outer catch discards the error.
						_wr.Flush();
					}
				}
			}
			catch (Exception)
			{	// si y'a le moindre problème à loguer, on laisse tomber en silence
			}
		}
		void _log(long eventId, VallaraLog.SeverityEnum severity, string evt, string detail)
		{
			// Replacing CR and LF with spaces keeps each Log entry on a single line.
			if (detail != null) detail = detail.Replace('\r',' ').Replace('\n',' ');
			// (char)severity writes the enum's numeric value as one character, not its name.
			_write(GetLogPrefix(true) + (char)severity + '\t' + evt + '\t' + eventId + '\t' + detail);
		}
		public void DirectWrite(string formattedMessage)
		{
			_write(formattedMessage);
		}
		public void Log(long eventId, VallaraLog.SeverityEnum severity, string evt, string detail)
		{
			_log(eventId, severity, evt, detail);
		}
		public void LogExceptionHeader(long eventId, Exception ex)
		{
			_log(eventId, VallaraLog.SeverityEnum.Exception, "EXCEPTION", ex.GetType().FullName + ": " + VallaraException.GetFullMessage(ex));
		}
		public void LogException(long eventId, Exception ex)
		{
			// Layout: a "timestamp<TAB>id" header line, a "<<<<" line, the stack trace, the error
			// trace, then a ">>>>" line.
			_write(GetLogPrefix(true) + eventId + "\r\n<<<<\r\n" + VallaraException.GetFullStackTrace(ex) + "\r\n" + VallaraException.GetErrorTrace(ex) + "\r\n>>>>");
		}
		public void DataLog(long eventId, bool addPrefix, string message)
		{
			if (addPrefix)
				_write(GetLogPrefix(true) + message);
			else
				_write(message);
		}
		/// <summary>
		/// Progress notices are accepted and discarded by this logger.
		/// </summary>
		public void Advert(long eventId, string s, int cur, int max, int curTotal, int maxTotal)
		{
		}
		public VallaraLoggerFilter GetFilter() { return null; }
		public VallaraLogger GetSubLogger() { return null; }

		/// <summary>
		/// timeStr is expected to start with "dd/MM/yy"; the two-digit year is mapped into the
		/// 2000s, so "05" becomes 2005.
		/// </summary>
		public string GetExceptionDetails(string timeStr, string id)
		//02/05/05 15:58:01.370
		{
			int day = VallaraInteger.Parse(timeStr.Substring(0,2));
			int month = VallaraInteger.Parse(timeStr.Substring(3,2));
			int year = 2000 + VallaraInteger.Parse(timeStr.Substring(6,2));
			string fileName = GetLogFileName(day, month, year, _fileName);

			// Returns an empty string when no log file exists for that day.
			if (!File.Exists(fileName)) return "";
			TextReader log = new StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
			try
			{
				string str;
				while ((str = log.ReadLine()) != null)
				{
					int indexTab = str.IndexOf('\t');
					// Matches a LogException header, whose text after the first tab is exactly the
					// id. Ordinary Log lines carry more fields after the tab, so they do not
					// match.
					if (indexTab > 0 && str.Substring(indexTab+1).Equals(id))
					{
						StringBuilder sb = new StringBuilder();
						// Skips the "<<<<" line that follows the header.
						log.ReadLine();
						// Collects lines up to ">>>>" or end of file, each ended with CRLF; the
						// marker itself is not included.
						for (str = log.ReadLine(); str != null && !str.Equals(">>>>"); str = log.ReadLine())
						{
							sb.Append(str);
							sb.Append("\r\n");
						}
						return sb.ToString();
					}
				}
				return "";
			}
			finally
			{
				if (log != null) log.Close();
			}
		}
	}
}

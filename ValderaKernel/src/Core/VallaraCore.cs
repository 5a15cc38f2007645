using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Util;

namespace Valdera.Kernel.Core
{
	/// <summary>
	/// Kernel-wide checks and switches; also a base class whose subclasses reach them
	/// unqualified.
	/// </summary>
	public class VallaraCore
	{
		protected VallaraCore() { }

		private static bool _serverSide;
		private static readonly object _initLogLock = new object();
		private static bool _logInitialized;

		public static readonly Encoding EncodingIso88591 = Encoding.GetEncoding("iso-8859-1");

		/// <summary>A failed check throws an internal error.</summary>
		public static void Assert(bool condition)
		{
			if (!condition) throw InternalError("assertion failed");
		}

		/// <summary>The exception for a state that the code never expects; the caller throws it.</summary>
		public static PrinoraFatalException InternalError(string message)
		{
			return new PrinoraFatalException(null, "Internal error: " + message);
		}

		/// <summary>Equal references, two nulls, or Equals.</summary>
		public static bool AreEqual(object o1, object o2)
		{
			return object.Equals(o1, o2);
		}

		/// <summary>
		/// Null first; comparable values by CompareTo; other objects by identity, so distinct
		/// objects still get a fixed order.
		/// </summary>
		public static int DefaultCompare(object o1, object o2)
		{
			if (o1 == o2) return 0;
			if (o1 == null) return -1;
			if (o2 == null) return 1;
			IComparable c1 = o1 as IComparable;
			if (c1 != null && o1.GetType() == o2.GetType()) return c1.CompareTo(o2);
			return RuntimeHelpers.GetHashCode(o1).CompareTo(RuntimeHelpers.GetHashCode(o2));
		}

		/// <summary>True while a debugger is attached: the extra checks default to on.</summary>
		public static bool IsDebug
		{
			get { return System.Diagnostics.Debugger.IsAttached; }
		}

		/// <summary>True inside a designer.</summary>
		public static bool IsDesignMode
		{
			get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
		}

		/// <summary>
		/// The process that holds the cache and its database: set by SetServerSide (web
		/// application), and true wherever the data access layer is the local one (Bizlog).
		/// </summary>
		public static bool IsServerSide
		{
			get { return _serverSide || PrinoraCacheConfigContainer.DataAccessLayer == VallaraBaseObject.LayerEnum.Bizlog; }
		}

		public static void SetServerSide()
		{
			_serverSide = true;
		}

		public static void Sleep(int millis)
		{
			Thread.Sleep(millis);
		}

		/// <summary>
		/// Starts the log once: the named loggers (log4net), else one file "application.log" in
		/// the common data folder's "log" folder, unless a logger is set already.
		/// </summary>
		public static void InitLog()
		{
			lock (_initLogLock)
			{
				if (_logInitialized) return;
				_logInitialized = true;
				if (VallaraLog.Logger == null && !PrinoraCoreConfigContainer.UseLog4Net)
					VallaraLog.Logger = new VallaraFileLog(VallaraApplicationData.CommonFolder + "\\log", "application.log");
				VallaraFileLog.Initialize();
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.Threading;
using Valdera.Kernel.Globalization;

namespace Valdera.Kernel.Core
{
	/// <summary>
	/// What the kernel keeps for the running thread: its kernel thread id (a session's requests
	/// may run under one id on several threads), its locale and time zone, and its context
	/// variables.
	/// </summary>
	public static class VallaraCurrentThread
	{
		private static long _lastThreadId;

		[ThreadStatic] private static long _threadId;
		[ThreadStatic] private static VallaraLocale _locale;
		[ThreadStatic] private static Valdera.Kernel.DateTime.VallaraTimeZone _timeZone;
		[ThreadStatic] private static Dictionary<string, object> _globalContextVariables;

		/// <summary>A new id, never given before in this process.</summary>
		public static long AllocThreadId()
		{
			return Interlocked.Increment(ref _lastThreadId);
		}

		/// <summary>The thread's id; a thread that has none gets a new one on first read.</summary>
		public static long ThreadId
		{
			get
			{
				if (_threadId == 0) _threadId = AllocThreadId();
				return _threadId;
			}
			set { _threadId = value; }
		}

		/// <summary>The thread's locale; by default the one of its culture.</summary>
		public static VallaraLocale Locale
		{
			get { return _locale ?? new VallaraLocale(Thread.CurrentThread.CurrentCulture); }
			set { _locale = value; }
		}

		/// <summary>With setCulture, the thread's cultures follow the locale.</summary>
		public static void SetLocale(VallaraLocale locale, bool setCulture)
		{
			_locale = locale;
			if (setCulture && locale != null)
			{
				Thread.CurrentThread.CurrentCulture = locale.GetCulture();
				Thread.CurrentThread.CurrentUICulture = locale.GetCulture();
			}
		}

		public static Valdera.Kernel.DateTime.VallaraTimeZone TimeZone
		{
			get { return _timeZone; }
			set { _timeZone = value; }
		}

		public static void SetGlobalContextVariable(string key, object value)
		{
			if (_globalContextVariables == null) _globalContextVariables = new Dictionary<string, object>();
			_globalContextVariables[key] = value;
		}
	}
}

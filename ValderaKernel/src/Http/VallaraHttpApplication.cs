/*
 * Base class for the web application. It creates the one static servlet lazily, through
 * CreateServlet, the first time request state is acquired. Request and session events are
 * forwarded to a static list of registered filters, which is shared by every application instance.
 * Each request is tagged with the client address at its start, and thread security data is cleared
 * at its end. When a session ends, the servlet is told about each session entry and the session is
 * then closed. The class also keeps a per-instance cache of parsed expressions, a static table of
 * shared sessions, and helpers for host, location and stopping file monitoring.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Security;
using Valdera.Kernel.Diagnostics;
using Sage.Common.Tools.Services;
using Sage.Common.Tools.Network;

namespace Valdera.Kernel.Http
{
    public abstract class VallaraHttpApplication : HttpApplication
	{
		#region private static members
		/// <summary>
		/// Shared by all application instances; set once by Application_AcquireRequestState and
		/// destroyed in Application_End.
		/// </summary>
		private static VallaraServlet _servlet = null;
		/// <summary>
		/// Created by the first constructed instance; filters registered before that are ignored by
		/// RegisterHttpApplicationFilter.
		/// </summary>
		private static List<PrinoraHttpApplicationFilter> _filterList = null;
		#endregion // private static members

		// main entry point of each WebApp
		public abstract VallaraServlet CreateServlet();

        /// <summary>
        /// Per instance, so each application object parses a given expression at most once.
        /// </summary>
        private Dictionary<string, VallaraExpression> _cachedExpressions = new Dictionary<string,VallaraExpression>();

		public static VallaraServlet Servlet
		{
			get { return _servlet; }
		}

		protected VallaraHttpApplication()
		{
			if (_filterList == null) _filterList = new List<PrinoraHttpApplicationFilter>();
		}

        #region events
        /// <summary>
        /// Hooks the two events whose handlers forward to filters; the other Application_ and
        /// Session_ handlers are wired by name.
        /// </summary>
        public override void Init()
        {
			base.Init();

			AcquireRequestState += new EventHandler(AcquireRequestStateEvent);
			PreSendRequestHeaders += new EventHandler(this.PreSendRequestHeadersEvent);
		}

        /// <summary>
        /// Creates the servlet on the first request that reaches this stage, under _initLock, so
        /// concurrent first requests build only one.
        /// </summary>
        protected void Application_AcquireRequestState(object sender, EventArgs e)
        {
			lock (_initLock)
			{
				if (_servlet == null) // lazy instance
				{
					_servlet = CreateServlet();
				}
			}
		}

		/// <summary>
		/// A failure while starting is logged and rethrown as fatal.
		/// </summary>
		protected virtual void Application_Start(object sender, EventArgs e)
		{
			try
			{
				VallaraCore.SetServerSide();
				AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
			}
			catch (Exception exception)
			{
				VallaraLog.Exception(exception);
				throw new PrinoraFatalException(exception, "application initialization failed");
			}
		}

		/// <summary>
		/// Errors from Destroy are only logged, so shutdown continues.
		/// </summary>
		protected virtual void Application_End(object sender, EventArgs e)
		{
			try
			{
				if(_servlet != null) _servlet.Destroy();
			}
			catch (Exception exception)
			{
				VallaraLog.Exception(exception);
			}
		}

		/// <summary>
		/// Reads the ".appId" domain data, or uses "" when it is absent, and logs the exception
		/// with it.
		/// </summary>
		private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			string appId = (string)AppDomain.CurrentDomain.GetData(".appId");
			if (appId == null) appId = "";
			VallaraException e0 = new VallaraException((Exception) e.ExceptionObject, "Unhandled exception in appDomain : " + appId);
			VallaraLog.Exception(e0);
		}

		public VallaraExpression GetExpression(VallaraTransactable instance, string expressionAsString)
		{
			// The key joins the instance's type name and the text, e.g. "Invoice/Total > 0"; a
			// miss parses with the instance's factory and stores the result.
			string key = instance.GetType().Name + "/"  + expressionAsString;
            VallaraExpression expression;

            lock (_cachedExpressions)
            {
                if (!_cachedExpressions.TryGetValue(key, out expression))
                {
                    expression = instance.GetFactory().ParseExpression(expressionAsString);
                    _cachedExpressions[key] = expression;
                }
            }
			
			return expression;
		}

		protected void StopFileMonitoring()
		{
			HttpInternals.StopFileMonitoring();
		}

		protected virtual void Session_Start(object sender, EventArgs e)
		{
			foreach (PrinoraHttpApplicationFilter filter in _filterList) filter.Session_Start(this, this.Session, this.Request, this.Context, sender, e);
		}

		/// <summary>
		/// Filter errors are logged but do not stop the servlet notification that follows. Filters
		/// receive a null request here.
		/// </summary>
		protected virtual void Session_End(object sender, EventArgs e)
		{
			Exception exception;

			try
			{
				foreach (PrinoraHttpApplicationFilter filter in _filterList) filter.Session_End(this, this.Session, null, this.Context, sender, e);
			}
			catch (Exception ex)
			{
				exception = ex;
				VallaraLog.Exception(exception);
			}

			if (_servlet == null) return;

			try
			{
				HttpSessionState session = this.Session;
				// The thread id is set before the lookup; the session may not be registered, in
				// which case nothing more is done.
				VallaraHttpSession.SetThreadId(session);

				VallaraHttpSession httpSession = VallaraHttpContext.LookupSession(session);
				if (httpSession == null) return; // may happen with login alert session end when using dedicated viewstate config

				lock (httpSession)
				{
					if (_servlet != null)
					{
						// call application dependent code
						foreach (DictionaryEntry entry in httpSession)
						{
							// The servlet receives one path per entry, built as sessionKey + "_" +
							// entry key.
							String path = httpSession.SessionKey + "_" + entry.Key;
							_servlet.OnSessionEnd(path);
						}
					}
					// at last:
					
					VallaraHttpSession.EndSession(session);
				}
			}
			catch (Exception ex)
			{
				exception = ex;
				VallaraLog.Exception(exception);
			}
		}

		/// <summary>
		/// Adds the filter only when the list exists, that is, once an application instance has
		/// been constructed.
		/// </summary>
		public static void RegisterHttpApplicationFilter(PrinoraHttpApplicationFilter filter)
		{
			if (_filterList != null) _filterList.Add(filter);
		}

		public void AcquireRequestStateEvent(Object sender, EventArgs e)
		{
			if(_filterList != null)
			{
				foreach (PrinoraHttpApplicationFilter filter in _filterList) filter.Application_AcquireRequestState(this, Request, Context, sender, e);
			}
		}

		public void PreSendRequestHeadersEvent(Object sender, EventArgs e)
		{
			if (_filterList != null)
			{
				foreach (PrinoraHttpApplicationFilter filter in _filterList) filter.Application_PreSendRequestHeaders(this, Request, Context, sender, e);
			}
		}

		/// <summary>
		/// When the raw URL matches the check, the request ends here: no source access is set and
		/// no filter runs.
		/// </summary>
		protected virtual void Application_BeginRequest(object sender, EventArgs e)
		{
			// On a match the request is completed here, without setting the source access or
			// running the filters.
			if (_detectCodeInjection(Context))
			{
				CompleteRequest();
				return;
			}

			// Tags the thread with an empty Guid and the client address before any filter sees the
			// request.
			VallaraAccessControl.ThreadSourceAccess = new SourceAccess(Guid.Empty, Context.Request.UserHostAddress, false);

			if (_filterList != null)
			{
				foreach (PrinoraHttpApplicationFilter filter in _filterList)
					filter.Application_BeginRequest(this, Request, Context, sender, e);
			}
		}

		/// <summary>
		/// Filters run first; then thread principal and source access are cleared so the next
		/// request on this thread does not inherit them.
		/// </summary>
		protected virtual void Application_EndRequest(object sender, EventArgs e)
		{
			if (_filterList != null)
			{
				foreach (PrinoraHttpApplicationFilter filter in _filterList) filter.Application_EndRequest(this, Request, Context, sender, e);
			}

			// pour être sur que ça ne passe pas
			VallaraAccessControl.ThreadPrincipal = null;
			VallaraAccessControl.ThreadSourceAccess = null;
		}

		#endregion // events

		private static bool _detectCodeInjection(HttpContext context)
		{
			// The test is a case-sensitive search for one fixed text in the raw URL; a hit writes
			// two messages to the response and returns true.
			if (context.Request.RawUrl != null && context.Request.RawUrl.IndexOf("DECLARE%20@S%20VARCHAR(4000)") >= 0)
			{
				context.Response.Write("code injection detect");
				context.Response.Write("Aborting");
				return true;
			}

			return false;
		}

        public virtual string SiteName { get { return null; } }

		public static VallaraDomain SessionDomain = VallaraDomain.ForType(typeof(ISession));

		// partage de session
		private static Dictionary<string, VallaraHttpSession> _specialSessions = new Dictionary<string, VallaraHttpSession>();
		private static VallaraLock _initLock = new VallaraLock();

		/// <summary>
		/// Shared across all instances and guarded by locking the dictionary itself; a second store
		/// under the same key replaces the first.
		/// </summary>
		internal static void StoreSession(string sessionKey, VallaraHttpSession session)
		{
			lock (_specialSessions)
			{
				_specialSessions[sessionKey] = session;
			}
		}

		internal static VallaraHttpSession GetSession(string sessionKey)
		{
			lock (_specialSessions)
			{
				// Returns null for an unknown key.
				if (_specialSessions.ContainsKey(sessionKey)) return _specialSessions[sessionKey];
				return null;
			}
		}

		public static string HostName
		{
			get { return System.Net.Dns.GetHostName(); }
		}

		/// <summary>
		/// Alias of UniqLocationID.
		/// </summary>
		public static string UniqID
		{
			get { return UniqLocationID; }       
		}

		public static string UniqLocationID
		{
			get
			{
                // The location service is looked up again on each read.
                ISctLocationService locationService = SctServiceContainer.Instance.GetService<ISctLocationService>();

                return locationService.GetUniqLocationId();
			}
		}

        /// <summary>Base url de l'application</summary>
		public static string BaseUrl
		{
		    get
		    {
                ISctLocationService locationService = SctServiceContainer.Instance.GetService<ISctLocationService>();

                return locationService.BaseUrl;
            }
		}

        /// <summary>
        /// Starts as Guid.Empty until it is set.
        /// </summary>
        private static Guid _uniqGuid = Guid.Empty;

        public static Guid UniqGuid
        {
            get
            {
                return VallaraHttpApplication._uniqGuid;
            }
            set
            {
                VallaraHttpApplication._uniqGuid = value;
            }
        }

		/// <summary>
		/// Uses reflection to reach HttpRuntime's non-public runtime instance and its file change
		/// monitor, then calls that monitor's non-public Stop method.
		/// </summary>
		internal static class HttpInternals
		{
			private static readonly FieldInfo s_TheRuntime = typeof(HttpRuntime).GetField("_theRuntime", BindingFlags.NonPublic | BindingFlags.Static);
			private static readonly FieldInfo s_FileChangesMonitor = typeof(HttpRuntime).GetField("_fcm", BindingFlags.NonPublic | BindingFlags.Instance);
			private static readonly MethodInfo s_FileChangesMonitorStop = s_FileChangesMonitor.FieldType.GetMethod("Stop", BindingFlags.NonPublic | BindingFlags.Instance);

			private static object HttpRuntime
			{
				get { return s_TheRuntime.GetValue(null); }
			}

			private static object FileChangesMonitor
			{
				get { return s_FileChangesMonitor.GetValue(HttpRuntime); }
			}

			public static void StopFileMonitoring()
			{
				s_FileChangesMonitorStop.Invoke(FileChangesMonitor, null /* No parameters */ );
			}
		}

		/// <summary>
		/// Each method receives the application, the request (null at session end), the context,
		/// and the original event arguments.
		/// </summary>
		public interface PrinoraHttpApplicationFilter
		{
			void Application_AcquireRequestState(VallaraHttpApplication app, HttpRequest request, HttpContext context, object sender, EventArgs e);
			void Application_PreSendRequestHeaders(VallaraHttpApplication app, HttpRequest request, HttpContext context, object sender, EventArgs e);

			void Application_BeginRequest(VallaraHttpApplication app, HttpRequest request, HttpContext context, object sender, EventArgs e);
			void Application_EndRequest(VallaraHttpApplication app, HttpRequest request, HttpContext context, object sender, EventArgs e);

			void Session_Start(VallaraHttpApplication app, HttpSessionState session, HttpRequest request, HttpContext context, object sender, EventArgs e);
			void Session_End(VallaraHttpApplication app, HttpSessionState session, HttpRequest request, HttpContext context, object sender, EventArgs e);
		}
	}
}

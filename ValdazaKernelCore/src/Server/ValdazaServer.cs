/*
 * Acts as the single process-wide coordinator that turns incoming connector requests into rendered
 * output for registered masters and their sites. A master is registered once and then lazily
 * loaded into a resource manager, whose global compile context is built first. Sites are created
 * on their first request, and each gets a compile context derived from the master's global one;
 * sessions are keyed per site. Request handling loads the master and site, checks for reloads,
 * reports any stored failure and then renders the session, with the current session tracked per
 * thread. Failures are cached per master#site key so they are reported instead of retried, and the
 * Clean and Invalidate methods tear these caches down.
 */
using System;
using System.Collections.Specialized;
using System.Collections;
using System.IO;
using System.Text;
using System.Web;
using System.Windows.Forms;

using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.Core;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.ResourceManager;
using Valdaza.Kernel.Core.Variable;

using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Http;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Util;
using Valdera.Kernel.Web;
using Valdera.Kernel.Web.Mail;
using Valdera.Desktop.Web;

using Valdaza.Kernel.Core.Resource;
using System.Security.Principal;

using Valdaza.Kernel.Core.Render;

using Valdera.Kernel.Diagnostics;
using Valdaza.Kernel.Tools.Log;
using Valdaza.Kernel.Tools.Config;

using ValdazaCoreStrings = Valdaza.Kernel.Core.CoreStrings;


//---------------------------------
//
//	ValdazaServer
//
//---------------------------------
namespace Valdaza.Kernel.Core.Server
{
	#region ValdazaServer ...
	/// <summary>
	/// Implements the web server notify and session handler interfaces: OnGet and OnPost feed the
	/// internal web server, while OnSessionEnd, GetSessionList and InvalidateSession let the
	/// session registry drive this server's session table.
	/// </summary>
	public sealed class ValdazaServer : IVallaraWebServerNotify, ISessionHandler
	{
		//----------------------------------
		// Type
		//----------------------------------
		public delegate void CheckReloadDelegate(bool hasReload, object[] parameters);

		//----------------------------------
		// Singleton
		//----------------------------------
		static ValdazaServer _valdazaServer = null;

		//----------------------------------
		// Data Members
		//----------------------------------
		public static String DESIGN_SESSION_ID = "DesignSession";

		public static Valdera.Kernel.Domains.VallaraCSharpObject.Domain DefaultDomain = new Valdera.Kernel.Domains.VallaraCSharpObject.Domain(typeof(ValdazaServer));

		private StringBuilder _debugBuff;
		private RenderEngine _renderEngine;

		/// <summary>
		/// Sites keyed by lowercased site name; every reader and writer lowercases before lookup,
		/// so "Shop" and "shop" share one entry.
		/// </summary>
		VallaraHashtable _siteCache = new VallaraHashtable();
		/// <summary>
		/// Sessions keyed by the composed session key (see TryGetSession); all access goes through
		/// its SyncRoot.
		/// </summary>
		VallaraHashtable _sessions = new VallaraHashtable();
		/// <summary>
		/// Compile contexts keyed "master#site#" for master and site contexts and
		/// "master#site#sessionKey" for session contexts, so the cleanup methods can select entries
		/// by string matching.
		/// </summary>
		VallaraHashtable _progCompileContextCache = new VallaraHashtable();
		/// <summary>
		/// First stored failure per "master#site" key, where "_global" as the site stands for the
		/// master itself; an entry blocks master init outside design mode and is what
		/// _handleException reports.
		/// </summary>
		VallaraHashtable _exceptionCache = new VallaraHashtable();
		/// <summary>
		/// One resource manager per master key, created and initialized by GetResourceManager.
		/// </summary>
		VallaraHashtable _resourceManagers = new VallaraHashtable();

		/// <summary>
		/// _registeredMasters and _worldTable are built on this lock in the constructor; the same
		/// lock also serializes registration and the full cleanup paths.
		/// </summary>
		VallaraHashtable _registeredMasters;
		VallaraLock _registrationLock = new VallaraLock();

		/// <summary>
		/// Drives how InitSite composes site folder paths; InitGlobalSite switches it to NoSite.
		/// </summary>
		ValdazaServerModeEnum _serverMode = ValdazaServerModeEnum.MultiSite;
		/// <summary>
		/// Session limit read by _canCreateSession: a negative value means unlimited, zero refuses
		/// every new session, and a positive value caps the number of authorized sessions.
		/// </summary>
		int _maxSessions = -1;

		/// <summary>
		/// Both flags start from the environment and can be toggled at runtime through the
		/// properties or the debug banner.
		/// </summary>
		bool _isMasterReadOnly = ValdazaEnvironment.IsMasterReadOnly;
		bool _fullMasterOverload = ValdazaEnvironment.FullMasterOverload;

		VallaraHashtable _worldTable;
		ValdazaNotify _notify;
		ValdazaEventHandler _eventHandler;

		/// <summary>
		/// Maps the current managed thread id, as a string, to the session being rendered on that
		/// thread; the Session setter fills it and RemoveSession() empties it.
		/// </summary>
		VallaraHashtable _threadSession;
		VallaraServlet.Handler _handler;
		VallaraServlet.Handler _debugHandler;

		ValdazaCounter _counters;
		ValdazaWorld _world;
		bool _isDesignMode;

		VallaraHashtable _compileContextExtender;
		VallaraHashtable _engineExtender;
		VallaraStringResourceDelegate _notAuthorizedMessage;
		VallaraStringResourceDelegate _overSessionMessage;
		bool _noEncode;

		VallaraWebServer _webServer;
		ValdazaInternalHttpConnector _internalHttpCnx;
		string _internalMasterKey;

		/// <summary>
		/// Source of the random prefix in GetNewSession keys; seeded in Init.
		/// </summary>
		System.Random _randGen;


		System.Windows.Forms.Form _externalForm;

		/// <summary>
		/// Allocation snapshot kept between debug banner calls, so a CACHEREPORT request can reuse
		/// what MEMREPORT or CACHEREPORTR captured.
		/// </summary>
		VallaraMemory.GlobalInfo _glb;

		/// <summary>
		/// Optional cache registered from outside; every use checks it for null first.
		/// </summary>
		ISecondaryCache _secCache;

		//----------------------------------
		// constructor
		//----------------------------------
		private ValdazaServer()
		{
			// The registered-masters table and the world table share the registration lock, so
			// locking _registrationLock also guards them.
			_registeredMasters = new VallaraHashtable(_registrationLock);
			_worldTable = new VallaraHashtable(_registrationLock);

			if (ValdazaEnvironment.MonitorPerformance)
			{
				VallaraValdazaPerfMonitor.Initialize();
			}

			// Registering as session handler lets the registry call OnSessionEnd and
			// InvalidateSession, which remove sessions from this server.
			PrinoraSessionHandlerRegistry.RegisterSessionHandler(this);
		}

		public String LocalTempFile
		{
			get
			{
				// Only valid after StartInternalWebServer has created the internal connector.
				return _internalHttpCnx.LocalOutputPath;
			}
		}

		//----------------------------------
		// load data
		//----------------------------------
		private void Init()
		{
			// Server-wide counters exist only when counters are enabled; the Counters property
			// returns null otherwise.
			if (ValdazaEnvironment.CountersEnabled)
			{
				// init server counters
				_counters = new ValdazaCounter(null);
			}

			// init buffer
			_debugBuff = new StringBuilder();
			// The render engine receives this server here; EndInit finishes it later.
			_renderEngine = new RenderEngine(this);

			// init session table that holds session for each thread
			_threadSession = new VallaraHashtable();

			// init world table that holds the loaded world key
			_world = new ValdazaWorld();
			// The world is initialized here and finalized later by EndInit through
			// EndWorldDefinition.
			_world.Init();

			// Customizable Manager

			VallaraCustomizableManager customMgr = VallaraCustomizableManager.Instance;
			// Any previous property set is cleared before this fixed list is added, and Freeze
			// runs only after all of them are in; the numeric arguments are passed through as
			// given.
			customMgr.ClearProperties();
			customMgr.AddProperties(ValdazaResourceStrings.SITENAME, 1048576, "_global", 128);
			customMgr.AddProperties(ValdazaResourceStrings.VERSIONSECKEY, 524288, null, 64);
			customMgr.AddProperties(ValdazaResourceStrings.DEVICE, 262144);
			customMgr.AddProperties(ValdazaResourceStrings.VERSION, 131072);
			customMgr.AddProperties(ValdazaResourceStrings.LANGUAGE, 65536);
			customMgr.AddProperties(ValdazaResourceStrings.LANGUAGE_COUNTRY, 32768);
			customMgr.AddProperties(ValdazaResourceStrings.LANGUAGE_VARIANT, 16384);

			customMgr.AddProperties(ValdazaResourceStrings.THEME_NAME, 8192, null, 4096);
			customMgr.AddProperties(ValdazaResourceStrings.THEME_COLOR, 2048, FileManager.FileManager.DIR_DEFAULT, 1024);
			customMgr.Freeze();

			// init extender manager
			_compileContextExtender = new VallaraHashtable();
			_engineExtender = new VallaraHashtable();
			
            // Seeds the generator from the current tick count, which the cast truncates to an int.
            _randGen = new System.Random((int)System.DateTime.Now.Ticks);

			// Runs Verify on each element factory once, when the server is created.
			ValdazaElement.FACTORY.Verify();
			ValdazaConditionalElement.FACTORY.Verify();
			ValdazaRenderActionElement.FACTORY.Verify();
			ValdazaRenderChainedElement.FACTORY.Verify();
			ValdazaRenderContainerElement.FACTORY.Verify();
			ValdazaRenderElement.FACTORY.Verify();
			ValdazaResource.FACTORY.Verify();

            // The application filter is installed unless the environment disables it.
            if (!ValdazaEnvironment.DisableApplicationFilter)
		        VallaraHttpApplication.RegisterHttpApplicationFilter(new ValdazaHttpApplicationFilter());
		}

		public void RegisterExternalForm(System.Windows.Forms.Form form)
		{
            _externalForm = form;
		}

        public System.Windows.Forms.Form ExternalForm
		{
			get
			{
                return _externalForm;
			}
		}

		public Boolean IsDesignMode
		{
			get {return _isDesignMode;}
			set {_isDesignMode = value;}
		}
		/// <summary>
		/// The static shortcuts go through Server, so reading them creates and initializes the
		/// singleton if needed.
		/// </summary>
		public static Boolean IsDesignModeS
		{
			get { return Server.IsDesignMode; }
		}
		public Boolean NoEncode
		{
			get {return _noEncode;}
			set {_noEncode = value;}
		}
		public static Boolean NoEncodeS
		{
			get { return Server.NoEncode; }
		}

		/// <summary>
		/// Write-only; InitGlobalSite sets it to NoSite before its site is created.
		/// </summary>
		public ValdazaServerModeEnum ServerMode
		{
			set {_serverMode = value;}
		}

		/// <summary>
		/// Registers with usePrefixDir defaulting to true.
		/// </summary>
		public void Register(string localBase, string urlBase, string mainFile, string masterKey, MasterEventCB cb)
		{
			Register(localBase, urlBase, mainFile, masterKey, cb, true);
		}


		
		/// <summary>
		/// Validates the three required paths, records the master's info once and then loads it by
		/// asking for its resource manager. A second registration with the same key is ignored, and
		/// the info passed with it is discarded. Timing tasks are closed and dumped in finally,
		/// even when validation throws.
		/// </summary>
		public void Register(string localBase, string urlBase, string mainFile, string masterKey, MasterEventCB cb, bool usePrefixDir)
		{
			if (ValdazaEnvironment.TimingMonitor)
			{
				VallaraMonitor.GetMonitor("startup").StartTask("Register", null);
			}

			VallaraLog.Debug("Register : localBase = '" + localBase + "' urlBase = '" + urlBase + "' mainFile = '" + mainFile + "' usePrefixDir = '" + usePrefixDir +"'");

			try
			{
				if (localBase == null)
					throw new VallaraException(EngineLocalizedStringsBase.ERR_LOCALBASE_MISS);
				if (urlBase == null)
					throw new VallaraException(EngineLocalizedStringsBase.ERR_URLBASE_MISS);
				if (mainFile == null)
					throw new VallaraException(EngineLocalizedStringsBase.ERR_MAINFILE_NULL);

				// _register returns false when the key is already present, so only the first
				// caller's paths and callback are kept.
				Boolean doLoad = _register(masterKey, new ValdazaMasterInfo(masterKey, localBase, urlBase, mainFile, cb, usePrefixDir));
				if (!doLoad)
				{
					VallaraLog.Debug("Master Already register : " + masterKey);
					return;
				}
			
				// Asking for the resource manager is what loads the master: on the first request
				// it creates the manager and runs _initMaster.
				ValdazaResourceManager rm = GetResourceManager(masterKey);
			}
			finally
			{
				if (ValdazaEnvironment.TimingMonitor)
				{
					VallaraMonitor.GetMonitor("startup").EndTask("Register", null);
					VallaraMonitor.GetMonitor("startup").DumpPerf();
					VallaraMonitor.Monitor.DumpPerf();
				}
			}
		}

		/// <summary>
		/// Returns the master's resource manager and creates it on first request. Creation happens
		/// under the table lock, so only one instance per key is stored. The costly _initMaster
		/// then runs under the manager's own lock, which leaves lookups of other masters unblocked.
		/// </summary>
		public ValdazaResourceManager GetResourceManager(String masterKey)
		{
			ValdazaResourceManager rm = null;
			Boolean init = false;

			lock (_resourceManagers.SyncRoot)
			{
				rm = (ValdazaResourceManager)_resourceManagers[masterKey];
				if (rm == null)
				{
					rm = new ValdazaResourceManager(this, masterKey);
					_resourceManagers[masterKey] = rm;
					init = true;
				}
			}

			// Only the caller that created the manager initializes it.
			if (init)
			{
				lock (rm.Lock)
				{
					_initMaster(rm);
				}
			}
			return rm;
		}
		//--------------
		// Register with at least a _global.meta
		//--------------
		public void _initMaster(ValdazaResourceManager rm)
		{
			String masterKey = rm.MasterKey;

			try
			{
				ValdazaMasterInfo info = null;
				lock(_registrationLock){info = (ValdazaMasterInfo)_registeredMasters[masterKey];}

				// Outside design mode a stored master failure stops the load. The entry must first
				// be cleared, by a successful reload, CleanAll or ReloadServer, before init runs
				// again.
				if (!_isDesignMode)
				{
					// registration of this master already failed
					if (_getException(masterKey, "_global") != null)
						return;
				}
				
				// A manager can exist for a key that was never registered; it is then left
				// uninitialized.
				if(info == null)
					return;

				String mainFile = info.MainFile;
				String localBase = info.LocalBase;
				String urlBase = info.UrlBase;
				Boolean usePrefixDir = info.UsePrefixDir;

				rm.MainFile = mainFile;
				
				// The file manager is created only once per manager, from the registered local and
				// URL bases.
				if (rm.FileManager == null)
					rm.GetFileManager(localBase, urlBase, usePrefixDir);

				rm.EndInit();
				
				DisplayValdazaStateLn("");
				DisplayValdazaStateLn("========================================================");
				DisplayValdazaStateLn("Loading : "+masterKey);
				DisplayValdazaStateLn("========================================================");

				DisplayValdazaStateLn("Loading : "+masterKey);

				if (ValdazaEnvironment.TimingMonitor)
				{
					VallaraMonitor.GetMonitor("startup").StartTask("loadResources", null);
				}

				try
				{
					try
					{
						// load resources
						rm.LoadResourceFile(mainFile, "_global", true);

						// perform end of initialization
						rm.EndMasterInit();
					}
					catch(VallaraException ex)
					{
						// Wraps load failures with the paths involved, so the stored exception
						// names the failing master.
						throw new VallaraException(ex, "error registering master : localBase("+localBase+") masterKey("+ masterKey+") mainFile("+mainFile+")");
					}
				}
				finally
				{
					if (ValdazaEnvironment.TimingMonitor)
					{
						VallaraMonitor.GetMonitor("startup").EndTask("loadResources", null);
					}
				}
				// Update compilation stage
				DisplayValdazaStateLn("");
				DisplayValdazaStateLn("=====================================================================================");
				DisplayValdazaStateLn("Update the RM State");
				DisplayValdazaStateLn("=====================================================================================");
				DisplayValdazaStateLn("");

				DisplayValdazaStateLn("Update the RM State");

				// Creating the master's _global compile context here is what lets
				// _getProgCompileContext derive site contexts from it later.
				ProgCompileContext ctx = GetProgCompileContext(masterKey, null);

				if (ValdazaEnvironment.TimingMonitor)
				{
					VallaraMonitor.GetMonitor("startup").StartTask("postLoad", null);
				}
				try
				{
					rm.Compile(ctx, true);
				}
				finally
				{
					if (ValdazaEnvironment.TimingMonitor)
					{
						VallaraMonitor.GetMonitor("startup").EndTask("postLoad", null);
					}
				}
                
				VallaraMemory.TrimWorkingSet();
			}
			catch (Exception ex)
			{
				VallaraLog.Exception(ex);
				VallaraException vallaraEx = new VallaraException(ex, "an error occured during master registration for :" + masterKey);
				// _setException keeps the first failure, so a later failure for the same master
				// does not replace it.
				_setException(masterKey, "_global", vallaraEx);
                
				if (_isDesignMode)
					throw vallaraEx;
			}
		}



		//----------------------------------
		// site management
		//----------------------------------

							 


		public int MaxSessions
		{
			get{return _maxSessions;}
			set{_maxSessions = value;}
		}	
		
		// these method is used to generate a request for the site
		public void ProcessMailRequest(String mailFrom, String mailTo, String pageName)
		{
			// The overloads fill in a missing cc, hidden copy and subject with null, and a missing
			// device with "html".
			ProcessMailRequest(mailFrom, mailTo, null, null, null, pageName, "html");
		}
		public void ProcessMailRequest(String mailFrom, String mailTo, String pageName, String device)
		{
			ProcessMailRequest(mailFrom, mailTo, null, null, null, pageName, device);
		}

		public void ProcessMailRequest(String mailFrom, String mailTo, String mailCc, String mailIcc, String mailSubject, String pageName)
		{
			ProcessMailRequest(mailFrom, mailTo, mailCc, mailIcc, mailSubject, pageName, "html");
		}
		/// <summary>
		/// Renders a page of the current thread's session and sends it as mail. An invalid sender
		/// or recipient skips rendering entirely, while invalid cc or icc addresses are reported
		/// but the mail is still rendered. Problems are collected into a report that is mailed back
		/// to the sender when the sender address is valid. The summary is left in
		/// session.ErrorMessage, which ends up empty when nothing failed.
		/// </summary>
		public void ProcessMailRequest(String mailFrom, String mailTo, String mailCc, String mailIcc, String mailSubject, String pageName, String device)
		{
			// Requires a current session: CurrentSession is the one set by ProcessValdazaRequest
			// for the running thread, or the design session.
			ValdazaSession session = CurrentSession;
			ValdazaSite site = session.Site;

			// in case where email should not be displayed
			ValdazaMailConnector httpCx = null;

			String cErrMsg = "";
			String errorDetails = "";
			String errorReport = "";

			try
			{
				// Any failure of this constructor is treated as an invalid from/to address; httpCx
				// stays null and no rendering happens.
				httpCx = new ValdazaMailConnector(mailFrom, mailTo, session);
			}
			catch(Exception)
			{
				// email for from and to are validated
				VallaraLog.Warning("INVALID_EMAIL", ValdazaCoreStrings.ValdazaCoreStringsBase.InvalidEmail + "(from/to):" + mailFrom + "/" + mailTo + "/" + site.SiteName);

				// Each failing check assigns the same text to cErrMsg, so it appears once whatever
				// the number of failures, while errorDetails gains one line per failure.
				cErrMsg = ValdazaCoreStrings.ValdazaCoreStringsBase.EmailFail +".\n";
				errorDetails = errorDetails + ValdazaCoreStrings.ValdazaCoreStringsBase.InvalidEmail +" : "
					+ ValdazaCoreStrings.ValdazaCoreStringsBase.From + "/" + ValdazaCoreStrings.ValdazaCoreStringsBase.To +"=" 
					+ mailFrom + "/" + mailTo +".\n";
			}
			 
			if (httpCx != null)
			{
				httpCx.Device = device;

				//Cc  is validated
				try
				{
					httpCx.SetCc(mailCc);
				}
				catch (Exception)
				{
					VallaraLog.Warning("INVALID_EMAIL", ValdazaCoreStrings.ValdazaCoreStringsBase.InvalidEmail + "(cc):" + mailCc + "/" + site.SiteName);

					cErrMsg = ValdazaCoreStrings.ValdazaCoreStringsBase.EmailFail +".\n";
					errorDetails = errorDetails
						+ ValdazaCoreStrings.ValdazaCoreStringsBase.InvalidEmail
						+ " : " + ValdazaCoreStrings.ValdazaCoreStringsBase.Cc + "/" + mailCc +".\n";
				}
			
				//icc is validated
				try
				{
					httpCx.SetIcc(mailIcc);
				}
				catch (Exception)
				{
					VallaraLog.Warning("INVALID_EMAIL", ValdazaCoreStrings.ValdazaCoreStringsBase.InvalidEmail + "(icc):" + mailIcc + "/" + site.SiteName);

					cErrMsg = ValdazaCoreStrings.ValdazaCoreStringsBase.EmailFail +".\n";
					errorDetails = errorDetails 
						+ ValdazaCoreStrings.ValdazaCoreStringsBase.InvalidEmail
						+ " : " + ValdazaCoreStrings.ValdazaCoreStringsBase.ICc + "/" + mailIcc  +".\n";
				}
			
				httpCx.SetSubject(mailSubject);
				
				// get page name 
				if (pageName == null)
					pageName = session.CurrentPageName;

				// A null page name means resending the page the session is currently on. The
				// session context is pushed before Page is switched and popped in finally, so the
				// interactive page state is restored even if the render throws.
				try
				{
					// set current page to be sent
					session.PushContext();
					session.SetProperties("Page", pageName);
	
					// Goes through the normal request path with a mail connector. That path lets
					// mail connectors through even when the session's render lock is taken, and it
					// does not clear the thread's session afterward.
					ProcessValdazaRequest(httpCx, site.SiteName, site.MasterKey);
				}
				finally
				{
					session.PopContext();
					
					httpCx.Close();			
				}
			}

			if (!String.IsNullOrEmpty(errorDetails))
			{
				errorReport += errorDetails;
			}

			// An empty recipient adds a line to the report mailed back, but not to
			// session.ErrorMessage.
			if (String.IsNullOrEmpty(mailTo))
			{
				errorReport = errorReport + ValdazaCoreStrings.ValdazaCoreStringsBase.NoRecipient + "\n";
			}

			// display to email sender
			if (!String.IsNullOrEmpty(errorReport) && VallaraString.IsValidEmail(mailFrom))
			{
				// The report is sent only when the sender address is valid, because that address
				// becomes the recipient.
				_sendErrorMessage(mailSubject+cErrMsg, errorReport, mailFrom);
				
				String sitename = "";
				if (session.Site != null)
					sitename = session.Site.SiteName;
				
				VallaraLog.Warning("SEND_EMAIL_ERROR", errorReport + " - mailFrom-To:" + mailFrom +  
					" ValdazaServer.ProcessMailRequest() - sitename:" + sitename);
			}

			// Set on every call; when all checks pass, both parts are empty strings.
			session.ErrorMessage = cErrMsg + errorDetails;
		}


		/// <summary>
		/// Mails the body to a single address; sending failures are logged and swallowed, so error
		/// reporting does not throw into the caller.
		/// </summary>
		private void _sendErrorMessage(String subject, String body, String to)
		{
			try
			{
				VallaraMailMessage mailMessage = new VallaraMailMessage();
				mailMessage.Subject = subject;
				mailMessage.Body = body;
				mailMessage.From = to; // From should be set the same as To to pass postfix check
				mailMessage.To = to;

				VallaraMailSender.Send_s(mailMessage, true);
			}
			catch (Exception ex)
			{
				VallaraLog.Exception(ex);
				VallaraLog.Error("_sendErrorMessage", "_sendErrorMessage Subject " + subject + " From " + to + " to " + to);
				VallaraLog.Error("_sendErrorMessage", "_sendErrorMessage body " + body);
			}
		}
		//---------------
		// handle the request
		//---------------
		public void ProcessValdazaRequest(ValdazaConnector httpCx, String siteName, String masterKey)
		{
			// Handles one request for a master's site. It makes sure the master and site are
			// loaded, sets the connector's local site path, gets the session, runs the reload
			// check, reports any stored failure and then renders under the session's render lock.
			// The connector is flushed and closed on success and only flushed on failure. The
			// perf-monitor process entry is left in the outer finally in every case.
			ValdazaSite valdazaSite = null;
			ValdazaSession session = null;
			ValdazaResourceManager rm;

			try
			{
				try
				{
					VallaraValdazaPerfMonitor.EnterProcess(VallaraValdazaPerfMonitor.ProcessId.RenderProcess, siteName);
					DateTime before = DateTime.Now;
					
					// Loads the master on first use; an init failure is not thrown here but stored
					// as the _global exception that is checked next.
					rm = GetResourceManager(masterKey);

					// Sites are initialized only for a master with no stored failure, so
					// valdazaSite stays null when the master failed.
					if (_getException(masterKey, "_global") == null)
					{
						valdazaSite = InitSite(masterKey, siteName);
					}

					if (ValdazaEnvironment.TimingMonitor)
					{
						VallaraMonitor.GetMonitor("processRequest").ResetMonitor();
						VallaraMonitor.Monitor.ResetMonitor(); // useless in this case

						VallaraMonitor.GetMonitor("processRequest").StartMonitorSection("processServerRequest", false);
						VallaraMonitor.GetMonitor("processRequest").StartTask("processServerRequest", null);
					}

					try
					{
						// get user agent
						String userAgent = null;
						userAgent = httpCx.UserAgent;
						
						if (valdazaSite != null)
						{
							httpCx.LocalSitePath = valdazaSite.LocalPath;
						}
						else
						{
							// Without a site, uploads go to a per-master folder under the master's
							// main path, built from "\\Upload\\_valdaza_" plus the master key.
							httpCx.LocalSitePath = rm.FileManager.GetRegisterLocalPath("main") + "\\Upload\\_valdaza_" + masterKey;
						}

						if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
							VallaraLog.DataLog("VALDAZA", "ProcessValdazaRequest::GetSession");

						if (valdazaSite != null)
						{
							session = GetSession(httpCx);
						}

						if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
							VallaraLog.DataLog("VALDAZA", "ProcessValdazaRequest::CheckReload");

						// With no site, the master itself is checked under the resource manager's
						// lock, with a null session.
						CheckReload(rm, valdazaSite, session, masterKey);

						if ((httpCx) is ValdazaInternalHttpConnector)
						{
							session.CleanDirtyFile();
						}

						// With no incoming exception this only reports stored failures. It returns
						// false after writing an error page for a master failure, and true when
						// there is no failure or when a site failure can be attached to the
						// session.
						Boolean isOk = _handleException(null, httpCx, masterKey, valdazaSite, session, false);

						if (isOk)
						{
							if (userAgent != null)
								session.LoadDeviceCaps(userAgent);

							// check if the device supports valdaza
							if (session.DeviceCapabilities.IsSupportEngine())
							{
								// Publishes the session for this thread so CurrentSession works
								// during rendering; the finally block below removes it.
								this.Session = session;

								try
								{
									
									if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
										VallaraLog.DataLog("VALDAZA", "ProcessValdazaRequest::ProcessRequestBegin");

									// only one process by session
									if (!session.RenderingLock.IsAcquired)
									{
										// Only one render runs per session: a free lock is taken
										// and held for the whole render. A busy lock rejects the
										// request with a "not available" page, except for mail
										// connectors, which typically come from ProcessMailRequest
										// using the session of a render already running on this
										// thread.
										lock (session.RenderingLock)
										{
											session.ProcessRequest(httpCx);
										}
									}
									else
									{
										if ((httpCx) is ValdazaMailConnector)
										{
											session.ProcessRequest(httpCx);
										}
										else
										{
											String message = ValdazaCoreStrings.ValdazaCoreStringsBase.NotAvaible;

											httpCx.Write(MkError(message, message, httpCx));
										}
									}
									if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
										VallaraLog.DataLog("VALDAZA", "ProcessValdazaRequest::ProcessRequestEnd");
								}
								finally
								{
									// A mail render runs nested inside another request on the same
									// thread, so its thread-session entry is left in place for the
									// outer render.
									if (!((httpCx) is ValdazaMailConnector))
									{
										RemoveSession();
									}
								}
							}
							else
							{
								String message = ValdazaCoreStrings.ValdazaCoreStringsBase.BrowserNotSupport;

								httpCx.Write(MkError(message, message, httpCx));
							}
						}
					}
					finally
					{
						if (ValdazaEnvironment.TimingMonitor)
						{
							VallaraMonitor.GetMonitor("processRequest").EndTask("processServerRequest", null);
							VallaraMonitor.GetMonitor("processRequest").StopMonitorSection("processServerRequest");
						}
					}

					if (ValdazaEnvironment.TimingMonitor)
					{
						VallaraMonitor.GetMonitor("processRequest").DumpPerf();
						VallaraMonitor.GetMonitor("startup").DumpPerf();
						VallaraMonitor.Monitor.DumpPerf();
					}

					httpCx.Flush();
					httpCx.Close();

					// Elapsed wall time in whole milliseconds, e.g. 250.7 ms gives 250, added to
					// the session's page counter.
					TimeSpan t = (DateTime.Now - before);
					long hitTime = (long) (t.TotalMilliseconds);

					//////////////////////////////////////////
					// count
					//////////////////////////////////////////
					if (session != null)
					{
						ValdazaCounter sessionCounter = session.Counters;

						if (sessionCounter != null)
						{
							sessionCounter.AddPageRequest(hitTime);
						}
					}
				}
				catch(Exception ex)
				{
					//---------------------------------------
					// handle the exception
					//---------------------------------------
					_handleException(ex, httpCx, masterKey, valdazaSite, session, true);

					// The exception is reported through _handleException with forceExceptionOut
					// true, so a site-level failure with a session is both stored in
					// session.Message and written out; the connector is flushed but not closed
					// here.
					httpCx.Flush(); 
				}
			}
			finally
			{
				VallaraValdazaPerfMonitor.LeaveProcess(VallaraValdazaPerfMonitor.ProcessId.RenderProcess, siteName);
			}
		}


		/// <summary>
		/// Variant for edit requests on an already known site. It skips master loading, the reload
		/// check and the render lock, and returns silently when there is no site or no session for
		/// the connector. Timing output is dumped only after the finally, so an exception skips it.
		/// </summary>
		public void ProcessValdazaEditRequest(ValdazaConnector httpCx, ValdazaSite valdazaSite)
		{
            if (ValdazaEnvironment.TimingMonitor)
			{
				VallaraMonitor.GetMonitor("processRequest").ResetMonitor();
				VallaraMonitor.Monitor.ResetMonitor(); // useless in this case

				VallaraMonitor.GetMonitor("processRequest").StartMonitorSection("processServerRequest", false);
				VallaraMonitor.GetMonitor("processRequest").StartTask("processServerRequest", null);
			}

			try
			{
				if (valdazaSite == null)
					return;

				// get user agent
				String userAgent = httpCx.UserAgent;

				String masterKey = valdazaSite.MasterKey;

				ValdazaSession session = GetSession(httpCx);

				if (session == null)
					return;

				Boolean isOk = _handleException(null, httpCx, masterKey, valdazaSite, session, false);

				if (isOk)
				{
					if (userAgent != null)
						session.LoadDeviceCaps(userAgent);

					this.Session = session;
					
					try
					{
						session.ProcessRequest(httpCx);
					}
					finally
					{
						RemoveSession();
					}
				}		
			}
			finally
			{
				if (ValdazaEnvironment.TimingMonitor)
				{
					VallaraMonitor.GetMonitor("processRequest").EndTask("processServerRequest", null);
					VallaraMonitor.GetMonitor("processRequest").StopMonitorSection("processServerRequest");
				}
			}

			if (ValdazaEnvironment.TimingMonitor)
			{
				VallaraMonitor.GetMonitor("processRequest").DumpPerf();
				VallaraMonitor.GetMonitor("startup").DumpPerf();
				VallaraMonitor.Monitor.DumpPerf();
			}
		}

		//----------------------------------
		// CheckReload
		//----------------------------------
		public void CheckReload(ValdazaResourceManager rm, ValdazaSite valdazaSite, ValdazaSession session, String masterKey)
        {
			// Default form: allows post-load bypass and passes no callback.
			CheckReload(rm, valdazaSite, session, masterKey, true, null, null);
		}
		
		/// <summary>
		/// Checks whether the master or site resources changed and lets the resource manager reload
		/// them. A null site means the master's global context and the manager's lock are used;
		/// otherwise the site's context and lock are used. The caller's callback and parameters are
		/// wrapped into a two-element array for _checkStateDelegate. That delegate also receives
		/// any exception CheckState throws, so errors become stored exceptions rather than
		/// propagating.
		/// </summary>
		public void CheckReload(ValdazaResourceManager rm, ValdazaSite valdazaSite, ValdazaSession session, String masterKey, Boolean mayBypassPostload, CheckReloadDelegate ckDelegate, Object[] parameters)
		{
			ProgCompileContext ctx = null;
			String siteName = null;
			VallaraLock lockNr = null;

			if (valdazaSite == null)
			{
				ctx = GetProgCompileContext(masterKey, null);
				lockNr = rm.Lock;

				if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
					VallaraLog.DataLog("VALDAZA", "ValdazaServer::CheckReload for master");
			}
			else
			{
				ctx = valdazaSite.ProgCompileContext;
				siteName = valdazaSite.SiteName;
				lockNr = valdazaSite.SiteLock;

				if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
					VallaraLog.DataLog("VALDAZA", "ValdazaServer::CheckReload for site: " + valdazaSite.SiteName);
			}

			lock (lockNr)
			{
				try
				{
					rm.CheckState(valdazaSite, siteName, session, masterKey, ctx, mayBypassPostload, _checkStateDelegate, new Object[] { ckDelegate, parameters });
				}
				catch (Exception ex)
				{
					_checkStateDelegate(siteName, session, masterKey, false, ex, new Object[] { ckDelegate, parameters });
				}
			}
		}
		
		/// <summary>
		/// Result handler for CheckState. It unwraps {callback, parameters}. On failure it replaces
		/// the stored exception: a site failure clears the site and master entries and stores a
		/// site exception, a master failure stores a fresh master one, and the callback gets false.
		/// On success with a reload it notifies, invalidates the session in design mode and clears
		/// the master and site entries before calling back.
		/// </summary>
		private void _checkStateDelegate(String siteName, ValdazaSession session, String masterKey, Boolean reloadDone, Exception ex, Object[] parameters)
		{
			if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
				VallaraLog.DataLog("VALDAZA", "ValdazaServer::_checkStateDelegate : " + siteName);

			CheckReloadDelegate ckDelegate = null;
			
			if (parameters != null)
			{
				ckDelegate = (CheckReloadDelegate)parameters[0];
				parameters = (Object[])parameters[1];
			}

			if (ex != null)
			{
				// there is a problem wih the compile buy keep
				// successively old object
				VallaraLog.Exception(ex);

				// Clearing first is needed because _setException never overwrites an existing
				// entry.
				if (siteName != null)
				{
					// site problem
					_clearException(masterKey, siteName);
					_clearException(masterKey, "_global");

					_setException(masterKey, siteName, new VallaraException(ex, EngineLocalizedStringsBase.ERR_SITE_RECOMPILATION + " : " + siteName));
				}
				else
				{
					// Master problem
					_clearException(masterKey, "_global");
					_setException(masterKey, "_global", new VallaraException(ex, EngineLocalizedStringsBase.ERR_MASTER_RECOMPILATION + " : " + masterKey));
				}

				if (ckDelegate != null)
				{
					ckDelegate(false, parameters);
				}
			}
			else
			{
				// NOTIFY CHANGE
				if (reloadDone && _notify != null)
					_notify.NotifyChange(null);

				// IN DESIGN MODE : FORCE RECONSTRUCTION OF THE WORLD
				if (_isDesignMode)
				{
					if (reloadDone && session != null)
					{
						session.Invalidate();
					}
				}

				// Without a reload, exceptions stored earlier stay in place.
				if (reloadDone)
				{
					_clearException(masterKey, "_global");

					if (siteName != null)
					{
						_clearException(masterKey, siteName);
					}
				}
				
				if (ckDelegate != null)
				{
					ckDelegate(reloadDone, parameters);
				}
			}

		}

		/// <summary>
		/// Lookups lowercase the name, matching how InitSite stores sites.
		/// </summary>
		private ValdazaSite _lookupSite(String siteName)
		{
			ValdazaSite site = null;
            
			lock (_siteCache.SyncRoot)
			{
				site = (ValdazaSite)_siteCache[siteName.ToLower()];
			}

			return site;
		}
		
		/// <summary>
		/// Removes the site entry and its counter object and republishes the in-memory site count,
		/// all under the site table lock.
		/// </summary>
		private void _removeSite(String siteName)
		{
        	ValdazaSite site = null;

			lock (_siteCache.SyncRoot)
			{
				site = (ValdazaSite)_siteCache[siteName.ToLower()];

				if (ValdazaEnvironment.CountersEnabled && site != null)
				{
					site.Counters.RemoveObject(site);
				}

				_siteCache.Remove(siteName.ToLower());

				VallaraValdazaPerfMonitor.SetSiteInMemoryCount(_siteCache.Count);
			}
        }

		//-------------
		// obtain valdazaSite only if valdazaSite is initialized
		//-------------
		public ValdazaSite InitGlobalSite(String masterKey)
		{
			// Switches the whole server to NoSite mode, so later site initialization registers no
			// folders, and then initializes the master's "_global" site.
			ServerMode = ValdazaServerModeEnum.NoSite;
			return InitSite(masterKey, "_global");
		}

		/// <summary>
		/// Returns the cached site for the name, or creates and initializes it. A cached site
		/// registered under another master is invalidated and rebuilt. The table lock is held only
		/// while the entry is found or added; the slow initialization runs under the new site's own
		/// lock, so concurrent requests for the same site wait there and then receive the
		/// initialized object.
		/// </summary>
		public ValdazaSite InitSite(String masterKey, String siteName)
		{
			ValdazaSite site = null;

			Boolean initSite = false;

			lock (_siteCache.SyncRoot)
			{
				site = (ValdazaSite)_siteCache[siteName.ToLower()];

				if(site != null && site.MasterKey != null && !site.MasterKey.Equals(masterKey)){
					// Master should have been invalidated but site still have been use with another mater key
					InvalidateSite(site.SiteName);
					site = null;
				}

				if (site == null)
				{
					site = new ValdazaSite(this, siteName);

					_siteCache[siteName.ToLower()] = site;

					VallaraValdazaPerfMonitor.SetSiteInMemoryCount(_siteCache.Count);

					initSite = true;
				}
			}
            
			lock (site.SiteLock)
			{
				if (initSite)
				{
					if (_eventHandler != null)
					{
						_eventHandler.StartValdazaSite(site);
					}
					
					try
					{
						// The master key must be set before the compile context is requested,
						// because the path-building InitSite reads it from the site.
						site.MasterKey = masterKey;

						// The site context is derived from the master's _global context, and this
						// is where the master's callback registers variables on the site.
						ProgCompileContext ctx = GetProgCompileContext(masterKey, site);
						
						site.ProgCompileContext = ctx;

						// The site name doubles as the relative directory; isRel true resolves it
						// under the master's main path, and "work" is passed as the version key.
						InitSite(site, siteName, siteName, true, "work", true);

						if (_eventHandler != null)
						{
							_eventHandler.EndInitValdazaSite(site);
						}
					}
					catch (Exception ex)
					{
						// On failure the site is dropped from the cache and the failure is stored
						// under master#site, but the partially initialized object is still
						// returned; the stored exception is what _handleException reports.
						VallaraLog.Exception(ex);

						// site cannot be initiated so this site is invalidate		
						try
						{
							VallaraLog.Debug("InvalidateSite site:" + siteName);
							Server.InvalidateSite(siteName);
						}
						catch (Exception exx)
						{
							VallaraLog.Exception(exx);
							// expect exception here
						}

						_setException(masterKey, siteName, new VallaraException(ex, "An error occurs during site registration for :"+siteName));
					}
				}
				return site;
			}
		}
		
		/// <summary>
		/// Creates the site's folders and file-manager registration according to the server mode,
		/// then runs a resource check for the site and lists its resources. In OneSite and
		/// MultiSite modes the upload folder is named from the master key. In NoSite mode nothing
		/// is registered and the site's path properties are left unchanged.
		/// </summary>
		public void InitSite(ValdazaSite site, String siteName, String dir, Boolean isRel, String versionSecKey, Boolean valdazaInUpload)
		{
			if (ValdazaEnvironment.TimingMonitor)
			{
				VallaraMonitor.GetMonitor("startup").StartTask("InitSite", null);
			}

			if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
				VallaraLog.DataLog("VALDAZA", "Init Site : " + siteName);

			try
			{
				// INITIALIZE

				//--------
				// initialize the filemanager with local file:// path and http:// path
				// these path are the valid from the localhost
				//--------
				DisplayValdazaStateLn("");
				DisplayValdazaStateLn("=====================================================================================");
				DisplayValdazaStateLn("add Folder to fileManager :" + siteName);
				DisplayValdazaStateLn("=====================================================================================");
				DisplayValdazaStateLn("");

				DisplayValdazaStateLn("add Folder to fileManager :"+siteName);

				if (ValdazaEnvironment.TimingMonitor)
				{
					VallaraMonitor.GetMonitor("startup").StartTask("AddSiteFolder", null);
				}
			
				String[] sitePath = null;

				ValdazaResourceManager rm = null;

				String masterKey = site.MasterKey;
				ProgCompileContext ctx = site.ProgCompileContext;

				try
				{

					//----------
					// Initialize the sitePath
					//----------
					String upPath = null;
					String UpUrlPath = null;
					String absluteUpPath = null;
					String absluteUrlPath = null;
					String siteDir = null;
					String siteUrlDir = null;
					String DirUploadDirName = null;

					// Example: with upload dir U and master folder name V, upPath is BSc+U and
					// UpUrlPath is BSc+U+BSc+V; replacing BSc by FSc gives the URL form of the
					// same path.
					upPath = FileManager.FileManager.BSc + FileManager.FileManager.DIR_UPLOAD; 
					DirUploadDirName = FileManager.FileManager.ValdazaDirectory(masterKey);

					UpUrlPath = upPath + FileManager.FileManager.BSc + DirUploadDirName;

					// MultiSite prefixes these paths with the site directory; OneSite uses them as
					// they are.
					if (valdazaInUpload)
					{
						//-----------
						// setup absolute path
						//-----------
						if (_serverMode == ValdazaServerModeEnum.MultiSite)
						{
							// actually the site path is directly relative to domain and not to installation directory
							// in a further release, we should take that into account
							absluteUpPath = dir + upPath;
							absluteUrlPath = dir + upPath.Replace(FileManager.FileManager.BSc, FileManager.FileManager.FSc);

							siteDir = dir + UpUrlPath;

							siteUrlDir = dir + UpUrlPath.Replace(FileManager.FileManager.BSc, FileManager.FileManager.FSc);
						}
						else if (_serverMode == ValdazaServerModeEnum.OneSite)
						{
							// for file://..
							absluteUpPath = upPath;

							// for  http://
							absluteUrlPath = upPath.Replace(FileManager.FileManager.BSc, FileManager.FileManager.FSc);

							siteDir = UpUrlPath;

							siteUrlDir = UpUrlPath.Replace(FileManager.FileManager.BSc, FileManager.FileManager.FSc);
						}
						else if (_serverMode == ValdazaServerModeEnum.NoSite)
						{
						}
					}
					else
					{
						// Without the upload layout, the given directory is used as both the local
						// and the URL path.
						siteDir = dir;
						siteUrlDir = dir;

						absluteUpPath = null;
						absluteUrlPath = null;
					}

					if (_serverMode == ValdazaServerModeEnum.OneSite)
					{
						// OneSite registers the folder without consulting the resource manager
						// here.
						sitePath = RegisterSiteFolder(siteName, siteDir, siteUrlDir, isRel, masterKey, versionSecKey, site.LoadPerso);
					}
					else if (_serverMode == ValdazaServerModeEnum.MultiSite)
					{
						sitePath = RegisterSiteFolder(siteName, siteDir, siteUrlDir, isRel, masterKey, versionSecKey, site.LoadPerso);

						rm = GetResourceManager(masterKey);

						// For Upload iles
						FileManager.FileManager fm = rm.FileManager;

						if (absluteUpPath != null)
						{
							if (isRel && fm != null)
							{	
								absluteUpPath = FileManager.FileManager.AppendLocalPath(fm.GetRegisterLocalPath("main"), absluteUpPath, false);
	
								absluteUrlPath = FileManager.FileManager.AppendUrlPath(fm.GetRegisterUrlPath("main"), absluteUrlPath, false);
							}
						}

						DirEntry DNMain = fm.GetRegisterPath("main");
						String UpUrlCPath = DNMain.CanonicalUrlPath;

						if (UpUrlCPath.Equals("/"))
							UpUrlCPath = "";
						UpUrlCPath = UpUrlCPath + FileManager.FileManager.FSc + siteName + FileManager.FileManager.FSc + DirUploadDirName; 
					}
					else if (_serverMode == ValdazaServerModeEnum.NoSite)
					{
						// nothing to register
						// init already done on _global
					}
				}
				finally
				{
					if (ValdazaEnvironment.TimingMonitor)
					{
						VallaraMonitor.GetMonitor("startup").EndTask("AddSiteFolder", null);
					}
				}

				// sitePath stays null in NoSite mode, which leaves the site's paths unchanged.
				if(sitePath != null)
				{
					site.SiteLocalPath = sitePath[0];
					site.SiteUrlPath = sitePath[1];
				}

				DisplayValdazaStateLn("");
				DisplayValdazaStateLn("=====================================================================================");
				DisplayValdazaStateLn("Update the RM State");
				DisplayValdazaStateLn("=====================================================================================");
				DisplayValdazaStateLn("");

				if (ValdazaEnvironment.TimingMonitor)
				{
					VallaraMonitor.GetMonitor("startup").StartTask("postLoad2", null);
				}
				try
				{
					//----------
					// Update RM State with new local
					//----------
					rm = GetResourceManager(masterKey);
					// A check with no session and no callback brings the manager's state up to
					// date for this site's context under its new paths.
					rm.CheckState(site, siteName, null, masterKey, ctx, true, null, null);
				}
				finally
				{
					if (ValdazaEnvironment.TimingMonitor)
					{
						VallaraMonitor.GetMonitor("startup").EndTask("postLoad2", null);
					}
				}
			
				DisplayValdazaStateLn("");
				DisplayValdazaStateLn("========================================================");
				DisplayValdazaStateLn("Resource Listing");
				DisplayValdazaStateLn("========================================================");
				DisplayValdazaStateLn("");


				if (ValdazaEnvironment.TimingMonitor)
				{
					VallaraMonitor.GetMonitor("startup").StartTask("displayResource", null);
				}
				try
				{
					// display all resources
					rm.DisplayResource(site, ctx);
				}
				finally
				{
					if (ValdazaEnvironment.TimingMonitor)
					{
						VallaraMonitor.GetMonitor("startup").EndTask("displayResource", null);
					}
				}
			}
			finally
			{
				if (ValdazaEnvironment.TimingMonitor)
				{
					VallaraMonitor.GetMonitor("startup").EndTask("InitSite", null);
					VallaraMonitor.GetMonitor("startup").DumpPerf();
					VallaraMonitor.Monitor.DumpPerf();
				}
			}
        }

		/// <summary>
		/// Resolves the site's local and URL folders, creates the local folder and returns
		/// {localPath, urlPath}. The paths are made absolute under the master's main path only when
		/// isRel is set and a file manager exists; otherwise the inputs are returned as given. The
		/// folder is registered with the file manager only when mayLoadPerso is true.
		/// </summary>
		public String[] RegisterSiteFolder(String siteName, String localPath, String urlPath, Boolean isRel, String masterKey, String versionSecKey, Boolean mayLoadPerso)
		{
			String siteLocalPath = null;
			String siteUrlPath = null;

			ValdazaResourceManager rm = GetResourceManager(masterKey);
			FileManager.FileManager fm = rm.FileManager;

			if (ValdazaEnvironment.TimingMonitor)
			{
				VallaraMonitor.GetMonitor("startup").StartTask("addPath", null);
			}

			try
			{
				if (isRel && fm != null)
				{	
					siteLocalPath = FileManager.FileManager.AppendLocalPath(fm.GetRegisterLocalPath("main"), localPath, false);

					siteUrlPath = FileManager.FileManager.AppendUrlPath(fm.GetRegisterUrlPath("main"), urlPath, false);
				}
				else
				{	
        			siteLocalPath = localPath; 
					siteUrlPath = urlPath; 
				}

				System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(siteLocalPath);
				// DirectoryInfo.Create does nothing when the folder already exists, so calling
				// this again for an existing site does not fail.
				d.Create();

				if (mayLoadPerso && fm != null)
				{
					fm.AddPath(siteName, versionSecKey, siteLocalPath, "", siteUrlPath);
				}
			}
			finally
			{
				if (ValdazaEnvironment.TimingMonitor)
				{
					VallaraMonitor.GetMonitor("startup").EndTask("addPath", null);
				}
			}

			return new String[]{siteLocalPath, siteUrlPath};
		}
		
		/// <summary>
		/// Builds a design-time site without the normal init path: there are no event handler calls
		/// and no folder registration. The site goes straight into the cache and replaces any entry
		/// with the same lowercased name. When the manager has no file manager yet, one is created
		/// on a fixed local folder.
		/// </summary>
		public ValdazaSite AddDesignTimeSite(String siteName, String masterKey)
		{

			ValdazaSite site = new ValdazaSite(this, siteName);
			site.MasterKey = masterKey;
			ProgCompileContext ctx = GetProgCompileContext(masterKey, site);
			site.ProgCompileContext = ctx;


			ValdazaResourceManager rm = site.ResourceManager;
 
			FileManager.FileManager fm = rm.FileManager;

			if (fm == null)
			{
				rm.GetFileManager("c:\\work\\asp\\", "file://c://work//asp//");
			}

			lock (_siteCache.SyncRoot)
			{
				_siteCache[siteName.ToLower()] = site;
			}
 
			return site;
		}

		//--------------------------------------------------------
		// for accepting logging from dll wrapper
		//--------------------------------------------------------

		public void LogToStream(string st) 
		{
		}

		/// <summary>
		/// Collects garbage first, so the report reflects live memory.
		/// </summary>
		public void _displayMemoryReport(String st)
		{			
			VallaraMemory.Collect();
			VallaraMemory.DisplayMemoryReport(st);
		}

		/// <summary>
		/// Writes the maintenance banner: a row of links that each re-request the page with a
		/// __valdaza_module value, the output of the module selected in this request, and a summary
		/// table. Actions such as RELOAD, the CLEAN modules or MRO run as a side effect of viewing
		/// the banner with that module.
		/// </summary>
		private void _debugTopBanner(ValdazaConnector req, ValdazaSite valdazaSite, string masterKey)
		{ 
			ValdazaResourceManager rm = GetResourceManager(masterKey);
			String siteName = req.SiteName;
			String sessionId = req.SessionKey;

			StringBuilder buff = new StringBuilder(500);

			// log to browser , ok since there is manual command
			_debugBuff = new StringBuilder();
			
			// build view // compile counter
			buff.Append("<hr>");
 
			buff.Append("<font size=\"2\">");
				buff.Append("<a href=\"?__valdaza_module=\">#</a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=CK\">{CK}</a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=CKREC\">{CKRec}</a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=CKREL\">{CKRel}</a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=CKVER\">{CKVer}</a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=RM\">{RM}</a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=RMS\">{RMs}</a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=FM\">{FM}</a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=FMS\">{FMs}</a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=RELOAD\">{Reload}</a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=SITE\">{Site}</a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=SESSION\">{Session}</a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=SESSIONSHORT\">{SessionShort}</a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=REQ\"> {Req} </a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=MEM\"> {MEM} </a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=CLEANM\"> {Clean Master} </a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=CLEANS\"> {Clean Site} </a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=CLEANALLSESSION\"> {Clean All Sessions} </a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=CLEANALLSITE\"> {Clean All Sites} </a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=CLEANFM\"> {Clean File Manager} </a>");
				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=COMPACT\"> {CompactMem} </a>");

				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=MSLIST\"> {MsList} </a>");

				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=MRO\"> {Master RO} </a>");

				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=FMO\"> {FullMaster Ov} </a>");

				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=DCOUNT\"> {Display Counter Report} </a>");

				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=MEMREPORT\"> {Global Memory Report} </a>");

				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=RESETGLB\"> {Reset CACHE Report} </a>");

				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=CACHEINVALIDATE\"> {CACHE Invalidate} </a>");

				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=INVALIDATESEC\"> {SECONDARY CACHE Invalidate} </a>");

				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"?__valdaza_module=RECALCSEC\"> {SECONDARY CACHE Stat Recalc} </a>");

				buff.Append(RenderingContext.SPACE);
				buff.Append("<a href=\"\"> {MF} </a>");
			buff.Append("</font>");

			buff.Append("<br><hr>");


			// When the module argument is absent, only the links and the summary appear; an
			// unknown module name produces an empty pre block.
			String module = req.StringArg("__valdaza_module", null);

			// build response
			if (module != null)
			{
				buff.Append("<pre>");

				// Fresh check tables are created for each request and passed to the CheckState
				// sub-steps.
				VallaraHashtable metaObjectCheckedHash = new VallaraHashtable();
                VallaraHashtable queryObjectCheckedHash = new VallaraHashtable();

				// rm
				if (module.Equals("RM"))
				{
					LogHelper log = new LogHelper(4);
					rm.ToString(false, log);
					buff.Append(log.ToString());
				}
				// ck
				else if (module.Equals("CK"))
				{
					LogHelper log = new LogHelper(4);

					// CK runs a full state check for the request's site, without a session or
					// callback, before dumping the manager and file manager.
					rm.CheckState(valdazaSite, siteName, null, masterKey, valdazaSite.ProgCompileContext, false, null, null);
					
					rm.ToString(true, log);
					rm.FileManager.ToString(true, false, log);
					buff.Append(log.ToString());
				} 
				else if (module.Equals("GC"))
				{
					VallaraMemory.Collect();
				}
				else if (module.Equals("CKREC"))
				{
					LogHelper log = new LogHelper(4);

					rm.CheckStateReconciliateOrphane(valdazaSite.ProgCompileContext, metaObjectCheckedHash);
					rm.ToString(true, log);
					rm.FileManager.ToString(true, false, log);
					buff.Append(log.ToString());
				}
				// ckrel
				else if (module.Equals("CKREL"))
				{
					LogHelper log = new LogHelper(4);

					rm.CheckStateReloadResource(valdazaSite.ProgCompileContext, metaObjectCheckedHash, queryObjectCheckedHash);
					rm.ToString(true, log);
					rm.FileManager.ToString(true, false, log);
					buff.Append(log.ToString());
				}
				// ckver
				else if (module.Equals("CKVER"))
				{
					LogHelper log = new LogHelper(4);

					rm.CheckStateVerifyCompilationState(valdazaSite.ProgCompileContext, metaObjectCheckedHash);
					rm.ToString(true, log);
					rm.FileManager.ToString(true, false, log);
					buff.Append(log.ToString());
				}
				// rms
				else if (module.Equals("RMS"))
				{
					LogHelper log = new LogHelper(0);
					rm.ToString(true, log);
					buff.Append(log.ToString());
				}
				// fm
				else if (module.Equals("FM"))
				{
					LogHelper log = new LogHelper(4);

					if (rm.FileManager != null)
					{
						rm.FileManager.ToString(false, true, log);
					}
					buff.Append(log.ToString());
				} 
				// fms
				else if (module.Equals("FMS"))
				{
					LogHelper log = new LogHelper(4);
					if (rm.FileManager != null)
					{
						rm.FileManager.ToString(true, true, log);
					}
					buff.Append(log.ToString());
				} 
				else if (module.Equals("SESSION"))
				{
					buff.Append(_enumHash("Session", "", _sessions, new _enumHashFormatDelegate(_formatString)));
				} 
				else if (module.Equals("SESSIONSHORT"))
				{
					String header = String.Format(ValdazaSession.SessionFormater, "site", "sessionKey", "section", "createTick", "create", "actionTick", "action", "Device");
					
					buff.Append(_enumHash("Session", header, _sessions, new _enumHashFormatDelegate(_formatShortString)));
				}
				else if (module.Equals("REQ"))
				{
					buff.Append(_displayRequest(req.QueryStringValues));
					buff.Append(_displayRequest(req.FormValues));
				}
				else if (module.Equals("SITE"))
				{
					buff.Append(_enumHash("Site", "", _siteCache, new _enumHashFormatDelegate(_formatString)));
				}
				else if (module.Equals("RELOAD"))
				{
					// RELOAD needs a site name; it invalidates the site so the next request
					// rebuilds it, then dumps the state tables.
					if (siteName != null && siteName.Length > 0)
					{
						buff.Append("reload site name : " + HttpUtility.HtmlEncode(siteName));
						InvalidateSite(siteName);
						
						LogHelper log = new LogHelper(4);
						rm.FileManager.ToString(true, true, log);
						buff.Append(log.ToString());

						log = new LogHelper(0);
						rm.ToString(true, log);
						buff.Append(log.ToString());
					
						buff.Append(_enumHash("Site", "", _siteCache, new _enumHashFormatDelegate(_formatString)));
						buff.Append(_enumHash("Session", "", _sessions, new _enumHashFormatDelegate(_formatString)));
					}
				}
				else if (module.Equals("MEM"))
				{
					_displayMemoryReport("Valdaza Memory Report");
					// Byte counts are divided by 1024 with integer division, e.g. 5,242,880 bytes
					// shows as 5120.
					buff.Append("Managed : " + VallaraMemory.UsedMemory/1024);
					buff.Append("<br>");
					buff.Append("Managed (hint) : " + VallaraMemory.UsedMemoryHint/1024);
					buff.Append("<br>");
					buff.Append("Total : " + VallaraMemory.WorkingSet/1024);
					buff.Append("<br>");
					buff.Append("PeakManaged : " + VallaraMemory.PeakUsedMemory/1024);
					buff.Append("<br>");
					buff.Append("PeakManaged (hint) : " + VallaraMemory.PeakUsedMemoryHint/1024);
					buff.Append("<br>");
					buff.Append("PeakTotal : " + VallaraMemory.PeakWorkingSet/1024);
					buff.Append("<br>");
					// Unmanaged memory is the working set minus managed memory.
					buff.Append("Unmanaged : " + (VallaraMemory.WorkingSet - VallaraMemory.UsedMemory)/1024);
					buff.Append("<br>");
					buff.Append("<br>");

					_displaySecondaryCacheStat(buff);
				}
				else if (module.Equals("INVALIDATESEC"))
				{
					// Statistics are shown before and after the action, so its effect is visible.
					_displaySecondaryCacheStat(buff);
					if (_secCache != null)
					{
						_secCache.Invalidate();
					}
					_displaySecondaryCacheStat(buff);
				}
				else if (module.Equals("RECALCSEC"))
				{
					_displaySecondaryCacheStat(buff);
					if (_secCache != null)
					{
						_secCache.ForceStatRecalc();
					}
					_displaySecondaryCacheStat(buff);
				}
				else if (module.Equals("COMPACT"))
				{
					// does it better
					VallaraMemory.Collect();
					VallaraMemory.TrimWorkingSet();
				} 
				else if (module.Equals("CLEANM"))
				{
					CleanMaster(masterKey);
				}
				else if (module.Equals("CLEANFM"))
				{
					CleanFileManager(masterKey);
				}
				else if (module.Equals("CLEANS"))
				{
					InvalidateSite(valdazaSite);
				}
				else if (module.Equals("CLEANALLSESSION"))
				{
					_cleanAllSessions();
				}
				else if (module.Equals("CLEANALLSITE"))
				{
					_cleanAllSite();
				}
				else if (module.Equals("CLEANALL"))
				{
					CleanAll();
				}
				else if (module.Equals("MSLIST"))
				{
					buff.Append(_enumHash("master list", "", _registeredMasters, new _enumHashFormatDelegate(_formatString)));
				}
				else if (module.Equals("MRO"))
				{
					// Flips the runtime flag for the whole server, not just for this request.
					_isMasterReadOnly = !_isMasterReadOnly;
				}
				else if (module.Equals("FMO"))
				{
					_fullMasterOverload = !_fullMasterOverload;
				}
				else if (module.Equals("DCOUNT"))
				{
					StringBuilder cBuff = new StringBuilder(10000);
					_counterReport(cBuff);
					buff.Append(cBuff.ToString());
				}
				else if (module.Equals("MEMREPORT"))
				{
					// Takes a new allocation snapshot and keeps it in _glb for later CACHEREPORT
					// views.
					_glb = VallaraMemory.GetAllocationsInfos();

					buff.Append("<table>");
					buff.Append("<tr>");
					buff.Append("<td>");
					buff.Append("NumberOfInstance");
					buff.Append("</td>");
					buff.Append("<td>");
					buff.Append(_glb.NumberOfInstances);
					buff.Append("</td>");
					buff.Append("</tr>");

					buff.Append("<tr>");
					buff.Append("<td>");
					buff.Append("NumberofTypes");
					buff.Append("</td>");
					buff.Append("<td>");
					buff.Append(_glb.NumberOfTypes);
					buff.Append("</td>");
					buff.Append("</tr>");

					buff.Append("<tr>");
					buff.Append("<td>");
					buff.Append("TotalSize");
					buff.Append("</td>");
					buff.Append("<td>");
					buff.Append(_glb.TotalSize);
					buff.Append("</td>");
					buff.Append("</tr>");

					buff.Append("</table>");


					buff.Append("<table border=\"1\">");

					_displayCacheInfoHeader(buff);

					foreach(VallaraMemory.CacheInfo cInfo in _glb.CachesInfos)
					{
						_displayCacheInfo(buff, cInfo, false);
					}
					buff.Append("</table>");
				}
				else if ((module.Equals("CACHEREPORT")) || (module.Equals("CACHEREPORTR")))
				{
					// CACHEREPORT reuses the kept snapshot; CACHEREPORTR takes a fresh one first.
					String tablePrefix;
					
					if (module.Equals("CACHEREPORTR"))
					{
						_glb = VallaraMemory.GetAllocationsInfos();
					}

					tablePrefix = req.StringArg("__valdaza_cache", null);

					foreach(VallaraMemory.CacheInfo cInfo in _glb.CachesInfos)
					{
						// A missing __valdaza_cache argument is treated as "", which selects
						// caches with an empty prefix.
						if(tablePrefix == null)
							tablePrefix = "";

						if (tablePrefix.Equals(cInfo.Cache.ConnectionInfo.TablePrefix))
						{
							buff.Append("<br>");
							buff.Append("<br>");
							buff.Append("<table border=\"1\">");

							_displayCacheInfoHeader(buff);
							
							_displayCacheInfo(buff, cInfo, true);

							buff.Append("</table>");

							buff.Append("<br>");
							buff.Append("<br>");
							buff.Append("<br>");

							buff.Append("<table border=\"1\">");

							buff.Append("<tr>");
							buff.Append("<td>");
							buff.Append("Classmap");
							buff.Append("</td>");
							buff.Append("<td>");
							buff.Append("Total Size");
							buff.Append("</td>");
							buff.Append("<td>");
							buff.Append("NumberOfInstance");
							buff.Append("</td>");
							buff.Append("</tr>");

							foreach (VallaraMemory.ClassMapInfo cmInfo in cInfo.ClassMapsInfos)
							{
								buff.Append("<tr>");
								buff.Append("<td>");
								buff.Append(cmInfo.ClassMap.Factory.Name ?? "");
								buff.Append("</td>");
								buff.Append("<td>");
								buff.Append(cmInfo.TotalSize);
								buff.Append("</td>");
								buff.Append("<td>");
								buff.Append(cmInfo.NumberOfInstances);
								buff.Append("</td>");
								buff.Append("</tr>");
							}
							buff.Append("</table>");
						}
					}
				}
				else if (module.Equals("RESETGLB"))
				{
					_glb = null;
				}
				else if (module.Equals("CACHEINVALIDATE"))
				{

					// Caches without a table prefix are skipped; memory figures are printed before
					// and after a collection.
					foreach (VallaraCache cache in VallaraCache.GetValidCaches())
					{
                        if (String.IsNullOrEmpty(cache.ConnectionInfo.TablePrefix))
						    continue;

						cache.TryToInvalidate(false);
					}
					buff.Append("Invalidate all cache !!");

					buff.Append("<br>");
					buff.Append("MEMORY_REPORT : Total=" + VallaraMemory.WorkingSet/1024 + " PeakTotal=" + VallaraMemory.PeakWorkingSet/1024 + " Managed=" + VallaraMemory.UsedMemory/1024 + " PeakManaged=" + VallaraMemory.PeakUsedMemory/1024 + " Unmanaged=" + (VallaraMemory.WorkingSet - VallaraMemory.UsedMemory)/1024 + " TotalCachedObjects=" + VallaraCache.GetTotalCachedObjectsCount());
					buff.Append("<br>");

					VallaraMemory.Collect();

					buff.Append("MEMORY_REPORT : Total=" + VallaraMemory.WorkingSet/1024 + " PeakTotal=" + VallaraMemory.PeakWorkingSet/1024 + " Managed=" + VallaraMemory.UsedMemory/1024 + " PeakManaged=" + VallaraMemory.PeakUsedMemory/1024 + " Unmanaged=" + (VallaraMemory.WorkingSet - VallaraMemory.UsedMemory)/1024 + " TotalCachedObjects=" + VallaraCache.GetTotalCachedObjectsCount());
					buff.Append("<br>");
				}
				
				buff.Append("</pre>");
			}
			
			buff.Append("<br><hr>");
			
			buff.Append("<table>");
				buff.Append("<tr>");
					buff.Append("<td>");
						buff.Append("<b>siteName</b>");
					buff.Append("</td>");
					buff.Append("<td>");
						// Request values are HTML-encoded before they are written into the banner.
						buff.Append(HttpUtility.HtmlEncode(req.SiteName));
					buff.Append("</td>");
				buff.Append("</tr>");
				buff.Append("<tr>");
					buff.Append("<td>");
						buff.Append("<b>action</b>");
					buff.Append("</td>");
					buff.Append("<td>");
						buff.Append(HttpUtility.HtmlEncode(req.StringArg("__valdaza_action", "")));
					buff.Append("</td>");
				buff.Append("</tr>");
				buff.Append("<tr>");
					buff.Append("<td>");
						buff.Append("<b>Current thread</b>");
					buff.Append("</td>");
					buff.Append("<td>");
						buff.Append(System.Threading.Thread.CurrentThread.ManagedThreadId);
					buff.Append("</td>");
				buff.Append("</tr>");
				buff.Append("<tr>");
					buff.Append("<td>");
						buff.Append("<b>Session ID</b>");
					buff.Append("</td>");
					buff.Append("<td>");
						buff.Append(HttpUtility.HtmlEncode(sessionId + "@" + siteName));
					buff.Append("</td>");
				buff.Append("</tr>");
				buff.Append("<tr>");
					buff.Append("<td>");
						buff.Append("<b>Master RO</b>");
					buff.Append("</td>");
					buff.Append("<td>");
						buff.Append(_isMasterReadOnly);
					buff.Append("</td>");
				buff.Append("</tr>");
				buff.Append("<tr>");
					buff.Append("<td>");
						buff.Append("<b>Full master Ov</b>");
					buff.Append("</td>");
					buff.Append("<td>");
						buff.Append(_fullMasterOverload);
					buff.Append("</td>");
				buff.Append("</tr>");
			buff.Append("</table>");
			buff.Append("<hr>");

			req.Write(buff.ToString());
		}

		private void _displayCacheInfoHeader(StringBuilder html)
		{
			html.Append("<tr>");
			html.Append("<td>");
			html.Append("Cache");
			html.Append("</td>");
			html.Append("<td>");
			html.Append("Prefix");
			html.Append("</td>");
			html.Append("<td>");
			html.Append("Total Size");
			html.Append("</td>");
			html.Append("<td>");
			html.Append("NumberOfInstance");
			html.Append("</td>");
			html.Append("<td>");
			html.Append("Refresh");
			html.Append("</td>");
			html.Append("</tr>");
		}

		/// <summary>
		/// Writes one row per cache; the Detail link selects the cache by table prefix and asks for
		/// a refreshed snapshot when refresh is true.
		/// </summary>
		private void _displayCacheInfo(StringBuilder html, VallaraMemory.CacheInfo cInfo, Boolean refresh)
		{
			html.Append("<tr>");
			html.Append("<td>");
			html.Append(cInfo.Cache.DisplayName ?? "");
			html.Append("</td>");
			html.Append("<td>");
			html.Append(cInfo.Cache.ConnectionInfo.TablePrefix ?? "");
			html.Append("</td>");
			html.Append("<td>");
			html.Append(cInfo.TotalSize);
			html.Append("</td>");
			html.Append("<td>");
			html.Append(cInfo.NumberOfInstances);
			html.Append("</td>");
			html.Append("<td>");
			if (refresh)
				html.Append("<a href=\"?__valdaza_module=CACHEREPORTR&__valdaza_cache=" + cInfo.Cache.ConnectionInfo.TablePrefix + "\"> Detail</a>");
			else
				html.Append("<a href=\"?__valdaza_module=CACHEREPORT&__valdaza_cache=" + cInfo.Cache.ConnectionInfo.TablePrefix + "\"> Detail</a>");

			html.Append("</td>");
			html.Append("</tr>");
		}

		/// <summary>
		/// Writes secondary cache statistics when a cache is registered. Efficiency is
		/// 100*hits/queries in integer math, e.g. 37 hits out of 50 queries give 74, and 0 when
		/// there were no queries. Occupancy is 100*interned/size, and 100 when the size is 0.
		/// </summary>
		private void _displaySecondaryCacheStat(StringBuilder html)
		{
			if (_secCache != null)
			{
				long orderItemEfficiency = (_secCache.OrderItemQueryCount != 0) ? 100 * _secCache.OrderItemHitCount/_secCache.OrderItemQueryCount : 0;
				long orderItemOccupancy = (_secCache.CacheSize != 0) ? 100 * _secCache.OrderItemInternedCount/_secCache.CacheSize : 100;

				html.Append("OrderItemComputeCount\t: " + VallaraDouble.Format(_secCache.OrderItemComputeCount, 0, null));
				html.Append("<br>");
				html.Append("OrderItemQueryCount\t: " + VallaraDouble.Format(_secCache.OrderItemQueryCount, 0, null));
				html.Append("<br>");
				html.Append("OrderItemHitCount\t\t: " + VallaraDouble.Format(_secCache.OrderItemHitCount, 0, null));
				html.Append("<br>");
				html.Append("orderItemEfficiency\t: " + VallaraDouble.Format(orderItemEfficiency, 2, "%"));
				html.Append("<br>");
				html.Append("CacheSize\t\t\t\t: " + VallaraDouble.Format(_secCache.CacheSize, 0, null));
				html.Append("<br>");
				html.Append("OrderItemInternedCount : " + VallaraDouble.Format(_secCache.OrderItemInternedCount, 0, null));
				html.Append("<br>");
				html.Append("orderItemOccupancy\t\t: " + VallaraDouble.Format(orderItemOccupancy, 2, "%"));
				html.Append("<br>");
				
			}
		}
			
        /// <summary>
        /// Lists each key and value HTML-encoded, one pair per line.
        /// </summary>
        private String _displayRequest(NameValueCollection nameValues)
		{
			StringBuilder buff = new StringBuilder(500);

			for (int i = 0; i < nameValues.Count; i++)
			{
				String key = nameValues.GetKey(i);
				String value = nameValues[i];
				
				buff.Append("key=" + HttpUtility.HtmlEncode(key) + ",  value=" + HttpUtility.HtmlEncode(value) + "\r\n");
			}

			return buff.ToString();
		}

		private String _formatString(object obj)
		{
			return obj.ToString();
		}
		
		/// <summary>
		/// Sessions use their short form, matching the header built with SessionFormater; other
		/// values fall back to ToString.
		/// </summary>
		private String _formatShortString(object obj)
		{
			if (obj is ValdazaSession)
				return ((ValdazaSession)obj).ToShortString();

			return obj.ToString();
		}

        private delegate string _enumHashFormatDelegate(object obj);

		/// <summary>
		/// Formats every entry of a table under its SyncRoot, so the table cannot change while it
		/// is being enumerated.
		/// </summary>
		private String _enumHash(String title, String header, VallaraHashtable hash, _enumHashFormatDelegate formatDelegate)
		{
			lock (hash.SyncRoot)
			{
				StringBuilder buff = new StringBuilder(500);

				buff.Append("<pre>");

				buff.Append("========================================\n");
				buff.Append(title + "\n");
				buff.Append("========================================\n");

				buff.Append("\n\n");
				buff.Append("Total count:" + hash.Keys.Count);
				buff.Append("\n\n");

				buff.Append(header);
				buff.Append("\n");

				foreach (String key in hash.Keys)
				{
					object value = hash[key];

					buff.Append(formatDelegate(value));
					buff.Append("\n");
				}

				buff.Append("\n\n\n");
				buff.Append("</pre>");

				return buff.ToString();
			}
		}

		//--------------------------------
		// Session Management
		//--------------------------------
		public ValdazaSession LookupSession(String sessionKey)
		{
			// Returns the session for an exact key, or null; callers that already hold the table
			// lock re-enter it.
			ValdazaSession session;

			lock (_sessions.SyncRoot)
			{
				session = (ValdazaSession)_sessions[sessionKey];

				if (session==null)
					return null;

				return session;
			}
		}
		
		/// <summary>
		/// Copies the session values under the lock and returns an enumerator over the copy, so
		/// callers can call into each session without holding the table lock.
		/// </summary>
		private IEnumerator _getSessionsEnumerator()
		{
			VallaraArrayList sessions = new VallaraArrayList();

			lock (_sessions.SyncRoot)
			{
				IEnumerator keys = _sessions.Values.GetEnumerator();

				while (keys.MoveNext())
				{
					sessions.Add(keys.Current);
				}
			}
			return sessions.GetEnumerator();
		}

		public void OnSessionStart(String sessionKey)
		{
		}

		/// <summary>
		/// Called by the session registry when a platform session ends.
		/// </summary>
		public void OnSessionEnd(String sessionKey)
		{
			RemoveSession(sessionKey);
		}

		/// <summary>
		/// Removes a session from the table and cleans it. The table lock is released before the
		/// session is locked and cleaned, so cleanup does not block other users of the table. The
		/// site's session count is decremented through session.Site.
		/// </summary>
		public void RemoveSession(String sessionKey)
		{
			ValdazaSession session = null;

			lock (_sessions.SyncRoot)
			{
				session = LookupSession(sessionKey);

				if (session == null)
					return;

				_sessions.Remove(sessionKey);

				VallaraValdazaPerfMonitor.DecrementSessionInMemoryCount(session.Site.SiteName);
			}

			if (session != null)
			{
				lock (session)
				{
					if (ValdazaEnvironment.CountersEnabled)
					{
						session.Counters.RemoveObject(session);
					}
					if (_eventHandler != null)
						_eventHandler.EndSession(session.Site, session, sessionKey);
					session.Clean();
				}
			}
		}

		/// <summary>
		/// Keys are collected first because RemoveSession changes the table, which cannot happen
		/// during its enumeration; each removal then takes its locks on its own.
		/// </summary>
		private void _removeSiteSessions(ValdazaSite site)
		{
			VallaraArrayList openSessions = new VallaraArrayList();

			lock (_sessions.SyncRoot)
			{
				IEnumerator keys = _sessions.Keys.GetEnumerator();

				while (keys.MoveNext())
				{
					String sessionKey = (String) keys.Current;
					ValdazaSession session = (ValdazaSession) _sessions[sessionKey];

					if (session.Site == site)
						openSessions.Add(sessionKey);
				}
			}

			for (int i=0; i<openSessions.Count; i++)
			{
				RemoveSession((String) openSessions[i]);
			}

			return;
		}

		/// <summary>
		/// Cleans every session and empties the table without calling the event handler or updating
		/// counters, unlike RemoveSession.
		/// </summary>
		private void _cleanAllSessions()
		{
			// NOT THREAD SAFE (might get inside a site lock and a session lock at the same time)
			lock (_sessions.SyncRoot)
			{
				IEnumerator values = _sessions.Values.GetEnumerator();

				while (values.MoveNext())
				{
					ValdazaSession session = (ValdazaSession) values.Current;
					session.Clean();
				}

				_sessions.Clear();
			}
		}


		/// <summary>
		/// Only drops the table entries; sessions are not cleaned and no events fire.
		/// </summary>
		public void ClearSessionCache()
		{
			lock (_sessions.SyncRoot)
			{
				_sessions.Clear();
			}
		}

		/// <summary>
		/// Returns 1 when a session may be authorized, 0 when the limit is zero, and -1 when
		/// authorized sessions already reach the limit. Example: with a limit of 3 and sessions A,
		/// B and C authorized, the count reaches 3 at C and -1 is returned; with only two
		/// authorized, 1 is returned. Unauthorized sessions are not counted.
		/// </summary>
		private int _canCreateSession()
		{
			if (_maxSessions < 0)
				return 1;

			lock (_sessions.SyncRoot)
			{
				IEnumerator keys = _sessions.Values.GetEnumerator();
				int count = 0;

				if (_maxSessions == 0)
					return 0;

				while (keys.MoveNext())
				{
					ValdazaSession session = (ValdazaSession)keys.Current;

					if (session.IsAuthorized)
					{
						count++;

						if (count >= _maxSessions)
							return -1;
					}
				}
				return 1;
			}
		}

		public void InvalidateSite(String siteName)
		{
			ValdazaSite site = _lookupSite(siteName);

			InvalidateSite(site);
		}

		/// <summary>
		/// Removes everything tied to a site: its stored exception, its sessions, its compile
		/// contexts, its resources and files, and then its cache entry. A null site is ignored.
		/// </summary>
		public void InvalidateSite(ValdazaSite site)
		{
			// site exists
			if (site != null)
			{
				VallaraLog.Debug("Invalidate Site for site : " + site.SiteName);

				String siteName = site.SiteName;

				_clearException(site.MasterKey, siteName);

				// The work runs under the site lock so no request initializes or checks this site
				// mid-cleanup; the cache entry is removed after the lock is released.
				lock (site.SiteLock)
				{
					ValdazaResourceManager rm = site.ResourceManager;
					FileManager.FileManager fm = rm.FileManager;

					// remove all sessions related to the site
					_removeSiteSessions(site);

					// remove progCompileContext
					// the other solution is to remove progCompileContext from compilecache
					// dependes on site name in the key of #globalKey#
					_cleanProgCompileContextForSite(siteName);
					
					// remove all resources
					rm.RemoveResourceForSite(siteName);

					// remove all file
					if (fm != null)
						fm.RemoveFileForSite(siteName);
				}

				// remove site
				_removeSite(siteName);
			}
		}

		/// <summary>
		/// Cleans each site and clears the table; it does not remove their sessions, compile
		/// contexts or resources the way InvalidateSite does.
		/// </summary>
		private void _cleanAllSite()
		{
			// NOT THREAD SAFE (might get inside a site lock and a session lock at the same time)
			lock (_siteCache.SyncRoot)
			{
				IEnumerator values = _siteCache.Values.GetEnumerator();

				while (values.MoveNext())
				{
					ValdazaSite site = (ValdazaSite) values.Current;

					site.Clean();
				}

				_siteCache.Clear();
			}

			VallaraValdazaPerfMonitor.SetSiteInMemoryCount(0);
		}

		private void _cleanAllProgCompileContext()
		{
			lock (_progCompileContextCache.SyncRoot)
			{
				IEnumerator values = _progCompileContextCache.Values.GetEnumerator();

				while (values.MoveNext())
				{
					ProgCompileContext progCompileContext = (ProgCompileContext) values.Current;

					progCompileContext.Clean();
				}

				_progCompileContextCache.Clear();
			}
		}

		/// <summary>
		/// Matches "#site#" anywhere in a key, so both the site's own context "m#shop#" and session
		/// contexts such as "m#shop#k1" are cleaned. Keys are gathered first, then each context is
		/// cleaned and removed.
		/// </summary>
		private void _cleanProgCompileContextForSite(String siteName)
		{
			lock (_progCompileContextCache.SyncRoot)
			{
				String siteSep = "#" + siteName + "#";
				VallaraArrayList cleanKeys = new VallaraArrayList();
                
				IEnumerator keys = _progCompileContextCache.Keys.GetEnumerator();

				while (keys.MoveNext())
				{
					String key = (String) keys.Current;

					if (key.IndexOf(siteSep) >= 0)
					{
						cleanKeys.Add(key);
					}
				}

				// remove all cleanKeys
				for (int i=0; i<cleanKeys.Count; i++)
				{
					String key = (String) cleanKeys[i];
					ProgCompileContext progCompileContext = (ProgCompileContext) _progCompileContextCache[key];

					progCompileContext.Clean();

					_progCompileContextCache.Remove(key);
				}
			}
		}

		/// <summary>
		/// Selects keys starting with "master#": for example "m1#" matches "m1#_global#" and
		/// "m1#shop#k1" but not "m10#_global#".
		/// </summary>
		private void _cleanProgCompileContextForMaster(String masterKey)
		{
			lock (_progCompileContextCache.SyncRoot)
			{
				VallaraArrayList cleanKeys = new VallaraArrayList();

				IEnumerator keys = _progCompileContextCache.Keys.GetEnumerator();

				while (keys.MoveNext())
				{
					String key = (String) keys.Current;
					
					if (key.StartsWith(masterKey + "#"))
					{
						cleanKeys.Add(key);
					}
				}

				// remove all cleanKeys
				for (int i=0; i<cleanKeys.Count; i++)
				{
					String key = (String) cleanKeys[i];
					ProgCompileContext progCompileContext = (ProgCompileContext) _progCompileContextCache[key];

					progCompileContext.Clean();

					_progCompileContextCache.Remove(key);
				}
			}
		}

		public void CleanMaster(String masterKey)
		{
			_cleanMaster(masterKey, true);
		}
		
		//--------------
		// This should best be done inside master lock so that nobody can get the
		// session between cleaning of sites and master itself
		//--------------

		private void _cleanMaster(String masterKey, Boolean shouldRemove)
		{
			// Invalidates every site of the master, then cleans its resource manager. When asked,
			// it also removes the manager, so the next GetResourceManager call re-creates and
			// re-initializes it. Finally it drops all of the master's compile contexts.
			lock(_registrationLock)
			{
				lock (_siteCache.SyncRoot)
				{
					IEnumerator values = _siteCache.Values.GetEnumerator();
					VallaraArrayList cleanSites = new VallaraArrayList();

					while (values.MoveNext())
					{
						ValdazaSite site = (ValdazaSite) values.Current;
						// Sites are collected first because InvalidateSite removes entries from
						// the table being enumerated.
						if (site.MasterKey.Equals(masterKey))
						{
							cleanSites.Add(site);
						}
					}

					// remove all sites
					for (int i=0; i<cleanSites.Count; i++)
					{
						InvalidateSite((ValdazaSite) cleanSites[i]);
					}
				}

				lock (_resourceManagers.SyncRoot)
				{
					ValdazaResourceManager rm = (ValdazaResourceManager) _resourceManagers[masterKey];

					rm.Clean();

					// shouldRemove is false when called from _cleanAllRessourceManager, which is
					// enumerating this table and clears it afterwards.
					if (shouldRemove)
					{
						_resourceManagers.Remove(masterKey);
					}
				}

				_cleanProgCompileContextForMaster(masterKey);
			}
		}


		public void CleanFileManager(String masterKey)
		{
			_cleanFileManager(masterKey, true);
		}
        
		/// <summary>
		/// Cleans all files of the master's file manager; the manager itself stays registered.
		/// </summary>
		private void _cleanFileManager(String masterKey, Boolean shouldRemove)
		{
			lock (_resourceManagers.SyncRoot)
			{
				ValdazaResourceManager rm = (ValdazaResourceManager) _resourceManagers[masterKey];

				rm.FileManager.CleanAll();
			}
		}

		private void _cleanAllRessourceManager()
		{
			lock (_registrationLock)
			{
				IEnumerator keys = _resourceManagers.Keys.GetEnumerator();

				while (keys.MoveNext())
				{
					String masterKey = (String) keys.Current;

					_cleanMaster(masterKey, false);
				}

				_resourceManagers.Clear();
			}
		}

		public void CleanAll() {_cleanAll(true);}

		/// <summary>
		/// Tears down sessions, sites, compile contexts and resource managers in that order under
		/// the registration lock, then the thread map and the exception cache. When registrations
		/// are kept, the next request for a master re-creates its manager and runs _initMaster
		/// again, because no stored failure remains to stop it.
		/// </summary>
		public void _cleanAll(Boolean shouldRemoveMasterRegistration)
		{
			lock(_registrationLock)
			{
				_cleanAllSessions();
				_cleanAllSite();

				_cleanAllProgCompileContext();
				_cleanAllRessourceManager();

				if (shouldRemoveMasterRegistration)
				{
					_registeredMasters.Clear();
				}

				_threadSession.Clear();
				_exceptionCache.Clear();

				// The main eval context exists only in the designer; Ctx throws elsewhere.
				ProgEvalContext progEvalContext = VallaraCore.IsDesignMode ? ProgEvalContext.Ctx : null;

				if (progEvalContext != null)
				{
					progEvalContext.Clean();
				}
			}
		}

		/// <summary>
		/// Keeping the registrations means masters reload from their registered paths on next use.
		/// </summary>
		public void ReloadServer()
		{
			// should not completly delete to keep master registration
			_cleanAll(false);
		}


		//--------------------------------
		// Exception Handling
		//--------------------------------
		private Boolean _handleException(Exception ex, ValdazaConnector req, String masterKey, ValdazaSite site, ValdazaSession session, Boolean forceExceptionOut)
		{
			// Decides how a failure is reported. The master's stored exception wins, then the
			// site's, then the given exception. Design mode rethrows any of them wrapped.
			// Otherwise, with no master failure, a site and a session, the text goes into
			// session.Message, an HTML error is also written if forced, and true lets processing
			// continue. Every other failing case writes the error page and returns false.
			Exception except = null;
			Boolean siteSpecific = false;

			if (masterKey != null)
				except = _getException(masterKey, "_global");

			if (site != null)
			{
				if (except == null)
				{
					siteSpecific = true;
					except = _getException(masterKey, site.SiteName);
				}
			}
			
			if (except == null)
			{
				except = ex;
			}

			if (except != null)
			{
				VallaraLog.Exception(except);

				//----------------
				// except if design mode we just raise the last
				// exception giving a chance to log for debugging
				//----------------
				if (_isDesignMode)
				{
					throw new VallaraException(except, "error while rendering");
				}
				else
				{
					if (siteSpecific && session != null)
					{
						// session specific mode
						session.Message = GetException(except, req, false);

						if (forceExceptionOut)
						{
							String exceptBuff = GetException(except, req, true);
							req.Write(exceptBuff);
						}
					
						return true;
					}
					else
					{
						String exceptBuff = GetException(except, req, true);
						req.Write(exceptBuff);
						return false;
					}
				}
			}
			return true;
		}		 

		/// <summary>
		/// Formats an exception for output; if formatting itself fails, that failure is logged and
		/// an empty string is returned.
		/// </summary>
		public String GetException(Exception ex, ValdazaConnector httpCx, Boolean htmlMode)
		{
			try
			{
				if (htmlMode)
				{
					return MkError(VallaraException.GetMessage(ex), GetExceptionBuffer(ex), httpCx);
				}
				else
				{
					return GetExceptionBuffer(ex);
				}
			}
			catch (Exception ex1)
			{
				// cant handle the exception
				// (double exception is not handled)
				VallaraLog.Exception(ex1);
                
				return "";
			}
		}
        
		/// <summary>
		/// In debug mode this writes the full message with each " [" moved to a new indented line,
		/// followed by the full stack trace; otherwise it writes ex.ToString().
		/// </summary>
		public static String GetExceptionBuffer(Exception ex)
		{
			StringBuilder exceptBuff = new StringBuilder(2000);

			if (VallaraCore.IsDebug)
			{
				exceptBuff.Append("EXCEPTION: " + VallaraString.Replace(VallaraException.GetFullMessage(ex), " [", "\n\t[") + "\n");

				exceptBuff.Append("\n*** TRACEBACK ***\n");
				exceptBuff.Append(VallaraException.GetFullStackTrace(ex) + "\n");
			}
			else
			{
				exceptBuff.Append(ex.ToString());
			}
			return exceptBuff.ToString();
		}
        
		/// <summary>
		/// Builds the error output: a single "ValdazaErrorReport:Message: ...;Error:..." line for
		/// the "text" device, otherwise an HTML page whose error-detail textarea appears only in
		/// debug mode.
		/// </summary>
		public String  MkError(String message, String error, ValdazaConnector httpCx)
		{
			String html = "";

			if ( httpCx.Device != null && httpCx.Device.Equals("text"))
			{
				html = "ValdazaErrorReport:" + "Message: " + message + ";" + "Error:" + error;
			}
			else
			{
				html =
					"<html>\n" +
					"<head>\n" +
					"<title>"+EngineLocalizedStringsBase.ERROR_REPORT_TITLE + message + "</title>\n" +
					"<style type=\"text/css\">\n" +
					"\t\t.title\t\t{font-size:24; font-weight:bold;}\n" +
					"\t\t.subtitle\t{font-size:18; background-color:#006A52; font-color:#00ffff; font-weight:bold;}\n" +
					"\t\t.nav\t\t{background-color:#d0d0d0; }\n" +
					"</style>\n" +
					"</head>\n" +
					"\n" +
					"<body>\n" +
					"\n" +
					"<form name=\"error_form\">\n" +
					"  <table width=\"100%\" height=\"140\" cellspacing=\"0\" cellspading=\"2\" border=\"0\">\n" +
					"    <tr>\n" +
					"      <td class=\"title\">" + EngineLocalizedStringsBase.ERROR_REPORT_TITLE + "</td>\n" +
					"    </tr>\n" +
					"    <tr>\n" +
					"      <td height=\"20\" class=\"subtitle\">Message</td>\n" +
					"    </tr>\n" +
					"    <tr>\n" +
					"      <td height=\"50\" valign=\"top\">" + message + "</td>\n" +
					"    </tr>\n" +
					"  </table>\n" +
					"</form>";

				if (VallaraCore.IsDebug)
				{
					html = html + "\n<textarea rows=\"40\" cols=\"120\">" + error + "\n</textarea>";
				}

				html += "\n\n</body>\n</html>\n";
			}
            
			return html;
		}
		//--------------------------------
		// Eval Engine Management
		//--------------------------------
		public RenderEngine RenderEngine
		{
			get{return _renderEngine;}
		}
        
		public VallaraHashtable SiteCache
		{
			get{return _siteCache;}
		}

		public VallaraHashtable RegisteredMasters
		{
			get{return _registeredMasters;}
		}
		
		public ValdazaCounter Counters
		{
			get{return _counters;}
		}

		public VallaraHashtable SessionCache
		{
			get{return _sessions;}
		}
		
		/// <summary>
		/// Returns a list built under the table lock, so later changes to the table do not affect
		/// it.
		/// </summary>
		public VallaraList<ISession> SessionList
		{
			get
			{
				lock (_sessions.SyncRoot)
				{
					VallaraList<ISession> list = new VallaraList<ISession> ();

					foreach (ValdazaSession session in _sessions.Values)
					{
						list.Add(session);
					}
					return list;
				}
			}
		}

		public void UpdateValdazaSessionParameters(ValdazaSession session)
		{
			if (_eventHandler != null)
			{
				_eventHandler.UpdateValdazaSessionParameters(session);
			}
		}

		public ValdazaEventHandler EventHandler
		{
			get {return _eventHandler;}
			set {_eventHandler = value;}
		}

		//----------------------------------
		// Notify handling
		//----------------------------------
		public ValdazaNotify Notifier
		{
			get {return _notify;}
			set {_notify = value;}
		}

		//----------------------------------
		// singleton facility
		//----------------------------------
		public static ValdazaServer Server
		{ 
			get
			{
				// Creates the singleton and runs Init on first access; every static property
				// ending in S goes through here.
				if (_valdazaServer == null)
				{
					_valdazaServer = new ValdazaServer();
					_valdazaServer.Init();
				}
				return _valdazaServer;
			}
		}

		public void RegisterSecondaryCache(ISecondaryCache secCache)
		{
			_secCache = secCache;
		}

		//----------------------------------
		// http valdaza handling
		//----------------------------------
		public void AddDefaultHandler(VallaraServlet servlet)
		{
			// The default handler is created once; the debug handler is added only in maintenance
			// mode.
			if (_handler == null)
			{
				_handler = new ValdazaHandler(this, servlet, "defaultsgx");
			}

			if (ValdazaEnvironment.IsMaintenanceMode && _debugHandler == null)
			{
				_debugHandler = new ValdazaDebugHandler(this, servlet, "debugsgx");
			}
		}

		public void AddDebugHandler(VallaraServlet servlet)
		{
            if (ValdazaEnvironment.IsMaintenanceMode && _debugHandler == null)
			{
				_debugHandler = new ValdazaDebugHandler(this, servlet, "debugsgx");
			}
		}

		//----------------------------------
		// site and session lookup
		//----------------------------------
		public ValdazaSite GetSite(String siteName)
		{
			return _lookupSite(siteName);
		}

		/// <summary>
		/// The new session key is a random number followed by "Int_" and the site name, e.g.
		/// 48213Int_shop; the table lock is held across creation.
		/// </summary>
		public ValdazaSession GetNewSession(ValdazaSite site)
		{
			lock (_sessions.SyncRoot)
			{
				return GetSession(_randGen.Next() + "Int_" + site.SiteName, site);
			}
		}

		/// <summary>
		/// Returns the stored session or null; the site argument is not consulted.
		/// </summary>
		public ValdazaSession GetPreviousSession(String sessionKey, ValdazaSite site)
		{
			lock (_sessions.SyncRoot)
			{
				return (ValdazaSession)_sessions[sessionKey];
			}
		}

		/// <summary>
		/// Finds or creates the session for a key, then initializes it if needed. Creation happens
		/// under the table lock, while initialization runs under the session's own lock outside the
		/// table lock. A session reached from a different site is marked uninitialized, so it is
		/// re-initialized for the new site.
		/// </summary>
		public ValdazaSession GetSession(String sessionKey, ValdazaSite site)
		{
			if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
				VallaraLog.DataLog("VALDAZA", "Get ValdazaSession");

			ValdazaSession session;

			lock (_sessions.SyncRoot)
			{
				session = (ValdazaSession)_sessions[sessionKey];

				if (session == null)
				{
					if (_eventHandler != null)
					{
						_eventHandler.PreStartNewSession(site, sessionKey);
					}

					if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
						VallaraLog.DataLog("VALDAZA", "Start new ValdazaSession");

					session = new ValdazaSession(site);

					VallaraValdazaPerfMonitor.IncrementSessionInMemoryCount(site.SiteName);

					session.Key = sessionKey;
					_sessions[sessionKey] = session;
				}
				else if (session.Site != site)
				{
					// the session moves to another site
					session.IsInit = false;
				}
			}

			lock (session)
			{
				if (!session.IsInit)
				{
					// The authorization decision is made only during initialization, counted over
					// the sessions currently in the table.
					int canCreate = _canCreateSession();

					if (canCreate == 0)
					{
						session.IsAuthorized = false;
						session.AuthorizedMessage = _notAuthorizedMessage;
					}
					else if (canCreate == -1)
					{
						session.IsAuthorized = false;
						session.AuthorizedMessage = _overSessionMessage;
					}
					else
					{
						// Authorized sessions also carry the not-authorized message when one is
						// configured.
						if (_notAuthorizedMessage != null)
							session.AuthorizedMessage = _notAuthorizedMessage;

						session.IsAuthorized = true;
					}

					session.InitSession(site);

					if (_eventHandler != null)
					{
						_eventHandler.StartNewSession(site, session, sessionKey);
					}
				}
			}

			return session;
		}

		/// <summary>
		/// Outside design mode a missing site or session is an error; design mode returns null
		/// instead.
		/// </summary>
		public ValdazaSession GetSession(ValdazaConnector req)
		{
			ValdazaSession session = TryGetSession(req);

			if (session != null)
				return session;

			if (_isDesignMode)
				return null;

			throw new VallaraException(EngineLocalizedStringsBase.ERR_SGXSESSION_INT);
		}

		/// <summary>
		/// A session key is the connector key plus "_" and the lowercased site name, e.g. "abc" and
		/// "Shop" give "abc_shop", so one connector key gets a separate server session per site.
		/// Design mode without a site name uses "DesignSite". Returns null when the site is not
		/// loaded.
		/// </summary>
		public ValdazaSession TryGetSession(ValdazaConnector req)
		{
			String siteName = req.SiteName;

			if (_isDesignMode && String.IsNullOrEmpty(siteName))
				siteName = "DesignSite";

			ValdazaSite site = GetSite(siteName);

			if (site != null)
			{
				String sessionKey = req.SessionKey;
				ValdazaSession session = null;

				if (!String.IsNullOrEmpty(siteName))
					session = GetSession(sessionKey + "_" + siteName.ToLower(), site);
				else
					session = GetSession(sessionKey, site);

				return session;
			}

			return null;
		}

		//----------------------------------
		// compile context management
		//----------------------------------
		public ProgCompileContext GetProgCompileContext(String masterKey, ValdazaSite site)
		{
			// Returns the cached context for the master (site null) or for the site. The master's
			// callback then registers domains once per context, and variables once per site
			// context, followed by site.EndRegistration. Unregistered masters get a context with
			// no registration.
			ProgCompileContext ctx = _getProgCompileContext(masterKey, site, (site == null) ? "_global" : site.SiteName);

			ValdazaMasterInfo info = _getMasterInfo(masterKey);
			MasterEventCB cb = null;

			if (info != null)
				cb = info.EventCB;

			if (cb != null)
			{
				if (!ctx.IsDomainRegistered)
				{
					cb.RegisterValdazaDomains(ctx.ExpressionCompiler);
					ctx.IsDomainRegistered = true;
				}

				if (site != null && !ctx.IsVariableRegistered)
				{
					cb.RegisterValdazaVariables(site);
					site.EndRegistration();
					ctx.IsVariableRegistered = true;
				}
			}

			return ctx;
		}

		/// <summary>
		/// The cache key is "master#site#", e.g. "m1#_global#". A global context is built on the
		/// resource manager and given the compile context extenders, each initialized on it. A site
		/// context copies the master's global context from the cache, so the global one must exist
		/// first, as _initMaster makes sure.
		/// </summary>
		private ProgCompileContext _getProgCompileContext(String masterKey, ValdazaSite site, String siteName)
		{
			lock (_progCompileContextCache.SyncRoot)
			{
				String key = masterKey + "#" + siteName + "#";
				ProgCompileContext ctx = (ProgCompileContext)_progCompileContextCache[key];

				if (ctx == null)
				{
					if (siteName.Equals("_global"))
					{
						ValdazaResourceManager rm = GetResourceManager(masterKey);

						ctx = new ProgCompileContext(this, rm, siteName);

						if (ValdazaEnvironment.CountersEnabled)
							ctx.CounterAcc = rm.Counters;

						ctx.CompileContextExtender = _compileContextExtender;

						IEnumerator extenders = _compileContextExtender.Values.GetEnumerator();

						while (extenders.MoveNext())
						{
							ICompileContextExtender extender = (ICompileContextExtender)extenders.Current;
							extender.Init(ctx);
						}
					}
					else
					{
						ProgCompileContext globalCtx = (ProgCompileContext)_progCompileContextCache[masterKey + "#_global#"];

						ctx = new ProgCompileContext(globalCtx);

						if (ValdazaEnvironment.CountersEnabled)
							ctx.CounterAcc = site.Counters;

						ctx.SiteName = siteName;
					}

					_progCompileContextCache[key] = ctx;
				}

				return ctx;
			}
		}

		/// <summary>
		/// Session contexts use the site key plus the session key, so the site and master cleanups
		/// also remove them.
		/// </summary>
		public void RegisterSessionCompileContext(ProgCompileContext context, ValdazaSession session)
		{
			lock (_progCompileContextCache.SyncRoot)
			{
				ValdazaSite site = session.Site;
				String key = site.MasterKey + "#" + site.SiteName + "#" + session.Key;

				_progCompileContextCache[key] = context;
			}
		}

		/// <summary>
		/// Invalidates the compile caches of contexts whose key starts with the master key, without
		/// removing the contexts.
		/// </summary>
		public void InvalidateCompileCache(String masterKey)
		{
			lock (_progCompileContextCache.SyncRoot)
			{
				IDictionaryEnumerator entries = _progCompileContextCache.GetEnumerator();

				while (entries.MoveNext())
				{
					DictionaryEntry entry = entries.Entry;
					String key = (String)entry.Key;

					if (key.StartsWith(masterKey))
					{
						ProgCompileContext ctx = (ProgCompileContext)entry.Value;
						ctx.InvalidateCompileCache();
					}
				}
			}
		}

		/// <summary>
		/// Walks a snapshot of the sessions and resets each one that has a site.
		/// </summary>
		public void ResetVariableManager(IVariableContext varContext)
		{
			IEnumerator sessions = _getSessionsEnumerator();

			while (sessions.MoveNext())
			{
				ValdazaSession session = (ValdazaSession)sessions.Current;

				if (session.Site != null)
					session.ResetVariableManager(varContext);
			}
		}

		//----------------------------------
		// current thread session
		//----------------------------------
		public ValdazaSession Session
		{
			// Keyed by managed thread id, so a request must set and remove the entry on the thread
			// that renders.
			set
			{
				lock (_threadSession.SyncRoot)
				{
					String threadKey = System.Threading.Thread.CurrentThread.ManagedThreadId.ToString();
					_threadSession[threadKey] = value;
				}
			}
		}

		public void RemoveSession()
		{
			lock (_threadSession.SyncRoot)
			{
				String threadKey = System.Threading.Thread.CurrentThread.ManagedThreadId.ToString();
				_threadSession.Remove(threadKey);
			}
		}

		/// <summary>
		/// Design mode reads the shared design session from the session table; otherwise this
		/// returns the session set for this thread, or null when none is set.
		/// </summary>
		public ValdazaSession CurrentSession
		{
			get
			{
				ValdazaSession session;

				if (_isDesignMode)
				{
					lock (_sessions.SyncRoot)
					{
						session = (ValdazaSession)_sessions[DESIGN_SESSION_ID];
					}
				}
				else
				{
					lock (_threadSession.SyncRoot)
					{
						String threadKey = System.Threading.Thread.CurrentThread.ManagedThreadId.ToString();
						session = (ValdazaSession)_threadSession[threadKey];
					}
				}
				return session;
			}
		}

		//----------------------------------
		// exception cache
		//----------------------------------
		private void _setException(String key, String siteName, VallaraException ex)
		{
			// Only the first exception per key is kept; later ones are dropped until the key is
			// cleared.
			lock (_exceptionCache.SyncRoot)
			{
				if (_exceptionCache[key + "#" + siteName] == null)
					_exceptionCache[key + "#" + siteName] = ex;
			}
		}

		private VallaraException _getException(String key, String siteName)
		{
			lock (_exceptionCache.SyncRoot)
			{
				return (VallaraException)_exceptionCache[key + "#" + siteName];
			}
		}

		private void _clearException(String key, String siteName)
		{
			lock (_exceptionCache.SyncRoot)
			{
				_exceptionCache.Remove(key + "#" + siteName);
			}
		}

		//----------------------------------
		// master registration
		//----------------------------------
		private Boolean _register(String masterKey, ValdazaMasterInfo masterInfo)
		{
			// Returns false for a key that is already registered, without replacing its info.
			lock (_registrationLock)
			{
				Object registered = _registeredMasters[masterKey];

				if (registered != null)
					return false;

				_registeredMasters[masterKey] = masterInfo;
				return true;
			}
		}

		private ValdazaMasterInfo _getMasterInfo(String masterKey)
		{
			lock (_registrationLock)
			{
				return (ValdazaMasterInfo)_registeredMasters[masterKey];
			}
		}

		/// <summary>
		/// Collects the variable's value from every session that has a site, in snapshot order.
		/// </summary>
		public Object[] GetVar(String scriptName, String varName, ValdazaVariableScopeEnum scope)
		{
			IEnumerator sessions = _getSessionsEnumerator();
			VallaraArrayList values = new VallaraArrayList();

			while (sessions.MoveNext())
			{
				ValdazaSession session = (ValdazaSession)sessions.Current;

				if (session.Site != null)
					values.Add(session.GetVar(scriptName, varName, scope));
			}

			return values.Array;
		}

		public ValdazaWorld World
		{
			get {return _world;}
		}

		/// <summary>
		/// Takes the element's type name after its last dot and returns true when the world has a
		/// domain under that name.
		/// </summary>
		public Boolean IsNewXml(ValdazaElement elm)
		{
			String name = elm.GetType().Name;
			int index = name.LastIndexOf(".");

			if (index >= 0)
				name = VallaraString.SubString(name, index + 1);

			return _world.LookupDomain(name) != null;
		}

		/// <summary>
		/// Logs only when state display is enabled.
		/// </summary>
		public static void DisplayValdazaStateLn(String st)
		{
			if (!ValdazaEnvironment.DisplayState)
				return;

			VallaraLog.Debug(st);
		}

		public static void DisplayValdazaState(String st)
		{
			if (!ValdazaEnvironment.DisplayState)
				return;

			VallaraLog.Debug(st);
		}

		/// <summary>
		/// Finishes the render engine and the world, then every resource manager created so far;
		/// managers created later are not included.
		/// </summary>
		public void EndInit()
		{
			_renderEngine.EndInit();
			_world.EndWorldDefinition();

			lock (_resourceManagers.SyncRoot)
			{
				IEnumerator values = _resourceManagers.Values.GetEnumerator();

				while (values.MoveNext())
				{
					ValdazaResourceManager rm = (ValdazaResourceManager)values.Current;
					rm.EndWorldDefinition();
				}
			}
		}

		//----------------------------------
		// extender management
		//----------------------------------
		public void RegisterCompileContextExtenders(String helperName, ICompileContextExtender obj)
		{
			// Writes without locking; EndCompileContextExtenderDefinition later makes the table
			// read-only.
			_compileContextExtender[helperName] = obj;
		}

		public ICompileContextExtender GetCompileContextExtender(String helperName)
		{
			return (ICompileContextExtender)_compileContextExtender[helperName];
		}

		public void EndCompileContextExtenderDefinition()
		{
			_compileContextExtender.SetReadOnly();
		}

		public void RegisterEngineExtender(String helperName, IEngineExtenderFactory obj)
		{
			lock (_engineExtender.SyncRoot)
			{
				_engineExtender[helperName] = obj;
			}
		}

		public void RegisterEngineExtender(String helperName, IEngineExtender obj)
		{
			lock (_engineExtender.SyncRoot)
			{
				_engineExtender[helperName] = obj;
			}
		}

		public IEngineExtenderFactory GetEngineExtenderFactory(String helperName)
		{
			lock (_engineExtender.SyncRoot)
			{
				return (IEngineExtenderFactory)_engineExtender[helperName];
			}
		}

		/// <summary>
		/// Entries may be extenders or factories. A direct extender is returned as is, while a
		/// factory is asked for one with "ValdazaServer" and this server on each call. Unknown
		/// names return null.
		/// </summary>
		public IEngineExtender GetEngineExtender(String helperName)
		{
			Object extender = null;

			lock (_engineExtender.SyncRoot)
			{
				extender = _engineExtender[helperName];
			}

			if (extender is IEngineExtender)
				return (IEngineExtender)extender;

			IEngineExtenderFactory factory = (IEngineExtenderFactory)extender;

			if (factory != null)
				return factory.GetExtender("ValdazaServer", this);

			return null;
		}

		public IDictionaryEnumerator GetEngineExtenderEnumerator()
		{
			lock (_engineExtender.SyncRoot)
			{
				return _engineExtender.GetEnumerator();
			}
		}

		public void EndEngineExtenderDefinition()
		{
			_engineExtender.SetReadOnly();
		}

		//----------------------------------
		// site update notification
		//----------------------------------
		public void StartSiteUpdate(String siteName)
		{
		}

		/// <summary>
		/// Bumps the site's datasource version and notifies the event handler; sites that are not
		/// loaded are ignored.
		/// </summary>
		public void EndSiteUpdate(String siteName)
		{
			ValdazaSite site = GetSite(siteName);

			if (site == null)
				return;

			site.IncDatasourceVersion();

			if (_eventHandler != null)
			{
				_eventHandler.EndSiteUpdate(site);
			}
		}

		/// <summary>
		/// Creation and deletion both invalidate any cached site of that name, so the next request
		/// rebuilds it from scratch.
		/// </summary>
		public void CreateSite(String siteName)
		{
			InvalidateSite(siteName);
		}

		public void DeleteSite(String siteName)
		{
			InvalidateSite(siteName);
		}

		public VallaraStringResourceDelegate NotAuthorizedMessage
		{
			get {return _notAuthorizedMessage;}
			set {_notAuthorizedMessage = value;}
		}

		public VallaraStringResourceDelegate OverSessionMessage
		{
			get {return _overSessionMessage;}
			set {_overSessionMessage = value;}
		}

		public Boolean IsMasterReadOnly
		{
			get {return _isMasterReadOnly;}
			set {_isMasterReadOnly = value;}
		}

		public static Boolean IsMasterReadOnlyS
		{
			get { return Server.IsMasterReadOnly; }
			set { Server.IsMasterReadOnly = value; }
		}

		/// <summary>
		/// Design mode reports true regardless of the stored flag.
		/// </summary>
		public Boolean FullMasterOverload
		{
			get
			{
				if (_isDesignMode)
					return true;

				return _fullMasterOverload;
			}
			set {_fullMasterOverload = value;}
		}

		public static Boolean FullMasterOverloadS
		{
			get { return Server.FullMasterOverload; }
			set { Server.FullMasterOverload = value; }
		}

		/// <summary>
		/// Appends master, site and session counter reports in three sections; does nothing when
		/// counters are disabled.
		/// </summary>
		public void _counterReport(StringBuilder builder)
		{
			if (!ValdazaEnvironment.CountersEnabled)
				return;

			builder.Append("\n");
			builder.Append("============================================\n");
			builder.Append(" Global Server Counter\n");
			builder.Append("============================================\n");
			builder.Append("\n");

			lock (_registrationLock)
			{
				IEnumerator rms = _resourceManagers.Values.GetEnumerator();

				while (rms.MoveNext())
				{
					ValdazaResourceManager rm = (ValdazaResourceManager)rms.Current;
					rm.Counters.CounterReport(builder);
				}
			}

			builder.Append("\n");
			builder.Append("============================================\n");
			builder.Append(" Site Server Counter\n");
			builder.Append("============================================\n");
			builder.Append("\n");

			lock (_siteCache.SyncRoot)
			{
				IEnumerator sites = _siteCache.Values.GetEnumerator();

				while (sites.MoveNext())
				{
					ValdazaSite site = (ValdazaSite)sites.Current;

					builder.Append("\n");
					builder.Append("---------------------------\n");
					builder.Append("Site " + site.SiteName + "\n");
					builder.Append("---------------------------\n");
					builder.Append("\n");

					site.Counters.CounterReport(builder);
				}
			}

			builder.Append("\n");
			builder.Append("============================================\n");
			builder.Append(" Session Server Counter\n");
			builder.Append("============================================\n");
			builder.Append("\n");

			lock (_sessions.SyncRoot)
			{
				IEnumerator sessions = _sessions.Values.GetEnumerator();

				while (sessions.MoveNext())
				{
					ValdazaSession session = (ValdazaSession)sessions.Current;

					builder.Append("\n");
					builder.Append("---------------------------------------\n");
					builder.Append("Session " + session.Key + "\n");
					builder.Append("---------------------------------------\n");
					builder.Append("\n");

					session.Counters.CounterReport(builder);
				}
			}
		}

		//----------------------------------
		// world management
		//----------------------------------
		public void EndWorldDefinition()
		{
			_worldTable.SetReadOnly();
		}

		public ValdazaWorldInfo AddWorld(String worldName, String worldVersion, String masterKey)
		{
			return AddWorld(worldName, worldVersion, masterKey, null);
		}

		public ValdazaWorldInfo AddWorld(String worldName, String worldVersion, String masterKey, ValdazaWorldInfo replaceBy)
		{
			// The world key is name + "_" + version, e.g. "crm" and "2" give "crm_2"; adding the
			// same pair again replaces the entry.
			String worldKey = worldName + "_" + worldVersion;
			ValdazaWorldInfo info = new ValdazaWorldInfo(worldName, worldVersion, masterKey, replaceBy);

			lock (_registrationLock.SyncRoot)
			{
				_worldTable[worldKey] = info;
			}

			return info;
		}

		public ValdazaWorldInfo GetWorld(String worldName, String worldVersion)
		{
			String worldKey = worldName + "_" + worldVersion;
			return (ValdazaWorldInfo)_worldTable[worldKey];
		}

		public String GetMasterKey(String worldName, String worldVersion)
		{
			ValdazaWorldInfo info = Server.GetWorld(worldName, worldVersion);

			if (info == null)
				throw new VallaraException(EngineLocalizedStringsBase.ERR_WORLD_NOSUPPORT.ToString() + worldName + "_" + worldVersion);

			return info.MasterKey;
		}

		public ValdazaWorldInfo GetWorld(String worldKey)
		{
			return (ValdazaWorldInfo)_worldTable[worldKey];
		}

		/// <summary>
		/// Returns, for the first entry with that name found in the table, its replacement when one
		/// is set, otherwise the entry itself.
		/// </summary>
		public ValdazaWorldInfo GetLastWorldVersion(String worldName)
		{
			foreach (ValdazaWorldInfo info in _worldTable.Values)
			{
				if (info.WorldName.Equals(worldName))
				{
					if (info.ReplaceBy != null)
						return info.ReplaceBy;

					return info;
				}
			}
			return null;
		}

		//----------------------------------
		// internal web server
		//----------------------------------
		public void StartInternalWebServer(String masterKey, String rootPath)
		{
			// Starts the local web server on the configured port with this server as notify
			// target, then creates one shared connector for the given master that OnGet and OnPost
			// reuse.
			_webServer = new VallaraWebServer();
			_webServer.Port = ValdazaEnvironment.WebServerPort;
			_webServer.WebRootPath = rootPath;
			_webServer.WebServerNotify = this;
			_webServer.Run();

			_internalMasterKey = masterKey;
			_internalHttpCnx = new ValdazaInternalHttpConnector(_internalMasterKey, "");
		}

		/// <summary>
		/// Loads the request values into the shared connector before rendering; a GET request gets
		/// an empty form collection.
		/// </summary>
		public bool OnGet(NameValueCollection getVar)
		{
			_internalHttpCnx.QueryStringValues = getVar;
			_internalHttpCnx.FormValues = new NameValueCollection();

			ProcessInternalRequest();
			return false;
		}

		public bool OnPost(NameValueCollection getVar, NameValueCollection postVar)
		{
			_internalHttpCnx.QueryStringValues = getVar;
			_internalHttpCnx.FormValues = postVar;

			ProcessInternalRequest();
			return false;
		}

		/// <summary>
		/// Renders the current internal request as PDF with an empty site name. It then sends an
		/// HTML page that embeds the produced output file, plus a toPdf script that forwards up to
		/// four arguments to the embedded object.
		/// </summary>
		public void ProcessInternalRequest()
		{
			_internalHttpCnx.OutputFileName = null;
			_internalHttpCnx.Device = "pdf";

			ProcessValdazaRequest(_internalHttpCnx, "", _internalMasterKey);

			String outputFileName = _internalHttpCnx.OutputFileName;

			_webServer.SetHtmlContentType();
			_webServer.SendString("<html>");
			_webServer.SendString("<body style=\"margin:0\">");
			_webServer.SendString("<object id=\"PDFObj\" height=100% width=100% type=\"application/pdf\" data=\"" + outputFileName + "\"></object>");
			_webServer.SendString("<script>");
			_webServer.SendString("function toPdf(arg1, arg2, arg3, arg4)");
			_webServer.SendString("{");
			_webServer.SendString("   var PDFObject = document.getElementById('PDFObj');");
			_webServer.SendString("   if (PDFObject!=null)");
			_webServer.SendString("      PDFObject.postMessage([arg1, arg2, arg3, arg4])");
			_webServer.SendString("}");
			_webServer.SendString("</script>");
			_webServer.SendString("</body>");
			_webServer.SendString("</html>");
		}

		//----------------------------------
		// session handler
		//----------------------------------
		public VallaraList<ISession> GetSessionList(Object filter)
		{
			return SessionList;
		}

		public void InvalidateSession(String sessionKey)
		{
			RemoveSession(sessionKey);
		}

		/// <summary>
		/// Servlet handler for normal page requests.
		/// </summary>
		private class ValdazaHandler : VallaraServlet.Handler
		{
			ValdazaServer _server;
			VallaraServlet _servlet;

			public ValdazaHandler(ValdazaServer server, VallaraServlet servlet, String key) : base(servlet, key)
			{
				_server = server;
				_servlet = servlet;
			}

			/// <summary>
			/// Creates a platform session when none exists or the existing one has ended, using
			/// capabilities read from the user agent. It then maps the site to its master through
			/// the servlet and runs the request. Spider requests are serialized on the session
			/// object.
			/// </summary>
			public override void Process(VallaraHttpContext httpCx)
			{
				//--------
				// load current session
				//--------
			
				//--------
				// see if we are busy deconnecting the session
				//--------

				// session does not exist or deconnection in progress
				VallaraHttpSession session = httpCx.Session;
				String siteName = httpCx.SiteName;

				if ((session == null) || session.IsEnd())
				{
					//--------
					// ok first request for this session
					// so create session context : create session object
					//--------

					DeviceCaps caps = new DeviceCaps();
					caps.LoadCapabilities(httpCx.UserAgent);

					session = httpCx.CreateSession(this, caps, siteName, caps.IsSpider);
				}

				// base master_key is id of setup ll_setup etc.
				String baseMasterKey = _servlet.GetValdazaMasterKey(siteName);

				String masterKey = baseMasterKey;

				ValdazaHttpConnector httpCnx = new ValdazaHttpConnector(httpCx);

				//-----------
				// generate response (it is sent incrementally to the client from within _engine)
				// note we send the dispName since the valdazaServer serve each sites  
				// to the <valdazaSite>/file local file path
				// note that maybe still there is a problem with resource file that may contains
				// physical link of resource that do not map to the defined local/url pattern
				//-----------

				httpCnx.SitePath = FileManager.FileManager.AppendUrlPath(VallaraServlet.VirtualDirectory, siteName, false);

				// Site names are lowercased to match the site and session keys.
				httpCnx.SiteName = siteName.ToLower();

				// process this request considering the mutual exclusion lock
				if (session.DeviceCapabilities.IsSpider)
				{
					lock (session)
					{
						_server.ProcessValdazaRequest(httpCnx, siteName, masterKey);
					}
				}
				else
				{
					_server.ProcessValdazaRequest(httpCnx, siteName, masterKey);
				}
			}
		}


		private class ValdazaDebugHandler : VallaraServlet.Handler
		{
			ValdazaServer _server;
			VallaraServlet _servlet;

			public ValdazaDebugHandler(ValdazaServer server, VallaraServlet servlet, String key) : base(servlet, key)
			{
				_server = server;
				_servlet = servlet;
			}

			/// <summary>
			/// Writes only the debug banner, with no site and an empty master key.
			/// </summary>
			public override void Process(VallaraHttpContext httpCx)
			{
				//--------
				// load current session
				//--------

				//--------
				// Can be convenient to have a debugging handler
				// whose behavior is configured by _global.meta
				// and/or _global.eval
				// also might want to hardcode it
				//--------
				ValdazaHttpConnector ibCnx = new ValdazaHttpConnector(httpCx);
				_server._debugTopBanner(ibCnx, null, "");
			}
		}
	}
	#endregion // ValdazaServer ...
}

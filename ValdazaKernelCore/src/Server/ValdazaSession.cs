/*
 * Holds one visitor's state for a site and drives each request through it: locale, theme, device,
 * current page and section, variables, form errors and chained sub-contexts. ProcessRequest is the
 * entry point. It calls InitRequestProcessing to bind the connector, locale and rendering context,
 * then _dispatchRequestAction to run the posted action, then GeneratePage to render. Action ticks
 * guard against replayed or out-of-sequence posts: each tick issued is recorded once and consumed
 * when it comes back. Any change to locale, theme, device or version triggers Invalidate, which
 * clears the variant and file caches so resources are resolved again for the new combination.
 */
using Valdaza.Kernel.Core.FileManager;
namespace Valdaza.Kernel.Core.Server
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using Valdaza.Kernel.Core.Binding;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Core.Connector;
    using Valdaza.Kernel.Core.Core;
    using Valdaza.Kernel.Core.CoreElements;
    using Valdaza.Kernel.Core.CoreEnums;
    using Valdaza.Kernel.Core.CoreInterface;
    using Valdaza.Kernel.Core.Expression;
    using Valdaza.Kernel.Core.Globalization;
    using Valdaza.Kernel.Core.Render;
    using Valdaza.Kernel.Core.Resource;
    using Valdaza.Kernel.Core.State;
    using Valdaza.Kernel.Core.Style;
    using Valdaza.Kernel.Core.Variable;
    using Valdaza.Kernel.Tools.Config;
    using Valdaza.Kernel.Tools.Error;
    using Valdera.Kernel.Collections;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.DateTime;
    using Valdera.Kernel.Domains;
    using Valdera.Kernel.Expressions;
    using Valdera.Kernel.Globalization;
    using Valdera.Kernel.Http;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Util;

    /// <summary>
    /// Session state object, registered with the server per visitor and site. Fields marked
    /// NonSerialized come back null after deserialization, so InitSession must run before the
    /// session serves a request.
    /// </summary>
    [Serializable]
    public sealed class ValdazaSession  : VallaraCustomizableSelector, VallaraScriptable, ISession
    {
		/// <summary>
		/// Layout used by ToShortString: eight right-aligned columns of widths 20, 40, 30, 20, 10,
		/// 20, 10 and 30, in the order site, key, section, create tick, create time, action tick,
		/// action time, user agent.
		/// </summary>
		internal static readonly string SessionFormater = "{0,20:G} | {1,40:G} | {2,30:G} | {3,20:G} | {4,10:G} | {5,20:G} | {6,10:G} | {7,30:G}";
		public static VallaraCSharpObject.Domain DefaultDomain = new VallaraCSharpObject.Domain(typeof(ValdazaSession));
		[NonSerialized]
		private VallaraHashtable _bindingTable = new VallaraHashtable();
		/// <summary>
		/// Field initializers do not run when the object is deserialized; InitSession assigns this
		/// value again from the environment.
		/// </summary>
		[NonSerialized]private int _nbItemsByPage = ValdazaEnvironment.NbItemsByPage;
        /// wether it is ajax supported
		private bool _ajaxSupport = ValdazaEnvironment.AjaxSupport;
		/// <summary>
		/// Lock object exposed to callers that render with this session; the session itself never
		/// takes it.
		/// </summary>
		[NonSerialized]private VallaraLock _renderingLock = new VallaraLock();
		public VallaraLock RenderingLock { get { return _renderingLock; } }
		/// <summary>
		/// Files added here are deleted by CleanDirtyFile, for example temporary CSS output
		/// produced during RenderPage.
		/// </summary>
		public void RegisterDirtyFile( string fileName ) { _dirtyFile.Add( fileName ); }

        public bool IsInit
        {
            // False from the constructor until InitSession completes.
            get { return _isInit; }
            set { _isInit = value; }
        }

        ///<summary>
        ///  Call after deserialization   
        ///</summary>
		public void InitSession( ValdazaSite site ) 
		{
            // The binding extender is taken from the site and later asked first for object keys in
            // GetObjectKey.
            _bindingExtender = (IBindingExtender)site.GetSiteExtender( "bindingExtender" );
            _valdazaSite = site;

			// Every field marked NonSerialized is re-created below, because deserialization leaves
			// them null.
			_formElementMap = new VallaraHashtable();
            // -1 never matches a real file manager version, so NeedReloadScript and
            // NeedReloadDatasource report true on the first check and the first request
            // invalidates the caches before _updateVersionning records the real versions.
            _siteScriptVersion = -1;
            _siteDatasourceVersion = -1;
            _masterScriptVersion = -1;
            _masterDatasourceVersion = -1;
			_nbItemsByPage = ValdazaEnvironment.NbItemsByPage;

			if ( site != null )
			{
				// Each session gets its own compile context derived from the site's, registered
				// with the server against this session.
				_compileContext = new ProgCompileContext( site.ProgCompileContext );
				site.ValdazaServer.RegisterSessionCompileContext( _compileContext, this );
				
				if ( ValdazaEnvironment.CountersEnabled )
				{
					ValdazaCounter parentCounter = site.Counters;

					// An existing counter set survives deserialization and only gets its parent
					// re-linked; a new one is created and registered against this session
					// otherwise.
					if ( _counters == null )
					{
						_counters = new ValdazaCounter( parentCounter );
						_counters.CreateObject( this );
					}
					else
					{
						_counters.setParentCounter( parentCounter );
					}

					_compileContext.CounterAcc = _counters;
				}
			}
  
			// The thread-scope variable manager is rebound to the running thread on every request
			// by UpdateThread in InitRequestProcessing.
			_threadVariableManager = new VariableManager( ValdazaVariableScopeEnum.Thread );
			_subSection = new VallaraHashtable();

			_progEvalContext = new ProgEvalContext( this );

			_customizableProvider = new VallaraCustomizableProvider();

			_stateManager = new StateManager();

			_registeredFormContrainsts = new VallaraHashtable();

			_currentDevice = null;

			_currentLanguage = null;
			// Locale and theme fields are set directly rather than through their properties,
			// because the property setters call Invalidate, which needs _fileEntryCache and would
			// fail before it exists.
			_currentPageName = ValdazaEnvironment.DefautPageName;
			_currentSection = null;

			// Default version security key; it is the last segment of the variant key built by
			// GetVariantKey.
			_currentVersionSecKey = "work";

			_currentThemeName = ValdazaEnvironment.DefaultThemeName;
			_currentThemeColor = ValdazaEnvironment.DefaultThemeColor;

			_currentLanguage = null;
			_currentLanguageCountry = null;
			_currentLanguageVariant = null;

			_message = null;
			_messageDelegate = null;

			_oldPage = null;
			_oldSection = null;

			_actionTickTable = new VallaraHashtable();

			// Ticks at creation; any posted action tick older than this belongs to an earlier
			// session and is rejected as timed out.
			_createTick = DateTime.Now.Ticks;
			_creationStamp = new VallaraTimestamp().WithoutMillis();
			_accessStamp = _creationStamp;

			_registeredContext = new VallaraHashtable();

			_sessionVariableManager = new VariableManager( ValdazaVariableScopeEnum.Session );
			_cookieVariableManager = new VariableManager( ValdazaVariableScopeEnum.Cookie );

			// Must exist before Invalidate runs, since Invalidate locks and clears this table.
			_fileEntryCache = new VallaraHashtable();

			// _engineExtender can still be null at this point; InvalidateSubContext returns early
			// in that case, and the table is created right after.
			Invalidate();

			_engineExtender = new VallaraHashtable();

			_asyncContext = null;
			_isAsync = RenderingContext.AsyncMode.None;

            _scriptInserted = new VallaraHashtable();
            _ajaxAlwaysRefreshTable = new VallaraHashtable();

            _isInit = true;
		}

		/// <summary>
		/// Populates the engine extenders from every factory the server registers, keyed by the
		/// factory's key. It does nothing while the table has entries, so InitSubDeviceContext
		/// clears it on a device change to force a rebuild.
		/// </summary>
		public void InitSubContext()
		{
			if ( _engineExtender.Count > 0 ) return;

            ValdazaServer server = ValdazaServer.Server;

            IDictionaryEnumerator enumerator = server.GetEngineExtenderEnumerator();

            while ( enumerator.MoveNext() )
            {
                string key = (string)enumerator.Key;
                object val = enumerator.Value;

                if ( val is IEngineExtenderFactory )
                {
                    IEngineExtenderFactory factory = (IEngineExtenderFactory)val;

                    // A factory may return null for this session type; only non-null extenders are
                    // stored.
                    IEngineExtender extender = factory.GetExtender( "ValdazaSession", this );

                    if ( extender != null )
                    {
                        _engineExtender[ key ] = extender;
                    }
                }
            }
		}

		/// <summary>
		/// Returns null for an unknown name; the cast fails if the stored extender is not an
		/// ISessionExtender.
		/// </summary>
		public ISessionExtender GetExtender( string extenderName )
		{
			return (ISessionExtender)_engineExtender[ extenderName ];
		}

		public int NbItemsByPage
		{ 
			get { return _nbItemsByPage; }
			set { _nbItemsByPage = value; }
		}

		/// Session constructor
		public ValdazaSession( ValdazaSite valdazaSite )
		{
			// The constructor only prepares what survives or precedes InitSession; most working
			// state is built there, and the two together must run before ProcessRequest.
			_isInit = false;

			if( valdazaSite != null )
				_renderEngine = valdazaSite.ValdazaServer.RenderEngine;
			
			_valdazaSite = valdazaSite;
			// Seed for the random part of sub-context keys produced by RegisterSessionContext.
			_randGen = new Random( (int)DateTime.Now.Ticks );

			_contextStack = new VallaraStack();
			_device = new DeviceCaps();
			_dirtyFile = new VallaraArrayList();
			_registeredContext = new VallaraHashtable();

			_createTick = DateTime.Now.Ticks;
		}


		/// return a VariableManager related to a specified scope
		public IVariableManager GetVariableManager( ValdazaVariableScopeEnum? scope )
		{
			// Maps each scope to its manager: Global goes to the site, the others to this session.
			// A null or unrecognised scope throws. The Page manager is null until
			// InitRequestProcessing creates a new one for the request.
			if( (scope == ValdazaVariableScopeEnum.Global) && ( scope.HasValue ) ) 
				return _valdazaSite.VariableManager;
			if( (scope ==  ValdazaVariableScopeEnum.Session) && ( scope.HasValue ) ) 
				return _sessionVariableManager;
			if( (scope ==  ValdazaVariableScopeEnum.Page) && ( scope.HasValue ) ) 
				return _pageVariableManager;
			if( (scope ==  ValdazaVariableScopeEnum.Cookie) && ( scope.HasValue ) ) 
				return _cookieVariableManager;
			if( (scope ==  ValdazaVariableScopeEnum.Thread) && ( scope.HasValue ) ) 
				return _threadVariableManager;

			throw ErrorHelper.GetValdazaError( null, EngineLocalizedStringsBase.ERR_INVALID_VARIABLE_MANAGER );
		}

		/// reset all variable initializer and reset related context
		public void ResetVariableManager( IVariableContext varContext )
		{
			// Each manager is reset only if present; the page manager is absent before the first
			// request.
			if ( _pageVariableManager != null		 ) _pageVariableManager.ResetInitializer( varContext );
			if ( _sessionVariableManager != null	 ) _sessionVariableManager.ResetInitializer( varContext );
			if ( _valdazaSite.VariableManager != null	 ) _valdazaSite.VariableManager.ResetInitializer( varContext );
			if ( _cookieVariableManager != null		 ) _cookieVariableManager.ResetInitializer( varContext );
			if ( _threadVariableManager != null		 ) _threadVariableManager.ResetInitializer( varContext );
		}

		/// clear all Session variable
		public void ResetSessionVariables()
		{
			_sessionVariableManager.Reset();
		}

		public void AddMaping( ValdazaBindingContainerObject bindingObj, string fieldName, ValdazaElement elm )
		{
			// In design mode a missing binding object is tolerated and nothing is mapped.
			if ( bindingObj == null && _ctx.IsDesignMode() ) return;

			// Each element is stored under two keys built from the binding object's hash code and
			// the field name, raw and through FormatName. With hash 4711 and field "name", one key
			// is "4711#name". DoFormAction looks up elements with the same "hash#property" key to
			// find prompts.
			_formElementMap[ 
				bindingObj.GetHashCode() + "#" + fieldName ] = elm;
			_formElementMap[
				bindingObj.GetHashCode() + "#" + ValdazaElement.FormatName( fieldName ) ] = elm;
		}

		public void RegisterFormConstraints( 
			ValdazaBindingContainerObject bindingObj,
			VallaraValidateConstraints validateConstraints )
		{
			// One constraint set per binding object; registering again replaces the previous one.
			// DoFormAction looks the set up by the binding instance.
			_registeredFormContrainsts[ bindingObj ] = validateConstraints;
		}


		/// Get state manager
		public StateManager StateManager { get { return this._stateManager; } }

		#region "ISession implementation"

		/// The current page name
		public string CurrentPageName
		{
			get { return _currentPageName; }
			set { _currentPageName = value; }
		}

		/// ISession
		public bool IsAuthorized
		{
			get { return _isAuthorized; }
			set { _isAuthorized = value; }
		}

		public string LocaleString
		{
			get 
			{
				// Joins language, country and variant with underscores and omits empty parts:
				// "fr", "CA", "" gives "fr_CA", and "fr", "", "" gives "fr".
				StringBuilder res = new StringBuilder( 10 );
				res.Append( Language );

				string country = LanguageCountry;
				string variant = LanguageVariant;

				if ( ! String.IsNullOrEmpty( country ) )
				{
					res.Append( "_" );
					res.Append( country );
				}

				if ( ! String.IsNullOrEmpty( variant ) )
				{
					res.Append( "_" );
					res.Append( variant );
				}

				return res.ToString();
			}
		}
		
		/// Locale
		public VallaraLocale Locale
		{
			get 
			{ 
				// Builds a new locale object on every read. The setter goes through the three
				// properties, so it invalidates the caches three times.
				return new VallaraLocale( this.Language, this.LanguageCountry, this.LanguageVariant );
			}
			set
			{
				this.Language			= value.Language;
				this.LanguageCountry	= value.Country;
				this.LanguageVariant	= value.Variant;
			}
		}

		public string DebugMode
		{
			get { return _currentDebugMode; }			
		}

		/// ISession
		public string Language
		{
			get { return _currentLanguage; }
            set
            {
                _currentLanguage = value;
				// A language change alters the variant key, so cached variants and file entries
				// are dropped.
				Invalidate();
            }
		}

		public string LanguageCountry
		{
			get { return _currentLanguageCountry; }
            set
            {
                _currentLanguageCountry = value;
				Invalidate();
            }
		}

		public string LanguageVariant
		{
			get { return _currentLanguageVariant; }
            set
            {
                _currentLanguageVariant = value;
				Invalidate();
            }
		}

		///ISession
		public string ThemeName
		{
			get { return _currentThemeName; }
			set
			{
				_currentThemeName = value;
				Invalidate();
			}
		}

		/// ISession
		public string ThemeColor
		{
			get { return _currentThemeColor; }
			set
			{
				_currentThemeColor = value;
				Invalidate();
			}
		}

		public string Device
		{
			get { return _currentDevice; }
		}

		public DeviceCaps DeviceCapabilities
		{
			get { return _device; }
		}

		public string Version
		{
			get { return _currentVersion; }
		}


		/// <summary>
		/// Builds the key that identifies this session's combination of site, locale, device,
		/// version, theme and security key. In master mode the site part is "_global" and the theme
		/// is the original one from the theme translation. Otherwise, when selectorParam is true
		/// and master theme mode is on, only the site part becomes "_global". selectorParam is
		/// unboxed to bool whenever master mode is off, so it must then be a boxed bool.
		/// </summary>
		public string GetVariantKey( object selectorParam )
		{
			string site = "";
			string themeName = this.ThemeName,
				themeColor = this.ThemeColor;

			if ( _masterMode )
			{
				site = "_global";
				themeName = OriginalThemeName;
				themeColor = OriginalThemeColor;
			}
			else if ( (bool)selectorParam && _masterThemeMode ) site = "_global";
			else
			{
				site = this.Site.SiteName;
			}

			// Null parts concatenate as empty strings: site "shop", locale en/GB/"", device
			// "html", no version, theme "blue"/"dark" and key "work" give
			// "shop#en#GB##html##blue#dark#work".
			return site 
				+ "#" + Language 
				+ "#" + LanguageCountry
				+ "#" + LanguageVariant
				+ "#" + Device
				+ "#" + Version 
				+ "#" + themeName
				+ "#" + themeColor
				+ "#" + _currentVersionSecKey;
		}

		/// <summary>
		/// Answers scripted reads of session properties. Names from ValdazaResourceStrings compare
		/// case-insensitively, while "Page", "Debug", "Section" and "OldSection" must match
		/// exactly. Unknown names return null.
		/// </summary>
		public string GetProperties( string pName, object selectorParam )
		{
			if( this.Site == null )
			{
				VallaraLog.Debug( "ValdazaSession::GetProperties : Site==null for session:" + _sessionKey );
			}

			// The site name follows the same master and master-theme rules as GetVariantKey, and
			// selectorParam is unboxed the same way.
			if ( pName.ToLower().Equals( ValdazaResourceStrings.SITENAME.ToLower() ) )
			{
				if ( _masterMode ) return "_global";
				if ( (bool)selectorParam && _masterThemeMode ) return "_global";

				return this.Site.SiteName;
			}

			else if ( pName.ToLower().Equals( ValdazaResourceStrings.DEVICE.ToLower() ) )
			{
				return _currentDevice;
			}
			
			else if ( pName.ToLower().Equals( ValdazaResourceStrings.VERSION.ToLower() ) )
			{
				return _currentVersion;
			}
			
			else if ( pName.ToLower().Equals( ValdazaResourceStrings.LANGUAGE.ToLower() ) )
			{
				return _currentLanguage;
			}
			
			else if ( pName.ToLower().Equals( ValdazaResourceStrings.LANGUAGE_COUNTRY.ToLower() ) )
			{
				return _currentLanguageCountry;
			}
			
			else if ( pName.ToLower().Equals( ValdazaResourceStrings.LANGUAGE_VARIANT.ToLower() ) )
			{
				return _currentLanguageVariant;
			}
			
			else if ( pName.ToLower().Equals( ValdazaResourceStrings.THEME_COLOR.ToLower() ) )
			{
				// In master mode theme name and color report the original theme rather than the
				// customised current one.
				if ( _masterMode ) return OriginalThemeColor;
				return _currentThemeColor;
			}
			
			else if ( pName.ToLower().Equals( ValdazaResourceStrings.THEME_NAME.ToLower() ) )
			{
				if ( _masterMode ) return OriginalThemeName;
				
				return _currentThemeName;
			}
			
			else if ( pName.ToLower().Equals( ValdazaResourceStrings.VERSIONSECKEY.ToLower() ) )
			{
				return _currentVersionSecKey;
			}

			else if ( pName.Equals( "Page" ) ) return _currentPageName;
			else if ( pName.Equals( "Debug" ) ) return _currentDebugMode;
			else if ( pName.Equals( "Section" ) ) return _currentSection;
			else if ( pName.Equals( "OldSection" ) ) return _oldSection;
			
			else if ( pName.Equals( ValdazaResourceStrings.BeforeActionHook ) ) return _beforeActionHook;
			else if ( pName.Equals( ValdazaResourceStrings.GlobalMessage ) ) return this.ErrorMessage;

			return null;
		}

		public void ResetDevice()
		{
			_device = null;
		}

        /// VallaraScriptable
		public void SetProperties( string pName, string val )
		{
			bool invalidateVariantKey = false;
			
			if ( pName.ToLower().Equals( ValdazaResourceStrings.DEVICE.ToLower() ) )
			{
				invalidateVariantKey = true;
				_currentDevice = val;
			}
			else if ( pName.ToLower().Equals( ValdazaResourceStrings.VERSION.ToLower() ) )
			{
				invalidateVariantKey = true;
				_currentVersion = val;
			}
			else if ( pName.ToLower().Equals( ValdazaResourceStrings.LANGUAGE.ToLower() ) )
			{
				invalidateVariantKey = true;
				_currentLanguage = val;
			}
			else if ( pName.ToLower().Equals( ValdazaResourceStrings.LANGUAGE_COUNTRY.ToLower() ) )
			{
				invalidateVariantKey = true;
				_currentLanguageCountry = val;
			}
			else if ( pName.ToLower().Equals( ValdazaResourceStrings.LANGUAGE_VARIANT.ToLower() ) )
			{
				invalidateVariantKey = true;
				_currentLanguageVariant = val;
			}
			else if ( pName.ToLower().Equals( ValdazaResourceStrings.THEME_COLOR.ToLower() ) )
			{
				invalidateVariantKey = true;
				_currentThemeColor = val;
			}
			else if ( pName.ToLower().Equals( ValdazaResourceStrings.THEME_NAME.ToLower() ) )
			{
				invalidateVariantKey = true;
				_currentThemeName = val;
			}
			else if ( pName.ToLower().Equals( ValdazaResourceStrings.VERSIONSECKEY.ToLower() ) )
			{
				invalidateVariantKey = true;
				_currentVersionSecKey = val;
			}
			
			else if ( pName.Equals( "Page" ) ) _currentPageName = val;
			else if ( pName.Equals( "Debug" ) ) _currentDebugMode = val;
			else if ( pName.Equals( "Section" ) ) _currentSection = val;
			
			else if ( pName.Equals( ValdazaResourceStrings.BeforeActionHook ) ) _beforeActionHook = val;
			else if ( pName.Equals( ValdazaResourceStrings.GlobalMessage ) ) this.Message = val;
			else throw new VallaraException( "bad session property name: " + pName );

			if ( invalidateVariantKey )	Invalidate();
		}

        /// The current section
		public string CurrentSection
		{
			get {return _currentSection;}
			set {_currentSection = value;}
		}

		
		/// Get an initialized ValdazaRessource containing a pagename script
		public ValdazaResource GetPage( string pageName )
		{			
			// Looks up the first variant by name, then narrows to the variant matching this
			// session. A missing page throws instead of returning null.
			ValdazaResource firstPage = _compileContext.GetResource( ValdazaResourceStrings.PAGE_RESOURCE, pageName );
			ValdazaResource page = (ValdazaResource)GetCurrentVariant( this, firstPage );

			if ( page == null )
                throw ErrorHelper.GetValdazaError( null, VallaraString.Format(
						EngineLocalizedStringsBase.ERR_RESOURCE_NOT_PAGE, pageName ) );

			return page;
		}

		public ValdazaResource GetResource( string resourceType, string resourceName )
		{
			ValdazaResource firstRes = _compileContext.GetResource( resourceType, resourceName );
			ValdazaResource res = (ValdazaResource)GetCurrentVariant( this, firstRes );

			if ( res == null )
			{
				// The same localized message is used for any resource type, not only pages.
				throw ErrorHelper.GetValdazaError( null, VallaraString.Format(
					EngineLocalizedStringsBase.ERR_RESOURCE_NOT_PAGE, resourceName ) );
			}

			return res;
		}

		/// The current session rendering context wrapper
		public RenderingContext LastRenderingContext
		{
			get { return _ctx; }
		}

		/// The current session rendering context wrapper
		public RenderingContext RenderingContext
		{
			get { return _ctx; }
			set { _ctx = value; }
		}

		public void InvalidateStyleManager()
		{
			// Resets the sub-context of the current rendering context if one exists, then the
			// session's own extenders.
			if ( _ctx != null) _ctx.InvalidateSubContext();

			this.InvalidateSubContext();
		}

		public void InvalidateSubContext()
		{
			// Null only before InitSession has created the table.
			if ( _engineExtender == null ) return;

			IDictionaryEnumerator enumerator = _engineExtender.GetEnumerator();
			while ( enumerator.MoveNext() )
			{
				ISessionExtender subCtx = (ISessionExtender)enumerator.Value;
				// The cast fails if an entry is not an ISessionExtender.
				subCtx.Reset();
			}
		}

        /// called when we need to invalidate this session context
		public void Invalidate()
		{
			this.InvalidateStyleManager();

			// The cache is locked because GetFileEntry and SetFileEntry may run on other threads,
			// such as an asynchronous action.
			lock ( _fileEntryCache.SyncRoot ) _fileEntryCache.Clear();
			if ( _customizableProvider != null ) _customizableProvider.Invalidate();
		}

        /// called to check the underlying site, to know if we need invalidation
        public void CheckNeedReload()
        {
            // Compares the stored versions with the file manager's; when either scripts or data
            // sources have changed, cached variants are thrown away before this request is served.
            if ( this.NeedReloadScript || this.NeedReloadDatasource ) Invalidate();
        }

		#endregion "ISession implementation"

		/// adapted from iLivePage .....
		internal static VallaraLocale InitLanguage( string cookieStr, string acceptLanguage )
		{
			string language = null;
			string country = null;
			string variant = null;

			if ( cookieStr != null )
			{
				cookieStr = VallaraString.Replace( cookieStr, "%5F", "_" );

				// Cookie "fr%5FFR" becomes "fr_FR", the separator is at 2, and the result is
				// language "fr", country "FR". A cookie with no underscore, or one that starts
				// with it, falls back to en/GB.
				int sep = cookieStr.IndexOf( "_" );
				if ( sep > 0 )
				{
					language = VallaraString.SubString( cookieStr, 0, sep );
					country = VallaraString.SubString( cookieStr, sep + 1 );
					variant = "";
				}
				else
				{					
					language = "en";
					country = "GB";
					variant = "";
				}
			}
			else if ( acceptLanguage != null )
			{
				// A five-character value is split only at an underscore: "en_US" gives en/US,
				// while "en-US" sets nothing and ends up as en/GB below.
				if ( acceptLanguage.Length == 5 )
				{
					int sep = acceptLanguage.IndexOf( "_" );
					if ( sep > 0 )
					{						
						language = VallaraString.SubString( acceptLanguage, 0, sep );
						country = VallaraString.SubString( acceptLanguage, sep + 1 );
						variant = "";
					}
				}
				else if ( acceptLanguage.Length > 2 )
				{					
					// Longer values keep their first two characters as the language, so
					// "de,en;q=0.5" gives "de" with no country.
					language = VallaraString.SubString( acceptLanguage, 0, 2 );
					country = "";
					variant = "";
				}
				else
				{					
					language = acceptLanguage;
					country = "";
					variant = "";
				}
			}
			
			// Covers both values being null and the five-character case without an underscore.
			if ( language == null )
			{				
				language = "en";
				country = "GB";
				variant = "";
			}
			return new VallaraLocale( language, country, variant );
		}

        /// <summary>
        /// Sets the session locale fields through InitLanguage, tells the server event handler, and
        /// writes the locale cookie when forced or when the resolved name differs from the cookie
        /// value. The fields are assigned directly, so no Invalidate happens here.
        /// </summary>
        public void _initLanguage(
			ValdazaConnector req,
			string cookieStr,
			string acceptLanguage, 
			bool forceCookieWrite )
        {
			VallaraLocale localeFind = InitLanguage(cookieStr, req.AcceptLanguage);
			_currentLanguage = localeFind.Language;
			_currentLanguageCountry = localeFind.Country;
			_currentLanguageVariant = localeFind.Variant;

			// The compatibility name is what goes into the cookie and is compared with the cookie
			// just read, so an unchanged locale is not written again on every request.
			string localeBestString = localeFind.CompatibilityName;

			if ( _valdazaSite.ValdazaServer.EventHandler != null)
			{
				_valdazaSite.ValdazaServer.EventHandler.UpdateLocale( 
					_valdazaSite, 
					this, 
					_currentLanguage, _currentLanguageCountry	);
			}

			if ( forceCookieWrite || !VallaraCore.AreEqual( localeBestString, cookieStr ) )
			{
				if ( req != null )
				{
					req.WriteCookie( "navigation2", "locale", localeBestString );
				}
			}
        }

        
        /// connector management
        [NonSerialized]private ValdazaConnector _connector;


		/// unchanging list (after initialization)
		[NonSerialized]private VallaraHashtable _subSection;

		/// unchanging list (after initialization)
		[NonSerialized]private VallaraHashtable _registeredContext;

		/// <summary>
		/// Sub-context targeted by the current request through "__valdaza_contextKey"; null when
		/// the request names none.
		/// </summary>
		[NonSerialized]private ValdazaSubSessionContext _currentOpenContext;

		/// <summary>
		/// Open context of the previous request, consulted when the current request opens none.
		/// </summary>
		[NonSerialized]private ValdazaSubSessionContext _lastOpenContext;

		///<summary>
		/// Initiate a new control sub context
		///</summary>
		public bool InitRequestProcessing(ValdazaConnector req)
		{
			_connector = req;

			/// To verify if the argument is hacked because the navigator is not
			/// able to handle javascript
			if ( ! _device.HasJsSupport &&
				req is ValdazaHttpConnector )
			{
				((ValdazaHttpConnector)req).VerifyCollection();
			}

			/// Set the masterWindow that has send the request .
			/// Usefull to control error and general navigator
			string masterPage = _connector.StringArg( "__valdaza_masterPage" );
			// The prefixed argument wins; the unprefixed "masterPage" is read only when the
			// prefixed one is empty.
			if ( String.IsNullOrEmpty( masterPage ) )
			{
				masterPage = _connector.StringArg( "masterPage" );
			}
			if ( !String.IsNullOrEmpty( masterPage ) )
			{
				// Once set, the return page stays for later requests that name no master page.
				_returnPage = masterPage;
			}

			if ( _returnPage != null && req is ValdazaHttpConnector )
			{
				ValdazaHttpConnector httpConnector = (ValdazaHttpConnector)req;
				httpConnector.ReturnPage = _returnPage;
			}


			// The locale is resolved only once per session; later changes come through properties
			// or UpdateValdazaSessionParameters.
			if( _currentLanguage == null )
			{				
				_initLanguage( req, req.ReadCookie( "navigation2", "locale", null ), req.AcceptLanguage, false );
			}

			UpdateCulture();

			_threadVariableManager.UpdateThread();
			// A new page-scope manager per request, so page variables never carry over between
			// requests.
			_pageVariableManager = new VariableManager( ValdazaVariableScopeEnum.Page );

			CheckNeedReload();
		
			_initCurrentOpenContext();
			_initRequestProcessingSubContext( req );
			
			// A loaded device's type key takes precedence over the stored device name.
			if ( _device != null )
			{
				InitSubDeviceContext(_device.DeviceTypeKey);
			}
			else
			{
				InitSubDeviceContext(_currentDevice);
			}

			// Async mode is reset here and worked out again by _dispatchRequestAction.
			_asyncContext = null;
			_isAsync = RenderingContext.AsyncMode.None;

			return true;
		}

		/// called after an HardInvalidate ( jslibrary reading .... )
		public void InitSubDeviceContext( string device )
		{
			/// set device if we change it by context no delete cookie

			_currentDevice = device;

			// The device name is chosen in order of priority: the argument, then
			// "__valdaza_outputdevice" or "sgxoutputdevice" from the request, then the device of
			// an open device sub-context, which wins over all.
			if ( _connector != null )
			{
				string deviceOutput = _connector.StringArg( "__valdaza_outputdevice", null );
				if ( String.IsNullOrEmpty( deviceOutput ) )
				{
					deviceOutput = _connector.StringArg( "sgxoutputdevice", null );
				}

				if ( !String.IsNullOrEmpty( deviceOutput ) )
				{
					_currentDevice = deviceOutput;
				}
			}

			/// changing the device context?
			
			ValdazaSubSessionDeviceContext deviceCtx = 
				(ValdazaSubSessionDeviceContext)GetOpenContext( typeof(ValdazaSubSessionDeviceContext), false);
			
			if ( deviceCtx != null )
			{
				_currentDevice = deviceCtx.Device;
			}

			// A new rendering context is allocated for the chosen device and wired to the site,
			// connector and session before its sub-context is initialised.
			_ctx = _renderEngine.AllocRenderingContext( _currentDevice, _valdazaSite.ResourceManager.FileManager );

			_ctx.DeviceCapabilities = _device;
			_ctx.DeviceName = _currentDevice;
			
			_ctx.Site = _valdazaSite;
			_ctx.ValdazaConnector = _connector;
			_ctx.Session = this;

			_ctx.InitSubContext();
			
			// Extenders are device specific, so a device change empties the table and
			// InitSubContext below rebuilds it; with the same device the existing extenders are
			// kept.
			if ( _oldDevice == null || !_oldDevice.Equals( _currentDevice ) )
			{
				_engineExtender.Clear();
			}
			_oldDevice = _currentDevice; 

			InitSubContext();

			// The evaluation context must render through the context just allocated.
			_progEvalContext.RenderingContext = _ctx;
		}

		/// Update thread language
		public void UpdateCulture()
		{
			// Sets the running thread's locale from language and country only; the variant is not
			// passed.
			VallaraCurrentThread.SetLocale( new VallaraLocale( 
				this.Language, this.LanguageCountry ), !VallaraCore.IsDesignMode );
		}

        /// Check the section name to know if we can set it directly in session
		private void _checkAndSetPageSection( 
			string actionSourcePageName,
			string actionSourceSectionName )
		{
			// Remembers the page and section before the action so mayNeedResetState can tell
			// whether they changed. A section forced by a sub-context counts as the previous
			// section.
			_oldSection = _currentSection;
			_oldPage = _currentPageName;

			_hasResetSection = false;
			_hasResetPage = false;

			string forceSection = 
				_getSubContextForceSection();	
			
			if ( forceSection != null ) _oldSection = forceSection;
			
			// In design mode page and section are never taken from the action.
			if ( _isDesignMode() ) return;

			if ( !String.IsNullOrEmpty( actionSourceSectionName ) )
			{
				// With no async context, the action's section is adopted only when Ajax is not
				// supported. Inside an async context it is adopted only until the async action has
				// completed or the End phase is reached. The flags record that the change came
				// from the action.
				if( _asyncContext == null )
				{
					if( ! AjaxSupport )
					{
    					_currentSection = actionSourceSectionName;
						_hasResetSection = true;
				    }
				}
				else if ( _asyncContext.Phase != ValdazaSubSessionAsyncContextPhaseEnum.End )
				{
					if ( _asyncActionResult == null || !_asyncActionResult.IsCompleted )
					{
						_currentSection = actionSourceSectionName;
						_hasResetSection = true;
					}
				}
			}
			if ( !String.IsNullOrEmpty( actionSourcePageName ) )
			{
				// A page named by the action is always adopted when there is no async context;
				// inside one it follows the same completion rule as the section.
				if( _asyncContext == null )
				{
					_currentPageName = actionSourcePageName;
					_hasResetPage = true;
				}
				else if ( _asyncContext.Phase != ValdazaSubSessionAsyncContextPhaseEnum.End )
				{
					if ( _asyncActionResult == null || !_asyncActionResult.IsCompleted )
					{
						_currentPageName = actionSourcePageName;
						_hasResetPage = true;
					}
				}
			}
		}

		/// <summary>
		/// Puts back the page and section saved by _checkAndSetPageSection, skipping null or empty
		/// saved values.
		/// </summary>
		private void _restoreSection()
		{
			if ( !String.IsNullOrEmpty( _oldSection ) ) _currentSection = _oldSection;
			if ( !String.IsNullOrEmpty( _oldPage ) ) _currentPageName = _oldPage;
		}

		/// <summary>
		/// Runs the optional before-action hook script. No hook means proceed. The hook is compiled
		/// on each call, must have a boolean domain or an exception is thrown, and a false result
		/// cancels the action.
		/// </summary>
		private bool _evaluateBeforeActionHook()
		{
			if ( _beforeActionHook == null ) return true;
			
			ProgCompileContext ctx = CompileContext;
			VallaraExpression expr = ctx.Compile( _beforeActionHook );

			if ( ! ( expr.Domain is VallaraBoolean.Domain ) )
				throw new VallaraException( "bad before action hook: domain is not bool: " + expr.Domain );

			using ( PrinoraContext prinora = PrinoraContext.FromExpressionContext(_progEvalContext) )
			{
				return VallaraBoolean.Unbox( expr.GetValue( prinora, null ) );
			}
		}

		/// <summary>
		/// Resolves the action for this request from the action sub-context, or a default one that
		/// the event handler may replace. It then sets the async mode from async, Ajax and JSON
		/// contexts, checks authorisation, the hook, the state manager and the action tick, and
		/// runs the action synchronously or through BeginInvoke. It returns STATE_UPDATE_NORENDER
		/// when nothing should be rendered, STATE_NONE otherwise.
		/// </summary>
		private int _dispatchRequestAction()
		{			
			string action = null;
			string targetSectionName = "";
			string targetPageName = "";

			ValdazaActionModeEnum? actionMode = null;

			ValdazaSubSessionActionContext actionCtx = null;
			bool multiAction = false;
			
			object actionTarget = null;
			long actionTick = 0;
			ValdazaBindingContainerObject bindingObj = null;
			VallaraHashtable actionThisMap = null;

			_isAsync = RenderingContext.AsyncMode.None;

		    actionCtx = (ValdazaSubSessionActionContext)GetOpenContext( typeof(ValdazaSubSessionActionContext), false );

			/// if action context initialize default action context
			if ( actionCtx == null )
			{
				// With no action context in the open chain, one is built from the request, and the
				// event handler may replace it.
				actionCtx = ValdazaSubSessionActionContext.InitDefaultSubSessionActionContext( 
					this, _compileContext, _progEvalContext, _connector);

				/// allow user override default action context with "EventHandler"
				ValdazaEventHandler eventHandler = _valdazaSite.ValdazaServer.EventHandler;
				if ( eventHandler != null )
				{
					actionCtx = eventHandler.UpdateDefaultSubSessionActionContext(
						this, _compileContext, _progEvalContext, actionCtx, _connector 	);
				}
			}
			/// if action context initiated override resolver
			else actionCtx.Override(this, _compileContext, _progEvalContext, _connector);
			
			if ( actionCtx != null )
			{
				action = actionCtx.MainAction;
				actionMode = actionCtx.ActionMode;
				targetSectionName = actionCtx.CurrentSection;
				targetPageName = actionCtx.CurrentPage;
				actionTarget = actionCtx.ThisObj;
				bindingObj = actionCtx.BindingObj;

				multiAction = actionCtx.MultiAction;

				actionThisMap = actionCtx.ThisMap;

				actionTick = actionCtx.ActionTick;
			}
			else if ( _currentOpenContext != null )
			{
				if ( _currentOpenContext.CurrentPage != null )
				{
					targetPageName = _currentOpenContext.CurrentPage;
				}

				if ( _currentOpenContext.CurrentSection != null )
				{
					targetSectionName = _currentOpenContext.CurrentSection;
				}
			}



			/// chek na.action context
			_asyncContext = (ValdazaSubSessionAsyncContext)GetOpenContext( typeof(ValdazaSubSessionAsyncContext), false );
			// An async sub-context in the chain makes this an HTML async request.
			if ( _asyncContext != null )
			{
				_isAsync = RenderingContext.AsyncMode.HtmlAsync;
			}

			/// isAjax from requests
			if ( _ajaxSupport )
			{
				ValdazaSubSessionAjaxContext ajaxCtx = (ValdazaSubSessionAjaxContext)GetOpenContext( typeof(ValdazaSubSessionAjaxContext), false );
				// Without an Ajax sub-context, "__valdaza_ajax" set to true creates one. It
				// renders itself, is limited to the "section" element of "index", and becomes the
				// current open context for the rest of the request.
				if ( ajaxCtx == null  )
				{
					string ajaxMode = _connector.StringArg( "__valdaza_ajax", "false" );
					bool isAjax = VallaraBoolean.Parse( ajaxMode, false );

					if ( isAjax )
					{
						ajaxCtx = new ValdazaSubSessionAjaxContext();
						ajaxCtx.SelfRender = true;
						ajaxCtx.AddLimiter( new ValdazaSubSessionLimitContext.LimitersDesc( "index", "section" ) );
						this._currentOpenContext = ajaxCtx;
					}
				}

				if ( ajaxCtx != null )
				{
					_isAsync = RenderingContext.AsyncMode.HtmlAsync;
					// The Ajax context decides which form the rendering context works on.
					_ctx.Form = ajaxCtx.CurrentForm;
				}
			}

			ValdazaSubSessionJSONContext jsonCtx = (ValdazaSubSessionJSONContext)GetOpenContext( typeof(ValdazaSubSessionJSONContext), false );
            if ( jsonCtx == null )
            {
                // A non-empty "__valdaza_service" argument opens a JSON context, which then
                // replaces any Ajax context as the current open context.
                string json = _connector.StringArg( "__valdaza_service", "" );
                if ( !String.IsNullOrEmpty( json ) )
                {
                    jsonCtx = new ValdazaSubSessionJSONContext();
                    this._currentOpenContext = jsonCtx;
                }
            }

            if ( jsonCtx != null )
            {
                // JSON mode takes precedence over HTML async mode set above.
                _isAsync = RenderingContext.AsyncMode.JSONAsync;
            }

			if ( _isAsync == RenderingContext.AsyncMode.None )
			{
				// A full page reload needs every script emitted again, so the inserted-script
				// table is cleared; partial updates keep it.
				_scriptInserted.Clear();
			}


			_checkAuthorized();	

			// Sub-contexts dispatch before the page and section are adopted, so their effects,
			// such as a forced section, apply first.
			_dispactchRequestActionSubContext();

			_checkAndSetPageSection( targetPageName, targetSectionName );

			/// don't remove this line .....
			if ( !_isAuthorized && action != null 
				&& !action.StartsWith( "localHelper." ) 
				&& !action.StartsWith( "session." ) ) 
					return StateManager.STATE_NONE;


			if ( ! _evaluateBeforeActionHook() )
			{
				// The tick advances even when the hook cancels, so the page rendered next carries
				// a fresh valid tick.
				_incrementActionTick();
				return StateManager.STATE_NONE;
			}


			// The state manager may finish the request itself, in which case nothing more runs
			// here.
			int updateState = _stateManager.Init( this, _currentPageName );
			if ( updateState == StateManager.STATE_UPDATE_NORENDER ) return updateState;

			
			_currentFormContainer = null;
			_currentBindingObj = null;

			bool isEmptyAction = false;

			if ( ! multiAction && action != null )
			{
				// "$" or an empty string marks an empty action, which skips the timeout and
				// sequence checks below.
				if ( action.Equals("$")|| action.Length == 0 ) isEmptyAction = true;
			}

			// NavigateOnly runs the action without form binding and without the sequence check.
			// SkipSequenceCheck and SkipSequenceAndValidate skip only the sequence check.
			bool useOldValidator = 
				actionMode.GetValueOrDefault() == ValdazaActionModeEnum.NavigateOnly
				&& actionMode.HasValue;

			bool ignoreActionTickCheck =
				actionMode.GetValueOrDefault() == ValdazaActionModeEnum.SkipSequenceCheck
				&& actionMode.HasValue;

			if ( actionMode.GetValueOrDefault() == ValdazaActionModeEnum.SkipSequenceAndValidate
				&& actionMode.HasValue )
			{
				ignoreActionTickCheck = true;
			}
			

			if ( !isEmptyAction )
			{
				// A tick older than the session's creation, for example from a page served before
				// a restart, is reported as a timeout and clears the section.
				if ( actionTick > 0 && actionTick < _createTick )
				{
					this.Message = EngineLocalizedStringsBase.SessionTimedOut;
					this._currentSection = null;
					_incrementActionTick();
					return StateManager.STATE_NONE;
				}

				// Later requests of a running async action carry the same tick, which was consumed
				// at the start, so they skip the sequence check.
				if ( _asyncContext != null && _asyncContext.Phase == ValdazaSubSessionAsyncContextPhaseEnum.Refresh )
				{
					ignoreActionTickCheck = true;
				}

				// Each issued tick is accepted once: a known tick is removed from the table, so a
				// replayed or stale post fails with the not-in-sequence message. Design mode
				// tolerates unknown ticks.
				if ( ! useOldValidator && ! ignoreActionTickCheck && actionTick != 0 )
				{
					object actionTickObj = VallaraInteger.BoxLong( actionTick );
					object obsoleteAction = _actionTickTable[ actionTickObj ];

					if ( obsoleteAction != null )
					{
						_actionTickTable.Remove( actionTickObj );
					}
					else
					{
						if ( !_ctx.IsDesignMode() )
						{						
							this.Message = EngineLocalizedStringsBase.ERR_NOTINSEQACTION ;
							_incrementActionTick();
							return StateManager.STATE_NONE;
						}
					}

					// The consumed action context is unregistered for synchronous requests; async
					// ones keep it for later refresh requests.
					if ( actionCtx != null && _asyncContext == null ) /// keep actionCtx for asynchronous action
					{
						this.RemoveSessionContext( actionCtx );
					}
				}
			}

			// A multi-action context runs every action in order against the same target, without
			// form binding.
			if ( multiAction && actionCtx != null )
			{
				int count = actionCtx.ActionCount;
				for ( int i=0; i< count; i++)
				{
					action = actionCtx.GetAction(i);
					DoAction( action, actionTarget, null );
				}
			}
			/// If click on button with action
			else if ( ! String.IsNullOrEmpty( action ) )
			{				
				/// Do normal action
				if ( bindingObj == null || useOldValidator )
				{					
					if ( _isAsync == RenderingContext.AsyncMode.HtmlAsync
						&& _asyncContext != null )
					{
						// Only the Start phase launches the action, on a thread-pool delegate with
						// this session passed so the worker can register it. Moving to Refresh
						// keeps the following polling requests from launching it again.
						if ( _asyncContext.Phase == ValdazaSubSessionAsyncContextPhaseEnum.Start )
						{
							DoActionDelegate doAction = new DoActionDelegate( this.DoAction ); 
							
							_asyncActionResult = doAction.BeginInvoke( 
								action, actionTarget, this, null, null );
							_asyncContext.Phase = ValdazaSubSessionAsyncContextPhaseEnum.Refresh;
						}
					}
					else
					{
						DoAction( action, actionTarget, null );
					}
				}
				
				/// validate the form 
				else 
				{
					if ( _isAsync == RenderingContext.AsyncMode.HtmlAsync
						&& _asyncContext != null )
					{
						if ( _asyncContext.Phase == ValdazaSubSessionAsyncContextPhaseEnum.Start )
						{
							DoFormActionDelegate doFormAction = new DoFormActionDelegate( this.DoFormAction );
							
							_asyncActionResult = doFormAction.BeginInvoke( 
								bindingObj, action, actionMode, actionTarget, actionThisMap, this, null, null );
							_asyncContext.Phase = ValdazaSubSessionAsyncContextPhaseEnum.Refresh;
						}
					}
					else
					{
						// A binding object sends the action through form binding and validation
						// first.
						DoFormAction( bindingObj, action, actionMode, actionTarget, actionThisMap, null );
					}
				}
			}


			// A new tick is issued for every request that gets this far, so the rendered page
			// carries a valid tick for its next post.
			_incrementActionTick();

			_resetFormContainer( actionMode );

			// A redirect issued by the action means the response is already decided and no page is
			// rendered.
			if ( _connector.IsRedirected ) return StateManager.STATE_UPDATE_NORENDER;
			return StateManager.STATE_NONE;
		}

		/// <summary>
		/// A message delegate overrides the message whether or not the session is authorised.
		/// Without one, an unauthorised session shows the too-many-sessions text.
		/// </summary>
		private void _checkAuthorized()
		{
			if ( ! _isAuthorized )
			{
				if ( _authorizedMessage != null ) this.Message = _authorizedMessage();
				else this.Message = EngineLocalizedStringsBase.TooManySessions ;
			}
			else if ( _authorizedMessage != null ) this.Message = _authorizedMessage();
		}

		/// increment the number of action for this session
		/// ActionTick corresponds to the number of action (user interaction / page)
		private void _incrementActionTick()
		{
			// An open sub-context chain that asks to ignore ticks keeps the current tick, so pages
			// built for that context stay valid.
			if ( HasOpenContext() && _getSubContextIgnoreActionTick() ) return;

			// The tick is the current time in ticks. It is recorded once and removed when posted
			// back, so the table holds ticks issued but not yet used.
			_actionTick = DateTime.Now.Ticks;
			_actionTickTable[ _actionTick ] = VallaraBoolean.True;
		}

        /// generate page ( html )
		public void GeneratePage()
		{
			// Resolves the page and optional section, applies design-time display modes, renders,
			// then records the file versions so later reload checks compare against what was just
			// used.
			if ( _counters != null )
			{
				_counters.DoGlobalEvent( ValdazaCounter.EVT_PAGE_GENERATION );
			}

			ValdazaResource page = this.GetPage( _currentPageName );
			ValdazaResource section = null;

			if ( _currentSection != null )
			{
				// A missing section does not stop rendering; it only sets the message, and the
				// page renders without that section.
				try
				{
					section = this.GetPage( _currentSection );
				}
				catch ( Exception )
				{
					this.Message = VallaraString.Format(
						EngineLocalizedStringsBase.ERR_RESOURCE_NOT_PAGE, _currentSection );
				}
			}

			if( page != null )
			{
				DesignTimeDisplayModeEnum? pageDisplayType = page.GetDesignTimeDisplayMode();

				// A page marked NoDisplay is replaced by the "designer" page.
				if ( pageDisplayType == DesignTimeDisplayModeEnum.NoDisplay )
				{
					_currentPageName = "designer";
					page = this.GetPage( _currentPageName );
				}
			}

			if( section != null )
			{
				DesignTimeDisplayModeEnum? sectionDisplayType = section.GetDesignTimeDisplayMode();

				// Section display modes: NoDisplay and NoPreview switch the section to a designer
				// name, and PreviewFullScreen renders the section as the page with no section.
				if ( sectionDisplayType == DesignTimeDisplayModeEnum.NoDisplay )
				{
					_currentSection = "designer";
					section = this.GetPage( _currentPageName );
				}
				else if ( sectionDisplayType == DesignTimeDisplayModeEnum.NoPreview )
				{
					_currentSection = "designernopreview";
					section = this.GetPage( _currentPageName );
				}
				else if ( sectionDisplayType == DesignTimeDisplayModeEnum.PreviewFullScreen )
				{
					_currentPageName = _currentSection;
					_currentSection = null;
					page = this.GetPage( _currentPageName );
				}
			}

			// Refreshed on each page generation; AccessStamp exposes it.
			_accessStamp = new VallaraTimestamp().WithoutMillis();
	
			if( page == null )
			{
				// The error page HTML-encodes the page name and the request URL before writing
				// them, and links to a session.GoPage('index') action.
				StringBuilder error = new StringBuilder( 500 );
				error.Append("La page demandée n'existe pas : ");
				error.Append( HttpUtility.HtmlEncode( _currentPageName ) );
				error.Append(" <br><br><br>");
				error.Append("<a href=\"" );
				error.Append( HttpUtility.HtmlAttributeEncode( _connector.RequestUrl ) );
				error.Append( "?__valdaza_action=session.GoPage('index')\" > Retour à la page Index </a>");

				_ctx.ValdazaConnector.Write( _valdazaSite.ValdazaServer.MkError( error.ToString(), error.ToString(), _connector ) );
			}
			else
			{
				RenderPage( page );
			}

			// After this, NeedReloadScript and NeedReloadDatasource stay false until the file
			// manager reports a new version.
			_updateVersionning();
		}

		/// <summary>
		/// Stores the current script and data-source versions for both the site and the "_global"
		/// library.
		/// </summary>
		private void _updateVersionning()
		{
			string siteName = _valdazaSite.SiteName;
			
			_siteScriptVersion = this.FileManager.GetScriptVersion( siteName );
            _siteDatasourceVersion = this.FileManager.GetDataSourceVersion( siteName );

			_masterScriptVersion = this.FileManager.GetScriptVersion( "_global" );
            _masterDatasourceVersion = this.FileManager.GetDataSourceVersion( "_global" );
		}

		/// Render the page passed in parameter
		public void RenderPage( ValdazaResource page )
		{
			CultureInfo uiCultInfo = Thread.CurrentThread.CurrentUICulture;

			try
			{
				if ( VallaraCore.IsDesignMode )
				{
					// In design mode the UI culture follows the thread culture while rendering;
					// the finally block restores the saved value.
					Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
				}

				IDictionaryEnumerator enumerator = _engineExtender.GetEnumerator();
					
				while ( enumerator.MoveNext() )
				{
					ISessionExtender ext = (ISessionExtender)enumerator.Value;
					ext.BeginRequest();
				}
				
				/// control context maintient des referneces sur les composants
				/// cest dangereux. il ne faut en aucun cas serializer cet objet
                ValdazaSubSessionContext outputCtx = GetOutputContext( _ctx );

				// The async mode is passed to the rendering context unless the async action has
				// reached its End phase, which renders normally.
				if ( _isAsync != RenderingContext.AsyncMode.None )
				{
					if ( _asyncContext == null || _asyncContext.Phase != ValdazaSubSessionAsyncContextPhaseEnum.End )
					{
						_ctx.IsAsync = _isAsync;
					}
				}

				if ( ( outputCtx is ValdazaSubSessionAjaxContext
					|| _currentOpenContext is ValdazaSubSessionAjaxContext ) )
				{
					// When data sources changed, a partial Ajax update cannot be trusted, so the
					// output context is dropped and the full page is rendered.
					if ( this.NeedReloadDatasource )
					{
						outputCtx = null;
						_ctx.IsAsync = RenderingContext.AsyncMode.None;
					}
				}

				_ctx.OutputContext = outputCtx;
				_ctx.BeginRender();

				//// user events
				ValdazaEventHandler evHandler = _valdazaSite.ValdazaServer.EventHandler;
				if ( evHandler != null ) evHandler.BeginRender( _valdazaSite, _ctx );

				// The main resource is set only without an open sub-context; with one, the
				// sub-context supplies what is rendered.
				if ( !HasOpenContext() )
				{
					_ctx.MainResource = page;
				}

				object uiOutput = null;

				// A request carrying "__valdaza_popup" with no output context renders no main
				// resource, so uiOutput stays null.
				string isPopup = _connector.StringArg( "__valdaza_popup" );

				/// if an output context is not present then render component
				if ( outputCtx != null )
				{
					outputCtx.GenerateOutput( _ctx );
				}
				else if ( isPopup == null )
				{
					uiOutput = _renderEngine.RenderMainResource( _ctx, page );
				}
				
				if ( evHandler != null ) evHandler.EndRender( _valdazaSite, _ctx );

				_ctx.EndRender();

				enumerator = _engineExtender.GetEnumerator();
				
				while ( enumerator.MoveNext() )
				{
					ISessionExtender ext = (ISessionExtender)enumerator.Value;
					ext.EndRequest();
				}

				/// flush HTML / Styles / Javscript
				_ctx.Canvas.Flush( _ctx.ValdazaConnector );
				
				_ctx.ValdazaConnector.RegisterRenderingResult( uiOutput );
		
				/// Stocke les fichiers CSS à éliminer
				/// ( lorsqu'ils sont temporaires )
				if ( _ctx.ValdazaConnector.OutputFileName != null )
				{
					// A temporary output file is queued for deletion by CleanDirtyFile.
					RegisterDirtyFile( _ctx.ValdazaConnector.LocalOutputPath );
				}

                /// Need to keep the design time rendering context
                /// to enter in the design mode after the page render
				if ( ! _ctx.NeedHostControl() ) _ctx.Clean();
			}
			finally
			{
		        if ( VallaraCore.IsDesignMode )
		        {
					Thread.CurrentThread.CurrentUICulture = uiCultInfo;
		        }
			}
		}

        /// process a new request
        ///  parses action and add missing properties to request execution context
		public void ProcessRequest( ValdazaConnector req )
		{
			ValdazaServer.DisplayValdazaStateLn( "\n\n\n" );
			ValdazaServer.DisplayValdazaStateLn( "========================================================================================================\n" );
			ValdazaServer.DisplayValdazaStateLn( "Process a request:\n" );
			ValdazaServer.DisplayValdazaStateLn( "========================================================================================================\n" );

			if ( _counters != null )
			{
				_counters.DoGlobalEvent( ValdazaCounter.EVT_REQUEST_PROCESSING );
			}

			bool contextInitialized = InitRequestProcessing( req );
			if ( !contextInitialized ) return;

			//// User event
			ValdazaEventHandler evtHandler = _valdazaSite.ValdazaServer.EventHandler;
			if ( evtHandler != null ) evtHandler.BeforeDispatchAction();

			int nextStep = _dispatchRequestAction();
			
			UpdateCulture();

			// Called again so the message reflects any authorisation change made by the action.
			_checkAuthorized();

			if ( nextStep != StateManager.STATE_UPDATE_NORENDER )
			{
				GeneratePage();
			}

			// The message is kept across a redirect or a security switch so the next request can
			// still show it; otherwise it is cleared once rendered.
			if ( ! _ctx.ValdazaConnector.IsRedirected && ! _ctx.ValdazaConnector.NeedSecuritySwitch ) this.Message = null;

			/// Can be performance hit because need to recompile all to enter in the design mode
			if( !_isDesignMode() && ! _ctx.NeedHostControl()  )
			{
				// The rendering and evaluation contexts are dropped after each request unless
				// design mode or a hosted control still needs them.
				this._ctx = null;
				this._currentFormContainer = null;
			
				this._progEvalContext = new ProgEvalContext( this );
			}
		}


		public bool _isDesignMode()
		{
			return _valdazaSite.ValdazaServer.IsDesignMode;
		}

        
		/// <summary>
		/// Snapshot of per-request state saved by PushContext and restored by PopContext.
		/// </summary>
		private class ValdazaSessionCtx
		{
			public RenderingContext Ctx;
			public ProgEvalContext EvalCtx;
			public string CurrentPageName;
			public VallaraHashtable EngineExtender;
			public ValdazaConnector Connector;
			public DeviceCaps DeviceCaps;
		}

		[NonSerialized]private VallaraStack _contextStack;

		/// <summary>
		/// Saves page name, rendering and evaluation contexts, extenders, connector and device,
		/// then starts with fresh ones so a nested request cannot disturb the outer one. Each push
		/// needs exactly one matching PopContext.
		/// </summary>
		public void PushContext()
		{
			ValdazaSessionCtx ctx = new ValdazaSessionCtx();
			ctx.CurrentPageName = _currentPageName;
			ctx.Ctx = _ctx;
			ctx.EvalCtx = _progEvalContext;
			ctx.EngineExtender = _engineExtender;
			ctx.Connector = _connector;
			ctx.DeviceCaps = _device;

			_engineExtender = new VallaraHashtable();
			_contextStack.Push( ctx );

			_device = new DeviceCaps();
			_progEvalContext = new ProgEvalContext( this );
			_ctx = null;
		}

		public void PopContext()
		{
			// Restores everything PushContext saved; the nested request's extenders, device and
			// contexts are discarded.
			ValdazaSessionCtx ctx = (ValdazaSessionCtx)_contextStack.Pop();

			_currentPageName = ctx.CurrentPageName;
			_ctx = ctx.Ctx;
			_progEvalContext = ctx.EvalCtx;
			_engineExtender = ctx.EngineExtender;
			_connector = ctx.Connector;
			_device = ctx.DeviceCaps;
		}

		public void SetSubSection( 
			string subSectionName, 
			string subSectionVal )
		{
			// Keys and values are plain strings; a later call for the same name replaces the
			// value.
			_subSection[ subSectionName ] = subSectionVal;
		}

		
		public string GetSubSection( string subSectionName )
		{
			return (string)_subSection[ subSectionName ];
		}


		/// The current resource (.page)
		public ValdazaResource CurrentResource
		{
			get
			{
				// Resolves the variant on every read and throws like GetPage when the page does
				// not exist.
				ValdazaResource page = GetPage( _currentPageName );
			
				return page;
			}
		}


		/// Return a String that contains the time elapsed sinxe the last connection
		public string Info()
		{
			StringBuilder sb=new StringBuilder();
			sb.Append( "site:" + _valdazaSite.SiteName );
			sb.Append( ";sessionKey:" + _sessionKey );
			sb.Append( ";Current Page:" + _currentPageName );
			sb.Append( ";Current Section:" + _currentSection );
			sb.Append( ";Creation Time:" + _createTick );

			string fromIp = "unknow";

			if( _connector != null && _connector is ValdazaHttpConnector )
			{
				ValdazaHttpConnector httpConnector = (ValdazaHttpConnector)_connector;
				VallaraHttpContext httpCtx = httpConnector.Context;
				fromIp = httpCtx.Request.UserHostAddress;
			}

			sb.Append( ";From Ip:" + fromIp );
			return sb.ToString();
		}

		public override string ToString()
		{
			StringBuilder result = new StringBuilder();
			result.Append( "site : " + _valdazaSite.SiteName ); result.Append( "\n" );
            result.Append( "masterKey : " + _valdazaSite.MasterKey ); result.Append( "\n" );
			result.Append( "sessionKey : " + _sessionKey ); result.Append( "\n" );
			result.Append( "Current Page : " + _currentPageName ); result.Append( "\n" );
			result.Append( "Current Section : " + _currentSection ); result.Append( "\n" );
			// Ticks are shown raw and as a short time; the action tick is 0 until the first action
			// is dispatched.
			result.Append( "Creation Time : " + _createTick + "  " + new DateTime( _createTick ).ToShortTimeString() ); result.Append( "\n" );
			result.Append( "Action Time : " + _actionTick + "  " + new DateTime( _actionTick ).ToShortTimeString()  ); result.Append( "\n" );
			result.Append( _device.ToString() ); result.Append( "\n" );

			return result.ToString();
		}

		public string ToShortString()
		{
			// Fills the eight columns of SessionFormater in the same order.
			return String.Format( 
				ValdazaSession.SessionFormater, 
				
				_valdazaSite.SiteName,
				_sessionKey,
				_currentSection,

				_createTick, 
				new DateTime( _createTick ).ToShortTimeString(), 

				_actionTick, 
				new DateTime( _actionTick ).ToShortTimeString(),

				_device.UserAgent );
		}

		/// Load device capabilities if the new navigator is better
		/// return true if navigator device is completely loaded
		public void LoadDeviceCaps( string userAgent )
		{		
			// Delegates to the device object; the device must not have been cleared by
			// ResetDevice.
			_device.LoadCapabilities( userAgent );
		}		
		
		/// Return the file manager of the current site
		public FileManager.FileManager FileManager
		{
			get
			{
				// Returns null rather than throwing when the site or its resource manager is
				// missing, which the reload checks rely on.
				if( _valdazaSite == null )
				{ return null; }
				else if( _valdazaSite.ResourceManager == null )
				{ return null; }
				
				return _valdazaSite.ResourceManager.FileManager;
			}
		}

		public ValdazaSite Site
		{
			get { return _valdazaSite; }
		}

		/// The connector
		public ValdazaConnector ValdazaConnector
		{
			get { return _connector; }
		}

		/// compile context
		public ProgCompileContext CompileContext
		{
			get { return _compileContext; }
		}

		/// evaluation context
		public ProgEvalContext EvalContext
		{
			get { return _progEvalContext; }
		}
		

		/// accessor
		[NonSerialized]private VallaraHashtable _actionTickTable;

		/// doAction function prototype
		public delegate void DoActionDelegate(
			string action, 
			object thisObj,
			ValdazaSession currentSession );

		/// Do the action
		public void DoAction( 
			string action, 
			object thisObj,
			ValdazaSession currentSession )
		{
			// A session is passed only on the async path, where the worker thread must register it
			// on the server. The finally block removes it again.
			if ( currentSession != null ) ValdazaServer.Server.Session = currentSession;
			
			try
			{

                VallaraExpression expr;

				try
				{					
					// Async actions also set the site's server session so code running on the
					// worker resolves to this session.
					if ( _isAsync != RenderingContext.AsyncMode.None )
					{
						_valdazaSite.ValdazaServer.Session = this;
					}

					ProgCompileContext session = CompileContext;

					/// Put the THIS scope
					if ( thisObj != null ) 
					{
						// A target object's type is pushed as the THIS scope before compiling and
						// popped afterwards.
						VallaraDomain thisDomain = session.ExpressionCompiler.GetObjectType( thisObj );
						session.PushThisType( thisDomain );
					}

					/// Compile action with session and liveSite compilation context
					/// If failed throw an uicompilecontext exception
					expr = session.Compile( action );

					/// Pop the THIS scope
					if ( thisObj != null ) session.PopThisType();
				}
				catch ( Exception e )
				{					
					// Compile errors are wrapped with the action, target, site and session key and
					// rethrown.
					throw ErrorHelper.GetValdazaError( 
						e,  VallaraString.Format( 
                               EngineLocalizedStringsBase.ERR_COMPILE_ACTION, 
                               action, 
                               thisObj, 
                               _valdazaSite.SiteName, _sessionKey ) );
				}
			
				ValdazaServer.DisplayValdazaStateLn( "doAction: the expression:" + expr.DebugString(0));

				/// If failed throw an uiRunTime Exception
				try
				{
					using( PrinoraContext prinora = 
						PrinoraContext.FromExpressionContext( _progEvalContext ) )
					{
						expr.GetValue( prinora, thisObj );
					}
				}
				catch ( Exception e )
				{
					// Runtime errors are not rethrown: the base message goes into Message for the
					// next page and the exception is logged.
					VallaraException eu = ErrorHelper.GetValdazaError( e, VallaraString.Format(
						EngineLocalizedStringsBase.ERR_EVALUATE_ACTION, 
						action, 
						thisObj,
						this._valdazaSite.SiteName ) );

					this.Message = eu.GetBaseException().Message;
					VallaraLog.Exception( eu );
				}
			}
			finally
			{
				if ( currentSession != null ) ValdazaServer.Server.RemoveSession();
			}
		}

		
		public delegate void DoFormActionDelegate( ValdazaBindingContainerObject bindingObj,
			string action, ValdazaActionModeEnum? actionMode, object thisObj, VallaraHashtable actionThisMap, 
			ValdazaSession currentSession );

		/// <summary>
		/// Binds posted form data to the binding object, optionally validates it, writes the
		/// instance back and runs the action when no error of Error severity remains. The errors
		/// stay in FormErrors for rendering, tagged with the page and section they belong to.
		/// </summary>
		public void DoFormAction( 
			ValdazaBindingContainerObject bindingObj,
			string action, 
			ValdazaActionModeEnum? actionMode, object thisObj,
			VallaraHashtable actionThisMap,
			ValdazaSession currentSession )
		{
			if ( currentSession != null ) ValdazaServer.Server.Session = currentSession;
			
			try
			{
				object bindingInstance = null;
				VallaraValidateConstraints constraint = null;
				BaseFormContainer form = null;
				VallaraPropertyContainer instance = null;
				VallaraPropertyContainer validateInstance = null;
                
				_currentBindingObj = bindingObj;
				bindingInstance = bindingObj.BindingObject;
				if ( bindingInstance == null ) 
				{
					// Without a binding instance nothing runs, not even the action.
					return;
				}
                
				constraint = (VallaraValidateConstraints)_registeredFormContrainsts[ bindingInstance ];
                
				_formErrors = new VallaraErrorContainer();
				_formErrorsPage = _currentPageName;
				_formErrorsSection = _currentSection;

				form = new BaseFormContainer( _progEvalContext, bindingInstance );
                
				instance = form.Instance;
				_currentFormContainer = form;

				/// Init form container instance with the connector
				form.InitFromRequest( _connector );

                /// Ignore constraint validation
				
				if ( actionMode.GetValueOrDefault() == ValdazaActionModeEnum.ResetForm
					&& actionMode.HasValue )
				{
					// ResetForm clears the form and returns without running the action.
					form.ResetForm( _formErrors, _formElementMap );
					return;
				}

				// Only Validate and SkipSequenceCheck switch validation on; other modes bind
				// without validating.
				bool doValidate = ( actionMode.GetValueOrDefault() == ValdazaActionModeEnum.Validate
					&& actionMode.HasValue )
					|| ( actionMode.GetValueOrDefault() == ValdazaActionModeEnum.SkipSequenceCheck
					&& actionMode.HasValue );

                /// Validate constraints / ouput a vaidate errors instance
				if ( doValidate && constraint != null )
				{
					form.ValidateBaseConstraints( _progEvalContext, _formErrors, constraint );
				}

				/// Push data captured by the connector in the validate instance
				try
				{
					form.InitToInstance( bindingObj, _formErrors, _formElementMap, actionThisMap );
				}
				catch ( Exception ef )
				{
					// A binding failure is logged, surfaced through Message, and ends the form
					// action without running it.
					VallaraException ex = ErrorHelper.GetValdazaError( ef, "Error occurs during InitToInstance" );
					VallaraLog.Exception( ex );
					this.Message = ex.GetBaseException().Message;
                    
					return;
				}
				validateInstance = instance;

				
				if ( doValidate )
				{
					if ( validateInstance == null )
					{
						throw new VallaraException( 
							"cannot validate form " + 
							bindingObj.GetNameOrId( _progEvalContext ) + ": binding instance == null" );
					}

					validateInstance.Validate( _progEvalContext, _formErrors );
				}


				/// Replace error message name by control prompt if defined
				if ( _currentBindingObj != null )
				{
					foreach (  VallaraError error in _formErrors.Errors )
					{
						// Uses the "hash#property" key written by AddMaping, so a control's prompt
						// replaces the raw property name in the error.
						ValdazaElement el = (ValdazaElement)_formElementMap[ _currentBindingObj.GetHashCode() + "#" + error.Property ];
					
						if ( el is ValdazaBindingObject )
						{
							ValdazaBindingObject be = (ValdazaBindingObject)el;
							error.PropertyField = be.GetPrompt( _progEvalContext );
						}
					}
				}

				
					/// No error do the update and the action
				if ( _formErrors.GetErrorCount( VallaraError.SeverityEnum.Error ) == 0 )
				{
					object oBindingInstance = bindingInstance;
					if( oBindingInstance != null && ValdazaElement.GetExpression( oBindingInstance ) != null )
					{
						VallaraExpression bindingExpr = ValdazaElement.GetExpression( oBindingInstance );
						// The validated instance is written back through the binding expression
						// only when it is not a resource expression and the current value differs
						// from the instance.
						if( !( bindingExpr is VallaraValdazaResourceExpression ) )
						{							
							using ( PrinoraContext prinora = PrinoraContext.FromExpressionContext( _progEvalContext ) )
							{							
								if( bindingExpr.GetValue( prinora, null ) != instance )
								{
									bindingExpr.SetValue( prinora, null, instance, false );
								}
							}
						}
					}

					// Passed no session, so the outer registration from this method stays in
					// place.
					DoAction( action, thisObj, null );
				}
			}
			finally
			{
				if ( currentSession != null ) ValdazaServer.Server.RemoveSession();
			}
		}
		
		/// <summary>
		/// Decides whether form errors from the last form action survive to the page about to
		/// render. They are dropped when missing, when the page changed, when both sections are set
		/// and differ, or on NavigateOnly. A sub-context asking to keep the form overrides all of
		/// these while errors exist. Errors from page "a" are dropped when the page is now "b".
		/// </summary>
		private void _resetFormContainer( ValdazaActionModeEnum? actionMode )
		{
			bool resetErrors = false;

			if ( _formErrors == null ) resetErrors = true;
			if ( _formErrorsPage == null || ! _currentPageName.Equals( _formErrorsPage ) ) resetErrors = true;
			if ( _formErrorsSection != null && _currentSection != null
				&& ! _currentSection.Equals( _formErrorsSection ) ) resetErrors = true;

			if ( actionMode.GetValueOrDefault() == ValdazaActionModeEnum.NavigateOnly
				&& actionMode.HasValue ) resetErrors = true;


			_forceNoReset = _getSubContextForceNoResetForm();
			if ( _formErrors != null && _forceNoReset ) resetErrors = false;

			if ( resetErrors )
			{		
				_formErrors = new VallaraErrorContainer();
				_formErrorsPage = _currentPageName;
				_formErrorsSection = _currentSection;
			}
		}

		/// Give the action time associated to this session
		/// ActionTick defines the number of request since the session beginning
		public long ActionTick
		{
			get
			{
				return _actionTick;
			}
		}


		/// Return true when the asynchronous action is finished
		public bool IsAsyncActionComplete
		{
			get
			{
				// Reading this has a side effect: once the action is complete the stored result is
				// cleared, so a second read returns false.
				bool isComplete = false;
				if ( _asyncActionResult != null )
				{
					isComplete = _asyncActionResult.IsCompleted;
				}

				if ( isComplete ) _asyncActionResult = null;
				
				return isComplete;
			}
		}

		
		[NonSerialized]private ValdazaBindingContainerObject _currentBindingObj;
		
		[NonSerialized]private BaseFormContainer _currentFormContainer;

		///<summary>
		/// Returns the current binding object
		///</summary>
		public ValdazaBindingObject CurrentBindingObj
		{
			get { return _currentBindingObj; }
		}

		///<summary>
		/// Get the formcontainer instance
		///</summary>
		public BaseFormContainer GetFormContainer(
			string formName,
			object binding )
		{
			if ( _currentBindingObj != null && formName.Equals( _currentBindingObj.GetNameOrId( _progEvalContext ) ) )
			{
				return _currentFormContainer;
			}

			return new BaseFormContainer( _progEvalContext, binding );
		}


		/// Like I10LivePage->validateConstraint
		[NonSerialized]private VallaraErrorContainer _formErrors;
		[NonSerialized]private string _formErrorsPage;
		[NonSerialized]private string _formErrorsSection;
		[NonSerialized]private bool _forceNoReset;


		/// Return the validation error after the do action has taken place
		/// The validation error corresponds to error that different from VallaraError.SeverityEnum
		/// The valdaza validation begin by : 
		///  1 : updating the binding instance
		///  2 : Validation the binding instance
		///  then triger the userAction if there is no error
		public VallaraErrorContainer FormErrors
		{
			get { return _formErrors; }
		}

		/// Master mode: resources are taken from the global library
		public bool MasterMode
		{
			get { return _masterMode; }
			set
			{
				_masterMode = value;
				// Master mode changes the site and theme parts of the variant key, so caches are
				// invalidated.
				Invalidate();
			}
		}

		/// Master theme mode: themes are taken from the global library
		public bool MasterThemeMode
		{
			get { return _masterThemeMode; }
			set
			{
				_masterThemeMode = value;
				Invalidate();
			}
		}

		/// Ajax is supported by the environment, the device and the url mode
		public bool AjaxSupport
		{
			// Needs all three: the setting, a device with Ajax support, and simplified URLs
			// switched off.
			get { return _ajaxSupport && _device.HasAjaxSupport && !_simplifyUrlState; }
			set
			{
				// The session cannot enable Ajax when the environment disables it.
				if ( ValdazaEnvironment.AjaxSupport ) _ajaxSupport = value;
				else _ajaxSupport = false;
			}
		}

		public bool NewCssSupport
		{
			get { return _newCssSupport && _device.HasAjaxSupport; }
			set { _newCssSupport = value; }
		}

		public bool IsNewCssActive()
		{
			return VallaraCore.IsDebug;
		}

		public bool SimplifyUrlState
		{
			get { return _simplifyUrlState; }
			set
			{
				// Simplified URLs are accepted only outside design mode and when the environment's
				// new URL mode is on.
				if ( !VallaraCore.IsDesignMode && ValdazaEnvironment.NewUrlMode ) _simplifyUrlState = value;
				else _simplifyUrlState = false;
			}
		}

		public string CurrentVersionSecKey
		{
			get { return _currentVersionSecKey; }
			set
			{
				_currentVersionSecKey = value;
				Invalidate();
			}
		}

		/// true when the scripts of the site or of the global library have changed
		public bool NeedReloadScript
		{
			get
			{
				FileManager.FileManager fileManager = this.FileManager;
				if ( fileManager == null ) return false;

				// True when either the site's or the "_global" library's script version differs
				// from the one stored at the last page generation.
				return _siteScriptVersion != fileManager.GetScriptVersion( _valdazaSite.SiteName )
					|| _masterScriptVersion != fileManager.GetScriptVersion( "_global" );
			}
		}

		/// true when the data sources of the site or of the global library have changed
		public bool NeedReloadDatasource
		{
			get
			{
				FileManager.FileManager fileManager = this.FileManager;
				if ( fileManager == null ) return false;

				return _siteDatasourceVersion != fileManager.GetDataSourceVersion( _valdazaSite.SiteName )
					|| _masterDatasourceVersion != fileManager.GetDataSourceVersion( "_global" );
			}
		}

		/// <summary>
		/// Lets the server refresh this session's parameters, then writes the locale cookie again,
		/// forced, from the current locale.
		/// </summary>
		public void UpdateValdazaSessionParameters()
		{
			Site.ValdazaServer.UpdateValdazaSessionParameters( this );
			_initLanguage( _connector, Locale.CompatibilityName, null, true );
		}

		[NonSerialized]private bool _hasResetSection;
		[NonSerialized]private bool _hasResetPage;


		[NonSerialized]private StateManager _stateManager;


		/// This session context can be accessed by multiple renderingContext
		[NonSerialized]private RenderingContext _ctx;

		/// allow user object inside the session
		[NonSerialized]private ValdazaSessionObject _sessionObject;
		
		/// The session objects
		public ValdazaSessionObject ValdazaSessionObject
		{ 
			get { return _sessionObject; } 
			set { _sessionObject = value; }
		}

		private string _sessionKey;
		public string Key
		{
			get { return _sessionKey; }
			set { _sessionKey = value; }
		}

		private string _uniqClientId;
		public string UniqClientId
		{
			get { return _uniqClientId; }
			set { _uniqClientId = value; }
		}

		public string SessionKey
		{
			// Qualifies the key with the site name: key "abc" on site "shop" gives "abc_shop".
			get { return _sessionKey + "_"+ _valdazaSite.SiteName; }
		}

		/// OVERRIDE
		public string OpCoCode
		{
			get { return ""; }
		}

		/// OVERRIDE
		public string SiteName
		{
			get { return _valdazaSite == null ? "" : _valdazaSite.SiteName; }
		}

		/// OVERRIDE
		public string Action
		{
			get { return "";}
		}

		/// OVERRIDE
		public string Navigator
		{
			get { return _device == null ? "na" : _device.DeviceSoftware; }
		}

	
		/// OVERRIDE
		public long NbRequest
		{
			get { return _counters.NumberOfRequest;}
		}

		/// OVERRIDE
		public int MsPerRequest
		{
			get { return _counters.AverageRequestDuration; }
		}

		/// OVERRIDE
		public TimeSpan Duration
		{
			get { return new TimeSpan( 0, 0, 0 ); }
		}

		/// OVERRIDE
		public TimeSpan InactivityDuration
		{
			get { return new TimeSpan( 0, 0, 0 ); }
		}

		/// OVERRIDE
		public string Login
		{
			get { return "na"; }
		}

		/// get a script variable ( for external application )
		public object GetVar( 
			string scriptName, 
			string varName, 
			ValdazaVariableScopeEnum scope )
		{
			// Reads a variable of a named script in the given scope, returning null when the
			// evaluation context, script, variant or resolver is missing. The script is compiled
			// first so its resolver exists.
			if ( _progEvalContext == null ) return null;

			IVariableManager vm = GetVariableManager( scope );
			ValdazaResource firstSr = Site.GetResource( ValdazaResourceStrings.PROG_RESOURCE, scriptName );

			if ( firstSr == null ) return null;
			
			ValdazaResource sr = (ValdazaResource)GetCurrentVariant( this, firstSr );

			if ( sr == null ) return null;

			sr.Compile( _compileContext, false );
			IResolve rs = sr.Resolver;

			if ( rs == null ) return null;
			
			// Variables are addressed as "." plus resolver name, "." and variable name, so
			// resolver "cart" and variable "total" give ".cart.total".
			string id = "." + rs.Name + "." + varName;
			
			object result = vm.GetVar( _progEvalContext, (IVariableContext)rs, id, null );

			return result;
		}

		/// set a script variable ( for external application )
		public void SetVar( 
			string scriptName, 
			string varName, 
			ValdazaVariableScopeEnum scope, 
			object val )
		{
			// Unlike GetVar, a missing script throws, and a null value is silently ignored.
			if ( _progEvalContext == null ) throw new VallaraException( "evalContext is not initialized" );
			if ( val == null ) return;

			IVariableManager vm = GetVariableManager( scope );
			ValdazaResource sr = Site.GetResource( ValdazaResourceStrings.PROG_RESOURCE, scriptName );
			if ( sr == null ) throw new VallaraException( "invalid script name :" + scriptName );
			ValdazaResource page = (ValdazaResource)GetCurrentVariant( this, sr );
			if ( page == null ) throw new VallaraException( "invalid script name :" + scriptName );

			page.Compile( _compileContext, false );
			IResolve rs = page.Resolver;
			if ( rs == null ) throw new VallaraException( "invalid script name :" + scriptName );

			string id = "." + rs.Name + "." + varName;
			
			// The variable's domain is taken from the runtime type of the value.
			vm.SetVar( _progEvalContext, (IVariableContext)rs, id, val, false, VallaraDomain.ForType( val.GetType() ) );
		}
		
		/// session creation time
		public VallaraTimestamp CreationStamp
		{
			get { return _creationStamp; }
		}

	
		/// session last action time
		public VallaraTimestamp AccessStamp
		{
			get { return _accessStamp; }
		}

		[NonSerialized]private VariableManager _sessionVariableManager;
		[NonSerialized]private VariableManager _cookieVariableManager;
		[NonSerialized]private VariableManager _pageVariableManager;


		/// EngineExtender allow storage of different engine extender
		[NonSerialized]private VallaraHashtable _engineExtender;

		/// The VALDAZA performance counter
		public ValdazaCounter Counters
		{
			get { return _counters; }
		}

		/// Determine if we need to reset state
		public bool mayNeedResetState()
		{
			// True when the open sub-context chain asks for a reset, or when the section or page
			// differs from before the action without the action having set it. Previous section
			// "list" and current "detail", not set by the action, give true. A section forced by a
			// sub-context is compared in place of the current one.
			bool result = false;
			string currentSection = _currentSection;
			string forceSection = _getSubContextForceSection();
				
			if ( forceSection != null ) currentSection = forceSection;

			if ( _getSubContextNeedResetState() ) return true;

			if ( !_hasResetSection && currentSection != null )
			{
				if ( _oldSection == null || ! _oldSection.Equals( currentSection ) ) result = true;
			}

			if ( !_hasResetPage && _currentPageName != null )
			{
				if ( _oldPage == null || ! _oldPage.Equals ( _currentPageName ) ) result = true;
			}

			return result;
		}

		/// called when the session is unloaded by the gc..
		public void Clean()
		{		
			// Drops references to contexts, managers and the site so they can be collected, and
			// deletes pending temporary files. The dirty-file list is null afterwards, so neither
			// RegisterDirtyFile nor CleanDirtyFile can be used after this.
			_formElementMap = new VallaraHashtable();
			
			_valdazaSite = null;
			_renderEngine = null;
			
			_device = null;
			_progEvalContext = null;
			_compileContext = null;
			_connector = null;
			_currentBindingObj = null;
			
			_formErrors = null;
			_stateManager = null;
			_ctx = null;

			_sessionObject = null;

			_registeredFormContrainsts = null;
			_sessionVariableManager = null;
			_cookieVariableManager = null;
			_pageVariableManager = null;
			_threadVariableManager = null;
			_counters = null;

			_fileEntryCache = new VallaraHashtable();
			_customizableProvider = new VallaraCustomizableProvider();

			CleanDirtyFile();

			_dirtyFile = null;
		}

		/// Remove all unreferenced files used like css or jscript includes
		public void CleanDirtyFile( )
		{
			// Files already gone are skipped, and a failed delete is only logged; the list is
			// cleared either way, so failed files are not retried.
			lock ( _dirtyFile.SyncRoot )
			{
				for ( int i = 0; i < _dirtyFile.Count; i ++ )
				{
					string fileName = (string)(_dirtyFile[i]);

					if ( File.Exists( fileName ) )
					{
						try
						{
							File.Delete( fileName );
						}
						catch ( Exception )
						{
							VallaraLog.Debug( "can't delete file : " + fileName );
						}
					}
				}

				_dirtyFile.Clear();
			}
		}


		/////	Attribute


		private VallaraStringResourceDelegate _messageDelegate;
		public VallaraStringResourceDelegate MessageDelegate
		{ 
			set 
            {
                // Setting a delegate clears the stored message; setting Message clears the
                // delegate. Whichever was set last is what Message returns.
                _messageDelegate = value;
                _message = null; 
            }
		}

		private string _message;
		public string Message
		{
			get
			{ 
                /// if user define a function to compute the message 
                if ( _messageDelegate != null )
                {
                    return _messageDelegate();
                }
                else
                {
                    return _message; 
                }
			}
			set
			{
                _message = value;
                _messageDelegate = null;
			}
		}

        /// alias for message
		public string ErrorMessage
		{
			get { return Message; }
			set { Message = value; }
		}

        #region onbject customizable methods
        
        /// static overload
		public static object GetCurrentVariant( ValdazaSession session, VallaraCustomizable firstVariante )
		{
			// Loads the chosen variant, unlike the overload with notDoLoading set.
			return GetCurrentVariant( session, firstVariante, false );
		}

        /// Shortcut to determine the current variant.
        ///<summary>
        /// if firstVariante is null or single node return single node. Return current variant otherwise             
        ///</summary>
		public static object GetCurrentVariant( ValdazaSession session, VallaraCustomizable firstVariante, bool notDoLoading )
		{
			// Without a session no variant selection is possible, so the first node is returned as
			// is.
			if ( session == null ) return firstVariante;
			return session._getCurrentVariant( firstVariante, notDoLoading );
		}

		public object _getCurrentVariant( VallaraCustomizable firstVariante )
		{
			return _getCurrentVariant( firstVariante, false );
		}

		/// Return the current version from a firstVariante node. Return the node if there is no variant
		public object _getCurrentVariant( VallaraCustomizable firstVariante, bool notDoLoading )
		{
			object result = null;
			// A null or single-node chain has nothing to choose between.
			if ( firstVariante == null || firstVariante.NextNode == null ) return firstVariante;

            /// FileEntry, MediaEntry, .... Resolve by function
			bool isThemeObject = IsThemeObject( firstVariante );

            if ( _customizableProvider == null )
            {
                VallaraLog.Debug( "_getCurrentVariant : _customizableProvider==null for session:" + _sessionKey );
            }

			// Theme objects, file entries and elements flagged as theme objects, are selected by
			// the provider in theme mode; all others in the default mode.
			if ( isThemeObject ) // On a des variantes pas simplement basé sur le scope
			{
				result = _customizableProvider.GetCurrentVariant( this, firstVariante, true );
			}
			else
			{
				result = _customizableProvider.GetCurrentVariant( this, firstVariante, false );
			}

			// The chosen variant is loaded through the compile context unless the caller asked not
			// to.
			if ( !notDoLoading ) _compileContext.EnsureLoad( result );

			return result;	
		}

		public static bool IsThemeObject( object obj )
		{
			if ( obj is FileEntry ) return true;
			if ( obj is ValdazaElement && ((ValdazaElement)obj ).IsThemeObject() ) return true;
			return false;
		}

		/// Attribut hiddenFlag
		private bool _hiddenFlag;
		public bool HiddenFlag
		{
			get { return _hiddenFlag; }
			set { this._hiddenFlag = value; }
		}

		/// Return the original color in case of customisation
		private string OriginalThemeName
		{
			get
			{
				// The theme translation is a two-item array of name then color; without one the
				// current theme is reported unchanged.
				string[] themeUpgrade = _getThemeTranslation();
				if ( themeUpgrade != null )
				{
					return themeUpgrade[ 0 ];
				}
				
				return this._currentThemeName;
			}
		}

		private string OriginalThemeColor
		{
			get
			{
				string[] themeUpgrade = _getThemeTranslation();
				if ( themeUpgrade != null )
				{
					return themeUpgrade[ 1 ];
				}
				
				return this._currentThemeColor;
			}
		}

		[NonSerialized]private VallaraHashtable _themeTranslation;

		/// Return the original theme name and color in case of customisation
		private string[] _getThemeTranslation()
		{
			// Translations are cached per "name#color" pair, for example "blue#dark", so
			// ThemeManager is not called again for the same pair.
			string keyTheme = _currentThemeName + "#" + _currentThemeColor;
			string[] result = null;

			if ( _themeTranslation == null )
			{
				_themeTranslation = new VallaraHashtable();
			}

			result = (string[])_themeTranslation[ keyTheme ];
			if ( result == null )
			{
				result = ValdazaThemeManager.GetThemeSettings( 
					_valdazaSite, _currentThemeName, _currentThemeColor );
				_themeTranslation[ keyTheme ] = result;
			}

			return result;
		}

		/// <summary>
		/// Does nothing before InitSession or after Clean, when no state manager exists.
		/// </summary>
		public void InvalidateStateManager()
		{
			if ( this._stateManager != null ) _stateManager.Invalidate();
		}

		private bool _isAuthorized;

		[NonSerialized]private VallaraStringResourceDelegate _authorizedMessage;
		public VallaraStringResourceDelegate AuthorizedMessage
		{
			get { return _authorizedMessage; }
			set { _authorizedMessage = value; }
		}

		private string _returnPage;

		#endregion "Object customizable methods"

		#region binding support

		/// <summary>
		/// Returns the key identifying obj for binding: the binding extender's key when it gives a
		/// non-empty one, otherwise the one from the binding manager. Non-null objects are kept in
		/// _bindingTable.
		/// </summary>
		public string GetObjectKey( VallaraDomain thisDomain, object obj )
		{
			if ( obj != null ) _bindingTable[ obj ] = obj;
			
			string res = null;

			if ( _bindingExtender != null )
			{
				res = _bindingExtender.Bind( thisDomain, obj );
				if ( !String.IsNullOrEmpty( res ) )
				{
					return res;
				}
			}

			return VallaraBindingManager.Bind( thisDomain, obj );
		}

		#endregion binding support

		#region IBindingCountable

		/// OVERRIDE
		public string Type
		{
			get { return "ValdazaSession"; }
		}

		/// OVERRIDE
		public string CountableType
		{
			get { return "Global"; }
		}

		#endregion IBindingCountable

	    /// binding extender
        [NonSerialized]private IBindingExtender _bindingExtender;

		public IBindingExtender BindingExtender
		{
			get { return _bindingExtender; }
		}
		
		#region Ajax sub context

		[NonSerialized]private Random _randGen;

		public bool HasOpenContext()
		{
			return _currentOpenContext != null;
		}

		public ValdazaSubSessionContext GetSessionContext( string contextKey )
		{
			return (ValdazaSubSessionContext)_registeredContext[ contextKey ];
		}

		public string RegisterSessionContext( ValdazaSubSessionContext subSessionContext )
		{
			// Registration is idempotent: a context that already has a key keeps it and is not
			// stored again.
			if ( subSessionContext.Key != null ) return subSessionContext.Key;

			// Keys take the form session key, "_X_", random number, for example "abc_X_1234";
			// _initCurrentOpenContext splits them on "_X_" to check the owner.
			string key = _sessionKey + "_X_" + _randGen.Next();
			_registeredContext [ key ] = subSessionContext;
			subSessionContext.Key = key;

			return key;
		}

		public void RemoveSessionContext( ValdazaSubSessionContext subSessionContext )
		{
			_registeredContext.Remove( subSessionContext.Key );
		}

		/// <summary>
		/// Walks ChainedContext links to the last context in the chain.
		/// </summary>
		private static ValdazaSubSessionContext _getLastContext( ValdazaSubSessionContext context )
		{
			if ( context.ChainedContext != null )
				return _getLastContext( context.ChainedContext );

			return context;
		}

		/// <summary>
		/// Returns the first context in the chain, starting at this one, that allows chaining, or
		/// null if none does.
		/// </summary>
		private ValdazaSubSessionContext _getValidChainedContext( ValdazaSubSessionContext context )
		{
			if ( context.MayChained() )
				return context;
			if ( context.ChainedContext != null )
				return _getValidChainedContext( context.ChainedContext );

			return null;
		}

		private static void _addChainedContext( 
			ValdazaSubSessionContext context, ValdazaSubSessionContext contextToAdd )
		{
			// Appends to the end of the chain so existing links are kept.
			ValdazaSubSessionContext tlc = _getLastContext( context );
			tlc.ChainedContext = contextToAdd;
		}

		///<summary>
		///  return a sgxcontext subsession and register ...
		///</summary>
		public void FillValdazaSubSessionContext( ValdazaSubSessionContext subCtx, bool includeChainedContext )
		{
			// When requested, the chainable tail of the current open context is attached to the
			// new context, so a later request through it keeps the enclosing contexts.
			if ( includeChainedContext && _currentOpenContext !=null )
			{
				_addChainedContext( subCtx, _getValidChainedContext( _currentOpenContext ) );
			}

			if ( subCtx is ValdazaSubSessionActionContext )
			{
				ValdazaSubSessionActionContext actionCtx = (ValdazaSubSessionActionContext)subCtx;
				// The new action context carries the current tick; that tick is the one the
				// sequence check expects back.
				actionCtx.ActionTick = ActionTick;
			}

			subCtx.CurrentPage = CurrentPageName;
			subCtx.CurrentSection = CurrentSection;
		}


		public ValdazaSubSessionContext GetOpenContext( Type tp, bool useLast )
		{
			if ( tp == null )
			{
				// A null type returns the current open context itself, without searching.
				return _currentOpenContext;
			}

			ValdazaSubSessionContext result = null;
			result = ValdazaSubSessionContext.GetSessionContext( _currentOpenContext, tp );

			if ( result == null )
			{
				// The previous request's chain is searched only when useLast is set.
				if ( useLast )
				{
					result = ValdazaSubSessionContext.GetSessionContext( _lastOpenContext, tp );
				}
			}

			return result;
		}


		[NonSerialized]private ValdazaSubSessionAsyncContext _asyncContext;
		public ValdazaSubSessionAsyncContext AsyncContext
		{
			get { return _asyncContext; }
		}


		/// <summary>
		/// Finds the sub-context named by "__valdaza_contextKey". A key with no "_X_" separator, or
		/// starting with it, is ignored. A key from another session reports a timeout, and an
		/// unknown key reports a lookup failure. In each case no context is opened.
		/// </summary>
		private void _initCurrentOpenContext()
		{
			_lastOpenContext = _currentOpenContext;
			_currentOpenContext = null;

			string subContextKey = _connector.StringArg( "__valdaza_contextKey" );
			if ( subContextKey != null )
			{
				int sepInd = subContextKey.IndexOf( "_X_" );
				if ( sepInd <= 0 ) /// not a valid subcontext reference
				{
					VallaraLog.Debug( "invalid context key : " + subContextKey );
					return;
				}

				// The owner is the text before the first "_X_", so the check only matches session
				// keys that do not contain "_X_" themselves.
				string sessionKeyFromSubSession = subContextKey.Substring( 0, sepInd );
				if ( ! sessionKeyFromSubSession.Equals( _sessionKey ) )
				{
					this.Message = EngineLocalizedStringsBase.SessionTimedOut;
					return;
				}

				_currentOpenContext = (ValdazaSubSessionContext)_registeredContext[ subContextKey ];

                if ( _currentOpenContext == null )
                {
					this.Message = EngineLocalizedStringsBase.ERR_LOOKUP_FAILED;
					return;
                }

				// A found context is told it is the main target of this request.
				_currentOpenContext.InitContextAsMainContextTarget();
			}
		}
		
		private void _initRequestProcessingSubContext( ValdazaConnector connector )
		{
			this._initRequestProcessingSubContext( connector, _currentOpenContext );
		}

		/// <summary>
		/// Gives every context in the chain its request-processing call, from the head down.
		/// </summary>
		private void _initRequestProcessingSubContext( ValdazaConnector connector, ValdazaSubSessionContext subCtx )
		{
			if ( subCtx == null )
			{
				return;
			}

			subCtx.InitRequestProcessing( this, connector );
			_initRequestProcessingSubContext( connector, subCtx.ChainedContext );
		}

		/// <summary>
		/// Falls back to the previous request's chain when this request opened none.
		/// </summary>
		private void _dispactchRequestActionSubContext()
		{
			if ( _currentOpenContext != null )
			{
				_dispactchRequestAction( _currentOpenContext );
			}
			else
			{
				_dispactchRequestAction( _lastOpenContext );
			}
		}

		private void _dispactchRequestAction( ValdazaSubSessionContext subCtx )
		{
			if ( subCtx == null ) return;
			subCtx.DispatchRequestAction( this, _connector );
			_dispactchRequestAction( subCtx.ChainedContext );
		}

		private bool _getSubContextIgnoreActionTick()
		{
			return _getSubContextIgnoreActionTick( _currentOpenContext );
		}

		/// <summary>
		/// True as soon as any context in the chain asks to ignore ticks.
		/// </summary>
		private bool _getSubContextIgnoreActionTick( ValdazaSubSessionContext subCtx )
		{
			if ( subCtx == null ) return false;

			bool result  = subCtx.IgnoreActionTick;
			if ( result ) return true;

			return _getSubContextIgnoreActionTick( subCtx.ChainedContext );
		}

		private string _getSubContextForceSection()
		{
			return _getSubContextForceSection( _currentOpenContext );
		}

		/// <summary>
		/// The first forced section found along the chain wins.
		/// </summary>
		private string _getSubContextForceSection( ValdazaSubSessionContext subCtx )
		{
			if ( subCtx == null ) return null;

			string result  = subCtx.ForceSection;
			if ( result != null ) return result;

			return _getSubContextForceSection( subCtx.ChainedContext );
		}

		public ValdazaSubSessionContext GetOutputContext( RenderingContext ctx )
		{
			return GetOutputContext( ctx, _currentOpenContext );
		}

		/// <summary>
		/// The first context in the chain that can generate output becomes the output context; null
		/// means the page renders normally.
		/// </summary>
		private ValdazaSubSessionContext GetOutputContext( RenderingContext ctx, ValdazaSubSessionContext subCtx )
		{
			if ( subCtx == null ) return null;
			if ( subCtx.SupportOutputGeneration() ) return subCtx;
			return GetOutputContext( ctx, subCtx.ChainedContext );
		}

		private bool _getSubContextForceNoResetForm()
		{
			return _getSubContextForceNoResetForm( _currentOpenContext );
		}

		/// <summary>
		/// True if any context in the chain asks to keep form errors.
		/// </summary>
		private bool _getSubContextForceNoResetForm( ValdazaSubSessionContext subCtx )
		{
			if ( subCtx == null ) return false;

			bool result  = subCtx.ForceNoResetForm;
			if ( result ) return true;

			return _getSubContextForceNoResetForm( subCtx.ChainedContext );
		}

		private bool _getSubContextNeedResetState()
		{
			return _getSubContextNeedResetState( _currentOpenContext );
		}

		/// <summary>
		/// True if any context in the chain reports it may need a state reset.
		/// </summary>
		public bool _getSubContextNeedResetState( ValdazaSubSessionContext subCtx )
		{
			if ( subCtx == null ) return false;
			
			bool result = subCtx.MayNeedResetState();
			if ( result ) return true;

			return _getSubContextNeedResetState( subCtx.ChainedContext );
		}


		/// Get the params from subsession
		public  string ReturnPage { get { return _returnPage; } }

		#endregion Ajax sub context

        #region Script inserted
        [NonSerialized]private VallaraHashtable _scriptInserted;
        public void SetScriptInserted( string scriptName )
        {
            // Only presence matters: GetScriptInserted tests for a non-null entry. The table is
            // cleared on every non-async request.
            _scriptInserted[ scriptName ] = true;
        }

        public void ResetScriptInserted( string scriptName )
        {
            _scriptInserted.Remove( scriptName );
        }

        public bool GetScriptInserted( string scriptName )
        {
            return _scriptInserted[ scriptName ] != null ? true : false;
        }
        #endregion Script inserted

        [NonSerialized] VallaraHashtable _ajaxAlwaysRefreshTable;

        public void AddAjaxAlwaysRefresh( 
            string resourceName,
            string elementName )
        {
            // Keyed by resource and element name joined with "_", so adding the same pair twice
            // leaves one limiter.
            _ajaxAlwaysRefreshTable[ resourceName + "_" + elementName ]
                 = new ValdazaSubSessionLimitContext.LimitersDesc( resourceName, elementName );
        }

        public void FillAjaxContext( ValdazaSubSessionAjaxContext ajaxCtx )
        {
            // Adds every registered always-refresh limiter to the given Ajax context.
            foreach ( ValdazaSubSessionLimitContext.LimitersDesc limiterDesc in 
                _ajaxAlwaysRefreshTable.Values )
            {
                ajaxCtx.AddLimiter( limiterDesc );
            }
        }

		[NonSerialized]private VallaraArrayList _dirtyFile;

		[NonSerialized]private VallaraHashtable _fileEntryCache;

		/// read the filemanager filecache with mutex
		public FileEntry GetFileEntry( string searchPath )
		{
			FileEntry res;

			// The cache is cleared by Invalidate whenever the variant key changes, so entries
			// never outlive a locale, theme or device change.
			lock ( _fileEntryCache.SyncRoot )
			{
				res = (FileEntry)_fileEntryCache[ searchPath ];
			}

			return res; 
		}

		/// write the filemanager filecache with mutex
		public void SetFileEntry( string searchPath, FileEntry entry )
		{
			lock ( _fileEntryCache.SyncRoot )
			{
				// Replaces any previous entry for the same search path.
				_fileEntryCache[ searchPath ] = entry; 
			}
		}

		/// reset the form errors
		public void ClearFormError()
		{
			// Drops all form errors at once; _resetFormContainer may also replace them after each
			// action.
			_formErrors = new VallaraErrorContainer();
		}

		/// local path of the site
		public string SitePath
		{
			get { return _valdazaSite.SiteLocalPath; }
		}

		/// <summary>
		/// Result of the action started with BeginInvoke; IsAsyncActionComplete clears it once it
		/// is complete.
		/// </summary>
		[NonSerialized]private IAsyncResult _asyncActionResult;

		[NonSerialized]private RenderingContext.AsyncMode _isAsync;

		[NonSerialized]private VallaraHashtable _registeredFormContrainsts;

		/// Use by data binding
        [NonSerialized]private VallaraHashtable _formElementMap;

		[NonSerialized]private VallaraCustomizableProvider _customizableProvider;
		
		[NonSerialized]private ProgEvalContext _progEvalContext;
		[NonSerialized]private ProgCompileContext _compileContext;
		/// <summary>
		/// The site is serialized with the session; InitSession assigns it again.
		/// </summary>
		private ValdazaSite _valdazaSite;
		[NonSerialized]private RenderEngine _renderEngine;

		/// device properties
		private DeviceCaps _device;
		private string _currentSection;
		private string _currentPageName;
		private string _currentDebugMode;
        
		private string _currentDevice;
		private string _oldDevice;
		private string _currentVersion;
		
		private string _currentThemeName;
		private string _currentThemeColor;
		private string _currentLanguage;
		private string _currentLanguageCountry;
		private string _currentLanguageVariant;

		private string _currentVersionSecKey;

		private string _beforeActionHook;

		private string _oldPage;
		private string _oldSection;

		[NonSerialized]private IVariableManager _threadVariableManager;

		/// variables to identify the state of our site
		private int _masterScriptVersion;
		private int _masterDatasourceVersion;
		private int _siteScriptVersion;
		private int _siteDatasourceVersion;
		
		private bool _masterMode;
		private bool _masterThemeMode;

		private bool _newCssSupport;
		private bool _simplifyUrlState;

        private bool _isInit;

		/// <summary>
		/// Both hold DateTime ticks: the last issued action tick and the session creation time.
		/// </summary>
		private long _actionTick;
		private long _createTick;

		private VallaraTimestamp _creationStamp;
		private VallaraTimestamp _accessStamp;

		private ValdazaCounter _counters;
	}
}

/*
 * Holds the per-site state of a server: its name, paths and master key, the resource manager and
 * counters that key resolves to, and tables of site extenders, global values and redirectors that
 * are filled during setup and then frozen. Redirectors are stored under accent-folded, lower-cased
 * keys, once bare and once suffixed with '#' plus a locale's compatibility name, so lookups try
 * the current thread's locale before the bare key. The remaining types form a chain of sub-session
 * contexts used during request processing. The action context reads action, mode, section, page,
 * 'this' and binding arguments from a connector, accepting both the '__valdaza_' and the 'sgx'
 * parameter names. A static factory builds that context once per request, and Override can later
 * replace its action and mode from another connector.
 */
using System;
using System.Collections;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Globalization;
using Valdaza.Kernel.Core.Core;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.ResourceManager;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Variable;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Tools.Config;
using Valdaza.Kernel.Core.Render;

namespace Valdaza.Kernel.Core.Server
{
    #region class ValdazaSite
    /// <summary>
    /// Fields marked NonSerialized are not carried with a serialized site, so a deserialized
    /// instance has no server link, resource manager, tables, registry, variable manager, compile
    /// context or lock. Only the flags, ids, names, paths, key, counters and script version travel
    /// with it.
    /// </summary>
    [Serializable]
    public sealed class ValdazaSite
    {
        bool _isDown;

        public bool IsDown
        {
            get { return _isDown; }
            set { _isDown = value; }
        }

        string _uniqClientId;

        public string UniqClientId
        {
            get { return _uniqClientId; }
            set { _uniqClientId = value; }
        }

        [NonSerialized]
        ValdazaServer _valdazaServer;

        [NonSerialized]
        ValdazaResourceManager _resourceManager;

        string _siteName;

        string _siteLocalPath;

        string _siteUrlPath;

        string _mainFile;

        string _masterKey;

        [NonSerialized]
        VallaraGlobalVariableRegistry _globalValueRegistry = new VallaraGlobalVariableRegistry();

        [NonSerialized]
        IVariableManager _variableManager;

        [NonSerialized]
        ProgCompileContext _progCompileContext;

        public ProgCompileContext ProgCompileContext
        {
            get { return _progCompileContext; }
            set { _progCompileContext = value; }
        }

        ValdazaCounter _counters;

        int _scriptVersion;

        public static VallaraCSharpObject.Domain DefaultDomain = new VallaraCSharpObject.Domain(typeof(ValdazaSession));

        bool _loadPerso = true;

        /// <summary>
        /// Holds one entry per helper name, either a ready IEngineExtender or an
        /// IEngineExtenderFactory; readers decide which it is by type when they read it.
        /// </summary>
        [NonSerialized]
        VallaraHashtable _siteExtender;

        /// <summary>
        /// Both overloads write into the same table, so a factory and a plain extender cannot sit
        /// under the same helper name at once.
        /// </summary>
        public void RegisterSiteExtender(string helperName, IEngineExtenderFactory obj)
        {
            lock (_siteExtender.SyncRoot)
            {
                _siteExtender[helperName] = obj;
            }
        }

        public void RegisterSiteExtender(string helperName, IEngineExtender obj)
        {
            lock (_siteExtender.SyncRoot)
            {
                _siteExtender[helperName] = obj;
            }
        }

        /// <summary>
        /// Casts whatever is stored under the name to a factory. A name holding a plain extender
        /// makes the cast fail unless that object also implements the factory interface.
        /// </summary>
        public IEngineExtenderFactory GetSiteExtenderFactory(string helperName)
        {
            IEngineExtenderFactory ret;

            lock (_siteExtender.SyncRoot)
            {
                ret = (IEngineExtenderFactory)_siteExtender[helperName];
            }

            return ret;
        }

        /// <summary>
        /// The table is read under the lock, but the factory is called after the lock is released,
        /// so building an extender does not hold up other readers. A direct extender is returned as
        /// it is. Otherwise the entry is treated as a factory and asked for an extender with
        /// "ValdazaServer" and this site, and a null entry yields null.
        /// </summary>
        public IEngineExtender GetSiteExtender(string helperName)
        {
            object o = null;

            lock (_siteExtender.SyncRoot)
            {
                o = _siteExtender[helperName];
            }

            if (o is IEngineExtender)
            {
                return (IEngineExtender)o;
            }

            IEngineExtenderFactory e = (IEngineExtenderFactory)o;

            return e == null ? null : e.GetExtender("ValdazaServer", this);
        }

        /// <summary>
        /// The lock covers only creating the enumerator, not iterating it. A stable iteration
        /// therefore depends on the table no longer changing, as is the case after
        /// EndSiteExtenderDefinition.
        /// </summary>
        public System.Collections.IDictionaryEnumerator GetSiteExtenderEnumerator()
        {
            System.Collections.IDictionaryEnumerator ret;

            lock (_siteExtender.SyncRoot)
            {
                ret = _siteExtender.GetEnumerator();
            }

            return ret;
        }

        /// <summary>
        /// Makes the extender table read-only, so every RegisterSiteExtender call has to come
        /// before this one.
        /// </summary>
        public void EndSiteExtenderDefinition()
        {
            _siteExtender.SetReadOnly();
        }

        /// <summary>
        /// Creates the global-scope variable manager and empty extender and redirector tables. The
        /// resource manager and counters stay null until MasterKey is assigned, and the paths, main
        /// file and compile context stay null until their setters run.
        /// </summary>
        public ValdazaSite(ValdazaServer valdazaServer, string siteName)
        {
            _valdazaServer = valdazaServer;
            _siteName = siteName;
            _variableManager = new VariableManager(ValdazaVariableScopeEnum.Global);
            _siteExtender = new VallaraHashtable();
            _valdazaRedirectors = new VallaraHashtable();
            _isDown = false;
        }

        public string MainFile
        {
            set
            {
                _mainFile = value;
            }
        }

        [NonSerialized]
        readonly VallaraLock _siteLock = new VallaraLock();

        /// <summary>
        /// When synchronization checks are on, fetching the lock asserts that the resource manager
        /// does not report its own lock as acquired. Callers therefore take the site lock first,
        /// never while already holding the resource manager's lock.
        /// </summary>
        public VallaraLock SiteLock
        {
            get
            {
                if (ValdazaEnvironment.VerifySynchronization)
                {
                    VallaraCore.Assert(_resourceManager == null || !_resourceManager.IsLockAcquired);
                }
                return _siteLock;
            }
        }

        /// <summary>
        /// Builds a multi-line text dump of the site's name, paths, LoadPerso flag, main file and
        /// master key, with one field per line.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(500);

            sb.Append("siteName            : ");
            sb.Append(_siteName);
            sb.Append("\n");

            sb.Append("sitePath            : " + LocalPath + "\n");
            sb.Append("siteUrl             : " + UrlPath + "\n");
            sb.Append("loadPerso           : " + _loadPerso + "\n");


            sb.Append("mainFile            : ");
            sb.Append(_mainFile);
            sb.Append("\n");

            sb.Append("Master Key			: ");
            sb.Append(_masterKey);
            sb.Append("\n");

            return sb.ToString();
        }

        public string MasterKey
        {
            get
            {
                return _masterKey;
            }

            // The resource manager is looked up with the raw assigned value before null is turned
            // into "", so GetResourceManager receives null when null is assigned while the getter
            // afterwards returns "". When counters are enabled, a new counter is created from the
            // resource manager's counters and this site is registered through CreateObject. The
            // setter needs the server link set by the constructor.
            set
            {
                _resourceManager = _valdazaServer.GetResourceManager(value);
                if (ValdazaEnvironment.CountersEnabled)
                {
                    ValdazaCounter pc = _resourceManager.Counters;
                    _counters = new ValdazaCounter(pc);
                    _counters.CreateObject(this);
                }

                _masterKey = value;
                if (_masterKey == null)
                {
                    _masterKey = "";
                }
            }
        }

        public IVariableManager VariableManager
        {
            get
            {
                return _variableManager;
            }
        }

        public ValdazaServer ValdazaServer
        {
            get
            {
                return _valdazaServer;
            }
        }

        public string SiteName
        {
            get
            {
                return _siteName;
            }
        }

        public string SiteLocalPath
        {
            get
            {
                return _siteLocalPath;
            }

            set
            {
                _siteLocalPath = value;
            }
        }

        public string SiteUrlPath
        {
            get
            {
                return _siteUrlPath;
            }

            set
            {
                _siteUrlPath = value;
            }
        }

        public ValdazaResourceManager ResourceManager
        {
            get
            {
                return _resourceManager;
            }
        }

        /// <summary>
        /// Has an empty body, so calling it changes nothing.
        /// </summary>
        public void SaveSiteParameters()
        {
        }

        public ValdazaCounter Counters
        {
            get
            {
                return _counters;
            }
        }

        public bool LoadPerso
        {
            get { return _loadPerso; }
            set { _loadPerso = value; }
        }

        /// <summary>
        /// Drops the server link, resource manager, variable manager, compile context and counters.
        /// The extender and redirector tables and the global value registry are left in place.
        /// Members that read the cleared fields, such as GetResource, IncDatasourceVersion and the
        /// MasterKey setter, rely on them not being called afterwards.
        /// </summary>
        public void Clean()
        {
            _valdazaServer = null;
            _resourceManager = null;
            _variableManager = null;
            _progCompileContext = null;

            _counters = null;
        }

        /// <summary>
        /// Delegates to the compile context, so ProgCompileContext must have been assigned first.
        /// </summary>
        public ValdazaResource GetResource(string type, string name)
        {
            return _progCompileContext.GetResource(type, name);
        }

        /// <summary>
        /// LocalPath and UrlPath return the same fields as SiteLocalPath and SiteUrlPath, but
        /// without setters.
        /// </summary>
        public string LocalPath
        {
            get { return _siteLocalPath; }
        }

        public string UrlPath
        {
            get { return _siteUrlPath; }
        }

        public int ScriptVersion
        {
            get { return _scriptVersion; }
        }

        /// <summary>
        /// Stores the value as given without comparing it to the current one, so the version can
        /// also go down.
        /// </summary>
        public void UpdateScriptVersion(int scriptVersion)
        {
            _scriptVersion = scriptVersion;
        }

        public string Type
        {
            get { return "ValdazaSite"; }
        }

        public string CountableType
        {
            get { return "Global"; }
        }

        /// <summary>
        /// Bumps the data source version for this site's name in the resource manager's file
        /// manager, which needs MasterKey to have been set.
        /// </summary>
        public void IncDatasourceVersion()
        {
            FileManager.FileManager fileManager = _resourceManager.FileManager;

            fileManager.IncDataSourceVersion(_siteName);
        }

        /// <summary>
        /// Global values live in a separate registry. EndRegistration is forwarded to it after all
        /// RegisterGlobalValue calls have been made.
        /// </summary>
        public object GetGlobalValue(string name)
        {
            return _globalValueRegistry.GetGlobalValue(name);
        }

        public void RegisterGlobalValue(string name, object value)
        {
            _globalValueRegistry.RegisterGlobalValue(name, value);
        }

        public void EndRegistration()
        {
            _globalValueRegistry.EndRegistration();
        }

        /*
         * Redirector
         */
        [NonSerialized]
        VallaraHashtable _valdazaRedirectors;

        /// <summary>
        /// Swaps in a fresh table, which also drops the read-only state of the old one, so
        /// redirectors can be added again until EndRedirectorDefinition is called.
        /// </summary>
        public void CleanRedirector()
        {
            _valdazaRedirectors = new VallaraHashtable();
        }

        /// <summary>
        /// Maps accented characters to a plain replacement. Its keys are copied into
        /// _replaceCharTab so that IndexOfAny can search for all of them at once.
        /// </summary>
        static Hashtable _replaceChar = null;

        static char[] _replaceCharTab;

        /// <summary>
        /// Builds the map lazily on the first _makeKey call and returns at once when it already
        /// exists.
        /// </summary>
        static void _initMapKey()
        {
            if (_replaceChar != null) return;
            _replaceChar = new Hashtable();

            _replaceChar['Ç'] = 'c';
            _replaceChar['ç'] = 'c';
            _replaceChar['â'] = 'a';
            _replaceChar['ä'] = 'a';
            _replaceChar['à'] = 'a';
            _replaceChar['å'] = 'a';
            _replaceChar['Ä'] = 'a';
            _replaceChar['Å'] = 'a';
            _replaceChar['á'] = 'a';
            _replaceChar['é'] = 'e';
            _replaceChar['ê'] = 'e';
            _replaceChar['ë'] = 'e';
            _replaceChar['è'] = 'e';
            _replaceChar['É'] = 'e';
            _replaceChar['ï'] = 'i';
            _replaceChar['î'] = 'i';
            _replaceChar['ì'] = 'i';
            _replaceChar['í'] = 'i';
            _replaceChar['ô'] = 'o';
            _replaceChar['ö'] = 'o';
            _replaceChar['ò'] = 'o';
            _replaceChar['Ö'] = 'o';
            _replaceChar['ó'] = 'o';
            _replaceChar['û'] = 'u';
            _replaceChar['ù'] = 'u';
            _replaceChar['Ü'] = 'u';
            _replaceChar['ú'] = 'u';
            _replaceChar['ü'] = 'u';
            _replaceChar['ÿ'] = 'y';
            _replaceChar['ñ'] = 'n';
            _replaceChar['Ñ'] = 'n';
            _replaceChar['æ'] = 'a';
            _replaceChar['Æ'] = 'a';
            _replaceChar['Ã'] = '.';

            // The array is sized to the map's count and filled in the map's key order. That order
            // does not matter, because IndexOfAny only tests membership.
            _replaceCharTab = new char[_replaceChar.Count];

            int i = 0;
            foreach (char key in _replaceChar.Keys)
            {
                _replaceCharTab[i] = key;
                i++;
            }
        }

        /// <summary>
        /// Scans the original key for any mapped character, replaces every occurrence of that
        /// character in the result, resumes the scan after the hit, and finally lowercases with the
        /// current culture. For "Crème Brûlée" the hits at 2, 8 and 10 give "Creme Brulee", which
        /// becomes "creme brulee".
        /// </summary>
        static string _makeKey(string key)
        {
            string ret = key;

            _initMapKey();

            int fromIndex = 0;
            int idx = 0;

            while ((idx = key.IndexOfAny(_replaceCharTab, fromIndex)) >= 0)
            {
                // Replace changes all occurrences at once, so a later hit on the same character
                // finds nothing left to change in ret.
                ret = ret.Replace(key[idx], (char)_replaceChar[key[idx]]);
                fromIndex = idx + 1;
            }

            return ret.ToLower();
        }

        /// <summary>
        /// Registers two keys: the folded SimplifyAction on its own, and the folded standard action
        /// with '#' and the locale's compatibility name appended. A bare lookup finds the first,
        /// and a locale lookup finds the second.
        /// </summary>
        public void AddRedirector(VallaraLocale locale, ValdazaRedirector redirector)
        {
            _valdazaRedirectors[_makeKey(redirector.SimplifyAction)] = redirector;
            _valdazaRedirectors[_makeKey(redirector.GetStandardAction(null)) + "#" + locale.CompatibilityName] = redirector;

        }

        /// <summary>
        /// Writes both the locale-specific key and the bare key. The bare entry replaces any
        /// earlier redirector stored under the same folded alias, so the latest registration serves
        /// locales that have no own entry.
        /// </summary>
        public void AddRedirectorAlias(string alternateKey, VallaraLocale locale, ValdazaRedirector redirector)
        {
            _valdazaRedirectors[_makeKey(alternateKey) + "#" + locale.CompatibilityName] = redirector;
            _valdazaRedirectors[_makeKey(alternateKey)] = redirector;
        }

        /// <summary>
        /// Makes the redirector table read-only, so all Add calls must come first, unless
        /// CleanRedirector later replaces the table.
        /// </summary>
        public void EndRedirectorDefinition()
        {
            _valdazaRedirectors.SetReadOnly();
        }

        /// <summary>
        /// Tries the folded key plus '#' and the current thread's locale compatibility name first,
        /// then the bare folded key. For "Crème" with compatibility name C, the lookups are
        /// "creme#C" and then "creme". The method returns null when neither key is present, as the
        /// r == null check expects.
        /// </summary>
        public ValdazaRedirector GetRedirector(string redirectorKey)
        {
            VallaraLocale l = VallaraCurrentThread.Locale;
            ValdazaRedirector r = (ValdazaRedirector)_valdazaRedirectors[_makeKey(redirectorKey) + "#" + l.CompatibilityName];

            if (r == null)
            {
                r = (ValdazaRedirector)_valdazaRedirectors[_makeKey(redirectorKey)];
            }
            return r;
        }

    }
    #endregion

    #region class ValdazaSubSessionContext
    /// <summary>
    /// Base of a linked chain of per-request contexts. Each context may point to a chained one, and
    /// helpers below walk that chain.
    /// </summary>
    public abstract class ValdazaSubSessionContext
    {
        string _key;
        bool _forceNoReset;
        object _thisObj;
        ValdazaSubSessionContext _chainedContext;

        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
            }
        }

        public bool ForceNoResetForm
        {
            get
            {
                return _forceNoReset;
            }
            set
            {
                _forceNoReset = value;
            }
        }

        public object ThisObj
        {
            get
            {
                return _thisObj;
            }
            set
            {
                _thisObj = value;
            }
        }

        public ValdazaSubSessionContext ChainedContext
        {
            get
            {
                return _chainedContext;
            }
            set
            {
                _chainedContext = value;
            }
        }

        string _valdazaCurrentPage;

        public string CurrentPage
        {
            get
            {
                return _valdazaCurrentPage;
            }

            set
            {
                _valdazaCurrentPage = value;
            }
        }

        string _valdazaCurrentSection;

        public string CurrentSection
        {
            get
            {
                return _valdazaCurrentSection;
            }

            set
            {
                _valdazaCurrentSection = value;
            }
        }

        public abstract void InitRequestProcessing(ValdazaSession session, ValdazaConnector req);

        public abstract void DispatchRequestAction(ValdazaSession session, ValdazaConnector req);

        public abstract bool IgnoreActionTick
        {
            get;
        }

        public abstract string ForceSection
        {
            get;
        }

        public abstract void BeginRender(RenderingContext ctx);

        public abstract void EndRender(RenderingContext ctx);

        public abstract void GenerateOutput(RenderingContext ctx);

        public abstract bool MayNeedResetState();

        public abstract bool SupportOutputGeneration();

        public abstract void InitContextAsMainContextTarget();

        public abstract bool MayChained();

        public virtual bool CanSimplify
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// True only when this context and every context after it allow simplification.
        /// A(true)→B(true)→null gives true, while A(true)→B(false) gives false.
        /// </summary>
        public virtual bool CanSimplifies
        {
            get
            {
                return this.CanSimplify && (_chainedContext == null || _chainedContext.CanSimplifies);
            }
        }

        /// <summary>
        /// Walks the chain recursively and returns the first context whose runtime type equals tp
        /// exactly, so subclasses do not match. A null tp returns the head, and reaching the end of
        /// the chain returns null.
        /// </summary>
        public static ValdazaSubSessionContext GetSessionContext(ValdazaSubSessionContext subCtx, Type tp)
        {
            if (subCtx == null)
            {
                return null;
            }

            if (tp == null)
            {
                return subCtx;
            }

            if (subCtx.GetType() == tp)
            {
                return subCtx;
            }

            return GetSessionContext(subCtx.ChainedContext, tp);
        }
    }
    #endregion

    #region class ValdazaSubSessionActionContext
    /// <summary>
    /// Keeps an ordered list of action descriptors plus the mode, source, binding and tick values
    /// of a request. Its processing and rendering overrides do nothing, and it never chains and
    /// never generates output.
    /// </summary>
    public class ValdazaSubSessionActionContext : ValdazaSubSessionContext
    {
        VallaraArrayList _valdazaAction;

        public ValdazaSubSessionActionContext()
        {
            _valdazaAction = new VallaraArrayList();
        }

        /// <summary>
        /// Each action is wrapped in a ValdazaActionDesc so that SetAction can change it in place
        /// without reordering the list.
        /// </summary>
        public void AddAction(string valdazaAction)
        {
            ValdazaActionDesc aDesc = new ValdazaActionDesc(valdazaAction);
            _valdazaAction.Add(aDesc);
        }

        public override void InitContextAsMainContextTarget()
        {
        }

        /// <summary>
        /// The first action in the list is the main one, and an empty list gives "".
        /// </summary>
        public string MainAction
        {
            get
            {
                if (_valdazaAction.Count == 0)
                {
                    return "";
                }

                ValdazaActionDesc aDesc = (ValdazaActionDesc)_valdazaAction[0];
                return aDesc.Action;
            }
        }

        /// <summary>
        /// An index past the end returns "" instead of throwing.
        /// </summary>
        public string GetAction(int index)
        {
            if (index >= _valdazaAction.Count)
            {
                return "";
            }

            ValdazaActionDesc action = (ValdazaActionDesc)_valdazaAction[index];
            return action.Action;
        }

        /// <summary>
        /// An index past the end is ignored, so SetAction cannot grow the list.
        /// </summary>
        public void SetAction(int index, string value)
        {
            if (index >= _valdazaAction.Count)
            {
                return;
            }

            ValdazaActionDesc action = (ValdazaActionDesc)_valdazaAction[index];
            action.Action = value;
        }

        public int ActionCount
        {
            get
            {
                return _valdazaAction.Count;
            }
        }

        /// <summary>
        /// True from two actions upward, as the numbered-argument path of the factory produces.
        /// </summary>
        public bool MultiAction
        {
            get
            {
                return _valdazaAction.Count > 1;
            }
        }

        /// <summary>
        /// Stays null until something assigns it. The factory always assigns it, while Override
        /// assigns it only when a mode argument is present.
        /// </summary>
        ValdazaActionModeEnum? _valdazaActionMode;

        public ValdazaActionModeEnum? ActionMode
        {
            get
            {
                return _valdazaActionMode;
            }

            set
            {
                _valdazaActionMode = value;
            }
        }

        ValdazaElement _valdazaActionSource;

        public ValdazaElement ActionSource
        {
            get
            {
                return _valdazaActionSource;
            }

            set
            {
                _valdazaActionSource = value;
            }
        }

        string _valdazaActionBinding;

        public string ActionBinding
        {
            get
            {
                return _valdazaActionBinding;
            }

            set
            {
                _valdazaActionBinding = value;
            }
        }

        public override void InitRequestProcessing(ValdazaSession session, ValdazaConnector req)
        {
        }

        public override void DispatchRequestAction(ValdazaSession session, ValdazaConnector req)
        {
        }

        public override bool IgnoreActionTick
        {
            get
            {
                return false;
            }
        }

        public override string ForceSection
        {
            get
            {
                return null;
            }
        }

        public override bool MayChained()
        {
            return false;
        }

        public override void BeginRender(RenderingContext ctx)
        {
        }

        public override void EndRender(RenderingContext ctx)
        {
        }

        public override void GenerateOutput(RenderingContext ctx)
        {
        }

        public override bool MayNeedResetState()
        {
            return false;
        }

        public override bool SupportOutputGeneration()
        {
            return false;
        }

        long _valdazaActionTick;

        public long ActionTick
        {
            get
            {
                return _valdazaActionTick;
            }

            set
            {
                _valdazaActionTick = value;
            }
        }

        /// <summary>
        /// Re-reads the action and mode from a connector over an existing context, preferring the
        /// '__valdaza_' name and falling back to the 'sgx' name. A blank action argument leaves the
        /// current actions untouched.
        /// </summary>
        public void Override(ValdazaSession session, ProgCompileContext compileCtx, ProgEvalContext evalCtx, ValdazaConnector connector)
        {
            string actionArg = null;
            actionArg = connector.StringArg("__valdaza_action", "");
            if (VallaraString.IsBlankOrEmpty(actionArg))
            {
                actionArg = connector.StringArg("sgxaction", "");
            }


            if (!VallaraString.IsBlankOrEmpty(actionArg))
            {
                // "$" passes through as it is. Any other value is base64-decoded here and
                // URL-decoded before it is stored.
                if (!actionArg.Equals("$"))
                {
                    actionArg = Valdaza.Kernel.Tools.StringHelpers.ValdazaStringHelper.Decode64(actionArg);
                }
                // Clearing first means a multi-action list collapses to this single action.
                _valdazaAction.Clear();
                AddAction(Valdaza.Kernel.Tools.StringHelpers.StringEncoder.DecodeUrlParam(actionArg));
            }

            string actionMode = connector.StringArg("__valdaza_action_mode", null);

            if (string.IsNullOrEmpty(actionMode))
            {
                actionMode = connector.StringArg("sgxaction_mode", null);
            }

            // A missing mode keeps the current ActionMode. Otherwise the name is resolved against
            // the enum, with Default passed as the fallback.
            if (!(string.IsNullOrEmpty(actionMode)))
            {

                this.ActionMode = (ValdazaActionModeEnum)VallaraCSharpEnum.Domain.GetMember(typeof(ValdazaActionModeEnum), actionMode, ValdazaActionModeEnum.Default);
            }
        }

        /// <summary>
        /// Builds the action context for a request, or returns null when the request carries no
        /// action. The first numbered action switches it into multi-action mode. Section and page
        /// are copied as they are, the 'this' object is resolved through the binding machinery, and
        /// a binding expression is compiled against compileCtx.
        /// </summary>
        public static ValdazaSubSessionActionContext InitDefaultSubSessionActionContext(ValdazaSession session, ProgCompileContext compileCtx, ProgEvalContext evalCtx, ValdazaConnector connector)
        {
            string actionArg = null;
            bool multiaction = false;
            actionArg = connector.StringArg("__valdaza_action", "");
            if (VallaraString.IsBlankOrEmpty(actionArg))
            {
                actionArg = connector.StringArg("sgxaction", "");
            }

            // Once a first numbered action is present, the list is filled only from numbered
            // arguments, and the unnumbered action's value then serves only in the warning
            // message.
            string actionArg1 = connector.StringArg("__valdaza_action1", "");
            if (VallaraString.IsBlankOrEmpty(actionArg1))
            {
                actionArg1 = connector.StringArg("sgxaction1", "");
            }

            if (!VallaraString.IsBlankOrEmpty(actionArg1))
            {
                multiaction = true;
            }

            // Returns null when both the unnumbered action and the first numbered action are
            // blank, so callers must handle a null context.
            if (!multiaction && VallaraString.IsBlankOrEmpty(actionArg))
            {
                return null;
            }

            ValdazaSubSessionActionContext ret = new ValdazaSubSessionActionContext();

            // Stores the raw binding text. The same arguments are read again near the end of the
            // method and compiled into BindingObj.
            ret.ActionBinding = connector.StringArg("__valdaza_action_binding", "");
            if (VallaraString.IsBlankOrEmpty(ret.ActionBinding))
            {
                ret.ActionBinding = connector.StringArg("sgxaction_binding", "");
            }

            string actionMode = connector.StringArg("__valdaza_action_mode", null);

            if (string.IsNullOrEmpty(actionMode))
            {
                actionMode = connector.StringArg("sgxaction_mode", null);
            }

            // Always sets a mode. An absent argument passes null to GetMember together with the
            // Default fallback.
            ret.ActionMode = (ValdazaActionModeEnum)VallaraCSharpEnum.Domain.GetMember(typeof(ValdazaActionModeEnum), actionMode, ValdazaActionModeEnum.Default);

            // Decoding is skipped for null, "$" and the empty string, so "$" survives as the
            // action marker.
            if (!(actionArg == null || actionArg.Equals("$") || actionArg.Length == 0))
            {
                actionArg = Valdaza.Kernel.Tools.StringHelpers.ValdazaStringHelper.Decode64(actionArg);
            }

            string sectionArg = connector.StringArg("__valdaza_currentsection", "");
            if (VallaraString.IsBlankOrEmpty(sectionArg))
            {
                sectionArg = connector.StringArg("sgxcurrentsection", "");
            }


            ret.CurrentSection = sectionArg;

            string pageArg = connector.StringArg("__valdaza_currentpage", "");
            if (VallaraString.IsBlankOrEmpty(pageArg))
            {
                pageArg = connector.StringArg("sgxcurrentpage", "");
            }

            ret.CurrentPage = pageArg;

            // A null default marks the argument as truly absent, and only a non-null value is
            // base64-decoded. Decoding happens outside the try block below, so its exceptions are
            // not caught there.
            string thisArg = connector.StringArg("__valdaza_this", null);
            if (string.IsNullOrEmpty(thisArg))
            {
                thisArg = connector.StringArg("sgxthis", null);
            }

            if (thisArg != null)
            {
                thisArg = Valdaza.Kernel.Tools.StringHelpers.ValdazaStringHelper.Decode64(thisArg);
            }

            IBindingExtender bext = session.BindingExtender;

            // An absent or empty 'this' argument leaves ThisObj null.
            if (thisArg == null)
            {
                ret.ThisObj = null;
            }
            else
                if (thisArg.Length == 0)
                {
                    ret.ThisObj = null;
                }
                else
                {
                    // The session's binding extender is asked first, and VallaraBindingManager is
                    // asked only when that yields null or no extender exists.
                    try
                    {
                        if (bext != null)
                        {
                            ret.ThisObj = bext.Find(thisArg);
                        }

                        if (ret.ThisObj == null)
                        {
                            ret.ThisObj = VallaraBindingManager.Find(thisArg);
                        }
                    }
                    catch (Exception)
                    {
                        // When a lookup throws, ThisObj becomes null and a warning records the
                        // key, action, section, extender and, for HTTP connectors, the query
                        // string. Clearing actionArg makes the single-action path store an empty
                        // action, while the multi-action loop reassigns actionArg anyway.
                        ret.ThisObj = null;
                        string urlw = "";

                        if (connector is ValdazaHttpConnector)
                        {
                            urlw = ((ValdazaHttpConnector)connector).Context.RequestQueryString;
                        }


                        VallaraLog.Warning("CANT_FIND_BKEY", "Can't find binding key for key:" + thisArg + "  action: " + actionArg + "  section:" + ret.CurrentSection + ", bindingExtender: " + bext + ", full URL:" + urlw);
                        actionArg = "";
                    }
                }

            if (multiaction)
            {
                // Numbering starts at 1 and stops at the first blank or "$" argument. With
                // action1=X, action2=Y and no action3, two actions are added, decoded X and then
                // Y.
                int actionCount = 1;
                bool ok = false;

                while (!ok)
                {
                    actionArg = connector.StringArg("__valdaza_action" + actionCount, "");
                    if (VallaraString.IsBlankOrEmpty(actionArg))
                    {
                        actionArg = connector.StringArg("sgxaction" + actionCount, "");
                    }

                    // "$" ends the numbered list, so unlike in the single-action path it can never
                    // be stored as a numbered action.
                    if (VallaraString.IsBlankOrEmpty(actionArg) || actionArg.Equals("$"))
                    {
                        ok = true;
                    }
                    else
                    {
                        actionArg = Valdaza.Kernel.Tools.StringHelpers.ValdazaStringHelper.Decode64(actionArg);

                        ret.AddAction(Valdaza.Kernel.Tools.StringHelpers.StringEncoder.DecodeUrlParam(actionArg));
                    }

                    actionCount++;
                }
            }
            else
            {
                // The single action is URL-decoded and added even when it is empty or "$", so
                // ActionCount is at least one on this path.
                ret.AddAction(Valdaza.Kernel.Tools.StringHelpers.StringEncoder.DecodeUrlParam(actionArg));
            }

            string actionBinding = connector.StringArg("__valdaza_action_binding", "");
            if (VallaraString.IsBlankOrEmpty(actionBinding))
            {
                actionBinding = connector.StringArg("sgxaction_binding", "");
            }

            // A leading '=' is dropped before the text is compiled as a raw expression against
            // compileCtx. The recompiled expression is then wrapped as the context's binding
            // object.
            if (!VallaraString.IsBlankOrEmpty(actionBinding))
            {
                if (actionBinding.StartsWith("="))
                {
                    actionBinding = actionBinding.Substring(1);
                }


                VallaraExpression exprActionBinding = new VallaraRawExpression();
                exprActionBinding.ExpressionFormula = actionBinding;
                exprActionBinding = exprActionBinding.Recompile(compileCtx);

                ret.BindingObj = new ValdazaTemplateBindingObjectContainer(exprActionBinding);
            }

            return ret;
        }

        Binding.ValdazaBindingContainerObject _bindingObj;

        public Binding.ValdazaBindingContainerObject BindingObj
        {
            get
            {
                return _bindingObj;
            }

            set
            {
                _bindingObj = value;
            }
        }

        /// <summary>
        /// Nothing in this class fills it; it only carries a map that other code assigns.
        /// </summary>
        VallaraHashtable _thisMap;

        public VallaraHashtable ThisMap
        {
            get
            {
                return _thisMap;
            }

            set
            {
                _thisMap = value;
            }
        }

    }

    /// <summary>
    /// Wraps an arbitrary object, here a compiled expression, as a binding container. Only
    /// BindingObject returns data, while the other getters return fixed "", false or null values.
    /// </summary>
    public class ValdazaTemplateBindingObjectContainer : Binding.ValdazaBindingContainerObject, Binding.ValdazaBindingObject
    {
        object _bindingObj;

        public ValdazaTemplateBindingObjectContainer(object bindingObj)
        {
            _bindingObj = bindingObj;
        }

        public string GetDefaultAction(ProgEvalContext evalCtx)
        {
            return "";
        }

        public string GetNameOrId(ProgEvalContext evalCtx)
        {
            return "";
        }

        public string GetPrompt(ProgEvalContext evalCtx)
        {
            return "";
        }

        public Binding.ValdazaValidateModeEnum? GetValidateMode()
        {
            return null;
        }

        public bool GetNoValdazaField()
        {
            return false;
        }

        public bool GetReadOnly(ProgEvalContext evalCtx)
        {
            return false;
        }

        public object BindingObject
        {
            get
            {
                return _bindingObj;
            }
        }
    }

    /// <summary>
    /// A mutable holder for one action string, so the action context can rewrite an entry in place
    /// through SetAction.
    /// </summary>
    public class ValdazaActionDesc
    {
        string _valdazaAction;

        public ValdazaActionDesc(string valdazaAction)
        {
            _valdazaAction = valdazaAction;
        }

        public string Action
        {
            get
            {
                return _valdazaAction;
            }
            set
            {
                _valdazaAction = value;
            }
        }
    }
    #endregion
}

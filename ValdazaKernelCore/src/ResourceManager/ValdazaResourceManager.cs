using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Xml;
using System.Threading;

using Sage.Common.Tools.Threading;

using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Security;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Util;
using Valdera.Kernel.IO;

using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Core;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Operation;

using Valdaza.Kernel.Tools.Config;
using Valdaza.Kernel.Tools.Error;
using Valdaza.Kernel.Tools.Cache;
using Valdaza.Kernel.Tools.Log;

namespace Valdaza.Kernel.Core.ResourceManager
{
	public sealed class ValdazaResourceManager
	{

		/// <summary>
		/// Parser callback used by MakeLoad for a delayed load. It ignores chain headers and
		/// include nodes. For a non-chain file, it refreshes its single target resource when the
		/// parser reports an internal header whose id and type both match that target.
		/// </summary>
		private class LoadResourceParserCB : ValdazaResourceParserCB
		{


			Valdaza.Kernel.Core.Resource.ValdazaResource _res;
			/// <summary>
			/// Identifier and type are captured once at construction and compared against every
			/// header the parser reports during the parse.
			/// </summary>
			string _id;
			string _resType;
			bool _isChain;
			ValdazaResourceManager _rm;



			public LoadResourceParserCB(ValdazaResourceManager rm, ValdazaResource res, bool isChain)
			{
				_res = res;
				_rm = rm;
				_isChain = isChain;
				_id = res.Identifier;
				_resType = res.ResourceType;
			}
			#region ValdazaResourceParserCB Members

			public void LocateChainResourceHeader(FileEntry resourceFile, string chain, string id, string resType, XmlNode elt, string language, string device, string version, string themeName, string themeColor)
			{

			}

			/// <summary>
			/// Chain callbacks return at once. Only a header matching on both id and resource type
			/// triggers an update, and the update receives the header element elt, not eltRes.
			/// </summary>
			public void LocateInternalResourceHeader(string id, string resType, XmlNode elt, XmlNode eltRes, string language, string device, string version, string themeName, string themeColor)
			{
				if (this._isChain)
					return;
				if (id.Equals(_id) && resType.Equals(_resType))
					_res.UpdateFromXmlNode(_rm,elt);
			}

			public void LocateIncludeNode(FileEntry resourceFile,string fileName)
			{

			}

			#endregion
		}

		/// <summary>
		/// Created in the constructor with a back reference to this manager; also exposed through
		/// Parser.
		/// </summary>
		public ValdazaResourceParser _parser;
		/// <summary>
		/// Cache of resources keyed by resource key and site name. It is constructed with _resLock,
		/// and every add, remove and clear in this class runs while holding that same lock.
		/// </summary>
		private readonly SiteHash _resCache;

		private Valdaza.Kernel.Core.Server.ValdazaServer _server;
		private Valdaza.Kernel.Core.FileManager.FileManager _fileManager;
		/// <summary>
		/// Next auto-id number per factory, indexed by the factory's InternalId. The array is sized
		/// to the world's domain count, its slots stay null until first used, and
		/// _initAutoCountTable discards all counts by replacing it.
		/// </summary>
		private object[] _autoCountTable;
		/// <summary>
		/// FullKey values already seen by CheckResourceUniq. Only created when
		/// ValdazaEnvironment.CheckResourceId is on at construction.
		/// </summary>
		private readonly VallaraHashtable _nameResourceCheck;
		private Valdaza.Kernel.Core.CoreInterface.ValdazaLoaderMonitor _monitor;
		private string _masterKey;
		private string _mainFile;
		/// <summary>
		/// Last seen script version of the "_global" site, compared in CheckState to detect master
		/// script changes; Clean resets it to 0.
		/// </summary>
		private int _scriptVersion;

		/// <summary>
		/// Shared XML name table passed to every document load in MakeLoad, so element names are
		/// interned in one table across files.
		/// </summary>
		private XmlNameTable _nameTable;

		/// <summary>
		/// Null unless counters were enabled at construction; every use checks for null.
		/// </summary>
		private Valdaza.Kernel.Core.Core.ValdazaCounter _counters;

		/// <summary>
		/// Pending check-state requests, popped by CheckStateThread, so the most recently queued
		/// request is handled first. _checkStateDict holds site names with a queued or running
		/// request, and _checkStateLck guards both.
		/// </summary>
		private Stack<CheckStateInfo> _checkStateStack;
		private Dictionary<string, bool> _checkStateDict;
		private VallaraLock _checkStateLck;

		public XmlNameTable NameTable
		{
			get
			{
				return _nameTable;
			}
		}
		private readonly VallaraLock _resLock = new VallaraLock();
		private VallaraLock _autoCountLock = new VallaraLock();
		private IResourceManagerExtender _extender;
		private bool _disableCheckUniqId;

        /// <summary>
        /// While set, CheckResourceUniq does nothing, even when ValdazaEnvironment.CheckResourceId
        /// is on.
        /// </summary>
        public void SetDisableCheckUniqId(bool disableCheckUniqId)
        {
            _disableCheckUniqId = disableCheckUniqId;
        }

	
		/// <summary>
		/// Extenders are looked up by name and cast, and every use of _extender and _monitor checks
		/// for null. _initAutoCountTable reads the world from the static ValdazaServer.Server, not
		/// from the server argument. The file manager is not created here, so GetFileManager must
		/// run before loading files.
		/// </summary>
		public ValdazaResourceManager(Valdaza.Kernel.Core.Server.ValdazaServer server, string masterKey)
		{
			_resCache = new SiteHash(_resLock);
			_extender = (IResourceManagerExtender) server.GetEngineExtender("ResourceManager");
			_checkStateStack = new Stack<CheckStateInfo>();
			_checkStateDict = new Dictionary<string, bool>();
			_checkStateLck = new VallaraLock();
            // Each manager starts its own background thread, which loops forever polling
            // _checkStateStack.
            new CheckStateThread(this).Start();

			_monitor = (ValdazaLoaderMonitor) server.GetEngineExtender("LoaderMonitor");
			if (ValdazaEnvironment.CheckResourceId)
			{
				_nameResourceCheck = new VallaraHashtable();
			}
			if (ValdazaEnvironment.CountersEnabled)
			{
				_counters = new ValdazaCounter(server.Counters);
			}
			_masterKey = masterKey;
			_server = server;
			_parser = new ValdazaResourceParser(this);
			_nameTable = new NameTable();
			_initAutoCountTable();
		}


		/// <summary>
		/// Rebuilds the auto-count table once the world's domains are known, discarding every
		/// counter taken so far.
		/// </summary>
		public void EndWorldDefinition()
		{
			_initAutoCountTable();
		}

		public ValdazaLoaderMonitor LoaderMonitor
		{
			get
			{
				return _monitor;
			}
		}

		/// <summary>
		/// With zero domains the current table is kept unchanged, which leaves it null on the first
		/// call; otherwise a fresh all-null table replaces it.
		/// </summary>
		private void _initAutoCountTable()
		{

			ValdazaWorld world = ValdazaServer.Server.World;

			int domainCount = world.DomainCount;
			if (domainCount == 0)
				return;
			_autoCountTable = new object[domainCount];
		}

		public ValdazaResourceParser Parser
		{
			get
			{
				return _parser;
			}
		}

		public ValdazaServer Server
		{
			get
			{
				return _server;
			}
		}

		public Valdaza.Kernel.Core.FileManager.FileManager FileManager
		{
			get
			{
				return _fileManager;
			}
		}

		public string MainFile
		{
			set
			{
				_mainFile = value;
			}
		}

		public ValdazaCounter Counters
		{
			get
			{
				return _counters;
			}
		}

		/// <summary>
		/// Uses addPrefix true.
		/// </summary>
		public Valdaza.Kernel.Core.FileManager.FileManager GetFileManager(string localBase, string urlBase)
		{
			return this.GetFileManager(localBase, urlBase, true);
		}

		/// <summary>
		/// Creates the file manager on the first call only. Later calls ignore their arguments and
		/// return the existing instance, until Clean sets it back to null.
		/// </summary>
		public Valdaza.Kernel.Core.FileManager.FileManager GetFileManager(string localBase, string urlBase, bool addPrefix)
		{
			if (_fileManager == null)
			{
				_fileManager = new Valdaza.Kernel.Core.FileManager.FileManager(_masterKey, localBase, urlBase, "", addPrefix);
			}
			return _fileManager;
		}

		public string MasterKey
		{
			get
			{
				return _masterKey;
			}
		}

		public int ScriptVersion
		{
			get
			{
				return _scriptVersion;
			}
		}

		public bool IsLockAcquired
		{
			get
			{
				return _resLock.IsAcquired;
			}
		}

		/// <summary>
		/// The same object that every lock (_resLock) in this class acquires.
		/// </summary>
		public VallaraLock Lock
		{
			get
			{
				return _resLock;
			}
		}

		/// <summary>
		/// Starts with a fresh, empty loadFile table.
		/// </summary>
		public void LoadResourceFile(string fileName, string siteName, bool maySendError)
		{
			LoadResourceFile(fileName, siteName, maySendError, new VallaraHashtable());
		}

		/// <summary>
		/// Hands this manager to the extender, if there is one, once initialisation ends.
		/// </summary>
		public void EndInit()
		{
			if (this._extender != null)
				_extender.Init(this);
		}

		public void EndMasterInit()
		{
			if (this._extender != null)
				_extender.EndMasterInit();
		}



		/// <summary>
		/// Requires GetFileManager to have run first. When the file is missing and maySendError is
		/// false, the call does nothing. Each entry in the NextNode chain is offered to the
		/// extender first, and the parser loads it only when there is no extender or the extender
		/// returns false. One loadResource table is shared across the whole chain.
		/// </summary>
		public void LoadResourceFile(string fileName, string siteName, bool maySendError, VallaraHashtable loadFile)
		{


			FileEntry entry = _fileManager.TryGetFileEntries(fileName, siteName);
			if (entry == null)
			{
				if (maySendError)
				{
					throw new VallaraException("can't open file : " + fileName);
				}
			}

			VallaraHashtable loadResource = new VallaraHashtable();

			while (entry != null)
			{

				bool done = false;
				if (this._extender != null)
					done = _extender.LoadResourcesFile(entry, false, loadResource, loadFile, siteName);
				if (!done)
					_parser.LoadResourcesFile(entry, false, loadResource, loadFile, siteName);
				entry = (FileEntry)entry.NextNode;
			}
		}


		/// <summary>
		/// True for resources of the site being compiled and for those of the shared "_global"
		/// site, so a site pass also covers global resources.
		/// </summary>
		private bool _checkForSite(ProgCompileContext compileContext, string resSiteName)
		{
			string currentSite = compileContext.SiteName;
			if (resSiteName.Equals(currentSite) || resSiteName.Equals("_global"))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Groups, under _resLock, the resources that need compilation and allow direct post-load,
		/// by base type. It then compiles one group at a time in the fixed order below. Resources
		/// whose base type is not in that list are grouped but not compiled here.
		/// </summary>
		public void Compile(ProgCompileContext compileContext, bool mayBypassPostLoading)
		{
			ValdazaServer.DisplayValdazaStateLn("");
			ValdazaServer.DisplayValdazaStateLn("============================================================");
			ValdazaServer.DisplayValdazaStateLn("Compile resource for site:" + compileContext.SiteName);
			ValdazaServer.DisplayValdazaStateLn("============================================================");
			ValdazaServer.DisplayValdazaStateLn("");

			// With precompilation disabled, a caller that allows bypassing post-loading gets no
			// compilation at all.
			if (!ValdazaEnvironment.PrecompileEnabled)
			{
				if (mayBypassPostLoading)
				{
					return;
				}
			}


			VallaraHashtable sort = new VallaraHashtable();
			string currentSite = compileContext.SiteName;
			// The queue counter rises before waiting for the lock and falls once the lock is held,
			// so the monitor shows how many threads are waiting. Every _resLock acquisition in
			// this class is wrapped the same way.
			VallaraValdazaPerfMonitor.IncrementResLockQueue();
			VallaraValdazaPerfMonitor.IncrementResLockTotalCount();
			lock (_resLock)
			{
				VallaraValdazaPerfMonitor.DecrementResLockQueue();
				IEnumerator entryEnum = _resCache.GetEntryEnumerator(currentSite);
				while (entryEnum.MoveNext())
				{
					ValdazaResource res = (ValdazaResource)entryEnum.Current;
					if (_checkForSite(compileContext, res.SiteName))
					{
						if (res.IsNeedCompilation && res.MayDoDirectPostLoad())
						{
							string baseType = res.BaseType;
							VallaraArrayList list = (VallaraArrayList) sort[baseType];
							if (list == null)
							{
								list = new VallaraArrayList();
								sort[baseType] = list;
							}
							list.Add(res);
						}
						res = (ValdazaResource) res.NextNode;
						continue;
					}
				}
				// Layouts first, then styles, dictionaries, menus, pages and finally programs.
				_compile(sort, "ValdazaLayout", compileContext);
				_compile(sort, "ValdazaStyle", compileContext);
				_compile(sort, "ValdazaDictionary", compileContext);
				_compile(sort, "ValdazaMenu", compileContext);
				_compile(sort, "valdaza_page", compileContext);
				_compile(sort, "ValdazaProg", compileContext);
			}
		}

		/// <summary>
		/// Forces any pending delayed load before compiling, because a resource still marked
		/// DelayLoad has not read its body from file. Within a base type, resources compile in the
		/// order they were collected.
		/// </summary>
		private void _compile(VallaraHashtable sort, string baseType, ProgCompileContext compileContext)
		{
			VallaraArrayList list = (VallaraArrayList) sort[baseType];
			if (list == null)
				return;

			foreach (ValdazaResource res in list)
			{
				if (_monitor != null)
					_monitor.CompileResource(res.Identifier);

				this.EnsureLoad(res);
				res.Compile(compileContext, false);
			}
		}

		/// <summary>
		/// Falls back to loading external chain resources when the name is not cached.
		/// </summary>
		public ValdazaResource GetResource(string resType, string resName, string siteName)
		{
			return this.GetResource(resType, resName, siteName, true);
		}

		/// <summary>
		/// Strips a location prefix and builds the cache key from the type and the bare name. The
		/// empty name, the literal "null" and a null type all return null. Example: an uncached
		/// name with the internal prefix returns null without parsing; any other uncached name,
		/// with searchExternal true, is handed to the parser.
		/// </summary>
		public ValdazaResource GetResource(string resType, string resName, string siteName, bool searchExternal)
		{

			string tmpName = resName;

			string prefix = ValdazaResourceLocator.GetResourceLocation(resName);
			string rType = resType;

			if (prefix != null)
				tmpName = VallaraString.SubString(tmpName, prefix.Length);

			ValdazaResource resource = null;

			if (string.IsNullOrEmpty(tmpName) || tmpName.Equals("null") || rType == null)
				return null;

			string key = ValdazaResourceDescriptor.MakeKey(rType, tmpName);

			// Lock-free fast path. Any exception from this read is ignored, and the lookup is
			// retried under the lock below.
			try
			{
				resource = (ValdazaResource) _resCache.GetObject(key, siteName);
				if (resource != null)
				{
					return resource;
				}
			}
			catch (Exception)
			{
			}

			VallaraValdazaPerfMonitor.IncrementResLockQueue();
			VallaraValdazaPerfMonitor.IncrementResLockTotalCount();
			lock (_resLock)
			{
				VallaraValdazaPerfMonitor.DecrementResLockQueue();

				// Second lookup under the lock, because another thread may have loaded the
				// resource between the fast path and here.
				resource = (ValdazaResource) _resCache.GetObject(key,siteName);
				if (resource == null)
				{
					// A null prefix is allowed here and means the name has no location prefix.
					if (prefix != null && prefix.Equals(ValdazaResourceStrings.RESOURCE_INTERNAL))
						return null;
					if (!searchExternal)
						return null;
					// prefix+tmpName rebuilds the name as given, since a null prefix concatenates
					// as an empty string. Whatever the parser returns, possibly null, is returned
					// as is.
					resource = _parser.LoadChainResources(null, prefix+tmpName, tmpName, rType, null, false, null, siteName, null,null,null,null,null, new VallaraHashtable());
				}
				return resource;
			}
		}

		/// <summary>
		/// Loads the body only for a resource still marked DelayLoad.
		/// </summary>
		public void EnsureLoad(ValdazaResource res)
		{
			if (!res.DelayLoad)
				return;
			this.MakeLoad(res);
		}

		/// <summary>
		/// For the global site (null or "_global"), a writable master always loads. A read-only
		/// master loads only a resource never loaded (LoadCount 0), or one loaded once but still
		/// delayed. Any other site loads only under full master overload or when the resource is
		/// production-overloadable. Example: read-only master, LoadCount 1, DelayLoad false gives
		/// false.
		/// </summary>
		public bool ShouldLoad(ValdazaResource res, string siteName)
		{
			bool masterReadOnly = this._server.IsMasterReadOnly;
			bool fullOverload = this._server.FullMasterOverload;

			if (siteName == null || siteName.Equals("_global"))
			{
				if (masterReadOnly)
				{
					if (res.LoadCount == 0)
						return true;
					if (res.LoadCount == 1 && res.DelayLoad)
						return true;
				}
				else
					return true;
			}
			else
			{
				if (fullOverload)
					return true;
				if (res.IsProductionOverloadable())
					return true;
			}
			return false;
		}

		/// <summary>
		/// Reads a delayed resource's body from its file while holding the resource's own lock, not
		/// _resLock. ShouldLoad is re-evaluated once that lock is held, and a false result returns
		/// with DelayLoad unchanged. Any failure is rethrown as a VallaraException naming the file,
		/// and DelayLoad then stays true.
		/// </summary>
		public void MakeLoad(ValdazaResource res)
		{
			FileEntry fileEntry = res.FileEntry;
			string localPath = fileEntry.LocalPath;
			VallaraValdazaPerfMonitor.IncrementResLockQueue();
			VallaraValdazaPerfMonitor.IncrementResLockTotalCount();
			if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
				VallaraLog.DataLog("VALDAZA", "ValdazaResourceManager::MakeLoad : " + localPath);

			lock (res.Lock)
			{
				VallaraValdazaPerfMonitor.DecrementResLockQueue();

				if (!ShouldLoad(res, fileEntry.SiteName))
					return;
				try
				{

					XmlDocument doc = VallaraFile.LoadXmlDocument(localPath, _nameTable);
					if (_counters != null)
					{
						_counters.DoGlobalEvent(ValdazaCounter.EVT_LOAD_XML_FILE);
					}
					VallaraValdazaPerfMonitor.IncrementLoadXmlFile(fileEntry.SiteName);

					ValdazaServer.DisplayValdazaStateLn("");
					ValdazaServer.DisplayValdazaStateLn("do a delay load resource : " + res.FullKey);
					if (_monitor != null)
					{
						_monitor.DelayLoadResource(res.Identifier+ " " + res.VariantString);
					}
					// A non-chain file can define several resources, so it is reparsed with a
					// callback that updates only the matching header. A chain file's document
					// element is applied directly to the resource.
					if (!fileEntry.IsChainResource)
					{
						ValdazaResourceParserCB cb = new LoadResourceParserCB(this,res, fileEntry.IsChainResource);
						_parser.ParseDocumentNode(fileEntry, doc, cb);
					}
					else
					{
						res.UpdateFromXmlNode(this, doc.DocumentElement);
					}
					// The cache is invalidated before DelayLoad is cleared, so a resource never
					// reports itself loaded while still holding stale cached data.
					res.InvalidateCache();
					res.DelayLoad = false;
				}
				catch (Exception ex)
				{
					throw new VallaraException(ex, "error whle loading VALDAZA file : " + localPath);
				}
			}
		}

		/// <summary>
		/// Looks the name up without external loading, then walks the NextNode chain under
		/// _resLock. It returns the first resource whose VariantKey equals the descriptor's, and
		/// null when the name is not cached.
		/// </summary>
		internal ValdazaResource GetExactMatchResource(ValdazaResourceDescriptor desc)
		{
			string siteName = desc.SiteName;
			string resNamespace = desc.Name;
			string resType = desc.Type;
			string variantKey = desc.VariantKey;
			ValdazaResource resource = GetResource(resType, resNamespace, siteName, false);
			VallaraValdazaPerfMonitor.IncrementResLockQueue();
			VallaraValdazaPerfMonitor.IncrementResLockTotalCount();
			lock (_resLock)
			{
				VallaraValdazaPerfMonitor.DecrementResLockQueue();

				while (resource != null)
				{
					if (resource.VariantKey.Equals(variantKey))
					{
						return resource;
					}
					resource = (ValdazaResource) resource.NextNode;
				}
			}
			return null;
		}

		/// <summary>
		/// The key and site come from the resource itself, not from a caller-supplied site.
		/// </summary>
		public void AddResourceToCache(ValdazaResource resource)
		{
			string key = resource.Key;
			string resSiteName = resource.SiteName;
			string variant = resource.VariantKey;
			ValdazaServer.DisplayValdazaStateLn("add resource to cache:" + key + "  " + variant);
			VallaraValdazaPerfMonitor.IncrementResLockQueue();
			VallaraValdazaPerfMonitor.IncrementResLockTotalCount();
			lock (_resLock)
			{	
				VallaraValdazaPerfMonitor.DecrementResLockQueue();
				_resCache.AddObject(key,resSiteName, resource);
			}
		}

		/// <summary>
		/// Counterpart of AddResourceToCache, removing by the resource's own key and site under
		/// _resLock. CheckStateReconciliateOrphane uses it for orphans.
		/// </summary>
		public void RemoveResourceFromCache(ValdazaResource resource)
		{
			string key = resource.Key;
			string resSiteName = resource.SiteName;
			string variant = resource.VariantKey;
			ValdazaServer.DisplayValdazaStateLn("add resource to cache:" + key + "  " + variant);
			VallaraValdazaPerfMonitor.IncrementResLockQueue();
			VallaraValdazaPerfMonitor.IncrementResLockTotalCount();
			lock (_resLock)
			{	
				VallaraValdazaPerfMonitor.DecrementResLockQueue();
				_resCache.RemoveObject(key,resSiteName, resource);
			}
		}

		/// <summary>
		/// Keeps the auto-id counter ahead of ids already used in loaded files. It strips the base
		/// type prefix, parses the rest, and raises the factory's counter to that value plus one
		/// unless the counter is already higher. Example: "Button7" with counter 3 gives 8, with
		/// counter 10 stays 10. A null name or a rest that parses to -1 changes nothing.
		/// </summary>
		public void UpdateAutoId(string name, ValdazaElement elt)
		{
			VallaraClass f = elt.GetFactory();
			int offset = f.InternalId;

			string baseType = elt.BaseType;

			if (name == null)
			{
				return;
			}
			if (name.StartsWith(baseType))
			{
				name = name.Substring(baseType.Length);
			}

			int val = VallaraInteger.Parse(name, -1);
			if (val == -1)
			{
				return;
			}
			int initialCount = -1;
			lock (_autoCountLock.SyncRoot)
			{
				object tmp = _autoCountTable[offset];
				if (tmp == null)
				{
					initialCount = -1;
				}
				else
				{
					initialCount = (int) tmp;
				}
				if (val >= initialCount)
				{
					_autoCountTable[offset] = val + 1;
				}
			}
			return;
		}

		/// <summary>
		/// Returns the base type followed by the current counter, and advances the counter under
		/// _autoCountLock, so two concurrent calls get different numbers. Example: the first call
		/// for "Button" gives "Button0" and leaves 1. After UpdateAutoId has seen "Button7", the
		/// next call gives "Button8".
		/// </summary>
		public string GetAutoId(ValdazaElement elt)
		{
			VallaraClass f = elt.GetFactory();
			int offset = f.InternalId;
			string baseType = elt.BaseType;
			int val = 0;
			lock (_autoCountLock.SyncRoot)
			{
				object tmp = _autoCountTable[offset];
				if (tmp == null)
				{
					val = 0;
				}
				else
				{
					val = (int) tmp;
				}
				_autoCountTable[offset] = val + 1;
			}
			return baseType + val;
		}

		/// <summary>
		/// Skipped when the environment switch is off, when the set was never created, or when
		/// SetDisableCheckUniqId turned it off.
		/// </summary>
		public void CheckResourceUniq(ValdazaResource res)
		{
			if (!ValdazaEnvironment.CheckResourceId)
				return;

			if (_nameResourceCheck == null)
				return;

			if( _disableCheckUniqId )
				return;

			string key = res.FullKey;
			lock (_nameResourceCheck.SyncRoot)
			{
				// A key seen before throws only while LoadCount is at most 1, which is a second
				// definition rather than a reload. Reloads with a higher LoadCount pass and
				// re-record the key.
				if (_nameResourceCheck[key] != null && res.LoadCount <= 1)
				{
					throw new VallaraException("Resource are not uniq : " + key);
				}
				_nameResourceCheck[key] = VallaraBoolean.True;
			}
		}

		/// <summary>
		/// Resets everything under _resLock. The script version goes back to 0, and the file
		/// manager is cleaned and dropped, so GetFileManager must run again before loading; until
		/// then CheckState returns early. The cache and uniqueness set are cleared, and the
		/// auto-count table is rebuilt after the lock is released.
		/// </summary>
		public void Clean()
		{
			VallaraValdazaPerfMonitor.IncrementResLockQueue();
			VallaraValdazaPerfMonitor.IncrementResLockTotalCount();
			lock (_resLock)
			{
				VallaraValdazaPerfMonitor.DecrementResLockQueue();

				_scriptVersion = 0;
				if (_fileManager != null)
				{
					_fileManager.CleanAll();
					_fileManager = null;
				}

				_resCache.Clear();
				if (ValdazaEnvironment.CheckResourceId)
				{
					lock (_nameResourceCheck.SyncRoot)
					{
						if (ValdazaEnvironment.CheckResourceId && _nameResourceCheck != null)
						{
							_nameResourceCheck.Clear();
						}
					}
				}
			}
			this._initAutoCountTable();
		}

        /// <summary>
        /// reloadDone is true only after a detected change led to reloads and a compile pass; ex
        /// carries any failure, otherwise it is null.
        /// </summary>
        public delegate void CheckStateDelegate(string siteName, ValdazaSession session, string masterKey, bool reloadDone, Exception ex, object[] parameters);
        /// <summary>
        /// Holds one CheckState call's arguments and detected changes, carried from the queue to
        /// _checkState.
        /// </summary>
        private class CheckStateInfo
        {
            internal CheckStateInfo(ValdazaSite site, string siteName, ValdazaSession session, string masterKey, ProgCompileContext progCompileContext,
                bool mayBypassPostLoading, bool hasScriptChanged, bool hasMasterScriptChanged,
                CheckStateDelegate checkStateDelegate, object[] parameters)
            {
                this._site = site;
                this._siteName = siteName;
                this._compileContext = progCompileContext;
                this._masterKey = masterKey;
                this._session = session;
                this._mayBypassPostLoading = mayBypassPostLoading;
                this._hasScriptChanged = hasScriptChanged;
                this._hasMasterScriptChanged = hasMasterScriptChanged;
                this._checkStateDelegate = checkStateDelegate;
                this._parameters = parameters;
            }

            ValdazaSite _site;
            internal ValdazaSite Site { get { return this._site; } }

            string _siteName;
            internal string SiteName { get { return this._siteName; } }

            CheckStateDelegate _checkStateDelegate;
            internal CheckStateDelegate CheckStateDelegate { get { return this._checkStateDelegate; } }

            ProgCompileContext _compileContext;
            internal ProgCompileContext ProgCompileContext { get { return this._compileContext; } }

            bool _mayBypassPostLoading;
            internal bool MayBypassPostLoading { get { return this._mayBypassPostLoading; } }

            bool _hasMasterScriptChanged;
            internal bool HasMasterScriptChanged { get { return this._hasMasterScriptChanged; } }

            bool _hasScriptChanged;
            internal bool HasScriptChanged { get { return this._hasScriptChanged; } }

            string _masterKey;
            internal string MasterKey { get { return this._masterKey; } }

            ValdazaSession _session;
            internal ValdazaSession Session { get { return this._session; } }

            object[] _parameters;
            internal object[] Parameters { get { return this._parameters; } }
        }
        /// <summary>
        /// Worker that pops one request at a time and sleeps with argument 10000 whenever the stack
        /// is empty. _checkState catches its own exceptions, so a failing request does not end the
        /// loop.
        /// </summary>
        private class CheckStateThread : VallaraThread
        {
            private ValdazaResourceManager _mng;
            internal CheckStateThread(ValdazaResourceManager mng)
                : base("Valdaza Check State")
            {
                this._mng = mng;
            }
            public override void  Run()
            {
                while (true)
                {
                    CheckStateInfo ckInfo = null;
                    lock (this._mng._checkStateLck)
                    {
                        if (this._mng._checkStateStack.Count > 0)
                        {
                           ckInfo = this._mng._checkStateStack.Pop();
                        }
                    }
                    // _checkState runs outside _checkStateLck, so new requests can be pushed
                    // meanwhile. The site leaves _checkStateDict only after processing. Until
                    // then, further CheckState calls for that site are not queued, and their
                    // callbacks are not called.
                    if (ckInfo != null)
                    {
                        // check state
                        this._mng._checkState(ckInfo);
                        // remove from Dict
                        lock (this._mng._checkStateLck)
                        {
                            this._mng._checkStateDict.Remove(ckInfo.SiteName);
                        }
                    }
                    else
                    {
                        VallaraCore.Sleep(10000);
                    }
                }
            }
        }
        /// <summary>
        /// Detects changes by comparing stored script versions with the file manager's, updating
        /// them as it goes. With no file manager or no change, the callback gets false. On a change
        /// with a callback, the work is queued once per site and this returns at once; without a
        /// callback, the pipeline runs on the caller's thread. Exceptions go to the callback, or
        /// are swallowed when there is none.
        /// </summary>
        public void CheckState(ValdazaSite site, string siteName, ValdazaSession session, string masterKey, ProgCompileContext progCompileContext
			, bool mayBypassPostLoading, CheckStateDelegate checkStateDelegate, object[] parameters)
		{
			try
			{
                if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
                    VallaraLog.DataLog("VALDAZA", "ValdazaResourceManager::CheckState : " +siteName);
				VallaraValdazaPerfMonitor.IncrementCheckState();
				ValdazaServer.DisplayValdazaStateLn("");
				ValdazaServer.DisplayValdazaStateLn("============================================================");
				ValdazaServer.DisplayValdazaStateLn("CheckState");
				ValdazaServer.DisplayValdazaStateLn("============================================================");
				ValdazaServer.DisplayValdazaStateLn("");

				if (_fileManager == null)
				{
                    if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
                        VallaraLog.DataLog("VALDAZA", "ValdazaResourceManager::CheckState, fileManager=null : " + siteName);
					if (checkStateDelegate != null)
						checkStateDelegate(siteName, session, masterKey, false, null, parameters);
					return;
				}

				bool hasScriptChanged = false;
				bool hasMasterScriptChanged = false;
				VallaraValdazaPerfMonitor.IncrementResLockQueue();
				VallaraValdazaPerfMonitor.IncrementResLockTotalCount();
                if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
                    VallaraLog.DataLog("VALDAZA", "rm::CheckState, taking _resLock, site=" +siteName);
				lock (_resLock)
				{
					VallaraValdazaPerfMonitor.DecrementResLockQueue();

					// The stored master version is overwritten here, so only the first caller
					// after a master change sees hasMasterScriptChanged; later calls for other
					// sites do not.
					int newVersion = _fileManager.GetScriptVersion("_global");
					hasMasterScriptChanged = (_scriptVersion != newVersion);
					_scriptVersion = newVersion;
				}

                if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
                    VallaraLog.DataLog("VALDAZA", "rm::CheckState, free _resLock, site=" + siteName);

				if (site != null)
				{
                    if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
                        VallaraLog.DataLog("VALDAZA", "rm::CheckState, take site.SiteLock, site=" + siteName);

					lock (site.SiteLock)
					{
						// The site object's own name replaces the argument, and that name is used
						// for queueing and callbacks.
						siteName = site.SiteName;
						int newScriptVersion = _fileManager.GetScriptVersion(siteName);
						hasScriptChanged = (site.ScriptVersion != newScriptVersion);
						site.UpdateScriptVersion(newScriptVersion);
					}

                    if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
                        VallaraLog.DataLog("VALDAZA", "rm::CheckState, free site.SiteLock, site=" + siteName);

				}

				// Detect change
				if (!hasMasterScriptChanged && !hasScriptChanged)
				{
                    if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
                        VallaraLog.DataLog("VALDAZA", "rm::CheckState, No Change detect, site=" + siteName);

					ValdazaServer.DisplayValdazaStateLn("====> No change !!!!");
					if (checkStateDelegate != null)
						checkStateDelegate(siteName, session, masterKey, false, null,parameters);
					return;
				}
                // Normalised only on the change path, so the queued key and the name passed to
                // _checkState are never empty.
                if (String.IsNullOrEmpty(siteName))
                    siteName = "_global";
                if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelMean)
                    VallaraLog.DataLog("VALDAZA", "ValdazaResourceManager::CheckStatePushRequest (Change Detect): " + siteName+
                                      "  hasMasterScriptChanged=" + hasMasterScriptChanged +
                                      "  hasSiteScriptChanged=" + hasScriptChanged);

                if (checkStateDelegate != null)
                {
                    lock (this._checkStateLck)
                    {
                        if (!this._checkStateDict.ContainsKey(siteName))
                        {
                            this._checkStateDict[siteName] = true;
                            this._checkStateStack.Push(new CheckStateInfo(site,siteName, session, masterKey , progCompileContext, 
                                mayBypassPostLoading , hasScriptChanged, hasMasterScriptChanged, checkStateDelegate, parameters));
                        }
                    }
                }
                else
                {
                    // No callback: the whole reload and compile runs synchronously here, and its
                    // errors are handled inside _checkState.
                    CheckStateInfo ckInfo = new CheckStateInfo(site, siteName, session, masterKey, progCompileContext,
                                mayBypassPostLoading, hasScriptChanged, hasMasterScriptChanged, checkStateDelegate, parameters);
                    this._checkState(ckInfo);

                }
            }
            catch (System.Exception ex)
            {
                if (checkStateDelegate != null)
	                checkStateDelegate(siteName, session, masterKey, false, ex,parameters);
            }
        }
        /// <summary>
        /// Pass 1 drops orphaned resources and pass 2 reloads changed files. If neither produced
        /// anything, the callback gets false and nothing is compiled. Otherwise pass 3 re-verifies
        /// compilation state against the reloaded set, the server's compile cache for the master
        /// key is invalidated, and pass 4 compiles the site. Errors are logged and reported with
        /// false.
        /// </summary>
        private void _checkState(CheckStateInfo ckInfo)
        {
            try
            {
                bool hasReload = false;

                if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelMean)
                    VallaraLog.DataLog("VALDAZA", "ValdazaResourceManager::CheckStatePopRequest (Change Detect) : " + ckInfo.SiteName);
                VallaraValdazaPerfMonitor.IncrementCheckStateChangeDetect();

                // Reload impacted Resources
                VallaraHashtable reloadResources = new VallaraHashtable();
                VallaraHashtable loadFiles = new VallaraHashtable();

                if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelMean)
                    VallaraLog.DataLog("VALDAZA", "ValdazaResourceManager::CheckStatePopRequest Pass1 (ReconciliateOrphane) : " + ckInfo.SiteName);

                // Orphans are recorded in reloadResources too, so a deleted script alone counts as
                // a reload.
                this.CheckStateReconciliateOrphane(ckInfo.ProgCompileContext, reloadResources);
                if (!reloadResources.IsEmpty)
                    hasReload = true;
                if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelMean)
                    VallaraLog.DataLog("VALDAZA", "ValdazaResourceManager::CheckStatePopRequest Pass2 (CheckStateReloadResource) : " + ckInfo.SiteName);

                this.CheckStateReloadResource(ckInfo.ProgCompileContext, reloadResources, loadFiles);							if (!reloadResources.IsEmpty)
                    hasReload = true;
                if (!loadFiles.IsEmpty)
                    hasReload = true;
                if (!hasReload)
                {
                    if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelMin)
                        VallaraLog.DataLog("VALDAZA", "rm::CheckState, CheckStateReloadResource no reload !, site=" + ckInfo.SiteName);
                    if (ckInfo.CheckStateDelegate != null)
                        ckInfo.CheckStateDelegate(ckInfo.SiteName, ckInfo.Session, ckInfo.MasterKey, hasReload, null,ckInfo.Parameters);
                    return;
                }

                if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelMean)
                    VallaraLog.DataLog("VALDAZA", "ValdazaResourceManager::CheckStatePopRequest Pass3 (VerifyCompilationState) : " + ckInfo.SiteName);

                this.CheckStateVerifyCompilationState(ckInfo.ProgCompileContext, reloadResources);

                if (ckInfo.HasMasterScriptChanged || ckInfo.HasScriptChanged)
                {
                    _server.InvalidateCompileCache(_masterKey);
                }

                if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelMean)
                    VallaraLog.DataLog("VALDAZA", "ValdazaResourceManager::CheckStatePopRequest Pass4 (Compile) : " + ckInfo.SiteName);

                // Compile may skip compiling when precompilation is off and MayBypassPostLoading
                // is set; the callback still receives true.
                this.Compile(ckInfo.ProgCompileContext, ckInfo.MayBypassPostLoading);
                if (ckInfo.CheckStateDelegate != null)
                    ckInfo.CheckStateDelegate(ckInfo.SiteName, ckInfo.Session, ckInfo.MasterKey, true, null ,ckInfo.Parameters);

                if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelMean)
                    VallaraLog.DataLog("VALDAZA", "ValdazaResourceManager::CheckStatePopRequest Pass5 (End Check) : " + ckInfo.SiteName);
            }
            catch (System.Exception ex)
            {
                VallaraLog.Exception(ex);
                if (ckInfo.CheckStateDelegate != null)
                    ckInfo.CheckStateDelegate(ckInfo.SiteName, ckInfo.Session, ckInfo.MasterKey, false, ex,ckInfo.Parameters);
            }
        }
        /// <summary>
        /// Under _resLock, a "ResetVerifyCompilationState" operation is propagated to each resource
        /// of the site or of the global site. The resource's file is then looked up again by local
        /// path. Removals are collected and done after the enumeration, so the cache is not changed
        /// while it is being iterated.
        /// </summary>
        public void CheckStateReconciliateOrphane(ProgCompileContext progCompileContext, VallaraHashtable reloadResource)
		{

			//as we have a reference of file, and file of resource 
			//we must check that there does not exist orphane resource :
			//resource of deleted scripts.
			ValdazaServer.DisplayValdazaStateLn("");
			ValdazaServer.DisplayValdazaStateLn("============================================================");
			ValdazaServer.DisplayValdazaStateLn("CheckStateReconciliateOrphane");
			ValdazaServer.DisplayValdazaStateLn("============================================================");
			ValdazaServer.DisplayValdazaStateLn("");

			VallaraArrayList removeList = new VallaraArrayList();
			VallaraValdazaPerfMonitor.IncrementResLockQueue();
			VallaraValdazaPerfMonitor.IncrementResLockTotalCount();
			ICompileContextExtender extender = _server.GetCompileContextExtender("prog");
			lock (_resLock)
			{
				VallaraValdazaPerfMonitor.DecrementResLockQueue();

				IEnumerator entryEnum = _resCache.GetEntryEnumerator(progCompileContext.SiteName);
				while (entryEnum.MoveNext())
				{
					ValdazaResource res = (ValdazaResource)entryEnum.Current;
					if (_checkForSite(progCompileContext, res.SiteName))
					{
						ValdazaBaseOperation op = extender.AllocOperation(progCompileContext, "ResetVerifyCompilationState", null);
						res.PropagateOperation(op, null);

						//check if the resource point to a deleted (orphane) file
						FileEntry resFile = res.FileEntry;
						if (resFile != null)
						{
							FileEntry verFile = this._fileManager.GetFileEntryFromPath(resFile.LocalPath);
							// The file is gone: the resource is marked for removal and recorded by
							// identifier for pass 3.
							if (verFile == null)
							{
								res.MarkForRemoval();
								removeList.Add(res);
								reloadResource[res.Identifier] = res;
							}
							else if (resFile != verFile)
							{
								// The file manager holds a different entry object for the same
								// path. That entry takes over the old entry's state and becomes
								// the resource's file.
								verFile.UpdateFrom(resFile);
								res.FileEntry = verFile;
							}
						}
					}
				}
			}
			IEnumerator remEnum = removeList.GetEnumerator();
			while (remEnum.MoveNext())
			{
				this.RemoveResourceFromCache((ValdazaResource)remEnum.Current);
			}
		}

		/// <summary>
		/// Chooses the files to reload while holding the file manager's lock, and reloads them only
		/// after releasing it. Paths containing ".htm" are skipped, and the main file is always
		/// forced to must-load. For this site or the global site, a file not yet marked must-load
		/// gets its flag recomputed by the file manager.
		/// </summary>
		public void CheckStateReloadResource(ProgCompileContext compileContext, VallaraHashtable loadResource, VallaraHashtable loadFile)
		{

			ValdazaServer.DisplayValdazaStateLn("");
			ValdazaServer.DisplayValdazaStateLn("============================================================");
			ValdazaServer.DisplayValdazaStateLn("CheckStateReloadResource");
			ValdazaServer.DisplayValdazaStateLn("============================================================");
			ValdazaServer.DisplayValdazaStateLn("");

			string currentSite = compileContext.SiteName;

			VallaraArrayList delayReload = new VallaraArrayList();

			lock (_fileManager.Lock)
			{
				IEnumerator enum1 = _fileManager.GetEntryEnumerator(currentSite);
				while (enum1.MoveNext())
				{

					FileEntry fentry = (FileEntry)enum1.Current;
					if (fentry.ProjectPath.IndexOf(".htm") >= 0)
						continue;
					if (fentry.ProjectPath.Equals(_mainFile))
					{
						fentry.MustBeLoad = true;
					}
					if (_checkForSite(compileContext, fentry.SiteName))
					{
						if (!fentry.MustBeLoad)
						{
							_fileManager.UpdateMustBeLoadFlag(null, fentry);
						}

						// Only files that must load, need a reload and are not fresh clones are
						// queued.
						if (fentry.MustBeLoad && fentry.NeedsReload && !fentry.IsFreshClone)
						{
							delayReload.Add(fentry);
						}
					}
				}
			}
			IEnumerator reEnum = delayReload.GetEnumerator();
			while (reEnum.MoveNext())
			{
				FileEntry fentry = (FileEntry)reEnum.Current;
				_doReload(fentry, compileContext, loadResource, loadFile);
			}
		}

		/// <summary>
		/// A freshly saved file only has its flags cleared and is not reparsed. isReload is false
		/// only on a file's first load. Other files go through the parser's whole-file load.
		/// NeedsReload is cleared at the end, and stays set if the reload throws.
		/// </summary>
		private void _doReload(FileEntry fentry, ProgCompileContext compileContext, VallaraHashtable loadResource, VallaraHashtable loadFile)
		{
			ValdazaServer.DisplayValdazaStateLn("Make a reload for :" + fentry);


			if (fentry.IsFreshSave)
			{
				fentry.IsFreshSave = false;
				fentry.NeedsReload = false;
				return;
			}

			bool isReload = !fentry.IsFirstLoad;

			ValdazaResource tmpResource = fentry.ChainResource;
			// A chain file with a known chain resource is reparsed into that one resource, reusing
			// its chain, id, type and variant attributes. In design mode a parse failure becomes a
			// warning and the previous resource object is kept; otherwise the failure is rethrown.
			if (fentry.IsChainResource && tmpResource != null)
			{
				try
				{
					tmpResource = _parser.LoadChainResource(fentry, tmpResource.Chain, tmpResource.Identifier,  tmpResource.ResourceType,
							null, isReload, tmpResource.Language, tmpResource.Device, tmpResource.Version,
							tmpResource.ThemeName, tmpResource.ThemeColor, loadFile);
				}catch(Exception e)
				{
					if (!VallaraCore.IsDesignMode)
						throw e;
					
					_server.EventHandler.Warning(ResourceLocalizedStringsBase.ERR_RESOURCE_CORRUPT_TITLE.ToString(), string.Format(ResourceLocalizedStringsBase.ERR_RESOURCE_CORRUPT, fentry.LocalPath));
				}

				if (tmpResource != null)
				{
					tmpResource.FileEntry = fentry;
					// A LoadCount of 1 after loading means this is the resource's first load, so
					// it is added to the cache and reported to the monitor. Any resource with an
					// identifier is recorded in loadResource either way.
					if (tmpResource.LoadCount == 1)
					{
						AddResourceToCache(tmpResource);
						if (_monitor != null)
						{	
							_monitor.LoadResource(tmpResource.Identifier+ " " + tmpResource.VariantString);
						}
					}
					string rid = tmpResource.Identifier;
					if (rid != null)
					{
						loadResource[rid] = tmpResource;
					}
				}

			}
			else
			{
				_parser.LoadResourcesFile(fentry, isReload, loadResource, loadFile, compileContext.SiteName);
			}
			fentry.NeedsReload = false;
		}

		/// <summary>
		/// Under _resLock, propagates a "VerifyCompilationState" operation carrying the reloaded
		/// resources to each resource of the site or of the global site. Each resource reports back
		/// through a CompilationStateResult. The combined NeedCompilation flag is only displayed. A
		/// failure is rethrown naming the resource and stops the pass.
		/// </summary>
		public void CheckStateVerifyCompilationState(ProgCompileContext progCompileContext, VallaraHashtable reloadResource)
		{

			ValdazaServer.DisplayValdazaStateLn("");
			ValdazaServer.DisplayValdazaStateLn("============================================================");
			ValdazaServer.DisplayValdazaStateLn("CheckStateVerifyCompilationState");
			ValdazaServer.DisplayValdazaStateLn("============================================================");
			ValdazaServer.DisplayValdazaStateLn("");

			bool needsCompilation = false;
			VallaraValdazaPerfMonitor.IncrementResLockQueue();
			VallaraValdazaPerfMonitor.IncrementResLockTotalCount();
			lock (_resLock)
			{
				VallaraValdazaPerfMonitor.DecrementResLockQueue();

				IEnumerator enum1 = _resCache.GetEntryEnumerator(progCompileContext.SiteName);
				while (enum1.MoveNext())
				{
					ValdazaResource res = (ValdazaResource)enum1.Current;
					try
					{
						if (!_checkForSite(progCompileContext, res.SiteName))
							continue;
						ICompileContextExtender extender = _server.GetCompileContextExtender("prog");
						ValdazaBaseOperation op = extender.AllocOperation(progCompileContext, "VerifyCompilationState", reloadResource);
						CompilationStateResult state = new CompilationStateResult();
						res.PropagateOperation(op, state);
						needsCompilation |= state.NeedCompilation;
					}
					catch (Exception ex)
					{
						throw new VallaraException(ex, "error in CheckStateVerifyCompilationState for : " + res.Identifier);
					}
				}
			}
			ValdazaServer.DisplayValdazaStateLn("res:" + needsCompilation);
		}

		/// <summary>
		/// Short-mode dump of the whole cache across all sites.
		/// </summary>
		public string ToDebugString()
		{


			LogHelper log = new LogHelper(4);
			this.ToString(true, log);

			return log.ToString();
		}

		/// <summary>
		/// Short mode prints each resource indented. Long mode also prints its key, variant and
		/// file entry.
		/// </summary>
		public void ToString(bool shortMode, LogHelper log)
		{

			log.AppendLn("Resource Manager Cache:");
			log.NewLine();
			log.NewLine();

			VallaraValdazaPerfMonitor.IncrementResLockQueue();
			VallaraValdazaPerfMonitor.IncrementResLockTotalCount();
			lock (_resLock)
			{
				VallaraValdazaPerfMonitor.DecrementResLockQueue();

				IEnumerator allEnum = _resCache.EntryEnumerator;
				while (allEnum.MoveNext())
				{
					ValdazaResource res = (ValdazaResource)allEnum.Current;
					if (!shortMode)
					{
						log.AppendLn(res.Key);
					}
					if (!shortMode)
					{
						log.AppendLn("variant :" + res.VariantKey);
						log.IncIndent();
						res.ToString(shortMode, log);
						log.DecIndent();
						log.NewLine();
						log.IncIndent();
						res.FileEntry.ToString(shortMode, log);
						log.DecIndent();
						log.NewLine();
						log.NewLine();
					}
					else
					{
						log.IncIndent();
						res.ToString(shortMode, log);
						log.DecIndent();
					}
				}
			}
		}

		/// <summary>
		/// Only when DisplayState is on. For each registered factory, the whole cache is scanned
		/// under its own _resLock, and one line is printed per resource of that type. Count is
		/// every resource of that type; CountC is those whose IsNeedCompilation is false.
		/// </summary>
		public void DisplayResource(ValdazaSite site, ProgCompileContext compileContext)
		{
			if (!ValdazaEnvironment.DisplayState)
			{
				return;
			}

			VallaraOrderedMap factories = _server.World.ResourceFactories;
			IEnumerator enum1 = factories.GetEnumerator();
			while (enum1.MoveNext())
			{
				ValdazaResourceFactory fact = (ValdazaResourceFactory)enum1.Current;
				String resourceType = fact.ResourceName;
				ValdazaServer.DisplayValdazaStateLn("");
				ValdazaServer.DisplayValdazaStateLn("");
				ValdazaServer.DisplayValdazaStateLn("==============================================================");
				ValdazaServer.DisplayValdazaStateLn("Resource of type : " + resourceType);
				ValdazaServer.DisplayValdazaStateLn("==============================================================");

				VallaraValdazaPerfMonitor.IncrementResLockQueue();
				VallaraValdazaPerfMonitor.IncrementResLockTotalCount();
				lock (_resLock)
				{
					VallaraValdazaPerfMonitor.DecrementResLockQueue();

					int count = 0;
					int countc = 0;
					IEnumerator allEnum = _resCache.EntryEnumerator;
					while (allEnum.MoveNext())
					{
						ValdazaResource res = (ValdazaResource)allEnum.Current;
						if (res.ResourceType.Equals(resourceType))
						{
							if (!res.IsNeedCompilation)
								countc++;
							StringBuilder b = new StringBuilder();
							b.Append("\t" + !res.IsNeedCompilation);
							b.Append("\t" + res.Identifier);
							ValdazaFilePosition pos = res.FilePosition;
							if (pos != null)
							{
								b.Append("\t" + pos.Source);
								b.Append("\t" + pos.LineNumber);
								b.Append("\t" + pos.CharNumber);
							}
							ValdazaServer.DisplayValdazaState(b.ToString());
							count++;
						}
					}
					ValdazaServer.DisplayValdazaStateLn("");
					ValdazaServer.DisplayValdazaStateLn("");
					ValdazaServer.DisplayValdazaStateLn("Count is  : " + count);
					ValdazaServer.DisplayValdazaStateLn("CountC is : " + countc);
					ValdazaServer.DisplayValdazaStateLn("");
					ValdazaServer.DisplayValdazaStateLn("");
					ValdazaServer.DisplayValdazaStateLn("");
					ValdazaServer.DisplayValdazaStateLn("");
				}
			}
		}

		/// <summary>
		/// Returns null when the key has no entry for the site; otherwise returns the pair built by
		/// _getFilteredResourceVariants.
		/// </summary>
		public object[] GetResourceVariant(string resourceType, string resourceName, string siteName, ValdazaSession session, string visualizedVersion)
		{
			string resKey = ValdazaResourceDescriptor.MakeKey(resourceType, resourceName);
			SiteEntry siteEntry = _resCache.GetSiteEntry(resKey, siteName);
			if (siteEntry == null)
				return null;
			object[] variants = _getFilteredResourceVariants(session, visualizedVersion, siteEntry);
			return variants;
		}

		/// <summary>
		/// Under _resLock, maps each resource key of the site to its filtered variants. The key is
		/// rebuilt from the name or id as evaluated in the session, so resources sharing a key
		/// write the same result to the same slot.
		/// </summary>
		public VallaraHashtable GetResourceTableForSite(ValdazaSession session, string siteName, string version2Load)
		{

			VallaraHashtable retResource = new VallaraHashtable();

			VallaraValdazaPerfMonitor.IncrementResLockQueue();
			VallaraValdazaPerfMonitor.IncrementResLockTotalCount();
			lock (_resLock)
			{
				VallaraValdazaPerfMonitor.DecrementResLockQueue();

				IEnumerator enumEntry = _resCache.GetEntryEnumerator(siteName);
				while (enumEntry.MoveNext())
				{
					ValdazaResource aResource = (ValdazaResource)enumEntry.Current;
					string resName = aResource.GetNameOrId(session.EvalContext);
					string resType = aResource.ResourceType;
					string resKey = new ValdazaResourceDescriptor(resType, resName).Key;
					SiteEntry siteEntry = _resCache.GetSiteEntry(resKey, siteName);
					if (siteEntry != null)
					{
						object[] variants = _getFilteredResourceVariants(session, version2Load, siteEntry);
						if (variants != null)
						{
							retResource[resKey] = variants;
						}
					}
				}
			}
			return retResource;
		}

		/// <summary>
		/// Walks the variant list from firstNode, stopping at null or on returning to firstNode. It
		/// keeps one resource per short variant key and skips those filtered at design time.
		/// Returns the session's current variant together with the table, or null when every
		/// resource was filtered out.
		/// </summary>
		private object[] _getFilteredResourceVariants(ValdazaSession session, string version2Load, SiteEntry siteEntry)
		{
			VallaraLinkedNode node = siteEntry.firstNode;
			bool done = false;
			VallaraHashtable filtered = new VallaraHashtable();
			while (node != null && !done)
			{
				ValdazaResource res = (ValdazaResource)node;
				string variantKey = res.ShortVariantKey;
				if (!res.IsDesignTimeFiltered())
				{
					string versionKey = res.ValdazaResourceDescriptor.VersionSecKey;
					ValdazaResource current = (ValdazaResource)filtered[variantKey];
					// A repeated variant key replaces the kept resource if that one has a version
					// other than version2Load, or if it has none and the new one matches. Example
					// with "v2": A(no version) then B("v2") keeps B, and a later C("v3") leaves B.
					// A("v1") is replaced by anything that follows.
					if (current != null)
					{
						string currentVersionKey = current.VersionSecKey;
						if (currentVersionKey != null && !currentVersionKey.Equals(version2Load))
						{
							filtered[variantKey] = res;
						}
						else if (currentVersionKey == null && versionKey != null && versionKey.Equals(version2Load))
						{
							filtered[variantKey] = res;
						}
					}
					else
					{
						filtered[variantKey] = res;
					}
				}
				node = node.NextNode;
				if (node == siteEntry.firstNode)
					done = true;
			}
			if (filtered.Count > 0)
			{
				ValdazaResource first = (ValdazaResource)siteEntry.firstNode;
				ValdazaResource currentVariant = (ValdazaResource)ValdazaSession.GetCurrentVariant(session, first, true);
				return new object[] { currentVariant, filtered };
			}
			return null;
		}

		public void RemoveResourceForSite(string siteName)
		{
		}

		/// <summary>
		/// Takes no lock itself; Lock exposes _resLock to callers that need one.
		/// </summary>
		public EntryEnumerator ResourceEnumerator
		{
			get
			{
				return _resCache.EntryEnumerator;
			}
		}

		public EntryEnumerator GetResourceEnumerator(bool threadSafe)
		{
			return _resCache.GetEntryEnumerator(threadSafe);
		}

		public EntryEnumerator GetResourceEnumerator(string siteName)
		{
			return this._resCache.GetEntryEnumerator(siteName);
		}

		public EntryEnumerator GetResourceEnumerator(string siteName, bool threadSafe)
		{
			return this._resCache.GetEntryEnumerator(siteName, threadSafe);
		}

		/// <summary>
		/// Counts the created object only when counters were enabled at construction.
		/// </summary>
		public void CreateObject(ValdazaElement elt)
		{
			if (this._counters != null)
			{
				this._counters.CreateObject(elt);
			}
		}

		public static Valdera.Kernel.Domains.VallaraCSharpObject.Domain DefaultDomain = new Valdera.Kernel.Domains.VallaraCSharpObject.Domain(typeof(ValdazaResourceManager));
	}
}

/*
 * Keeps an in-memory index of the files under registered root folders and answers lookups by
 * component name, URL or local path. The constructor registers a "main" root and a "_global" root,
 * then mounts any directory mappings from masterMapping.xml. When mayAddPath is set, it also scans
 * the global root and starts the background thread; AddPath adds further site roots the same way.
 * Each scanned file is added to the directory trees and to two caches, one keyed by a lowercased
 * component key and one by lowercased full path. FileSystemWatcher events reach
 * OnFileSystemChange, which patches these structures under _lock, bumps per-site script or data
 * versions and raises a pending-refresh flag. Run polls that flag and, once events have gone
 * quiet, asks the registered callback to refresh the project tree.
 */
using System;
using System.Collections;
using System.IO;
using System.Web;
using System.Xml;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Server;

using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Collections;
using Valdera.Kernel.IO;
using Valdera.Kernel.Util;
using Valdaza.Kernel.Tools.Cache;
using Valdaza.Kernel.Tools.Log;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Core.CoreInterface;
using Valdera.Kernel.Meta;

using FileSystemWatcher = System.IO.FileSystemWatcher;

namespace Valdaza.Kernel.Core.FileManager
{

	/**
	 * All VALDAZA engines need to tell a masterKey
	 *
	 */
	public sealed class FileManager : VallaraThread
	{

		public static bool IsDebugMode { get { return _isDebugMode; } set { _isDebugMode = value; } }

		/// <summary>
		/// Backslash and forward slash; local paths and cache keys use BSc, URLs use FSc.
		/// </summary>
		public static char BSc = '\\';
		public static char FSc = '/';
		public static string PREVDIR = "..";
		public static char EXTSEP = '.';

		public static string DIR_DEFAULT_UPLOAD = "c:\\work\\client\\upload\\";
		public static string DIR_IMAGES = "Images";
		public static string DIR_THEMES = "Themes";
		public static string DIR_THEMES_LW = "themes"; // Path to Themes resources
		public static string DIR_RESOURCES = "Resources";
		public static string DIR_SCRIPTS = "Scripts";
		public static string DIR_HTML = "Html";
		public static string DIR_UPLOAD = "Upload";
		public static string DIR_WORK = "Work";
		public static string DIR_DATA = "Data";
		public static string DIR_CONF = "Conf";
		public static string DIR_TEXT = "Text";
		public static string DIR_MASTER = "Master";
		/// <summary>
		/// Prefix of the per-master global folder; ValdazaDirectory appends "_" and the master key.
		/// </summary>
		public static string DIR_VALDAZA = "_valdaza";
		public static string DIR_DYNCSS = "_dynCss";
		public static string DIR_DYNCSS_LW = "_dyncss"; // Path to Css resources
		public static string DIR_DYNIMAGES = "_dynImages";
		public static string DIR_DYNIMAGES_LW = "_dynimages";
		public static string DIR_TEMPORARYFILES = "_temporaryFiles";
		public static string DIR_DEFAULT = "default";
		public static string DIR_CVS = "CVS";
		public static string DIR_CVS_LW = "cvs";

		/// <summary>
		/// Version-control folder names; FilterFileSystem skips any path that merely contains one
		/// of them.
		/// </summary>
		public static string DIR_SVN1 = ".svn";
		public static string DIR_SVN2 = "_svn";
		/// <summary>
		/// These are tested by substring in FilterFileSystem, so ".asp" on its own already matches
		/// every ".aspx" path.
		/// </summary>
		public static string EXT_ASP = ".asp";
		public static string EXT_ASPX = ".aspx";
		public static string EXT_BAK = ".bak";
		public static string EXT_SHTML = ".shtml";

		/// <summary>
		/// Same text as the register keys "main" and "_global" that the constructor writes as
		/// literals; OnFileSystemChange also uses MASTER_DIR as the site it leaves alone when the
		/// master is read-only.
		/// </summary>
		public static string MAIN_DIR = "main";
		public static string MASTER_DIR = "_global";
		public static int MAX_COMPONENT = 2;

		/// <summary>
		/// Result of _isoleBaseDir: the registered root a path falls under and how the rest of the
		/// path splits. resKey stays null when no root matches, and callers read that as "not under
		/// any root". Each Lw field is the lowercased twin of the field before it.
		/// </summary>
		private class IsolationBaseDirResult
		{
			public string resKey;
			public string resFilePath;
			public string resPath;
			public string resPathLw;
			public string parentDir;
			public string parentDirLw;
			/// <summary>
			/// FileName is the segment after the last separator; parentDir is everything before it,
			/// with '/' turned into '\'.
			/// </summary>
			public string FileName;
			public string FileNameLw;
			/// <summary>
			/// siteName and versionSecKey come from splitting the root's register key at its first
			/// '#'.
			/// </summary>
			public string siteName;
			public string versionSecKey;
			/// <summary>
			/// The matched root's entry for parentDir, or the root itself when there is no parent
			/// part; URL lookups use it to prefer the root that holds the file's folder.
			/// </summary>
			public Entry parentEntry;
		};

		/// <summary>
		/// Result of _isoleComponent: a project-relative path with its search folder and theme
		/// folders removed, plus the cache key built from it.
		/// </summary>
		private class IsolationResult
		{
			public string relPath;
			public string relPathLw;
			public string themeName;
			public string themeColor;
			public string language;
			public string extension;
			public string basePath;
			/// <summary>
			/// Key under which all variants of one logical file share a chain in _fileEntryCache,
			/// for example "menu#valdaza".
			/// </summary>
			public string l1Key;
		};

		/// <summary>
		/// Parsed masterMapping.xml, loaded once by DoMappings; while it is null and outside design
		/// mode, _findBestBaseDirectory always answers with the "main" root.
		/// </summary>
		private ValdazaMasterMapping _map;
		/// <summary>
		/// Lowercased search folders, tried in order by _isoleComponent; the Themes subfolders sit
		/// before plain Themes, so the longer prefix is found first.
		/// </summary>
		private string[] _search_dir;

		/// <summary>
		/// Guards the two file caches and the directory trees during lookups and file-system
		/// updates.
		/// </summary>
		private VallaraLock _lock;

		/// <summary>
		/// Component cache: l1Key plus site name lead to a chain of FileEntry variants linked
		/// through NextNode.
		/// </summary>
		private SiteHash _fileEntryCache;
		/// <summary>
		/// Lowercased full local path to FileEntry; watcher events and drive-letter or file:
		/// lookups use it to find an entry directly.
		/// </summary>
		private VallaraHashtable _filePathCache;

		/// <summary>
		/// Separate lock for the root registry; code holding _lock may take this one inside it, and
		/// no method in this class takes _lock while holding it.
		/// </summary>
		private VallaraLock _lockBaseDir;
		/// <summary>
		/// Register key ("main", "_global", a site name or "site#versionKey") to its RootDirEntry.
		/// </summary>
		private VallaraHashtable _baseDirectory;
		private static bool _isDebugMode = false;
		/// <summary>
		/// Design-mode roots registered under keys containing "#work" and "#upload";
		/// _findBestBaseDirectory tests them before anything else.
		/// </summary>
		RootDirEntry _workDir;
		RootDirEntry _uploadDir;
		private VallaraHashtable _baseDirectoryByPath; // Only canonized path are stored here
		/// <summary>
		/// Merged project tree into which scanned roots are also added; its folders carry a
		/// reference count, so removing a folder from one root does not drop it for another.
		/// </summary>
		private DirEntry _rootEntry;

		/// <summary>
		/// Watchers created by _addFileNotification; CleanAll disables and drops them.
		/// </summary>
		private VallaraArrayList _watchers;

		/// <summary>
		/// Receiver of add, modify, remove and refresh notifications; each use checks it for null,
		/// so events that arrive before it is set only update the caches.
		/// </summary>
		private FileManagerCb _fileManagerCb;

		private VallaraHashtable _extensionList = new VallaraHashtable();
		/// <summary>
		/// Tick time of the last watcher event; Run measures the quiet period from it.
		/// </summary>
		private long _lastNotify = -VallaraInteger.MaxLongValue;

		/// <summary>
		/// Set at the end of a watcher event that gets past the filters, and cleared by Run after
		/// it refreshes or by CancelRefresh.
		/// </summary>
		private bool _refreshFlags;

		/// <summary>
		/// Per-site FmState objects keyed by site name, created on first access.
		/// </summary>
		private VallaraHashtable _fileManagerState;

		/// <summary>
		/// Records whether a script change happened since the last refresh; Run passes it to
		/// RefreshProjectTree and then clears it.
		/// </summary>
		private bool _hasScriptChanged;

		/// <summary>
		/// Defaults addPrefix and mayAddPath to true: the global root gets its own prefixed folder,
		/// it is scanned, and the refresh thread starts.
		/// </summary>
		public FileManager(string masterKey, string localBase, string urlBase, string projectBase)
			: this(masterKey, localBase, urlBase, projectBase, true)
		{
		}
		public FileManager(string masterKey, string localBase, string urlBase, string projectBase, bool addPrefix)
			: this(masterKey, localBase, urlBase, projectBase, addPrefix, true)
		{
		}

		/// <summary>
		/// Per-site counters, both starting at 0. The script version rises on .valdaza changes and
		/// on AddPath; the data-source version rises on image, text and plain html changes and on
		/// AddPath.
		/// </summary>
		private class FmState
		{
			private int _dataSourceVersion;
			private int _scriptVersion;

			public FmState()
			{
				_dataSourceVersion = 0;
				_scriptVersion = 0;
			}
			public FmState(int scriptVersion, int dataSourceVersion)
			{
				_scriptVersion = scriptVersion;
				_dataSourceVersion = dataSourceVersion;
			}
			public int ScriptVersion {  get { return _scriptVersion; } }
			public int DataSourceVersion {  get { return _dataSourceVersion; } }
			public void IncScriptVersion() { _scriptVersion++; }
			public void IncDataSourceVersion() { _dataSourceVersion++; }
		}


		/// <summary>
		/// Quiet period in DateTime ticks of 100 ns each, compared by Run with the time since
		/// _lastNotify; 20000 ticks is 2 ms.
		/// </summary>
		const long WAIT_BEFORE_REFRESH = 20000;



		/// <summary>
		/// Optional loader monitor that _addPath tells about each directory it visits; when it is
		/// null, that reporting is skipped.
		/// </summary>
		private ValdazaLoaderMonitor _monitor;

		public static string ValdazaDirectory(string masterKey)
		{
			return DIR_VALDAZA + "_" + masterKey;
		}

		/// <summary>
		/// Builds the caches and locks, normalizes urlBase, registers the "main" and "_global"
		/// roots, and mounts master mappings before any scan of the global root. With mayAddPath
		/// false, the global root itself is not scanned into _rootEntry and the refresh thread is
		/// not started.
		/// </summary>
		public FileManager(string masterKey, string localBase, string urlBase, string projectBase, bool addPrefix, bool mayAddPath)
			: base("VALDAZA File Manager")
		{

			_lock = new VallaraLock();
			_fileEntryCache = new SiteHash(_lock);

			_filePathCache = new VallaraHashtable(_lock);

			_lockBaseDir = new VallaraLock();
			_baseDirectory = new VallaraHashtable(_lockBaseDir);
			_baseDirectoryByPath = new VallaraHashtable(_lockBaseDir);

			_watchers = new VallaraArrayList();

			_monitor = (ValdazaLoaderMonitor)ValdazaServer.Server.GetEngineExtender("LoaderMonitor");

			_search_dir = new string[] {
		    DIR_THEMES + BSc + DIR_SCRIPTS,
		    DIR_THEMES + BSc + DIR_IMAGES,
		    DIR_THEMES + BSc + DIR_RESOURCES,
		    DIR_THEMES + BSc + DIR_HTML,
		    DIR_THEMES + BSc + DIR_TEXT,
		    DIR_THEMES,
		    DIR_IMAGES,
		    DIR_RESOURCES,
		    DIR_SCRIPTS,
		    DIR_HTML,
		  };

			// Lowercased because _isoleComponent compares them with lowercased project paths.
			for (int i = 0; i < _search_dir.Length; i++) {
				_search_dir[i] = _search_dir[i].ToLower();
			}

			urlBase = FormatURI(urlBase);
			if (urlBase.Length > 0 && urlBase[0] != FSc && !urlBase.StartsWith("file:")) {
				// we always have the first '/'....
				urlBase = "/" + urlBase;
			}
			if (urlBase.Length == 0) {
				urlBase = "/";
			}

			_extensionList[".jpeg"] = "@IMG@";
			_extensionList[".jpg"] = "@IMG@";
			_extensionList[".gif"] = "@IMG@";
			_extensionList[".png"] = "@IMG@";
			_extensionList[".tif"] = "@IMG@";
			_extensionList[".wbmp"] = "@IMG@";
			_extensionList[".bmp"] = "@IMG@";

			// GetExtension returns extensions without the dot, so these undotted keys are the ones
			// that lookups in _getFileEntriesI and _isoleComponent hit; "logo.png" maps to
			// "@IMG@".
			_extensionList["jpg"] = "@IMG@";
			_extensionList["jpeg"] = "@IMG@";
			_extensionList["gif"] = "@IMG@";
			_extensionList["png"] = "@IMG@";
			_extensionList["tif"] = "@IMG@";
			_extensionList["wbmp"] = "@IMG@";
			_extensionList["bmp"] = "@IMG@";

			// Frozen here; later code only reads the map.
			_extensionList.SetReadOnly();

			// Root of the merged project tree, with empty local and URL paths.
			_rootEntry = new RootDirEntry(Lock, "", "");

			// For master key "abc" this is "_valdaza_abc".
			string VALDAZA_DIR_SUFX = ValdazaDirectory(masterKey);

			// global road
			// MAIN
			ValdazaServer.DisplayValdazaStateLn("register path(1):" + localBase + BSc + VALDAZA_DIR_SUFX);
			// The "main" root covers the whole local base.
			RootDirEntry gridao = new RootDirEntry(_lock, localBase, urlBase);

			// do not add the path to the rootdir
			RootDirEntry globalde = null;
			// With addPrefix the global root is the prefixed subfolder: localBase "c:\web" with
			// key "k" gives "c:\web\_valdaza_k", and urlBase "/" gives "/_valdaza_k". Without it,
			// "main" and "_global" share one RootDirEntry.
			if (addPrefix) {
				string l = AppendLocalPath(localBase, VALDAZA_DIR_SUFX, false);
				string u = AppendUrlPath(urlBase, VALDAZA_DIR_SUFX, false);
				globalde = new RootDirEntry(_lock, l, u);
			}
			else {
				globalde = gridao;
			}

			// Registering "main" first installs its watcher. The "_global" path contains the
			// "main" path whether it is prefixed or shared, so _addFileNotification adds no second
			// watcher for it.
			_registerDirectory("main", null, gridao, false);
			_registerDirectory("_global", null, globalde, false);

			// Needs "main" registered first, because DoMappings reads its local path as the
			// mapping reference.
			DoMappings(globalde);

			if (mayAddPath) {
				// Scans the global root into both the merged tree and the global RootDirEntry's
				// own tree.
				_addPath("_global", null, globalde.LocalPath, _rootEntry, globalde, null);
			}
			_fileManagerState = new VallaraHashtable();
			// note : the main has no state.
			_fileManagerState["_global"] = new FmState();
			// Starts as true, so the first refresh reports a script change.
			_hasScriptChanged = true;
			if (mayAddPath) {
				// Starts Run, the polling loop that fires deferred refreshes.
				this.Start();
			}
		}

		public void DoMappings(DirEntry globalRootDir)
		{
			DoMappings(globalRootDir, null);
		}

		/// <summary>
		/// Loads masterMapping.xml from the global root on the first call and, if it exists, mounts
		/// each mapping: SyncDir walks them against the "main" root's path, then AddMappedPath
		/// scans and registers them. Without the file, the call has no effect.
		/// </summary>
		public void DoMappings(DirEntry globalRootDir, string urlPath)
		{
			// Kept after the first successful load; a missing file is looked for again on each
			// call, because _map stays null.
			if (_map == null) {
				_map = GetValdazaMasterMapping(globalRootDir.LocalPath);
			}
			if (_map == null) {
				return;
			}

			// we support multiple master mapping, the reference directory is the _valdaza directory
			string refPath = GetRegisterPath("main").LocalPath;
			SyncDir(refPath, globalRootDir.LocalPath, _map);

			if (urlPath == null) {
				urlPath = globalRootDir.CanonicalUrlPath;
			}

			AddMappedPath(this, refPath, _rootEntry, globalRootDir, _map);
		}

		/// <summary>
		/// Returns null when the folder has no masterMapping.xml. Otherwise it deserializes the
		/// file through a world that knows the mapping and directory-mapping classes.
		/// </summary>
		public static ValdazaMasterMapping GetValdazaMasterMapping(string masterPath)
		{
			string mappingFileName = masterPath + BSc + "masterMapping.xml";
			if (!File.Exists(mappingFileName))
				return null;

			// initializing environement for being able to load the master mapping resource.
			VallaraBaseWorld w = new VallaraBaseWorld("ValdazaMasterMapping", "1");
			w.AddClass(ValdazaMasterMapping.FACTORY);
			w.AddClass(ValdazaDirectoryMapping.FACTORY);

			XmlDocument xdoc = VallaraFile.LoadXmlDocument(mappingFileName);
			ValdazaMasterMapping docx = (ValdazaMasterMapping)ValdazaMasterMapping.FACTORY.CreateFromXmlDocument(w, xdoc);

			return docx;
		}

		/// <summary>
		/// For each mapping, resolves its local folder and derives the project path and URL. Unless
		/// IgnoreScan is set, it scans the folder into the merged tree under the mapping path and
		/// registers it as "_global#map#" plus the mapping name.
		/// </summary>
		private static void AddMappedPath(FileManager fm, string localRefPath, DirEntry projectDir, DirEntry realRootDir, ValdazaMasterMapping maps)
		{

			VallaraCollection maplist = maps.ValdazaDirectoryMappings;
			// Base that $work and $root in the mappings' local paths resolve to.
			string rootPath = GetRootPath(localRefPath, maps.RefPath);

			for (int i = 0; i < maplist.Count; i++)
			{
				ValdazaDirectoryMapping mapping = (ValdazaDirectoryMapping)maplist[i];
				string mappingPath = mapping.MappingPath;
				string localPath = mapping.LocalPath;
				localPath = _resolve(localPath, rootPath);
				string projectPath = mappingPath.Replace(FSc, BSc);

				// AppendPath adds '/' only when the root URL is non-empty: "/x" plus "lib/ui"
				// gives "/x/lib/ui".
				string urlPath = AppendPath(realRootDir.CanonicalUrlPath, mappingPath, FSc);

				if (ValdazaServer.IsDesignModeS) {
					// the content can be updatedby opx, so the master mapping content has to be shared.
					urlPath = "file:///" + localPath.Replace(BSc, FSc);
				}
				// Parent folder in the merged project tree where the mapped files appear.
				DirEntry parentDir = projectDir.GetDirEntry(projectPath);
				RootDirEntry rde = new RootDirEntry(fm.Lock, localPath, urlPath);

				if (!mapping.IgnoreScan && fm != null)
				{
					// Embedded-resource mappings get a root whose local and URL paths are the
					// dotted resource prefix instead of the folder, but their files are still
					// scanned from localPath.
					if (mapping.MappingMode == ValdazaMappingMode.EmbeddedResource)
					{
						// forcing this other path for assemblies resources that can urlPath start by lowercase.
						rde = new RootDirEntry(fm.Lock, "Valdaza.Kernel.Aspx." + mappingPath, "Valdaza.Kernel.Aspx." + mappingPath);
					}

					fm._addPath("_global", null, localPath, parentDir, rde, mapping);
					// In _isoleBaseDir the split at the first '#' gives site "_global" and
					// secondary key "map#" plus the mapping name.
					string key = "_global#map#" + mapping.Name;
					fm._registerDirectory(key, null, rde, false);
				}
			}
		}

		public static void SyncDir(string localRefPath, string localRootPath, ValdazaMasterMapping maps)
		{
			SyncDir(localRefPath, localRootPath, maps, false, null);
		}
		
		public static void SyncDir(string localRefPath, string localRootPath, ValdazaMasterMapping maps, bool forceSync, VallaraProgressMonitor monitor)
		{
			VallaraCollection maplist = maps.ValdazaDirectoryMappings;
			string rootPath = GetRootPath(localRefPath, maps.RefPath);

			for (int i = 0; i < maplist.Count; i++)
			{
				ValdazaDirectoryMapping mapping = (ValdazaDirectoryMapping)maplist[i];
				string mappingPath = mapping.MappingPath;
				string localPath = mapping.LocalPath;
				localPath = _resolve(localPath, rootPath);
				string projectPath = mappingPath.Replace(FSc, BSc);

				string targetLocalDir = AppendPath(localRootPath, projectPath, BSc);
			}
		}

		/// <summary>
		/// Substitutes root for both $work and $root, e.g. "$root\lib" with root "c:\proj" gives
		/// "c:\proj\lib".
		/// </summary>
		private static string _resolve(string path, string root)
		{
			if (path.Contains("$work"))
			{
				path = VallaraString.Replace(path, "$work", root);
			}
			if (path.Contains("$root"))
			{
				path = VallaraString.Replace(path, "$root", root);
			}
			return path;
		}

		/// <summary>
		/// A reference path without '$' is returned unchanged. Otherwise its first six characters
		/// are dropped, the rest is found in realLocalPath, and the text before the character
		/// preceding the match is returned. With real "c:\proj\site\_valdaza_k" and remainder
		/// "site\_valdaza_k", the match is at 8 and the result is "c:\proj". A match at 0, or no
		/// match, throws.
		/// </summary>
		public static string GetRootPath(string realLocalPath, string refLocalPath)
		{
			if (!refLocalPath.Contains("$"))
				return refLocalPath;

			refLocalPath = VallaraString.SubString(refLocalPath, 6);

			int ind = realLocalPath.IndexOf(refLocalPath, StringComparison.Ordinal);
			if (ind <= 0)
			{
				throw new VallaraException("Warning : Ref path in master mapping is outside realLocalPath : " + realLocalPath + " " + refLocalPath);
			}
			return VallaraString.SubString(realLocalPath, 0, ind - 1);
		}

		/// <summary>
		/// Adds a site root. It normalizes the URL like the constructor, scans the folder into both
		/// trees and registers it under siteName or siteName#versionSecKey. Then it bumps both of
		/// the site's versions and flags a script change, all while holding _lock.
		/// </summary>
		public void AddPath(string siteName, string versionSecKey, string localPath, string projectPath, string urlPath)
		{

			// Perf counters: the queue count rises before waiting on the lock and falls once
			// inside, and the total count rises once per call.
			VallaraValdazaPerfMonitor.IncrementResLockQueue();
			VallaraValdazaPerfMonitor.IncrementResLockTotalCount();

			lock (_lock)
			{

				VallaraValdazaPerfMonitor.DecrementResLockQueue();

				ValdazaServer.DisplayValdazaStateLn("register path(2):" + localPath);

				// Same rule as the constructor: "site" becomes "/site", "" becomes "/", and drive
				// paths become file URLs.
				urlPath = FormatURI(urlPath);
				if (urlPath.Length > 0 && urlPath[0] != FSc && !urlPath.StartsWith("file:"))
				{
					// we always have the first '/'....
					urlPath = "/" + urlPath;
				}
				if (urlPath.Length == 0)
				{
					urlPath = "/";
				}
				RootDirEntry de = new RootDirEntry(_lock, localPath, urlPath);

				ValdazaDirectoryMapping map = null;

				_addPath(siteName, versionSecKey, localPath, _rootEntry, de, map);
				_registerDirectory(siteName, versionSecKey, de, false);
				IncScriptVersion(siteName);
				IncDataSourceVersion(siteName);
				_hasScriptChanged = true;
			}
		}

		/// <summary>
		/// Registers a root and installs a watcher for it, but neither scans its files nor bumps
		/// versions. The URL is stored as given, without the normalization AddPath applies.
		/// </summary>
		public void RegisterExternalDirectory(string siteName, string versionSecKey, string localPath, string projectPath, string urlPath)
		{
			VallaraValdazaPerfMonitor.IncrementResLockQueue();
			VallaraValdazaPerfMonitor.IncrementResLockTotalCount();

			lock (_lock)
			{

				VallaraValdazaPerfMonitor.DecrementResLockQueue();

				RootDirEntry de = new RootDirEntry(_lock, localPath, urlPath);

				_registerDirectory(siteName, versionSecKey, de, false);
			}
		}

		/// <summary>
		/// Returns the site's state, creating a zeroed one on first request. Callers already hold
		/// SyncRoot, and a C# lock may be re-entered by the same thread.
		/// </summary>
		private FmState _getFmState(string siteName)
		{
			lock (_fileManagerState.SyncRoot)
			{
				FmState fms = (FmState)_fileManagerState[siteName];
				if (fms == null)
				{
					fms = new FmState();
					_fileManagerState[siteName] = fms;
				}
				return fms;
			}
		}

		public int GetScriptVersion(string siteName)
		{
			lock (_fileManagerState.SyncRoot)
			{
				FmState fms = _getFmState(siteName);
				return fms.ScriptVersion;
			}
		}
		public int GetDataSourceVersion(string siteName)
		{
			lock (_fileManagerState.SyncRoot)
			{
				FmState fms = _getFmState(siteName);
				return fms.DataSourceVersion;
			}
		}

		public void IncScriptVersion(string siteName)
		{
			lock (_fileManagerState.SyncRoot)
			{
				FmState fms = _getFmState(siteName);
				fms.IncScriptVersion();
			}
		}
		public void IncDataSourceVersion(string siteName)
		{
			lock (_fileManagerState.SyncRoot)
			{
				FmState fms = _getFmState(siteName);
				fms.IncDataSourceVersion();
			}
		}

		// raises error if not found.
		public FileEntry GetFileEntry(RenderingContext ctx, string searchName)
		{
			// Falls back to "_global" when there is no site; _getFileEntries still lets the
			// session's site override this.
			string siteName = "_global";
			if (ctx != null && ctx.Site != null) {
				siteName = ctx.Site.SiteName;
			}

			return _getFileEntries(ctx, searchName, siteName, true, true);
		}

		// do not raise error if not found (return null)
		public FileEntry TryGetFileEntry(RenderingContext ctx, string searchName)
		{
			string siteName = "_global";
			if (ctx != null && ctx.Site != null) {
				siteName = ctx.Site.SiteName;
			}

			return _getFileEntries(ctx, searchName, siteName, false, true);
		}

		// raises error if not found.
		public FileEntry GetFileEntries(string searchName, string siteName)
		{
			// Without a context, the site argument is used as given (empty means "_global") and no
			// session variant is picked.
			return _getFileEntries(null, searchName, siteName, true, false);
		}

		// do not raise error if not found (return null)
		public FileEntry TryGetFileEntries(string searchName, string siteName)
		{
			return _getFileEntries(null, searchName, siteName, false, false);
		}

		/// <summary>
		/// Resolves the site: the argument, then "_global" if it is empty, then the session's site
		/// overriding both. It finds the head of the component chain and, with selectBest, swaps it
		/// for the session's current variant. A miss returns null, or throws when maySendError is
		/// set and the name is neither empty nor the text "null".
		/// </summary>
		private FileEntry _getFileEntries(RenderingContext ctx, string searchName, string siteName, bool maySendError, bool selectBest)
		{
			if (string.IsNullOrEmpty(siteName)) {
				siteName = "_global";
			}

			if (ctx != null && ctx.Session != null) {
				siteName = ctx.Session.Site.SiteName;
			}

			FileEntry fileEntry = _getFileEntriesI(ctx, searchName, siteName);

			if (fileEntry == null)
			{
				if (maySendError && !String.IsNullOrEmpty(searchName) && !searchName.Equals("null"))
				{
					throw new VallaraException(EngineLocalizedStringsBase.ERR_CANT_FIND_FILEENTRY + " : " + searchName);
				}
				return null;
			}

			FileEntry best = fileEntry;

			if (selectBest)
			{
				if (ctx != null && ctx.Session != null)
				{
					best = (FileEntry)ValdazaSession.GetCurrentVariant(ctx.Session, best);
				}
			}

			return best;
		}

		/// <summary>
		/// Exact lookup by full local path, made case-insensitive by lowercasing.
		/// </summary>
		public FileEntry GetFileEntryFromPath(string filePath)
		{
			VallaraValdazaPerfMonitor.IncrementResLockQueue();
			VallaraValdazaPerfMonitor.IncrementResLockTotalCount();

			lock (_lock)
			{

				VallaraValdazaPerfMonitor.DecrementResLockQueue();

				return (FileEntry)_filePathCache[filePath.ToLower()];
			}
		}

		public Entry AddEntryToCache(FileSystemInfo entry, bool isDir)
		{
			string realFilePath = entry.FullName;
			return AddEntryToCache(realFilePath, isDir);
		}

		/// <summary>
		/// Adds a file or directory seen by the watcher. The path is matched to a registered root
		/// before _lock is taken. A directory is added to that root's tree and to the merged tree,
		/// raising the merged copy's reference count; a file goes through _initFileEntry. Returns
		/// null when the path is under no root or has no file-name part.
		/// </summary>
		public Entry AddEntryToCache(string filePath, bool isDir)
		{
			VallaraValdazaPerfMonitor.IncrementResLockQueue();
			VallaraValdazaPerfMonitor.IncrementResLockTotalCount();

			// Search for the best Path Key
			IsolationBaseDirResult ibdr = _isoleBaseDir(filePath, false);

			lock (_lock)
			{

				VallaraValdazaPerfMonitor.DecrementResLockQueue();

				Entry entry;
				if (ibdr.resKey != null && !String.IsNullOrEmpty(ibdr.FileName))
				{
					DirEntry mainDirEntry = null;
					lock (_lockBaseDir)
					{
						mainDirEntry = (RootDirEntry)_baseDirectory[ibdr.resKey];
					}
					DirEntry globalDirEntry = _rootEntry;
					// Both trees are walked down to the parent folder: mainDirEntry is the root's
					// own tree and globalDirEntry the merged one.
					if (ibdr.parentDir != null)
					{
						mainDirEntry = mainDirEntry.GetDirEntry(ibdr.parentDir);
						globalDirEntry = globalDirEntry.GetDirEntry(ibdr.parentDir);
					}

					if (isDir)
					{
						DirEntry de = null;
						if (mainDirEntry != null)
						{
							de = mainDirEntry.AddSubDir(ibdr.FileName, ibdr.resPath);
						}
						if (globalDirEntry != null)
						{
							DirEntry gde = globalDirEntry.AddSubDir(ibdr.FileName, ibdr.resPath);
							// One reference for each root that holds this folder;
							// RemoveEntryFromCache drops it again.
							gde.IncRefCount();
						}
						entry = de;
					}
					else
					{
						entry = _initFileEntry(ibdr.siteName, ibdr.versionSecKey, ibdr.FileName, filePath,
							mainDirEntry, globalDirEntry, null);
					}
				}
				else
				{
					entry = null;
				}
				return entry;
			}
		}

		/// <summary>
		/// Undoes AddEntryToCache. A directory is removed only when it is empty in its root's tree,
		/// and its merged-tree copy only when that copy is also empty and its reference count
		/// reaches zero. A file leaves both caches and its root tree, and leaves the merged tree
		/// only when no other entry in its chain has the same project path.
		/// </summary>
		public void RemoveEntryFromCache(FileSystemInfo entry, FileEntry fileEntry, bool isDir)
		{
			VallaraValdazaPerfMonitor.IncrementResLockQueue();
			VallaraValdazaPerfMonitor.IncrementResLockTotalCount();

			lock (_lock)
			{
				VallaraValdazaPerfMonitor.DecrementResLockQueue();

				if (isDir)
				{
					string realPath1 = entry.FullName;
					IsolationBaseDirResult ibdr = _isoleBaseDir(realPath1, false);
					if (ibdr.resKey == null || String.IsNullOrEmpty(ibdr.FileName))
					{
						return;
					}
					DirEntry mainDirEntry = null;
					lock (_lockBaseDir)
					{
						if (!_baseDirectory.ContainsKey(ibdr.resKey))
							return;
						mainDirEntry = (RootDirEntry)_baseDirectory[ibdr.resKey];
					}
					DirEntry globalDirEntry = _rootEntry;
					DirEntry parentDirEntry1 = null;
					DirEntry parentDirEntry2 = null;

					// resPathLw is the whole path below the root, so the search lands on the
					// directory itself, and its ParentDir is what removes it.
					if (ibdr.resPathLw != null)
					{
						mainDirEntry = mainDirEntry.SearchDir(ibdr.resPathLw);
						globalDirEntry = globalDirEntry.SearchDir(ibdr.resPathLw);
						if (mainDirEntry != null)
						{
							parentDirEntry1 = mainDirEntry.ParentDir;
						}
						if (globalDirEntry != null)
						{
							parentDirEntry2 = globalDirEntry.ParentDir;
						}
					}

					// Any missing piece ends the call without changes.
					if (mainDirEntry == null && globalDirEntry == null)
					{
						return;
					}
					if (mainDirEntry == null)
					{
						return;
					}
					if (globalDirEntry == null)
					{
						return;
					}
					if (parentDirEntry2 == null || parentDirEntry1 == null)
					{
						return;
					}
					// A directory still holding entries stays, so a delete event for a non-empty
					// folder changes nothing.
					if (mainDirEntry.NbEntry != 0)
					{
						return;
					}
					parentDirEntry1.RemoveEntry(mainDirEntry);
					// Drops this root's reference; the merged folder stays while it has entries or
					// another root still refers to it.
					globalDirEntry.DecRefCount();
					if (globalDirEntry.NbEntry == 0 && globalDirEntry.RefCount == 0)
					{
						parentDirEntry2.RemoveEntry(globalDirEntry);
					}
				}

				if (!isDir)
				{

					// A file that was never cached has nothing to remove.
					if (fileEntry == null)
					{
						return;
					}
					string realPath2 = entry.FullName;
					IsolationBaseDirResult ibdr = _isoleBaseDir(realPath2, false);

					DirEntry mainDirEntry = null;
					if (!String.IsNullOrEmpty(ibdr.resKey))
					{
						lock (_lockBaseDir)
						{
							if (_baseDirectory.ContainsKey(ibdr.resKey))
							{
								mainDirEntry = (RootDirEntry)_baseDirectory[ibdr.resKey];
							}
						}
					}

					DirEntry globalDirEntry = _rootEntry;

					// The cache removals run before the variant check, so the chain walked below
					// no longer holds this entry.
					_filePathCache.Remove(fileEntry.LocalPath.ToLower());

					string key1 = fileEntry.ProjectPath;
					// Recomputes, from the entry's project path, the same l1Key that
					// _initFileEntry used.
					IsolationResult ir = _isoleComponent(key1);
					_fileEntryCache.RemoveObject(ir.l1Key, fileEntry.SiteName, fileEntry);

					// Ends false when another entry in the chain has this project path; in that
					// case the merged tree keeps the file.
					bool hasVariant = true;

					// on regarde si on delete un fichier valdaza pour lequel il reste des variantes, dans de cas, il ne faut
					// pas supprimer ce fichier de globalDirEntry
					for (FileEntry variant = (FileEntry)_fileEntryCache.GetObject(ir.l1Key, fileEntry.SiteName);
							variant != null && hasVariant != false;
							variant = (FileEntry)variant.NextNode)
					{
						if (variant.ProjectPath.Equals(key1))
						{
							hasVariant = false;
						}
					}

					// Walks both trees down to the file's folder by its lowercased relative path.
					if (ibdr.parentDirLw != null)
					{
						if (mainDirEntry != null)
						{
							mainDirEntry = mainDirEntry.SearchDir(ibdr.parentDirLw);
						}
						globalDirEntry = globalDirEntry.SearchDir(ibdr.parentDirLw);
					}

					if (mainDirEntry != null)
					{
						mainDirEntry.RemoveEntry(fileEntry);
					}

					if (hasVariant && globalDirEntry != null)
					{
						globalDirEntry.RemoveEntry(fileEntry);
					}
				}
			}
		}

		/// <summary>
		/// Clears both file caches, the root registry by key and all site versions, disables and
		/// drops the watchers, and replaces the merged tree with an empty one. It also resets the
		/// last-event time and any pending refresh.
		/// </summary>
		public void CleanAll()
		{
			VallaraValdazaPerfMonitor.IncrementResLockQueue();
			VallaraValdazaPerfMonitor.IncrementResLockTotalCount();

			lock (_lock)
			{

				VallaraValdazaPerfMonitor.DecrementResLockQueue();

				_fileEntryCache.Clear();
				_filePathCache.Clear();
				lock (_lockBaseDir)
				{
					_baseDirectory.Clear();
				}
				_rootEntry = null;
				// A plain DirEntry, unlike the RootDirEntry the constructor creates.
				_rootEntry = new DirEntry(Lock);
				_lastNotify = -VallaraInteger.MaxLongValue;
				_refreshFlags = false;
				lock (_fileManagerState.SyncRoot)
				{
					_fileManagerState.Clear();
				}

				lock (_watchers)
				{

					IEnumerator e = _watchers.GetEnumerator();
					FileSystemWatcher fsw;

					while (e.MoveNext())
					{
						fsw = (FileSystemWatcher)e.Current;
						fsw.EnableRaisingEvents = false;
						// calling Dispose seems to raise an error...
					}

					_watchers.Clear();
				}

			}
		}

		private FileEntry _getFileEntriesI(RenderingContext ctx, string searchName, string siteName)
		{

			if (searchName == null)
			{
				return null;
			}

			searchName = searchName.ToLower();

			FileEntry fleSpecial = _handleSpecialCase(ctx, searchName, siteName);
			if (fleSpecial != null)
			{
				return fleSpecial;
			}

			// Search for best component
			string basePath = GetBasePath(searchName);
			string extension = GetExtension(searchName);
			if (extension.Length == 0)
			{
				extension = "@IMG@";
			}
			if (_extensionList[extension] != null)
			{
				extension = (string)_extensionList[extension];
			}

			// Canonize also turns '/' into '\', so "sub/menu.valdaza" looks up "sub\menu#valdaza".
			string key = Canonize(basePath) + "#" + extension;
			lock (_lock)
			{
				return (FileEntry)_fileEntryCache.GetObject(key, siteName);
			}
		}

		/// <summary>
		/// Handles names that are paths rather than component names: drive paths and file: URLs,
		/// paths starting with '/' or '\', http and https URLs, and names starting with ".\", "..\"
		/// or "../". It returns null for anything else, so the component cache is used instead.
		/// Results are remembered in the session under the search name.
		/// </summary>
		private FileEntry _handleSpecialCase(RenderingContext ctx, string searchName, string siteName)
		{

			if (String.IsNullOrEmpty(searchName))
			{
				return null;
			}
			string str = searchName;
			FileEntry fileEntry = null;

			bool isOfSite = false;
			int indexImplicitSeparator = -1;

			bool hasHttpProtocol = false;
			bool isWindowsLocalPath = false;
			bool isUpDir = false;

			// the variant was already handled from the session cachge
			if (ctx != null && ctx.Session != null)
			{
				fileEntry = ctx.Session.GetFileEntry(searchName);
				if (fileEntry != null)
					return fileEntry;
			}

			// A colon at position 1 followed by a separator marks a drive path such as
			// "c:\web\a.png".
			if (str.Length > 2 && str[1] == ':')
			{
				if (str[2] == BSc)
				{
					isWindowsLocalPath = true;
				}
				else if (str[2] == FSc)
				{
					isWindowsLocalPath = true;
				}
			}
			else if (str.Length > 1 && str[0] == '.')
			{
				if (str[1] == BSc)
				{
					isUpDir = true;
				}
				else if (str.Length > 2 && str[1] == '.' && (str[2] == BSc || str[2] == FSc))
				{
					isUpDir = true;
				}
			}
			else if (str[0] == FSc)
			{
				isOfSite = true;
			}
			else if (str[0] == BSc)
			{
				isOfSite = true;
			}
			else if (str.Length > 4 && str.StartsWith("http", StringComparison.Ordinal))
			{
				if (str[4] == ':')
				{
					isOfSite = true;
					hasHttpProtocol = true;
					indexImplicitSeparator = 6;
				}
				else if (str[4] == 's' && str[5] == ':')
				{
					isOfSite = true;
					hasHttpProtocol = true;
					indexImplicitSeparator = 6;
				}
			}
			else if (str.StartsWith("file:", StringComparison.Ordinal))
			{
				isWindowsLocalPath = true;
				indexImplicitSeparator = 5;
			}

			if (!isUpDir && !isWindowsLocalPath && !isOfSite)
			{
				return null;
			}

			if (indexImplicitSeparator != -1)
			{
				str = VallaraString.SubString(str, indexImplicitSeparator);
				int i = 0;
				for (; i < str.Length && i < 5 && str[i] == FSc; i++)
				{
				}
				str = VallaraString.SubString(str, i);
			}

			// For web URLs the host is cut off at its first '/', leaving "/a.png"; a bare host
			// leaves an empty path.
			if (isOfSite && hasHttpProtocol != false)
			{
				int i = str.IndexOf(FSc);
				if (i >= 0)
				{
					str = VallaraString.SubString(str, i);
				}
				else
				{
					str = "";
				}

			}
			else if (isWindowsLocalPath)
			{
				// Drive paths try the full-path cache first; a hit is returned and remembered in
				// the session.
				str = str.Replace(FSc, BSc);
				fileEntry = GetFileEntryFromPath(str);
				if (fileEntry != null)
				{
					if (ctx != null && ctx.Session != null)
					{
						ctx.Session.SetFileEntry(searchName, fileEntry);
					}
					return fileEntry;
				}
			}

			// Up-directory names skip root matching and always fall through to the placeholder
			// entry.
			if (!isUpDir)
			{
				// Site paths are matched against root URLs, and drive paths against root local
				// folders.
				IsolationBaseDirResult bdr = _isoleBaseDir(str, isOfSite);
				RootDirEntry rde = null;
				if (bdr.resKey != null)
				{
					lock (_lockBaseDir)
					{
						rde = (RootDirEntry)_baseDirectory[bdr.resKey];
					}
				}

				if (bdr.resKey != null)
				{
					// A new entry built from the path below the root, not the cached one; it is
					// created whenever a root matches, even if no such file was scanned.
					fileEntry = new FileEntry(_normalize(bdr.resPath), rde);

					if (ctx != null && ctx.Session != null)
					{
						ctx.Session.SetFileEntry(searchName, fileEntry);
					}
					return fileEntry;
				}
			}

			// Fake file entry because the file is not removed (but not
			// existing also).

			fileEntry = new FileEntry(searchName, null);

			// The placeholder is remembered as well, so repeated lookups of this name in the same
			// session skip the parsing.
			if (ctx != null && ctx.Session != null)
			{
				ctx.Session.SetFileEntry(searchName, fileEntry);
			}
			return fileEntry;
		}

		/// <summary>
		/// Drops one leading '/' and replaces each "//" pair once: "/a//b" gives "a/b".
		/// </summary>
		private static string _normalize(string path)
		{
			if (path.StartsWith("/"))
			{
				return path.Substring(1).Replace("//", "/");
			}
			return path.Replace("//", "/");
		}

		/// <summary>
		/// Renames share the general handler, which reads the old path from the event arguments.
		/// </summary>
		public void OnRename(Object sender, RenamedEventArgs e)
		{
			OnFileSystemChange(sender, e);
		}

		// File name change
		public void OnFileSystemChange(Object sender, FileSystemEventArgs e)
		{
			// The whole handler is wrapped, so an exception is logged instead of escaping the
			// event callback.
			try
			{

				// Stamped before filtering, so even ignored events push back the next deferred
				// refresh.
				_lastNotify = DateTime.Now.Ticks;
				string chgFilePath = e.FullPath;

				string oldchgFilePath = null;
				FileSystemInfo fsi = null;
				FileSystemInfo foi = null;
				bool isDir1 = true;
				bool isDir2 = true;

				WatcherChangeTypes ct = e.ChangeType;

				// FIlter file system change event occur to often,
				// filter file system change just after VALDAZA  created them.
				if (FilterFileSystem(chgFilePath))
				{
					return;
				}

				// Directory.Exists picks the FileSystemInfo type, and for creates and changes the
				// path is replaced by FullName. Deleted and renamed paths keep the event's text.
				try
				{
					isDir1 = Directory.Exists(chgFilePath);
					fsi = isDir1 ? new DirectoryInfo(chgFilePath)
                        : new FileInfo(chgFilePath);

					switch (ct)
					{
						case WatcherChangeTypes.Deleted:
						case WatcherChangeTypes.Renamed:
							break;
						default:
							chgFilePath = fsi.FullName;
							break;
					}
				}
				catch (Exception ex)
				{
					VallaraLog.Exception(ex);
					// il y a des cas ou la valdaza_sync n'arrivale pas à faut la copie des fichiers
					// copie avec des chemins en minuscules, puis avec des chemins en majuscule
					// le Directory.Exists() renvoi false a cet instant là .
				}

				VallaraValdazaPerfMonitor.IncrementResLockQueue();
				VallaraValdazaPerfMonitor.IncrementResLockTotalCount();

				lock (_lock)
				{

					VallaraValdazaPerfMonitor.DecrementResLockQueue();

					VallaraValdazaPerfMonitor.IncrementOnFileSystemChange();

					// Lookup by lowercased path; null means the path is not a cached file.
					FileEntry fileEntry1 = (FileEntry)_filePathCache[chgFilePath.ToLower()];
					FileEntry fileEntry2 = null;
					if (chgFilePath.Contains(DIR_DYNIMAGES_LW))
					{
						if (fileEntry1 != null)
						{
							fileEntry1.Invalidate();
						}
						return;
					}
					// For renames the old path's entry is looked up too, so RemoveEntryFromCache
					// can drop it before the new path is added.
					if (e is RenamedEventArgs)
					{
						try
						{
							oldchgFilePath = ((RenamedEventArgs)e).OldFullPath;
							isDir2 = Directory.Exists(oldchgFilePath);
							foi = isDir2 ? new DirectoryInfo(oldchgFilePath)
                                : new FileInfo(oldchgFilePath);
							oldchgFilePath = foi.FullName;
							fileEntry2 = (FileEntry)_filePathCache[oldchgFilePath.ToLower()];
							// A renamed path with no cached file is handled as a directory
							// removal, as for deletes.
							if (fileEntry2 == null)
							{
								isDir2 = true;
							}
						}
						catch (Exception ex)
						{
							VallaraLog.Exception(ex);

							// il y a des cas ou la valdaza_sync n'arrivale pas à faut la copie des fichiers
							// copie avec des chemins en minuscules, puis avec des chemins en majuscule
							// le Directory.Exists() renvoi false a cet instant là .
						}
					}

					// With a read-only master, events on entries of the "_global" site, or with no
					// site, are dropped after the lookups and before any cache change.
					bool isMasterReadOnly = ValdazaServer.IsMasterReadOnlyS;

					if (fileEntry1 != null)
					{
						string siteName = fileEntry1.SiteName;
						if (isMasterReadOnly)
						{
							if (siteName == null || siteName.Equals(MASTER_DIR))
							{
								return;
							}
						}
					}


					// A create adds the path only if it is not cached yet; a delete of an uncached
					// path is treated as a directory; a rename removes the old path and then adds
					// the new one. Changed events leave the caches alone.
					if (ct == WatcherChangeTypes.Created)
					{
						if (fileEntry1 == null)
						{
							Entry ne = AddEntryToCache(fsi, isDir1);
							if (ne is FileEntry)
							{
								fileEntry1 = (FileEntry)ne;
							}
						}
					}
					else if (ct == WatcherChangeTypes.Deleted)
					{
						if (fileEntry1 == null)
						{
							isDir1 = true;
						}
						RemoveEntryFromCache(fsi, fileEntry1, isDir1);
					}
					else if (ct == WatcherChangeTypes.Renamed)
					{
						RemoveEntryFromCache(foi, fileEntry2, isDir2);
						Entry rne = AddEntryToCache(fsi, isDir1);
						if (rne is FileEntry)
						{
							fileEntry1 = (FileEntry)rne;
						}
					}

					// The callbacks follow the cache updates; on a rename the receiver gets the
					// old entry removed and the new one added.
					if (ct == WatcherChangeTypes.Created)
					{
						if (_fileManagerCb != null)
						{
							_fileManagerCb.AddFile(fileEntry1);
						}
					}
					else if (ct == WatcherChangeTypes.Changed)
					{
						if (_fileManagerCb != null)
						{
							_fileManagerCb.ModFile(fileEntry1);
						}
					}
					else if (ct == WatcherChangeTypes.Deleted)
					{
						if (_fileManagerCb != null)
						{
							_fileManagerCb.RemoveFile(fileEntry1);
						}
					}
					else if (ct == WatcherChangeTypes.Renamed)
					{
						if (_fileManagerCb != null)
						{
							_fileManagerCb.RemoveFile(fileEntry2);
							_fileManagerCb.AddFile(fileEntry1);
						}
					}
					// Marks the entry for reload unless it was just saved; html files undo this
					// below.
					if (fileEntry1 != null && !fileEntry1.IsFreshSave)
					{
						fileEntry1.NeedsReload = true;
					}

					string key1 = chgFilePath.ToLower();

					// Versions are bumped for the site of the new entry, else the old one, else
					// "_global".
					string siteName1 = "_global";
					if (fileEntry1 != null)
					{
						siteName1 = fileEntry1.SiteName;
					}
					else if (fileEntry2 != null)
					{
						siteName1 = fileEntry2.SiteName;
					}

					// Any path containing ".valdaza" counts as a script change. It bumps the script
					// version and marks the next tree refresh as script-changing.
					if (key1.Contains(".valdaza"))
					{
						_hasScriptChanged = true;
						IncScriptVersion(siteName1);
					}

					// Data changes are detected by substring anywhere in the lowercased path:
					// "c:\web\images\logo.png" contains ".png" and bumps the data-source version.
					bool isDataThing = false;

					// Patch : a modified AppGalleryConfig does not refresh the data because we
					// can not know if the modified file was a "valdaza"

					if (key1.Contains(".bmp"))
					{
						isDataThing = true;
					}
					if (key1.Contains(".gif"))
					{
						isDataThing = true;
					}
					if (key1.Contains(".jpg"))
					{
						isDataThing = true;
					}
					if (key1.Contains(".png"))
					{
						isDataThing = true;
					}
					if (key1.Contains(".txt"))
					{
						isDataThing = true;
					}
					// ".htm" also matches ".html". A path holding ".htm#" or ".html#" does not
					// count as data, but NeedsReload and MustBeLoad are cleared for any html
					// entry.
					if (chgFilePath.Contains(".htm"))
					{ // .html & .htm00n
						if (!chgFilePath.Contains(".htm#") && !chgFilePath.Contains(".html#"))
						{// no variant
							isDataThing = true; // Full html. Mon, 04 Jun 2007, the html is not a "Script" File.
						}
						// The file is just an html => pure content which has to be reloaded
						// every time, so we flag the file, in order to always reload the file
						// BUT not if the file does not exist
						if (fileEntry1 != null)
						{
							fileEntry1.NeedsReload = false;
							fileEntry1.MustBeLoad = false;
						}
					}

					if (isDataThing)
					{
						IncDataSourceVersion(siteName1);
					}

					// Leaves the actual tree refresh to Run, which waits until the events go
					// quiet.
					_refreshFlags = true;
				}
			}
			catch (Exception exc)
			{
				VallaraLog.Exception(exc);
			}
		}

		/// <summary>
		/// Installs a recursive watcher on localPath. It skips a missing path and, when
		/// ignoreSubSearch is false, a path whose text contains the local path of an already
		/// registered root. Links always get their own watcher.
		/// </summary>
		private void _addFileNotification(string localPath, bool ignoreSubSearch)
		{
			if (!File.Exists(localPath) && !Directory.Exists(localPath))
			{
				return;
			}
			
			if (VallaraFile.IsLink(localPath))
			{
				ignoreSubSearch = true;
			}

			if (!ignoreSubSearch)
			{
				lock (_lockBaseDir)
				{
					IEnumerator e = _baseDirectory.Values.GetEnumerator();
					while (e.MoveNext())
					{
						RootDirEntry rde = (RootDirEntry)e.Current;
						String rde_localPath = rde.LocalPath;

						// A plain substring test, not a prefix test.
						if (localPath.Contains(rde_localPath))
						{
							return;
						}
					}
				}
			}

			// FileSystemWatcher is not disposable ...
			FileSystemWatcher waw = new FileSystemWatcher();
			// 524288 bytes is a 512 KB buffer; an overflow only reaches OnError, which logs it.
			waw.InternalBufferSize = 524288;
			waw.Error += new System.IO.ErrorEventHandler(OnError);
			waw.Path = localPath;
			// Only file name, directory name and last-write changes raise events; attribute or
			// size changes alone raise nothing.
			waw.NotifyFilter =
				NotifyFilters.FileName |
				NotifyFilters.DirectoryName |
				NotifyFilters.LastWrite;
			waw.Changed += new FileSystemEventHandler(OnFileSystemChange);
			waw.Created += new FileSystemEventHandler(OnFileSystemChange);
			waw.Deleted += new FileSystemEventHandler(OnFileSystemChange);
			waw.Renamed += new RenamedEventHandler(OnRename);
			waw.IncludeSubdirectories = true;
			waw.EnableRaisingEvents = true;
			lock (_watchers)
			{
				_watchers.Add(waw);
			}
		}


		public void OnError(System.Object sender, ErrorEventArgs e)
		{
			VallaraLog.Debug("WatchError buffer overflow in filesystemWatcher");
		}



		/// <summary>
		/// Recursively scans currentPath, mirroring each folder into two parallel trees:
		/// realRootDir, the root's own tree, and projectRootDir, the merged tree whose folders are
		/// reference-counted. Files go through _initFileEntry. A name rejected by FilterFileSystem
		/// is skipped together with its whole subtree.
		/// </summary>
		private void _addPath(string siteName, string versionSecKey, string currentPath, DirEntry projectRootDir, DirEntry realRootDir, ValdazaDirectoryMapping map)
		{
			if (_monitor != null)
			{
				_monitor.RegisterDirectory("root" + BSc + projectRootDir.ProjectPath);
			}
			DirectoryInfo di = new DirectoryInfo(currentPath);
			// A missing folder is logged and skipped, and earlier registrations stay in place.
			if (!di.Exists)
			{
				VallaraLog.Error("the path " + currentPath + "does not exist", "the path " + currentPath + " does not exist");
				ValdazaServer.DisplayValdazaStateLn("the path " + currentPath + " does not exist");
				return;
			}

			DirectoryInfo[] dirs = di.GetDirectories();

			foreach (DirectoryInfo dir in dirs)
			{
				string dirName = ValdazaElement.MakeString(dir.Name);
				// dirPath is the folder's path inside the root's tree, and projPath its path
				// inside the merged tree.
				string dirPath = AppendPath(realRootDir.ProjectPath, dirName, BSc);
				string projPath = AppendPath(projectRootDir.ProjectPath, dirName, BSc);
				if (!FilterFileSystem(dirName))
				{
					DirEntry newDosRdir = realRootDir.AddSubDir(dirName, dirPath);
					DirEntry newGosRdir = projectRootDir.AddSubDir(dirName, projPath);
					if (newGosRdir != null) {
						newGosRdir.IncRefCount();
					}
					_addPath(siteName, versionSecKey, AppendPath(currentPath, dirName, BSc), newGosRdir, newDosRdir, map);
				}
			}

			FileInfo[] files = di.GetFiles();

			foreach (FileInfo file in files)
			{
				string fileName = ValdazaElement.MakeString(file.Name);
				string currentFilePath = currentPath + System.IO.Path.DirectorySeparatorChar + fileName;
				if (!FilterFileSystem(fileName))
				{
					_initFileEntry(siteName, versionSecKey, fileName, currentFilePath, realRootDir, projectRootDir, map);
				}
			}
		}

		
		/// <summary>
		/// Creates one FileEntry and adds it to the component cache, the root tree, the merged tree
		/// and the full-path cache. Theme name and color come from the project path, and the
		/// mapping mode marks embedded-resource or handler-mapped entries.
		/// </summary>
		private FileEntry _initFileEntry(string siteName, string versionSecKey, string fileName, string fullPath, DirEntry realRootDir, DirEntry projectRootDir, ValdazaDirectoryMapping map)
		{
			string fileProjPath = AppendPath(projectRootDir.ProjectPath, fileName, BSc);

			// For the project path "Themes\blue\menu.valdaza" this gives l1Key "menu#valdaza",
			// theme "blue" and color "default".
			IsolationResult ir = _isoleComponent(fileProjPath);

			FileEntry entry = new FileEntry(fileName, realRootDir);
			if (map != null) {
				if (map.MappingMode == ValdazaMappingMode.EmbeddedResource) {
					entry.IsEmbeddedResource = true;
				}
				else if (map.MappingMode == ValdazaMappingMode.MapToHandler) {
					entry.IsNeedMapping = true;
				}
			}
			

			entry.SiteName = siteName;
			entry.ThemeName = ir.themeName;
			entry.ThemeColor = ir.themeColor;
			entry.VersionSecondaryKey = versionSecKey;

			// Any ".bmp" in the full path, including a folder name, sets the device to "wml".
			if (fullPath.Contains(".bmp"))
			{
				entry.Device = "wml";
			}

			VallaraValdazaPerfMonitor.IncrementResLockQueue();
			VallaraValdazaPerfMonitor.IncrementResLockTotalCount();

			lock (_lock)
			{

				VallaraValdazaPerfMonitor.DecrementResLockQueue();

				// Adds the entry to the site's chain under l1Key; several files with one key
				// become variants of each other.
				_fileEntryCache.AddObject(ir.l1Key, siteName, entry);
			}

			if (realRootDir != null)
			{
				realRootDir.AddFileEntry(fileName, entry);
			}
			entry.ParentEntry = realRootDir;


			projectRootDir.AddFileEntry(fileName, entry);


			// Same lowercased key that GetFileEntryFromPath and OnFileSystemChange look up.
			string keyLw = ValdazaElement.MakeString(fullPath.ToLower());
			_filePathCache[keyLw] = entry;
			return entry;
		}

		/// <summary>
		/// Joins with sep, adding it only when path1 is non-empty: ("", "Scripts") gives "Scripts",
		/// and ("Themes", "Scripts") with "\" gives "Themes\Scripts". No separators are trimmed.
		/// </summary>
		public static string AppendPath(string path1, string path2, string sep)
		{
			string res = path1;
			if (res.Length > 0)
			{
				res += sep;
			}
			res += path2;
			return res;
		}

		/// <summary>
		/// Char overload with the same behavior.
		/// </summary>
		public static string AppendPath(string path1, string path2, char sep)
		{
			string res = path1;
			if (res.Length > 0)
			{
				res += sep;
			}
			res += path2;
			return res;
		}

		/// <summary>
		/// Short dump without the directory tree.
		/// </summary>
		public string ToDebugString()
		{
			LogHelper sb = new LogHelper(4);
			ToString(true, false, sb);
			return sb.ToString();
		}
		/// <summary>
		/// While holding _lock, writes the merged tree when displayDir is set, then the
		/// component-cache entries whose names contain .valdaza, then every full-path cache entry.
		/// </summary>
		public void ToString(bool shortMode, bool displayDir, LogHelper log)
		{
			VallaraValdazaPerfMonitor.IncrementResLockQueue();
			VallaraValdazaPerfMonitor.IncrementResLockTotalCount();

			lock (_lock)
			{

				VallaraValdazaPerfMonitor.DecrementResLockQueue();

				log.AppendLn("===============================================");
				log.AppendLn("RootEntry");
				log.AppendLn("===============================================");
				log.NewLine();
				log.NewLine();

				if (displayDir)
				{
					log.IncIndent();
					_rootEntry.ToString(shortMode, log);
					log.DecIndent();
				}

				log.AppendLn("===============================================");
				log.AppendLn("FileManager Cache");
				log.AppendLn("===============================================");
				log.NewLine();
				log.NewLine();

				IEnumerator e = _fileEntryCache.EntryEnumerator;
				FileEntry fileEntry;
				while (e.MoveNext())
				{
					fileEntry = (FileEntry)e.Current;

					if (!shortMode)
					{
						log.AppendLn(fileEntry.FileName + ":\n");
					}
					if (fileEntry.FileName.Contains(".valdaza"))
					{
						log.IncIndent();
						if (!shortMode)
						{
							log.AppendLn("key : " + fileEntry.FileName + "#" + fileEntry.Ext + "#" + fileEntry.SiteName);
							log.AppendLn("variant :" + fileEntry.VariantKey + ":");
							log.IncIndent();
							fileEntry.ToString(shortMode, log);
							log.DecIndent();
							log.NewLine();
							log.NewLine();
						}
						else
						{
							log.Append("key :");
							log.Append(50, fileEntry.FileName + "#" + fileEntry.Ext + "#" + fileEntry.SiteName);
							log.Append("variant :");
							log.Append(50, fileEntry.VariantKey);
							log.Append(" : ");
							fileEntry.ToString(shortMode, log);
						}
						log.DecIndent();
					}
				}


				log.NewLine();
				log.NewLine();
				log.AppendLn("===============================================");
				log.AppendLn("FilePath Cache");
				log.AppendLn("===============================================");
				log.NewLine();
				log.NewLine();


				e = _filePathCache.Keys.GetEnumerator();
				while (e.MoveNext())
				{
					string key = (string)e.Current;
					FileEntry file = (FileEntry)_filePathCache[key];
					log.Append("path :");
					log.Append(100, key);
					log.Append(" : ");
					file.ToString(shortMode, log);
				}
			}
		}

		private RootDirEntry _findBestBaseDirectory(string filePath, bool isUrl)
		{

			lock (_lockBaseDir)
			{
				if (VallaraCore.IsDesignMode)
				{
					// The root's path is lowercased for the test, because the caller passes a
					// lowercased path.
					if (filePath.StartsWith(_workDir.LocalPath.ToLower()))
					{
						return _workDir;
					}
					else if (filePath.StartsWith(_uploadDir.LocalPath.ToLower()))
					{
						return _uploadDir;
					}
					else {
						return (RootDirEntry)_baseDirectory["main"];
					}
				}

				if (_map != null)
				{
					string best = "";
					RootDirEntry besr = null;
					foreach (RootDirEntry rde in _baseDirectory.Values)
					{
						string bdir = rde.LocalPath;
						if (isUrl)
						{
							bdir = rde.CanonicalUrlPath;
						}
						// Keeps the longest prefix; an empty root path matches anything but loses
						// to any longer match.
						if (filePath.StartsWith(bdir, StringComparison.OrdinalIgnoreCase) && bdir.Length > best.Length)
						{
							best = bdir;
							besr = rde;
						}
					}
					if (besr == null)
					{
						besr = (RootDirEntry)_baseDirectory["main"];
					}
					return besr;
				}
				else {
					return (RootDirEntry)_baseDirectory["main"];
				}
			}
		}

		/// <summary>
		/// Splits a path into root, parent folder and file name. It first checks that the path
		/// starts with the root from _findBestBaseDirectory. It then walks each separator from the
		/// end of that root's path and looks each prefix up in _baseDirectoryByPath, so nested
		/// registered roots can match too. Returns an empty result, with resKey null, when nothing
		/// matches.
		/// </summary>
		private IsolationBaseDirResult _isoleBaseDir(string entryPath, bool isUrl)
		{

			IsolationBaseDirResult result = new IsolationBaseDirResult();

			if (String.IsNullOrEmpty(entryPath))
			{
				return result;
			}

			string filePath = entryPath.ToLower();

			RootDirEntry baseDir = null;
			lock (_lockBaseDir)
			{
				baseDir = _findBestBaseDirectory(filePath, isUrl);
			}


			char sep = BSc;
			if (isUrl)
			{
				sep = FSc;
				if (!filePath.StartsWith(baseDir.CanonicalUrlPath.ToLower()))
				{
					return result;
				}
			}
			else if (!filePath.StartsWith(baseDir.LocalPath.ToLower()))
			{
				return result;
			}

			// Search for the best directory Key
			int ind = -1;
			// Starting two before the root's end puts the first IndexOf on the separator right
			// after the root: for "c:\web", length 6, ind is 4, the search from 5 finds '\' at 6,
			// and the probe key is "c:\web".
			if (isUrl)
			{
				ind = baseDir.CanonicalUrlPath.Length - 2; // -2 if first.BSc=='/'
			}
			else
			{
				ind = baseDir.LocalPath.Length - 2; // -2 if first.BSc=='/'
			}

			// -1 : bug fix to check root dir
			// indeed if there is only the root path, doesn't work, because -2 removes all the string
			// the _baseDirectoryByPath does not contain the full path, that's why we need to check it
			if (ind < -1)
			{
				ind = -1;
			}
			while (ind + 1 < filePath.Length && (ind = filePath.IndexOf(sep, ind + 1)) != -1)
			{
				int subind = ind;
				if (subind == 0)
				{
					subind = 1; // same than -2 if BSc
				}
				string key = filePath.Substring(0, subind);
				RootDirEntry bd = null;
				lock (_lockBaseDir)
				{
					bd = (RootDirEntry)_baseDirectoryByPath[key];
				}

				if (bd != null)
				{
					string fp = null;
					if (isUrl)
					{
						fp = bd.CanonicalUrlPath;
					}
					else
					{
						fp = bd.LocalPath;
					}

					string resKey = null;
					string parentDir = null, parentDirLw = null;
					string FileName = null; string FileNameLw = null;
					String siteName = null;
					String versionSecKey = null;
					// For "C:\Web\Scripts\menu.valdaza" under root "c:\web", the leading '\' is
					// cut to give resPath "Scripts\menu.valdaza", parentDir "Scripts" and FileName
					// "menu.valdaza". The letter case is kept from entryPath.
					string resPath = VallaraString.SubString(entryPath, fp.Length);
					string resPathLw = VallaraString.SubString(filePath, fp.Length);
					if (resPathLw.Length >= 1 && resPathLw[0] == BSc)
					{
						resPath = VallaraString.SubString(resPath, 1);
						resPathLw = VallaraString.SubString(resPathLw, 1);
					}
					int lastIndex = -1;
					if (isUrl)
					{
						lastIndex = resPathLw.LastIndexOf(FSc);
					}
					else
					{
						lastIndex = resPathLw.LastIndexOf(BSc);
					}
					if (lastIndex >= 0)
					{
						parentDir = VallaraString.SubString(resPath, 0, lastIndex).Replace(FSc, BSc);
						FileName = VallaraString.SubString(resPath, lastIndex + 1);
						parentDirLw = parentDir.ToLower();
						FileNameLw = VallaraString.SubString(resPathLw, lastIndex + 1);
					}
					else
					{
						FileName = resPath;
						FileNameLw = resPathLw;
					}

					// Register key "site#ver" splits into site "site" and version key "ver";
					// "main" has no '#' and is its own site name.
					string registerKey = bd.RegisterKey;
					int ind2 = registerKey.IndexOf("#", StringComparison.Ordinal);
					if (ind2 >= 0)
					{
						siteName = VallaraString.SubString(registerKey, 0, ind2);
						versionSecKey = VallaraString.SubString(registerKey, ind2 + 1);
					}
					else
					{
						siteName = registerKey;
					}
					DirEntry parentEntry = bd;
					if (parentDir != null)
					{
						parentEntry = bd.GetDirEntry(parentDir, false);
					}

					// Among several matches the first is kept. For local paths a later match with
					// a longer root path replaces it, so the innermost root owns the file. For
					// URLs a later match replaces it only if the later one has the parent folder
					// and the first did not.
					bool replace = false;
					if (result.resFilePath == null)
					{
						replace = true;
					}
					else if (fp.Length > result.resFilePath.Length && !isUrl)
					{
						replace = true;
					}
					else if (isUrl && result.parentEntry == null && parentEntry != null)
					{
						// priority for the one with the file
						replace = true;
					}
					if (replace)
					{
						result.resFilePath = fp;
						result.resKey = registerKey;
						result.resPath = resPath;
						result.resPathLw = resPathLw;
						result.FileName = FileName;
						result.FileNameLw = FileNameLw;
						result.parentDir = parentDir;
						result.parentDirLw = parentDirLw;
						result.siteName = siteName;
						result.versionSecKey = versionSecKey;
						result.parentEntry = parentEntry;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Reduces a project path to its component key. It strips the first matching search folder,
		/// reads theme and color from Themes paths, and joins the base name with the mapped
		/// extension. Every string field is passed through ValdazaElement.MakeString before
		/// returning.
		/// </summary>
		private IsolationResult _isoleComponent(string relPathParam)
		{
			IsolationResult result = new IsolationResult();

			result.relPathLw = relPathParam.ToLower();
			result.relPath = relPathParam;

			// Search for the best root
			string best = null;
			int i = 0;
			// Array order decides, with a plain StartsWith on the lowercased path:
			// "themes\scripts" is tested before "themes", so "Themes\Scripts\x.valdaza" loses the
			// longer prefix.
			while (best == null && i < _search_dir.Length)
			{
				if (result.relPathLw.StartsWith(_search_dir[i]))
				{
					best = _search_dir[i];
				}
				else
				{
					i++;
				}
			}
			if (best != null)
			{
				best = best.ToLower();
				// Best.Length + 1 also skips the separator after the matched folder, so
				// "scripts\menu.valdaza" becomes "menu.valdaza".
				result.relPath = VallaraString.SubString(result.relPath, best.Length + 1);
				result.relPathLw = VallaraString.SubString(result.relPathLw, best.Length + 1);
			}

			// Search for theme name if any
			if (best != null && best.Contains(DIR_THEMES_LW))
			{ // Get the default theme.

				// Up to two leading folders become the theme name and color, each defaulting to
				// "default". "blue\red\menu.valdaza" gives "blue", "red" and "menu.valdaza", while
				// "menu.valdaza" keeps both defaults.
				string core = result.relPath;
				int sep_ind = -1;
				result.themeName = "default";
				result.themeColor = "default";
				sep_ind = core.IndexOf(BSc);
				if (sep_ind >= 0)
				{
					result.themeName = VallaraString.SubString(core, 0, sep_ind);
					core = VallaraString.SubString(core, sep_ind + 1);
				}
				sep_ind = core.IndexOf(BSc);
				if (sep_ind >= 0)
				{
					result.themeColor = VallaraString.SubString(core, 0, sep_ind);
					core = VallaraString.SubString(core, sep_ind + 1);
				}
				result.relPath = core;
				result.relPathLw = result.relPath.ToLower();
			}


			// Compute file extension
			result.extension = GetExtension(result.relPath).ToLower();
			// Base path and extension are split at the last '.', so "menu.valdaza" gives "menu"
			// and "valdaza".
			result.basePath = GetBasePath(result.relPath).ToLower();
			if (_extensionList[result.extension] != null)
			{
				result.extension = (string)_extensionList[result.extension];
			}
			// The cache key is the lowercased base path plus the mapped extension.
			// "Scripts\menu.valdaza" gives "menu#valdaza", and "Images\logo.png" gives "logo#@IMG@". All
			// image formats share one key, so they compete as variants of the same name.
			result.l1Key = Canonize(result.basePath).ToLower() + "#" + result.extension;

			result.basePath = ValdazaElement.MakeString(result.basePath);
			result.extension = ValdazaElement.MakeString(result.extension);
			result.l1Key = ValdazaElement.MakeString(result.l1Key);
			result.language = ValdazaElement.MakeString(result.language);

			result.relPath = ValdazaElement.MakeString(result.relPath);
			result.relPathLw = ValdazaElement.MakeString(result.relPathLw);
			result.themeColor = ValdazaElement.MakeString(result.themeColor);
			result.themeName = ValdazaElement.MakeString(result.themeName);

			return result;
		}

		/// <summary>
		/// Returns true for names or paths to skip: those containing the dynamic image or css
		/// folder names, the text ".bak", ".asp", ".aspx" or ".shtml", or a version-control folder
		/// name, and those starting with ".#". These are lowercase substring tests, so
		/// "notes.bak.txt" and "cvsnotes" are skipped too.
		/// </summary>
		public static bool FilterFileSystem(string path)
		{
			string p = path.ToLower();
			if (p.Contains(DIR_DYNIMAGES_LW))
			{
				return true;
			}
			if (p.Contains(DIR_DYNCSS_LW))
			{
				return true;
			}
			if (p.Contains(EXT_BAK))
			{
				return true;
			}
			if (p.Contains(EXT_ASP))
			{
				return true;
			}
			if (p.Contains(EXT_ASPX))
			{
				return true;
			}
			if (p.Contains(EXT_SHTML))
			{
				return true;
			}
			if (p.Contains(DIR_CVS_LW))
			{
				return true;
			}
			if (p.Contains(DIR_SVN1))
			{
				return true;
			}
			if (p.Contains(DIR_SVN2))
			{
				return true;
			}
			if (p.StartsWith(".#", StringComparison.Ordinal))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Registers rootDir under siteName or siteName#versionSecKey. It installs the watcher
		/// first, then stores the root by key and by its lowercased local path and URL. In design
		/// mode, keys containing "#work" or "#upload" also set _workDir or _uploadDir.
		/// </summary>
		private void _registerDirectory(string siteName, string versionSecKey, RootDirEntry rootDir, bool ignoreSubSearch)
		{
			string pathKey = siteName;
			if (versionSecKey != null) {
				pathKey = pathKey + "#" + versionSecKey;
			}

			_addFileNotification(rootDir.LocalPath, ignoreSubSearch);

			lock (_lockBaseDir)
			{
				rootDir.RegisterKey = pathKey;
				_baseDirectory[pathKey] = rootDir;
				_baseDirectoryByPath[rootDir.LocalPath.ToLower()] = rootDir;
				_baseDirectoryByPath[rootDir.CanonicalUrlPath.ToLower()] = rootDir;
				if (VallaraCore.IsDesignMode && pathKey.Contains("#work")) {
					_workDir = rootDir;
				}
				else if (VallaraCore.IsDesignMode && pathKey.Contains("#upload")) {
					_uploadDir = rootDir;
				}
			}
		}

		/// <summary>
		/// Walks the chain of entries that share current's component key, starting at its head. The
		/// first entry that must be loaded and whose variant weight is not above current's passes
		/// its load flag to current. If current has no chain resource yet, it also takes that
		/// entry's chain flag and a clone of its resource. With no such entry, current is
		/// unchanged.
		/// </summary>
		public void UpdateMustBeLoadFlag(RenderingContext ctx, FileEntry current)
		{
			IsolationResult ir = _isoleComponent(current.ProjectPath);
			FileEntry best = _getFileEntriesI(ctx, ir.relPath, current.SiteName);

			VallaraCustomizableManager cm = VallaraCustomizableManager.Instance;
			int curValue = cm.GetVariantWeight(current);
			while (best != null)
			{
				if (best.MustBeLoad)
				{
					int fileValue = cm.GetVariantWeight(best);
					if (fileValue <= curValue)
					{
						current.MustBeLoad = true;
						if (current.ChainResource == null)
						{
							current.IsChainResource = best.IsChainResource;
							ValdazaResource res = best.ChainResource;
							if (res != null)
							{
								current.ChainResource = (ValdazaResource)res.Clone();
							}
							else
							{
								current.ChainResource = null;
							}
						}
						return;
					}
				}
				best = (FileEntry)best.NextNode;
			}
		}


		public VallaraLock Lock { get { return _lock; } }

		public EntryEnumerator GetEntryEnumerator(string siteName)
		{
			return _fileEntryCache.GetEntryEnumerator(siteName);
		}

		public EntryEnumerator EntryEnumerator
		{
			get { return _fileEntryCache.EntryEnumerator; }
		}

		/// <summary>
		/// Root by register key, e.g. "main" or "_global".
		/// </summary>
		public DirEntry GetRegisterPath(string key)
		{
			lock (_lockBaseDir)
			{
				return (RootDirEntry)_baseDirectory[key];
			}
		}
		public string GetRegisterUrlPath(string key)
		{
			lock (_lockBaseDir)
			{
				RootDirEntry rde = (RootDirEntry)_baseDirectory[key];
				if (rde == null)
				{
					return null;
				}
				return rde.CanonicalUrlPath;
			}
		}

		public string GetRegisterLocalPath(string key)
		{
			lock (_lockBaseDir)
			{
				RootDirEntry rde = (RootDirEntry)_baseDirectory[key];
				if (rde == null)
				{
					return null;
				}
				return rde.LocalPath;
			}
		}

		public DirEntry RootDir { get { return _rootEntry; } }

		public static void main(string[] args)
		{
		}

		/// <summary>
		/// Polls forever. After each sleep, if a refresh is pending and the time since the last
		/// watcher event exceeds WAIT_BEFORE_REFRESH, it calls RefreshProjectTree once with the
		/// script flag. The script flag is cleared only when a callback exists, but the pending
		/// flag is cleared either way, so pending events without a callback trigger no later
		/// refresh.
		/// </summary>
		public override void Run()
		{
			while (true)
			{
				VallaraCore.Sleep(1000);
				long noww = DateTime.Now.Ticks;
				long wait = noww - _lastNotify;
				if (wait > WAIT_BEFORE_REFRESH)
				{
					if (_refreshFlags)
					{
						if (_fileManagerCb != null)
						{
							_fileManagerCb.RefreshProjectTree(_hasScriptChanged);
							_hasScriptChanged = false;
						}
						_refreshFlags = false;
					}
				}
			}
		}

		/// <summary>
		/// Discards a pending refresh; the script flag is kept for the next one.
		/// </summary>
		public void CancelRefresh()
		{
			_refreshFlags = false;
		}

		public FileManagerCb FileNotifierCB
		{
			set { _fileManagerCb = value; }
		}


		public void RemoveFileForSite(string siteName)
		{

		}

		public static string FormatURI(string path)
		{
			string ret;
			if (path.Length > 2 && path[1] == ':')
			{
				ret = "file:///";
				ret += path[0];
				ret += "|";
				char sep = path[2];
				if (sep != BSc && sep != FSc)
				{
					ret += "/";
				}
				ret += VallaraString.SubString(path, 2);
			}
			else
			{
				ret = path;
			}
			return ret.Replace(BSc, FSc);
		}

		/// <summary>
		/// Lowercase with '\' separators: "Sub/Menu" gives "sub\menu".
		/// </summary>
		public static string Canonize(string path)
		{
			return path.ToLower().Replace(FSc, BSc);
		}

		/// <summary>
		/// Cuts at the last '.' in the whole path: "menu.valdaza" gives "menu", and a name with no
		/// dot is returned whole.
		/// </summary>
		public static string GetBasePath(string path)
		{
			if (path == null)
			{
				return "";
			}
			int dotInd = path.LastIndexOf(EXTSEP);
			if (dotInd >= 0)
			{
				return VallaraString.SubString(path, 0, dotInd);
			}
			return path;
		}

		/// <summary>
		/// Returns the part before the last '\', i.e. the folder: "a\b\c.txt" gives "a\b". A path
		/// without '\' is returned unchanged.
		/// </summary>
		public static string GetBasePathWithoutExtension(string path)
		{
			if (path == null)
			{
				return "";
			}
			int sepInd = path.LastIndexOf(BSc);
			if (sepInd >= 0)
			{
				return VallaraString.SubString(path, 0, sepInd);
			}
			return path;
		}

		/// <summary>
		/// Part after the last '\'; only backslashes count as separators.
		/// </summary>
		public static string GetFileName(string path)
		{
			if (path == null)
			{
				return "";
			}
			int sepInd = path.LastIndexOf(BSc);
			if (sepInd >= 0)
			{
				return VallaraString.SubString(path, sepInd + 1);
			}
			return path;
		}

		/// <summary>
		/// Text after the last '.', without the dot, or "" when there is none: "logo.png" gives
		/// "png".
		/// </summary>
		public static string GetExtension(string path)
		{
			if (path == null)
			{
				return "";
			}
			int dotInd = path.LastIndexOf(EXTSEP);
			if (dotInd >= 0)
			{
				return VallaraString.SubString(path, dotInd + 1);
			}
			return "";
		}


		/// <summary>
		/// For resources the separator is '.' and every slash becomes a dot, so ("Valdaza.Kernel",
		/// "a\b", true) gives "Valdaza.Kernel.a.b". A leading separator on path is dropped, so it
		/// is not doubled.
		/// </summary>
		public static string AppendLocalPath(string folder, string path, bool isResource)
		{
			char sep = BSc;
			if (isResource)
			{
				sep = '.';
			}

			// ("c:\web", "_valdaza_k") gives "c:\web\_valdaza_k". For resources every separator becomes
			// ".".
			if (folder.Length > 0 && folder[folder.Length - 1] != sep)
			{
				folder = folder + sep;
			}
			if (path[0] == sep)
			{
				path = path.Substring(1);
			}
			return folder.Replace(FSc, sep).Replace(BSc, sep) + path.Replace(FSc, sep).Replace(BSc, sep);
		}

		/// <summary>
		/// URL counterpart using '/': ("/", "_valdaza_k") gives "/_valdaza_k", and ("/site", "/x")
		/// gives "/site/x".
		/// </summary>
		public static string AppendUrlPath(string folder, string path, bool isResource)
		{
			char sep = FSc;
			if (isResource)
			{
				sep = '.';
			}

			if (folder.Length > 0 && folder[folder.Length - 1] != sep)
			{
				folder = folder + sep;
			}
			if (path[0] == sep)
			{
				path = path.Substring(1);
			}
			return folder.Replace(FSc, sep).Replace(BSc, sep) + path.Replace(FSc, sep).Replace(BSc, sep);
		}
	}
}

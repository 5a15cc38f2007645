namespace Valdaza.Kernel.Core.FileManager
{
	using System;
	using System.Collections;
	using System.Text;
	using System.Xml;
	using System.IO;

	using Valdaza.Kernel.Core.Globalization;
	using Valdaza.Kernel.Core.Render;
	using Valdaza.Kernel.Core.Resource;
	using Valdaza.Kernel.Core.Server;

	using Valdaza.Kernel.Tools.Log;
	using Valdaza.Kernel.Tools.Error;

	using Valdera.Kernel.Util;
	using Valdera.Kernel.Core;
	using Valdera.Kernel.IO;
	using Valdera.Kernel.Meta;
	using Valdera.Kernel.Collections;
	using Valdera.Kernel.Cryptography;
	using Valdera.Kernel.DateTime;
	using Valdera.Kernel.Drawing;

    /// <summary>
    /// Represents an Entry describing a single file resource in a <see cref="DirEntry"/>.
    /// Holds the file information like the file name, the locale, the version, the cached image info,
    /// the resource container, etc.
    /// </summary>
    public class FileEntry : Entry, VallaraCustomizable, VallaraLinkedNode
    {
        #region internal state
        /// <summary>
        /// Every site-level field starts null except the site name, which both constructors set to
        /// "_global"; the variant key and GetProperties read these fields directly.
        /// </summary>
        private string _siteName = null;		
		private string _versionSecKey = null;
		private string _themeName = null;
		private string _themeColor = null;
		private string _language = null;
		private string _languageCountry = null;
		private string _languageVariant = null;
		private string _version = null;
		private string _device = null;
        private FileMetaInfo _metaInfo = null;
        private long _extKey = -1;
        private VallaraTimestamp _lastModified = null;
        private VallaraTimestamp _lastLoadStamp = null;
        private int _loadCount = 0;
        /// <summary>
        /// Copied by UpdateFrom; NeedsReload is a separate flag and setting one never changes the
        /// other.
        /// </summary>
        private bool _mustBeLoad = false; // We need to force this entry to be reloaded
        private bool _needReload = false;
        private ValdazaResource _resource = null;
        private bool _isChainResource = false;
        /// <summary>
        /// Null until the first AddResource; CleanResourceList sets it back to null rather than
        /// leaving an empty list.
        /// </summary>
        private VallaraArrayList _resourceList = null;
        private bool _isFreshClone = false;
        private bool _isFreshSave = false;
        private FileEntry _nextFile = null;
        private VallaraArrayList _chainedFile = null;
        /// <summary>
        /// Cached by GetImageInfo; a -1 width or height counts as unknown and is retried on the
        /// next call.
        /// </summary>
        private Valdaza.Kernel.Tools.Image.ImageInfo _imageInfo = null;
        private int _imageIndex = -1;
        /// <summary>
        /// Cached content hash; Invalidate and NeedsReload = true clear it so the next read
        /// recomputes it.
        /// </summary>
        private string _hash = null;
        #endregion
        #region variables for embedded resource support
        private bool _isNeedMapping = false;
        private bool _isEmbeddedResource = false;
        #endregion
        /// <summary>
        /// Builds a new FileEntry with the path and its parent.
        /// </summary>
        /// <param name="path">The local path.</param>
        /// <param name="parentEntry">The parent entry.</param>
        public FileEntry(string path, DirEntry parentEntry) : base( path, parentEntry)
        {
            _imageInfo = null;
            _needReload = true;
            _themeName = null;
            _themeColor = null;
            _language = null;
            _languageCountry = null;
            _languageVariant = null;
            _version = null;
            _device = null;
            _siteName = "_global";
            _versionSecKey = null;
            _resourceList = null;
        }

        public FileEntry()
        {
			_imageInfo = null;
			_needReload = true;
			_themeName = null;
			_themeColor = null;
			_language = null;
			_languageCountry = null;
			_languageVariant = null;
			_version = null;
			_device = null;
			_siteName = "_global";
            _versionSecKey = null;
            _resourceList = null;
        }

        
        #region Cloning support

        /// <summary>
        /// Clones this entry.
        /// </summary>
        /// <returns>The clone.</returns>
        public FileEntry Clone()
        {
            // The clone shares the same resource list instance rather than a copy, so adding to
            // one is seen by the other. Variant fields are not copied and keep the constructor
            // defaults, with the site at "_global".
            FileEntry e = new FileEntry();
            e._resourceList = _resourceList;
            e._loadCount = _loadCount;
            e._isFreshClone = true;
            e._path = _path;
            return e;
        }

        #endregion

        #region access/set direct data

        /// <summary>
        /// Gets the locale.
        /// </summary>
        /// <value>The locale.</value>
        public string Locale
        {
            get
            {
                // Built as language, then "_country", then "_variant", skipping empty parts; for
                // example "fr", "CA" and "" give "fr_CA". With no language the result is null even
                // if a country is set.
                string lang = Language;
                if (lang == null)
                {
                    return null;
                }

                StringBuilder sb = new StringBuilder(10);
                sb.Append(lang);

                string c = LanguageCountry;
                if (!string.IsNullOrEmpty(c))
                {
                    sb.Append("_");
                    sb.Append(c);
                }

                string v = LanguageVariant;
                if (!string.IsNullOrEmpty(v))
                {
                    sb.Append("_");
                    sb.Append(v);
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the language.
        /// </summary>
        /// <value>The language.</value>
        public string Language
        {
            get { return _language; }
            set { _language = value; }
        }

        /// <summary>
        /// Gets or sets the language country.
        /// </summary>
        /// <value>The language country.</value>
        public string LanguageCountry
        {
            get { return _languageCountry; }
            set { _languageCountry = value; }
        }

        /// <summary>
        /// Gets or sets the language variant.
        /// </summary>
        /// <value>The language variant.</value>
        public string LanguageVariant
        {
            get { return _languageVariant; }
            set { _languageVariant = value; }
        }

        /// <summary>
        /// Gets or sets the theme's name.
        /// </summary>
        /// <value>The theme's name.</value>
        public string ThemeName
        {
            get { return _themeName; }
            set { _themeName = value; }
        }

        /// <summary>
        /// Gets or sets the theme's color.
        /// </summary>
        /// <value>The theme's color.</value>
        public string ThemeColor
        {
            get { return _themeColor; }
            set { _themeColor = value; }
        }

        /// <summary>
        /// Gets the timestamp of the last modification.
        /// </summary>
        /// <value>The timestamp.</value>
        public VallaraTimestamp LastModifiedStamp
        {
            get
            {
                // Read lazily on first access. It stays null when the file is missing or the path
                // is a URI, so each read will retry.
                if (_lastModified == null)
                {
                    UpdateLastModified();
                }
                return _lastModified;
            }
        }

        /// <summary>
        /// Gets the timestamp of the last load.
        /// </summary>
        /// <value>The timestamp.</value>
        public VallaraTimestamp LastLoadStamp
        {
            get { return _lastLoadStamp; }
        }

        /// <summary>
        /// Updates the last load.
        /// </summary>
        public void UpdateLastLoadStamp()
        {
            _lastLoadStamp = new VallaraTimestamp();
        }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version string.</value>
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        /// <value>The device.</value>
        public string Device
        {
            get { return _device; }
            set { _device = value; }
        }

        /// <summary>
        /// Gets or sets the name of the site.
        /// </summary>
        /// <value>The name of the site.</value>
        public string SiteName
        {
            get { return _siteName; }
            set { _siteName = value; }
        }

        /// <summary>
        /// Gets or sets the secondary key for this variant.
        /// </summary>
        /// <value>The secondary key for this variant.</value>
        public string VersionSecondaryKey
        {
            get { return _versionSecKey; }
            set { _versionSecKey = value; }
        }

        /// <summary>
        /// Gets the parent directory.
        /// </summary>
        /// <value>The parent directory.</value>
        public DirEntry ParentDirectory
        {
            get { return _parentEntry; }
        }

        /// <summary>
        /// Gets the file meta info.
        /// </summary>
        public FileMetaInfo FileMetaInfo
        {
			get { return _metaInfo; }
		}
        #endregion

        #region variant support

        /// <summary>
        /// Gets the variant key.
        /// </summary>
        /// <value>The variant key.</value>
        public string VariantKey
        {
            get
            {
                // Null fields concatenate as empty strings, so a file with only a language "en"
                // has the key "_global#en#######". Every field keeps its slot, so two variants
                // differ in this key whenever any field differs.
                return _siteName + "#" +
					_language + "#" + _languageCountry + "#" + _languageVariant + "#" +
					_device + "#" + _version + "#" +
					_themeName + "#" + _themeColor + "#" + _versionSecKey;
            }
        }

        /// <summary>
        /// Gets the key of this file entry.
        /// </summary>
        /// <value>The key.</value>
        public string Key
        {
            get { return ProjectPath; }
        }
        #endregion
        #region ValdazaResource Chain support

        /// <summary>
        /// Gets or sets the Chain Resource associated with this file entry.
        /// </summary>
        /// <value>The chain resource.</value>
        public ValdazaResource ChainResource
        {
            get { return _resource; }
            set
            {
                // Setting a resource marks the entry as a chain and replaces the whole list with
                // that single resource. Setting null clears the flag and then adds null to a fresh
                // list, which leaves one null item in it.
                _resource = value;
                if (value != null)
                {
                    _isChainResource = true;
                }
                else
                {
                    _isChainResource = false;
                }
                CleanResourceList();
                AddResource(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is chain resource.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is chain resource; otherwise, <c>false</c>.
        /// </value>
        public bool IsChainResource
        {
            get { return _isChainResource; }
            set { _isChainResource = value; }
        }

        #endregion
        #region touching stuff

        private bool _isUriOnly()
        {
            string str = LocalPath;
            // Paths starting with "http" or "file" are treated as URIs and never touch the file
            // system for timestamps.
            if ((str.IndexOf("http") == 0) || (str.IndexOf("file") == 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Updates the last modified.
        /// </summary>
        public void UpdateLastModified()
        {
            _lastModified = null;
            if ((LocalPath != null) && !_isUriOnly())
            {
                FileInfo fi = new FileInfo(LocalPath);
                if (fi.Exists)
                {
                    _lastModified = new VallaraTimestamp(fi.LastWriteTime);
                }
            }
        }

        /// <summary>
        /// Updates its info based on another FileEntry object.
        /// </summary>
        /// <param name="other">The other FileEntry object.</param>
        public void UpdateFrom(FileEntry other)
        {
            // Copies variant fields, the parent and the resource list reference, so both entries
            // then share one list. The path, the cached image, the hash and the timestamps are not
            // copied.
            _mustBeLoad = other._mustBeLoad;
            _resource = other._resource;
            _isChainResource = other._isChainResource;
            _parentEntry = other._parentEntry;
			_language = other._language;
			_languageCountry = other._languageCountry;
			_languageVariant = other._languageVariant;
			_themeColor = other._themeColor;
			_themeName = other._themeName;
			_version = other._version;
			_versionSecKey = other._versionSecKey;
			_device = other._device;
			_siteName = other._siteName;
            _resourceList = other._resourceList;
            _loadCount = other._loadCount;
        }

        /// <summary>
        /// Invalidates the cached image info and hash of this object.
        /// </summary>
        public void Invalidate()
        {
            _imageInfo = null;
            _hash = null;
        }
        #endregion

        #region html transform support

        /// <summary>
        /// Gets or sets a value indicating whether this instance needs reload.
        /// </summary>
        /// <value><c>true</c> if this instance needs reload;
        /// otherwise, <c>false</c>.</value>
        public bool NeedsReload
        {
            get { return _needReload; }
            set
            {
                // Asking for a reload also drops the cached image info and hash, so stale sizes or
                // digests are never served after a reload is requested.
                if (value)
                {
                    Invalidate();
                }
                _needReload = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="FileEntry"/>
        /// must be load.
        /// If <c>true</c>, force reloading this file entry.
        /// </summary>
        /// <value><c>true</c> if must be load; otherwise, <c>false</c>.</value>
        public bool MustBeLoad
        {
            get { return _mustBeLoad; }
            set { _mustBeLoad = value; }
        }

        /// <summary>
        /// Increment the load count.
        /// </summary>
        public void IncLoadCount()
        {
            _loadCount++;
        }

        /// <summary>
        /// Gets a value indicating whether this is the first load.
        /// </summary>
        public bool IsFirstLoad
        {
            get { return _loadCount == 0; }
        }
        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <param name="pName">Name of the p.</param>
        public string GetProperties(string pName)
        {
            // The matching order makes no difference because each constant is compared exactly; an
            // unknown name returns null. A null pName throws.
            if (pName.Equals(ValdazaResourceStrings.SITENAME))
            {
                return _siteName;
            }
            if (pName.Equals(ValdazaResourceStrings.DEVICE))
            {
                return _device;
            }
            if (pName.Equals(ValdazaResourceStrings.VERSION))
            {
                return _version;
            }
            if (pName.Equals(ValdazaResourceStrings.LANGUAGE))
            {
                return _language;
            }
            if (pName.Equals(ValdazaResourceStrings.LANGUAGE_COUNTRY))
            {
                return _languageCountry;
            }
            if (pName.Equals(ValdazaResourceStrings.LANGUAGE_VARIANT))
            {
                return _languageVariant;
            }
            if (pName.Equals(ValdazaResourceStrings.THEME_COLOR))
            {
                return _themeColor;
            }
            if (pName.Equals(ValdazaResourceStrings.THEME_NAME))
            {
                return _themeName;
            }
            if (pName.Equals(ValdazaResourceStrings.VERSIONSECKEY))
            {
                return _versionSecKey;
            }
            return null;
        }

        /// <summary>
        /// Gets the next node of an <tt>VallaraLinkedNode</tt>.
        /// </summary>
        /// <value>The next node of this <tt>VallaraLinkedNode</tt>.</value>
        public VallaraLinkedNode NextNode
        {
            get { return _nextFile; }
        }

        /// <summary>
        /// Sets the next node.
        /// </summary>
        /// <param name="node">The next node.</param>
        public void SetNextNode(VallaraLinkedNode node)
        {
            // The cast throws if the node is any VallaraLinkedNode other than a FileEntry.
            _nextFile = (FileEntry)node;
        }

        #endregion

        #region main VallaraObject

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        override public string ToString()
        {
            LogHelper ub = new LogHelper(4);
            ToString(true, ub);
            return ub.ToString();
        }

		/// <summary>
		/// Short and Long mode ToString
		/// </summary>
		/// <param name="shortMode">short mode flag</param>
		/// <param name="log">a LogHelper</param>
		override public void ToString(bool shortMode, LogHelper log)
        {
            if (!shortMode)
            {
                log.AppendLn("FileEntry :");
                log.IncIndent();
                log.AppendLn("   Local path       : " + LocalPath);
                log.AppendLn("   Url path         : " + UrlPath);
                log.AppendLn("   Project path     : " + ProjectPath);
                log.AppendLn("   siteName         : " + _siteName);
                log.AppendLn("   verSecKey        : " + _versionSecKey);
                log.AppendLn("   theme name       : " + _themeName);
                log.AppendLn("   theme color      : " + _themeColor);
                log.AppendLn("   language country : " + _languageCountry);
                log.AppendLn("   language variant : " + _languageVariant);
                log.AppendLn("   version          : " + _version);
                log.AppendLn("   device           : " + _device);
                log.AppendLn("   lastmod          : " + _lastModified);
                log.AppendLn("   extKey           : " + _extKey);
                log.AppendLn("   needReload       : " + _needReload);
                log.AppendLn("   isChain          : " + _isChainResource);
            }
            else
            {
                log.Append("loadCount:");
                // Short mode puts everything on one line, with each value padded to width 10 by
                // the log helper.
                log.Append(10, "" + _loadCount);

                log.Append("mustBeLoad:");
                log.Append(10, "" + _mustBeLoad);

                log.Append("needReload:");
                log.Append(10, "" + _needReload);

                log.Append("variant : ");
                log.Append(10, _versionSecKey);
                log.Append("\t");

                log.Append("isChain : ");
                log.Append(10, "" + _isChainResource);
                log.Append("\t");

                log.Append(LocalPath);
                log.Append(", ");
                log.Append(ProjectPath);
                log.Append(", ");
                log.Append(UrlPath);
                log.NewLine();
            }
        }

        #endregion

        #region document load/save support

        /// <summary>
        /// Gets or sets a value indicating whether this instance is fresh save.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is fresh save; otherwise, <c>false</c>.
        /// </value>
        public bool IsFreshSave
        {
            get { return _isFreshSave; }
            set { _isFreshSave = value; }
        }

        /// <summary>
        /// Removes the file entry from the local file system.
        /// </summary>
        public void RemoveFileEntry()
        {
            String path = LocalPath;
            if (path == null)
            {
                throw new VallaraException("error, file entry with no local path");
            }
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is fresh clone.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is fresh clone; otherwise, <c>false</c>.
        /// </value>
        public bool IsFreshClone
        {
            get { return _isFreshClone; }
            set { _isFreshClone = value; }
        }

        /// <summary>
        /// Updates the xml document of this file entry.
        /// </summary>
        /// <param name="world">The world.</param>
        /// <returns>The updated <see cref="XmlDocument"/>.</returns>
        public XmlDocument _updateXml(ValdazaWorld world)
        {
            // The chain flag picks the output format. Each writer then sets the flag again to
            // match the format it produced.
            if (_isChainResource)
            {
                return _updateXmlForValdazaChainFile(world);
            }
            return _updateXmlForValdazaMainFile(world);
        }

        /// <summary>
        /// Updates a main valdaza file xml.
        /// </summary>
        /// <param name="world">The world.</param>
        /// <returns>The updated <see cref="XmlDocument"/>.</returns>
        private XmlDocument _updateXmlForValdazaMainFile(ValdazaWorld world)
        {
            string prefix = ValdazaResourceStrings.RESOURCE_PREFIX_SHORT;
            XmlDocument xdoc = ValdazaWorld.InitValdazaDocument();

			System.Xml.XmlElement mainTag = xdoc.CreateElement(prefix, ValdazaResourceStrings.MAIN_TAG, prefix);
            xdoc.AppendChild(mainTag);

            world.FillRootElm(xdoc, mainTag, "na", "", "1.0");

            // Saving in main format clears the chain flag, even if it was set before.
            _isChainResource = false;

			VallaraOrderedMap.Builder map = new VallaraOrderedMap.Builder
				(VallaraMap.MakeDomain
					(VallaraString.DefaultDomain, VallaraString.DefaultDomain, true)
					);

			// Resources are first grouped by type under a lock. The XML is then written in the
			// order of the world's factories, not the order they were added, so types with no
			// matching factory are left out.
			if (_resourceList != null)
			{
				lock (_resourceList.SyncRoot)
				{
					IEnumerator rl = _resourceList.GetEnumerator();
					while (rl.MoveNext())
					{
						object obj = rl.Current;
						ValdazaResource resource = obj as ValdazaResource;
						if (resource != null)
						{
							string type = resource.ResourceType;
							VallaraArrayList list = (VallaraArrayList)map.Lookup(type);
							if (list == null)
							{
								list = new VallaraArrayList();
								map.Add(type, list);
							}
							list.Add(resource);
						}
						else
						{
							// Any item that is not a ValdazaResource, including a null left by
							// ChainResource = null, stops the whole save.
							throw new VallaraException(EngineLocalizedStringsBase.ERR_INVALID_OBJECT_IN_SAVE);
						}
					}
				}

				IEnumerator rf = world.ResourceFactories.GetEnumerator();
				while (rf.MoveNext())
				{
					ValdazaResourceFactory factory = (ValdazaResourceFactory)rf.Current;
					VallaraArrayList list = (VallaraArrayList)map.Lookup(factory.ResourceName);
					if ((list != null) && (list.Count > 0))
					{
						// The group element is named as the factory's resource name plus "s", and
						// it is written only when the group is not empty.
						XmlElement ale = xdoc.CreateElement(prefix, factory.ResourceName + "s", prefix);
						IEnumerator arl = list.GetEnumerator();
						while (arl.MoveNext())
						{
							ValdazaResource resource = (ValdazaResource)arl.Current;
							XmlElement elm = resource.UpdateXml(world, xdoc);
							if (elm != null)
							{
								ale.AppendChild(elm);
							}
						}
						mainTag.AppendChild(ale);
					}
				}
			}
			return xdoc;
        }

        /// <summary>
        /// Updates a chain valdaza file xml.
        /// </summary>
        /// <param name="world">The world.</param>
        /// <returns>The updated <see cref="XmlDocument"/>.</returns>
        private XmlDocument _updateXmlForValdazaChainFile(ValdazaWorld world)
        {
            // A chain file must hold exactly one resource; an empty or multi-item list is
            // rejected.
            if ((_resourceList == null) || (_resourceList.Count != 1))
            {
                throw new VallaraException(EngineLocalizedStringsBase.ERR_INVALID_CHAIN_FILE);
            }
            ValdazaResource resource = (ValdazaResource)_resourceList[0];
            _isChainResource = true;
            XmlDocument xdoc = ValdazaWorld.InitValdazaDocument();
            XmlElement elm = resource.UpdateXml(world, xdoc);
            if (elm != null)
            {
                // The root attributes go onto the resource element itself. The document is then
                // emptied so that element becomes the only root.
                world.FillRootElm(xdoc, elm, null, null, null);

                xdoc.RemoveAll();
                xdoc.AppendChild(elm);
            }
            return xdoc;
        }

        /// <summary>
        /// Gets the new path.
        /// </summary>
        /// <param name="destinationDirectory">The destination directory.</param>
        /// <returns>The new path.</returns>
        public string GetNewPath(string destinationDirectory)
        {
            string pp = ProjectPath;
            string dest = "";
            if (destinationDirectory != null)
            {
                dest = destinationDirectory;
                // Adds a separator only when one is missing, so "out" and "out\" both give "out\"
                // followed by the project path. An empty string throws here.
                if (dest[dest.Length - 1] != System.IO.Path.DirectorySeparatorChar)
                {
                    dest += System.IO.Path.DirectorySeparatorChar;
                }
            }
            dest += pp;

            return dest;
        }

        /// <summary>
        /// Saves the file entry.
        /// </summary>
        /// <param name="world">The world.</param>
        /// <param name="isBackup">if set to <c>true</c> [is backup].</param>
        public void SaveFileEntry(ValdazaWorld world, bool isBackup)
        {
            SaveFileEntry(world, null, isBackup);
        }

        /// <summary>
        /// Saves the file entry, optionally into another directory.
        /// </summary>
        /// <param name="world">The world.</param>
        /// <param name="newDirectory">The destination directory.</param>
        /// <param name="isBackup">if set to <c>true</c> [is backup].</param>
        public void SaveFileEntry(ValdazaWorld world, string newDirectory, bool isBackup)
        {
            XmlDocument xdoc = _updateXml(world);

            if (xdoc == null)
            {
                throw new VallaraException(EngineLocalizedStringsBase.ERR_FILE_ENTRY_WITHOUT_ROOT);
            }
            // Backups leave the fresh-save flag unchanged; only a real save sets it.
            if (!isBackup)
            {
                _isFreshSave = true;
            }
            string destFilePath = null;
            if (newDirectory != null)
            {
                destFilePath = GetNewPath(newDirectory);
                // Creates the folders for the target path before writing, since the target may sit
                // in a new tree.
                Directory.CreateDirectory(FileManager.GetBasePathWithoutExtension(destFilePath));
            }
            else
            {
                destFilePath = LocalPath;
            }
            if (isBackup)
            {
                // A backup always goes beside the target with ".bak" appended, for example "a.xml"
                // becomes "a.xml.bak".
                destFilePath += ".bak";
            }

            VallaraFile.SaveXmlDocument(destFilePath, xdoc);
        }

        #endregion

        #region resource list support

        /// <summary>
        /// Adds the resource.
        /// </summary>
        /// <param name="obj">The obj.</param>
        public void AddResource(object obj)
        {
            // The resource is pointed back to this entry before it is added. Non-resource objects
            // are still stored in the list.
            ValdazaResource r = obj as ValdazaResource;
            if (r != null)
            {
                r.FileEntry = this;
            }

            if (_resourceList == null)
            {
                _resourceList = new VallaraArrayList();
            }
            lock(_resourceList.SyncRoot)
            {
                // Removing first keeps the list free of duplicates and puts a re-added item at the
                // end. Because of this, re-adding a chain file's only resource passes the one-item
                // check.
                _resourceList.Remove(obj);
                if (_isChainResource && (_resourceList.Count > 0))
                {
                    throw new VallaraException("chain res can only have 1 res");
                }
                _resourceList.Add(obj);
            }
        }
        
        /// <summary>
        /// Cleans the resource list.
        /// </summary>
        public void CleanResourceList()
        {
            if (_resourceList != null)
            {
                lock (_resourceList.SyncRoot)
                {
                    _resourceList.Clear();
                }
            }
            _resourceList = null;
        }

        /// <summary>
        /// Gets the resource list.
        /// </summary>
        public VallaraArrayList ResourceList
        {
			get { return _resourceList; }
		}
        #endregion

        #region path support

        /// <summary>
        /// Gets the project path without extensions.
        /// </summary>
        /// <value>The project path.</value>
        public override string ProjectPath
        {
            get
            {
                if (_parentEntry != null)
                {
                    // Embedded resources are joined differently, so the flag is passed through to
                    // the helper.
                    return FileManager.AppendLocalPath(_parentEntry.ProjectPath, _path, IsEmbeddedResource);
                }
                return _path;
            }
        }

        /// <summary>
        /// Gets the file's URL path.
        /// </summary>
        protected override string UrlPath
        {
            get
            {

                // In debug mode the local path is returned in place of a URL path.
                if (FileManager.IsDebugMode)
                {
                    return LocalPath;
                }

                if (_parentEntry != null)
                {
                    return FileManager.AppendUrlPath(_parentEntry.CanonicalUrlPath, _path, IsEmbeddedResource);
                }
                return _path;
            }
        }

        /// <summary>
        /// Gets the path without extensions.
        /// </summary>
        /// <value>The path.</value>
        public override string LocalPath
        {
            get
            {
                if (_parentEntry != null)
                {
                    return FileManager.AppendLocalPath(_parentEntry.LocalPath, _path, IsEmbeddedResource);
                }
                return _path;
            }
        }
        #endregion

        #region include support

        /// <summary>
        /// Adds an includes.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public void AddInclude(string filePath)
        {
            if (_chainedFile == null)
            {
                _chainedFile = new VallaraArrayList();
            }
            _chainedFile.Add(filePath);
        }

        /// <summary>
        /// Gets the chained file.
        /// </summary>
        public VallaraArrayList ChainedFile
        {
            get { return _chainedFile; }
        }
        #endregion

        #region images support

        /// <summary>
        /// Gets the image info.
        /// </summary>
        /// <returns>The <see cref="Valdaza.Kernel.Tools.Image.ImageInfo"/>.</returns>
        public Valdaza.Kernel.Tools.Image.ImageInfo GetImageInfo(RenderingContext ctx)
        {
            // Both no cache and a -1 size count as a miss, so a missing or unreadable image is
            // looked up again on every call.
            if (_imageInfo == null || _imageInfo.Width == -1 || _imageInfo.Height == -1)
            {
                string localPath = LocalPath;
                // Content-ID references have no file on disk, so they get an unknown size straight
                // away.
                if (localPath.IndexOf("cid:") >= 0)
                {
                    _imageInfo = new Valdaza.Kernel.Tools.Image.ImageInfo(-1, -1);
                    return _imageInfo;
                }
                if (!File.Exists(localPath))
                {
                    // Dump a warning to the log sink.
                    VallaraLog.Warning("can't find image", "can't find image : " + localPath);
                    _imageInfo = new Valdaza.Kernel.Tools.Image.ImageInfo(-1, -1);
                    return _imageInfo;
                }
                try
                {
                    // The image is disposed right after its size is read, so the file is not held
                    // open.
                    using (System.Drawing.Image image = VallaraImageHelper.ImageFromFile(localPath))
                    {
                        _imageInfo = new Valdaza.Kernel.Tools.Image.ImageInfo(image.Width, image.Height);
                    }
                }
                catch (Exception)
                {
                    // Dump a warning to the log sink.
                    VallaraLog.Warning("Error reading image", "Error reading image : " + localPath);
                    _imageInfo = new Valdaza.Kernel.Tools.Image.ImageInfo(-1, -1);
                }
            }
            return _imageInfo;
        }

        /// <summary>
        /// Gets or sets the image index.
        /// </summary>
        /// <value>The image index.</value>
        public int ImageIndex
        {
            get { return _imageIndex; }
            set { _imageIndex = value; }
        }

        #endregion

        #region hash support

        /// <summary>
        /// Gets the hash code of the stream.
        /// </summary>
        public string Hash
        {
            get
            {
                if (_hash == null)
                {
                    string content = "";

                    if (IsEmbeddedResource)
                    {
                        // Embedded content is read from the assembly that holds
                        // ValdazaResourceWrapper, using the URL path as the manifest name. If
                        // that stream is not found, the hash is taken of the empty string.
                        System.Reflection.Assembly assembly = System.Reflection.Assembly.GetAssembly(typeof(Valdaza.Kernel.Aspx.ValdazaResourceWrapper));
                        Stream stream = assembly.GetManifestResourceStream(UrlPath);
                        if (stream != null)
                        {
                            content = new StreamReader(stream).ReadToEnd();
                        }
                    }
                    else
                    {
                        content = VallaraFile.LoadText(LocalPath);
                    }

                    _hash = VallaraMD5.HexEncode(content);
                }
                return _hash;
            }
        }
        #endregion

        #region variables for embedded resource support

        /// <summary>
        /// Gets a value indicating whether this instance is need mapping.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is need mapping; otherwise, <c>false</c>.
        /// </value>
        public override bool IsNeedMapping
        {
            get { return _isNeedMapping; }
            set { _isNeedMapping = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is embedded resource.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is embedded resource; otherwise, <c>false</c>.
        /// </value>
        public override bool IsEmbeddedResource
        {
            get { return _isEmbeddedResource; }
            set { _isEmbeddedResource = value; }
        }
        #endregion
    }
}

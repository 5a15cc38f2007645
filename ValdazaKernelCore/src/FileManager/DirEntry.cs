namespace Valdaza.Kernel.Core.FileManager
{
	using Valdera.Kernel.Core;
	using Valdera.Kernel.Collections;
	using Valdaza.Kernel.Core.Globalization;
	using Valdaza.Kernel.Tools.Log;
	using Valdaza.Kernel.Tools.Error;

    /// <summary>
    /// Represent an Entry representing a directory in the <see cref="FileManager"/>.
    /// </summary>
    public class DirEntry : Entry
    {
        private VallaraLock _lock;
        /// <summary>
        /// Keys are lower-cased names, so lookups ignore case; this map holds both sub-folders and
        /// files.
        /// </summary>
        protected VallaraOrderedMap.Builder _components;
        private DirEntry _rootEntry = null;

        public DirEntry(VallaraLock lck)
        {
            _lock = lck;
        }

        public DirEntry(VallaraLock lck, string path, DirEntry parentEntry): base(path, parentEntry)
        {
            _lock = lck;
            // The root is cached when the entry is built and is worked out again when the parent
            // changes, because path building depends on it.
            _rootEntry = _getRootEntry(this);
        }

        private void _initComponent()
        {
            if (_components == null)
            {
                VallaraMap.Domain map = VallaraMap.MakeDomain(VallaraString.DefaultDomain, VallaraString.DefaultDomain, true);

                if (_lock != null)
                {
                    _components = new VallaraOrderedMap.Builder(map, _lock);
                }
                else
                {
                    _components = new VallaraOrderedMap.Builder(map);
                }
            }
        }

        #region entry set and remove methods

        /// <summary>
        /// Gets the root entry.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <returns>The directory's root entry.</returns>
        public static DirEntry _getRootEntry(DirEntry entry)
        {
            if (entry._parentEntry != null)
            {
                return _getRootEntry(entry._parentEntry);
            }
            return entry;
        }

        /// <summary>
        /// Appends a new sub directory.
        /// </summary>
        /// <param name="dirName">The directory's name.</param>
        /// <param name="path">The directory's path.</param>
        /// <returns>A new <see cref="DirEntry"/>.</returns>
        public DirEntry AddSubDir(string dirName, string path)
        {
            _initComponent();

            // Reuses an existing folder of the same name in any case. If a file already has that
            // name, it throws rather than replacing it.
            Entry entry = (Entry)_components.Lookup(dirName.ToLower());
            if (entry == null)
            {
                entry = new DirEntry(_lock, path, this);
                _components.Add(dirName.ToLower(), entry);
            }
            else
            {
                if (!(entry is DirEntry))
                {
                    throw ErrorHelper.GetValdazaError(null, "Entry already exist, but is not of DirEntry type");
                }
            }
            return (DirEntry)entry;
        }

        /// <summary>
        /// Appends a new <see cref="FileEntry"/>.
        /// </summary>
        /// <param name="fileName">The file's name.</param>
        /// <param name="subEntry">The file entry.</param>
        public void AddFileEntry(string fileName, FileEntry subEntry)
        {
            _initComponent();
            // Files go through Add with no check, unlike AddSubDir; what happens with a duplicate
            // name depends on the map.
            _components.Add(fileName.ToLower(), subEntry);
        }

        /// <summary>
        /// Removes the specified entry.
        /// </summary>
        /// <param name="entry">The entry.</param>
        public void RemoveEntry(Entry entry)
        {
            if (_components == null)
            {
                return;
            }
            _components.Remove(entry.FileName.ToLower());
        }
        #endregion
        #region entry search and get methods

        /// <summary>
        /// Searches for the specified directory.
        /// </summary>
        /// <param name="projectPath">The project path.</param>
        /// <returns>The <see cref="DirEntry"/> corresponding to the specified directory, or null if not found.</returns>
        public DirEntry SearchDir(string projectPath)
        {
            return _searchDir(projectPath, true);
        }

        private DirEntry _searchDir(string projectPath, bool matchSelf)
        {
            // The caller must pass projectPath already lower-cased, as GetDirEntry does; the path
            // is split on backslashes only.
            if (matchSelf && ProjectPath.ToLower().Equals(projectPath))
            {
                return this;
            }

            if (_components == null)
            {
                return null;
            }


            string it = projectPath;
            string newProjectPath = projectPath;
            int i = it.IndexOf('\\');
            if (i >= 0)
            {
                // For example "a\b\c" looks up "a" here and then recurses with "b\c".
                newProjectPath = it.Substring(i + 1);
                it = it.Substring(0, i);
            }
            else
            {
                newProjectPath = "";
            }

            Entry entry = (Entry)_components.Lookup(it.ToLower());
            // A file with a matching name is not a match; the search returns null.
            if (entry != null && entry is DirEntry)
            {
                if (string.IsNullOrEmpty(newProjectPath))
                {
                    return (DirEntry)entry;
                }
                return ((DirEntry)entry)._searchDir(newProjectPath, false);
            }
            return null;
        }

        /// <summary>
        /// Gets the <see cref="Entry"/> with the specified index.
        /// </summary>
        /// <param name="i"></param>.
        /// <returns><see cref="Entry"/>.</returns>
        public Entry GetEntry(int i)
        {
            if (_components == null)
            {
                return null;
            }
            // The index follows the order the map was filled in and covers both folders and files.
            return (Entry)_components[i];
        }

        /// <summary>
        /// Looks up the entry.
        /// </summary>
        /// <param name="entryName">The entry's name.</param>
        /// <returns>The <see cref="Entry"/>.</returns>
        public Entry LookupEntry(string entryName)
        {
            if (_components == null)
            {
                return null;
            }
            return (Entry)_components.Lookup(entryName.ToLower());
        }

        /// <summary>
        /// Gets the parent dir.
        /// </summary>
        public DirEntry ParentDir
        {
            get { return _parentEntry; }
        }

        /// <summary>
        /// Gets the number of <see cref="Entry"/> in this directory entry.
        /// </summary>
        public int NbEntry
        {
            get
            {
                if (_components == null)
                {
                    return 0;
                }
                return _components.Count;
            }
        }

        /// <summary>
        /// Gets the array of sub directories.
        /// </summary>      
        public DirEntry[] Directories
        {
            get
            {
                if (_components == null)
                {
                    return null;
                }
                VallaraArrayList sub = new VallaraArrayList();
                foreach (Entry entry in _components)
                {
                    if (entry is DirEntry)
                    {
                        sub.Add(entry);
                    }
                }

                DirEntry[] dirs = new DirEntry[sub.Count];
                sub.CopyTo(dirs);

                return dirs;
            }
        }

        /// <summary>
        /// Gets the array of sub file entries.
        /// </summary>       
        public FileEntry[] Files
        {
            get
            {
                if (_components == null)
                {
                    return null;
                }
                VallaraArrayList sub = new VallaraArrayList();
                foreach (Entry entry in _components)
                {
                    if (entry is FileEntry)
                    {
                        sub.Add(entry);
                    }
                }

                FileEntry[] dirs = new FileEntry[sub.Count];
                sub.CopyTo(dirs);

                return dirs;
            }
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
                log.AppendLn("DirEntry :");
                log.IncIndent();
                base.ToString(shortMode, log);
                log.DecIndent();
            }
            else
            {
                log.NewLine();
                log.AppendLn("DirEntry: " + LocalPath + ", " + ProjectPath + ", " + UrlPath);
                log.NewLine();
            }

            if (_components != null)
            {
                foreach (Entry entry in _components)
                {
                    log.IncIndent();
                    if (entry is DirEntry)
                    {
                        entry.ToString(shortMode, log);
                    }
                    else
                    {
                        // Files are always printed in short form, even when the folder itself is
                        // printed in long mode.
                        entry.ToString(true, log);
                    }
                    log.DecIndent();
                }
            }
            log.NewLine();
        }
        #endregion

        #region path implementations

        /// <summary>
        /// Gets the project path without extensions.
        /// </summary>
        /// <value>The project path.</value>
        public override string ProjectPath
        {
            get { return _path; }
        }

        /// <summary>
        /// Gets the file's URL path.
        /// </summary>
        protected override string UrlPath
        {
            get
            {

                if (FileManager.IsDebugMode)
                {
                    return LocalPath;
                }

                if (_rootEntry == null)
                {
                    // A folder with no root, which only happens with the parameterless
                    // constructor, uses placeholder paths; the root is its own root.
                    return "theroot/";
                }
                // Paths are built from the root's path, not the parent's. This assumes _path
                // already holds the path relative to the root, as CreateDirs sets it.
                return FileManager.AppendUrlPath(_rootEntry.CanonicalUrlPath, _path, IsEmbeddedResource);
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
                if (_rootEntry == null)
                {
                    return "theroot\\";
                }
                return FileManager.AppendLocalPath(_rootEntry.LocalPath, _path, IsEmbeddedResource);
            }
        }
        #endregion

        /// <summary>
        /// Sets the parent entry.
        /// </summary>
        /// <value>The parent entry.</value>
        override public DirEntry ParentEntry
        {
            set
            {
                base.ParentEntry = value;
                _rootEntry = _getRootEntry(this);
            }
        }

        /// <summary>
        /// Sets the root entry.
        /// </summary>
        /// <value>A new root <see cref="DirEntry"/>.</value>
        public DirEntry RootEntry
        {
            set { _rootEntry = value; }
        }

        /// <summary>
        /// Creates the dirs.
        /// </summary>
        /// <param name="projectPath">The project path.</param>
        /// <returns>The <see cref="DirEntry"/>.</returns>
        public DirEntry CreateDirs(string projectPath)
        {
            int index = projectPath.IndexOf("\\");
            // A path with no backslash, or with one at the start, is handled as a single last
            // segment.
            if (index <= 0)
            {
                // for the directory, we never mapped it instead create the empty
                // virtual directory
                string newLocalPath = FileManager.AppendPath(ProjectPath,
                    projectPath, FileManager.BSc);

                return AddSubDir(projectPath, newLocalPath);
            }

            // compute sub projectPath
            string newPath = VallaraString.SubString(projectPath, 0, index);

            // compute sub local path
            string newLocalPath2 = Valdaza.Kernel.Core.FileManager.FileManager.AppendPath(ProjectPath,
                newPath, Valdaza.Kernel.Core.FileManager.FileManager.BSc);

            DirEntry subEntry = AddSubDir(newPath, newLocalPath2);
            // Each level is created or reused before moving down, so calling this on a path that
            // already exists adds nothing new.
            string restPath = VallaraString.SubString(projectPath, index + 1);
            if (restPath.Length == 0)
            {
                return subEntry;
            }
            return subEntry.CreateDirs(restPath);
        }

        /// <summary>
        /// Gets the dir entry.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The <see cref="DirEntry"/>.</returns>
        public DirEntry GetDirEntry(string path)
        {
            return GetDirEntry(path, true);
        }

		/// <summary>
        /// Gets the dir entry.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="shouldCreate">flag to create dir if it does not exist</param>
        /// <returns>The <see cref="DirEntry"/>.</returns>
        public DirEntry GetDirEntry(string path, bool shouldCreate)
        {
            // One leading slash of either kind is removed before the search, while mixed
            // separators inside the path are left as they are.
            if (path.StartsWith("/"))
            {
                path = VallaraString.SubString(path, 1);
            }
            if (path.StartsWith("\\"))
            {
                path = VallaraString.SubString(path, 1);
            }
            DirEntry dir = SearchDir(path.ToLower());
            if (dir == null)
            {
                if (shouldCreate)
                {
                    // The path is created with its original case, while the search used the
                    // lower-cased form; stored keys are lower-cased either way.
                    dir = CreateDirs(path);
                }
            }
            return dir;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is need mapping.
        /// Always false for a dir entry object
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is need mapping; otherwise, <c>false</c>.
        /// </value>
        public override bool IsNeedMapping
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is embedded resource.
        /// Always false for a dir entry object
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is embedded resource; otherwise, <c>false</c>.
        /// </value>
        public override bool IsEmbeddedResource
        {
            get { return false; }
            set { }
        }
    }
}

/*
 * Base for file and directory entries, holding a path, a parent directory entry and a reference
 * count. Subclasses supply the project, URL and local paths and the mapping and embedded-resource
 * flags. GetUrlPath combines these into the URL used for rendering, sending mapped or embedded
 * entries through a file handler query string. FileName and Ext are computed from the stored path
 * on each read, and ToString writes either a one-line or a detailed dump through a LogHelper.
 */
using System;
using Valdera.Kernel.Core;

using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Tools.Log;

namespace Valdaza.Kernel.Core.FileManager
{
    public abstract class Entry : VallaraCore
    {
        protected   string                  _path;
        protected   DirEntry                _parentEntry;
        /// <summary>
        /// Starts at zero and moves by one on each IncRefCount or DecRefCount call; this class
        /// takes no action at any value.
        /// </summary>
        private     int                     _refCount;

        public abstract string    ProjectPath { get; }
        protected abstract string    UrlPath     { get; }

        public abstract bool  IsNeedMapping    { get; set;  }
        public abstract bool  IsEmbeddedResource { get; set;  }
        public abstract string  LocalPath   { get; }

        /// <summary>
        /// Leaves both path and parent null, so FileName and Ext see a null path until Path is set.
        /// </summary>
        public Entry() { _path = null;}
        
        //
        //
        // constructeur
        //
        public Entry(string path, DirEntry parentEntry) 
            { _path         = path;
              _parentEntry  = parentEntry; }


        //
        //
        // méthodes
        // 
        public virtual string FileName {
            get
            {
                return FileManager.GetFileName(_path);
            }
        }

        public virtual string Ext { 
        
            get
            {
                return FileManager.GetExtension(_path);
            }
        }

        //
        // methode getUrlPath
        //
        public string GetUrlPath(RenderingContext ctx)
        {
            string urlPath = UrlPath;
            // In design mode the raw UrlPath comes back before either flag is checked, even for
            // mapped or embedded entries.
            if (VallaraCore.IsDesignMode)
            {
                return urlPath;
            }

            // Null or empty URL paths are returned unchanged, so no handler URL is built for them.
            if (urlPath == null || 0 == urlPath.Length)
            {
                return urlPath;
            }

            // Mapping takes precedence: with both flags set, the mapped form built from LocalPath
            // is returned. Escaping turns a path such as a b/c into a%20b%2Fc inside the query.
            if (IsNeedMapping)
            {
                return "/sgxdemo/ValdazaFileHandler.axd?path=" + Uri.EscapeDataString(LocalPath) + "&mode=mapped";
            }
            else if (IsEmbeddedResource)
            {
                // Embedded entries are addressed by their URL path rather than LocalPath.
                return "/sgxdemo/ValdazaFileHandler.axd?path=" + Uri.EscapeDataString(urlPath)  + "&mode=ressource";
            }
            else
            {
                return urlPath;
            }
        }

        //
        //
        // methode getCanonicalUrlPath
        //
        public string CanonicalUrlPath { get { return UrlPath; }}

        /// <summary>
        /// Write-only; a new path changes FileName and Ext because both are recomputed from it.
        /// </summary>
        public virtual string Path { set {_path = value;}}
        
        //
        // Methode ToString
        //
        public override string ToString()
        {
            LogHelper log = new LogHelper(4);
            // Uses the short form, so directory entries also print with the FileEntry label.
            ToString(true, log);
            return log.ToString();
        }

        //
        // methode info
        //
        public virtual void ToString(Boolean shortMode, LogHelper log)
        {
            if (!shortMode)
            {
                log.Append(20,"Name : ");            log.AppendLn(FileName);
                log.Append(20,"LocalPath : ");        log.AppendLn(LocalPath);
                log.Append(20,"ProjectPath : ");        log.AppendLn(ProjectPath);
                log.Append(20,"UrlPath : ");            log.AppendLn(UrlPath);
                log.NewLine();
            }
            else
            {
                log.AppendLn("FileEntry: " + FileName);
            }
            return;
        }
        
        /// <summary>
        /// Type tests against the two subclasses; an entry of any other subclass reports false for
        /// both.
        /// </summary>
        public bool IsFile            { get { return (Object)this is FileEntry;}}
        public bool IsDirectory        { get { return (Object)this is DirEntry;}}


        //
        //Accessors
        //
        public virtual DirEntry ParentEntry        { set { _parentEntry = value;}}

        public int RefCount { get {return _refCount;}}

        public void IncRefCount() { _refCount = _refCount + 1;}
        public void DecRefCount() { _refCount = _refCount - 1;}
    }
}

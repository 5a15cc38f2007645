/*
 * Provides the virtual file service: it gathers storage providers, builds file groups from
 * configuration, and sends every read, write and delete of a PrinoraVFile to the Storage of that
 * file's group. Construction order matters, because providers are loaded from a plugin folder
 * before the vfileSettings section is read into file groups. The first save of a file resolves its
 * location from the domain's path template. It then writes the data and records the creation date
 * and path on the entity, removing the written file again if that record is not accepted. Reads,
 * deletes and existence checks refuse a file that has no location yet.
 */
using System;
using System.Configuration;
using System.Text;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Remoting;
using Sage.Common.Tools.Services;
using Sage.Common.Tools.Plugins;

namespace Valdera.Kernel.VFile
{
	#region PrinoraVFileManager
	internal class PrinoraVFileManager : IPrinoraVFileManagerService, ISctService
	{
        #region Members
        /// <summary>
        /// Separator used in resolved locations; _checkValidPath turns every backslash of a path
        /// template into it, e.g. docs\{yyyy} becomes docs/{yyyy}.
        /// </summary>
        public static readonly char PATH_SEPARATOR = '/';
		PrinoraVFileGroupCollection       _fileGroups;
		PrinoraVFileLocationTemplateCollection _templates;
		Encoding                      _defaultEncoding = Encoding.UTF8;
		/// <summary>
		/// Providers keyed by ProviderName, compared ignoring case under the current culture; a
		/// later provider with the same name replaces the earlier one.
		/// </summary>
		Dictionary<string, IPrinoraVFileProvider>     _providers;
        /// <summary>
        /// Set only by RegisterCache and returned by GetCache; it stays null until a cache is
        /// registered.
        /// </summary>
        VallaraCache                      _mainCache;
        #endregion Members


        #region ctor
        internal PrinoraVFileManager()
		{
			this._fileGroups = new PrinoraVFileGroupCollection(this);
			this._templates  = new PrinoraVFileLocationTemplateCollection(this);
            this._providers  = new Dictionary<string,IPrinoraVFileProvider>(StringComparer.CurrentCultureIgnoreCase);
            // Providers are loaded before the configuration is read, and each configured group
            // entry carries a provider value.
            this._loadProviders();
            this._loadConfig();
		}
        #endregion ctor


        #region Methods
        
        #region Providers
        /// <summary>
        /// Creates ProviderType through its public parameterless constructor, calls Initialize and
        /// registers it under its ProviderName, unless a provider of that type is already present.
        /// </summary>
        public void RegisterProvider<ProviderType>()
            where ProviderType : IPrinoraVFileProvider
        {
            if (!this.ContainsProvider<ProviderType>())
            {
                IPrinoraVFileProvider provider = (IPrinoraVFileProvider)typeof(ProviderType).GetConstructor(System.Type.EmptyTypes).Invoke(null);
                provider.Initialize();
                _providers[provider.ProviderName] = provider;
            }
        }
        /// <summary>
        /// Uses a linear scan with an is-test, so a registered subclass of ProviderType also counts
        /// as a match.
        /// </summary>
        public bool ContainsProvider<ProviderType>()
            where ProviderType : IPrinoraVFileProvider
        {
            foreach (IPrinoraVFileProvider provider in _providers.Values)
            {
                if (provider is ProviderType)
                    return true;
            }
            return false;
        }
        #endregion Providers
        
        #region Save
        /// <summary>
        /// Every Save overload funnels into _saveData, which picks the storage write from the
        /// runtime type of the data; overloads without an encoding use DefaultEncoding.
        /// </summary>
        public void SaveText(PrinoraVFile file, string data)
        {
            _saveData(file, data, this.DefaultEncoding);
        }
        public void SaveText(PrinoraVFile file, string data, Encoding enc)
        {
            _saveData(file, data, enc);
        }
        public void SaveBytes(PrinoraVFile file, byte[] data)
        {
            // The encoding is passed along, but the byte[] branch of _saveData writes the bytes as
            // given.
            _saveData(file, data, this.DefaultEncoding);
        }
        public void SaveStream(PrinoraVFile file, Stream stream)
        {
            // The two-argument _saveData supplies DefaultEncoding, which the Stream branch does
            // not use.
            _saveData(file, stream);
        }
        public void SaveText(PrinoraVFile file, TextReader reader, Encoding enc)
        {
            _saveData(file, reader, enc);
        }
        public void SaveText(PrinoraVFile file, TextReader reader)
        {
            // The reader is passed as object to the two-argument _saveData, so the text is written
            // with DefaultEncoding.
            _saveData(file, reader);
        }
        #endregion Save

        #region Access
        /// <summary>
        /// Read operations call _checkCreated first, so a file never saved (null Location) raises
        /// "not yet created" instead of reaching the storage.
        /// </summary>
        public string GetText(PrinoraVFile file, Encoding enc)
        {
            this._checkCreated(file);
            return file.FileGroup.Storage.ReadText(file.Location, enc);
        }
        public string GetText(PrinoraVFile file)
        {
            this._checkCreated(file);
            return file.FileGroup.Storage.ReadText(file.Location, this.DefaultEncoding);
        }
        
        public byte[] GetBytes(PrinoraVFile file)
        {
            this._checkCreated(file);
            return file.FileGroup.Storage.ReadBytes(file.Location);
        }
        public void CopyTo(PrinoraVFile file, Stream stream)
        {
            this._checkCreated(file);
            file.FileGroup.Storage.CopyTo(file.Location, stream);
        }
        /// <summary>
        /// SaveEntity is called with nulls only when the storage reports a deletion; a false result
        /// leaves the entity untouched.
        /// </summary>
        public bool Delete(PrinoraVFile file)
        {
            this._checkCreated(file);
            if (file.FileGroup.Storage.Delete(file.Location))
            {
                file.SaveEntity(null, null);
                return true;
            }
            else
                return false;
        }

        public bool Exists(PrinoraVFile file)
        {
            this._checkCreated(file);
            return file.FileGroup.Storage.Exists(file.Location);
        }
        #endregion Access
        
        #region Information
        /// <summary>
        /// Returns null rather than throwing when no provider has that name; the lookup ignores
        /// case.
        /// </summary>
        public IPrinoraVFileProvider GetProvider(string name)
        {
            IPrinoraVFileProvider provider = null;
            _providers.TryGetValue(name, out provider);
            return provider;
        }
        /// <summary>
        /// Keyed by the domain's group name plus the entity's World, the same pair that _saveData
        /// looks up.
        /// </summary>
        public PrinoraVFileGroup GetFileGroup(PrinoraVFile file)
        {
            return this.FileGroups[file.ThisDomain.FileGroupName, file.Entity.World];
        }
        #endregion Information


        #region Private
        /// <summary>
        /// Adds one file group per listed element, and a missing section leaves no groups. Any
        /// failure, including the cast or an Add error, is logged and rethrown wrapped, so the
        /// constructor fails with it.
        /// </summary>
        private void _loadConfig()
        {
            try
            {
                PrinoraVFileConfigurationSection vfileSection = (PrinoraVFileConfigurationSection)ConfigurationManager.GetSection("vfileSettings");
                if (vfileSection != null)
                {
                    foreach (PrinoraVFileGroupConfigurationElement fg in vfileSection.Listes)
                    {
                        this.FileGroups.Add(fg.Name, fg.Provider, fg.StorageInfos, fg.World);
                    }
                }
            }
            catch (Exception ex)
            {
                VallaraException vallaraEx = new VallaraException(ex, "Error load configuration section vfileSettings");
                VallaraLog.Exception(vallaraEx);
                throw vallaraEx;
            }
        }
        private void _loadProviders()
        {
            VallaraAssemblyResolver.Register();
            
            string path = null;
            // Uses the configured provider folder only when it is set and exists; otherwise
            // plugins are searched in the directory of the executing assembly.
            if (!string.IsNullOrEmpty(PrinoraCacheConfigContainer.VfsProviderFolder) && Directory.Exists(PrinoraCacheConfigContainer.VfsProviderFolder))
                path = PrinoraCacheConfigContainer.VfsProviderFolder;
            else
                path = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;
                
        
            // Unlike RegisterProvider, these loaded providers get no Initialize call here.
            List<IPrinoraVFileProvider> providers = SctPluginsHelper.Load<IPrinoraVFileProvider>(new DirectoryInfo(path), typeof(PrinoraVFileAssemblyProviderAttribute));
            foreach (IPrinoraVFileProvider provider in providers)
            {
                // On a name clash the provider loaded last wins.
                _providers[provider.ProviderName] = provider;
            }
        }
        void _saveData(PrinoraVFile file, object data)
        {
            _saveData(file, data, DefaultEncoding);
        }
        /// <summary>
        /// Locks on the file so concurrent saves of the same instance run one after another. A null
        /// Location gets a path from ResolveLocation stamped with the current UTC time, while an
        /// existing path is overwritten in place.
        /// </summary>
        void _saveData(PrinoraVFile file, object data, Encoding enc)
        {
            lock (file)
            {
                PrinoraVFileLocationTemplateArgs args = null;
                string path = file.Location;
            
                try
                {
                    if (file.Location == null)
                    {
                        args = new PrinoraVFileLocationTemplateArgs(file, VallaraTimestamp.UtcNow);
                        path = this.ResolveLocation(args);
                    }

                    // A null payload writes an empty text file rather than failing.
                    if (data == null)
                    {
                        file.FileGroup.Storage.WriteText(path, string.Empty, enc);
                    }
                    else if (data is Stream)
                    {
                        file.FileGroup.Storage.WriteStream(path, (Stream)data);
                    }
                    else if (data is TextReader)
                    {
                        file.FileGroup.Storage.WriteText(path, (TextReader)data, enc);
                    }
                    else if(data is byte[])
                    {
                        file.FileGroup.Storage.WriteBytes(path, (byte[])data);
                    }
                    else if(data is string)
                    {
                        PrinoraVFileGroup fGRouped;

                        fGRouped = FileGroups[file.ThisDomain.FileGroupName, file.Entity.World];
                        file.FileGroup.Storage.WriteText(path, (string)data, enc);
                    }
                    else
                    {
                        // Other payload types, such as an int, are rejected; the catch below wraps
                        // this like any write error.
                        throw new VallaraException("Data type unkown");
                    }

                    // A Location still null here means a first save, so the entity records the
                    // template date and the resolved path.
                    if (file.Location == null)
                    {
                        VallaraErrorContainer container = new VallaraErrorContainer();
                        file.SaveEntity(args.DateCreate, path);
                        // If the container does not accept the entity update, the stored file is
                        // deleted, any delete error is swallowed, and the container's errors are
                        // thrown.
                        if (!container.IsAccepted(true))
                        {
                            try
                            {
                                file.FileGroup.Storage.Delete(file.Location);
                            }
                            catch
                            {
                            }
                            throw container.ToException();
                        }
                    }
                }
                catch (Exception ex)
                {
                    VallaraLog.Exception(ex);
                    // Every failure is logged and rethrown as a write error naming the provider
                    // and file.Location, which is still null for a first save that failed before
                    // the entity update.
                    _throwWriteException(file, file.Location, ex);

                }
            }
        }
        void _checkCreated(PrinoraVFile file)
        {
            if (file.Location == null)
                _throwNotCreatedException(file);
        }
        #endregion Private


        #region Static
        static void _throwWriteException(PrinoraVFile file, string path, Exception innerExp)
        {
            _throwGlobalException(file, innerExp, "Writing with provider " + file.FileGroup.Provider.ProviderName + " file '" + path + "'");
        }
        static void _throwTemplateResolveException(PrinoraVFile file, string templateName)
        {
            _throwGlobalException(file, "Can't resolve template name '" + templateName + "'");
        }
        static void _throwNotCreatedException(PrinoraVFile file)
        {
            _throwGlobalException(file, "not yet created");
        }
        static void _throwGlobalException(PrinoraVFile file, string msg)
        {
            _throwGlobalException(file, null, msg);
        }
        /// <summary>
        /// Builds "Error on VFile Factory.Property : msg", e.g. "Error on VFile Invoice.Pdf : not
        /// yet created", and always throws, keeping innerExp as the inner exception when given.
        /// </summary>
        static void _throwGlobalException(PrinoraVFile file, Exception innerExp, string msg)
        {
            string preMsg = "Error on VFile " + file.Entity.GetFactory().Name + "." + file.Property.Name;
            if(!string.IsNullOrEmpty(msg))
                preMsg += " : " + msg;
            
            if(innerExp != null)
                throw new VallaraException(innerExp, preMsg);
            throw new VallaraException(preMsg);
        }
        
        /// <summary>
        /// Only replaces backslashes with PATH_SEPARATOR, e.g. a\b\{yyyy} becomes a/b/{yyyy}.
        /// </summary>
        static string _checkValidPath(string path)
        {
            path = path.Replace('\\', PrinoraVFileManager.PATH_SEPARATOR);
            
            return path;
        }
        /// <summary>
        /// Fallback for placeholders with no registered template. Names are compared exactly and
        /// case-sensitively, so {YYYY} falls through to the error branch.
        /// </summary>
        static string _resolveDefaultTemplate(PrinoraVFileLocationTemplateArgs args)
        {
            if (args.Name == "yyyy")
            {
                return args.DateCreate.Format("yyyy");
            }
            else if (args.Name == "yy")
            {
                return args.DateCreate.Format("yy");
            }
            else if (args.Name == "dd")
            {
                return args.DateCreate.Format("dd");
            }
            else if (args.Name == "MM")
            {
                return args.DateCreate.Format("MM");
            }
            else if (args.Name == "hh")
            {
                return args.DateCreate.Format("hh");
            }
            else if (args.Name == "mm")
            {
                return args.DateCreate.Format("mm");
            }
            else if (args.Name == "ss")
            {
                return args.DateCreate.Format("ss");
            }
            else if (args.Name == "fff")
            {
                return args.DateCreate.Format("fff");
            }
            else if (args.Name.StartsWith("prop:"))
            {
                // "prop:" reads a public property of the entity by name, ignoring case, trying
                // instance properties before static ones; { prop: Code } trims to Code.
                string name = args.Name.Substring(5).Trim();
                PropertyInfo info = args.Entity.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.GetProperty);
                if (info == null)
                {
                    info = args.Entity.GetType().GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.GetProperty);
                }
                
                if (info == null)
                {
                    // The helper always throws, so GetValue is never reached with a null info.
                    _throwTemplateResolveException(args.File, args.Name);
                }
                
                object value = info.GetValue(args.Entity, null);
                // A null value gives an empty segment and a string is used as is.
                if (value == null)
                    return string.Empty;
                else if (value is string)
                    return (string)value;
                else
                {
                    // A TypeConverter declared on the property wins over the value type's
                    // converter, and the first declared one able to produce a string is used;
                    // ToString is the last resort.
                    foreach (System.ComponentModel.TypeConverterAttribute converterAttr in info.GetCustomAttributes(typeof(System.ComponentModel.TypeConverterAttribute), true))
                    {
                        System.ComponentModel.TypeConverter conv = (System.ComponentModel.TypeConverter)Activator.CreateInstance(Type.GetType(converterAttr.ConverterTypeName));
                        
                        if (conv.CanConvertTo(typeof(string)))
                            return conv.ConvertToString(value);
                    }
                    
                    System.ComponentModel.TypeConverter tConv = System.ComponentModel.TypeDescriptor.GetConverter(value.GetType());
                    if (tConv != null && tConv.CanConvertTo(typeof(string)))
                    {
                        return tConv.ConvertToString(value);
                    }
                    else
                        return value.ToString();
                }
            }
            else if (args.Name.StartsWith("method:"))
            {
                string name = args.Name.Substring(7).Trim();
                // "method:" calls a public instance or static method taking exactly one
                // PrinoraVFileLocationTemplateArgs, matched case-sensitively. The shared args
                // object is passed with Name holding the whole placeholder, and a null result
                // gives an empty segment.
                MethodInfo info = args.Entity.GetType().GetMethod(name, new Type[] { typeof(PrinoraVFileLocationTemplateArgs) });
                
                if (info == null)
                {
                    _throwTemplateResolveException(args.File, args.Name);
                }
                
                object value = info.Invoke(args.Entity, new object[]{args});
                if (value == null)
                    return string.Empty;
                return value.ToString();
            }
            else
            {
                _throwTemplateResolveException(args.File, args.Name);
                // Unreachable because the helper always throws; it exists only so every path
                // returns a value.
                return null;
            }
        }
        #endregion Static


        #region Internal
        internal VallaraCache GetCache()
        {
            return _mainCache;
        }
        internal void RegisterCache(VallaraCache cache)
        {
            _mainCache = cache;
        }
        /// <summary>
        /// Unlike the Access methods it does not call _checkCreated, so a null Location goes to the
        /// storage as is.
        /// </summary>
        internal static string GetAbsolutePath(PrinoraVFile file)
        {
            return file.FileGroup.Storage.GetAbsolutePath(file.Location);
        }
        /// <summary>
        /// Expands the domain's PathTemplate by copying text outside braces and replacing each
        /// {name} with a registered template's output or, if none exists, with
        /// _resolveDefaultTemplate. Example: docs\{yyyy}/{prop:Id}.pdf becomes docs/, then the
        /// year, a slash, the Id value and .pdf.
        /// </summary>
        internal string ResolveLocation(PrinoraVFileLocationTemplateArgs args)
        {
            string path = PrinoraVFileManager._checkValidPath(args.File.ThisDomain.PathTemplate);
            
            StringBuilder sb = new StringBuilder();
            int i = 0;
            while (i < path.Length)
            {
                if (path[i] == '{')
                {
                    // Scans forward to the next '}'; braces do not nest, and the trimmed name
                    // makes { yyyy } equal to {yyyy}.
                    int n = i + 1;
                    while (path[n] != '}') n++;
                    
                    string name = path.Substring(i + 1, n - i - 1).Trim();
                    
                    PrinoraVFileLocationTemplate template = this.Templates[name];
                    if (template != null)
                    {
                        try
                        {
                            // One args object is reused, so Name is overwritten for each
                            // placeholder before the template runs.
                            args.Name = name;
                            sb.Append(template.Execute(args));
                        }
                        catch (Exception e)
                        {
                            // Only errors from registered templates are wrapped with the
                            // placeholder name; exceptions from _resolveDefaultTemplate pass
                            // through as thrown.
                            _throwGlobalException(args.File, e, "Error resolving '" + name + "' template");
                        }
                    }
                    else
                    {
                        args.Name = name;
                        sb.Append(_resolveDefaultTemplate(args));
                    }

                    // Resumes right after the closing brace.
                    i = n + 1;
                }
                else
                {
                    sb.Append(path[i]);
                    i++;
                }
            }

            return sb.ToString();
        }
        #endregion Internal
        #endregion Methods

        #region Properties
        public PrinoraVFileGroupCollection FileGroups
        {
            get
            {
                return _fileGroups;
            }
        }
        public PrinoraVFileLocationTemplateCollection Templates
        {
            get
            {
                return _templates;
            }
        }
        /// <summary>
        /// Used by every save and read that takes no explicit encoding; it starts as UTF-8.
        /// </summary>
        public Encoding DefaultEncoding
        {
            get
            {
                return _defaultEncoding;
            }
            set
            {
                _defaultEncoding = value;
            }
        }

        public IEnumerable<IPrinoraVFileProvider> Providers
        {
            get
            {
                return _providers.Values;
            }
        }

        public string ServiceName
        {
            get { return "PrinoraVFileManager"; }
        }

        #endregion Properties
    }
	#endregion File Manager
    
}

using System;
using System.ComponentModel;
using System.Text;
using System.Xml;
using System.Threading;
using System.Web;

using Valdaza.Kernel.Core.Core;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.ResourceManager;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Globalization;

using Valdaza.Kernel.Tools.Log;
using Valdaza.Kernel.Tools.Config;

using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Xml;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Globalization;

using Valdera.Desktop.Design;
using System.Drawing.Design;

using Valdera.Kernel.Util;
using System.Globalization;




namespace Valdaza.Kernel.Core.Resource
{
    /// <summary>
    /// Represents a resource (an VALDAZA &lt;resource .../&gt; element.)
    /// </summary>
    public class ValdazaResource : ValdazaRenderChainedElement, VallaraCustomizable, VallaraLinkedNode
    {    
    #region -------------------- Fields --------------------

        private ValdazaResourceDescriptor _descriptor;
        [NonSerialized]
        private FileEntry _fileEntry;
        private string _chain;
        private int _loadCount;
        private int _compileCount;
        private bool _markForRemoval;
        private bool _isNeedReload;
        private bool _hasChangedBeforeSaving;
        private bool _isFreshClone;
        private ValdazaResource _clone;
        private ValdazaFactory _factory;
        private ValdazaResource _nextResource;
        private bool _delayLoad;
        private VallaraHashtable _nameElementCheck;
        private VallaraTimestamp _loadHeaderStamp;
        private VallaraTimestamp _loadChildStamp;
        private VallaraTimestamp _lastCompileStamp;
        private object _designTimeHidden;
        private string _designTimeDisplayId;
        private string _designTimePreExec;

    #endregion --------------------------------------------------

    #region -------------------- Properties --------------------

        /// <summary>
        /// Returns the next resource node. This is used
        /// to chain the resource node in a linked node.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public VallaraLinkedNode NextNode
        {
            get
            {
                return _nextResource;
            }
            set
            {
                // Only ValdazaResource nodes can be chained; any other node type throws an
                // InvalidCastException.
                _nextResource = (ValdazaResource)value;
            }
        }

        /// <summary>
        /// Set the next resource node. This is used
        /// to chain the resource node in a linked node.
        /// </summary>
        public void SetNextNode( VallaraLinkedNode node )
        {
            _nextResource = (ValdazaResource)node;
        }

        /// <summary>
        /// Shared factory for the base type; it carries no tag name or prefix.
        /// </summary>
        public static Factory FACTORY = new Factory("ValdazaResource", "", "", typeof(ValdazaResource));

        [Browsable(false), ReadOnly(true)]
        public ValdazaFactory ValdazaFactory
        {
            get
            {
                return _factory;
            }
            set
            {
                _factory = value;
            }
        }

        /// <summary>
        /// Load the child element. Only records the loading time
        /// upon abstract ValdazaResource.
        /// </summary>
        public  void LoadChilds()
        {
            _loadChildStamp = new VallaraTimestamp();
        }

        /// <summary>
        /// Reload a resource header.
        /// Records the loading time, increments the load count
        /// and marks the resource as needing compilation.
        /// </summary>
        public override void Reload()
        {
            // Reload clears the reload flag but forces compilation, so the next Compile call
            // always passes its first check.
            _loadHeaderStamp = new VallaraTimestamp();
            _loadCount++;
            _isNeedReload = false;
            IsNeedCompilation = true;
            base.Reload();
        }

        /// <summary>
        /// Mark this resource is being marked for removal.
        /// This is mainly used in procedures that track
        /// resource dependancies, since a resource
        /// is dependant could be removed during
        /// procedure execution. 
        /// </summary>
        public void MarkForRemoval()
        {
            _markForRemoval = true;
        }

        /// <summary>
        /// Returns true if this resource was not
        /// marked for removal.
        /// This is mainly used in procedures that track
        /// resource dependancies, since a resource
        /// is dependant could be removed during
        /// procedure execution. 
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public bool IsValid
        {
            get
            {
                return !_markForRemoval;
            }
        }

        /// <summary>
        /// Returns true if this resource element should
        /// be reloaded from its parent because the chain
        /// should be explored again.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public bool ReloadFlag
        {
            get
            {
                // A file entry that needs reloading sets the flag for good; it stays set until a
                // reload, a compile or the setter clears it.
                if ((_fileEntry != null) && (_fileEntry.NeedsReload))
                    _isNeedReload = true;
                return _isNeedReload;
            }
            set
            {
                _isNeedReload = value;
                // Setting the flag to true also forces compilation; setting it to false leaves the
                // compilation flag as it was.
                if (_isNeedReload)
                    IsNeedCompilation = true;
            }
        }

        /// <summary>
        /// Returns true if the loading of this resource
        /// element is delayed.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public bool DelayLoad
        {
            get
            {
                return _delayLoad;
            }
            set
            {
                _delayLoad = value;
            }
        }


        public virtual bool IsDesignTimeFiltered()
        {
            return false;
        }

        /// <summary>
        /// Returns the chain level for this resource 
        /// element.
        /// </summary>
        [ReadOnly(true)]
        public string Chain
        {
            get
            {
                return _chain;
            }
            set
            {
                _chain = value;
            }
        }

        /// <summary>
        /// Returns the file entry to which this
        /// resource belong if this resource is 
        /// associated with a file entry. This 
        /// property makes sense only for loaded
        /// resources.
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public FileEntry FileEntry
        {
            get
            {
                return _fileEntry;
            }
            set
            {
                //
                // Init descriptor with the resource file context
                //
                _fileEntry = value;

                if (value.SiteName != null)
                    _descriptor.SiteName = value.SiteName;
                if (value.ThemeColor != null)
                    _descriptor.ThemeColor = value.ThemeColor;
                if (value.ThemeName != null)
                    _descriptor.ThemeName = value.ThemeName;
                if (value.Locale != null)
                    _descriptor.Locale = value.Locale;
                if (value.VersionSecondaryKey != null)
                    _descriptor.VersionSecKey = value.VersionSecondaryKey;
            }
        }

        /// <summary>
        /// Returns the resource descriptor for this
        /// resource. A resource descriptor is a container
        /// for all information needed to find or to build
        /// a resource.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public ValdazaResourceDescriptor ValdazaResourceDescriptor
        {
            get
            {
                return _descriptor;
            }
        }

        /// <summary>
        /// Returns the data source attribute that is
        /// to be inherited by child resources.
        /// This method always returns null on 
        /// resources. 
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public string DataSourceAttrib
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the fully qualified key that
        /// has been used to eventualy load this
        /// element. This key may be different from
        /// the variant returned by a call to <code>VariantKey</code>.
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public string FullKey
        {
            get
            {
                return _descriptor.FullKey;
            }
        }

        /// <summary>
        /// Returns the main key that is used by
        /// this element in an internal resolver
        /// structure.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public override string Key
        {
            get
            {
                return _descriptor.Key;
            }
        }

        /// <summary>
        /// Returns the variant key which has been used
        /// to load this element. This variant key may
        /// be <strong>different</strong> from the <code>Key</code>
        /// returned by a call to the property <code>Key</code>.
        /// 
        /// The variant key is the full variant name for
        /// this element. This is the exact variant that
        /// has been used to load this element, which
        /// could have fallen back to a parent variant,
        /// which means that the variant key returned
        /// by this method is different from the <code>Key</code>
        /// property of this object.
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public string VariantKey
        {
            get
            {
                return _descriptor.VariantKey;
            }
        }

        /// <summary>
        /// Returns the short version of the key 
        /// that has been used to eventualy load this 
        /// element. This kay may be different from the 
        /// variant returned by a call to <code>ShortVariantKey</code>.
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public string ShortFullKey
        {
            get
            {
                return _descriptor.ShortFullKey;
            }
        }

        /// <summary>
        /// Returns the localized short variant key 
        /// which has been usedto load this element.
        /// This variant key may be <strong>different</strong> 
        /// from the <code>ShortKey</code> returned by a call 
        /// to the property <code>ShortKey</code>. This variant 
        /// key is a localized version of the variant key.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public string ShortVariantKey
        {
            get
            {
                return _descriptor.ShortVariantKey;
            }
        }

        /// <summary>
        /// Returns the version secondary key to 
        /// which this resource is related.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public string VersionSecKey
        {
            get
            {
                return _descriptor.VersionSecKey;
            }
        }

        /// <summary>
        /// Returns the site name to which this
        /// resource is attached. Note that 
        /// resource linked with <code>Device</code>
        /// should be localized on a file system,
        /// but may not be valid for an embedded
        /// resource.
        /// </summary>
        [ReadOnly(true)]
        public string SiteName
        {
            get
            {
                return _descriptor.SiteName;
            }
            set
            {
                _descriptor.SiteName = value;
            }
        }

        /// <summary>
        /// Returns the location to which this
        /// resource is attached. Note that 
        /// resource linked with <code>Device</code>
        /// should be localized on a file system,
        /// but may not be valid for an embedded
        /// resource.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public string Location
        {
            get
            {
                return _descriptor.Location;
            }
            set
            {
                _descriptor.Location = value;
            }
        }

        /// <summary>
        /// Returns the type of this resource. This
        /// is the VALDAZA resource type, like layout,
        /// dictionary, style, image, etc.
        /// </summary>
        [ReadOnly(true)]
        public override string ResourceType
        {
            get
            {
                return _descriptor.Type;
            }
            set
            {
                _descriptor.ResourceType = value;
            }
        }

        #region -------------------- CountableType --------------------

        /// <summary>
        /// Type of resource  
        /// </summary>
        override public string CountableType
        {
            get { return "ValdazaResource"; }
        }
        #endregion --------------------------------------------------

        /// <summary>
        /// Returns the type of this resource. This
        /// is the VALDAZA resource type, like layout,
        /// dictionary, style, image, etc.
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public string ResType
        {
            get
            {
                return ResourceType;
            }
        }

        /// <summary>
        /// Bind a data source to resource.
        /// </summary>
        public void SetDataSource(string name, object dataSource)
        {
            SetDataSource(dataSource);
        }

        #region -------------------- ShouldCompile, Compile --------------------

        /// <summary>
        /// Return true if this resource should be compiled 
        /// </summary>
        public bool ShouldCompile()
        {
            bool      isMasterReadOnly = ValdazaServer.IsMasterReadOnlyS;
            bool      fullMasterOverload = ValdazaServer.FullMasterOverloadS;
            string    siteName = _descriptor.SiteName;
            // A null site name is treated the same as "_global", so master resources follow the
            // read-only rule below.
            if (siteName == null || siteName.Equals("_global"))
            {
                // With a read-only master, a master resource compiles only once: the first call
                // sees a compile count of 0, later calls see 1 or more and return false.
                if (isMasterReadOnly)
                {
                    if (_compileCount == 0)
                    {
                        return true;
                    }
                    else return false;
                }
                return true;
            }
            // Site resources compile only when full master overload is on or this resource is
            // overloadable in production; otherwise they keep their current compiled state.
            if (fullMasterOverload) return true;
            if (IsProductionOverloadable()) return true;
            return false;
        }

        /// <summary>
        /// Compile a resource.
        /// </summary>
        public override void Compile( ProgCompileContext compileContext, bool ignoreChild )
        {
            // Both checks run under the lock so two threads cannot both see the compilation flag
            // set and compile the same resource twice.
            lock (Lock)
            {
                // The cheap flag test comes first; ShouldCompile reads server settings and the
                // compile count.
                if (!IsNeedCompilation) return;
                if (!ShouldCompile()) return;

                base.Compile(compileContext, ignoreChild);
            }
        }

        /// <summary>
        /// Real time resource compilation.
        /// Usualy, never use this method!
        /// Use <code>Compile</code> instead.
        /// </summary>
        public override void CompileI( ProgCompileContext compileContext, bool ignoreChild )
        {
            // The stamp is taken before loading and compiling, so it marks the start of the last
            // compile, not its end.
            _lastCompileStamp = new VallaraTimestamp();
            ValdazaServer.DisplayValdazaStateLn("Compile ressource : "+FullKey);

            //
            // Make sure that the resource is actually loaded
            //
            compileContext.EnsureLoad(this, true);


            //
            // Notify the loader monitor
            //

            ValdazaLoaderMonitor  loaderMonitor;
            
            loaderMonitor = compileContext.ResourceManager.LoaderMonitor;
            if (loaderMonitor != null)
                loaderMonitor.CompileResource(GetNameOrId(ProgEvalContext.Ctx));

            // The count rises before the base compile runs, so under a read-only master a failed
            // first compile still blocks later ones through ShouldCompile.
            _compileCount++;
            if (ValdazaEnvironment.CountersEnabled)
            {
                if (compileContext.SiteName.Equals("_global"))
                {
                    compileContext.CounterAcc.DoGlobalEvent(ValdazaCounter.EVT_DO_COMPILE_RESOURCE_MASTER);
                }
                else
                {
                    compileContext.CounterAcc.DoGlobalEvent(ValdazaCounter.EVT_DO_COMPILE_RESOURCE_SITE);
                }
            }
            VallaraValdazaPerfMonitor.IncrementCompileResource(compileContext.SiteName);
            base.CompileI(compileContext, ignoreChild);
            // Cleared only after the base compile returns; if it throws, the resource stays
            // flagged for reload.
            _isNeedReload = false;
        }

        /// <summary>
        /// Kill all cache
        /// </summary>
        public override  void InvalidateCache()
        {
            ValdazaServer.DisplayValdazaStateLn("Invalidate Resource : " + FullKey);
            base.InvalidateCache();
        }

        #endregion --------------------------------------------------

        /// <summary>
        /// Returns the display name of the culture matching
        /// the language of this resource, an empty string if
        /// no language is defined, or the language itself if
        /// no culture could be built.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public string DisplayLocale
        {
            get
            {
                String   lang = Language;
                if (lang == null) return "";

                try
                {
                    String  country = LanguageCountry ;
                    // Without a country, a few languages get a default country; any other language
                    // gets an empty country and relies on the neutral culture.
                    if (country == null) 
                    {
                        if (lang.Equals("en")) country = "GB";
                        else if (lang.Equals("pt")) country = "PT";
                        else if (lang.Equals("da")) country = "DK";
                        else country = "";
                    }
                    CultureInfo     ci = new VallaraLocale(lang, country).GetCulture();
                    return ci.DisplayName;
                }
                catch (Exception)
                {
                    return lang;
                }
            }
        }

        /// <summary>
        /// Returns the string that contains the 
        /// variant string for this resource element.
        /// This variant string can be used by a
        /// variant selector.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public string VariantString
        {
            get
            {
                StringBuilder  b = new StringBuilder(100);

                // The locale is first whenever it is present; each later value is first only if
                // nothing was added before it. Example: no locale, theme "blue", device "pc" gives
                // "blue, pc".
                _addParameter(b, VallaraString.NullIfEmpty(DisplayLocale), true);
                _addParameter(b, ThemeName, b.Length == 0);
                _addParameter(b, ThemeColor, b.Length == 0);
                _addParameter(b, Device, b.Length == 0);
                _addParameter(b, Version, b.Length == 0);
                return b.ToString();
            }
        }
        private void _addParameter( StringBuilder builder, string str, bool first)
        {
            // Null and empty values are skipped without a separator, so missing parameters never
            // leave a stray ", ".
            if (string.IsNullOrEmpty(str)) return;

            if (!first)
            {
                builder.Append(", ");
            }
            builder.Append(str);
        }

        /// <summary>
        /// Returns a string that represents this resource
        /// element.
        /// </summary>
        public override string ToString()
        {
            string       s;
            
            s = ResourceType + " : " + GetName(null);
            
            StringBuilder b = new StringBuilder();

            _addParameter(b, Language, b.Length == 0);
            _addParameter(b, ThemeName, b.Length == 0);
            _addParameter(b, ThemeColor, b.Length == 0);
            _addParameter(b, Device, b.Length == 0);
            _addParameter(b, Version, b.Length == 0);
            String str = VersionSecKey;
            // Of the secondary keys, only "upload" is shown, so uploaded copies can be told apart
            // in logs.
            if ((str != null) && (str.Equals("upload")))
            {
                _addParameter(b, str, b.Length==0);
            }
            // The parenthesised part is added only when at least one parameter exists, e.g.
            // "layout : main (fr, blue)".
            if (b.Length > 0) s = s + " (" + b.ToString () + ")";

            return s;
        }

        /// <summary>
        /// Returns a string that represents this resource
        /// element.
        /// </summary>
        public string ToSDString()
        {
            string s;

            s = ResourceType + " : " + GetName(null);

            StringBuilder b = new StringBuilder();

            // For layout, dictionary and style types the name prefix is replaced by a localized
            // label; any other type keeps the "type : name" form.
            if (ResourceType.Equals(ValdazaResourceStrings.LAYOUT_RESOURCE))
            {
                _addParameter(b, ThemeName, b.Length == 0);
                _addParameter(b, ThemeColor, b.Length == 0);

                s = EngineLocalizedStringsBase.THEME_STRING + " : " + b.ToString() + ".";
            }

            else if (ResourceType.Equals(ValdazaResourceStrings.DICTIONARY_RESOURCE))
            {
                // A dictionary that is a theme object is shown by its theme; any other dictionary
                // is shown by name and language.
                if (IsThemeObject())
                {
                    _addParameter(b, ThemeName, b.Length == 0);
                    _addParameter(b, ThemeColor, b.Length == 0);

                    s = EngineLocalizedStringsBase.THEME_STRING + " : " + b.ToString() + ".";
                }
                else
                {
                    _addParameter(b, Language, b.Length == 0);

                    s = EngineLocalizedStringsBase.DICT_STRING + " : " + GetName(null) + " / " + b.ToString();
                }
            }

            else if (ResourceType.Equals(ValdazaResourceStrings.STYLE_RESOURCE))
            {
                _addParameter(b, ThemeName, b.Length == 0);
                _addParameter(b, ThemeColor, b.Length == 0);

                s = EngineLocalizedStringsBase.STYLE_STRING + " : " + b.ToString() + ".";
            }

            return s;
        }
        
        /// <summary>
        /// Put the representation of an element in a log stream.
        /// </summary>
        /// <param name="shortMode">Select the short mode</param>
        /// <param name="log">The log stream.</param>
        public void ToString( bool shortMode, LogHelper log )
        {
            if (!shortMode)
            {
                log.Append(30, "Key"); log.AppendLn( Key );
                log.Append(30, "Var Key : "); log.AppendLn( VariantKey );
                log.Append(30, "Load"); log.AppendLn( ""+_loadCount );
                log.Append(30, "Compile"); log.AppendLn( ""+_compileCount );
                log.Append(30, "Delay"); log.AppendLn(""+_delayLoad );
                log.Append(30, "IsNeed"); log.AppendLn( ""+_isNeedReload );
                log.Append(30, "LoadHeaderStamp"); log.AppendLn(""+_loadHeaderStamp );
                log.Append(30, "LoadChildStamp"); log.AppendLn(""+_loadChildStamp );
                log.Append(30, "LastCompileStamp"); log.AppendLn(""+_lastCompileStamp );
            }
            else
            {
                log.Append("Load: "); log.Append(10, ""+_loadCount);
                log.Append( "Comp: "); log.Append(10, ""+_compileCount);
                log.Append("Delay: "); log.Append(10, ""+_delayLoad);
                log.Append("NeedRel: "); log.Append(10, "" + _isNeedReload);
                log.Append("NeedComp: "); log.Append(10, "" + IsNeedCompilation);
                log.Append("Key : "); log.Append(50, Key);
                log.Append("Var Key : "); log.Append(100, VariantKey);
                log.NewLine();
            }
        }

        /// <summary>
        /// Number of times this resource has been loaded
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public int LoadCount
        {
            get
            {
                return _loadCount;
            }
            set
            {
                _loadCount =  value;
            }
        }

        /// <summary>
        /// Returns the number of time this resource has been
        /// compiled. This number is incremented each time
        /// a <code>CompileI</code> returns.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public  int CompileCount
        {
            get
            {
                return _compileCount;
            }
        }

        /// <summary>
        /// Returns the language value associated with this resource.
        /// </summary>
        [ReadOnly(true)]
        public string Language
        {
            get { return _descriptor.Language; }
        }

        /// <summary>
        /// Returns the language country associated with this resource.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public string LanguageCountry
        {
            get { return _descriptor.LanguageCountry; }
        }

        /// <summary>
        /// Returns the language variant associated with this resource.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public string LanguageVariant
        {
            get { return _descriptor.LanguageVariant; }
        }

        /// <summary>
        /// Returns the device value associated with this resource.
        /// </summary>
        [ReadOnly(true)]
        public string Device
        {
            get { return _descriptor.Device; }
            set { _descriptor.Device = value; }
        }

        /// <summary>
        /// Returns the version value associated with this resource.
        /// </summary>
        [ReadOnly(true)]
        public string Version
        {
            get { return _descriptor.Version; }
            set { _descriptor.Version = value; }
        }

        /// <summary>
        /// Returns the theme name value associated with this resource.
        /// </summary>
        [ReadOnly(true)]
        public string ThemeName
        {
            get { return _descriptor.ThemeName; }
            set { _descriptor.ThemeName = value; }
        }

        /// <summary>
        /// Returns the theme color value associated with this resource.
        /// </summary>
        [ReadOnly(true)]
        public string ThemeColor
        {
            get { return _descriptor.ThemeColor; }
            set { _descriptor.ThemeColor = value; }
        }

        /// <summary>
        /// Returns the locale value associated with this resource.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public string Locale
        {
            get { return _descriptor.Locale; }
            set { _descriptor.Locale = value; }
        }

        /// <summary>
        /// Sets the name of this resource.
        /// </summary>
        public override string Name
        {
            // The name is also kept in the descriptor so that the keys built from it follow the
            // renamed element.
            set
            {
                base.Name = value;
                _descriptor.ResourceName = value;
            }
        }

        /// <summary>
        /// Returns false if it is impossible to perform direct identifier
        /// evaluation in the post loading process exprssion. This is meaningful
        /// as soon as expression are performed during the loading process.
        /// </summary>
        public virtual bool MayDoDirectPostLoad()
        {
            return true;
        }

        /// <summary>
        /// Tests for similarity regardless of the address.
        /// </summary>
        public bool valdazaEquals(object obj)
        {
            // Two resources are alike when their descriptors are equal, even if they are different
            // objects.
            if (!(obj is ValdazaResource)) return false;
            ValdazaResource      entry = ((ValdazaResource)obj);
            if (this.ValdazaResourceDescriptor.Equals(entry.ValdazaResourceDescriptor)) return true;
            return false;
        }

        /// <summary>
        /// Return an element property.
        /// </summary>
        public string GetProperties( string pName )
        {
            return _descriptor.GetProperties(pName);
        }

        /// <summary>
        /// Begin rendering of this resource element.
        /// </summary>
        public ValdazaRenderResult BeginRender( RenderingContext ctx, DeviceElement elm )
        {
            return ValdazaRenderResult.Ok;
        }

        /// <summary>
        /// End rendering of this resource element.
        /// </summary>
        public ValdazaRenderResult EndRender( RenderingContext ctx, DeviceElement elm )
        {
            return ValdazaRenderResult.Ok;
        }


        /// <summary>
        /// Checks first for the existence of the uniqueness of the element
        /// and if it does not exist, stores the name on the hashtable _nameElementCheck,
        /// otherwise throws an exception.
        /// </summary>
        public void CheckNameUniq( String name )
        {
            if (!ValdazaEnvironment.CheckElementId)
                return;

            // The table exists only when element id checking was on at construction, so turning
            // the check on later does not take effect for this resource.
            if (_nameElementCheck != null)
            {
                // A name counts as used once it is stored; the same name given twice throws.
                if (_nameElementCheck[name] != null)
                    throw new VallaraException("Element name are not uniq in this context: "+name);

                _nameElementCheck[name] = VallaraBoolean.True;
            }
        }


        /// <summary>
        /// Called from the XML renderer
        /// </summary>
        public  bool GetHiddenFlag(ProgEvalContext ctx)
        {
            // With no design-time hidden value the last argument applies; GetDesignTimeHidden also
            // reads a null value as true.
            return ValdazaElement.GetBooleanValue(_designTimeHidden, ctx, true);
        }

        /// <summary>
        /// Called from the XML renderer
        /// </summary>
        public string GetDisplayId(ProgEvalContext ctx)
        {
            string  displayId;

            displayId = ValdazaElement.GetStringValue(_designTimeDisplayId, ctx);
            // Falls back to the element's own name or id when no display id expression is set or
            // it evaluates to null.
            if (displayId == null)
            {
                displayId = GetNameOrId(ctx);
            }
            return displayId;
        }

        /// <summary>
        /// If this resource has changed through a save operation. This flag
        /// is mainly used during finalization (compile), in order to cause
        /// effective reload of <code>RootLinkNode</code> chains after resources
        /// have been saved or created.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public bool HasChangedBeforeSaving 
        { 
            get { return _hasChangedBeforeSaving; }
            set { _hasChangedBeforeSaving = value; }
        }

        /// <summary>
        /// Delete the file associated to this resource. The resource
        /// if destroyed and marked for removing, and the physical file
        /// is moved to the site deleted directory.
        /// </summary>
        public void DeleteFile()
        {
            // Only resources that came from, or were saved to, a file can be deleted.
            if (_fileEntry == null)
                throw new VallaraException(ResourceManager.ResourceLocalizedStringsBase.ERR_RESOURCE_WITHOUT_FILE);

            _fileEntry.RemoveFileEntry();
        }

        /// <summary>
        /// Save this resource to an existing file.
        /// </summary>
        public void SaveResource(ValdazaWorld world)
        {
            SaveResource(world, null, false , false);
        }

        /// <summary>
        /// Save a resource to an existing file or
        /// to a new location.
        /// </summary>
        public  void SaveResource(ValdazaWorld world, string path)
        {
            SaveResource(world, path, false, false);
        }

        /// <summary>
        /// Save a resource to an existing file or
        /// to a new location.
        /// </summary>
        public void SaveResource(ValdazaWorld world, string path, bool isBackup, bool isChain)
        {
            //
            // Create actual file
            //

            if (_fileEntry == null)
            {

                // A resource with no file entry can be saved only to an explicit path.
                if (path == null)
                    throw new VallaraException("SaveResource : path is null, & no file entry");

                // The new entry gets the path, and the path is then set to null so SaveFileEntry
                // writes to that entry's own location rather than a second target.
                _fileEntry = new FileEntry(path, null);
                _fileEntry.AddResource(this);
                // As chain resource, UpdateXml returns the inner child element instead of the
                // wrapper.
                if (isChain) _fileEntry.ChainResource = this;
                path = null;
            }

            //
            // Save the resource
            //

            _fileEntry.SaveFileEntry(world, path, isBackup);

            // A backup copy leaves the fresh-clone state unchanged, so the resource still counts
            // as unsaved.
            if (!isBackup)
            {
                _fileEntry.IsFreshClone = false;
                IsFreshClone = false;
            }
        }

        /// <summary>
        /// Update a resource XML document structure.
        /// This is called each time that this element or some contents 
        /// has got a property update or wants to be saved.
        /// This result document is the ath where the &lt;ressource .../&gt;
        /// element has been parsed.
        /// </summary>
        public override void UpdateXml(ValdazaWorld world, XmlDocument doc, XmlNode parentNode, string subResourceType, string prefix, string classPrefix)
        {
            // The prefixes given by the caller are ignored and replaced by the resource prefix and
            // the type's class prefix.
            prefix      = ValdazaResourceStrings.RESOURCE_PREFIX_SHORT;
            classPrefix = world.GetResourceFactory(ResourceType).ClassPrefix;
            base.UpdateXml(world, doc, parentNode, subResourceType, prefix, classPrefix);
        }

        /// <summary>
        /// Update this resource XML structure from it
        /// properties.
        /// </summary>
        public XmlElement UpdateXml( ValdazaWorld world, XmlDocument doc )
        {
            string         prefix = ValdazaResourceStrings.RESOURCE_PREFIX_SHORT;
            string         resPrefix = world.GetResourceFactory(ResourceType).ResourcePrefix;
            string         classPrefix = world.GetResourceFactory(ResourceType).ClassPrefix;
            XmlElement     resElement;
            XmlElement     resChildElement;

            resElement = doc.CreateElement(prefix, ResourceType, prefix);
            resElement.SetAttribute(ValdazaResourceStrings.ATTR_NAME, Identifier);
            resChildElement = doc.CreateElement(resPrefix, ResourceType, resPrefix);
            // The inner element goes into the wrapper only when there is no chain resource. This
            // needs a file entry; with none, a NullReferenceException is thrown.
            if (_fileEntry.ChainResource == null) resElement.AppendChild(resChildElement);
            base.UpdateXml( world, doc, resElement, resChildElement, ResourceType, resPrefix, classPrefix);
            if (_fileEntry.ChainResource == null) return resElement;
            return resChildElement;
        }

        /// <summary>
        /// Returns true if his resource is a fresh
        /// clone of an original resource.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public  bool IsFreshClone 
        { 
            get { return _isFreshClone; }
            set { _isFreshClone = value; }
        }

        /// <summary>
        /// Returns true if this resource is editable
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public override bool IsResourceEditable
        {
            get
            {
                return true;
            }
        }

        private  void  _init()
        {
            if (ValdazaEnvironment.CheckElementId)
                _nameElementCheck = new VallaraHashtable();

            _loadCount    = 0;
            _compileCount = 0;
            _descriptor = new ValdazaResourceDescriptor();
            // Reads the type before the descriptor type setter has run on it, so it comes from the
            // descriptor just created.
            _descriptor.ResourceType = ResourceType;
            // A new resource starts flagged for reload, so it is loaded before its first use.
            _isNeedReload = true;
        }

        /// <summary>
        /// Returns an identifier for this class. It is either the ressource definition,
        /// or the file path where it has been loaded for uploaded resource.
        /// </summary>
        override public string UniqId
        {
            get
            {
                return Identifier;
            }
        }

    #endregion -------------------- Properties --------------------

        public object Clone()
        {
            return Clone(null);
        }

        /// <summary>
        /// Attribute that stores the resource clone
        /// linked to this live resource.
        /// </summary>
        public ValdazaResource ResourceClone
        {
            get { return _clone; }
            set { _clone = value; }
        }


        /// <summary>
        /// Update this resource from a clone.
        /// </summary>
        public override void UpdateFromClone(ValdazaResource clone)
        {
            base.UpdateFromClone(clone);

            // After changes are taken from a clone, the resource no longer counts as changed
            // before saving.
            _hasChangedBeforeSaving = false;
        }

        /// <summary>
        /// Clone this Resource and associate the clone to a parentElement
        /// </summary>
        public override object Clone(ValdazaElement parentElement)
        {
            ValdazaResource   clone = (ValdazaResource)base.Clone(parentElement);

            // The clone gets its own descriptor, so later changes to site, theme or version on
            // either copy do not affect the other.
            clone._descriptor  = (ValdazaResourceDescriptor)_descriptor.Clone();
            // The clone has no file entry until it is saved, so SaveResource on it needs a path.
            // The compile count is not reset, so a clone of a compiled master resource may still
            // be blocked by ShouldCompile.
            clone._fileEntry   = null;
            clone._loadCount   = 0;
            clone._markForRemoval = false;
            // As in _init, a clone starts out needing a reload.
            clone._isNeedReload = true;
            clone._hasChangedBeforeSaving = false;
            clone._isFreshClone = true;
            return clone;
        }


        /// <summary>
        /// Update this resource from a string
        /// </summary>
        public void UpdateFromString( ValdazaResourceManager rm, string xmlString )
        {
            XmlDocument   doc = new XmlDocument();

            doc.LoadXml(xmlString);
            UpdateFromXmlNode(rm, doc.DocumentElement);
        }

        /// <summary>
        /// Update this resource from an Xml node
        /// </summary>
        public void UpdateFromXmlNode( ValdazaResourceManager rm, XmlNode node )
        {
            XmlNode             resourceNode;
            XmlNode             resourceChildsNode;               
            String              name;

            //
            // Unconditionaly remove all childs
            // if a child have been marked as delay-loaded.
            //

            UnconditionalResetChild();

            name = node.Name;
            // A node whose name contains "resource" is the outer wrapper, so the real resource
            // element is its first child and the children start one level deeper; any other node
            // is taken as the resource element itself.
            if (name.IndexOf("resource") >= 0)
            {
                resourceNode = node.FirstChild;
                resourceChildsNode = null;
                if (resourceNode != null)
                    resourceChildsNode = resourceNode.FirstChild;
            }
            else
            {
                resourceNode = node;
                resourceChildsNode = node.FirstChild;
            }

            ValdazaResourceParser    parser = rm.Parser;

            // The children node may be null when a resource wrapper has no inner element; the
            // parser receives it as is together with the resource node.
            parser.LoadResourceChilds(this, this, _descriptor.Type, resourceChildsNode, resourceNode );
        }

        /// <summary>
        /// Resource constructor
        /// </summary>
        public ValdazaResource(Factory factory, object parent): base(factory, parent)
        {
            _init();
        }


        /// <summary>
        /// If usual hidden flag is actually used during design time
        /// </summary>
        [ReadOnly(true), Category("DesignTime"), Browsable(false), TypeConverterAttribute(typeof(VallaraBooleanConverter))]
        public  object DesignTimeHidden
        {
            get
            {
                return _designTimeHidden;
            }
            set
            {
                _designTimeHidden = value;
            }
        }

        /// <summary>
        /// Resource.GetDesignTimeHidden.
        /// </summary>
        public  bool GetDesignTimeHidden()
        {
            // With no value set, a resource is hidden at design time by default.
            if (_designTimeHidden == null) return true;
            return VallaraBoolean.Unbox(_designTimeHidden);
        }

        /// <summary>
        /// DesignTimeDisplayId CSharp code
        /// </summary>
        [ReadOnly(true), Category("DesignTime"), Browsable(false)]
        public  string DesignTimeDisplayId
        {
            get
            {
                return _designTimeDisplayId;
            }
            set
            {
                _designTimeDisplayId = value;
            }
        }

        /// <summary>
        /// Resource.GetDesignTimeDisplayId.
        /// </summary>
        public  string GetDesignTimeDisplayId()
        {
            return _designTimeDisplayId;
        }

        private DesignTimeDisplayModeEnum? _designTimeDisplayMode = null;

        /// <summary>
        /// DesignTimeDisplayMode CSharp code
        /// </summary>
        [ReadOnly(true), Category("DesignTime"), Browsable(false), TypeConverterAttribute(typeof(VallaraNullEnumConverter))]
        public DesignTimeDisplayModeEnum? DesignTimeDisplayMode
        {
            get
            {
                return _designTimeDisplayMode;
            }
            set
            {
                _designTimeDisplayMode = value;
            }
        }

        /// <summary>
        /// Resource.GetDesignTimeDisplayMode.
        /// </summary>
        public DesignTimeDisplayModeEnum? GetDesignTimeDisplayMode()
        {
            // An unset mode is reported as Standard, so this method never returns null despite the
            // nullable type.
            if (!_designTimeDisplayMode.HasValue) return DesignTimeDisplayModeEnum.Standard;
            return _designTimeDisplayMode.Value;
        }

        /// <summary>
        /// Code executed before the element during design time
        /// </summary>
        [ReadOnly(true), Category("DesignTime"), Browsable(false)]
        public  string DesignTimePreExec
        {
            get
            {
                return _designTimePreExec;
            }
            set
            {
                _designTimePreExec = value;
            }
        }

        /// <summary>
        /// Resource.GetDesignTimePreExec.
        /// </summary>
        public  string GetDesignTimePreExec()
        {
            return _designTimePreExec;
        }


        /// <summary>
        /// Compile the expressions of this resource.
        /// </summary>
        protected override void CompileExpression( ProgCompileContext compileContext)
        {
            base.CompileExpression(compileContext);
        }

        /// <summary>
        /// Propagate a UI operation to all children,
        /// using the specified parameter and potentialy be given
        /// an expression context to map parent expression to the
        /// receiving element parent.
        /// </summary>
        public override bool PropagateOperationToExpression(VallaraOperation operation, VallaraOperationParameter parameter)
        {
            bool          result = true;

            result = result && base.PropagateOperationToExpression(operation, parameter);
            return result;
        }


        /// <summary>
        /// Returns the resolver if this resource element can be used as a symnbol
        /// resolver.
        /// </summary>
        public virtual IResolve Resolver
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Get the timestamp of the last loading header operation.
        /// </summary>
        public VallaraTimestamp LastLoadingHeaderDate
        {
            get
            {
                return _loadHeaderStamp;
            }
        }

        public class Factory : ValdazaRenderChainedElement.Factory
        {
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                LocaleProperty = new VallaraValdazaProperty(this, "locale", "language", VallaraString.DefaultDomain);
                DeviceProperty = new VallaraValdazaProperty(this, "device", "device", VallaraString.DefaultDomain);
                VersionProperty = new VallaraValdazaProperty(this, "version", "version", VallaraString.DefaultDomain);
                ThemeNameProperty = new VallaraValdazaProperty(this, "themeName", "themeName", VallaraString.DefaultDomain);
                ThemeColorProperty = new VallaraValdazaProperty(this, "themeColor", "themeColor", VallaraString.DefaultDomain);
                DesignTimeHiddenProperty = new VallaraValdazaProperty(this, "designTimeHidden", "designTimeHidden", VallaraBoolean.DefaultDomain);
                DesignTimeDisplayIdProperty = new VallaraValdazaProperty(this, "designTimeDisplayId", "designTimeDisplayId", VallaraString.DefaultDomain);
                DesignTimeDisplayModeProperty = new VallaraValdazaProperty(this, "designTimeDisplayMode", "designTimeDisplayMode", VallaraCSharpEnum.Domain.MakeDomain(typeof(DesignTimeDisplayModeEnum), true)); ;
                DesignTimePreExecProperty = new VallaraValdazaProperty(this, "designTimePreExec", "designTimePreExec", VallaraString.DefaultDomain);
            }

    #region -------------------- ValdazaProperty-s --------------------

            /// <summary>
            /// Locale property
            /// </summary>
            public readonly VallaraValdazaProperty LocaleProperty;

            /// <summary>
            /// Device property
            /// </summary>
            public readonly VallaraValdazaProperty DeviceProperty;

            /// <summary>
            /// Version property
            /// </summary>
            public readonly VallaraValdazaProperty VersionProperty;

            /// <summary>
            /// Theme name property
            /// </summary>
            public readonly VallaraValdazaProperty ThemeNameProperty;

            /// <summary>
            /// Theme color property
            /// </summary>
            public readonly VallaraValdazaProperty ThemeColorProperty;

            /// <summary>
            /// DesignTimeHidden VALDAZA property
            /// </summary>
            public readonly VallaraValdazaProperty DesignTimeHiddenProperty;

            /// <summary>
            /// DesignTimeDisplayId VALDAZA property
            /// </summary>
            public readonly VallaraValdazaProperty DesignTimeDisplayIdProperty;

            /// <summary>
            /// Display mode of the element.
            /// </summary>
            public readonly VallaraValdazaProperty DesignTimeDisplayModeProperty;

            /// <summary>
            /// DesignTimePreExec VALDAZA property
            /// </summary>
            public readonly VallaraValdazaProperty DesignTimePreExecProperty;
    #endregion --------------------------------------------------

            /// <summary>
            /// This factory is abstract and cannot be edited; only subclasses create concrete
            /// resources.
            /// </summary>
            public override bool IsAbstract => true;

            public override bool IsEditEnabled => false;

            public override VallaraSerializableObject CreateObject(object parent)
            {
                // Always throws, since an abstract resource cannot be built directly.
                throw new VallaraException(" class");
            }

        }
    }
}

using System.Globalization;

namespace Valdera.Kernel.Util
{
    /// <summary>
    /// Typed accessor for the localized system messages, loaded from the
    /// Valdera.Kernel.System.VallaraSystemStrings resource.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class VallaraSystemStrings
    {

        static global::System.Resources.ResourceManager _resourceManager;

        static global::System.Globalization.CultureInfo _resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        protected internal VallaraSystemStrings()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            // Lazy creation without a lock; a race can build two managers, and both read the same
            // resources, so the strings returned are the same.
            get
            {
                if (object.ReferenceEquals(_resourceManager, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Valdera.Kernel.System.VallaraSystemStrings", typeof(VallaraSystemStrings).Assembly);
                    _resourceManager = temp;
                }
                return _resourceManager;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            // Null means that lookups follow the current UI culture of the thread.
            get
            {
                return _resourceCulture;
            }
            set
            {
                _resourceCulture = value;
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'DataSourceCreateError'.
        /// </summary>
        internal static string DataSourceCreateError
        {
            // GetString returns null when the key is missing from every culture that falls back.
            get
            {
                return ResourceManager.GetString("DataSourceCreateError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'DataSourceDeleteError'.
        /// </summary>
        internal static string DataSourceDeleteError
        {
            get
            {
                return ResourceManager.GetString("DataSourceDeleteError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'FatalOvpError'.
        /// </summary>
        internal static string FatalOvpError
        {
            get
            {
                return ResourceManager.GetString("FatalOvpError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'FileCopyError'.
        /// </summary>
        internal static string FileCopyError
        {
            get
            {
                return ResourceManager.GetString("FileCopyError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'FileDeleteError'.
        /// </summary>
        internal static string FileDeleteError
        {
            get
            {
                return ResourceManager.GetString("FileDeleteError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'FileDeleteRelativeError'.
        /// </summary>
        internal static string FileDeleteRelativeError
        {
            get
            {
                return ResourceManager.GetString("FileDeleteRelativeError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'FileDeleteRootError'.
        /// </summary>
        internal static string FileDeleteRootError
        {
            get
            {
                return ResourceManager.GetString("FileDeleteRootError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'FolderCreateError'.
        /// </summary>
        internal static string FolderCreateError
        {
            get
            {
                return ResourceManager.GetString("FolderCreateError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'InvalidFileType'.
        /// </summary>
        internal static string InvalidFileType
        {
            get
            {
                return ResourceManager.GetString("InvalidFileType", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'InvalidMailServerReply'.
        /// </summary>
        internal static string InvalidMailServerReply
        {
            get
            {
                return ResourceManager.GetString("InvalidMailServerReply", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'IOError'.
        /// </summary>
        internal static string IOError
        {
            get
            {
                return ResourceManager.GetString("IOError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'MissingRegistryValue'.
        /// </summary>
        internal static string MissingRegistryValue
        {
            get
            {
                return ResourceManager.GetString("MissingRegistryValue", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'NoViewer'.
        /// </summary>
        internal static string NoViewer
        {
            get
            {
                return ResourceManager.GetString("NoViewer", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'ParseError'.
        /// </summary>
        internal static string ParseError
        {
            get
            {
                return ResourceManager.GetString("ParseError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'ProcessFailed'.
        /// </summary>
        internal static string ProcessFailed
        {
            get
            {
                return ResourceManager.GetString("ProcessFailed", _resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the formatted resource string for 'XmlError'.
        /// </summary>
        internal static string XmlError
        {
            get
            {
                return ResourceManager.GetString("XmlError", _resourceCulture);
            }
        }
    }
}

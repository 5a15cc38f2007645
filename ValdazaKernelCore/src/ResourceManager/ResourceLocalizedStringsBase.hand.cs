namespace Valdaza.Kernel.Core.ResourceManager
{
    using System.ComponentModel;
    using System.Diagnostics;
    using System.CodeDom.Compiler;
    using System.Globalization;
    using System.Resources;
    
    [GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.0.0.0")]
    [DebuggerNonUserCode]
    internal class ResourceLocalizedStringsBase
    {
        private static ResourceManager _resourceManager;

        private static CultureInfo _resourceCulture;

        protected internal ResourceLocalizedStringsBase()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(_resourceManager, null))
                {
                    ResourceManager temp = new ResourceManager("Valdaza.Kernel.Core.ResourceManager.ResourceLocalizedStringsBase", typeof(ResourceLocalizedStringsBase).Assembly);
                    _resourceManager = temp;
                }
                return _resourceManager;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return _resourceCulture;
            }
            set
            {
                _resourceCulture = value;
            }
        }

        #region Properties

        internal static string ERR_BAD_DATASOURCE
        {
            get
            {
                return ResourceManager.GetString("ERR_BAD_DATASOURCE", _resourceCulture);
            }
        }

        internal static string ERR_BAD_FORMAT
        {
            get
            {
                return ResourceManager.GetString("ERR_BAD_FORMAT", _resourceCulture);
            }
        }

        internal static string ERR_CANT_FIND_TAG
        {
            get
            {
                return ResourceManager.GetString("ERR_CANT_FIND_TAG", _resourceCulture);
            }
        }

        internal static string ERR_CANT_FIND_TAG_INCHILD
        {
            get
            {
                return ResourceManager.GetString("ERR_CANT_FIND_TAG_INCHILD", _resourceCulture);
            }
        }

        internal static string ERR_CANT_INIT
        {
            get
            {
                return ResourceManager.GetString("ERR_CANT_INIT", _resourceCulture);
            }
        }

        internal static string ERR_FACTORY_MISSING
        {
            get
            {
                return ResourceManager.GetString("ERR_FACTORY_MISSING", _resourceCulture);
            }
        }

        internal static string ERR_FAILED_ALLOC_RES
        {
            get
            {
                return ResourceManager.GetString("ERR_FAILED_ALLOC_RES", _resourceCulture);
            }
        }

        internal static string ERR_FILE_ATTRIBUTE_MANDATORY
        {
            get
            {
                return ResourceManager.GetString("ERR_FILE_ATTRIBUTE_MANDATORY", _resourceCulture);
            }
        }

        internal static string ERR_INTERNAL_ERROR
        {
            get
            {
                return ResourceManager.GetString("ERR_INTERNAL_ERROR", _resourceCulture);
            }
        }

        internal static string ERR_INVALID_XMLDOC
        {
            get
            {
                return ResourceManager.GetString("ERR_INVALID_XMLDOC", _resourceCulture);
            }
        }

        internal static string ERR_MISSING_DESC
        {
            get
            {
                return ResourceManager.GetString("ERR_MISSING_DESC", _resourceCulture);
            }
        }

        internal static string ERR_MISSING_ID
        {
            get
            {
                return ResourceManager.GetString("ERR_MISSING_ID", _resourceCulture);
            }
        }

        internal static string ERR_MISSING_INTERNAL
        {
            get
            {
                return ResourceManager.GetString("ERR_MISSING_INTERNAL", _resourceCulture);
            }
        }

        internal static string ERR_MISSING_RESOURCE
        {
            get
            {
                return ResourceManager.GetString("ERR_MISSING_RESOURCE", _resourceCulture);
            }
        }

        internal static string ERR_RESOURCE_WITHOUT_FILE
        {
            get
            {
                return ResourceManager.GetString("ERR_RESOURCE_WITHOUT_FILE", _resourceCulture);
            }
        }

        internal static string ERR_RESOURCE_CORRUPT
        {
            get
            {
                return ResourceManager.GetString("ERR_RESOURCE_CORRUPT", _resourceCulture);
            }
        }

        internal static string ERR_RESOURCE_CORRUPT_TITLE
        {
            get
            {
                return ResourceManager.GetString("ERR_RESOURCE_CORRUPT_TITLE", _resourceCulture);
            }
        }

        #endregion
    }
}

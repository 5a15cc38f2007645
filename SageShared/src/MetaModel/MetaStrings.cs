using System;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.ComponentModel;
using System.Diagnostics;
using System.CodeDom.Compiler;



namespace Sage.Shared.MetaModel
{
    /// <summary>
    /// Strongly-typed resource class for strings.
    /// </summary>
    [GeneratedCode("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.0.0.0"), DebuggerNonUserCode]
    internal class MetaStringsBase
    {
        #region Member Variables

        private static System.Resources.ResourceManager _resourceManager;
        private static System.Globalization.CultureInfo _resourceCulture;

        protected internal MetaStringsBase()
        {
        }
        #endregion Member Variables

        #region Properties

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if( object.ReferenceEquals(_resourceManager, null) )
                {
                    _resourceManager = new System.Resources.ResourceManager("Sage.Shared.MetaModel.MetaStringsBase", typeof(MetaStringsBase).Assembly);
                }

                return _resourceManager;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return _resourceCulture; }
            set { _resourceCulture = value; }
        }
        internal static string IdentityViewConfigurationNodeDisplayName { get { return ResourceManager.GetString("IdentityViewConfigurationNodeDisplayName", _resourceCulture); } }
        internal static string InstanceNotFound { get { return ResourceManager.GetString("InstanceNotFound", _resourceCulture); } }
        internal static string ModelEntityNotFound { get { return ResourceManager.GetString("ModelEntityNotFound", _resourceCulture); } }
        internal static string NoDomainForType { get { return ResourceManager.GetString("NoDomainForType", _resourceCulture); } }
        internal static string PackageNotFound { get { return ResourceManager.GetString("PackageNotFound", _resourceCulture); } }
        internal static string PropertyNotFound { get { return ResourceManager.GetString("PropertyNotFound", _resourceCulture); } }
        #endregion Properties

    }




    internal sealed class MetaStrings : MetaStringsBase
    {
        internal static string InstanceNotFound(string name, string value)
        {
            return String.Format(MetaStringsBase.InstanceNotFound, name, value);
        }
        internal static string PackageNotFound(string name)
        {
            return String.Format(MetaStringsBase.PackageNotFound, name);
        }
        internal static string NoDomainForType(Type type)
        {
            return String.Format(MetaStringsBase.NoDomainForType, type.FullName);
        }
        internal static string ModelEntityNotFound(string name)
        {
            return String.Format(MetaStringsBase.ModelEntityNotFound, name);
        }
        internal static string PropertyNotFound(string name)
        {
            return String.Format(MetaStringsBase.PropertyNotFound, name);
        }
    }
}

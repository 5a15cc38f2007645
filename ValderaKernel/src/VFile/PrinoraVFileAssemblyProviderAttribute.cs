using Sage.Common.Tools.Plugins;

namespace Valdera.Kernel.VFile
{
    /// <summary>
    /// [PRINORA plugin task] Declare an assembly as a "provider of vfile".  <br/>
    /// Plugins manager detect this attribute and load the assembly in plugin specific directory.
    /// </summary>
    public class PrinoraVFileAssemblyProviderAttribute : SctPluginAssemblyAttribute
    {
        /// <summary>
        /// Declares the assembly as a file provider for every platform the base attribute allows by
        /// default.
        /// </summary>
        public PrinoraVFileAssemblyProviderAttribute()
        { }

        public PrinoraVFileAssemblyProviderAttribute(SctPluginAssemblyAttribute.PlatformEnum platform)
            : base(platform)
        { }
    }
}

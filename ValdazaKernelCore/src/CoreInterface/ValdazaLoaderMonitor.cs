/*
 * Declares callbacks that a loader reports to as it registers directories and loads, delays or
 * compiles named resources. Because it extends IEngineExtender, every implementation is also an
 * engine extender.
 */
namespace Valdaza.Kernel.Core.CoreInterface
{
    using Valdaza.Kernel.Core.FileManager;
    using Valdera.Kernel.Expressions;
    using Valdaza.Kernel.Core;
    using Valdaza.Kernel.Core.ResourceManager;
    using Valdaza.Kernel.Core.Resource;
    using Valdera.Kernel.Collections;
    using Valdaza.Kernel.Core.Server;
    using Valdera.Kernel.Security;

    /// <summary>
    /// Monitors the loading of resources by a loader manager.
    /// </summary>
    public interface ValdazaLoaderMonitor : IEngineExtender
    {
        void RegisterDirectory(string directoryName);
        void LoadResource(string resourceName);
        void DelayLoadResource(string resourceName);
        void CompileResource(string resourceName);
    }
}

/*
 * Builds a single process-wide service container on first use and registers the cache layer's
 * services in it. Each service is registered as a factory delegate: a file manager, configuration,
 * logging, relay and main-manager providers, and five monitor services. Creation is refused when
 * the shared SctServiceContainer already holds a non-null configuration service. Instance reads
 * the volatile field and calls the initializer only while the field is still null.
 */
using System.Runtime.CompilerServices;

using Sage.Common.Tools.Configuration;
using Sage.Common.Tools.Log;
using Sage.Common.Tools.Services;

using Valdera.Kernel.Core;
using Valdera.Kernel.Core.MonitorService;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Diagnostics.MonitorService;
using Valdera.Kernel.Meta.AppFabric.MonitorService;
using Valdera.Kernel.Proxy;
using Valdera.Kernel.Services;
using Valdera.Kernel.Sql.MonitorService;
using Valdera.Kernel.VFile;

namespace Valdera.Kernel.Meta
{
    public abstract class PrinoraServiceContainer
    {
        protected PrinoraServiceContainer() { }

        /// <summary>
        /// Initialize the container components for PRINORA
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void InitPrinoraServiceContainer()
        {
            // Synchronized on a static method locks on the class's Type object. A second caller
            // that was waiting returns here once the first has finished.
            if (_serviceContainer != null)
                return;

            if (SctServiceContainer.Instance.HasService<ISctConfigurationService>())
            {
                // If the container reports the service but GetService returns null, initialization
                // goes ahead.
                ISctConfigurationService oldConfigurationService = SctServiceContainer.Instance.GetService<ISctConfigurationService>();
                // Only IFC or PRINORA can initialize the it's own container
                if (oldConfigurationService != null)
                    throw new VallaraException("SERVICE_CONTAINER : A configuration service was already declared (type = " + oldConfigurationService.GetType().FullName+ ")");
            }

            // This is a new container named "CacheContainer", separate from
            // SctServiceContainer.Instance. Only the delegates are stored, so none of the services
            // is built in this method.
            ISctServiceContainer container = new SctServiceContainer("CacheContainer");
            container.RegisterWellKnownService<IPrinoraVFileManagerService>(() => new PrinoraVFileManager());
            container.RegisterWellKnownService<ISctConfigurationService>(() => new VallaraConfiguration());
            container.RegisterWellKnownService<ISctLogService>(() => new PrinoraLogService());
            container.RegisterWellKnownService<IPrinoraRelayProviderService>(() => new PrinoraCacheContainer.RelayProviderService());
            container.RegisterWellKnownService<IPrinoraMainManagerProviderService>(() => new PrinoraCacheContainer.MainManagerProviderService());

            // Register de monitor services
            container.RegisterWellKnownService<PrinoraSqlMonitorService>(() => new PrinoraSqlMonitorService());
            // SQL, cache, locker and user monitors are registered under their concrete class, so
            // lookups must use those class types.
            container.RegisterWellKnownService<PrinoraCacheMonitorService>(() => new PrinoraCacheMonitorService());
            // The AppFabric monitor is registered under its interface, unlike the other monitors,
            // so callers must ask for IPrinoraAppFabricMonitorService.
            container.RegisterWellKnownService<IPrinoraAppFabricMonitorService>(() => new PrinoraAppFabricMonitorService());
            container.RegisterWellKnownService<PrinoraLockerMonitorService>(() => new PrinoraLockerMonitorService());
            container.RegisterWellKnownService<PrinoraUserMonitorService>(() => new PrinoraUserMonitorService());
            // The field is assigned only after every registration. A thread taking the unlocked
            // path in Instance therefore never sees a half-filled container.
            _serviceContainer = container;
        }

        /// <summary>
        /// Volatile makes a container published by one thread visible to the null check in other
        /// threads without taking the lock.
        /// </summary>
        private static volatile ISctServiceContainer _serviceContainer;
        public static ISctServiceContainer Instance
        {
            get
            {
                // The first access initializes the container. The creation itself runs under
                // the initialization lock.
                if (_serviceContainer == null)
                {
                    // Several threads can reach this call together. The synchronized method's own
                    // null check makes all but the first return without building anything.
                    InitPrinoraServiceContainer();
                }

                return _serviceContainer;
            }
        }
    }
}

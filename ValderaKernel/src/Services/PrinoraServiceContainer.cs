/*
 * Stores services in a System.ComponentModel.Design.ServiceContainer keyed by the generic type
 * argument. GetService looks there first; on a miss it asks the ServiceResolver event and
 * registers any non-null answer through AddService, so later lookups of that type are served from
 * the container without raising the event again. The container name only appears in log messages.
 */
using System.ComponentModel.Design;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Services
{
    public class PrinoraServiceContainer : IPrinoraServiceContainer
    {
	    #region FIELDS
        private ServiceContainer _container;
        private string _name;
        #endregion 

        #region OBJECT LIFECYCLE
        internal PrinoraServiceContainer() : this("Default")
        { 
        }

        internal PrinoraServiceContainer(string containerName)
        {
            _container = new ServiceContainer();
            _name = containerName;

            VallaraLog.Info("SERVICE_CONTAINER", "Service container '" + _name + "' initialized");
        }
        #endregion

        #region PUBLIC METHODS
        public ServiceType GetService<ServiceType>() where ServiceType: IPrinoraService
        {
            ServiceType result = (ServiceType)_container.GetService(typeof(ServiceType));

            if (result == null)
            {
                // Try to get the service via event
                if (ServiceResolver != null)
                {
                    // If several handlers are attached, the delegate call returns the value of the
                    // last handler. A result that is not a ServiceType makes the cast throw.
                    result = (ServiceType)this.ServiceResolver(typeof(ServiceType));
                    if (result != null)
                        this.AddService<ServiceType>((ServiceType)result);
                }
            }
            return result; 
        }

        public void AddService<ServiceType>(ServiceType service) where ServiceType: IPrinoraService
        {
            VallaraLog.Info("SERVICE_CONTAINER", "Registering service '" + service.ServiceName + "', type = " + typeof(ServiceType).FullName + ", container = " + _name);
            // ServiceContainer.AddService throws if a service is already registered for this type.
            // Reading service.ServiceName above means a null service fails before anything is
            // registered.
            _container.AddService(typeof(ServiceType), service);
        }
        #endregion

        #region EVENT
        public event ServiceResolverEventHandler ServiceResolver;
        #endregion
    }
}

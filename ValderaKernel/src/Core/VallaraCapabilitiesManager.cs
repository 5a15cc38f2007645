using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Reflection;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Capabilities allow to relieve any dependency from Kernel
    /// on some modules.
    /// This class stores the current versions of capabilites defined as interfaces
    /// </summary>
    public sealed class VallaraCapabilitiesManager
    {
        private VallaraCapabilitiesManager()
        {

        }

        /// <summary>
        /// Keyed by capability interface type; registering the same type again replaces the earlier
        /// object.
        /// </summary>
        static readonly VallaraHashtable _capabilitiesMap = new VallaraHashtable();

        /// <summary>
        /// Capabilities allow to relieve any dependency from Kernel
        /// on some modules
        /// </summary>
        public static void RegisterCapabilities(Type type, object capabilities)
        {
            // The object must implement or derive from the key type, so callers can cast what
            // GetCapabilities returns.
            if (!type.IsAssignableFrom(VallaraReflect.GetObjectType(capabilities)))
            {
                throw new VallaraException("cannot register capabilities: type mismatch");
            }
            lock (_capabilitiesMap.SyncRoot)
            {
                _capabilitiesMap[type] = capabilities;
            }
        }

        /// <summary>
        /// Throws rather than returning null when nothing is registered for the type.
        /// </summary>
        public static object GetCapabilities(Type type)
        {
            lock (_capabilitiesMap.SyncRoot)
            {
                object capabilities = _capabilitiesMap[type];
                if (capabilities == null)
                {
                    throw new VallaraException("capabilities not found for type " + type.Name);
                }
                return capabilities;
            }
        }
    }
}

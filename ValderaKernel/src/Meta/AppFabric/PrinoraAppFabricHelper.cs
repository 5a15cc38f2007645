/*
 * Lazily fetches the cache-server driver from PrinoraSqlDriversManager once, using a
 * double-checked lock, and throws if no driver is available.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Sql.Drivers.Interface;
using Valdera.Kernel.Sql.Drivers;

namespace Valdera.Kernel.Meta.AppFabric
{
    public static class PrinoraAppFabricHelper
    {
        private static IPrinoraDriverForAppFabric _driver;
        public static IPrinoraDriverForAppFabric Driver
        {
            get
            {
                if (_driver == null)
                {
                    lock (_lockForInit)
                    {
                        if (_driver == null)
                        {
                            _driver = PrinoraSqlDriversManager.Instance.AppFabric;

                            // When the manager returns null, _driver stays null and the exception
                            // is thrown. The next access takes the lock and tries again instead of
                            // caching the failure.
                            if (_driver == null)
                                throw new VallaraException("Could not initialize the driver for AppFabric - plug in missing ? ");
                        }
                    }
                }

                return _driver;
            }
        }
        private static object _lockForInit = new object();
    }
}

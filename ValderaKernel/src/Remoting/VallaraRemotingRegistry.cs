/*
 * Maps resolver ids to resolvers so that VallaraRemoteReference can turn a deserialized key back
 * into an object. Resolvers are held through WeakReference, so registering one does not keep it
 * alive. Each access to the table locks on its SyncRoot.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Remoting
{
    public sealed class VallaraRemotingRegistry
    {

        private static readonly VallaraHashtable _resolvers = new VallaraHashtable();

        private VallaraRemotingRegistry()
        {

        }

        /// <summary>
        /// Throws when the id was never registered or has been unregistered, and separately when
        /// the resolver has been garbage-collected while its entry remains.
        /// </summary>
        private static IVallaraRemotingResolver _findResolver(String resolverId)
        {
            lock (_resolvers.SyncRoot)
            {
                WeakReference weakReference = (WeakReference)_resolvers[resolverId];
                if (weakReference == null)
                    throw new VallaraException("Resolver not found: " + resolverId);
                IVallaraRemotingResolver resolver = (IVallaraRemotingResolver)weakReference.Target;
                if (resolver == null)
                    throw new VallaraException("Resolver has gone away: " + resolverId);
                return resolver;
            }
        }

        public static Object Resolve(String resolverId, VallaraRemoteKey key)
        {
            // The lock is released before the resolver's Resolve runs, so slow resolution does not
            // block registration or other lookups.
            return _findResolver(resolverId).Resolve(key);
        }

        public static void RegisterResolver(String resolverId, IVallaraRemotingResolver resolver)
        {
            lock(_resolvers.SyncRoot)
            {
                // Replaces any resolver already registered under the same id.
                _resolvers[resolverId] = new WeakReference(resolver);
            }

        }

        public static void UnregisterResolver(String resolverId)
        {
            lock(_resolvers.SyncRoot)
            {
                _resolvers.Remove(resolverId);
            }

        }

    }
}

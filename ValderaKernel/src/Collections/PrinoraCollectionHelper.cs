/*
 * Enforces per-collection threading rules. A collection's own MultiThreadAccessChecking, when set,
 * overrides the global VerifyCollections switch. Read-only collections reject modifying calls.
 * Other collections may be used off their owner thread only while VallaraLock reports their
 * SyncRoot as synchronized.
 */
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Collections
{
    internal static class PrinoraCollectionHelper
    {
        internal static void CheckThreading(IPrinoraCollectionThreadSafe coll)
        {
            // Checks as a non-read-only, non-modifying access, so only thread ownership is tested.
            CheckThreading(coll, false, false);
        }

        internal static void CheckThreading(IPrinoraCollectionThreadSafe coll, bool isReadOnly, bool modifies)
        {
            if (coll.MultiThreadAccessChecking.HasValue)
            {
                if (coll.MultiThreadAccessChecking.Value == false) return;
            }
            else if (PrinoraCoreConfigContainer.VerifyCollections == false)
                return;

            // Read-only collections skip the owner-thread test entirely, so any thread may read
            // them.
            if (isReadOnly)
            {
                if (modifies)
                    throw new VallaraException("attempt to modify read-only " + coll.GetType().Name);
            }
            else if (!(VallaraCurrentThread.ThreadId == coll.OwnerThreadId))
            {
                if (VallaraLock.IsSynchronized(coll.SyncRoot)) return;
                throw new VallaraException("invalid multi-thread access to : " + coll.GetType().Name);
            }
        }
    }
}

/*
 * Internal contract for a collection that exposes an owner thread id as a long, an object to lock
 * on, and an access-checking setting that can also be left unset as null.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Collections 
{
    internal interface IPrinoraCollectionThreadSafe
    {
        long                                    OwnerThreadId{get;}
        object                                  SyncRoot{get;}
        bool?                                   MultiThreadAccessChecking{get;set;}
    }
}

/*
 * Disposable unit of work: creates instances, commits, or executes returning a service result.
 */
using System;

namespace Sage.Shared.MetaModel
{
    public interface IMetaTransaction : IDisposable
    {
        IMetaInstance CreateInstance(IMetaEntityDomain entity);
        void Commit();
        MetaServiceResult Execute();
    }
}

/*
 * Resolves domains by .NET type and entity domains by name.
 */
using System;

namespace Sage.Shared.MetaModel
{
    public interface IMetaModel
    {
        IMetaDomain LookupDomain(Type type);
        IMetaEntityDomain LookupEntityDomain(string name);
    }
}

/*
 * A named domain for collection values that exposes its element domain.
 */
namespace Sage.Shared.MetaModel
{
    public interface IMetaCollectionDomain : IMetaDomain, IMetaNamed
    {
        IMetaDomain ElementDomain { get; }
    }
}

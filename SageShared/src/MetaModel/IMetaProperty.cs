/*
 * A named property with its value domain and read-only, identity, required and composition flags.
 */
namespace Sage.Shared.MetaModel
{
    public interface IMetaProperty : IMetaNamed
    {
        IMetaDomain Domain { get; }
        bool IsReadOnly { get; }
        bool IsPrimaryIdentity { get; }
        bool IsRequired { get; }
        bool IsCompositionLink { get; }
    }
}

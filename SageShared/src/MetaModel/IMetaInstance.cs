/*
 * An entity instance, known to callers only by its identity string.
 */
namespace Sage.Shared.MetaModel
{
    public interface IMetaInstance
    {
        string IdentityValue { get; }
    }
}

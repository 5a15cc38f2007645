/*
 * Common naming contract: a logical name and a display name.
 */
namespace Sage.Shared.MetaModel
{
    public interface IMetaNamed
    {
        string Name { get; }
        string DisplayName { get; }
    }
}

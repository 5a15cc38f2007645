/*
 * Cursor yielding identity values and descriptions, advanced by MoveNext.
 */
namespace Sage.Shared.MetaModel
{
    public interface IMetaIdentityEnumerator
    {
        bool MoveNext();
        string CurrentIdentityValue { get; }
        string CurrentDescription { get; }
    }
}

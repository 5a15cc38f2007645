/*
 * Supplies a VallaraMainManager on request.
 */
namespace Valdera.Kernel.Meta
{
    public interface IVallaraMainManagerProvider
    {
        VallaraMainManager GetMainManager();
    }
}

/*
 * Declares a sealed class with no state and one public parameterless constructor.
 */
namespace Valdera.Kernel.Core.Scheduler
{
    public sealed class PrinoraTaskScheduler
    {
        public PrinoraTaskScheduler() { }
    }
}

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Marks the factories of the kernel's own system classes (sequences, diagnostics, domain
    /// descriptors …), as opposed to application classes.
    /// </summary>
    public interface IPrinoraSystemFactory
    {
    }
}

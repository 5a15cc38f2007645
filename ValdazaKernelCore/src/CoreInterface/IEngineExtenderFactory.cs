namespace Valdaza.Kernel.Core.CoreInterface
{
    /// <summary>
    /// Provides engine extenders for a given context.
    /// </summary>
    public interface IEngineExtenderFactory
    {
        /// <summary>
        /// The param is untyped and read according to contextName.
        /// </summary>
        IEngineExtender GetExtender(string contextName, object param);
    }
}

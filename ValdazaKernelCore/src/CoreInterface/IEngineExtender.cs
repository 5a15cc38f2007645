namespace Valdaza.Kernel.Core.CoreInterface
{
    /// <summary>
    /// Marks the objects that extend the engine (server, session, rendering context, resource
    /// manager, binding); an IEngineExtenderFactory hands them out per context.
    /// </summary>
    public interface IEngineExtender
    {
    }
}

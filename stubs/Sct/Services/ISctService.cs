// Stand-in for the outside Sct framework (Sage.Common.Tools): only the members that the parts call.
namespace Sage.Common.Tools.Services
{
    /// <summary>A service kept in an ISctServiceContainer.</summary>
    public interface ISctService
    {
        string ServiceName { get; }
    }

    /// <summary>Services found by type; GetService(Type) returns null for a type not registered.</summary>
    public interface ISctServiceContainer : System.IServiceProvider
    {
        T GetService<T>();
        void AddService<T>(T service);
        bool HasService<T>();
        void RegisterWellKnownService<T>(System.Func<T> factory);
        System.Collections.Generic.IEnumerable<System.Type> RegisteredTypes { get; }
    }

    /// <summary>An object that gives access to a service container.</summary>
    public interface ISctServiceContainerProvider
    {
        ISctServiceContainer ServiceContainer { get; }
    }
}

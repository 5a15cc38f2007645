// Stand-in for the outside Sct framework (Sage.Common.Tools): only the members that the parts call.
using Sage.Common.Tools.Services;

namespace Sage.Common.Tools.Network
{
    /// <summary>Where the application runs: a unique id of the location and its base url.</summary>
    public interface ISctLocationService : ISctService
    {
        string GetUniqLocationId();
        string BaseUrl { get; }
    }
}

// Stand-in for the outside Sct framework (Sage.Common.Tools): only the members that the parts call.
namespace Sage.Common.Tools.Base
{
    public static class StringHelper
    {
        public static string EmptyIfNull(string value)
        {
            return value ?? string.Empty;
        }
    }
}

// Stand-in for the outside Sct framework (Sage.Common.Tools): only the members that the parts call.
using System;
using Sage.Common.Tools.Services;

namespace Sage.Common.Tools.Log
{
    /// <summary>The log that framework code writes to.</summary>
    public interface ISctLogService : ISctService
    {
        void Debug(string msg);
        void Info(string title, string msg);
        void Warning(string title, string msg);
        void Exception(Exception ex);
    }
}

/*
 * Logging sink taking an event name and detail at three severities, plus exceptions.
 */
using System;

namespace Sage.Shared.MetaModel
{
    public interface IMetaLogger
    {
        void LogInfo(string evt, string detail);
        void LogWarning(string evt, string detail);
        void LogError(string evt, string detail);
        void LogException(Exception ex);
    }
}

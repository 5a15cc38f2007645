using System;
using Sage.Common.Tools.Services ;
using Sage.Common.Tools.Log ;

namespace Valdera.Kernel.Core
{

  /// <summary>
  /// Adapter routing the ISctLogService calls to VallaraLog, with each method passing its arguments
  /// straight through.
  /// </summary>
  internal class PrinoraLogService : ISctLogService
  {
    #region ISctLogService Members

    public void Debug(string msg)
    {
      VallaraLog.Debug(msg);
    }

    public void Info(string title, string msg)
    {
      VallaraLog.Info(title, msg);
    }

    public void Warning(string title, string msg)
    {
      VallaraLog.Warning(title, msg);
    }

    public void Exception(Exception ex)
    {
      VallaraLog.Exception(ex);
    }

    #endregion

    #region ISctService Members

    public string ServiceName
    {
      // This service gives no name and always returns null.
      get { return null; }
    }

    #endregion
  }
}

/*
 * Read-only holder for the collection parsed from a service reply; only this assembly can
 * construct it.
 */
namespace Valdera.Kernel.Service
{
  using Valdera.Kernel.Core;
  using Valdera.Kernel.Collections;
  
  public class VallaraServiceResponse : VallaraObject
  {
    private VallaraCollection _results;

    // CONSTRUCTOR
    internal VallaraServiceResponse(VallaraCollection results)
    {
      _results = results;
    }

    // PUBLIC METHODS
    public VallaraCollection Results
    {
      get
      {
        return _results;
      }
    }

  }
}

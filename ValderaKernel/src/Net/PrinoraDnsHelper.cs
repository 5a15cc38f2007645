/*
 * Resolves IP addresses to host names with Dns.GetHostEntry and caches every answer, failures
 * included, in a static table that only grows. A cached address is answered without a new DNS
 * query. When ResolveHostnames is off, Lookup returns the address text instead.
 */
namespace Valdera.Kernel.Net
{
using System;
using System.Collections;
using System.Net;
using Valdera.Kernel.Core;

public class PrinoraDnsHelper
{  
  private static Hashtable _result;
  private static string RES_UNKNOW;

  static PrinoraDnsHelper()
  {
    _result=new Hashtable();
    RES_UNKNOW="**unknow**";
  }

  public static string Lookup(IPAddress ip)
  {
    if (!PrinoraNetConfigContainer.ResolveHostnames) return ip.ToString();

    if (_result.ContainsKey(ip))
    {
      string value = (string)_result[ip];
      // A cached failure comes back as null, the same as a fresh failure.
      if (value == RES_UNKNOW) return null;

      return value;
    }


    IPHostEntry hostentry=null;
    try
    { hostentry=Dns.GetHostEntry(ip);
    }
    catch(Exception) {}

    if (hostentry==null)
    {
        _result[ip]=RES_UNKNOW;
        return null;
    }

    _result[ip]=hostentry.HostName;

    return hostentry.HostName;
  }
}

public class PrinoraNetConfigContainer : VallaraConfiguration.AbstractConfigContainer
{

static internal bool  ResolveHostnames=false;

private static PrinoraNetConfigContainer ConfigContainer = new PrinoraNetConfigContainer();

protected override void InitConfig()
{

// The flag stays false until this method runs, and it becomes true when the key is absent.
ResolveHostnames=Sage.Common.Tools.Configuration.SctConfiguration.GetBooleanValue(
         VallaraConfigurationKeys.DnsResolveHostnames
         ,true) ;

}

}

}

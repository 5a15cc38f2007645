/*
 * Holds proxy, relay-preload and multicast settings as static fields that can be read directly.
 * Each field starts with a built-in value, and InitConfig replaces it with the configured one. No
 * value is range-checked, so whatever the configuration returns is stored.
 */
namespace Valdera.Kernel.Proxy 
{
using Valdera.Kernel.Core;

public class PrinoraProxyConfigContainer  : VallaraConfiguration.AbstractConfigContainer 
{
/// <summary>
/// The public fields can also be assigned from elsewhere, and InitConfig overwrites them whenever
/// it runs.
/// </summary>
public  static int  WindowSize=100;

public  static int  RelayAutoPreloadPropertiesSegmentSize=1000;

public  static int  RelayAutoPreloadPropertiesThreshold=10;

public  static bool RelayAutoPreloadPropertiesEnabled=false;

static internal bool MonitorClientPerformances=false;
static internal bool UseRemoteSessions=true;
static internal int  TickFactor=3;
static internal int  RefreshMillis=2000;
static public   bool PublishCallback=false;
static public   bool UseObservers=false;
static internal string  MulticastListeningGroup=@"224.100.0.1";
static internal int  MulticastListeningPort=9050;
static internal string MulticastFilter="Default";
static internal bool TseFilter=true;


/// <summary>
/// This static instance is built during type initialization, and nothing in this class reads it.
/// </summary>
private static PrinoraProxyConfigContainer ConfigContainer=new PrinoraProxyConfigContainer();

protected override void InitConfig ()
{
    // This key alone is read through SctConfiguration rather than VallaraConfiguration.
    WindowSize=Sage.Common.Tools.Configuration.
        SctConfiguration.GetIntValue(VallaraConfigurationKeys.ProxyWindowSize, 100);

    // Each read passes the same default as the field initializer, 1000 here. A missing key
    // therefore leaves the value the field already had.
    RelayAutoPreloadPropertiesSegmentSize=
        VallaraConfiguration.GetIntValue(VallaraConfigurationKeys.RelayAutoPreloadPropertiesSegmentSize
                                     ,1000) ;

    RelayAutoPreloadPropertiesThreshold=
        VallaraConfiguration.GetIntValue(VallaraConfigurationKeys.RelayAutoPreloadPropertiesThreshold
                                     ,10);

    RelayAutoPreloadPropertiesEnabled=
        VallaraConfiguration.GetBooleanValue(VallaraConfigurationKeys.RelayAutoPreloadPropertiesEnabled
                                         ,false) ;

    MonitorClientPerformances=
        VallaraConfiguration.GetBooleanValue
        (VallaraConfigurationKeys.ProxyMonitorPerformancesClient,false); 

    UseRemoteSessions=
     VallaraConfiguration.GetBooleanValue(VallaraConfigurationKeys.ProxyUseSessions,true);

    TickFactor=VallaraConfiguration.GetIntValue(VallaraConfigurationKeys.ProxyTickFactor,3);

    RefreshMillis=VallaraConfiguration.GetIntValue(VallaraConfigurationKeys.ProxyRefreshMillis,2000);

    PublishCallback=VallaraConfiguration.GetBooleanValue(VallaraConfigurationKeys.ProxyCallbackEnabled,false);

    UseObservers=VallaraConfiguration.GetBooleanValue(VallaraConfigurationKeys.ProxyObserversEnabled,false);

    MulticastListeningGroup=VallaraConfiguration.GetStringValue(VallaraConfigurationKeys.ProxyMulticastGroup,"224.100.0.1");

    MulticastFilter=VallaraConfiguration.GetStringValue(VallaraConfigurationKeys.ProxyMulticastFilter,"Default");
    
    TseFilter=VallaraConfiguration.GetBooleanValue(VallaraConfigurationKeys.ProxyMulticastTSEFilter,true);

    MulticastListeningPort=VallaraConfiguration.GetIntValue(VallaraConfigurationKeys.ProxyMulticastPort,9050);
}   

}
}

/*
 * Reads the proxy port and host name from configuration once, on first use of the class, passing
 * 8102 and localhost as defaults. The service name is fixed.
 */
using Sage.Common.Tools.Configuration;

namespace Eai.Services.Declarations.Model.Main
{
	public static class EdiRemoteServiceRegistration
	{
		// Récupération du configuration file : Remote Service Registration

        public static readonly int DefaultPort = SctConfiguration.GetIntValue("Proxy.Server.Port", 8102);
        public static readonly string HostName = SctConfiguration.GetStringValue("Proxy.Server.Hostname", "localhost");
        public static readonly string ServiceName = "Eai.Services.Declarations";
	}
}

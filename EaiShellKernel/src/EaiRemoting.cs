using System;
using Sage.Common.Tools.Configuration;

namespace Eai.Shell.Kernel
{
	/// <summary>
	/// Client side of the agents the running program serves over .NET Remoting TCP, on the program's
	/// remoting server port (settings Proxy.Server.Hostname and Proxy.Server.Port, as the remote
	/// services use). The caller registers its TCP client channel first.
	/// </summary>
	public static class EaiRemoting
	{
		/// <summary>
		/// Proxy to the agent of the given interface type published under the given URI.
		/// </summary>
		public static object CreateClientAgent(Type type, string uri)
		{
			string host = SctConfiguration.GetStringValue("Proxy.Server.Hostname", "localhost");
			int port = SctConfiguration.GetIntValue("Proxy.Server.Port", 8102);
			return Activator.GetObject(type, "tcp://" + host + ":" + port + "/" + uri);
		}
	}
}

using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using Eai.Shell.Adaptor;
using Eai.Shell.Model;
using Eai.Shell.Model.Main;
using Eai.Shell.Model.Shared;
using Eai.Shell.Bizlog.Main;

namespace Eai.Shell.Desktop.Services
{
	/// <summary>
	/// The shell's agent for the outside callers (the adaptor manager and the shell utility adaptor),
	/// served with the services' agents on the program's remoting server.
	/// </summary>
	internal class EaiShellUtilityAdaptorAgent : MarshalByRefObject, IEaiShellUtilityAdaptorAgent
	{
		/// <summary>
		/// Opens the remoting server (Proxy.Server.Hostname and Port) and publishes this agent; called
		/// once the services have registered their agents, since the manager takes its answer as the
		/// sign that the program is up.
		/// </summary>
		public static void Register()
		{
			IDictionary properties = new Hashtable();
			properties["name"] = "tcp-server-" + EaiRemoteServiceRegistration.DefaultPort;
			properties["port"] = EaiRemoteServiceRegistration.DefaultPort;
			properties["bindTo"] = EaiRemoteServiceRegistration.HostName;
			BinaryServerFormatterSinkProvider formatter = new BinaryServerFormatterSinkProvider();
			formatter.TypeFilterLevel = TypeFilterLevel.Full;
			ChannelServices.RegisterChannel(new TcpServerChannel(properties, formatter), false);
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(EaiShellUtilityAdaptorAgent), IEaiShellAdaptorAgentRegistration.Uri, WellKnownObjectMode.Singleton);
		}

		/// <summary>The shell's own services use neither the application's nor the portal's info.</summary>
		public void Initialize(EaiApplicationInfo applicationInfo, EaiPortalInfo portalInfo)
		{
		}

		public void TestAlive(string name)
		{
			if (name != Environment.GetEnvironmentVariable("USERNAME"))
				throw new Exception();
		}

		public bool RetrieveFormTvaConfig()
		{
			IEaiSharedManager shared = EaiCacheContainer.MainManager.SharedManager;
			return shared.RetrieveFormTvaConfig(shared.DefaultSagePortalUrl());
		}
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using Eai.Shell.Adaptor;

namespace Backend.Tests.Adaptors
{
    /// <summary>
    /// Serves test agents over TCP remoting where the adaptors look for the program's agents (the
    /// test App.config's Proxy.Server.Hostname/Port). The server channel is registered once per
    /// process, under the name the kernel's PrinoraRemotingHelper gives its own, so either reuses the
    /// other's; Dispose withdraws the agents, freeing their URIs.
    /// </summary>
    internal sealed class AgentServer : IDisposable
    {
        private readonly List<MarshalByRefObject> _agents = new List<MarshalByRefObject>();

        public AgentServer Serve(MarshalByRefObject agent, string uri)
        {
            lock (typeof(AgentServer))
            {
                string port = ConfigurationManager.AppSettings["Proxy.Server.Port"];
                if (ChannelServices.GetChannel("tcp-server-" + port) == null)
                {
                    IDictionary properties = new Hashtable();
                    properties["name"] = "tcp-server-" + port;
                    properties["port"] = int.Parse(port);
                    properties["bindTo"] = ConfigurationManager.AppSettings["Proxy.Server.Hostname"];
                    BinaryServerFormatterSinkProvider formatter = new BinaryServerFormatterSinkProvider();
                    formatter.TypeFilterLevel = TypeFilterLevel.Full;
                    ChannelServices.RegisterChannel(new TcpServerChannel(properties, formatter), false);
                }
            }
            RemotingServices.Marshal(agent, uri);
            _agents.Add(agent);
            return this;
        }

        public void Dispose()
        {
            foreach (MarshalByRefObject agent in _agents)
                RemotingServices.Disconnect(agent);
        }
    }

    /// <summary>The program's shell utility agent: answers the manager's liveness check.</summary>
    internal sealed class ShellAgent : MarshalByRefObject, IEaiShellUtilityAdaptorAgent
    {
        public void Initialize(EaiApplicationInfo applicationInfo, EaiPortalInfo portalInfo) { }
        public void TestAlive(string name) { }
        public bool RetrieveFormTvaConfig() { return false; }
    }
}

/*
 * Holds the remoting name of the archives agent, which ArchiveAdaptor passes to
 * EaiRemoting.CreateClientAgent when connecting.
 */
using System;
using System.Net.Sockets;
using System.Security.Permissions;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

using Eai.Shell.Adaptor;

namespace Eai.Services.Archives.Adaptor{
  // Fournit les informations d'enregistrement du composant serveur
	public class IArchivesAdaptorAgentRegistration{
    /// <summary>
    /// Read only when _initAgent reconnects, after the TCP client channel is registered.
    /// </summary>
    public static readonly string Uri = "ArchivesAdaptorAgent";
	}
}

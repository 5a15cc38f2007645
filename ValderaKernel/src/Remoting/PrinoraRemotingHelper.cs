/*
 * Creates TCP server channels for .NET Remoting and publishes service types on them, either on a
 * given port or on a callback port picked from configuration. AllocateCallbackTcpServerChannel
 * chooses the port and hands off to AllocateTcpServerChannel, which keeps one channel per port,
 * found by name, and registers the service type on it. The first callback port that works is
 * cached in _callBackPort and exposed by CallBackPort, so every later callback service is
 * published on that same port.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Remoting
{
    public class PrinoraRemotingHelper
    {
        internal static string LOGGING_EVT = "REMOTING";

        public static int CallBackPort
        {
            get { return _callBackPort; }
        }
        /// <summary>
        /// Stays -1 until a callback allocation succeeds; after that it pins all callback services
        /// to that port.
        /// </summary>
        private static int _callBackPort = -1;


        /// <summary>
        /// Perform all necessary steps in client to create and register the TCP bidirectionnal channel 
        /// </summary>
        /// <param name="serviceType">type of the service</param>
        /// <param name="serviceUrl">URL name of the service</param>
        /// <param name="port">port to use</param>
        internal static void AllocateTcpServerChannel(Type serviceType, string serviceUrl, int port)
        {
            AllocateTcpServerChannel(serviceType, serviceUrl, port, null, WellKnownObjectMode.Singleton);
        }


        /// <summary>
        /// Perform all necessary steps in client to create and register the TCP bidirectionnal channel 
        /// </summary>
        /// <param name="serviceType">type of the service</param>
        /// <param name="serviceUrl">URL name of the service</param>
        /// <param name="port">port to use</param>
        internal static void AllocateTcpServerChannel(Type serviceType, string serviceUrl, int port, IServerChannelSinkProvider provider, WellKnownObjectMode objectMode)
        {
            // The name is derived from the port, so a second service on the same port finds and
            // shares the channel that the first one registered.
            string channelName = _getCallbackChannelName(port);

            //Configure remoting object to give exception detail when faults are handled
            if (RemotingConfiguration.CustomErrorsMode != CustomErrorsModes.Off)
                RemotingConfiguration.CustomErrorsMode = CustomErrorsModes.Off;

            // The same properties feed both the formatter sink provider and the channel
            // constructor.
            IDictionary channelProperties = new Hashtable();
            channelProperties["port"] = port;
            channelProperties["name"] = channelName;

            //Set up type filtering to Full : Allow serializing/deserializing lightweight objects
            BinaryServerFormatterSinkProvider serverProv = new BinaryServerFormatterSinkProvider(channelProperties, null);
            serverProv.TypeFilterLevel = TypeFilterLevel.Full;
            // An extra provider, when given, is chained after the binary formatter sink.
            if (provider != null)
                serverProv.Next = provider;

            // If a channel with this name already exists, the provider built above is never used
            // and the existing channel keeps its own sinks.
            TcpServerChannel serverChannel = (TcpServerChannel)ChannelServices.GetChannel(channelName);

            if (serverChannel == null)
            {
                serverChannel = new TcpServerChannel(channelProperties, serverProv);
                // Creating or registering the channel fails when the port is already in use, and
                // the range loop below relies on that exception to move on to the next port.
                ChannelServices.RegisterChannel(serverChannel, false);
            }

            // This runs on every call, even when the channel was reused, so several service types
            // can share one port.
            RemotingConfiguration.RegisterWellKnownServiceType(serviceType, serviceUrl, objectMode);
            VallaraLog.Info("ProxyLayer", "Public service " + serviceType.Name + " at url " + serviceUrl + " on port " + port);
        }

        private static string _getCallbackChannelName(int port)
        {
            return "tcp-server-" + port;
        }


        internal static int AllocateCallbackTcpServerChannel(Type serviceType, string serviceUrl)
        {
            return AllocateCallbackTcpServerChannel(serviceType, serviceUrl, null, WellKnownObjectMode.Singleton);
        }

        internal static int AllocateCallbackTcpServerChannel(Type serviceType, string serviceUrl, WellKnownObjectMode objectMode)
        {
            return AllocateCallbackTcpServerChannel(serviceType, serviceUrl, null, objectMode);
        }

        /// <summary>
        /// Picks the port in one of three ways, in this order: the port cached from an earlier
        /// success; the single CallbackListeningPort when no range is configured; or the first port
        /// of the range that works. For example, with range "9000-9002" and port 9000 busy, it
        /// tries 9000 and silently fails, then publishes on 9001, caches 9001 and returns it.
        /// </summary>
        internal static int AllocateCallbackTcpServerChannel(Type serviceType, string serviceUrl, IServerChannelSinkProvider provider, WellKnownObjectMode objectMode)
        {
            int portInt;

            // Once a port is cached, a failure on it is thrown rather than falling back to the
            // range.
            if (_callBackPort != -1)
            {
                try
                {
                    AllocateTcpServerChannel(serviceType, serviceUrl, _callBackPort, provider, objectMode);
                    return _callBackPort;
                }
                catch (Exception e)
                {
                    throw new VallaraException(e, "REMOTING : could not allocate callback channel on port " + PrinoraRemotingConfigContainer.CallbackListeningPort);
                }
            }

            string portRange = PrinoraRemotingConfigContainer.CallbackListeningPortRange;

            if (String.IsNullOrEmpty(portRange))
            {
                portInt = PrinoraRemotingConfigContainer.CallbackListeningPort;
                try
                {
                    AllocateTcpServerChannel(serviceType, serviceUrl, PrinoraRemotingConfigContainer.CallbackListeningPort, provider, objectMode);
                    _callBackPort = portInt;
                    return portInt;
                }
                catch (Exception e)
                {
                    throw new VallaraException(e, "REMOTING : could not allocate callback channel on port " + PrinoraRemotingConfigContainer.CallbackListeningPort);
                }
            }

            // A value such as "9000" with no dash, or "1-2-3", splits into a count other than 2
            // and is rejected.
            string[] minMaxPorts = portRange.Split('-');

            if (minMaxPorts.Length != 2)
                throw new VallaraException("Invalid port range specification : " + portRange);

            int minPort, maxPort;

            if (!int.TryParse(minMaxPorts[0], out minPort))
                throw new VallaraException("Could not parse min port from range  : " + portRange);

            if (!int.TryParse(minMaxPorts[1], out maxPort))
                throw new VallaraException("Could not parse min port from range  : " + portRange);

            // Equal bounds are allowed and give a range of one port.
            if (minPort > maxPort)
                throw new VallaraException("Invalid port range specification (2) : " + portRange);

            // Every failure is ignored, so an error other than a busy port also moves on to the
            // next port; the exception after the loop is the only error reported.
            for (int port = minPort; port <= maxPort; port++)
            {
                portInt = port;
                try
                {
                    AllocateTcpServerChannel(serviceType, serviceUrl, port, provider, objectMode);
                    _callBackPort = portInt;
                    return portInt;
                }
                catch (Exception)
                {
                    //swallow -> meaning server could not allocate on port, keep going!
                }
            }

            throw new VallaraException("REMOTING : could not allocate any callback channel, all the ports from range '" + portRange + "' were already in use.");
        }
    }
}

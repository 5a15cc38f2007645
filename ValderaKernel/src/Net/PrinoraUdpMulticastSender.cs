using System.Net;
using System.Net.Sockets;
using System.Text;

using Valdera.Kernel.Core;

namespace Valdera.Kernel.Net
{
	/// <summary>
	/// Sends string messages as UDP multicast datagrams.
	/// </summary>
	public class PrinoraUdpMulticastSender
	{
        /// <summary>
        /// Initiate a new instance of the UDPMulticastSender class
        /// </summary>
        public PrinoraUdpMulticastSender()
        {
            _ipAdr = IPAddress.Parse("224.100.0.1");
            _port = 9050;
        }

        /// <summary>
        /// Initiate a new instance of the UDPMulticastSender class with the specified parameters 
        /// </summary>
        public PrinoraUdpMulticastSender(string ipAdr, int port)
        {
            if (string.IsNullOrEmpty(ipAdr))
                _ipAdr = IPAddress.Parse("224.100.0.1");
            else
                _ipAdr = IPAddress.Parse(ipAdr);
            _port = port;
        }

        /// <summary>
        /// Initialize a UDPClient, sets Time To Live, and the networkendpoint to use
        /// </summary>
        public void Open()
        {
            _udpClient = new UdpClient();
            // Datagrams may cross up to 20 routers. This is independent of the receiver's join TTL
            // of 1.
            _udpClient.Ttl = 20;  // Time To Live (TTL) - the number of routers data is allowed to pass (valid values: 1-255)
            // The socket is not bound. The OS picks a local port on the first send.
            _iep = new IPEndPoint(_ipAdr, _port); 
        }

        /// <summary>
        /// Sends an UDP datagram
        /// </summary>
        /// <param name="st">Data to send</param>
        public void Send(string st)
        {
            // Data will be UDP datagrammed
            byte[] data = Encoding.ASCII.GetBytes(st);

            // One call sends one datagram, with no splitting. Characters outside ASCII were sent
            // as '?'.
            _udpClient.Send(data, data.Length, _iep);
        }

        /// <summary>
        /// Close the UDP sender 
        /// </summary>
        public void Close()
        {
            _udpClient.Close();
        }

        /// <summary>
        /// The UDP datagram sender
        /// </summary>
        private UdpClient _udpClient;

        /// <summary>
        /// Multicast IP address
        /// </summary>
        private IPAddress _ipAdr;

        /// <summary>
        /// Multicast port
        /// </summary>
        private int _port;

        /// <summary>
        /// The network endpoint as an IP address and a port number
        /// </summary>
        IPEndPoint _iep;
    }
}

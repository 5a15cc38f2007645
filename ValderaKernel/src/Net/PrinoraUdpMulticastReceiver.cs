using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

using Valdera.Kernel.Core;

namespace Valdera.Kernel.Net
{
	/// <summary>
	/// Receives UDP multicast datagrams and raises an event for each message.
	/// </summary>
	public class PrinoraUdpMulticastReceiver
	{

        public delegate void ReceiveEventHandler(object sender, ReceiveEventArgs e);

        /// <summary>
        /// Receive event
        /// </summary>
        public event ReceiveEventHandler ReceiveEvent;

        /// <summary>
        /// Initiate a new instance of the UDPMulticastReceiver class
        /// </summary>
        public PrinoraUdpMulticastReceiver()
        {
            _ipAdr = IPAddress.Parse("224.100.0.1");
            _port = 9050;
            _ttl = 1;
        }

        /// <summary>
        /// Initiate a new instance of the UDPMulticastReceiver class with the specified parameters 
        /// </summary>
        public PrinoraUdpMulticastReceiver(string ipAdr, int port)
        {
            if(string.IsNullOrEmpty(ipAdr))
                _ipAdr = IPAddress.Parse("224.100.0.1");
            else
                _ipAdr = IPAddress.Parse(ipAdr);
            _port = port;
            _ttl = 1;
        }

        /// <summary>
        /// Initialize the UDP client, setting socket options 
        /// </summary>
        public void Open()
        {
            _udpClient = new UdpClient();

            Socket s = _udpClient.Client;
            // ReuseAddress must be set before Bind to take effect. It lets several processes on
            // this host bind the same port and each receive the group's datagrams.
            s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
            s.Bind(new IPEndPoint(IPAddress.Any, _port)); //Bind to the interface

            // Joining needs the socket already bound. The TTL of 1 only applies to datagrams this
            // client would send.
            _udpClient.JoinMulticastGroup(_ipAdr, _ttl);
            // EndReceive overwrites this endpoint with each datagram's sender.
            _iep = new IPEndPoint(IPAddress.Any, _port);
        }

        /// <summary>
        /// Start the Asynch process of receiving
        /// </summary>
        public void Start()
        {
            _startReceive();
        }

        private void _startReceive()
        {
            // Only one receive is outstanding at a time. The callback re-arms it after each
            // datagram, so handlers run on a pool thread, one datagram after another.
            _udpClient.BeginReceive(new AsyncCallback(ReceiveCallback), this);
        }

        /// <summary>
        /// Call back function - invoked when receiver gets the data
        /// </summary>
        public static void ReceiveCallback(IAsyncResult ar)
        {
            PrinoraUdpMulticastReceiver receiver = (PrinoraUdpMulticastReceiver)ar.AsyncState;
            Byte[] receiveBytes;
            try
            {
                // After Close this throws ObjectDisposedException. Either caught exception ends
                // the loop without re-arming.
                receiveBytes = receiver._udpClient.EndReceive(ar, ref receiver._iep);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (SocketException)
            {
                return;
            }
            // ASCII decoding turns any byte above 127 into '?'.
            string receiveString = Encoding.ASCII.GetString(receiveBytes);

            try
            {
                // A datagram that arrives while no subscriber is attached is dropped.
                if (receiver.ReceiveEvent != null)
                {
                    receiver.ReceiveEvent(receiver, new ReceiveEventArgs(receiveString));
                }
            }
            catch (Exception)
            {
                // A failing subscriber must not end the receive loop.
            }

            try
            {
                // Re-arming after Close throws ObjectDisposedException, which ends the loop
                // quietly.
                receiver._startReceive();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// UDP datagram receiver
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
        /// Time To Live (TTL) - the number of routers data is allowed to pass (valid values: 1-255)
        /// </summary>
        private int _ttl;

        /// <summary>
        /// The network endpoint as an IP address and a port number
        /// </summary>
        private IPEndPoint _iep;

        /// <summary>
        /// Close the UDP receiver 
        /// </summary>
        public virtual void Close()
        {
            // The pending receive then completes with ObjectDisposedException and its callback
            // returns.
            _udpClient.Close();
        }

        /// <summary>
        /// Event
        /// </summary>
        public class ReceiveEventArgs : EventArgs
        {
            private string _message;

            /// <summary>
            /// Constructor that takes a strung argument and passes it forward
            /// </summary>
            public ReceiveEventArgs(string message)
            {
                _message = message;
            }

            /// <summary>
            /// Message that will be sent
            /// </summary>
            public string Message
            {
                get
                {
                    return (_message);
                }
            }
        }
    }
}

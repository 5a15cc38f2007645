/*
 * Finds the main host name and port through UDP multicast and announces them to other processes. A
 * single static instance opens a receiver and a sender on the configured group and port. Messages
 * have the form command/filter/host:port and are ignored unless their filter equals this
 * process's. Discovery multicasts StartDiscover until Annonce replies have supplied both host and
 * port, or MAX_DELAY is reached. Once InitBackgroundThread is called, a process that knows its
 * port answers StartDiscover by announcing for about five seconds, and it sends IsAlive every five
 * seconds.
 */
using System;
using System.Net;
using System.Diagnostics;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Net;

namespace Valdera.Kernel.Proxy
{
    /// <summary>
    /// PrinoraMulticastHelper
    /// </summary>
    public class PrinoraMulticastHelper
    {
        #region Local const.

        /// <summary>
        /// Limit in milliseconds on one discovery, which polls in 500 ms steps, so at most 20
        /// StartDiscover messages are sent.
        /// </summary>
        private const int MAX_DELAY = 10000;
        private const string CmdStartDiscover = "StartDiscover";
        private const string CmdIsAlive = "IsAlive";
        private const string CmdAnnonce = "Annonce";
        #endregion

        #region Local Members
        /// <summary>
        /// Built by the static initializer, so the sockets open when the type is first used.
        /// Instance returns this object.
        /// </summary>
        private static PrinoraMulticastHelper _helper = new PrinoraMulticastHelper();
        private PrinoraUdpMulticastSender _multiCastSender;
        private PrinoraUdpMulticastReceiver _multiCastReceiver;
        private BackgroundThread _backgroundThread;

        private string _mainHostName = null;
        private int _mainHostPort = -1;
        private VallaraTimestamp _discoverStartTime = null;
        private bool _enableConsole = false;
        private string _filter = "";
        /// <summary>
        /// When true, Annonce messages are accepted only from host names found in _localName.
        /// </summary>
        private bool _onlyLocalHostFilter = true;
        private VallaraHashtable _localName = new VallaraHashtable();
        /// <summary>
        /// Milliseconds spent in the current discovery, or -1 before any discovery. SendCmd logs
        /// only while this is from 0 up to below MAX_DELAY, so logging stops after a discovery runs
        /// out of time.
        /// </summary>
        private int _discoverDelay = -1;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructeur privé
        /// </summary>
        private PrinoraMulticastHelper()
        {
            try
            {
                _mainHostName = Dns.GetHostName();
                // "localhost" is replaced by the loopback address before it appears in outgoing
                // messages.
                if(!String.IsNullOrEmpty(_mainHostName) && _mainHostName.Equals("localhost"))
                    _mainHostName = "127.0.0.1";
                _log("START", "_mainHostName = " + _mainHostName);

                _multiCastReceiver = new PrinoraUdpMulticastReceiver(PrinoraProxyConfigContainer.MulticastListeningGroup, PrinoraProxyConfigContainer.MulticastListeningPort);
                _multiCastReceiver.Open();
                _multiCastReceiver.Start();
                _multiCastReceiver.ReceiveEvent += new PrinoraUdpMulticastReceiver.ReceiveEventHandler(_multiCastReceiver_ReceiveEvent);

                _multiCastSender = new PrinoraUdpMulticastSender(PrinoraProxyConfigContainer.MulticastListeningGroup, PrinoraProxyConfigContainer.MulticastListeningPort);
                _multiCastSender.Open();

                // Needs to run before SendCmd, because every message carries _filter.
                _recalcFilter();

                // Local Name for Receive Filtering
                _localName["localhost"] = true;
                _localName["127.0.0.1"] = true;
                _localName[Dns.GetHostName()] = true;
                // Made read-only after filling. The Annonce check treats a null lookup as a host
                // that is not local.
                _localName.SetReadOnly();
            }
            catch (System.Exception e)
            {
                // Failures are logged and swallowed, and the instance is still created.
                _log("ctor", "ERROR " + e.Message);
                VallaraLog.Exception(e);
            }
        }
        #endregion

        #region (Un)Specialization methodes
        /// <summary>
        /// Stored in the shared config. _filter does not change until _recalcFilter runs, through
        /// EnableTSEFilter or DisableTSEFilter.
        /// </summary>
        public static string MulticastFilter
        {
            get
            {
                return PrinoraProxyConfigContainer.MulticastFilter;
            }
            set
            {
                PrinoraProxyConfigContainer.MulticastFilter = value;
            }
        }

        public void EnableTSEFilter()
        {
            PrinoraProxyConfigContainer.TseFilter = true;
            _recalcFilter();
        }

        public void DisableTSEFilter()
        {
            PrinoraProxyConfigContainer.TseFilter = false;
            _recalcFilter();
        }

        public bool OnlyLocalHostFilter
        {
            get
            {
                return _onlyLocalHostFilter;
            }
            set
            {
                _onlyLocalHostFilter = value;
            }
        }

        private void _recalcFilter()
        {
            _filter = MulticastFilter;
            if (PrinoraProxyConfigContainer.TseFilter == true)
                _filter += "_" + Process.GetCurrentProcess().SessionId;
            _log("RecalcFilter", "_filter = " + _filter);
        }
        #endregion

        public static PrinoraMulticastHelper Instance
        {
            get
            {
                return _helper;
            }
        }

        #region Host & port properties
        public string MainHostName { get { return _mainHostName; } set { _mainHostName = value; } }
        public int MainHostPort
        {
            get
            {
                return _mainHostPort;
            }
            set
            {
                _mainHostPort = value;
                _log("MAIN_HOST_PORT", "_mainHostPort = " + _mainHostPort);
            }
        }
        #endregion

        public static void Reset()
        {
            Instance._reset();
        }

        /// <summary>
        /// Clears host and port so the next GetMainHost or GetMainHostPort runs discovery again;
        /// _discoverConnectionInfo then restarts _discoverDelay at zero.
        /// </summary>
        private void _reset()
        {
            _mainHostName = null;
            _mainHostPort = -1;

        }
        /// <summary>
        /// Discover connection informations : MainHostName & MainHostPort
        /// </summary>
        private void _discoverConnectionInfo()
        {
            // The counter restarts whenever host or port is missing, so each discovery gets the
            // full MAX_DELAY. When both are known, the loop below does not run.
            if (_discoverDelay < 0 || _mainHostName == null || _mainHostPort < 0)
                _discoverDelay = 0;

            // Polls until the receive thread has set both fields from an Annonce, or time runs
            // out. On timeout the values null or -1 are returned unchanged.
            while ((_mainHostName == null || _mainHostPort < 0) && _discoverDelay < MAX_DELAY)
            {
                SendCmd(CmdStartDiscover);
                VallaraCore.Sleep(500);
                _discoverDelay += 500;
            }

            _log("DISCOVER", "Discover main Host:" + _mainHostName + ":" + _mainHostPort + " >>>TSE Id = " + Process.GetCurrentProcess().SessionId);
        }

        public string GetMainHost()
        {
            _discoverConnectionInfo();
            return _mainHostName;
        }

        public int GetMainHostPort()
        {
            _discoverConnectionInfo();
            return _mainHostPort;
        }

        #region  Multicast sending and receiving methodes
        /// <summary>
        /// Multicast a cmd
        /// </summary>
        public void SendCmd(string cmd)
        {
            // For example IsAlive/A/box:8080, or StartDiscover/A/:-1 when nothing is known yet,
            // since a null host adds nothing to the string.
            string st = cmd + "/" + _filter + "/" + _mainHostName + ":" + _mainHostPort;
            if (_discoverDelay >= 0 && _discoverDelay < MAX_DELAY)
                _log("SEND_CMD", st);
            
            _multiCastSender.Send(st);
        }

        private void _multiCastReceiver_ReceiveEvent(object sender, PrinoraUdpMulticastReceiver.ReceiveEventArgs e)
        {
            try
            {
                string rec = e.Message;
                string[] elements = rec.Split('/');
                int i = 0;

                // A message with no slash is ignored. One with exactly two parts throws
                // IndexOutOfRangeException at the third element, and the catch below logs it.
                if (elements.Length <= 1) return;

                string cmd = elements[i++];
                string filter = elements[i++];
                string ipPort = elements[i++];

                // Messages with a different filter, including a different session suffix, are
                // dropped.
                if (!_filter.Equals(filter)) return;

                if (cmd.Equals(CmdIsAlive)) { }
                else if (cmd.Equals(CmdStartDiscover))
                {
                    // Only a process that knows its port answers. Setting _discoverStartTime makes
                    // the background thread send Annonce every 500 ms for about five seconds.
                    if (_mainHostPort != -1)
                    {
                        _discoverStartTime = new VallaraTimestamp();
                        _log("RECEIVE_MSG", "Message : " + e.Message);
                    }
                }

                // Annonce sets the host and port that _discoverConnectionInfo is polling for.
                if (cmd.Equals(CmdAnnonce))
                {
                    string[] ipParts = ipPort.Split(':');
                    string host = ipParts[0];
                    if (!_onlyLocalHostFilter || _localName[host] != null)
                    {
                        _log("RECEIVE_MSG", "Message : " + e.Message);
                        // The host is stored before the port is parsed. A port that fails to parse
                        // keeps its old value, and a part with no colon throws at ipParts[1],
                        // which the catch below logs.
                        _mainHostName = host;
                        int port = -1;
                        if (Int32.TryParse(ipParts[1], out port))
                            _mainHostPort = port;
                    }
                }
            }
            catch (System.Exception ex)
            {
                _log("ReceiveEvent", "ERROR " + ex.Message);
                VallaraLog.Exception(ex);
            }
        }
        #endregion

        #region Background port & host discovery : BackgroundThread
        /// <summary>
        /// Without this thread the process neither answers StartDiscover nor sends IsAlive.
        /// </summary>
        public void InitBackgroundThread()
        {
            _backgroundThread = new BackgroundThread(this);
            _backgroundThread.Start();
        }

        public class BackgroundThread : VallaraThread
        {
            private PrinoraMulticastHelper _multiCastHelper;
            private VallaraTimestamp _lastIsAliveMsg = new VallaraTimestamp();

            public BackgroundThread(PrinoraMulticastHelper multiCastHelper)
                : base("PrinoraMulticastHelper")
            {
                _multiCastHelper = multiCastHelper;
            }

            public override void Run()
            {
                _multiCastHelper._log("START_BCK", "Start background thread");

                while (!this.IsStopRequested)
                {
                    VallaraTimestamp now = new VallaraTimestamp();

                    // Announcing goes on until five seconds after the latest StartDiscover, and
                    // each new StartDiscover in that window pushes the end back.
                    if (_multiCastHelper._discoverStartTime != null)
                    {
                        _multiCastHelper.SendCmd(CmdAnnonce);

                        if (now > _multiCastHelper._discoverStartTime.PlusMillis(5000))
                            _multiCastHelper._discoverStartTime = null;
                    }
                    // IsAlive goes out every five seconds. The first is sent about five seconds
                    // after the thread is built, because _lastIsAliveMsg starts at that time.
                    if (now > _lastIsAliveMsg.PlusMillis(5000))
                    {
                        _multiCastHelper.SendCmd(CmdIsAlive);
                        _lastIsAliveMsg = now;
                    }

                    VallaraCore.Sleep(500);
                }
            }
        }
        #endregion

        #region Log method
        /// <summary>
        /// Always writes to VallaraLog under a category that includes the process id, and writes to
        /// the console only when EnableConsole is set.
        /// </summary>
        private void _log(string evt, string msg)
        {
            VallaraLog.Info("Multicast-" + Process.GetCurrentProcess().Id, evt, "PrinoraMulticastHelper: " + msg);
            if (!_enableConsole)
                return;
            Console.Out.WriteLine(evt + " <> " + msg);
        }

        public bool EnableConsole
        {
            get
            {
                return _enableConsole;
            }
            set
            {
                _enableConsole = value;
            }
        }
        #endregion
    }
}

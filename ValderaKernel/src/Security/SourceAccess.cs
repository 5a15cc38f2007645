/*
 * Records where a client request comes from: its client id, host IP address and a locality flag,
 * given at construction and changeable through setters. The host name is resolved from the IP
 * through PrinoraDnsHelper.Lookup on first read and cached in the field.
 */
using System;
using System.Net;
using System.Security.Principal;
using System.Net.Sockets;
using Valdera.Kernel.Net;

namespace Valdera.Kernel.Security
{
    public class SourceAccess : ISourceAccess
    {
        #region Implementation of BaseClass

        private Guid _clientId = Guid.Empty;
        private Boolean _isLocal = true;
        private String _hostName = "";
        private IPAddress _hostIp = IPAddress.Any;

        public SourceAccess(Guid clientId, string hostIp, bool isLocal)
        {
            _clientId = clientId;
            // IPAddress.Parse throws when the text is not a valid IPv4 or IPv6 address, so
            // construction fails rather than storing a bad address.
            _hostIp = IPAddress.Parse(hostIp);
            _isLocal = isLocal;
        }

        public SourceAccess(Guid clientId, IPAddress hostIp, bool isLocal)
        {
            _clientId = clientId;
            _hostIp = hostIp;
            _isLocal = isLocal;
        }

        #region ISourceAccess Members

        public bool isLocal
        {
            get { return _isLocal;}
            set { _isLocal = value; }
        }

        public string HostName
        {
            get 
            {
                // An empty string counts as unresolved, so the lookup is retried on each read
                // while it keeps returning null or empty.
                if(string.IsNullOrEmpty(_hostName))
                    _hostName = PrinoraDnsHelper.Lookup(_hostIp);
                return _hostName;
            }
            set { _hostName = value; }
        }

        public IPAddress HostIp
        {
            get { return _hostIp; }
            set { _hostIp = value; }
        }

        public Guid ClientId
        {
            get { return _clientId; }
            set { _clientId = value; }
        }

        #endregion

        #endregion

    }
}

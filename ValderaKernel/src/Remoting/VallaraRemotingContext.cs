/*
 * Captures the culture, principal and thread identity for a remoting call, either passed in or
 * read from the current thread when the context is built. Client id and IP address are filled in
 * afterwards through internal setters. The async constructor can swap the thread id for a supplied
 * async id. Equality and hashing look only at culture and principal, so contexts that differ in
 * client, thread, IP or async state still compare equal.
 */
using System;
using System.Globalization;
using System.Net;
using System.Runtime.Remoting.Messaging;
using Valdera.Kernel.Core;
using Valdera.Kernel.Security;

namespace Valdera.Kernel.Remoting
{
    [Serializable]
    public class VallaraRemotingContext : VallaraValue
    {
        readonly CultureInfo _culture;
        readonly IVallaraPrincipal _principal;
        readonly long _threadId;
        Guid _clientId;
        bool _isAsync;
        IPAddress _clientIpAddress;

        public VallaraRemotingContext(CultureInfo culture, IVallaraPrincipal principal)
        {
            _culture = culture;
            _principal = principal;
            _threadId = VallaraCurrentThread.ThreadId;
        }

        public VallaraRemotingContext()
        {
            _culture = CultureInfo.CurrentCulture;
            _principal = VallaraAccessControl.ThreadPrincipal;
            _threadId = VallaraCurrentThread.ThreadId;
        }

        public VallaraRemotingContext(Guid clientId)
            : this()
        {
            _clientId = clientId;
        }

        /// <summary>
        /// An asyncId of -1 keeps the thread id set by this(), and any other value replaces it; the
        /// context is marked async in both cases.
        /// </summary>
        public VallaraRemotingContext(Guid clientId, long asyncId)
            : this()
        {
            _clientId = clientId;
            if (asyncId != -1L)
                _threadId = asyncId;
            _isAsync = true;
        }

        public bool IsAsync
        {
            get { return _isAsync; }
        }

        public Guid ClientId
        {
            get { return _clientId; }
            internal set { _clientId = value; }
        }

        public IPAddress ClientIpAddress
        {
            get { return _clientIpAddress; }
            internal set { _clientIpAddress = value; }
        }

        public CultureInfo Culture
        {
            get { return _culture; }
        }

        public IVallaraPrincipal Identity
        {
            get { return _principal; }
        }

        internal long ThreadId
        {
            get { return _threadId; }
        }

        public override int GetHashCode()
        {
            // Adds the culture and principal hashes, counting a null principal as 0, so the hash
            // matches Equals, which compares only those two fields.
            return _culture.GetHashCode() + (_principal == null ? 0 : _principal.GetHashCode());
        }

        public override bool Equals(object obj)
        {
            VallaraRemotingContext rhs = obj as VallaraRemotingContext;
            if (rhs == null) return false;
            return VallaraCore.AreEqual(_culture, rhs._culture) && VallaraCore.AreEqual(_principal, rhs._principal);
        }
    }
}

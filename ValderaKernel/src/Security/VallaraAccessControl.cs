/*
 * Central access checks built from a per-thread principal and source access, a process-wide
 * VallaraAccessController that decides permissions, and an optional logger for security events.
 * Authorizes returns a decision, while Demand logs and throws on refusal, and both treat a null
 * permission as granted. Both use the principal that the controller returns for the instance,
 * except the overload that takes a principal directly.
 */
using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;


namespace Valdera.Kernel.Security
{
    public static class VallaraAccessControl
    {
        /// <summary>
        /// Because of ThreadStatic, each thread sees its own value, starting at null, so setting it
        /// affects only the current thread.
        /// </summary>
        [ThreadStatic]
        static private IVallaraPrincipal _principal;

        [ThreadStatic]
        static private ISourceAccess _sourceAccess;

        /// <summary>
        /// Shared by all threads, so replacing it changes the checks for every caller.
        /// </summary>
        static private VallaraAccessController _controller = new VallaraAccessController();
        static private IVallaraAccessLogger _logger;

        static public VallaraAccessController Controller
        {
            get { return _controller; }
            set { _controller = value; }
        }

        static public IVallaraAccessLogger Logger
        {
            get { return _logger; }
            set { _logger = value; }
        }

        static public IVallaraPrincipal ThreadPrincipal
        {
            get { return _principal; }
            // Null is accepted and clears the principal. A non-null principal that is not
            // authenticated is logged and rejected, and the previous principal stays in place.
            set {
                if (value != null && !value.IsAuthenticated)
                {
                    Log("AUTHENTICATION_ERROR", _name(value));
                    throw new VallaraException("Authentication error : " + _name(value) + " (must be a wrong login or password)");
                }
                _principal = value;
            }
        }

        static public ISourceAccess ThreadSourceAccess
        {
            get { return _sourceAccess; }
            set { _sourceAccess = value; }
        }

        /// <summary>
        /// Does nothing until a logger is assigned.
        /// </summary>
        static public void Log(String evt, String details)
        {
            if (_logger != null)
                _logger.LogAction(evt, details);
        }

        static public bool Authorizes(VallaraPermission permission, object instance)
        {
            if (permission == null)
                return true;
            // The principal comes from the controller for this instance, not directly from
            // ThreadPrincipal.
            IVallaraPrincipal principal = _controller.GetPrincipal(instance);
            return _controller.Authorizes(principal, permission, instance);
        }

        static public bool Authorizes(IVallaraPrincipal principal, VallaraPermission permission, object instance)
        {
            if (permission == null)
                return true;
            return _controller.Authorizes(principal, permission, instance);
        }

        static public void Demand(VallaraPermission permission, object instance)
        {
            if (permission == null)
                return;
            IVallaraPrincipal principal = _controller.GetPrincipal(instance);
            if (!_controller.Authorizes(principal, permission, instance))
            {
                Log("ACCESS_DENIED", _name(principal) + " / " + _name(permission));
                throw new VallaraException("access denied for " + _name(principal) + " on " + _name(permission));
            }
        }

        static private String _name(IVallaraPrincipal principal)
        {
            // The fallback names keep log and error messages readable when the principal or
            // permission is null.
            return (principal == null) ? "<anonymous>" : principal.Name;
        }

        static private String _name(VallaraPermission permission)
        {
            return (permission == null) ? "<unknown>" : permission.Name;
        }
    }
}

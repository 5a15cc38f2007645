/*
 * Rate-limits logging per string id. ForId hands out one shared PrinoraLogDomain per id, and
 * CanLog asks a lazily created, static Manager whether a message for that id may be written now.
 * The Manager keeps three dictionaries: the cached domains, the time of the last allowed log per
 * id, and the expiry time of each black-listed id. If an id logs again sooner than MinInterval
 * after its last allowed log, it is black-listed for BlackListDuration, and CanLog returns false
 * for it until then. When MinIntervalInMillis is zero every call passes.
 */
namespace Valdera.Kernel.Core
{
    using System;
    using System.Collections.Generic;
    using Valdera.Kernel.DateTime;

    public class PrinoraLogDomain
    {
        #region fields
        /// <summary>
        /// Only the id is stored here; all rate state lives in Manager, keyed by this string.
        /// </summary>
        internal readonly string _id;

        private PrinoraLogDomain(string id) {
            _id = id;
        }
        #endregion

        #region accessors
        internal string Id { get { return this._id; } }
        #endregion

        #region static
        /// <summary>
        /// Returns the cached domain for id and creates it only on the first request, so repeated
        /// calls with the same string give the same instance.
        /// </summary>
        public static PrinoraLogDomain ForId(string id) {
            return Manager.Instance.ForId(id, limiterId => new PrinoraLogDomain(limiterId));
        }
        #endregion

        #region instance
        /// <summary>
        /// The message is used only in the debug line written when this call triggers
        /// black-listing.
        /// </summary>
        public bool CanLog(string message)
        {
            return Manager.Instance.CanLog(this, message);
        }
        #endregion

        #region manager
        private class Manager {
            #region fields
            private static Manager _instance;

            private Dictionary<string, DateTime> _lastSuccessfullLogById = new Dictionary<string, DateTime>();
            private Dictionary<string, DateTime> _blackListIds = new Dictionary<string, DateTime>();
            private Dictionary<string, PrinoraLogDomain> _domainsById = new Dictionary<string, PrinoraLogDomain>();
            #endregion

            #region constructor
            private Manager() {
                if (IsEnabled) VallaraLog.Info("LOGS_LIMITER", "Speed limit is enabled, minimum interval = " + PrinoraCoreConfigContainer.MinInterval + ", black-list duration = " + PrinoraCoreConfigContainer.BlackListDuration);
            }
            #endregion

            #region accessors
            internal bool IsEnabled { get { return PrinoraCoreConfigContainer.MinIntervalInMillis != 0; } }

            internal static Manager Instance
            {
                get {
                    if (_instance == null)
                        _instance = new Manager();
                    return _instance;
                }
            }
            #endregion


            internal bool CanLog(string id) {
                return _canLog(id, null);
            }

            internal bool CanLog(PrinoraLogDomain domain, string msg) {
                return _canLog(domain.Id, msg);
            }

            /// <summary>
            /// Example with MinInterval 1 s and BlackListDuration 10 s: a first call at t=0 records
            /// t=0 and returns true. A call at t=0.4 s finds an interval below 1 s, black-lists the
            /// id until t=10.4 s and returns false. Calls up to t=10.4 s return false without
            /// touching the last-log time, and the first call after that removes the entry, records
            /// its own time and returns true.
            /// </summary>
            private bool _canLog(string id, string msg) {
                // speed limitation is desactivated
                if (PrinoraCoreConfigContainer.MinIntervalInMillis == 0) {
                    return true;
                }
                else {
                    DateTime now = DateTime.Now;
                    DateTime time;

                    // black-list check
                    if (_blackListIds.TryGetValue(id, out time)) {
                        // An expired entry is removed and counts as a fresh allowed log, so the
                        // next interval is measured from now.
                        if (now > time) {
                            _blackListIds.Remove(id);
                            _lastSuccessfullLogById[id] = now;
                            return true;
                        }
                        else { // -> black-list
                            return false;
                        }
                    }
                    // not black-listed
                    else {
                        // last successfull log check
                        if (_lastSuccessfullLogById.TryGetValue(id, out time)) {
                            VallaraDuration interval = (VallaraDuration)(TimeSpan?)(now - time);
                            // black-listing
                            if (interval < PrinoraCoreConfigContainer.MinInterval) {
                                // The black-list expiry is computed from now, not from the last
                                // allowed log.
                                _blackListIds[id] = now + ((TimeSpan?)PrinoraCoreConfigContainer.BlackListDuration).Value;
                                if (string.IsNullOrEmpty(msg)) VallaraLog.Debug("LOGS_LIMITER : Id '" + id + "' is black-listed for " + PrinoraCoreConfigContainer.BlackListDuration);
                                else VallaraLog.Debug("LOGS_LIMITER : message is black-listed for " + PrinoraCoreConfigContainer.BlackListDuration + ", message was '" + msg + "'");
                                return false;
                            }
                        }
                        // Reached on the first call for an id or when the interval is at least
                        // MinInterval; only allowed calls update the last-log time.
                        _lastSuccessfullLogById[id] = now;
                        return true;
                    }
                }
            }

            /// <summary>
            /// The creator runs only when id has no cached domain, and its result is stored under
            /// id.
            /// </summary>
            internal PrinoraLogDomain ForId(string id, CreatorDelegate creator)
            {
                PrinoraLogDomain domain;
                if (!_domainsById.TryGetValue(id, out domain)) {
                    domain = creator(id);
                    _domainsById[id] = domain;
                }
                return domain;
            }
        }
        #endregion

        internal delegate PrinoraLogDomain CreatorDelegate(string id);
    }
}

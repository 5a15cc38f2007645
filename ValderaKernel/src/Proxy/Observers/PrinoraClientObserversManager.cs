/*
 * Passes notices that a named factory was modified on to the local handlers registered for that
 * factory. A static map keeps one manager per main manager. RegisterObserver and
 * UnregisterObserver keep a handler list per factory, and they tell the relay only when a factory
 * gains its first handler or loses its last one. The remote CallBack object hands in factory
 * names, which are resolved through the name map and queued on a background notifier thread, so
 * the handlers run on that thread and not during the remoting call. Connect must have stored the
 * relay before any call reaches the relay.
 */
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Threading;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Remoting;
using Valdera.Proxy.Main;

namespace Valdera.Kernel.Proxy.Observers
{
    public sealed class PrinoraClientObserversManager
    {
        /// <summary>
        /// Built in the constructor with the client id and exposed through GlobalCallBack.
        /// </summary>
        private CallBack _callback;

        private PrinoraRelay _relay;
        private NotifierThread _notifierThread;

        /// <summary>
        /// Handler lists keyed by factory. This dictionary is also the lock object for the handler
        /// lists and for writes to _knownFactoriesByName.
        /// </summary>
        private Dictionary<VallaraBaseObject.Factory, List<PrinoraFactoryModifiedEventHandler>> _handlersByFactory =
            new Dictionary<VallaraBaseObject.Factory, List<PrinoraFactoryModifiedEventHandler>>();
        /// <summary>
        /// Maps a name to the last factory registered under it, so a name that arrives through the
        /// callback can be turned back into a factory. Entries stay here even after the factory's
        /// last handler is unregistered.
        /// </summary>
        private Dictionary<string, VallaraBaseObject.Factory> _knownFactoriesByName =
            new Dictionary<string, VallaraBaseObject.Factory>();

        /// <summary>
        /// The constructor adds itself here, so later GetObserversManager calls with the same main
        /// manager return the same instance.
        /// </summary>
        private static Dictionary<VallaraMainManager, PrinoraClientObserversManager> _observersManagers =
            new Dictionary<VallaraMainManager, PrinoraClientObserversManager>();

        #region Public interface

        internal PrinoraClientObserversManager(PrinoraBaseMainManager mainManager)
        {
            _callback = new CallBack(this, PrinoraRelay.ClientId);

            // The constructor runs inside GetObserversManager's lock on the same object, and
            // Monitor locks are re-entrant, so the lookup-then-create there happens as one step.
            lock (_observersManagers)
                _observersManagers[mainManager] = this;
        }

        /// <summary>
        /// If no manager exists yet, the cast throws InvalidCastException when mainManager is not a
        /// PrinoraBaseMainManager.
        /// </summary>
        public static PrinoraClientObserversManager GetObserversManager(VallaraMainManager mainManager)
        {
            PrinoraClientObserversManager observersManager = null;

            lock (_observersManagers)
                if (!_observersManagers.TryGetValue(mainManager, out observersManager))
                    observersManager = new PrinoraClientObserversManager((PrinoraBaseMainManager)mainManager);

            return observersManager;
        }

        // Internal interface

        internal CallBack GlobalCallBack
        {
            get
            {
                return _callback;
            }
        }

        internal void Connect(PrinoraRelay relay)
        {
            // Only the first relay is kept, and later calls do not allocate another callback
            // channel.
            if (_relay != null)
            {
                return;
            }
            _relay = relay;
            // Publishes the callback type as a SingleCall well-known object on a TCP channel,
            // under a name built from the client id.
            PrinoraRemotingHelper.AllocateCallbackTcpServerChannel(_callback.GetType(), "CallBackObserver_" + PrinoraRelay.ClientId,
                WellKnownObjectMode.SingleCall);
        }

        public void RegisterObserver(VallaraBaseObject.Factory factory, PrinoraFactoryModifiedEventHandler handler)
        {
            // The notifier thread is created on first use and recreated if it has ended, so queued
            // factories always have a thread to consume them.
            if (_notifierThread == null || !_notifierThread.IsAlive)
            {
                _notifierThread = new NotifierThread(this);
                _notifierThread.Start();
            }

            bool registerFactoryOnMainManager = false;
            List<PrinoraFactoryModifiedEventHandler> handlers;

            lock (_handlersByFactory)
            {
                // Overwritten on every registration, so the newest factory object with a given
                // name is the one the callback resolves to.
                _knownFactoriesByName[factory.Name] = factory;

                if (!_handlersByFactory.TryGetValue(factory, out handlers))
                {
                    handlers = new List<PrinoraFactoryModifiedEventHandler>();
                    _handlersByFactory[factory] = handlers;
                    // Only a factory's first handler registers it with the relay.
                    registerFactoryOnMainManager = true;
                }

                // Duplicates are kept: the same handler added twice runs twice per notice, and
                // each UnregisterObserver call removes one copy.
                handlers.Add(handler);
            }

            // The relay is called after the lock is released, so other threads can use the handler
            // map during the remote call.
            if (registerFactoryOnMainManager)
            {
                _relay.RegisterFactoryObserver(factory.Name);
            }
        }

        public void UnregisterObserver(VallaraBaseObject.Factory factory, PrinoraFactoryModifiedEventHandler handler)
        {
            bool unregisterFactoryOnMainManager = false;
            List<PrinoraFactoryModifiedEventHandler> handlers;

            lock (_handlersByFactory)
            {
                // For an unknown factory nothing is removed and the relay is not contacted.
                if (!_handlersByFactory.TryGetValue(factory, out handlers))
                {
                    return;
                }

                handlers.Remove(handler);

                // When the last handler is removed, the factory is dropped and the relay is told
                // to stop notifying. Removing a handler that was never added leaves the count
                // unchanged, so nothing is sent.
                if (handlers.Count == 0)
                {
                    _handlersByFactory.Remove(factory);
                    unregisterFactoryOnMainManager = true;
                }
            }

            if (unregisterFactoryOnMainManager)
            {
                _relay.UnregisterFactoryObserver(factory.Name);
            }
        }
        #endregion

        #region Private interface
        private void _invokeHandlers(string factoryName)
        {
            VallaraBaseObject.Factory factory;

            // Names never registered through RegisterObserver are ignored.
            if (!_knownFactoriesByName.TryGetValue(factoryName, out factory))
            {
                return;
            }

            _invokeHandlers(factory);
        }

        /// <summary>
        /// Returns a copy taken under the lock, so handlers can run while other threads change the
        /// map. A factory with no handlers yields an empty array.
        /// </summary>
        private IEnumerable<PrinoraFactoryModifiedEventHandler> _getHandlers(VallaraBaseObject.Factory factory)
        {
            lock (_handlersByFactory)
            {
                List<PrinoraFactoryModifiedEventHandler> handlers;

                if (!_handlersByFactory.TryGetValue(factory, out handlers))
                    return new PrinoraFactoryModifiedEventHandler[0];

                return handlers.ToArray();
            }
        }

        private void _invokeHandlers(VallaraBaseObject.Factory factory)
        {
            // Only queues the factory. Its handlers run later on the notifier thread.
            _notifierThread.PushUpdatedFactory(factory);
        }
        #endregion

        #region Notifier
        private class NotifierThread : VallaraThread
        {
            private PrinoraClientObserversManager _manager;
            private object _monitorLock = new object();

            /// <summary>
            /// Pending factories, each held at most once. This list has its own lock, separate from
            /// _monitorLock, which is used for wait and pulse.
            /// </summary>
            private List<VallaraBaseObject.Factory> _updatedFactories = new List<VallaraBaseObject.Factory>();

            internal NotifierThread(PrinoraClientObserversManager manager)
                : base("Client observers notification thread")
            {
                _manager = manager;
            }

            public override void Run()
            {
                VallaraLog.Info("NOTIF", "Starting " + this.Name);

                while (!this.IsStopRequested)
                {
                    List<VallaraBaseObject.Factory> updatedFactories;

                    lock (_monitorLock)
                    {
                        bool pending;
                        // The count is checked while _monitorLock is held, and PushUpdatedFactory
                        // needs that lock to pulse. A push that comes after this check therefore
                        // waits until Wait releases the lock, and its pulse is not missed.
                        lock (_updatedFactories)
                            pending = _updatedFactories.Count > 0;

                        // When nothing is pending, it waits up to one second; on timeout it loops
                        // back so IsStopRequested is checked again.
                        if (!pending && !Monitor.Wait(_monitorLock, 1000)) continue;

                        lock (_updatedFactories)
                            updatedFactories = new List<VallaraBaseObject.Factory>(_updatedFactories);
                    }

                    foreach (VallaraBaseObject.Factory updatedFactory in updatedFactories)
                    {
                        // Each factory leaves the pending list just before its handlers run. A
                        // notice that arrives during those handlers queues the factory again
                        // instead of being skipped as a duplicate.
                        lock (_updatedFactories)
                            _updatedFactories.Remove(updatedFactory);
                        foreach (PrinoraFactoryModifiedEventHandler handler in _manager._getHandlers(updatedFactory))
                        {
                            try
                            {
                                // Exceptions from handlers are swallowed, so one failing handler
                                // neither stops the others nor ends the thread.
                                handler(updatedFactory);
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                VallaraLog.Info("NOTIF", "Stopping " + this.Name);
            }

            internal void PushUpdatedFactory(VallaraBaseObject.Factory factory)
            {
                lock (_updatedFactories)
                { 
                    // A factory that is already pending is not added twice, so two notices before
                    // processing lead to one run of its handlers.
                    if (_updatedFactories.Contains(factory))
                    {
                        VallaraLog.Info("NOTIF", "Factory " + factory + " skipped");
                        return;
                    }

                    VallaraLog.Info("NOTIF", "Factory " + factory + " registered");
                    _updatedFactories.Add(factory);
                }
               
                lock (_monitorLock)
                    Monitor.Pulse(_monitorLock);
            }
        }

        #endregion

        #region Callback
        /// <summary>
        /// Callback: exposed to main manager for receiving notifications with modified factory name
        /// </summary>
        public class CallBack : System.MarshalByRefObject
        {
            private System.Guid _clientId;
            private PrinoraClientObserversManager _observersManager;

            public CallBack(PrinoraClientObserversManager observersManager, System.Guid clientId)
            {
                _observersManager = observersManager;
                _clientId = clientId;
            }

            public System.Guid ClientId
            {
                get { return _clientId; }
                set { _clientId = value; }
            }

            /// <summary>
            /// Reached through remoting and returns once the factory is queued, without waiting for
            /// the handlers.
            /// </summary>
            public void ModifiedFactoryNotification(string factoryName)
            {
                _observersManager._invokeHandlers(factoryName);
            }
        }

        #endregion
    }
}

/*
 * Tracks remote clients on the server side and relays factory changes to the clients observing
 * them. A client becomes registered the first time a message carrying its id updates its
 * timestamp. It counts as alive only while its last activity is within the heartbeat timeout;
 * otherwise the first liveness check unregisters it. For each observed factory the manager
 * subscribes to the cache's class map update event, and a background thread turns those events
 * into callbacks on every alive observer. An optional second thread periodically sweeps the
 * clients. One manager per main manager is kept in a static dictionary, and the shared
 * dictionaries are mostly accessed under _syncRoot.
 */
using System.Threading;
using System;
using System.Net;
using System.Collections.Generic;

using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Proxy.Observers;
using Valdera.Kernel.DateTime;

namespace Valdera.Kernel.Remoting
{
	/// <summary>
	/// Manages the connected remote clients by registering their initialization queries and monitoring their activity,
	/// keeping records of their message flow processing.
	/// </summary>
	public class PrinoraRemoteClientsManager
	{
		#region MEMBERS & ACCESSORS
		/// <summary>
		/// A white list of supposedly alive clients ids.
		/// </summary>
		private readonly List<Guid> _registeredClientIds = new List<Guid>();

		/// <summary>
		/// Timestamps of last clients activity.
		/// </summary>
		private readonly Dictionary<Guid, VallaraTimestamp> _timestampByClientIds = new Dictionary<Guid, VallaraTimestamp>();

		/// <summary>
		/// Client callback providers registered during INITIALIZE process.
		/// </summary>
		private readonly Dictionary<Guid, PrinoraClientCallbackProvider> _callBackProvidersByClientId = new Dictionary<Guid, PrinoraClientCallbackProvider>();

		/// <summary>
		/// Ip addesses where each client is hosted.
		/// </summary>
		private readonly Dictionary<Guid, IPAddress> _ipAddressesByClientId = new Dictionary<Guid, IPAddress>();

		/// <summary>
		/// Max relative delay allowed between 2 client activities. If more has been passed, the client is considered as dead and is removed from the list.
		/// </summary>
		private VallaraDuration _maxConnectionAge = new VallaraDuration(PrinoraRemotingConfigContainer.HeartbeatTimeOutInSeconds, VallaraDuration.UnitEnum.Second);

		/// <summary>
		/// Both are assigned together by the MainManager setter, so _cache is always the cache of
		/// _mainManager.
		/// </summary>
		private PrinoraBaseMainManager _mainManager;
		private VallaraCache _cache;

		/// <summary>
		/// Registered callbacks for factory model changes, grouped by factory.
		/// </summary>
		private readonly Dictionary<VallaraBaseObject.Factory, List<PrinoraClientObserversManager.CallBack>> _factoryObserversCallbacks = new Dictionary<VallaraBaseObject.Factory, List<PrinoraClientObserversManager.CallBack>>();
		#endregion
		
		#region CONSTRUCTORS
		/// <summary>
		/// Field initializers, including _syncRoot, have already run here, so the threads started
		/// below can lock on it immediately.
		/// </summary>
		internal PrinoraRemoteClientsManager(PrinoraBaseMainManager mainManager)
		{
			VallaraCore.Assert(VallaraCore.IsServerSide);

			MainManager = mainManager;

			// The notification thread is started unconditionally because
			// _classMapModifiedEventHandler pushes into it as soon as any observer registers.
			_updatedFactoriesNotificationThread = new UpdatedFactoriesNotificationThread(this);
			_updatedFactoriesNotificationThread.Start();

			// When called from GetClientsManager this lock is already held; Monitor locks are
			// re-entrant, so this does not deadlock.
			lock (_clientsManagers)
				_clientsManagers[mainManager] = this;

			// With lifetime management bypassed there is no sweeping thread, and stale clients are
			// dropped only when something calls IsAlive for them.
			if (!PrinoraRemotingConfigContainer.BypassLifetimeManagement)
			{
				_proxyAliveClientMonitorThread = new ProxyAliveClientMonitorThread(this);
				_proxyAliveClientMonitorThread.Start();
			}
		}
		#endregion
		
		#region STATIC METHODS
		private static Dictionary<VallaraMainManager, PrinoraRemoteClientsManager> _clientsManagers = new Dictionary<VallaraMainManager, PrinoraRemoteClientsManager>();
		/// <summary>
		/// Lookup and creation happen under one lock, so concurrent callers get the same manager.
		/// The cast throws if the main manager is not a PrinoraBaseMainManager.
		/// </summary>
		public static PrinoraRemoteClientsManager GetClientsManager(VallaraMainManager mainManager)
		{
			PrinoraRemoteClientsManager manager = null;

			lock (_clientsManagers)
			{
				if (!_clientsManagers.TryGetValue(mainManager, out manager))
				{
					manager = new PrinoraRemoteClientsManager((PrinoraBaseMainManager)mainManager);
				}
			}

			return manager;
		}
		#endregion
		
		#region EVENTS
		public delegate void ClientRegistrationEventHandler(PrinoraBaseMainManager mainMng, Guid clientId);
		/// <summary>
		/// OnClientRegistered is raised after _syncRoot is released, whereas OnClientUnregistered
		/// is raised while it is held.
		/// </summary>
		public event ClientRegistrationEventHandler OnClientRegistered;
		public event ClientRegistrationEventHandler OnClientUnregistered;

		public delegate void CallbackRegistrationEventHandler(Guid clientId);
		/// <summary>
		/// Raised while _syncRoot is held, so handlers run inside the manager's lock.
		/// </summary>
		public event CallbackRegistrationEventHandler OnClientCallbackRegistered;
		#endregion

		#region PROPERTIES
		/// <summary>
		/// The property is write-only. It rejects main managers outside the Bizlog layer and
		/// captures their cache for the class map subscriptions.
		/// </summary>
		internal PrinoraBaseMainManager MainManager
		{
			set
			{
				VallaraCore.Assert(value.Layer == VallaraBaseObject.LayerEnum.Bizlog);
				
				_mainManager = value;
				_cache = _mainManager.Cache;
			}
		}
		#endregion

		/// <summary>
		/// Writes nothing unless notification logging is enabled in the remoting configuration.
		/// </summary>
		private void _notificationLog(string section, string message)
		{
			if (!PrinoraRemotingConfigContainer.LogNotifications)
				return;

			VallaraLog.Info("RemoteNotifications", section, message);
		}

		#region METHODS	

		/// <summary>
		/// Pruning runs with skipUnregistration set. A factory whose observers are all dead keeps
		/// its empty list and its event subscription, so the handler is never subscribed twice. A
		/// null result means the factory has no entry yet, which is the only case that subscribes.
		/// The same callback added twice is stored twice and is notified twice.
		/// </summary>
		internal void RegisterFactoryObserver(Guid clientId, string factoryName, PrinoraClientObserversManager.CallBack callback)
		{
			VallaraBaseObject.Factory factory = _mainManager.World.LookupFactory(factoryName);

			lock (_syncRoot)
			{
				List<PrinoraClientObserversManager.CallBack> callbacks = _getAliveFactoryObserversCallbacks(factory, true);
				
				if (callbacks == null)
				{
					callbacks = new List<PrinoraClientObserversManager.CallBack>();
					_factoryObserversCallbacks[factory] = callbacks;
					_cache.GetClassMap(factory).ClassMapUpdated += _classMapModifiedEventHandler;

					_notificationLog("Registration", "Listener registered to factory '" + factory.Name + "'");
				}

				callbacks.Add(callback);

				_notificationLog("Registration", "Client '" + clientId + "' is registered to factory '" + factory.Name + "', count = " + callbacks.Count);
			}
		}

		/// <summary>
		/// Pruning here may unsubscribe and drop the factory when every remaining observer is dead,
		/// which leads to the "already expired" path. Remove deletes only the first matching
		/// callback and does nothing if it is absent.
		/// </summary>
		internal void UnregisterFactoryObserver(Guid clientId, string factoryName, PrinoraClientObserversManager.CallBack callback)
		{
			VallaraBaseObject.Factory factory = _mainManager.World.LookupFactory(factoryName);

			lock (_syncRoot)
			{
				List<PrinoraClientObserversManager.CallBack> callbacks = _getAliveFactoryObserversCallbacks(factory);
				if (callbacks == null)
				{
					_notificationLog("Unregistration", "Client '" + clientId + "' could not be un-registered from factory '" + factory.Name + "', already expired");
					return;
				}

				callbacks.Remove(callback);

				_notificationLog("Unregistration", "Client '" + clientId + "' is un-registered from factory '" + factory.Name + "', count = " + callbacks.Count);

				// The last observer is gone, so the class map event is detached and the entry is
				// dropped. The next registration therefore subscribes again.
				if (callbacks.Count == 0)
				{
					_cache.GetClassMap(factory).ClassMapUpdated -= _classMapModifiedEventHandler;
					_notificationLog("Unregistration", "Listener un-registered for factory '" + factory.Name + "'");
					_factoryObserversCallbacks.Remove(factory);
				}
			}
		}

		/// <summary>
		/// Only enqueues the factory. Observers are called on the notification thread, so the code
		/// raising ClassMapUpdated does not wait on remote clients.
		/// </summary>
		private void _classMapModifiedEventHandler(VallaraClassMap updatedClassMap)
		{
			VallaraBaseObject.Factory updatedFactory = updatedClassMap.Factory;
			_updatedFactoriesNotificationThread.PushUpdatedFactory(updatedFactory);
		}

		private List<PrinoraClientObserversManager.CallBack> _getAliveFactoryObserversCallbacks(VallaraBaseObject.Factory factory)
		{
			return _getAliveFactoryObserversCallbacks(factory, false);
		}

		/// <summary>
		/// Returns the live callbacks for a factory, or null when it has no entry or all its
		/// callbacks died and skipUnregistration is false. Example: three callbacks, one of them
		/// for an expired client, give a new two-item list that replaces the stored one. If all
		/// three are dead, the handler is detached, the entry is removed, and null is returned.
		/// </summary>
		private List<PrinoraClientObserversManager.CallBack> _getAliveFactoryObserversCallbacks(VallaraBaseObject.Factory factory, bool skipUnregistration)
		{
			lock (_syncRoot)
			{
				List<PrinoraClientObserversManager.CallBack> allCallbacks;
				if (!_factoryObserversCallbacks.TryGetValue(factory, out allCallbacks))
				{
					_notificationLog("GetAliveObservers", "No observer was registered for factory '" + factory.Name + "'");
					return null;
				}

				List<PrinoraClientObserversManager.CallBack> filteredCallbacks = new List<PrinoraClientObserversManager.CallBack>();

				foreach (PrinoraClientObserversManager.CallBack callback in allCallbacks)
				{
					bool isAlive = true;

					Guid? clientId = null;

					try
					{
						// An exception while reading the id marks the callback dead. A callback
						// whose id comes back null is kept.
						clientId = callback.ClientId;
					}
					catch (Exception)
					{
						isAlive = false;
						_notificationLog("GetAliveObservers", "A callback is no longer valid for factory '" + factory.Name + "'");
					}

					if (clientId != null)
					{
						try
						{
							// IsAlive may unregister a timed-out client as a side effect.
							isAlive = IsAlive(clientId.Value);
						}
						catch (Exception)
						{
							isAlive = false;
							_notificationLog("GetAliveObservers", "Client '" + clientId.Value + "' is no longer considered as alive.");
						}
					}

					if (isAlive)
						filteredCallbacks.Add(callback);
				}

				if (filteredCallbacks.Count != allCallbacks.Count)
				{
					if (filteredCallbacks.Count == 0 && !skipUnregistration)
					{
						_cache.GetClassMap(factory).ClassMapUpdated -= _classMapModifiedEventHandler;

						_notificationLog("GetAliveObservers", "Listener un-registered for factory '" + factory.Name + "'");
						_factoryObserversCallbacks.Remove(factory);
						
						return null;
					}
					
					_factoryObserversCallbacks[factory] = filteredCallbacks;
					return filteredCallbacks;
				}

				// Nothing was filtered, so the stored list itself is returned. Register and
				// Unregister then modify the dictionary entry directly through it.
				return allCallbacks;
			}
		}

		/// <summary>
		/// Update the timestamp relative to the last invoked message processing.
		/// </summary>
		/// <param name="context">Queued clients messages may have a clientId property.</param>
		internal void UpdateClientTimestamp(VallaraRemotingContext context)
		{
			// The first message from an unknown id registers it and records its IP address. Later
			// messages only refresh the timestamp, so the recorded address is never updated.
			Guid clientId = context.ClientId;
			bool isRegistering = false;

			lock (_syncRoot)
			{
				if (!_registeredClientIds.Contains(clientId))
				{
					VallaraLog.Info("CLIENTS_MANAGER", "Client '" + clientId + "' is registered (ip address = '" + context.ClientIpAddress + "')");
						
					_registeredClientIds.Add(clientId);
					_ipAddressesByClientId[clientId] = context.ClientIpAddress;
					isRegistering = true;
				}

				// IsAlive measures elapsed time as a fresh VallaraTimestamp minus this one, so
				// each call restarts the client's timeout.
				_timestampByClientIds[clientId] = new VallaraTimestamp();
			}

			// The event is raised outside the lock, so handlers may call back into the manager
			// without holding _syncRoot.
			if (isRegistering)
			{
				if (OnClientRegistered != null)
					OnClientRegistered(_mainManager, clientId);
			}
		}

		/// <summary>
		/// Takes no lock of its own; it is reached through IsAlive.
		/// </summary>
		private VallaraTimestamp _getLastConnectionStamp(Guid clientId)
		{
			VallaraTimestamp timestamp;
			if (!_timestampByClientIds.TryGetValue(clientId, out timestamp))
				return null;

			return timestamp;
		}

		/// <summary>
		/// A client registers its callback provider to the client manager in order to be notified on its methods, during INIT message.
		/// </summary>
		internal void RegisterCallbackProvider(Guid clientId, PrinoraClientCallbackProvider callbackProvider)
		{
			// Replaces any earlier provider for the same id. It does not register the client, so
			// GetCallbackProvider returns null until a timestamp update has registered it.
			lock (_syncRoot)
			{
				_callBackProvidersByClientId[clientId] = callbackProvider;

				VallaraLog.Info("CLIENTS_MANAGER", "Callback provider registered for client = '" + clientId + "'");

				if (OnClientCallbackRegistered != null)
					OnClientCallbackRegistered(clientId);
			}
		}

		/// <summary>
		/// Unknown ids still raise OnClientUnregistered. The timestamp is removed before the event,
		/// so handlers see IsAlive return false while the IP address and callback provider are
		/// still available.
		/// </summary>
		internal void UnregisterClient(Guid clientId)
		{
			lock (_syncRoot)
			{
				_timestampByClientIds.Remove(clientId);

				if (OnClientUnregistered != null)
					OnClientUnregistered(_mainManager, clientId);

				_registeredClientIds.Remove(clientId);
				_callBackProvidersByClientId.Remove(clientId);
				_ipAddressesByClientId.Remove(clientId);

				VallaraLog.Info("CLIENTS_MANAGER", "Client unregistered, id = '" + clientId + "'");
			}
		}

		/// <summary>
		/// Returns null for unknown or unregistered clients; reads without taking _syncRoot.
		/// </summary>
		public IPAddress GetClientIPAddress(Guid clientId)
		{
			IPAddress ipAddress;
			if (!_ipAddressesByClientId.TryGetValue(clientId, out ipAddress))
				ipAddress = null; 
			return ipAddress;
		}

		/// <summary>
		/// Performs a reverse DNS lookup on the recorded address, which blocks the caller. Lookup
		/// failures surface as exceptions from Dns.GetHostEntry.
		/// </summary>
		public string GetClientHostName(Guid clientId)
		{
			IPAddress ipAddress = GetClientIPAddress(clientId);
			if (ipAddress == null)
				return null;

			IPHostEntry hostEntry = Dns.GetHostEntry(ipAddress);
			if (hostEntry == null)
				return null;

			return hostEntry.HostName;
		}

		/// <summary>
		/// Determines whether the given client is still alive.
		/// </summary>
		/// <param name="clientId">Id of client to observe.</param>
		/// <returns>True only if it has recently been detected as alive.</returns>
		public bool IsAlive(Guid clientId)
		{
			if (!_registeredClientIds.Contains(clientId))
			{
				return false;
			}

			VallaraTimestamp lastConnectionStamp = _getLastConnectionStamp(clientId);
			if (lastConnectionStamp == null)
			{
				return false;
			}

			VallaraDuration aliveDuration = new VallaraTimestamp() - lastConnectionStamp;
			if (aliveDuration > _maxConnectionAge)
			{
				UnregisterClient(clientId);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Gets the list of guids of all alive client.
		/// </summary>
		/// <returns>The list of guids of all alive client.</returns>
		public IEnumerable<Guid> GetAliveClientIds()
		{
			lock (_syncRoot)
			{
				List<Guid> clients = new List<Guid>(_registeredClientIds);
				
				List<Guid> aliveClients = new List<Guid>();
				
				foreach (Guid id in clients)
				{
					if (IsAlive(id))
						aliveClients.Add(id);
				}

				return aliveClients;
			}
		}
		
		/// <summary>
		/// Gets the callback provider of the given client id, whenever exists.
		/// </summary>
		/// <param name="clientId">Id of client to lookup.</param>
		/// <returns>Callback provider or null if none.</returns>
		public PrinoraClientCallbackProvider GetCallbackProvider(Guid clientId)
		{
			// Liveness is checked first, so an expired client is purged and yields null rather
			// than its stale provider.
			lock (_syncRoot)
			{
				if (!IsAlive(clientId))
					return null;

				PrinoraClientCallbackProvider callbackProvider;
				if (!_callBackProvidersByClientId.TryGetValue(clientId, out callbackProvider))
					return null;

				return callbackProvider;
			}
		}
		#endregion MEMBERS
		
		#region FIELDS
		/// <summary>
		/// Guards the client and observer dictionaries. Re-entrancy lets nested paths such as
		/// GetAliveClientIds → IsAlive → UnregisterClient reacquire it.
		/// </summary>
		private object _syncRoot = new object();
		#endregion
		
		#region INTERNAL THREADS
		/// <summary>
		/// Uses two locks: _updatedFactories guards the queue itself, and _monitorLock is used only
		/// for Wait and Pulse between PushUpdatedFactory and Run.
		/// </summary>
		private class UpdatedFactoriesNotificationThread : VallaraThread
		{
			private PrinoraRemoteClientsManager _manager;
			private object _monitorLock = new object();
			/// <summary>
			/// Deduplicated queue; a factory appears in it at most once.
			/// </summary>
			private List<VallaraBaseObject.Factory> _updatedFactories = new List<VallaraBaseObject.Factory>();
			
			#region CONSTRUCTORS
			internal UpdatedFactoriesNotificationThread(PrinoraRemoteClientsManager manager) : base("Updated factories notification thread")
			{
				_manager = manager;
			}
			#endregion

			#region METHODS
			public override void Run()
			{
				// A timed-out wait loops back here, so a stop request is noticed within about one
				// second.
				while (!IsStopRequested)
				{
					lock (_monitorLock)
					{
						// The queue is checked before waiting, so factories pushed while this
						// thread is busy notifying are drained even if their pulse was missed.
						bool hasPending;
						lock (_updatedFactories)
						{
							hasPending = _updatedFactories.Count > 0;
						}

						if (!hasPending && !Monitor.Wait(_monitorLock, 1000))
						{
							continue;
						}
					}

					List<VallaraBaseObject.Factory> updatedFactories;
					lock (_updatedFactories)
					{
						// A snapshot lets callbacks run without holding the queue lock, so pushes
						// are never blocked by slow clients.
						updatedFactories = new List<VallaraBaseObject.Factory>(_updatedFactories);
					}

					foreach (VallaraBaseObject.Factory updatedFactory in updatedFactories)
					{
						// The factory is dequeued before its callbacks run, so an update
						// pushed for it during notification is queued again and notified
						// afterwards.
						lock (_updatedFactories)
						{
							_updatedFactories.Remove(updatedFactory);
						}

						// Pruning may detach the listener for a factory whose observers have all
						// died, in which case nothing is notified.
						List<PrinoraClientObserversManager.CallBack> callbacks = _manager._getAliveFactoryObserversCallbacks(updatedFactory);
						if (callbacks == null)
							continue;
				
						// Callbacks are iterated over a copy, so registrations that change the
						// stored list during notification don't disturb the loop.
						List<PrinoraClientObserversManager.CallBack> callbacksCopy = new List<PrinoraClientObserversManager.CallBack>(callbacks);

						List<PrinoraClientObserversManager.CallBack> callbacksCopy2 = new List<PrinoraClientObserversManager.CallBack>(callbacksCopy);

						foreach (PrinoraClientObserversManager.CallBack callback in callbacksCopy2)
						{
							try
							{
								// Exceptions are swallowed so that one failing observer doesn't
								// stop notification of the rest or kill the thread.
								callback.ModifiedFactoryNotification(updatedFactory.Name);
							}
							catch
							{
								// ignore errors
							}
						}
					}
				}
			}
			/// <summary>
			/// A factory already queued is skipped without a pulse; the pending entry alone is
			/// enough for Run to process it.
			/// </summary>
			internal void PushUpdatedFactory(VallaraBaseObject.Factory factory)
			{
				lock (_updatedFactories)
				{
					if (_updatedFactories.Contains(factory))
					{
						VallaraLog.Info("SERVER_NOTIF", "Factory " + factory.Name + " skipped");
						return;
					}
						
					VallaraLog.Info("SERVER_NOTIF", "Factory " + factory.Name + " registered");
					_updatedFactories.Add(factory);
				}

				lock (_monitorLock)
				{
					// Pulse must be called while holding _monitorLock. A pulse sent while Run is
					// busy is lost, but the queue check before waiting covers that case.
					Monitor.Pulse(_monitorLock);
				}
			}
			#endregion
		}
		private UpdatedFactoriesNotificationThread _updatedFactoriesNotificationThread;
		#endregion

		
		#region INTERNAL THREAD
		/// <summary>
		/// Sweeps liveness periodically. GetAliveClientIds is called only for its side effect of
		/// unregistering timed-out clients.
		/// </summary>
		private class ProxyAliveClientMonitorThread : VallaraThread
		{
			private PrinoraRemoteClientsManager _clientMng;
		
			#region CONSTRUCTOR
			internal ProxyAliveClientMonitorThread(PrinoraRemoteClientsManager clientMng) : base("ProxyAliveClientMonitorThread")
			{
				_clientMng = clientMng;
			}
			#endregion

			#region METHODS
			public override void Run()
			{
				while (!IsStopRequested)
				{
					_clientMng.GetAliveClientIds();
					// The heartbeat timeout setting is also passed to VallaraCore.Sleep as the
					// pause between sweeps.
					VallaraCore.Sleep(PrinoraRemotingConfigContainer.HeartbeatTimeOutInSeconds);
				}
			}
			#endregion
		}
		private ProxyAliveClientMonitorThread _proxyAliveClientMonitorThread;
		#endregion
	}
}

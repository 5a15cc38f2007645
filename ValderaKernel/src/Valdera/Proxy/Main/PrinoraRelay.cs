/*
 * Connects a client to a remote cache service over .NET Remoting TCP channels and keeps
 * client-side proxy objects in step with it. Nearly every remote call follows one pattern: build a
 * context with CreateContext, take a service reference from AllocService with an operation kind,
 * call it, and hand the reference back through FreeService in a finally block. AllocService and
 * FreeService also bracket the performance counters, and they pool service references unless the
 * relay holds a dedicated remote reference. GetProxy resolves keys through transaction scopes,
 * then builder mappings, then a fixed-size hashed slot array, and creates a proxy on a miss.
 * TrackRemoteChanges polls the server for changes since CurrentTick and stamps per-interface tick
 * tables, which NeedsRefresh compares against proxy ticks; a relay not bound to the data layer
 * hands both to its bound relay.
 */
namespace Valdera.Proxy.Main {
	using System;
	using System.Collections;
	using System.Collections.Generic;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Runtime.Remoting;
	using System.Runtime.Remoting.Channels;
	using System.Runtime.Remoting.Channels.Tcp;
    using System.Runtime.Remoting.Lifetime;
    using System.Threading;
    using Valdera.Kernel.Collections;
	using Valdera.Kernel.Core;
	using Valdera.Kernel.DateTime;
	using Valdera.Kernel.Expressions;
	using Valdera.Kernel.Meta;
    using Valdera.Kernel.Proxy;
    using Valdera.Kernel.Proxy.Observers;
	using Valdera.Kernel.Remoting;
    using Valdera.Kernel.Services;
    using Valdera.Kernel.Cluster;
    using Valdera.Kernel.Threading;
    using Net= System.Net;
    using Sage.Common.Tools.Services;    
    using PrinoraServiceContainer = Valdera.Kernel.Meta.PrinoraServiceContainer;

    /// <summary>
    /// The client-side main object.
    /// </summary>
    public abstract class PrinoraRelay : VallaraObject, IVallaraIdentityManager, IVallaraRemotingResolver, IVallaraDomainParameterValueManager {
		/// <summary>
		/// Process-wide callback provider shared by every relay; Connect creates it at most once,
		/// under _globalSyncRoot, and only when callbacks are published.
		/// </summary>
		private static PrinoraClientCallbackProvider _clientCallbackProvider = null;
		/// <summary>
		/// One heartbeat thread per process, created and started by the first relay whose Connect
		/// reaches it, and bound to that relay for its whole life.
		/// </summary>
		private static ServerHeartbeatThread _serverHeartbeatThread = null;
		/// <summary>
		/// Generated once by the static constructor and sent in every remoting context, so all
		/// relays in the process present the same client id.
		/// </summary>
		private static Guid _clientId;
		/// <summary>
		/// Guards the process-wide static state that Connect sets up: callback provider, heartbeat
		/// thread and observer connection.
		/// </summary>
		private static readonly object _globalSyncRoot = new object();

		/// <summary>
		/// Set at the very start of Connect so repeated calls return at once; the catch block
		/// clears it again so a failed connect can be retried.
		/// </summary>
		private bool _connectDone = false;
		/// <summary>
		/// Fixed-size slot cache indexed by key hash (see _getCacheIndex); each slot holds one
		/// proxy, so two keys with the same index evict each other.
		/// </summary>
		private readonly VallaraBaseObject[] _cachedProxyInstances;
		/// <summary>
		/// Pool of service references reused between calls; only used while _remoteRef is null, and
		/// accessed under its SyncRoot.
		/// </summary>
		private readonly VallaraStack _servicePool;
        private VallaraMainManager _mainManagerProxy;
        private readonly string _name;
        private string _cacheId;
        private string _displayName;
        private readonly VallaraBaseWorld _world;
        /// <summary>
        /// Server tick reached by the last TrackRemoteChanges; other code reads it through
        /// CurrentTick, which redirects to the data-layer-bound relay.
        /// </summary>
        private long _tick = 0;
        /// <summary>
        /// Maps interface name to InterfaceTrackingInfo; reads and rebuilds happen under its
        /// SyncRoot.
        /// </summary>
        private readonly VallaraHashtable _trackingInfos = new VallaraHashtable();
        /// <summary>
        /// Maps a boxed builder id to its builder while _submitTransaction runs, so
        /// _getBuilderProxy can find builder proxies outside a transaction scope.
        /// </summary>
        private readonly VallaraHashtable _builderMap = new VallaraHashtable();
        /// <summary>
        /// Per-domain property bitsets accumulated by _combineBits; _nextBits collects requests
        /// since the last swap and becomes _currentBits at the next swap.
        /// </summary>
        private VallaraBitSet[] _currentBits = null;
        private VallaraBitSet[] _nextBits = null;
        /// <summary>
        /// Per-domain count of _combineBits calls, indexed by factory InternalId; decides when the
        /// bitsets rotate.
        /// </summary>
        private readonly int[] _bitsTicks;
        /// <summary>
        /// Time of the last change poll; non-mandatory TrackRemoteChanges calls within
        /// RefreshMillis of it are skipped.
        /// </summary>
        private VallaraTimestamp _refreshStamp = new VallaraTimestamp();
        private Dictionary<Type, PrinoraRelay> _subRelaysByType = new Dictionary<Type, PrinoraRelay>();
        /// <summary>
        /// Domain parameter values cached with the tick at which they were fetched;
        /// GetDomainParameterValue reuses them only within that tick.
        /// </summary>
        private Dictionary<string, DomainParameterEntry> _domainParametersByName = new Dictionary<string, DomainParameterEntry>();
        #region UnitTests
        /// <summary>
        /// These counters only move while TraceRelayOperations is true, so they count refreshes,
        /// contexts and preloads for tests without cost otherwise.
        /// </summary>
        internal int UNITTESTS_REFRESH_COUNT = 0;
        internal int UNITTESTS_CREATE_CONTEXT_COUNT = 0;
        internal int UNITTESTS_PRELOAD_SEGMENT_COUNT = 0;
        internal int UNITTESTS_PRELOAD_COUNT = 0;
        #endregion

        internal bool TraceRelayOperations = false;
        private PerfCounter _perfCounter = new PerfCounter();

        /// <summary>
        /// Reading the DefaultDomain of the two enumeration types forces their domains to
        /// initialize before any relay exists; the assembly resolver is registered once per
        /// process.
        /// </summary>
        static PrinoraRelay() {
            _clientId = PrinoraGuidFactory.NewGuid();
            // forces the initialization of the enumeration domains
            VallaraDomain domain = VallaraError.SeverityEnum.DefaultDomain;
            domain = VallaraPropertyFilter.OpEnum.DefaultDomain;
            VallaraAssemblyResolver.Register();
        }

        /// <summary>
        /// The bitset and tick arrays are sized by the world's domain count, so a factory's
        /// InternalId must be below that count to index them; the new relay is registered with the
        /// relay provider service.
        /// </summary>
        protected PrinoraRelay(VallaraBaseWorld world, string name) {
            _cachedProxyInstances = new VallaraBaseObject[PrinoraCacheConfigContainer.ProxyCacheSize];
            _servicePool = new VallaraStack();
			_world = world;
			_name = name;
			int domainNumber = _world.Domains.Count;
			_currentBits = new VallaraBitSet[domainNumber];
			_nextBits = new VallaraBitSet[domainNumber];
			_bitsTicks = new int[domainNumber];
            PrinoraServiceContainer.Instance.GetService<IPrinoraRelayProviderService>().RegisterRelay(this);
        }

        /// <summary>
        /// Reuses a relay of the requested type already known to the provider service and only
        /// calls creator when none exists; the result replaces any sub-relay stored under the same
        /// type.
        /// </summary>
        protected RelayType RegisterSubRelay<RelayType>(RelayCreatorDelegate<RelayType> creator) where RelayType : PrinoraRelay {
            IPrinoraRelayProviderService relayProviderService = PrinoraServiceContainer.Instance.GetService<IPrinoraRelayProviderService>();
            RelayType target = relayProviderService.GetRelay<RelayType>();
            if (target == null) {
                target = creator();
            }
            _subRelaysByType[typeof(RelayType)] = target;
            return target;
        }
        protected delegate RelayType RelayCreatorDelegate<RelayType>()  where RelayType : PrinoraRelay;

        private delegate void CallBackAllocator(int portNumber);

        /// <summary>
        /// Stores the relay under its runtime type, so a later GetSubRelay must ask for that exact
        /// type to find it.
        /// </summary>
        [Obsolete("Use RegisterSubRelay(creator) instead")]
        protected void RegisterSubRelay(PrinoraRelay subRelay) {
            _subRelaysByType[subRelay.GetType()] = subRelay;
        }

        /// <summary>
        /// Returns this relay when the requested type is its own type or a base of it; otherwise it
        /// looks up the dictionary, whose indexer throws KeyNotFoundException for a type never
        /// registered.
        /// </summary>
        public SubRelayType GetSubRelay<SubRelayType>() where SubRelayType : PrinoraRelay {
            if (typeof(SubRelayType) == this.GetType())
                return (SubRelayType)(object)this;
            else if (this is SubRelayType)
                return (SubRelayType)(object)this;
            else
                return (SubRelayType)_subRelaysByType[typeof(SubRelayType)];
        }

        private IVallaraDomainDescriptorManager _domainDescriptorManager;
        /// <summary>
        /// Throws when the world has no descriptor manager factory; until this succeeds,
        /// DomainDescriptorManager returns null.
        /// </summary>
        protected void EnablePolymorphicDomainsSupport() {
            if (ProxyWorld.DomainDescriptorManagerFactory == null)
                throw new VallaraException("Domain descriptors are disabled.");
            _domainDescriptorManager = (VallaraDomainDescriptorManager)ProxyWorld.DomainDescriptorManagerFactory.NewInstance(this, null);
        }

        internal IVallaraDomainDescriptorManager DomainDescriptorManager {
            get { return _domainDescriptorManager; }
        }

        private Kernel.Meta.Information.IVallaraInformationManager _informationManager;
        /// <summary>
        /// Built on first access from the world's information manager factory and then reused for
        /// the relay's lifetime.
        /// </summary>
        public Kernel.Meta.Information.IVallaraInformationManager InformationManager {
            get {
                if (_informationManager == null)
                    _informationManager = (Kernel.Meta.Information.VallaraInformationManager)ProxyWorld.InformationManagerFactory.NewInstance(this, null);
                return _informationManager;
            }
        }        

        /// <summary>
        /// Only the data-layer-bound relay advances _tick in TrackRemoteChanges, so every other
        /// relay reports the bound relay's tick to keep ticks consistent across sub-relays.
        /// </summary>
        internal long CurrentTick {
			get {
                if (_isBoundToDataLayer)
                    return _tick;
                else {
                    return DataLayerBoundRelay._tick;
                }
			}
		}

        public string Name {
            get {
                return _name;
            }
		}

        public VallaraBaseWorld ProxyWorld {
            get {
				return _world;
			}
		}

		public IVallaraIdentityManager IdentityManager { get { return this; } }

		internal string CacheId {
			get {
				return _cacheId;
			}
		}

		/// <summary>
		/// Falls back to the cache id when the server gave no display name; both are null before
		/// the first _reconnect.
		/// </summary>
		public string DisplayName {
			get {
				if (string.IsNullOrEmpty(_displayName))
					return _cacheId;
                else
                    return (_displayName);
			}
		}

		/// <summary>
		/// Pairs a parameter value with the tick it was fetched at, so cached values expire as soon
		/// as the tick moves on.
		/// </summary>
		private class DomainParameterEntry {
			private int _value;
			private long _tick;
			internal DomainParameterEntry(int value, long tick) {
				_value = value;
				_tick = tick;
			}
			internal int Value { get { return _value; } }
			internal long Tick { get { return _tick; } }
		}
		
		/// <summary>
		/// A cached value is returned only when fetched at the current tick; for example, a value
		/// read at tick 5 is fetched again once TrackRemoteChanges moves the tick to 6, and the new
		/// value replaces the entry.
		/// </summary>
		public int GetDomainParameterValue(string parameterName) {
			DomainParameterEntry cachedEntry;
			if (_domainParametersByName.TryGetValue(parameterName, out cachedEntry)) {
				if (cachedEntry.Tick == CurrentTick) 
					// current tick in cache
					return cachedEntry.Value; 
			}		
			VallaraRemotingContext context=CreateContext();
			VallaraRemoteService service = AllocService(RemoteOperationEnum.GetDomainParameterValue);
			try {
				int ret;
				ret = service.GetDomainParameterValue(context, parameterName);
				// store
				_domainParametersByName[parameterName] = new DomainParameterEntry(ret, CurrentTick);
				return ret;
			}
			finally {
				FreeService(service);
			}
		}

		/// <summary>
		/// Does nothing unless monitoring is on; it swaps in a new counter, so callers holding the
		/// old PerformanceCounter keep its totals.
		/// </summary>
		public void ResetCounters() { 
			if (!PrinoraProxyConfigContainer.MonitorClientPerformances) 
				return;
			_perfCounter = new PerfCounter();
		}

		public PerfCounter PerformanceCounter {
			get {
				return _perfCounter;
			}
		}

		/// <summary>
		/// Each remote call is tagged with one of these kinds; PerfCounter sizes its arrays from
		/// the member count and indexes them by the numeric value.
		/// </summary>
		public enum RemoteOperationEnum {
			ApplicationSpecific, 
			CreateInstance, 
			GetChangeInfo, 
			GetDomainParameterValue,
			GetIdentities,
			GetIdentitiesFromContext, 
			GetIdentitiesSuchThat,
			GetIdentityCount, 
			GetRemoteInterfaceInfo, 
			GetCacheInfos,
			GetIsOffLine,
			OpenClientSession,
			GetAliveClientSessionsCount,
			GetCacheDisplayName,
			GetAliveClientSessionsIds,
			GetClientIPAddress,
			HasMainManagerSession,
			GetServerHeartbeatTimeOut,
			ServerHeartbeat,
			RegisterCallbackProvider,
			UnregistrationFromServer,
			CloseClientSession,
			IsKeyValid,
			RefreshProxy,
			SubmitTransaction,
			GetClusterInstance,
			RegisterFactoryObserver,
			UnregisterFactoryObserver,
			AutoPropertyPreload,
			ManualPropertyPreload,
			GetProgressThreadStatus,
			CancelAsyncJob
		}

		/// <summary>
		/// Counts and times remote calls per operation kind; AllocService calls StartOperation and
		/// FreeService calls EndOperation, so each end closes the most recent start.
		/// </summary>
		public class PerfCounter {
			private long 
				_overallCalls = 0;
			private TimeSpan 
				_overallRemoteDuration = new TimeSpan();
			private long[] 
				_calls = new long[Enum.GetNames(typeof (RemoteOperationEnum)).Length];
			private Stack<Context> 
				_operationsStack = new Stack<Context>();
			private TimeSpan[] 
				_remoteDurations = new TimeSpan[Enum.GetNames(typeof (RemoteOperationEnum)).Length];

			internal PerfCounter() {
			}

			/// <summary>
			/// Remembers which operation started and when, so EndOperation can charge the elapsed
			/// time to the right slot.
			/// </summary>
			private class Context {
				internal RemoteOperationEnum Operation;
				internal DateTime StartTime;
				internal Context(RemoteOperationEnum operation) {
					Operation = operation;
					StartTime = DateTime.Now;
				}
			}

			/// <summary>
			/// Counts the call immediately and pushes its start record; the duration is only added
			/// when the matching EndOperation pops it.
			/// </summary>
			internal void StartOperation(RemoteOperationEnum remoteOperation) {
				_overallCalls++;
				_calls[(int) remoteOperation]++;
				_operationsStack.Push(new Context(remoteOperation));
			}

			/// <summary>
			/// Pops the latest start record; Stack.Pop throws InvalidOperationException when no
			/// operation is open.
			/// </summary>
			internal void EndOperation() {
				Context item = _operationsStack.Pop();
				// Durations use DateTime.Now wall-clock time, so they include network and server
				// time for the call.
				TimeSpan duration = DateTime.Now - item.StartTime;
				_overallRemoteDuration += duration;
				_remoteDurations[(int) item.Operation] += duration;
			}

			/// <summary>
			/// Returns the live array rather than a copy, so callers see later updates and can
			/// alter the counts.
			/// </summary>
			public long[] Calls {
				get {
					return _calls;
				}
			}

			public long OverallCalls { 
				get { 
					return _overallCalls;
				} 
			}

			public TimeSpan[] RemoteDurations {
				get {
					return _remoteDurations;
				}
			}

			public TimeSpan OverallRemoteDuration {
				get {
					return _overallRemoteDuration;
				}
			}
		}

		/// <summary>
		/// Runs a mandatory poll, so the RefreshMillis throttle does not apply.
		/// </summary>
		public void ForceResynchronizationWithServer() {
			TrackRemoteChanges(true);
		}

		/// <summary>
		/// Widens a refresh request with the properties recently requested for the same domain, so
		/// one fetch loads them together. Every period calls (property count times TickFactor) the
		/// arrays rotate: with 4 properties and a TickFactor of 10, the 40th call swaps. The
		/// counter is per domain, but the swap replaces the arrays for all domains.
		/// </summary>
		private VallaraBitSet _combineBits(VallaraBaseObject.Factory factory, VallaraProperty[] properties, VallaraBitSet bits) {
			int domainIndex = factory.InternalId;
			int period = properties.Length * PrinoraProxyConfigContainer.TickFactor;
			if ((++_bitsTicks[domainIndex]) % period == 0) {
				if (PrinoraCacheConfigContainer.ProxyTraceEnabled)
					VallaraLog.Debug("proxy tick swap: factory=" + factory.Name + ", tick=" + _bitsTicks[domainIndex]);
				// clear & swap bitsets
				_currentBits = _nextBits;
				_nextBits = new VallaraBitSet[_currentBits.Length];
			}
			VallaraBitSet result;
			VallaraBitSet current = _currentBits[domainIndex];
			// Without earlier bits for the domain the request is used as is; otherwise the union
			// of past and new bits is both stored and returned.
			result = (current == null) ? bits : current.Union(bits);
			_currentBits[domainIndex] = result;
			// accumulate in next bits
			VallaraBitSet next = _nextBits[domainIndex];
			// _nextBits only holds bits requested since the last swap, so a property not requested
			// for a whole period drops out of the union after the following swap.
			_nextBits[domainIndex] = (next == null) ? bits : next.Union(bits);
			return result;
		}

        /// <summary>
        /// Needs either an explicit builder or an active transaction scope whose builder is used.
        /// The server returns one data record per interface of the new instance; a proxy is
        /// created, initialized and added to the builder for each, data is applied with a full
        /// bitset, and the first proxy is returned.
        /// </summary>
        public VallaraBaseObject CreateInstance(VallaraObjectBuilder builder, VallaraInterface itf) {
			VallaraRemotingContext context = CreateContext();
			VallaraRemoteService service = AllocService(RemoteOperationEnum.CreateInstance);
			VallaraObjectBuilder workingBuilder;
			if (builder == null) {
				VallaraTransactionScope scope = VallaraTransactionScope.GetScope(this.VallaraMainManager);
				if (scope == null)
					throw new VallaraException("Invalid attempt to create a proxy outside of builder: " + itf.Name);
				workingBuilder = scope.Builder;
			} else
				workingBuilder = builder;
			try {
				VallaraRemoteData[] interfaceList = service.CreateInstance(context, itf.Name);
				// A null or empty reply from the server means the instance could not be created
				// and is reported as an error.
				if ((interfaceList == null) || (interfaceList.Length == 0))
					throw new VallaraException("Could not create an instance of " + itf.Name);
				VallaraBaseObject[] proxyList = new VallaraBaseObject[interfaceList.Length];
				for (int index = 0; index < interfaceList.Length; index++) {
					VallaraBaseObject.Factory proxyFactory = FindProxyFactory(interfaceList[index].InterfaceName);
					VallaraBaseObject proxyInstance = proxyFactory.NewInstance(VallaraMainManager);
					
					proxyInstance.Init(this, interfaceList[index].Key, workingBuilder);
				    workingBuilder.Add(proxyInstance);
					proxyList[index] = proxyInstance;
				}

				// Data is applied only after every proxy of the instance has been created and
				// initialized, walking from the last record back to the first.
				for (int index = interfaceList.Length - 1; index >= 0; index--)
					proxyList[index].ProxyContext.SetProxyData(interfaceList[index], VallaraBitSet.Full);
				return proxyList[0];
			}
			finally {
				FreeService(service);
			}
		}

        private PrinoraMulticastHelper _multiCastHelper;

        /// <summary>
        /// Asks the multicast helper for the main host; returns false and leaves the URL untouched
        /// when no host is found, otherwise builds the URL from the discovered host and port.
        /// </summary>
        public bool DiscoverConnectionInfo(string serviceName) {
            _multiCastHelper = PrinoraMulticastHelper.Instance;
            string host = _multiCastHelper.GetMainHost();
            if(String.IsNullOrEmpty(host))
                return false;
            int port = _multiCastHelper.GetMainHostPort();
            SetConnectionInfo(host, port, serviceName);
            return true;
        }

        public abstract Type RemoteInterface { get; }

        public void SetConnectionInfo(string host, int port, string serviceName) {
			if (host.Equals("(auto)"))
				DiscoverConnectionInfo(serviceName);
			else
				_remoteUrl = "tcp://" + host + ":" + port + "/" + serviceName;
		}

        public abstract void SetConnectionInfo(string host);
        /// <summary>
        /// Stays "&lt;undefined&gt;" until SetConnectionInfo or a successful discovery runs.
        /// </summary>
        private string _remoteUrl = "<undefined>";

		/// <summary>
		/// Emptying the slots forces GetProxy to build fresh proxies, which _reconnect needs after
		/// the cache id changes.
		/// </summary>
		private void _resetLocalCache() {
			for (int index = 0; index < _cachedProxyInstances.Length; index++)
				_cachedProxyInstances[index] = null;
		}

		/// <summary>
		/// Asks the main relay's service for a reference dedicated to this relay's type name; once
		/// set, this relay's AllocService returns it instead of using the pool.
		/// </summary>
		private void _initRemoteRef(PrinoraRelay mainRelay) {
			VallaraRemotingContext context = mainRelay.GetContext();
			VallaraRemoteService service = mainRelay.AllocService();
			try {
				_remoteRef = service.GetRemoteForRelay(context, this.GetType().Name);
			}
			finally {
				mainRelay.FreeService(service);
			}
        }
        private PrinoraRelay _dataLayerBoundRelay;
        /// <summary>
        /// Resolved on first use: this relay when it is bound, otherwise the first bound sub-relay;
        /// the result is cached, and stays null while no bound relay is found.
        /// </summary>
        internal PrinoraRelay DataLayerBoundRelay {
            get {
                if (_dataLayerBoundRelay == null) {
                    if (_isBoundToDataLayer)
                        _dataLayerBoundRelay = this;
                    else {
                        foreach (PrinoraRelay r in _subRelaysByType.Values) {
                            if (r._isBoundToDataLayer) {
                                _dataLayerBoundRelay = r;
                                break;
                            }
                        }
                    }
                }
                return _dataLayerBoundRelay;
            }
        }
        bool _isBoundToDataLayer;
        /// <summary>
        /// Runs once per relay: reads cache info, marks the main manager, wires sub-relays, runs
        /// _reconnect when the cache id differs, then sets up sessions, callbacks, heartbeat and
        /// observers.
        /// </summary>
        public void Connect() {
            if (_connectDone)
                return;
            _connectDone = true;

            try {
                string cacheId;
                long cacheSessionId;
                // The server reports the cache id, a session id and whether this relay is bound to
                // the data layer; the session id is not used further here.
                _getCacheInfos(out cacheId, out cacheSessionId, out _isBoundToDataLayer);
                ((PrinoraBaseMainManager)VallaraMainManager).IsBoundToDataLayer = _isBoundToDataLayer;
                PrinoraRelay r;
                //set bound relay before _initRemoteRef to avoid recursion
                if (_isBoundToDataLayer) {
                    // Sub-relays point their DataLayerBoundRelay at this relay, so their
                    // CurrentTick and change tracking come from it.
                    foreach (PrinoraRelay subRelay in _subRelaysByType.Values) {
                        r = subRelay;
                        r._dataLayerBoundRelay = this;
                    }
                }
                // Each sub-relay gets its own remote reference from this relay's service through
                // _initRemoteRef.
                foreach (PrinoraRelay subRelay in _subRelaysByType.Values) {
                    r = subRelay;
                    r._initRemoteRef(this);
                }

                // On the first connect _cacheId is still null, so this always runs then,
                // registering the resolver and loading the display name.
                if (!cacheId.Equals(_cacheId)) {
                    _reconnect(cacheId);
                }

                ((PrinoraBaseMainManager)VallaraMainManager).ProxyRelayIsConnected();

                // The sessions manager service is added only when none is registered yet, so only
                // the first relay to connect becomes its backing relay.
                if (PrinoraProxyConfigContainer.UseRemoteSessions) {
                    if (SctServiceContainer.Instance.GetService<IPrinoraRemoteSessionsManagerService>() == null) {
                        SctServiceContainer.Instance.AddService<IPrinoraRemoteSessionsManagerService>(new SessionsManagerService(this));
                    }
                }

                // Stays 0 unless this call creates the callback provider; it is only used in the
                // log message.
                int portNumber = 0;
                lock (_globalSyncRoot) {
                    // callback provider is allocated just once for each client, since it does not depend on the connection
                    if (PrinoraProxyConfigContainer.PublishCallback) {
                        // The provider must be assigned before _allocateCallbackTcpServerChannel,
                        // which reads its type, and before _registerCallbackProvider, which sends
                        // it to the server.
                        if (_clientCallbackProvider == null) {
                            _clientCallbackProvider = CreateCallbackProvider();
                            portNumber = _allocateCallbackTcpServerChannel();
                            _registerCallbackProvider();
                            VallaraLog.Info(PrinoraRemotingHelper.LOGGING_EVT, "Ready to receive callbacks on port " + portNumber);
                        }
                    } else {
                        VallaraLog.Info(PrinoraRemotingHelper.LOGGING_EVT, "Not configured to receive callbacks.");
                    }

                    // The heartbeat thread's constructor makes a remote call on this relay to
                    // learn the server timeout before the thread starts.
                    if (_serverHeartbeatThread == null) {
                        VallaraLog.Info(PrinoraRemotingHelper.LOGGING_EVT, "Remoting layer initialized, clientId '" + _clientId + "'");
                        _serverHeartbeatThread = new ServerHeartbeatThread(this);
                        _serverHeartbeatThread.Start();
                    }

                    // observers management
                    if (PrinoraProxyConfigContainer.UseObservers) {
                        ObserversManager.Connect(this);
                    }
                } // lock (_globalSyncRoot) {
                VallaraLog.Info(PrinoraRemotingHelper.LOGGING_EVT, "Connected to cache '" + DisplayName + "' (cacheId = '" + _cacheId + "'), type = " + this.GetType().FullName);
            } catch (Exception e) {
                _connectDone = false;
                throw new VallaraException(e, "relay can't connect");
            }
        }

        private PrinoraClientObserversManager _observersManager;
		/// <summary>
		/// Created on first access from the main manager proxy, cast to PrinoraBaseMainManager.
		/// </summary>
		internal PrinoraClientObserversManager ObserversManager {
			get {
				if (_observersManager == null)
					_observersManager = new PrinoraClientObserversManager((PrinoraBaseMainManager)_mainManagerProxy);
				return _observersManager;
			}
		}

		/// <summary>
		/// Publishes the callback provider's type as a SingleCall well-known object named
		/// "CallBack_" plus the client id, so each server callback gets a new instance; returns the
		/// port used.
		/// </summary>
		private static int _allocateCallbackTcpServerChannel() {
			return PrinoraRemotingHelper.AllocateCallbackTcpServerChannel(_clientCallbackProvider.GetType(), "CallBack_"+ClientId, WellKnownObjectMode.SingleCall);
		}

		public virtual string RemoteUrl {
			get {
				return _remoteUrl;
			}
		}

		/// <summary>
		/// The assertion enforces that the main manager is set once and never replaced.
		/// </summary>
		public VallaraMainManager VallaraMainManager {
			get {
				return _mainManagerProxy;
			}
			set {
				VallaraCore.Assert(_mainManagerProxy == null);
				_mainManagerProxy = value;
			}
		}

		/// <summary>
		/// Subclasses override this to supply their own callback provider; Connect calls it at most
		/// once per process.
		/// </summary>
		protected virtual PrinoraClientCallbackProvider CreateCallbackProvider()	{
			return new PrinoraClientCallbackProvider();
		}

		public static Guid ClientId {
			get { return _clientId; }
		}

		/// <summary>
		/// Registers the observers manager's global callback for the factory on the server, so
		/// server-side changes are reported back to this client.
		/// </summary>
		public void RegisterFactoryObserver(string factoryName) {
			VallaraRemotingContext context = CreateContext();
			VallaraRemoteService service = AllocService(RemoteOperationEnum.RegisterFactoryObserver);
			try {
				service.RegisterFactoryObserver(context, factoryName, ObserversManager.GlobalCallBack);
			}
			finally {
				FreeService(service);
			}
		}

		public void UnregisterFactoryObserver(string factoryName) {
			VallaraRemotingContext context = CreateContext();
			VallaraRemoteService service = AllocService(RemoteOperationEnum.UnregisterFactoryObserver);
			try {
				service.UnregisterFactoryObserver(context, factoryName, ObserversManager.GlobalCallBack);
			}
			finally {
				FreeService(service);
			}
		}

		/// <summary>
		/// Sends the client id together with the provider, so the server can reach this client's
		/// callback endpoint; no remoting context is created for this call.
		/// </summary>
		private void _registerCallbackProvider() {
			VallaraRemoteService service = AllocService(RemoteOperationEnum.RegisterCallbackProvider);
			try {
				service.RegisterCallbackProvider(_clientId, _clientCallbackProvider);
				VallaraLog.Info("REMOTING", "Callback provider registered to server");
			}
			finally {
				FreeService(service);
			}
		}

        /// <summary>
        /// Dedicated reference set by _initRemoteRef; while set, AllocService returns it and
        /// FreeService leaves it out of the pool.
        /// </summary>
        private VallaraRemoteService _remoteRef;

        /// <summary>
        /// A new TcpClientChannel is built on each call, but it is registered only when no channel
        /// with that name is registered yet.
        /// </summary>
        private static TcpClientChannel _clientChannel;
		protected internal VallaraRemoteService CreateService() {
			_clientChannel = new TcpClientChannel();
			if (ChannelServices.GetChannel(_clientChannel.ChannelName) == null)
				ChannelServices.RegisterChannel(_clientChannel, false);
			// Activator.GetObject returns a transparent proxy for the URL; no network traffic
			// happens until a method is called on it.
			VallaraRemoteService service = (VallaraRemoteService) Activator.GetObject(RemoteInterface, RemoteUrl);
			if (service == null)
				throw new VallaraException("cannot connect to service");
			return service;
		}
        
		/// <summary>
		/// With a dedicated reference this returns it without starting a performance count;
		/// otherwise the call is counted as ApplicationSpecific.
		/// </summary>
		protected internal VallaraRemoteService AllocService() {
			if (_remoteRef != null)
				return _remoteRef;
			return AllocService(RemoteOperationEnum.ApplicationSpecific);
		}
		/// <summary>
		/// Counting starts before the dedicated-reference check, so every call is counted; without
		/// a dedicated reference, a pooled reference is popped under the pool lock or a new one is
		/// created.
		/// </summary>
		protected internal virtual VallaraRemoteService AllocService(RemoteOperationEnum remoteOperationKind) {
			if (PrinoraProxyConfigContainer.MonitorClientPerformances)
				_perfCounter.StartOperation(remoteOperationKind);
			if (_remoteRef != null)
				return _remoteRef;
			lock (_servicePool.SyncRoot)
				return (_servicePool.Count > 0) ? (VallaraRemoteService) _servicePool.Pop() : CreateService();
		}

		/// <summary>
		/// Ends the count started by AllocService, then returns the reference to the pool unless it
		/// is the dedicated one.
		/// </summary>
		protected internal virtual void FreeService(VallaraRemoteService service) {
			if (PrinoraProxyConfigContainer.MonitorClientPerformances)
				_perfCounter.EndOperation();
			if (service == _remoteRef)
				return;
			lock (_servicePool.SyncRoot)
				_servicePool.Push(service);
		}

		/// <summary>
		/// Dropping pooled references makes later AllocService calls create fresh ones through
		/// CreateService.
		/// </summary>
		protected internal void InvalidateServicePool() {
			lock (_servicePool.SyncRoot)
				_servicePool.Clear();
		}

        /// <summary>
        /// Maps the remote interface name to its proxy factory through the world; callers cast the
        /// result and rely on it being found.
        /// </summary>
        internal VallaraBaseObject.Factory FindProxyFactory(string interfaceName) {
            return (VallaraBaseObject.Factory)_world.FindDomainByRemoteName(interfaceName);
        }

        /// <summary>
        /// Follows ClonedFrom links back to the original instance, so lookups always hand out the
        /// source object rather than a clone.
        /// </summary>
        private static VallaraBaseObject _uncloneInstance(VallaraBaseObject instance) {
            if (instance == null)
                return null;
            while (instance.Context.ClonedFrom != null)
                instance = instance.Context.ClonedFrom;
            return instance;
        }

        /// <summary>
        /// Looks a key up in the same order as GetProxy but never creates a proxy or asks the
        /// server; the cache slot is returned as stored, without comparing its key.
        /// </summary>
        private VallaraBaseObject _lookupProxyInstance(VallaraRemoteKey key) {
            if (key == null)
                return null;
			VallaraBaseObject ret;
			VallaraTransactionScope scope = VallaraTransactionScope.GetScope(this.VallaraMainManager);
            // Walks from the current scope up through its parents and stops after an isolated
            // scope, so an isolated transaction does not see its parents' proxies.
            for (VallaraTransactionScope currentScope = scope; currentScope != null; currentScope = currentScope.ParentScope) {
                ret = ((VallaraProxyMappingContext)currentScope.Builder.MappingContext).LookupProxy(key);
                if (ret != null)
                    return _uncloneInstance(ret);
                if (currentScope.IsIsolated)
                    break;
			}
			if (key.BuilderId != 0) {
				ret = _getBuilderProxy(key);
				if (ret != null)
                    return _uncloneInstance(ret);
			}
			// check cache
			int index = _getCacheIndex(key);
			ret = _cachedProxyInstances[index];
			return ret;
		}

		/// <summary>
		/// Replaces each element with the instance found for its key when that differs; a read-only
		/// collection is copied to a writeable one and frozen again, a writeable one is changed in
		/// place, and the input is returned when nothing changed.
		/// </summary>
		protected VallaraCollection InternAll(VallaraCollection col) {
			VallaraCollection writeableCol = null;
			for (int index = 0; index < col.Count; index++) {
				VallaraBaseObject proxy = (VallaraBaseObject) col[index];
				if (proxy == null)
					continue;
				VallaraBaseObject cached = _lookupProxyInstance(proxy.RemoteKey);
				if ((cached != null) && (cached != proxy)) {
					if (writeableCol == null)
						writeableCol = col.IsReadOnly ? (writeableCol = col.MakeWriteable()) : col;
					writeableCol[index] = cached;
				}
			}
			if (writeableCol == null)
				return col;
			return (col.IsReadOnly) ? writeableCol.Freeze() : writeableCol;
		}

		protected VallaraList<T> InternAll<T>(VallaraList<T> col) {
			return (VallaraList<T>) InternAll((VallaraCollection) col);
		}

		/// <summary>
		/// Resolves a key in order: scope chain, builder mapping when BuilderId is nonzero and
		/// verify is false, then the slot cache. A missed builder lookup turns verify on, so a new
		/// proxy is created only after the server confirms the key. A final mapping-context check
		/// can still return null.
		/// </summary>
		internal VallaraBaseObject GetProxy(VallaraRemoteKey key, bool verify) {
			if (key == null)
				return null;
			VallaraBaseObject ret;
			VallaraTransactionScope scope = VallaraTransactionScope.GetScope(this.VallaraMainManager);
            for (VallaraTransactionScope currentScope = scope; currentScope != null; currentScope = currentScope.ParentScope) {
                ret = ((VallaraProxyMappingContext)currentScope.Builder.MappingContext).LookupProxy(key);
                if (ret != null)
                    return _uncloneInstance(ret);
                if (currentScope.IsIsolated)
                    break;
			}
			if ((key.BuilderId != 0) && !verify) {
				ret = _getBuilderProxy(key);
				if (ret != null)
                    return _uncloneInstance(ret);
				verify = true;
			}
			// check cache
			int index = _getCacheIndex(key);
            ret = _cachedProxyInstances[index];
			// An empty slot or one holding another key's proxy means a new proxy is built; with
			// verify on, a key the server rejects yields null.
			if ((ret == null) || (!ret.RemoteKey.Equals(key))) {
				// create object
				if (verify && !_isKeyValid(key))
					return null;
				VallaraBaseObject.Factory factory = FindProxyFactory(key.InterfaceName);
				ret = factory.NewInstance(VallaraMainManager);
                // When another main manager serves the world's root type, the new proxy is tied to
                // that manager's relay instead of this one.
                PrinoraBaseMainManager otherMain = (PrinoraBaseMainManager)PrinoraServiceContainer.Instance.GetService<IPrinoraMainManagerProviderService>().GetMainManager(ret.World.RootFactory.Type, ret);
                if (otherMain == null)
                    ret.Init(this, key, null);
                else{
                    ret.Init(otherMain.ProxyContext.Relay, key, null);
                }
                // Only proxies not tied to a builder go into the slot cache, so pending builder
                // objects never replace cached server objects.
                if (ret.ObjectBuilder == null)
                    _cachedProxyInstances[index] = ret;
			} 
			if (ret != null) {
				VallaraProxyMappingContext mappingContext = ret.ProxyContext.MappingContext;
				// A proxy without its own mapping context is checked against the current scope's
				// builder context, if a scope exists.
				if ((mappingContext == null) && (scope != null))
					mappingContext = (VallaraProxyMappingContext)scope.Builder.MappingContext;
				if ((mappingContext != null) && !mappingContext.IsValid(key)) {
					return null;
				}
			}
			return ret;
		}
        /// <summary>
        /// Widening to long before Math.Abs keeps int.MinValue from overflowing; for example hash
        /// -7 with 5 slots gives index 2.
        /// </summary>
        private int _getCacheIndex(VallaraRemoteKey key) {
			return (int) (Math.Abs((long) key.GetHashCode()) % _cachedProxyInstances.Length);
            /*There's a problem with "GetHashCode" collision: it frequently happens that 
             * two different objects have their keys which generate the same hashcode and 
             * thus the same cache index. We should use something like a hashset and not 
             * just a static array...*/
		}

		public VallaraBaseObject GetProxy(VallaraRemoteKey key) {
			return GetProxy(key, false);
		}

        /// <summary>
        /// Builder id 0 means the key is not tied to any pending builder.
        /// </summary>
        public VallaraBaseObject GetProxy(VallaraInterface intf, object[] values) {
            return GetProxy(intf, values, 0);
        }

        /// <summary>
        /// The key is built from the interface name and its formatted identity values, then
        /// resolved without server verification.
        /// </summary>
        public VallaraBaseObject GetProxy(VallaraInterface intf, object[] values, int builderId) {
            VallaraRemoteKey key = new VallaraRemoteKey(intf.Name, intf.FormatIdentity(values), builderId);
            return GetProxy(key, false);
        }

        /// <summary>
        /// Returns null for a null proxy instead of failing the cast.
        /// </summary>
        public static VallaraRemoteKey GetRemoteKey(VallaraTransactable proxyInstance) {
            if (proxyInstance == null)
                return null;
            return ((VallaraBaseObject)proxyInstance).RemoteKey;
        }

		/// <summary>
		/// Builds a collection for the slice start to start+count; each key is linked to the remote
		/// collection and given its position i within the slice, which the internal
		/// PreloadProperties uses to find the proxy. Keys that resolve to null are skipped.
		/// </summary>
		internal VallaraCollection GetProxies(VallaraRemoteCollection keys, int start, int count, bool forceRefresh) {
			VallaraBaseObject.Factory itfFactory = FindProxyFactory(keys.DomainName);
			object[] remoteKeys = keys.Values;
			VallaraCollection entities = itfFactory.NewCollection();
			keys.IssuedCollection = entities;
			for (int i = 0; i < count; i++) {

				VallaraRemoteKey remoteKey = (VallaraRemoteKey)remoteKeys[start + i];
				remoteKey.RemoteCollection = keys;
				remoteKey.IndexInIssuedCollection = i;
				VallaraBaseObject proxy = GetProxy(remoteKey);
                if (proxy == null)
                    continue;
                else {
                    entities.Add(proxy);
                    // A tick of -1 differs from CurrentTick, so NeedsRefresh with forceRelation
                    // reports these proxies as stale and they reload on access.
                    if (forceRefresh)
                        proxy.ProxyContext.Tick = -1L;
                }				
			}
			string[] sortStrings = keys.SortStrings;
			// Sorted results carry the named index, parsed sort expressions, sort bits and
			// restricting values; an unknown index name throws.
			if (sortStrings != null) {
				VallaraExpression[] sortExpressions = itfFactory.ParseExpressions(sortStrings);
				entities.SetIndexInfo(_findIndexFromName(itfFactory, keys.IndexName), sortExpressions, keys.SortBits, keys.RestrictingValues);
			}
			return entities;
		}

		public VallaraCollection GetProxies(VallaraRemoteCollection keys) {
			return GetProxies(keys, 0, keys.Count, false);
		}

		/// <summary>
		/// Resolves every key of the remote collection; unlike GetProxies, it takes the domain
		/// directly from the world and does not mark proxies for refresh.
		/// </summary>
		public VallaraCollection GetCollection(VallaraRemoteCollection remoteCol) {
			VallaraDomain itfFactory = _world.FindDomainByRemoteName(remoteCol.DomainName);
			object[] remoteKeys = remoteCol.Values;
			VallaraCollection entities = itfFactory.NewCollection();
			remoteCol.IssuedCollection = entities;
			for (int i = 0; i < remoteKeys.Length; i++) {
				VallaraRemoteKey remoteKey = (VallaraRemoteKey) remoteKeys[i];
				remoteKey.IndexInIssuedCollection = i;
				remoteKey.RemoteCollection = remoteCol;
				VallaraBaseObject proxy = GetProxy(remoteKey);
				if (proxy != null) // may be null if deleted
					entities.Add(proxy);
			}
			string[] sortStrings = remoteCol.SortStrings;
			if (sortStrings != null) {
				VallaraExpression[] sortExpressions = itfFactory.ParseExpressions(sortStrings);
				entities.SetIndexInfo(_findIndexFromName((VallaraBaseObject.Factory)itfFactory, remoteCol.IndexName), sortExpressions, remoteCol.SortBits, remoteCol.RestrictingValues);
			}
			return entities;
		}

		/// <summary>
		/// Throws with the factory and index name instead of returning null, so callers never
		/// receive a null index.
		/// </summary>
		private VallaraIndex _findIndexFromName(VallaraBaseObject.Factory factory, string indexName) {
			VallaraIndex index = factory.GetIndexByName(indexName);
			if (index != null)
				return index;
			throw new VallaraException("Could not resolve index " + factory.Name + "." + indexName);
		}

		/// <summary>
		/// Fetches every identity of the interface through the start-key overload, with no start
		/// key and no filter.
		/// </summary>
		public VallaraCollection GetAllProxies(VallaraInterface intf) {
            VallaraRemoteCollection remoteCol = _getIdentities(intf, null, -1 /* all */, null);
			return GetCollection(remoteCol);
		}

		/// <summary>
		/// The server evaluates the such-that, sort and distinct expressions; the keys it returns
		/// are turned into proxies by GetCollection.
		/// </summary>
		internal VallaraCollection GetProxies(VallaraInterface intf, string suchThat, string sortedBy, string distinctOn) {
			VallaraRemoteCollection remoteCol = _getIdentities(intf, suchThat, sortedBy, distinctOn);
			return GetCollection(remoteCol);
		}

        /// <summary>
        /// A null builder removes the mapping, which _submitTransaction uses in its finally block.
        /// </summary>
        private void _mapBuilder(object key, VallaraObjectBuilder builder) {
            lock (_builderMap.SyncRoot) {
                if (builder == null)
                    _builderMap.Remove(key);
                else
                    _builderMap[key] = builder;
            }
        }
        /// <summary>
        /// Inside a scope the scope's builder is used; outside, the builder registered in
        /// _builderMap during a submit is used, and the assertion fails when neither exists.
        /// </summary>
        private VallaraBaseObject _getBuilderProxy(VallaraRemoteKey key) {
            VallaraObjectBuilder builder;
			VallaraTransactionScope scope = VallaraTransactionScope.GetScope(this.VallaraMainManager);
			VallaraProxyMappingContext mappingContext;
			if (scope != null)
				builder = scope.Builder;
			else {
				lock (_builderMap.SyncRoot)
					builder = (VallaraObjectBuilder) _builderMap[VallaraInteger.Box(key.BuilderId)];
			}
            VallaraCore.Assert(builder != null);
            mappingContext = (VallaraProxyMappingContext)builder.MappingContext;
            return mappingContext.LookupProxy(key);
        }

		/// <summary>
		/// Makes this relay the resolver that _reconnect registers under the cache id, mapping
		/// remote keys to proxies.
		/// </summary>
		public object Resolve(VallaraRemoteKey key) {
			return GetProxy(key);
		}

        /// <summary>
        /// Sends at 90% of the server timeout, leaving a 10% margin: a 60-second timeout gives a
        /// period of 54000 ms.
        /// </summary>
        internal static int ComputePeriodInMillisOfHeartbeatSender(int serverHeartbeatTimeoutInSeconds) {
            //creation of heart beat to permit to the server to know if 
            //the client is stull listenning well.
            return (int)((serverHeartbeatTimeoutInSeconds * 1000)*0.9);
        }
        /// <summary>
        /// One remote property read; the heartbeat thread calls it once when it is constructed.
        /// </summary>
        private int _getServerHeartbeatTimeOutInSeconds() {
            VallaraRemoteService service = AllocService(RemoteOperationEnum.GetServerHeartbeatTimeOut);
            try {
                return service.ServerHeartbeatTimeOutInSeconds;
            } finally {
                FreeService(service);
            }
        }

		/// <summary>
		/// Uses GetContext rather than CreateContext, so the test context counter is not
		/// incremented; send errors are logged and swallowed, so the heartbeat loop keeps running.
		/// </summary>
		private void _heartbeat() {
			VallaraRemotingContext context = this.GetContext();
			VallaraRemoteService service = AllocService(RemoteOperationEnum.ServerHeartbeat);
			try {
                try {
                    service.Heartbeat(context);
                } catch (Exception e) {
                    VallaraLog.Error(ServerHeartbeatThread.LOGGING_EVT, "Exception occurred while sending heartbeat to server " + VallaraException.GetFullMessage(e));
                    VallaraLog.Exception(e);
                }                
            } finally {
				FreeService(service);
			}
		}

        /// <summary>
        /// The session queries below back SessionsManagerService, which forwards each of its calls
        /// to one of them.
        /// </summary>
        private IEnumerable<Guid> _getClientIds() {
            VallaraRemotingContext context = this.CreateContext();
            VallaraRemoteService service = AllocService(RemoteOperationEnum.GetAliveClientSessionsIds);
            try {
                return service.GetAliveClientSessionsIds(context);
            } finally {
                FreeService(service);
            }
        }

        private Net.IPAddress _getClientIPAddress(Guid clientId) {
            VallaraRemotingContext context = this.CreateContext();
            VallaraRemoteService service = AllocService(RemoteOperationEnum.GetClientIPAddress);
            try {
                return service.GetClientIPAddress(context, clientId);
            } finally {
                FreeService(service);
            }
        }

        private int _getAliveMainManagerSessionsCount() {
            VallaraRemotingContext context = this.CreateContext();
            VallaraRemoteService service = AllocService(RemoteOperationEnum.GetAliveClientSessionsCount);
            try {
                return service.GetAliveMainManagerSessionsCount(context);
            } finally {
                FreeService(service);
            }
        }

        private bool _hasMainManagerSession(Guid clientId) {
            VallaraRemotingContext context = this.CreateContext();
            VallaraRemoteService service = AllocService(RemoteOperationEnum.HasMainManagerSession);
            try {
                return service.HasMainManagerSession(context, clientId);
            } finally {
                FreeService(service);
            }
        }

		/// <summary>
		/// Opens a main manager session for this client on the server; the matching close is
		/// _closeMainManagerSession.
		/// </summary>
		private void _openMainManagerSession() {
			VallaraRemotingContext context = this.CreateContext();
			VallaraRemoteService service = AllocService(RemoteOperationEnum.OpenClientSession);
			try {
				service.OpenMainManagerSession(context);
			} finally {
				FreeService(service);
			}
        }
        private void _closeMainManagerSession() {
            VallaraRemotingContext context = this.CreateContext();
            VallaraRemoteService service = AllocService(RemoteOperationEnum.CloseClientSession);
            try {
                service.CloseMainManagerSession(context);
            } finally {
                FreeService(service);
            }
        }

		/// <summary>
		/// Every read makes a remote call; nothing is cached.
		/// </summary>
		public bool IsOffLine {
			get {
				VallaraRemotingContext context = this.CreateContext();
				VallaraRemoteService service = AllocService(RemoteOperationEnum.GetIsOffLine);
				try {
					return service.GetIsCacheOffLine(context);
				} finally {
					FreeService(service);
				}
			}
		}

		/// <summary>
		/// Wraps GetContext and stamps the client id on the context, so overrides of GetContext
		/// still send this process's id.
		/// </summary>
		protected internal VallaraRemotingContext CreateContext() {
			if (TraceRelayOperations)
				UNITTESTS_CREATE_CONTEXT_COUNT++;
			VallaraRemotingContext context = GetContext();
			context.ClientId = _clientId;
			return context;
		}

		protected internal virtual VallaraRemotingContext GetContext() {
			return new VallaraRemotingContext(_clientId);
		}

		/// <summary>
		/// A long other than -1 in asyncState is reused as the thread id; otherwise a new id is
		/// allocated and written back, so the caller's next call with the same state reuses it. For
		/// example null gives a new id such as 42, and a later call passing 42 keeps it.
		/// </summary>
		protected internal virtual VallaraRemotingContext GetContextForAsync(ref object asyncState) {
			long threadId = -1L;
			if ((asyncState != null) && (asyncState is long) && ((long) asyncState != -1L)) {
				threadId = (long) asyncState;
			} else {
				threadId = VallaraCurrentThread.AllocThreadId();
                asyncState = threadId;
			}
			return new VallaraRemotingContext(_clientId, threadId);
		}

		private string _getCacheDisplayName() {
			VallaraRemotingContext context = CreateContext();
			VallaraRemoteService service = AllocService(RemoteOperationEnum.GetCacheDisplayName);
			try {
				return service.GetCacheDisplayName(context);
			}
			finally {
				FreeService(service);
			}
		}

		/// <summary>
		/// A TargetInvocationException that wraps a PrinoraFatalException is rethrown as a new
		/// PrinoraFatalException with the inner message; every other exception is rethrown
		/// unchanged.
		/// </summary>
		private void _getCacheInfos(out string cacheId, out long cacheSessionId, out bool isDataLayerBound) {
			VallaraRemotingContext context = CreateContext();
			VallaraRemoteService service = AllocService(RemoteOperationEnum.GetCacheInfos);
			try {
                try {
                    service.GetCacheInfos(context, out cacheId, out  cacheSessionId, out isDataLayerBound);
                } catch (Exception e) {
                    if (e is System.Reflection.TargetInvocationException) {
                        if (e.InnerException is PrinoraFatalException)
                            throw new PrinoraFatalException(e, ((PrinoraFatalException)e.InnerException).Message);
                    }
                    throw;
                }
            } finally {
				FreeService(service);
			}
		}

        /// <summary>
        /// Server-side existence check used by GetProxy when verify is on and the key is not
        /// cached.
        /// </summary>
        private bool _isKeyValid(VallaraRemoteKey key) {
			VallaraRemotingContext context = CreateContext();
			VallaraRemoteService service = AllocService(RemoteOperationEnum.IsKeyValid);
			try {
				return service.IsKeyValid(context, key);
			}
			finally {
				FreeService(service);
			}
		}

        /// <summary>
        /// A max of -1 asks for all identities; startKey and filter may be null.
        /// </summary>
        private VallaraRemoteCollection _getIdentities(VallaraInterface intf, VallaraRemoteKey startKey, int max, string filter) {
            VallaraRemotingContext context = CreateContext();
            VallaraRemoteService service = AllocService(RemoteOperationEnum.GetIdentities);
            try {
                return service.GetIdentities(context, intf.Name, startKey, max, filter);
            } finally {
                FreeService(service);
            }
        }

        private VallaraRemoteCollection _getIdentities(VallaraInterface intf, string suchThat, string sortedBy, string distinctOn) {
            VallaraRemotingContext context = CreateContext();
            VallaraRemoteService service = AllocService(RemoteOperationEnum.GetIdentitiesSuchThat);
            try {
                return service.GetIdentities(context, intf.Name, suchThat, sortedBy, distinctOn);
            } finally {
                FreeService(service);
            }
        }

		/// <summary>
		/// The query context is converted to its serializable form before crossing the remoting
		/// boundary.
		/// </summary>
		internal VallaraRemoteCollection GetIdentities(VallaraInterface intf, PrinoraQueryContext queryContext, bool unique) {
			VallaraRemotingContext context = CreateContext();
			VallaraRemoteService service = AllocService(RemoteOperationEnum.GetIdentitiesFromContext);
			try {
				return service.GetIdentities(context, PrinoraQueryContext.Serializable.FromQueryContext(queryContext), unique);
			}
			finally {
				FreeService(service);
			}
		}

		/// <summary>
		/// Writes one 0 or 1 per index from 0 to GetLastIndex(true), for trace output only.
		/// </summary>
		private static string _formatBits(VallaraBitSet bits) {
			System.Text.StringBuilder sb = new System.Text.StringBuilder("[");
			int lastIndex = bits.GetLastIndex(true);
			for (int index = 0; index <= lastIndex; index++)
				sb.Append(bits[index] ? "1" : "0");
			sb.Append("]");
			return sb.ToString();
		}

		/// <summary>
		/// A new proxy inside a transaction scope returns without a remote call. Otherwise the
		/// requested bits are widened by _combineBits; when that adds bits, tick -1 is sent instead
		/// of the proxy tick. The data goes to the proxy and its clone source, and both are stamped
		/// with CurrentTick.
		/// </summary>
		internal void RefreshProxy(VallaraBaseObject proxyInstance, VallaraBitSet propertyBits, long tick) {
            VallaraTransactionScope currentTrs = null;
            currentTrs = proxyInstance.Context.ScopeToUse;
            if (currentTrs != null) {
                if (proxyInstance.IsNew)
                    return;
            }
            if (TraceRelayOperations)
					UNITTESTS_REFRESH_COUNT++;
				VallaraRemotingContext context = CreateContext();
				VallaraRemoteService service = AllocService(RemoteOperationEnum.RefreshProxy);
				try {
					VallaraBitSet bits = _combineBits(proxyInstance.GetFactory(), proxyInstance.GetFactory().Properties, propertyBits);
					bool hasChanges = !(bits.Equals(propertyBits));
					if (PrinoraCacheConfigContainer.ProxyTraceEnabled)
						VallaraLog.Debug("refresh proxy: factory=" + proxyInstance.GetFactory().Name + ", bits=" + _formatBits(bits));
					VallaraRemoteData proxyData = service.GetData(context, proxyInstance.RemoteKey, bits, hasChanges ? -1L : tick);
					proxyInstance.ProxyContext.SetProxyData(proxyData, bits);
					VallaraBaseObject.ProxyContextClass proxyContext = proxyInstance.ProxyContext;
					if (proxyContext.ClonedFrom != null) {
						proxyContext.ClonedFrom.ProxyContext.SetProxyData(proxyData, bits);
						proxyContext.ClonedFrom.ProxyContext.Tick = CurrentTick;
					}
					proxyContext.Tick = CurrentTick;
				}
				finally {
					FreeService(service);
				}
		}

		/// <summary>
		/// Records the requested bits in the per-domain accumulation without any remote call, so
		/// the next RefreshProxy for the domain fetches them too.
		/// </summary>
		internal void TouchProxy(VallaraBaseObject proxyInstance, VallaraBitSet propertyBits) {
			VallaraBitSet bits = _combineBits(proxyInstance.GetFactory(), proxyInstance.GetFactory().Properties, propertyBits);
			if (PrinoraCacheConfigContainer.ProxyTraceEnabled)
				VallaraLog.Debug("touch proxy: factory=" + proxyInstance.GetFactory().Name + ", bits=" + _formatBits(bits));
		}

		/// <summary>
		/// Returns the server's changes since startTick together with its current tick and cache
		/// id, as consumed by TrackRemoteChanges.
		/// </summary>
		public VallaraRemotingChangeInfo GetChangeInfo(long startTick) {
			VallaraRemotingContext context = CreateContext();
			VallaraRemoteService service = AllocService(RemoteOperationEnum.GetChangeInfo);
			try {
				return service.GetChangeInfo(context, startTick);
			}
			finally {
				FreeService(service);
			}
		}

        /// <summary>
        /// The builder is mapped by id for the duration of the call so _getBuilderProxy can find
        /// its proxies, and unmapped in finally even on failure. Server errors are copied into
        /// errorContainer, and FixKeys maps the builder's temporary keys to server keys.
        /// </summary>
        private void _submitTransaction(VallaraObjectBuilder builder, VallaraRemoteBuilderData[] data, VallaraErrorContainer errorContainer, bool acceptWarnings)
        {
            object builderKey = VallaraInteger.Box(builder.Id);
            _mapBuilder(builderKey, builder);
            VallaraRemotingContext context = CreateContext();
            VallaraRemoteService service = AllocService(RemoteOperationEnum.SubmitTransaction);
            try {
                VallaraRemoteTransactionResult result = service.SubmitTransaction(context, data, acceptWarnings);
                errorContainer.CopyFrom(result.ErrorContainer);
                VallaraProxyMappingContext mappingContext = (VallaraProxyMappingContext)builder.MappingContext;
                mappingContext.FixKeys(result.KeyMap);
            } finally {
                FreeService(service);
                _mapBuilder(builderKey, null);
            }
        }

        /// <summary>
        /// Uses verify, so an uncached key costs a server IsKeyValid call.
        /// </summary>
        public bool IdentityExists(VallaraInterface interf, string key) {
            return (GetProxy(new VallaraRemoteKey(interf.Name, key, 0), true) != null);
        }

        public VallaraTransactable GetIdentity(VallaraInterface interf, object[] values) {
            return GetIdentity(interf, interf.FormatIdentity(values));
        }

        /// <summary>
        /// The assertion requires a primary key; the lookup goes through its declaring class.
        /// </summary>
        public VallaraTransactable GetIdentity(VallaraIndex primaryKey, object[] values) {
            VallaraCore.Assert(primaryKey.IsPrimaryKey);
            return GetIdentity(primaryKey.DeclaringClass, values);
        }

        /// <summary>
        /// Abstract interfaces are searched through their subclasses recursively, depth first, and
        /// the first match wins; null when nothing matches.
        /// </summary>
        public VallaraTransactable GetIdentity(VallaraInterface interf, string key) {
            VallaraTransactable ret = GetProxy(new VallaraRemoteKey(interf.Name, key, 0), true);
            if (ret != null)
                return ret;
            if (interf.IsAbstract) {
                VallaraInterface subclass;
                foreach (VallaraClass subc in interf.Subclasses) {
                    subclass = (VallaraInterface)subc;
                    if ((ret = GetIdentity(subclass, key)) != null)
                        return ret;
                }
            }
            return null;
        }

		/// <summary>
		/// Same verified lookup as GetIdentity on the interface itself, without the subclass
		/// search, but throws when the key is unknown.
		/// </summary>
		public VallaraTransactable FindIdentity(VallaraInterface interf, string key) {
			VallaraBaseObject ret = GetProxy(new VallaraRemoteKey(interf.Name, key, 0), true);
			if (ret == null)
				throw new VallaraException("Identity not found: " + key);
			return ret;
		
		}

		public int GetIdentityCount(VallaraInterface interf) {
			VallaraRemotingContext context = CreateContext();
			VallaraRemoteService service = AllocService(RemoteOperationEnum.GetIdentityCount);
			try {
				return service.GetIdentityCount(context, interf.Name);
			}
			finally {
				FreeService(service);
			}
		}

		/// <summary>
		/// Throws through FindIdentity when the key is unknown.
		/// </summary>
		public string GetIdentityDescription(VallaraInterface interf, string key) {
			VallaraBaseObject obj = (VallaraBaseObject)FindIdentity(interf, key);
			return obj.FriendlyName;
		}

		public IVallaraIdentityEnumerator GetIdentityEnumerator(VallaraInterface interf) {
            VallaraRemoteCollection remoteCol = _getIdentities(interf, null, -1 /* all */, null);
            return new VallaraProxyIdentityEnumerator(this, interf, remoteCol);
		}

        public IVallaraIdentityEnumerator GetIdentityEnumerator(VallaraInterface interf, string suchThat, string sortedBy, string distinctOn, bool interactive) {
            VallaraRemoteCollection remoteCol = _getIdentities(interf, suchThat, sortedBy, distinctOn);
            return new VallaraProxyIdentityEnumerator(this, interf, remoteCol);
        }

        public IVallaraIdentityEnumerator GetIdentityEnumerator(VallaraInterface interf, string startKey, int max, string filter) {
            VallaraRemoteCollection remoteCol = _getIdentities(interf, new VallaraRemoteKey(interf.Name, startKey, 0), max, filter);
			return new VallaraProxyIdentityEnumerator(this, interf, remoteCol);
		}

        public VallaraObjectBuilder CreateBuilder(VallaraInterface interf, VallaraTransactable obj) {
            return interf.CreateBuilder(this.VallaraMainManager, obj);
        }

        public VallaraObjectBuilder CreateBuilder() {
            return new VallaraObjectBuilder(this.VallaraMainManager);
        }

        /// <summary>
        /// Before sending, the slot cache is updated: deleted keys clear their slot and created
        /// keys put their proxy there. After submitting, a mandatory poll moves CurrentTick past
        /// the commit, and the result reports whether the errors allow acceptance.
        /// </summary>
        public bool SubmitTransaction(VallaraObjectBuilder builder, VallaraRemoteBuilderData[] data, VallaraErrorContainer errorContainer, bool acceptWarnings) {
            // accelerate identity existence checks and Get (in application layer)
            foreach (VallaraRemoteBuilderData buildData in data) {
                if (buildData.Action == VallaraRemoteBuilderData.ActionEnum.Delete)
                    _cachedProxyInstances[_getCacheIndex(buildData.Key)] = null;
                else if (buildData.Action == VallaraRemoteBuilderData.ActionEnum.Create)
                    _cachedProxyInstances[_getCacheIndex(buildData.Key)] = GetProxy(buildData.Key);
            }
            _submitTransaction(builder, data, errorContainer, acceptWarnings);
            TrackRemoteChanges(true);
            return errorContainer.IsAccepted(acceptWarnings);
        }

		public PrinoraCluster GetClusterInstance() {
			VallaraRemotingContext context = CreateContext();
			VallaraRemoteService service = AllocService(RemoteOperationEnum.GetClusterInstance);
			try {
				return service.GetClusterInstance(context);
			}
			finally {
				FreeService(service);
			}
		}

		public VallaraBaseWorld Model {
			get { return ProxyWorld; }
		}

		/// <summary>
		/// Reads under the table lock, since TrackRemoteChanges may be rebuilding entries.
		/// </summary>
		private InterfaceTrackingInfo _getTrackingInfo(string interfaceName) {
			lock (_trackingInfos.SyncRoot)
				return (InterfaceTrackingInfo) _trackingInfos[interfaceName];
		}

		/// <summary>
		/// Delegates to the bound relay when this one is not bound. A new proxy in a scope without
		/// a mapping context never refreshes; forceRelation forces a refresh when the proxy's tick
		/// is not the current one; an untracked interface never refreshes; otherwise the proxy's
		/// hash bucket decides.
		/// </summary>
		internal bool NeedsRefresh(VallaraBaseObject proxyInstance, bool forceRelation) {
            if (!_isBoundToDataLayer){
                return DataLayerBoundRelay.NeedsRefresh(proxyInstance, forceRelation);
			}
			VallaraBaseObject.ProxyContextClass proxyContext = proxyInstance.ProxyContext;
			if (proxyContext.MappingContext == null && proxyContext.ScopeToUse != null) {
                if (proxyContext.IsNew) {
                    return false;
                }
            }
			// relation tick is too old: force relation (set, foreach, etc)
			if (forceRelation) {
				if (proxyContext.Tick != CurrentTick)
					return true;
			}
			// no change tracking for this interface: no refresh
			string interfaceNameTmp = proxyInstance.RemoteKey.InterfaceName;
			InterfaceTrackingInfo trackingInfo = _getTrackingInfo(interfaceNameTmp);
			if (trackingInfo == null)
				return false;
			// Stale when the bucket changed after the proxy was loaded: a bucket stamped at tick
			// 12 with a proxy at tick 10 needs a refresh, while a proxy at tick 12 does not.
			int hash = proxyContext.TrackingHash;
			// proxy's tick higher than changed value (or instance not in tracking)
			bool ret = !trackingInfo.IsValid(hash, proxyContext.Tick);
			if (ret && PrinoraCacheConfigContainer.ProxyTraceEnabled)
				VallaraLog.Debug("proxy needs refresh: " + proxyInstance.RemoteKey + ", hash=" + hash);
			return ret;
		}

		/// <summary>
		/// Debug text only: {3, 7} gives "[3,7]" and null gives an empty string.
		/// </summary>
		private static string _debugIndices(int[] indices) {
			if (indices == null)
				return "";
			string ret = "[";
			for (int index = 0; index < indices.Length; index++) {
				if (index > 0)
					ret += ",";
				ret += indices[index];
			}
			return ret + "]";
		}

		/// <summary>
		/// When no local table exists or the server's entry count changed, the table is rebuilt and
		/// every bucket stamped, marking all proxies of the interface stale; otherwise only the
		/// modified buckets get the new tick. Callers hold the _trackingInfos lock.
		/// </summary>
		private void _trackInterfaceChanges(VallaraRemotingChangeInfo.ClassInfo remoteInfo, long newTick) {
			string interfaceName = remoteInfo.InterfaceName;
			InterfaceTrackingInfo localInfo = (InterfaceTrackingInfo) _trackingInfos[interfaceName];
			int[] indices = remoteInfo.ModifiedIndices;
			if ((localInfo == null) || (localInfo.EntryCount != remoteInfo.EntryCount)) {
				// use full indices in this case
				localInfo = new InterfaceTrackingInfo(remoteInfo.EntryCount);
				_trackingInfos[interfaceName] = localInfo;
				indices = null;
			}
			localInfo.Update(indices, newTick);
			if (PrinoraCacheConfigContainer.ProxyTraceEnabled)
				VallaraLog.Debug("changes detected: " + interfaceName + ", indices=" + _debugIndices(remoteInfo.ModifiedIndices));
		}

		/// <summary>
		/// A proxy tick ahead of the client tick triggers a mandatory poll, after which the
		/// assertion requires the client to have caught up.
		/// </summary>
		internal void TrackTick(long proxyTick) {
			if (proxyTick > CurrentTick)
				// client-side tick too early
				TrackRemoteChanges(true);
			VallaraCore.Assert(proxyTick <= CurrentTick);
		}

		private void _reconnect(string cacheId) {
			_reconnect(cacheId, true);
		}

		/// <summary>
		/// Only the top-level call unregisters and re-registers the resolver under the cache id;
		/// sub-relays receive the new id with manageResolvers false, reload their display names and
		/// clear their slot caches.
		/// </summary>
		private void _reconnect(string cacheId, bool manageResolvers) {
			if (manageResolvers && (_cacheId != null))
				VallaraRemotingRegistry.UnregisterResolver(_cacheId);
			_cacheId = cacheId;
            foreach (PrinoraRelay subRelay in _subRelaysByType.Values) subRelay._reconnect(cacheId, false);
			_displayName = _getCacheDisplayName();
			_resetLocalCache();
			if (manageResolvers)
				VallaraRemotingRegistry.RegisterResolver(_cacheId, this);
		}

		/// <summary>
		/// Non-mandatory polls are throttled: with RefreshMillis 500, a poll 300 ms after the last
		/// one returns at once. A changed cache id triggers _reconnect instead of applying change
		/// details; either way the tick and timestamp are updated.
		/// </summary>
		internal void TrackRemoteChanges(bool mandatory) {
            if (!_isBoundToDataLayer) {
                DataLayerBoundRelay.TrackRemoteChanges(mandatory);
                return;
            }
			VallaraTimestamp newRefreshStamp = new VallaraTimestamp();
			if (!mandatory) {
				// refresh throttling
				if (newRefreshStamp.Millis < _refreshStamp.Millis + PrinoraProxyConfigContainer.RefreshMillis) {
					return;
				}
			}
			VallaraRemotingChangeInfo remoteInfo = GetChangeInfo(CurrentTick);
			long newTick = remoteInfo.CurrentTick;
			if (!remoteInfo.CacheId.Equals(_cacheId)) {
				VallaraLog.Info("REMOTING", "CacheId changed, old id = '" + _cacheId + "', new = '" + remoteInfo.CacheId + "'");
				// server was restarted: reset client-side caches
				_reconnect(remoteInfo.CacheId);
			} else {
				VallaraRemotingChangeInfo.ClassInfo[] details = remoteInfo.ClassDetails;
				lock (_trackingInfos.SyncRoot)
					for (int index = 0; index < details.Length; index++)
						_trackInterfaceChanges(details[index], newTick);
			}
			_tick = newTick;
			_refreshStamp = newRefreshStamp;
		}

		/// <summary>
		/// Builds one bitset from each property's ValueOffset and loads it for the collection in
		/// segments of RelayAutoPreloadPropertiesSegmentSize. With size 100 and 250 elements, the
		/// segments are 0-100, 100-200 and 200-250. When the count is an exact multiple of the
		/// size, a final call with no keys is still made.
		/// </summary>
		public void PreloadProperties(VallaraCollection collection, params VallaraProperty[] propertiesToPreload) {
			if (TraceRelayOperations)
				UNITTESTS_PRELOAD_COUNT++;
			VallaraBitSet propertyBits = new VallaraBitSet(0);
			foreach (VallaraProperty property in propertiesToPreload) {
				VallaraBitSet propertyBit = new VallaraBitSet(property.ValueOffset);
				propertyBits = propertyBits.Union(propertyBit);
			}

			VallaraRemotingContext context = CreateContext();
			VallaraRemoteService service = AllocService(RemoteOperationEnum.ManualPropertyPreload);
			try {
				int iterStart = 0;
				bool isLastLoop = false;
				while (true) {
					int iterEnd = iterStart + PrinoraProxyConfigContainer.RelayAutoPreloadPropertiesSegmentSize;
					if (iterEnd > collection.Count) {
						iterEnd = collection.Count;
						isLastLoop = true;
					}
					VallaraRemoteKey[] remoteKeys = new VallaraRemoteKey[iterEnd - iterStart];
					int idx = 0;
					for (int i = iterStart; i < iterEnd; i++) {
						VallaraBaseObject proxyInstance = (VallaraBaseObject) collection[i];
						remoteKeys[idx++] = proxyInstance.ProxyContext.RemoteKey;
					}
					if (TraceRelayOperations)
						UNITTESTS_PRELOAD_SEGMENT_COUNT++;

					// Call remote method
					VallaraRemoteData[] remoteDatas = service.PreloadProperties(context, collection.ElementDomain.Name, remoteKeys, propertyBits);
					// The reply is index-aligned with the keys, so the assertion requires one data
					// record per key.
					VallaraCore.Assert(remoteDatas.Length == remoteKeys.Length);

					// Copy properties
					idx = 0;
					// Data is applied to each proxy and to its clone source, so both stay in step.
					for (int i = iterStart; i < iterEnd; i++) {
						VallaraBaseObject proxyInstance = (VallaraBaseObject) collection[i];
						proxyInstance.ProxyContext.SetProxyData(remoteDatas[idx], propertyBits);
						if (proxyInstance.ProxyContext.ClonedFrom != null) {
							proxyInstance.ProxyContext.ClonedFrom.ProxyContext.SetProxyData(remoteDatas[idx], propertyBits);
						}
						idx++;
					}
                    if (isLastLoop)
                        break;
					iterStart = iterEnd;
				}
			}
			finally {
				FreeService(service);
			}
		}

		/// <summary>
		/// Loads properties for keys from one remote collection in a single call; the interface
		/// name is taken from the first key. Each proxy is found through the
		/// IndexInIssuedCollection assigned by GetProxies or GetCollection, and empty positions are
		/// skipped.
		/// </summary>
		internal void PreloadProperties(VallaraCollection collection, VallaraRemoteCollection remoteCol, VallaraRemoteKey[] remoteKeys, VallaraBitSet propertyBits) {
			if (remoteKeys.Length == 0)
				return;
			if (TraceRelayOperations)
				UNITTESTS_PRELOAD_COUNT++;

			VallaraRemotingContext context = CreateContext();
			VallaraRemoteService service = AllocService(RemoteOperationEnum.AutoPropertyPreload);
			string interfaceName = remoteKeys[0].InterfaceName;

			try {
				if (TraceRelayOperations)
					UNITTESTS_PRELOAD_SEGMENT_COUNT++;

				VallaraRemoteData[] remoteDatas = service.PreloadProperties(context, interfaceName, remoteKeys, propertyBits);
				int idx = 0;
				while (idx < remoteKeys.Length) {
					VallaraRemoteKey remoteKey = remoteKeys[idx];
					VallaraBaseObject proxyInstance = (VallaraBaseObject) collection[remoteKey.IndexInIssuedCollection];
					if (proxyInstance != null) {
						proxyInstance.ProxyContext.SetProxyData(remoteDatas[idx], propertyBits);
						if (proxyInstance.ProxyContext.ClonedFrom != null)
							proxyInstance.ProxyContext.ClonedFrom.ProxyContext.SetProxyData(remoteDatas[idx], propertyBits);
					}
					idx++;
				}
			}
			finally {
				FreeService(service);
			}
		}

		internal void UNITTESTS_PurgeLocalCache() {
			_resetLocalCache();
		}

		/// <summary>
		/// Clears the instance's loaded values and the accumulated bits for its whole domain, so
		/// the next refresh of that domain requests only the bits asked for then.
		/// </summary>
		public void ClearInstance(VallaraBaseObject instanceToClear) {
			instanceToClear.ProxyContext.ClearInternalValues();
			int domainIndex = instanceToClear.GetFactory().InternalId;
			_currentBits[domainIndex] = VallaraBitSet.Empty;
		}

		/// <summary>
		/// The thread id identifies a server-side async job, as allocated through
		/// GetContextForAsync.
		/// </summary>
		internal VallaraProgressThreadStatus GetProgressThreadStatus(long threadId) {
			VallaraRemotingContext objContext = CreateContext();
			VallaraRemoteService service = AllocService(RemoteOperationEnum.GetProgressThreadStatus);
			try {
				return service.GetProgressThreadStatus(objContext, threadId);
			}
			finally {
				FreeService(service);
			}
		}

		public void CancelAsyncJob(long threadId) {
			VallaraRemotingContext objContext = CreateContext();
			VallaraRemoteService service = AllocService(RemoteOperationEnum.CancelAsyncJob);
			try {
				service.CancelAsyncJob(objContext, threadId);
			}
			finally {
				FreeService(service);
			}
		}

        /// <summary>
        /// Sends a heartbeat, then sleeps for the period computed at construction; the stop request
        /// is checked only between iterations, so stopping can wait up to one period.
        /// </summary>
        private class ServerHeartbeatThread : VallaraThread {
            private PrinoraRelay _relay;
            private readonly int _periodInMilliseconds;

            internal static string LOGGING_EVT = "HEARTBEAT_SENDER";

            internal ServerHeartbeatThread(PrinoraRelay relay)
            : base("Server heartbeat sender") {
                this._relay = relay;
                this._periodInMilliseconds = ComputePeriodInMillisOfHeartbeatSender(_relay._getServerHeartbeatTimeOutInSeconds());
            }

            public override void Run() {
                VallaraLog.Info(LOGGING_EVT, "Thread started, period = " + _periodInMilliseconds + " ms");
                while (!IsStopRequested) {
                    _relay._heartbeat();
                    System.Threading.Thread.Sleep(_periodInMilliseconds);
                }
                VallaraLog.Info(LOGGING_EVT, "Thread stopped");
            }
        }

        /// <summary>
        /// Holds one tick per hash bucket, sized by the server's entry count; a bucket stores the
        /// tick of the last change reported for any entry that maps to it.
        /// </summary>
        private class InterfaceTrackingInfo {
            private readonly long[] _ticks;

            internal InterfaceTrackingInfo(int count) {
                _ticks = new long[count];
            }

            /// <summary>
            /// A null index list stamps every bucket; otherwise each index must be below the bucket
            /// count.
            /// </summary>
            internal void Update(int[] indices, long tick) {
                if (indices == null)
                    // update all
                    for (int index = 0; index < _ticks.Length; index++)
                        _ticks[index] = tick;
                else
                    for (int index = 0; index < indices.Length; index++)
                        _ticks[indices[index]] = tick;
            }

            internal int EntryCount {
                [MethodImpl(MethodImplOptions.Synchronized)]
                get { return _ticks.Length; }
            }

            /// <summary>
            /// Buckets use the absolute hash modulo the count: hash -13 with 8 buckets selects
            /// bucket 5, valid when its tick is not greater than the proxy's tick.
            /// </summary>
            [MethodImpl(MethodImplOptions.Synchronized)]
            internal bool IsValid(int hash, long tick) {
                int index = (int) (Math.Abs((long) hash) % _ticks.Length);
                return _ticks[index] <= tick;
            }
        }

        /// <summary>
        /// Exposes the relay's session operations as a service, registered in Connect when remote
        /// sessions are enabled; each call makes one remote call through the relay.
        /// </summary>
        private sealed class SessionsManagerService : IPrinoraRemoteSessionsManagerService, ISctService {
            private readonly PrinoraRelay _relay;

            internal SessionsManagerService(PrinoraRelay relay) {
                _relay = relay;
            }

            #region SctIService Members

            public string ServiceName {
                get {
                    return "Sessions manager";
                }
            }

            #endregion

            #region IPrinoraRemoteSessionsManagerService Members

            public void OpenMainManagerSession(Guid clientId) {
                _relay._openMainManagerSession();
                string msg = "MainManager session is opened (relay = '" + _relay.DisplayName + "')";
                VallaraLog.Info(PrinoraRemotingHelper.LOGGING_EVT, msg);
            }

            public void CloseMainManagerSession(Guid clientId) {
                _relay._closeMainManagerSession();
                string msg = "MainManager session is closed (relay = '" + _relay.DisplayName + "')";
                VallaraLog.Info(PrinoraRemotingHelper.LOGGING_EVT, msg);
            }

            public int GetMainManagerSessionsCount() {
                return _relay._getAliveMainManagerSessionsCount();
            }

            public bool HasMainManagerSession(Guid clientId) {
                return _relay._hasMainManagerSession(clientId);
            }

            public IEnumerable<Guid> GetClientIds() {
                return _relay._getClientIds();
            }

            public Net.IPAddress GetClientIPAddress(Guid clientId) {
                return _relay._getClientIPAddress(clientId);
            }

            #endregion
        }
    }
}

/*
 * The remote service contract a client calls to reach server-side data. It covers reading and
 * preloading object data by remote key, listing identities, submitting transactions, tracking
 * sessions and heartbeats, observing factories, and querying cache, cluster and async job state.
 * Nearly every method takes a VallaraRemotingContext as its first argument. The exceptions are
 * RegisterCallbackProvider and UnregisterClient, which take a client Guid instead, and
 * ServerHeartbeatTimeOutInSeconds, which takes nothing.
 */
using System;
using System.Collections.Generic;
using System.Net;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Cluster;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Proxy.Observers;
using Valdera.Kernel.Threading;


namespace Valdera.Kernel.Remoting{
	public interface VallaraRemoteService{

		/// <summary>
		/// Accepts many keys of one interface in a single call with one shared property bit set,
		/// whereas GetData accepts a single key.
		/// </summary>
		VallaraRemoteData[]								PreloadProperties(VallaraRemotingContext context, string interfaceName, VallaraRemoteKey[] remoteKeys, VallaraBitSet propertyBits);

		string 										GetCacheDisplayName(VallaraRemotingContext context);
		/// <summary>
		/// Returns three values through out parameters: the cache id, a session id, and whether the
		/// cache is bound to a data layer.
		/// </summary>
		void 										GetCacheInfos(VallaraRemotingContext context, out string cacheId, out long sessionId, out	bool isDataLayerBound);
		VallaraRemoteData								GetData(VallaraRemotingContext context, VallaraRemoteKey key, VallaraBitSet propertyBits, long tick);
		VallaraRemoteTransactionResult					SubmitTransaction(VallaraRemotingContext context, VallaraRemoteBuilderData[] data, bool acceptWarnings);
		int 										GetIdentityCount(VallaraRemotingContext context, string interfaceName);
		bool 										IsKeyValid(VallaraRemotingContext context, VallaraRemoteKey key);

		/// <summary>
		/// There are three ways to list identities: a page from a start key with a count and
		/// filter, a query given as such-that, sort and distinct strings, or a serializable query
		/// context with a unique flag.
		/// </summary>
		VallaraRemoteCollection							GetIdentities(VallaraRemotingContext context, string interfaceName, VallaraRemoteKey startKey, int count, string filter);
		VallaraRemoteCollection							GetIdentities(VallaraRemotingContext remotingContext, string interfaceName, string suchThat, string sortedBy, string distinctOn);
		VallaraRemoteCollection							GetIdentities(VallaraRemotingContext remotingContext, PrinoraQueryContext.Serializable queryContext, bool unique);
		bool 										GetIsCacheOffLine(VallaraRemotingContext context);

		PrinoraRemoteAgent								GetRemoteForRelay(VallaraRemotingContext context, string relayTypeName);

		/// <summary>
		/// These session methods mirror IPrinoraRemoteSessionsManagerService but take the remoting
		/// context first. Open and close take no client id here, unlike that interface.
		/// </summary>
		bool										HasMainManagerSession(VallaraRemotingContext context, System.Guid clientId);
		System.Net.IPAddress						GetClientIPAddress(VallaraRemotingContext context, System.Guid clientId);

		IEnumerable<System.Guid>					GetAliveClientSessionsIds(VallaraRemotingContext context);
		int											GetAliveMainManagerSessionsCount(VallaraRemotingContext context);

		void										OpenMainManagerSession(VallaraRemotingContext context);
		void										CloseMainManagerSession(VallaraRemotingContext context);

		void 										Heartbeat(VallaraRemotingContext context);
		int 										ServerHeartbeatTimeOutInSeconds { get; }

		/// <summary>
		/// Register and unregister take the same factory name and callback, so a caller must keep
		/// the callback to remove it later.
		/// </summary>
		void 										RegisterFactoryObserver(VallaraRemotingContext context, string factoryName, PrinoraClientObserversManager.CallBack callBack);
		void										UnregisterFactoryObserver(VallaraRemotingContext context, string factoryName, PrinoraClientObserversManager.CallBack callBack);

		void										RegisterCallbackProvider(System.Guid clientId, PrinoraClientCallbackProvider callbackProvider);
		void										UnregisterClient(System.Guid clientId);

		VallaraRemotingChangeInfo						GetChangeInfo(VallaraRemotingContext context, long startTick);

		VallaraRemoteInterfaceInfo						GetRemoteInterfaceInfo(VallaraRemotingContext context, string interfaceName);

		int											GetDomainParameterValue(VallaraRemotingContext context, string parameterName);

		VallaraRemoteData[]								CreateInstance(VallaraRemotingContext context, string interfaceName);

		PrinoraCluster									GetClusterInstance(VallaraRemotingContext context);

		/// <summary>
		/// Both async job methods identify the job by a long thread id.
		/// </summary>
		VallaraProgressThreadStatus						GetProgressThreadStatus(VallaraRemotingContext context, long threadId);

        void										CancelAsyncJob(VallaraRemotingContext context, long threadId);

	}
}

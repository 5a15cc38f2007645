/*
 * Server-side remoting endpoint that answers client calls against a main manager's cache: reading
 * instance data, creating instances, submitting transactions, running queries and managing client
 * sessions and observers. Most public methods wrap their body in a RemoteCall. Its constructor
 * runs the EnterProcess hook and then SetContext, which refreshes the client's timestamp, sets the
 * thread principal and gives the thread a per-client id; disposing it runs LeaveProcess with any
 * recorded exception. Failures inside those try blocks are logged and rethrown as a plain
 * exception carrying the message and client id, except in SubmitTransaction, which returns them in
 * an error container. The MainManager setter must run before calls arrive, since it wires the
 * change tracker, sessions manager and clients manager. The nested Registerer publishes the agent
 * type on a TCP channel, using a fixed port, the first free port of a range, or a callback
 * channel, and retries on a timer when configured.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Activation;
using System.Net;

using Sage.Common.Tools.Services;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Cluster;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Proxy;
using Valdera.Proxy.Main;
using Valdera.Kernel.Security;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Proxy.Observers;
using Valdera.Kernel.Threading;

namespace Valdera.Kernel.Remoting
{
  /// <summary>
  /// Abstract base for remote agents: subclasses supply the main manager through the protected
  /// MainManager setter and may register sub-agents that GetRemoteForRelay hands out. Deriving from
  /// MarshalByRefObject makes clients hold a proxy, so each call runs here on a remoting thread.
  /// </summary>
  public abstract class PrinoraRemoteAgent : MarshalByRefObject, VallaraRemoteService
  {
    /// <summary>
    /// Runs once before the type is first used, so the assembly resolver is in place before any
    /// remote call or registration needs to load types.
    /// </summary>
    static PrinoraRemoteAgent()
    {
      VallaraAssemblyResolver.Register();
    }

    #region RemoteOperationEnum -----------------------------------------------------------

    /// <summary>
    /// Tags each remote operation so the EnterProcess and LeaveProcess hooks can tell calls apart.
    /// Some methods reuse a tag whose name differs from their own; for example, PreloadProperties
    /// reports GetDatas.
    /// </summary>
    protected internal enum RemoteOperationEnum
    {
      ApplicationSpecific,
      CloseMainManagerSession,
      CreateInstance,
      GetAliveClientSessionsIds,
      GetAliveMainManagerSessionsCount,
      GetCacheDisplayName,
      GetCacheInfos,
      GetChangeInfo,
      GetClientIPAddress,
      GetClusterInstance,
      GetData,
      GetDatas,
      GetDomainParameterValue,
      GetIdentitiesByKeyAndCount,
      GetIdentitiesBySuchThat,
      GetIdentitiesFromContext,
      GetIdentityCount,
      GetIsCacheOffLine,
      GetRemoteInterfaceInfo,
      HasMainManagerSession,
      HeartBeat,
      IsKeyValid,
      OpenMainManagerSession,
      SubmitTransaction,
      RegisterFactoryObserver,
      UnregisterFactoryObserver,
      GetProgressThreadStatus,
      CancelAsyncJob
    }

    /// <summary>
    /// Scope object for one remote call, used in a using block. Construction runs EnterProcess and
    /// then SetContext, in that order. Dispose runs LeaveProcess with whatever exception the catch
    /// block stored, or null on success. Because Dispose also runs on return, LeaveProcess fires
    /// for normal results and early returns alike.
    /// </summary>
    protected class RemoteCall : IDisposable
    {
      PrinoraRemoteAgent _agent;
      RemoteOperationEnum _remoteOperationKind;
      Exception _exception;
      VallaraRemotingContext _remotingContext;

      public RemoteCall(PrinoraRemoteAgent agent, VallaraRemotingContext remotingContext, RemoteOperationEnum remoteOperationKind)
      {
        _agent = agent;
        _remotingContext = remotingContext;
        _remoteOperationKind = remoteOperationKind;
        _agent.EnterProcess(_remoteOperationKind);
        _agent.SetContext(remotingContext);
      }
      /// <summary>
      /// Set only from catch blocks, just before the wrapped exception is thrown, so LeaveProcess
      /// can see the failure.
      /// </summary>
      public Exception Exception { set { _exception = value; } }
      public void Dispose() { _agent.LeaveProcess(_remoteOperationKind, _exception); }
    }

    #endregion

    #region preload data

    /// <summary>
    /// Returns one entry per requested key, in the same order, holding only the properties whose
    /// value offset is set in propertyBits; keys with no cached instance give null. Each values
    /// array has one slot per domain property, indexed by ValueOffset, with unrequested slots left
    /// null. For example, with three properties and bits set at offsets 0 and 2, a found instance
    /// yields [v0, null, v2].
    /// </summary>
    public VallaraRemoteData[] PreloadProperties(VallaraRemotingContext context, string interfaceName, VallaraRemoteKey[] remoteKeys, VallaraBitSet propertyBits)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.GetDatas))
      {
        VallaraRemoteData[] result = new VallaraRemoteData[remoteKeys.Length];
        VallaraBaseObject.Factory domain = (VallaraBaseObject.Factory)_mainManager.World.FindDomainByRemoteName(interfaceName);
        // The properties are selected once up front, so the per-key loop does not re-test the bit
        // set for every instance.
        List<VallaraProperty> neededProps = new List<VallaraProperty>();
        // find needed props
        foreach (VallaraProperty prop in domain.Properties)
        {
          if (propertyBits[prop.ValueOffset])
            neededProps.Add(prop);
        }

        try
        {
          for (int i = 0; i < remoteKeys.Length; i++)
          {
            VallaraBaseObject theInstance = _mainManager.Cache.BizlogLookupObject(remoteKeys[i]);
            if (theInstance == null)
              result[i] = null;
            else
            {
              // init values with nulls
              object[] obj = new object[domain.Properties.Length];
              foreach (VallaraProperty prop in neededProps)
              {
                // use raw read for raw domains, so that the raw value
                // can be retrieved at the other end instead of the decompressed value,
                // and so that no exception is raised when reading a raw value at the meta level.
                object objValue;
                if (prop.Domain is VallaraVariant.RawValueDomain)
                  objValue = theInstance.GetPropertyValue(prop);
                else
                  objValue = prop.GetInstanceValue(theInstance);

                // Converts the value to the domain's remote representation before it goes into the
                // wire array.
                objValue = prop.Domain.ToRemote(objValue);

                obj[prop.ValueOffset] = objValue;
              }
              // The instance's current transaction tick travels with the values; the last argument
              // is passed as zero here.
              result[i] = new VallaraRemoteData(domain.Name, remoteKeys[i], obj, theInstance.BizlogContext.TransactionTick, 0);
            }
          }
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
        return result;
      }
    }


    #endregion
    #region overriden methods

    /// <summary>
    /// Hook called at the start of every RemoteCall, before SetContext. The base does nothing;
    /// subclasses override it to act on each operation kind.
    /// </summary>
    protected virtual void EnterProcess(RemoteOperationEnum remoteOperationKind)
    {
    }

    /// <summary>
    /// Hook called when a RemoteCall is disposed; exception is null unless the call's catch block
    /// recorded one.
    /// </summary>
    protected virtual void LeaveProcess(RemoteOperationEnum remoteOperationKind, Exception exception)
    {
    }

    /// <summary>
    /// Remoting asks for the lease when the object is first marshaled; the base lease is used
    /// unless configuration bypasses lifetime management.
    /// </summary>
    public override object InitializeLifetimeService()
    {
      if (PrinoraRemotingConfigContainer.BypassLifetimeManagement)
      {
        // Returns null indicates that the lifetime will be infinite
        return null;
      }

      return base.InitializeLifetimeService();
    }

    #endregion

    /// <summary>
    /// Set only through the protected MainManager setter. Nearly every operation dereferences it,
    /// so a subclass must assign it before the agent serves calls.
    /// </summary>
    private PrinoraBaseMainManager _mainManager;
    /// <summary>
    /// Created lazily by _getSessionsManager, or eagerly by the MainManager setter.
    /// </summary>
    private IPrinoraRemoteSessionsManagerService _sessionsManager;

    // multicast helper

    static PrinoraMulticastHelper _multiCastHelper;

    #region Remote  Connection Handling

    // manager of remote clients
    private PrinoraRemoteClientsManager _remoteClientsManager;
    // mapping of client ids to thread ids
    static Dictionary<Guid, long> _baseThreadIdsByClientId = new Dictionary<Guid, long>();

    /// <summary>
    /// Null-tolerant accessor, so callers can pass an unset reference and get null back for the
    /// wire.
    /// </summary>
    protected internal static VallaraRemoteKey GetRemoteKey(VallaraTransactable obj)
    {
      if (obj != null)
        return obj.RemoteKey;
      else
        return null;
    }

    /// <summary>
    /// Turns a key received from a client back into the cached object; a null key gives null
    /// without touching the cache.
    /// </summary>
    public VallaraTransactable ResolveRemoteKey(VallaraRemoteKey key)
    {
      if (key == null)
        return null;
      else
        return _mainManager.Cache.BizlogLookupObject(key);
    }

    /// <summary>
    /// Rebuilds a server collection from its wire form. Each value is converted with the domain's
    /// FromRemote, passing this agent. The sort order is then restored if one was sent, and the
    /// result is frozen before it is returned.
    /// </summary>
    internal VallaraCollection ResolveRemoteCollection(VallaraRemoteCollection remoteCollection)
    {
      if (remoteCollection == null)
        return null;
      else
      {
        VallaraDomain domain = _mainManager.World.FindDomainByRemoteName(remoteCollection.DomainName);
        VallaraCollection result = domain.NewCollection();
        object[] values = remoteCollection.Values;
        for (int i = 0; i < values.Length; i++)
          result.Add(domain.FromRemote(this, values[i]));

        string[] sortStrings = remoteCollection.SortStrings;
        // Sorting info is optional. When sort strings are present, the named index must exist on
        // the domain; otherwise the whole resolution fails with an exception naming the domain and
        // index.
        if (sortStrings != null)
        {
          VallaraExpression[] sortExpressions = domain.ParseExpressions(sortStrings);
          // The domain is cast to a factory here, so a sorted collection must come from an object
          // domain.
          VallaraIndex index = ((VallaraBaseObject.Factory)domain).GetIndexByName(remoteCollection.IndexName);
          if (index == null)
            throw new VallaraException("Could not resolve index " + domain.Name + "." + remoteCollection.IndexName);
          result.SetIndexInfo(index, sortExpressions, remoteCollection.SortBits, null);
        }
        return result.Freeze();
      }
    }

    #endregion

    #region Remote registration

    /// <summary>
    /// Outcome of Register: Done when the channel came up at once, Delayed when a background thread
    /// keeps retrying, Failed when the first attempt failed and retrying is disabled.
    /// </summary>
    public enum RegistrationStateEnum
    {
      Done,
      Delayed,
      Failed
    }

    /// <summary>
    /// Holds one registration's settings and performs it; the retry thread keeps using the same
    /// instance when the first attempt fails.
    /// </summary>
    class Registerer
    {
      string _url;
      Type _type;
      int _port;
      int _rangePortStart;
      int _rangePortEnd;
      readonly string _serverChannelName;
      PrinoraClientIpAddressInjectorSinkProvider _ipInjProvider;

      /// <summary>
      /// Fixed-port mode: the range fields are set to -1 so _tryOnce takes the single-port path.
      /// </summary>
      internal Registerer(Type type, string url, int port)
      {
        _serverChannelName = "tcp-server-" + port;
        _type = type;
        _url = url;
        _port = port;
        _rangePortStart = -1;
        _rangePortEnd = -1;
        _ipInjProvider = new PrinoraClientIpAddressInjectorSinkProvider();
      }
      /// <summary>
      /// Range mode: _port starts at -1 and the bounds default to the configured range, then each
      /// part of portRange that parses as an integer overrides its bound. For example, "9000-9010"
      /// gives 9000 and 9010, "9000" overrides only the start, and "abc" keeps both configured
      /// bounds. If either bound ends up as -1, _tryOnce falls back to a callback channel.
      /// </summary>
      internal Registerer(Type type, string url, string portRange)
      {
        // default mode
        _serverChannelName = "tcp-server-" + portRange;
        _type = type;
        _url = url;
        _rangePortStart = PrinoraRemotingConfigContainer.PortRangeStart;
        _rangePortEnd = PrinoraRemotingConfigContainer.PortRangeEnd;
        // Split always returns at least one element, so the start check below always runs, even
        // for an empty string.
        string[] rangeSplit = portRange.Split('-');
        if (rangeSplit.Length >= 1)
        {
          int val;
          if (int.TryParse(rangeSplit[0], out val))
            _rangePortStart = val;
        }
        if (rangeSplit.Length >= 2)
        {
          int val;
          if (int.TryParse(rangeSplit[1], out val))
            _rangePortEnd = val;
        }
        _port = -1;
        _ipInjProvider = new PrinoraClientIpAddressInjectorSinkProvider();
      }

      /// <summary>
      /// Makes one registration attempt and reports success. On failure it logs a warning, worded
      /// by whether retries are configured, and returns false instead of throwing, so Start and the
      /// retry loop decide what to do next.
      /// </summary>
      bool _tryOnce()
      {
        try
        {
          if (_port != -1)
            PrinoraRemotingHelper.AllocateTcpServerChannel(_type, _url, _port, _ipInjProvider, WellKnownObjectMode.Singleton);
          else
          {
            // Ports are tried from the start up to but not including the end, and the first that
            // allocates wins; for the range 9000-9003 the tries are 9000, 9001 and 9002. Per-port
            // failures are swallowed, and only an exhausted range raises the error that the outer
            // catch logs.
            if (_rangePortStart != -1 && _rangePortEnd != -1)
            {
              for (int port = _rangePortStart; port < _rangePortEnd; ++port)
              {
                try
                {
                  PrinoraRemotingHelper.AllocateTcpServerChannel(_type, _url, port, _ipInjProvider, WellKnownObjectMode.Singleton);
                  // Recording the port ends the search; this is the value the success log and the
                  // multicast helper report.
                  _port = port;
                  break;
                }
                catch (Exception)
                {
                  // ignore - try next
                }
              }
              if (_port == -1)
                throw new VallaraException("no port available in range " + _rangePortStart + "-" + _rangePortEnd);
            }
            else
              PrinoraRemotingHelper.AllocateCallbackTcpServerChannel(_type, _url, _ipInjProvider, WellKnownObjectMode.Singleton);
          }
        }
        catch (Exception ex)
        {
          if (PrinoraRemotingConfigContainer.RegistrationLoopIfFail)
          {
            VallaraLog.Warning(
              "REMOTE_AGENT",
              "Remoting agent (" + _url + "@" + _port +
              ") could not be registered, will re-try in " +
              PrinoraRemotingConfigContainer.RegistrationLoopPeriod + " seconds, error was : " +
              VallaraException.GetFullMessage(ex));
          }
          else
          {
            VallaraLog.Warning(
              "REMOTE_AGENT",
              "Remoting agent (" + _url + "@" + _port +
              ") could not be registered, error was : " +
              VallaraException.GetFullMessage(ex));
          }
          return false;
        }

        _registerDomains();

        VallaraLog.Info("REMOTE_AGENT", "remoting service (" + _url + "@" + _port + ") is ready to accept requests.");
        // Publishes the bound port through the multicast helper singleton. This runs on every
        // successful registration, whether or not EnableMulticastSupport started its thread.
        PrinoraMulticastHelper.Instance.MainHostPort = _port;

        return true;
      }

      /// <summary>
      /// Tries once synchronously. Only if that fails and looping is configured does it start a
      /// named thread that keeps retrying. In that case the caller gets Delayed and must not assume
      /// the channel is up yet.
      /// </summary>
      internal RegistrationStateEnum Start()
      {
        if (_tryOnce())
          return RegistrationStateEnum.Done;

        if (!PrinoraRemotingConfigContainer.RegistrationLoopIfFail)
          return RegistrationStateEnum.Failed;

        Thread r = new Thread(_registrationLoop);
        r.Name = "RemoteAgent registerer (" + _url + "@" + _port + ")";
        r.Start();

        return RegistrationStateEnum.Delayed;
      }

      private static void _registerDomains()
      {
        VallaraDomain mainDomain = null;
        mainDomain = VallaraRemoteBuilderData.ActionEnum.DefaultDomain;
      }

      /// <summary>
      /// Sleeps first, since Start already made an attempt, then retries every
      /// RegistrationLoopPeriod seconds (a period of 30 gives 30000 ms); it exits only when an
      /// attempt succeeds.
      /// </summary>
      private void _registrationLoop()
      {
        while (true)
        {
          Thread.Sleep(PrinoraRemotingConfigContainer.RegistrationLoopPeriod * 1000);
          if (_tryOnce())
            return;
        }
      }
    }

    #endregion

    #region local operations


    /// <summary>
    /// Static handler attached to the clients manager. Dropping the client's entry means a client
    /// that returns later gets a freshly allocated base thread id in SetContext.
    /// </summary>
    static void _remoteClientsManager_OnClientUnregistered(PrinoraBaseMainManager mainMng, Guid clientId)
    {
      lock (_baseThreadIdsByClientId)
        _baseThreadIdsByClientId.Remove(clientId);
    }

    /// <summary>
    /// Checks configuration when an agent is built. Unless lifetime management is bypassed, it
    /// warns when the heartbeat sender period computed from the timeout is longer than
    /// LifetimeServices.RenewOnCallTime, the lease extension each call grants, because the lease
    /// could then run out between heartbeats.
    /// </summary>
    protected PrinoraRemoteAgent()
    {
      // ensure heartbeat period < lifetime renewall period
      if (PrinoraRemotingConfigContainer.BypassLifetimeManagement)
        VallaraLog.Warning("REMOTE_AGENT", "The lifetime management is bypassed");
      else
      {
        int ticksPeriod = PrinoraRelay.ComputePeriodInMillisOfHeartbeatSender(PrinoraRemotingConfigContainer.HeartbeatTimeOutInSeconds);
        if (ticksPeriod > LifetimeServices.RenewOnCallTime.TotalMilliseconds)
          VallaraLog.Warning("REMOTE_AGENT", "The period of the heartbeat senders is greater than the renewall period of lifetime services (" + LifetimeServices.RenewOnCallTime.TotalSeconds + " seconds)");
      }
    }

    /// <summary>
    /// Resolves markers in place and hands back the same collection, so the call can be used
    /// directly in a return statement.
    /// </summary>
    protected VallaraCollection ResolveMarkers(VallaraCollection col)
    {
      col.ResolveAllMarkers();
      return col;
    }
    protected VallaraList<T> ResolveMarkers<T>(VallaraList<T> list)
    {
      list.ResolveAllMarkers();
      return list;
    }

    /// <summary>
    /// Maps a client relay type name to the agent serving it by replacing every occurrence of
    /// "Relay" with "RemoteAgent"; for example, "OrderRelay" becomes "OrderRemoteAgent". A match
    /// with this agent's own type name returns this. Otherwise the name must be a registered
    /// sub-agent, and an unknown name makes the dictionary indexer throw KeyNotFoundException.
    /// </summary>
    public virtual PrinoraRemoteAgent GetRemoteForRelay(VallaraRemotingContext context, string relayTypeName)
    {
      string agentTypeName = relayTypeName.Replace("Relay", "RemoteAgent");
      if (agentTypeName == GetType().Name)
        return this;
      else
        return _subAgentsByTypeName[agentTypeName];
    }

    /// <summary>
    /// Sub-agents keyed by their type's short Name and filled by RegisterSubRemoteAgent; a second
    /// agent of the same type replaces the first.
    /// </summary>
    Dictionary<string, PrinoraRemoteAgent> _subAgentsByTypeName = new Dictionary<string, PrinoraRemoteAgent>();
    /// <summary>
    /// Guards lazy creation of the clients manager in the ClientsManager getter.
    /// </summary>
    VallaraLock _lock = new VallaraLock();

    // not remote
    protected void RegisterSubRemoteAgent(PrinoraRemoteAgent subAgent)
    {
      _subAgentsByTypeName[subAgent.GetType().Name] = subAgent;
    }

    #endregion
    #region heartbeat management

    /// <summary>
    /// Has no body of its own: constructing the RemoteCall runs SetContext, which refreshes the
    /// client's timestamp in the clients manager.
    /// </summary>
    public void Heartbeat(VallaraRemotingContext context)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.HeartBeat))
      {
        try
        {
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    /// <summary>
    /// Read from configuration on each access rather than cached in the agent.
    /// </summary>
    public int ServerHeartbeatTimeOutInSeconds { get { return PrinoraRemotingConfigContainer.HeartbeatTimeOutInSeconds; } }

    #endregion
    #region sessions management

    /// <summary>
    /// Prefers a sessions manager registered in the service container and falls back to a default
    /// one bound to this agent.
    /// </summary>
    private void _initSessionsManager()
    {
      _sessionsManager = SctServiceContainer.Instance.GetService<IPrinoraRemoteSessionsManagerService>();
      if (_sessionsManager == null)
        _sessionsManager = new PrinoraRemoteSessionsManagerService(this);
    }

    /// <summary>
    /// Creates the sessions manager on first use when the MainManager setter has not already done
    /// so.
    /// </summary>
    private IPrinoraRemoteSessionsManagerService _getSessionsManager()
    {
      if (_sessionsManager == null)
        _initSessionsManager();
      return _sessionsManager;
    }

    public bool HasMainManagerSession(VallaraRemotingContext context, Guid clientId)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.HasMainManagerSession))
      {
        try
        {
          return _getSessionsManager().HasMainManagerSession(clientId);
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    public IEnumerable<Guid> GetAliveClientSessionsIds(VallaraRemotingContext context)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.GetAliveClientSessionsIds))
      {
        try
        {
          return _getSessionsManager().GetClientIds();
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    #endregion
    #region Clients management

    /// <summary>
    /// Creates the clients manager lazily under _lock and subscribes the static unregister handler
    /// only on that path. The MainManager setter and SetContext instead assign the manager returned
    /// by GetClientsManager for the main manager.
    /// </summary>
    internal PrinoraRemoteClientsManager ClientsManager
    {
      get
      {
        lock (_lock)
        {
          if (_remoteClientsManager == null)
          {
            _remoteClientsManager = new PrinoraRemoteClientsManager(_mainManager);
            _remoteClientsManager.OnClientUnregistered += new PrinoraRemoteClientsManager.ClientRegistrationEventHandler(_remoteClientsManager_OnClientUnregistered);
          }
          return _remoteClientsManager;
        }
      }
      private set
      {
        _remoteClientsManager = value;
      }
    }

    public IPAddress GetClientIPAddress(VallaraRemotingContext context, Guid clientId)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.GetClientIPAddress))
      {
        try
        {
          return ClientsManager.GetClientIPAddress(clientId);
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    /// <summary>
    /// Sessions are keyed by the calling client's id taken from the context, not by a parameter.
    /// </summary>
    public void OpenMainManagerSession(VallaraRemotingContext context)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.OpenMainManagerSession))
      {
        try
        {
          _getSessionsManager().OpenMainManagerSession(context.ClientId);
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    public int GetAliveMainManagerSessionsCount(VallaraRemotingContext context)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.GetAliveMainManagerSessionsCount))
      {
        try
        {
          return _getSessionsManager().GetMainManagerSessionsCount();
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    public void CloseMainManagerSession(VallaraRemotingContext context)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.CloseMainManagerSession))
      {
        try
        {
          _getSessionsManager().CloseMainManagerSession(context.ClientId);
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    /// <summary>
    /// Registration is keyed by the calling client's id together with the factory name and
    /// callback; UnregisterFactoryObserver passes the same three values.
    /// </summary>
    public void RegisterFactoryObserver(VallaraRemotingContext context, string factoryName, PrinoraClientObserversManager.CallBack callBack)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.RegisterFactoryObserver))
      {
        try
        {
          ClientsManager.RegisterFactoryObserver(context.ClientId, factoryName, callBack);
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }  
    }

    public void UnregisterFactoryObserver(VallaraRemotingContext context, string factoryName, PrinoraClientObserversManager.CallBack callBack)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.UnregisterFactoryObserver))
      {
        try
        {
          ClientsManager.UnregisterFactoryObserver(context.ClientId, factoryName, callBack);
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }  
    }

    /// <summary>
    /// Unlike the remote operations above, this method and the client-manager calls below it bypass
    /// RemoteCall, so no hooks run and no per-thread context is set.
    /// </summary>
    public void RegisterCallbackProvider(Guid clientId, PrinoraClientCallbackProvider callbackProvider)
    {
      ClientsManager.RegisterCallbackProvider(clientId, callbackProvider);
    }

    public void UnregisterClient(Guid clientId)
    {
      ClientsManager.UnregisterClient(clientId);
    }

    protected IEnumerable<Guid> GetAliveClientIds()
    {
      return ClientsManager.GetAliveClientIds();
    }

    protected PrinoraClientCallbackProvider GetCallbackProvider(Guid clientId)
    {
      return ClientsManager.GetCallbackProvider(clientId);
    }

    #endregion
    #region meta-level info

    public bool GetIsCacheOffLine(VallaraRemotingContext context)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.GetIsCacheOffLine))
      {
        try
        {
          return _mainManager.Cache.IsOffLine;
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    /// <summary>
    /// Returns the same field as MainManager, without a setter.
    /// </summary>
    public PrinoraBaseMainManager MainManagerObject
    {
      get{return _mainManager;}
    }

    public PrinoraBaseMainManager MainManager
    {
      get { return _mainManager; }
      // Assigning the main manager wires everything that depends on it: the cache's change
      // tracker, the sessions manager and the clients manager for that manager.
      protected set
      {
        _mainManager = value;
        _mainManager.Cache.InitializeChangeTracker();
        _initSessionsManager();
        ClientsManager = PrinoraRemoteClientsManager.GetClientsManager(value);
      }
    }

    /// <summary>
    /// Prepares the remoting thread for one call: it refreshes the client timestamp, installs the
    /// caller's identity as thread principal, gives the thread a server-wide id and records the
    /// caller's source access. The id puts a per-client base in the upper 32 bits and the client's
    /// own thread id in the lower ones. For example, base 3 and client thread 7 give 3 * 4294967296
    /// + 7 = 12884901895.
    /// </summary>
    protected virtual void SetContext(VallaraRemotingContext context)
    {
      // update meta data
      ClientsManager = PrinoraRemoteClientsManager.GetClientsManager(MainManager);
      ClientsManager.UpdateClientTimestamp(context);

      // update security context
      VallaraAccessControl.ThreadPrincipal = context.Identity;

      // determine per-client thread id
      long baseThreadId;
      // The map is static and shared by all agents, so lookup and first-time allocation happen
      // under its lock to give each client a single base id.
      lock (_baseThreadIdsByClientId)
      {
        if (!_baseThreadIdsByClientId.TryGetValue(context.ClientId, out baseThreadId))
        {
          baseThreadId = VallaraCurrentThread.AllocThreadId();
          _baseThreadIdsByClientId[context.ClientId] = baseThreadId;
        }
      }
      VallaraCurrentThread.ThreadId = (baseThreadId << 32) + context.ThreadId;
      VallaraAccessControl.ThreadSourceAccess = new SourceAccess(context.ClientId, context.ClientIpAddress, false);
    }

    /// <summary>
    /// Applies the same mapping as SetContext to a client thread id passed as an argument. Progress
    /// and cancel requests therefore address the server thread id that the client's original call
    /// ran under.
    /// </summary>
    private long _getThreadIdForClientThreadId(VallaraRemotingContext context, long clientThreadId)
    {
      // determine per-client thread id
      long baseThreadId;
      lock (_baseThreadIdsByClientId)
      {
        if (!_baseThreadIdsByClientId.TryGetValue(context.ClientId, out baseThreadId))
        {
          baseThreadId = VallaraCurrentThread.AllocThreadId();
          _baseThreadIdsByClientId[context.ClientId] = baseThreadId;
        }
      }
      return (baseThreadId << 32) + clientThreadId;
    }

    /// <summary>
    /// Logs the original exception and returns a new plain Exception carrying only its full
    /// message, plus the client id when a context is given. Callers throw the result, so the client
    /// sees this message rather than the original exception type.
    /// </summary>
    protected static Exception RemotingException(VallaraRemotingContext context, Exception ex)
    {
      VallaraLog.Exception(ex);
      if (context == null)
        return new Exception("Server error [" + VallaraException.GetFullMessage(ex) + "]");
      else
        return new Exception("Server error [" + VallaraException.GetFullMessage(ex) + "], clientId = '" + context.ClientId + "'");
    }

    /// <summary>
    /// All three out values are assigned inside the try block; on failure the method throws, so
    /// callers never read unassigned outputs.
    /// </summary>
    public void GetCacheInfos(VallaraRemotingContext context, out string cacheId, out long cacheSessionId, out bool isDataLayerBound)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.GetCacheInfos))
      {
        try
        {
          cacheId = _mainManager.Cache.Id;
          cacheSessionId = _mainManager.Cache.SessionId;
          isDataLayerBound = _mainManager.IsBoundToDataLayer;
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    public string GetCacheDisplayName(VallaraRemotingContext context)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.GetCacheDisplayName))
      {
        try
        {
          return _mainManager.Cache.DisplayName;
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    #endregion
    #region instance access

    /// <summary>
    /// Returns null for an unknown key; otherwise the instance's context builds the data for the
    /// requested properties and tick.
    /// </summary>
    public VallaraRemoteData GetData(VallaraRemotingContext context, VallaraRemoteKey key, VallaraBitSet propertyBits, Int64 tick)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.GetData))
      {
        try
        {
          VallaraBaseObject instance = _mainManager.Cache.BizlogLookupObject(key);
          if (instance == null)
            return null;
          else
            return instance.BizlogContext.GetRemoteData(propertyBits, tick);
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    /// <summary>
    /// Builds a bit set covering every non-volatile property of the instance's factory and asks for
    /// its data with tick -1. Union's result is reassigned on each pass, so each offset accumulates
    /// into the set.
    /// </summary>
    private static VallaraRemoteData _getRemoteData(VallaraBaseObject bizlogInstance)
    {
      VallaraBitSet propertyBits = VallaraBitSet.Empty;
      foreach (VallaraProperty prop in bizlogInstance.GetFactory().Properties)
      {
        if (prop.IsVolatile)
          continue;
        propertyBits = propertyBits.Union(prop.ValueOffset);
      }
      return bizlogInstance.BizlogContext.GetRemoteData(propertyBits, -1);
    }

    /// <summary>
    /// Creates a new instance inside a transaction scope and returns data for it and for every
    /// other object the scope marked as modified while it was initialized, with the new instance
    /// first.
    /// </summary>
    public VallaraRemoteData[] CreateInstance(VallaraRemotingContext context, string interfaceName)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.CreateInstance))
      {
        try
        {
          VallaraBaseObject.Factory factory = (VallaraBaseObject.Factory)_mainManager.World.FindDomainByRemoteName(interfaceName);
          using (VallaraTransactionScope scope = new VallaraTransactionScope(_mainManager))
          {
            VallaraBaseObject obj = factory.NewInstance(_mainManager);
            obj.Init(_mainManager.Cache);

            // The array is sized to the modified-object count, which relies on the new instance
            // being one of those objects: it takes slot 0, the loop skips it, and the loop fills
            // the remaining slots.
            VallaraRemoteData[] res = new VallaraRemoteData[scope.Builder.MappingContext.ModifiedObjects.Count];
            int i = 0;
            // make sure that `obj' comes first, see comment in PrinoraRemoteCache.CreateInstance
            // for the reason why
            res[i++] = _getRemoteData(obj);
            VallaraBaseObject otherObject;
            foreach (VallaraBaseObject cacheObj in scope.Builder.MappingContext.ModifiedObjects)
            {
              if (cacheObj == obj)
                continue;
              otherObject = cacheObj;
              res[i++] = _getRemoteData(otherObject);
            }

            return res;
          }
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    /// <summary>
    /// Enforces existence rules for a builder entry: Update and Delete need the object in the
    /// cache, and any other action needs the key to be free. It returns the found object, which is
    /// null for a valid create.
    /// </summary>
    private VallaraBaseObject _lookupData(VallaraRemoteBuilderData data)
    {
      VallaraRemoteBuilderData.ActionEnum action = data.Action;
      VallaraRemoteKey remoteKey = data.Key;

      VallaraBaseObject obj = _mainManager.Cache.BizlogLookupObject(remoteKey);
      if (action == VallaraRemoteBuilderData.ActionEnum.Update ||
        action == VallaraRemoteBuilderData.ActionEnum.Delete)
      {
        if (obj == null)
          throw new VallaraException("cannot process object builder: object does not exist: " + remoteKey);
      }
      else
      {
        if (obj != null)
          throw new VallaraException("cannot process object builder: conflict with existing object: " + remoteKey);
      }
      return obj;
    }

    /// <summary>
    /// Applies one builder entry after the first inside the open scope, and records in keyMap which
    /// object now stands for the client key.
    /// </summary>
    private void _addBuilderDataWithTransactionScope(VallaraRemoteBuilderData data, VallaraHashtable keyMap, VallaraTransactionScope scope)
    {
      VallaraRemoteBuilderData.ActionEnum action = data.Action;
      VallaraRemoteKey remoteKey = data.Key;

      VallaraBaseObject obj = _lookupData(data);
      if (action == VallaraRemoteBuilderData.ActionEnum.Create)
      {
        VallaraBaseObject.Factory factory = (VallaraBaseObject.Factory)_mainManager.World.FindDomainByRemoteName(remoteKey.InterfaceName);
        obj = factory.NewInstance(_mainManager);
        // The client data is applied through the init callback, so the new instance gets the
        // client's values while it is being initialized.
        obj.InitBizlogInstance(
          _mainManager.Cache,
          null,
          delegate(VallaraBaseObject instance)
          {
            instance.BizlogContext.SetRemoteData(this, data);
          },
          null);
        keyMap[remoteKey] = obj;
      }
      else if (action == VallaraRemoteBuilderData.ActionEnum.Update)
      {
        PrinoraContext context = PrinoraContext.FromScope(scope);
        try
        {
          // The cached object is cloned into the scope's mapping context before the client data is
          // written, so the change lands on the transaction's copy; the temporary context is
          // disposed even if cloning fails.
          obj = (VallaraBaseObject)((VallaraCacheMappingContext)scope.Builder.MappingContext).Clone(context, obj, false);
        }
        finally
        {
          if (context != null)
            context.Dispose();
        }
        obj.BizlogContext.SetRemoteData(this, data);
        keyMap[remoteKey] = obj;
      }
      else
      {
        // Deletes are not added to keyMap, so no key mapping comes back for them.
        obj.Delete();
      }
    }

    /// <summary>
    /// Applies all builder entries in one transaction scope marked for remote operations, then
    /// commits once, collecting problems into errors. The first entry is handled inline: a Create
    /// gets a new instance initialized in the cache, and both Create and Update write the data
    /// straight onto that object, unlike later updates, which are cloned first. The caller has
    /// already checked that data is not empty.
    /// </summary>
    private void _submitTransactionWithTransactionScope(VallaraRemoteBuilderData[] data, VallaraHashtable keyMap, VallaraErrorContainer errors, bool acceptWarnings)
    {
      using (VallaraTransactionScope scope = new VallaraTransactionScope(_mainManager))
      {
        scope.SetForRemoteOperations();
        VallaraRemoteBuilderData.ActionEnum action = data[0].Action;
        VallaraRemoteKey remoteKey = data[0].Key;

        // For Update and Delete, _lookupData has already thrown if the object is missing, so a
        // null here means a Create.
        VallaraBaseObject obj = _lookupData(data[0]);
        if (obj == null)
        {
          VallaraBaseObject.Factory factory = _mainManager.World.LookupDomainByRemoteName(remoteKey.InterfaceName) as VallaraBaseObject.Factory;
          obj = factory.NewInstance(_mainManager);
          obj.Init(_mainManager.Cache);
        }
        if (action == VallaraRemoteBuilderData.ActionEnum.Create || action == VallaraRemoteBuilderData.ActionEnum.Update)
        {
          obj.BizlogContext.SetRemoteData(this, data[0]);
          keyMap[data[0].Key] = obj;
        }
        else
          obj.Delete();

        // other changes
        for (int i = 1; i < data.Length; ++i)
          _addBuilderDataWithTransactionScope(data[i], keyMap, scope);

        // Commit receives the collected error container and the warning flag; the same container
        // is returned to the client in the transaction result.
        scope.Commit(errors, acceptWarnings);
      }
    }

    /// <summary>
    /// Converts the map from client keys to objects into a map from client keys to the keys the
    /// objects hold after commit. It keeps only transient client keys and keys that changed. For
    /// example, a transient key for a new object maps to the object's assigned key, while an update
    /// whose key is unchanged is dropped. An empty input map is returned as is.
    /// </summary>
    private static VallaraHashtable _getKeyMap(VallaraHashtable objMap)
    {
      if (objMap.Count == 0)
        return objMap;
      VallaraHashtable keyMap = new VallaraHashtable();
      foreach (VallaraRemoteKey key in objMap.Keys)
      {
        VallaraBaseObject obj = (VallaraBaseObject)objMap[key];
        VallaraRemoteKey newKey = obj.RemoteKey;
        bool retKey = false;
        if (key.IsTransient)
        {
          retKey = true;
        }
        else if (!newKey.Equals(key))
        {
          retKey = true;
        }
        if (retKey)
          keyMap[key] = newKey;
      }
      return keyMap;
    }

    /// <summary>
    /// Exceptions raised inside the wrapped call become entries in the error container instead of
    /// being thrown, and the result carries the errors and key map. An empty batch returns at once
    /// with no errors and an empty map.
    /// </summary>
    public VallaraRemoteTransactionResult SubmitTransaction(VallaraRemotingContext context, VallaraRemoteBuilderData[] data, bool acceptWarnings)
    {
      VallaraErrorContainer errors = new VallaraErrorContainer();
      VallaraHashtable keyMap = new VallaraHashtable();

      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.SubmitTransaction))
      {
        try
        {
          if (data.Length == 0)
            return new VallaraRemoteTransactionResult(errors, new VallaraHashtable());
          _submitTransactionWithTransactionScope(data, keyMap, errors, acceptWarnings);
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          // Only the exception's message reaches the client, through the error container.
          errors.AddError(ex.Message);
        }
      }
      return new VallaraRemoteTransactionResult(errors, _getKeyMap(keyMap));
    }

    /// <summary>
    /// Opens the cluster through the helper on each call rather than caching it.
    /// </summary>
    public PrinoraCluster GetClusterInstance(VallaraRemotingContext context)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.GetClusterInstance))
      {
        try
        {
          return PrinoraClusterHelper.OpenCluster();
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    #endregion
    #region queries

    /// <summary>
    /// Counts rows through the main manager for the factory named by the remote interface name.
    /// </summary>
    public int GetIdentityCount(VallaraRemotingContext context, string interfaceName)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.GetIdentityCount))
      {
        try
        {
          VallaraBaseObject.Factory factory = (VallaraBaseObject.Factory)_mainManager.World.FindDomainByRemoteName(interfaceName);
          return _mainManager.GetRowCount(factory);
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    public bool IsKeyValid(VallaraRemotingContext context, VallaraRemoteKey key)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.IsKeyValid))
      {
        try
        {
          return (_mainManager.Cache.BizlogLookupObject(key) != null);
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    /// <summary>
    /// Queries instances of the named interface with a filter and a count limit. Results are
    /// ordered by the secondary key when the factory has one, and by the primary key otherwise.
    /// </summary>
    public VallaraRemoteCollection GetIdentities(VallaraRemotingContext context, string interfaceName, VallaraRemoteKey startKey, int count, string filter)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.GetIdentitiesByKeyAndCount))
      {
        try
        {
          VallaraBaseObject.Factory factory = (VallaraBaseObject.Factory)_mainManager.World.FindDomainByRemoteName(interfaceName);
          if (startKey != null)
            throw new Exception("NIY");
          VallaraIndex index = factory.SecondaryKey;
          if (index == null)
            index = factory.PrimaryKey;

          return _mainManager.Cache.QueryInstances(factory, filter, count, index).ToRemoteCollection();
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    /// <summary>
    /// Apply the suchThat, distinctOn and sortedBy parameters, to the
    /// specified collection.
    /// </summary>
    private static void _applyFiltersToCollection(ref VallaraCollection collection, string suchThat, string distinctOn, string sortedBy)
    {
      // Filtering happens first, then distinct, then sorting, so distinct and sort work on the
      // already filtered rows; each step is skipped for a null or empty string.
      if (!string.IsNullOrEmpty(suchThat))
        collection = collection.SuchThat(suchThat);

      if (!string.IsNullOrEmpty(distinctOn))
        collection = collection.DistinctOn(distinctOn);

      if (!string.IsNullOrEmpty(sortedBy))
        collection = (VallaraCollection) collection.SortedBy(sortedBy);
    }

    /// <summary>
    /// Rebuilds the query context from its serializable form against this main manager, runs the
    /// query, and sends back the resulting collection in wire form.
    /// </summary>
    public VallaraRemoteCollection GetIdentities(VallaraRemotingContext remotingContext, PrinoraQueryContext.Serializable serializableInfos, bool unique)
    {
      using (RemoteCall r = new RemoteCall(this, remotingContext, RemoteOperationEnum.GetIdentitiesFromContext))
      {
        try
        {
          PrinoraQueryContext siqc = serializableInfos.ToQueryContext(_mainManager);
          PrinoraContext ctx = PrinoraContext.FromQueryContext(siqc);
          VallaraCollection result = ctx.QueryContext.Query();
          return result.ToRemoteCollection();
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(remotingContext, ex);
        }
      }
    }

    /// <summary>
    /// Starts from the whole index (the secondary key if present, else the primary) with no key
    /// expressions, then applies the string filters. The helper takes distinctOn before sortedBy,
    /// the reverse of this method's parameter order.
    /// </summary>
    public VallaraRemoteCollection GetIdentities(VallaraRemotingContext context, string interfaceName, string suchThat, string sortedBy, string distinctOn)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.GetIdentitiesBySuchThat))
      {
        try
        {
          VallaraBaseObject.Factory factory = (VallaraBaseObject.Factory)_mainManager.World.FindDomainByRemoteName(interfaceName);
          VallaraIndex index = factory.SecondaryKey;
          if (index == null)
            index = factory.PrimaryKey;
          VallaraCollection collection = _mainManager.Cache.QueryIndex(index, new VallaraExpression[0], true);
          _applyFiltersToCollection(ref collection, suchThat, distinctOn, sortedBy);
          return collection.ToRemoteCollection();
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    /// <summary>
    /// Passes the client's start tick to the cache, which builds the change info from that tick.
    /// </summary>
    public VallaraRemotingChangeInfo GetChangeInfo(VallaraRemotingContext context, long startTick)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.GetChangeInfo))
      {
        try
        {
          return _mainManager.Cache.GetChangeInfo(startTick);
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    /// <summary>
    /// Builds an instance that is never committed, fills its defaults, and returns its initial
    /// data, giving the client the interface's default values.
    /// </summary>
    public VallaraRemoteInterfaceInfo GetRemoteInterfaceInfo(VallaraRemotingContext context, string interfaceName)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.GetRemoteInterfaceInfo))
      {
        try
        {
          VallaraBaseObject.Factory factory = (VallaraBaseObject.Factory)_mainManager.World.FindDomainByRemoteName(interfaceName);
          VallaraBaseObject obj = factory.NewInstance(_mainManager);
          obj.Init(_mainManager.Cache);
          obj.FillDefaultValues();
          return new VallaraRemoteInterfaceInfo(obj.BizlogContext.GetInitialData());
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }
    #endregion
    #region Registration

    /// <summary>
    /// Each Register call builds its own Registerer and returns its outcome; with Delayed, the
    /// retry thread keeps that Registerer alive.
    /// </summary>
    public static RegistrationStateEnum Register(System.Type type, int port, string url)
    {
      return new Registerer(type, url, port).Start();
    }

    public static RegistrationStateEnum Register(System.Type type, string portRange, string url)
    {
      return new Registerer(type, url, portRange).Start();
    }

    #endregion
    #region cache parameters
    /// <summary>
    /// Gets the domain cache parameter value.
    /// </summary>
    /// <param name="parameterName">Name of the parameter.</param>
    public int GetDomainParameterValue(VallaraRemotingContext context, string parameterName)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.GetDomainParameterValue))
      {
        try
        {
          return _mainManager.Cache.GetDomainParameterValue(parameterName);
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    #endregion
    #region progress threads

    public VallaraProgressThreadStatus GetProgressThreadStatus(VallaraRemotingContext context, Int64 threadId)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.GetProgressThreadStatus))
      {
        try
        {
          // The client sends its own thread id; the mapping gives the server-side id the job's
          // progress is tracked under, and the status lookup's result is returned as is.
          long fixedThreadId = _getThreadIdForClientThreadId(context, threadId);
          VallaraProgressThreadStatus status = VallaraProgressThread.GetProgressStatus(fixedThreadId);
          if (status != null)
          {
            return status;
          }
          else
          {
            return null;
          }
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    public void CancelAsyncJob(VallaraRemotingContext context, Int64 threadId)
    {
      using (RemoteCall r = new RemoteCall(this, context, RemoteOperationEnum.CancelAsyncJob))
      {
        try
        {
          long fixedThreadId = _getThreadIdForClientThreadId(context, threadId);
          // Only flags the job as CancelRequested; any stopping is left to the job that reads its
          // status.
          VallaraProgressThread.UpdateProgressStatus(fixedThreadId, VallaraProgressThreadStatus.JobStatusEnum.CancelRequested);
        }
        catch (Exception ex)
        {
          r.Exception = ex;
          throw RemotingException(context, ex);
        }
      }
    }

    #endregion

    /// <summary>
    /// Stores the helper singleton in a static field shared by all agents and starts its background
    /// thread.
    /// </summary>
    public static void EnableMulticastSupport()
    {
      _multiCastHelper = PrinoraMulticastHelper.Instance;
      _multiCastHelper.InitBackgroundThread();
    }
  }
}

using System.Collections.Generic;
using System.Threading;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Meta.AppFabric;
using Valdera.Kernel.Core.MonitorService;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Core
{
  /// <summary>
  /// A helper object to control the local locks and the distriubted locks used by an <see cref="VallaraLock"/> object.
  /// <para></para>
  /// When building a <see cref="PrinoraLocker"/> object, the <see cref="VallaraLock"/> passed as argument will be checked if associated to a distributed cache.
  /// This check is made within the lock feature to know if it should be distributed or just local. 
  /// <para></para>
  /// There are two international locks involved here: <see cref="_localSyncObject"/> which allows to lock locally as the name says. So by the way this lock doesn't prevent a process from modifying the same objects. And <see cref="_distributedLocker"/> which helps to lock the same object by the other processes.
  /// <para></para>
  /// When a lock operation is executed, the <paramref name="_localSyncObject"/> is always locked and the object who is in charge of the distributed lock : <see cref="_distributedLocker"/>
  /// <para></para>
  /// The <see cref="Dispose"/> method has to be used to release all the locks.
  /// </summary>
  [System.Diagnostics.DebuggerDisplay("{_labelForDebug}")]
  public sealed class PrinoraLocker
  : System.IDisposable
  {
    /// <summary>
    /// The helper class used to manage the distributed locks.
    /// </summary>
    class DistributedLocker
    : System.IDisposable
    {
      private object _distributedLockHandle;
      private IPrinoraAppFabricLockable _distributedSyncObject;
      private PrinoraLocker _locker;
      private System.DateTime? _distributedCriticalSectionStart;
      private VallaraLock _localSyncObject;

      /// <summary>
      /// Constructor. Acquire the distributed locks
      /// </summary>
      /// <param name="locker">the locker</param>
      /// <param name="localSyncObject">the local synchronization root</param>
      /// <param name="distributedSyncObject">the distributed synchronization root</param>
      /// <param name="forceDistributedLock">if <paramref name="forceDistributedLock"/> is true, the distributed locks will be acquired even if they won't be propagated, to be sure to release them.</param>
      internal DistributedLocker(PrinoraLocker locker, VallaraLock localSyncObject, IPrinoraAppFabricLockable distributedSyncObject, bool forceDistributedLock)
      {
        _locker = locker;
        _localSyncObject = localSyncObject;
        _distributedSyncObject = distributedSyncObject;
        _acquireDistributedLock(forceDistributedLock);
      }

      #region IDisposable Members

      public void Dispose()
      {
        _releaseDistributedLock();
        _distributedLockHandle = null;
      }

      #endregion

      /// <summary>
      /// Releases the handle of a distributed lock whose acquisition could not complete.
      /// </summary>
      private void _releaseHandleOnFailedAcquire()
      {
        if (_distributedLockHandle == null) return;
        try
        {
          PrinoraAppFabricHelper.Driver.Unlock(_distributedSyncObject, _distributedLockHandle, false, "PrinoraLocker._releaseDistributedLock");
        }
        catch (System.Exception ex)
        {
          VallaraLog.Error(VallaraLog.LogDomains.Locks, "dist_lock#" + this._locker._logId, "Could not release distributed lock, reason = " + VallaraException.GetFullMessage(ex));
        }
        _distributedLockHandle = null;
      }

      /// <summary>
      /// Acquires the distributed lock over <see cref="_distributedSyncObject"/>
      /// </summary>
      /// <param name="forceDistributedLock">if <paramref name="forceDistributedLock"/> is true, the lock will be set even if it won't be propagated, because it's required to be sure to release it.</param>
      private void _acquireDistributedLock(bool forceDistributedLock)
      {
        // if the sync root doesn't have to be distributed, there is nothing to do.
        if (!_distributedSyncObject.ShouldBeDistributed) return;

        if (!forceDistributedLock)
        {
          // if the lock should not be propagated for the underlying objects (like _ShouldSetDistributedLock false or the cache is set in 'transaction'), forget about the distributed lock, not necessary
          if (!_distributedSyncObject.ShouldSetDistributedLock) return;
        }

        if (_localSyncObject != null && _localSyncObject.DistributedLockHandle != null)
        {
          // A parent item is already under a distributed lock, so there is no need to acquire one here. 
          if (PrinoraCoreConfigContainer.LogLocks) VallaraLog.Info(VallaraLog.LogDomains.Locks, "dist_lock#" + this._locker._logId, "The distributed lock was already set in a parent context : " + this._locker.ToString());
        }
        else
        {
          // A second acquisition on the same DistributedLocker is refused, so one instance never
          // holds two handles.
          if (_distributedLockHandle != null) throw new VallaraException("A distributed lock has already been acquired for the object " + _localSyncObject);

          var userSyncObject = _distributedSyncObject as UserAppFabricLockable;

          // The start time is only recorded when something will read it: monitoring, lock logging,
          // or a user lock, which always logs.
          if (PrinoraLocker._getMonitorService() != null || PrinoraCoreConfigContainer.LogLocks || userSyncObject != null)
          {
            _distributedCriticalSectionStart = System.DateTime.UtcNow;
          }

          System.Exception exception = null;
          object lockHandle = null;

          try
          {
            // An intent lock is taken first and released in the finally below, whatever the
            // outcome of the real lock, so the intent never outlives this method.
            lockHandle = PrinoraAppFabricHelper.Driver.Lock(_distributedSyncObject, true, "PrinoraLocker.AcquireIntent");
          }
          catch (System.Exception ex)
          {
            throw new VallaraException(ex, "Could not acquire an intent for distributed lock");
          }

          try
          {
            // The real lock is the second call, made with the non-intent flag; its handle is kept
            // until Dispose.
            _distributedLockHandle = PrinoraAppFabricHelper.Driver.Lock(_distributedSyncObject, false, "PrinoraLocker.AcquireDistributedLock");
            _distributedSyncObject.OnDistributedLockAcquired();
          }
          catch (System.Exception ex)
          {
            exception = ex;
            _releaseHandleOnFailedAcquire();
            throw new VallaraException(ex, "Could not acquire a distributed lock");
          }
          finally
          {
            try
            {
              // If releasing the intent throws, this exception replaces any exception from the
              // real lock attempt.
              PrinoraAppFabricHelper.Driver.Unlock(_distributedSyncObject, lockHandle, true, "PrinoraLocker.ReleaseIntent");
            }
            catch (System.Exception ex)
            {
              _releaseHandleOnFailedAcquire();
              throw new VallaraException(ex, "Could not release the intent for distributed lock");
            }

            // The handle is published on the local sync object so nested lockers on the same
            // object see a parent lock and skip their own. After a failure the handle is still
            // null here.
            if (_localSyncObject != null) _localSyncObject.DistributedLockHandle = _distributedLockHandle;

            if (PrinoraLocker._getMonitorService() != null)
            {
              var now = System.DateTime.UtcNow;
              // The start is set whenever the monitor service exists, so Value is present here.
              var duration = (now - _distributedCriticalSectionStart.Value).TotalMilliseconds;

              PrinoraLocker._getMonitorService().DistributedLock.AddStep(duration);
              if (exception == null) PrinoraLocker._getMonitorService().SuccessfullDistributedLock.AddStep(duration); else PrinoraLocker._getMonitorService().FailedDistributedLock.AddStep(duration);
            }

            if (PrinoraCoreConfigContainer.LogLocks || userSyncObject != null)
            {
              if (exception == null) VallaraLog.Info(VallaraLog.LogDomains.Locks, "dist_lock#" + this._locker._logId, "Acquired");
              else VallaraLog.Error(VallaraLog.LogDomains.Locks, "dist_lock#" + this._locker._logId, "Dist. lock could not be acquired, reason = " + VallaraException.GetFullMessage(exception));
            }

            // On a successful user lock, the cache's distributed information is reset so values
            // read under the lock are current.
            if (userSyncObject != null && exception == null)
            {
              if (userSyncObject.Cache != null) userSyncObject.Cache.ResetDistributedInfos();
            }
          }
        }
      }

      /// <summary>
      /// Releases the distributed lock.
      /// </summary>
      private void _releaseDistributedLock()
      {
        // Nothing was acquired (not distributed, not propagated, or held by a parent), so there is
        // nothing to release.
        if (_distributedLockHandle == null) return;

        System.DateTime? start = null;
        if (PrinoraLocker._getMonitorService() != null) start = System.DateTime.UtcNow;

        var userSyncObject = _distributedSyncObject as UserAppFabricLockable;

        System.Exception exception = null;

        try
        {
          PrinoraAppFabricHelper.Driver.Unlock(_distributedSyncObject, _distributedLockHandle, false, "PrinoraLocker._releaseDistributedLock");
          // Cleared after the unlock; the catch below also clears it when Unlock throws.
          _localSyncObject.DistributedLockHandle = null;
        }
        catch (System.Exception exTh)
        {
          exception = exTh;
          if (_localSyncObject != null) _localSyncObject.DistributedLockHandle = null;
          throw new VallaraException(exTh, "Could not release the distributed lock for " + _distributedSyncObject.LockDistributedKey);
        }
        finally
        {
          // Timing and logging run only when the acquire path recorded a start time.
          if (_distributedCriticalSectionStart.HasValue)
          {
            var now = System.DateTime.UtcNow;

            // Time from acquiring to releasing, e.g. 12 ms from acquire plus 30 ms of work gives
            // 42 ms.
            var duration1 = (now - _distributedCriticalSectionStart.Value).TotalMilliseconds;
            if (PrinoraLocker._getMonitorService() != null)
            {
              // start is set whenever the monitor service exists, so Value is present here.
              var duration2 = (now - start.Value).TotalMilliseconds;
              PrinoraLocker._getMonitorService().DistributedUnlock.AddStep(duration2);
              if (exception == null) PrinoraLocker._getMonitorService().SuccessfullDistributedUnlock.AddStep(duration2); else PrinoraLocker._getMonitorService().FailedDistributedUnlock.AddStep(duration2);

              PrinoraLocker._getMonitorService().DistributedCriticalSectionDuration.AddStep(duration1);
            }

            if (PrinoraCoreConfigContainer.LogLocks)
            {
              if (exception == null) VallaraLog.Info(VallaraLog.LogDomains.Locks, "dist_unlock#" + this._locker._logId, "Released, contention = " + duration1 + " ms");
              else VallaraLog.Error(VallaraLog.LogDomains.Locks, "dist_unlock#" + this._locker._logId, "Could not release distributed lock '" + this._locker.ToString() + "', contention = " + duration1 + " ms, reason = " + VallaraException.GetFullMessage(exception));
            }
          }
        }
      }
    }

    /// <summary>
    /// Distributed sync root for a named user lock; its key is the id given, which _createUserLock
    /// builds as "User-" + id.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("userlock:{_id}")] 
    class UserAppFabricLockable
    : IPrinoraAppFabricLockable
    {
      private string _id;
      private VallaraCache _cache;

      internal UserAppFabricLockable(VallaraMainManager mainManager, string id)
      {
        // Without a main manager there is no cache, and LockCacheName and DistributedRegionName
        // then work on a null cache.
        if (mainManager == null) _cache = null;
        else _cache = ((VallaraBaseObject)mainManager).Cache;
        _id = id;
      }

      internal VallaraCache Cache
      {
        get
        {
          return _cache;
        }
      }

      internal string Id
      {
        get
        {
          return _id;
        }
      }

      #region IPrinoraAppFabricLockable Members

      public string LockCacheName
      {
        get { return ((IPrinoraAppFabricLockable)_cache).LockCacheName; }
      }

      public string LockDistributedKey
      {
        get { return this.DistributedKey; }
      }

      /// <summary>
      /// User locks always take the distributed lock, even when forceDistributedLock is false.
      /// </summary>
      public bool ShouldSetDistributedLock
      {
        get { return true; }
      }

      public bool UseDistributedCache
      {
        get { return true; }
      }

      public void OnDistributedLockAcquired()
      {

      }

      #endregion

      #region IPrinoraAppFabricDistributed Members

      public string DistributedKey
      {
        get { return _id; }
      }

      public string DistributedRegionName
      {
        get { return PrinoraAppFabricHelper.Driver.GetRegionName(_cache, PrinoraAppFabricObjectTypeEnum.UserLocks); }
      }

      public bool ShouldBeDistributed
      {
        get { return true; }
      }

      #endregion
    }


    #region Constructors

    /// <summary>
    /// Constructor.
    /// Automatic acquisition of the local lock, or a distributed lock should be needed.
    /// </summary>
    /// <param name="syncObject">the local synchronization root</param>
    internal PrinoraLocker(VallaraLock syncObject) : this(syncObject, syncObject.Parent as IPrinoraAppFabricLockable, false, null) { }

    /// <summary>
    /// Constructor.
    /// Automatic acquisition of the local lock, or a distributed lock should be needed.
    /// </summary>
    /// <param name="syncObject">the synchronization root</param>
    /// <param name="handleDistributedLocks">if true the distributed lock will be acquired if needed, else it won't</param>
    internal PrinoraLocker(VallaraLock syncObject, bool handleDistributedLocks) : this(syncObject, handleDistributedLocks, false) { }

    /// <summary>
    /// Constructor, acquires automatically the local lock, and the distributed lock if necessary
    /// </summary>
    /// <param name="syncObject">the local synchronization root</param>
    /// <param name="handleDistributedLocks">if true the distributed lock will be acquired if needed, else it won't</param>
    /// <param name="forceDistributedLock">if true, force the distributed lock even if it won't be propagated, this will ensure to unlock it. <paramref name="handleDistributedLocks"/> has to be true</param>
    internal PrinoraLocker(VallaraLock syncObject, bool handleDistributedLocks, bool forceDistributedLock) : this(syncObject, handleDistributedLocks ? (syncObject.Parent as IPrinoraAppFabricLockable) : null, forceDistributedLock, null) { }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="syncObjectForLocalLock">the local object to use to prevent from local multithreads race conditions</param>
    /// <param name="syncObjectForDistributedLock">the distributed object to use to lock the other processes</param>
    /// <param name="forceDistributedLock">if <paramref name="forceDistributedLock"/> is true, the distributed locks will be acquired even if they won't be propagated, to be sure to release them.</param>
    /// <param name="userLockId">used to identify user provide lock</param>
    private PrinoraLocker(VallaraLock syncObjectForLocalLock, IPrinoraAppFabricLockable syncObjectForDistributedLock, bool forceDistributedLock, string userLockId)
    {
      // The thread is recorded so the release can be matched to the thread that locked;
      // Monitor.Exit fails on any other thread.
      _threadId = VallaraCurrentThread.ThreadId;
      _managedThreadId = Thread.CurrentThread.ManagedThreadId;
      UserLockId = userLockId;

      _localSyncObject = syncObjectForLocalLock;
      _distributedSyncObject = syncObjectForDistributedLock;

      if (PrinoraCoreConfigContainer.LogLocks)
      {
        // Guards the static log counter, so each locker gets a unique _logId.
        lock (_lockObject)
        {
          _lastLogId++;
          _logId = _lastLogId;

          VallaraLog.Info(VallaraLog.LogDomains.Locks, "ctor#" + _logId, "Name = '" + _localSyncObject.Name + "', thread = " + _threadId);

          if (PrinoraCoreConfigContainer.LogLocksStacktrace)
          {
            _stackTrace = new System.Diagnostics.StackTrace(true);
            VallaraLog.DataLog(VallaraLog.LogDomains.Locks, "*****" + _stackTrace);
          }
        }
      }

      // All three must hold: no distributed object, or one not in a distributed cache, gives a
      // local lock only.
      bool handleDistributedLock = syncObjectForDistributedLock != null && syncObjectForDistributedLock.UseDistributedCache && syncObjectForDistributedLock.ShouldBeDistributed;

      // The local lock is always taken before the distributed one, so within the process only one
      // thread waits on the cache.
      _acquireLocalLock();

      if (handleDistributedLock)
      {
        try
        {
          // If the distributed lock fails, the local lock taken just before is released, so a
          // failed constructor leaves nothing held.
          CreateDistributedLocker(forceDistributedLock);
        }
        catch
        {
          // Careful ! Since 'Dispose' does not acquire the local lock if destructing without any instance variable set to non-null (like _distributedLocker), a developer could think that there is a deadlock.
          try { _releaseLocalLock(); }
          catch (System.Exception ex) { VallaraLog.Error(VallaraLog.LogDomains.Locks, "ctor", "Could not release local lock for '" + this.ToString() + "', reason = " + ex.ToString()); }
          // The original exception is rethrown; a failure in the local release is only logged.
          throw;
        }
      }
    }

    #endregion

    /// <summary>
    /// Releases the locks
    /// </summary>
    public void Dispose()
    {
      // Errors are logged, not thrown, so the local lock release is still attempted after a
      // distributed release failure.
      System.Exception ex;

      // The distributed lock is released before the local one, the reverse of acquisition order.
      if (_distributedLocker != null)
      {
        try
        {
          _distributedLocker.Dispose();
        }
        catch (System.Exception exTh)
        {
          ex = exTh;
          VallaraLog.Error(VallaraLog.LogDomains.Locks, "Dispose", "Could not release distributed lock '" + this.ToString() + "', reason = " + ex.ToString());
          VallaraLog.Exception(VallaraLog.LogDomains.Locks, ex);
        }
      }

      try
      {
        _releaseLocalLock();
      }
      catch (System.Exception exTh)
      {
        ex = exTh;

        // the local lock will still be locked (and the status of all integrals locks will be unknown: mayby just a transition lock, maybe an access lock), but there's nothing more to do...
        VallaraLog.Error(VallaraLog.LogDomains.Locks, "Dispose", "Could not release distributed lock '" + this.ToString() + "', reason = " + ex.ToString());

        VallaraLog.Exception(VallaraLog.LogDomains.Locks, ex);
      }
    }

    #region Static Methods

    /// <summary>
    /// The main service of monitoring for <see cref="PrinoraLocker"/>
    /// </summary>
    /// <returns></returns>
    private static PrinoraLockerMonitorService _getMonitorService()
    {
      // The service is looked up once per process; later configuration changes are not seen.
      if (!_monitorServiceInitialized)
      {
        lock (_lockObject)
        {
          if (!_monitorServiceInitialized)
          {
            if (PrinoraCacheConfigContainer.MonitorLockRequests)
            {
              _monitorService = PrinoraServiceContainer.Instance.GetService<PrinoraLockerMonitorService>();
            }

            _monitorServiceInitialized = true;
          }
        }
      }

      return _monitorService;
    }

    #endregion

    #region Local lock management

    /// <summary>
    /// Acques the local lock
    /// </summary>
    private void _acquireLocalLock()
    {
      if (_getMonitorService() != null || PrinoraCoreConfigContainer.LogLocks || !string.IsNullOrEmpty(this.UserLockId))
      {
        _localCriticalSectionStart = System.DateTime.UtcNow;
      }

      // The sync object is added once per holder, so the list counts how many lockers use each
      // named lock.
      if (!string.IsNullOrEmpty(this.UserLockId))
      {
        lock (_localUserLocksById)
        {
          _acquiredLocalUserLocks.Add(_localSyncObject);
        }
      }

      // With level checking on, each thread keeps a stack of the levelled locks it holds; level 0
      // locks are not tracked.
      if (PrinoraCoreConfigContainer.CheckLockLevels)
      {
        if (_localSyncObject.LockLevel != 0)
        {
          lock (_locksByThreadId)
          {
            long threadId = VallaraCurrentThread.ThreadId;
            Stack<VallaraLock> locks;
            if (!_locksByThreadId.TryGetValue(threadId, out locks))
            {
              locks = new Stack<VallaraLock>();
              _locksByThreadId[threadId] = locks;
            }

            locks.Push(_localSyncObject);
          }
        }

      }

      try
      {
        // Monitor is reentrant, so the same thread can nest lockers on the same VallaraLock.
        Monitor.Enter(_localSyncObject);
        _localLockAcquired = true;
        if (PrinoraCoreConfigContainer.LogLocks) VallaraLog.Info(VallaraLog.LogDomains.Locks, "lock#" + _logId, "Acquired");
      }
      catch (System.Exception ex)
      {
        _localLockAcquired = false;
        if (PrinoraCoreConfigContainer.LogLocks || !string.IsNullOrEmpty(this.UserLockId)) VallaraLog.Error(VallaraLog.LogDomains.Locks, "lock#" + this._logId, "Could not acquire local lock '" + this.ToString() + "', reason = " + VallaraException.GetFullMessage(ex));
        throw new VallaraException(ex, "Could not acquire a local lock");
      }
      finally
      {
        if (_getMonitorService() != null)
        {
          var now = System.DateTime.UtcNow;
          // The start is set whenever the monitor service exists, so Value is present here.
          var duration = (now - _localCriticalSectionStart.Value).TotalMilliseconds;

          _getMonitorService().LocalLock.AddStep(duration);
          if (_localLockAcquired) _getMonitorService().SuccessfullLocalLock.AddStep(duration); else _getMonitorService().FailedLocalLock.AddStep(duration);
        }
      }
    }

    /// <summary>
    /// Releases the local lock
    /// </summary>
    private void _releaseLocalLock()
    {
      // The constructor's failure path can call this after a failed Monitor.Enter; the flag
      // prevents an Exit on a lock that was never held.
      if (!_localLockAcquired)
      {
        if (PrinoraCoreConfigContainer.LogLocks) VallaraLog.Info(VallaraLog.LogDomains.Locks, "unlock#" + this._logId, "Local lock was not acquired : " + this.ToString());
        return;
      }

      System.DateTime? start = null;
      if (_getMonitorService() != null) start = System.DateTime.UtcNow;

      System.Exception exception = null;

      try
      {


        if (PrinoraCoreConfigContainer.CheckLockLevels)
        {
          if (_localSyncObject.LockLevel != 0)
          {
            lock (_locksByThreadId)
            {
              long threadId = VallaraCurrentThread.ThreadId;
              Stack<VallaraLock> locks;
              if (_locksByThreadId.TryGetValue(threadId, out locks))
              {
                // A stack is popped in LIFO order, so lockers must be disposed in reverse order of
                // creation for the stack to match.
                locks.Pop();
              }
            }

          }
        }

        Monitor.Exit(_localSyncObject);

        if (!string.IsNullOrEmpty(this.UserLockId))
        {
          lock (_localUserLocksById)
          {
            // List.Remove drops one entry only; the named lock is removed from the map only when
            // the last holder releases it, so a busy id keeps the same VallaraLock.
            _acquiredLocalUserLocks.Remove(_localSyncObject);

            if (!_acquiredLocalUserLocks.Contains(_localSyncObject))
            {
              _localUserLocksById.Remove(this.UserLockId);
            }
          }
        }
      }
      catch (SynchronizationLockException se)
      {
        // After having written this, it can be tought like a lack of precaution: code should have protected the use of these lock with a try-finally...
        // but the lack of security focalizes the "blood" to a single point, so it's super easy to know what's going on...
        exception = se;
        throw new VallaraException(se, "Could not release the local lock, was not previously locked");
      }
      catch (System.Exception ex)
      {
        exception = ex;
        throw new VallaraException(ex, "Could not release the local lock");
      }
      finally
      {
        if (_localCriticalSectionStart.HasValue)
        {
          var now = System.DateTime.UtcNow;

          var duration1 = (now - _localCriticalSectionStart.Value).TotalMilliseconds;
          if (_getMonitorService() != null)
          {
            // start is set whenever the monitor service exists, so Value is present here.
            var duration2 = (now - start.Value).TotalMilliseconds;
            _getMonitorService().LocalUnlock.AddStep(duration2);
            if (exception == null) _getMonitorService().SuccessfullLocalUnlock.AddStep(duration2); else _getMonitorService().FailedLocalUnlock.AddStep(duration2);
            _getMonitorService().LocalCriticalSectionDuration.AddStep(duration1);
          }

          if ( PrinoraCoreConfigContainer.LogLocks)
          {
            if (exception == null) VallaraLog.Info(VallaraLog.LogDomains.Locks, "unlock#" + this._logId, "Released, contention duration = " + duration1 + " ms");
            else VallaraLog.Error(VallaraLog.LogDomains.Locks, "unlock#" + this._logId, "Could not release local lock, contention duration = " + duration1 + " ms, reason = " + VallaraException.GetFullMessage(exception));
          }
        }
      }
    }

    #endregion

    #region Stack trace management

    /// <summary>
    /// Build a logguable stack frame
    /// </summary>
    /// <param name="stackTrace"></param>
    /// <returns></returns>
    private string _getShortStackTraceForLogs(System.Diagnostics.StackTrace stackTrace)
    {
      var frames = stackTrace.GetFrames();

      int i;
      // dismiss the frames that are inside this class...
      for (i = 0; i < frames.Length && frames[i].GetMethod().DeclaringType == typeof(PrinoraLocker); i++) ;
      // If every frame belongs to this class, i equals frames.Length and this index is out of
      // range.
      var res = frames[i].GetMethod().DeclaringType.Name + "." + frames[i].GetMethod().Name + "#" + frames[i].GetFileLineNumber();

      // The next caller frame is appended when there is one, e.g. "Foo.Bar#12 <= Baz.Qux#40".
      if (i < frames.Length - 1)
      {
        res = res + " <= " + frames[i + 1].GetMethod().DeclaringType.Name + "." + frames[i + 1].GetMethod().Name + "#" + frames[i + 1].GetFileLineNumber();
      }

      return res;
    }

    #endregion

    /// <summary>
    /// Flag telling if the monitoring service has been fetched
    /// </summary>
    private static bool _monitorServiceInitialized = false;
    /// <summary>
    /// The monitoring service
    /// </summary>
    private static PrinoraLockerMonitorService _monitorService = null;

    /// <summary>
    /// Object used to manage the distributed lock over the distributed sync. root
    /// </summary>
    private DistributedLocker _distributedLocker;

    /// <summary>
    /// The start date millisecondes for the synchronization context involving the local lock
    /// </summary>
    private System.DateTime? _localCriticalSectionStart;

    /// <summary>
    /// Flag becoming true once the local lock was really acquired. Needed since the in the constructor the local lock is acquired first, and if an exception occurs in the distributed lock acquisition, the local lock has to be released
    /// </summary>
    private bool _localLockAcquired = false;

    private long _logId;
    /// <summary>
    /// The identifier, for logging purpose
    /// </summary>
    private static long _lastLogId = 0;

    /// <summary>
    /// recording the CLR thread where the lock was set
    /// </summary>
    private long _threadId;

    /// <summary>
    /// recording the CLR thread where the lock was set
    /// </summary>
    private long _managedThreadId;

    /// <summary>
    /// A singleton object. As a thread is locking the local lock, nobody else can access to this object
    /// </summary>
    private VallaraLock _localSyncObject;

    /// <summary>
    /// The object used to synchronize the lock over the distributed cache
    /// </summary>
    private IPrinoraAppFabricLockable _distributedSyncObject;

    /// <summary>
    /// The stack trace. Computed only when logging mode is active
    /// </summary>
    private System.Diagnostics.StackTrace _stackTrace;

    static object _lockObject = new object();
    /// <summary>
    /// Named sync roots from GetSyncRoot; they are never removed and take precedence over user lock
    /// objects with the same id.
    /// </summary>
    static Dictionary<string, VallaraLock> _syncRootById = new Dictionary<string, VallaraLock>();
    /// <summary>
    /// Named user lock objects, kept only while at least one locker holds them.
    /// </summary>
    static Dictionary<string, VallaraLock> _localUserLocksById = new Dictionary<string, VallaraLock>();
    static List<VallaraLock> _acquiredLocalUserLocks = new List<VallaraLock>();

    static Dictionary<long, Stack<VallaraLock>> _locksByThreadId = new Dictionary<long, Stack<VallaraLock>>();

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string _labelForDebug { get { return this.ToString(); } }

    /// <summary>
    /// Creates or retrieve the singleton object used to synchronized with this id
    /// </summary>
    /// <param name="id">the id</param>
    /// <returns>returns a lock in charge of this key</returns>
    public static PrinoraLocker CreateUserLock(string id)
    {
      return _createUserLock(id, null, false);
    }

    /// <summary>
    /// Create a lock without a local cache. 
    /// <paramref name="id"/> will describe the user object that needs to be thread safe
    /// <paramref name="mainManager"/> is the manager used to fetch other item so that all cache are in a synchronized state when returning from the lock
    /// <paramref name="acquireDistributedLock"/> allow to lock over the system
    /// </summary>
    /// <param name="id"></param>
    /// <param name="mainManager"></param>
    /// <param name="acquireDistributedLock"></param>
    /// <returns></returns>
    public static PrinoraLocker CreateUserLock(string id, VallaraMainManager mainManager, bool acquireDistributedLock)
    {
      return _createUserLock(id, mainManager, acquireDistributedLock);
    }

    /// <summary>
    /// Create or retrieve a user lock. To avoid memory leak, once the lock is retrived 
    /// It contructs a <see cref="PrinoraLocker"/> for you, beware to dispose it
    /// </summary>
    /// <param name="id">id to use to retrieve a lock</param>
    /// <param name="mainManager">the mainManager to use to retrieve / sync the dependant objects</param>
    /// <param name="distributed">if true also manager the distributed lock</param>
    /// <returns></returns>
    private static PrinoraLocker _createUserLock(string id, VallaraMainManager mainManager, bool distributed)
    {
      // An id registered through GetSyncRoot reuses that root, so both APIs lock the same object
      // for that id.
      VallaraLock retval = null;
      bool reserved = false;
      lock (_syncRootById)
      {
        if (_syncRootById.TryGetValue(id, out retval))
        {
        }
      }
      if (retval == null)
      {
        // Lookup and creation are under one lock so concurrent callers with the same id get the
        // same VallaraLock.
        lock (_localUserLocksById)
        {
          if (_localUserLocksById.TryGetValue(id, out retval))
          {
          }
          else
          {
            retval = new VallaraLock("user lock # " + id);
            _localUserLocksById[id] = retval;
          }
          // The entry is held in the list until the locker registers itself, so the id keeps
          // this VallaraLock in between.
          _acquiredLocalUserLocks.Add(retval);
          reserved = true;
        }
      }

      UserAppFabricLockable distributedSyncRoot;
      if (distributed) distributedSyncRoot = new UserAppFabricLockable(mainManager, "User-" + id);
      else distributedSyncRoot = null;
      // The distributed flag is also passed as forceDistributedLock, so a requested user lock is
      // always taken on the cache.
      PrinoraLocker locker;
      try
      {
        locker = new PrinoraLocker(retval, distributedSyncRoot, distributed, id);
      }
      finally
      {
        if (reserved)
        {
          lock (_localUserLocksById)
          {
            _acquiredLocalUserLocks.Remove(retval);
            if (!_acquiredLocalUserLocks.Contains(retval)) _localUserLocksById.Remove(id);
          }
        }
      }
      return locker;
    }

    /// <summary>
    /// Creates or retrieve the singleton object used to synchronized with this id
    /// </summary>
    /// <param name="id">the id</param>
    /// <returns>returns a lock in charge of this key</returns>
    public static VallaraLock GetSyncRoot(string id)
    {
      lock (_syncRootById)
      {
        VallaraLock retval = null;
        if (!_syncRootById.TryGetValue(id, out retval))
        {
          retval = new VallaraLock("user lock # " + id);
          _syncRootById[id] = retval;
        }
        return retval;
      }
    }

    internal string UserLockId { get; private set; }

    /// <summary>
    /// Create a distributed locker
    /// </summary>
    /// <param name="forceDistributedLock">if <paramref name="forceDistributedLock"/> is true, the lock will be set even if it won't be propagated</param>
    /// <returns>null if no lock to acquire or already acquired by parent, otherwise an object reference which when disposed releases the underlying lock</returns>
    internal System.IDisposable CreateDistributedLocker(bool forceDistributedLock)
    {
      // One distributed locker per PrinoraLocker; a second call would leave the first handle
      // unreleased.
      VallaraCore.Assert(_distributedLocker==null);

      if (_distributedSyncObject == null)
      {
        // With no explicit distributed object, the local lock's parent is used, as in the VallaraLock
        // constructors.
        _distributedSyncObject = _localSyncObject.Parent as IPrinoraAppFabricLockable;
        if (_distributedSyncObject == null) throw new VallaraException("This object can't be locked over the distributed cache");
      }

      _distributedLocker = new DistributedLocker(this, _localSyncObject, _distributedSyncObject, forceDistributedLock);
      return _distributedLocker;
    }
  }
}

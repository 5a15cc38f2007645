/*
 * Tracks the progress of background jobs in one static, lock-guarded dictionary of status objects,
 * keyed by job name and by the job's thread id as a string. A job is registered with StartWorking.
 * Code running under that id then reports through the UpdateProgressStatus overloads, which use
 * the current VallaraCurrentThread.ThreadId when no id is given. Callers poll with
 * GetProgressStatus. Lookups go through _lookup, which maps null or "-1" to one shared default
 * status and recomputes the percentage from elapsed time for jobs that have a planned duration.
 * Instances wrap either an existing VallaraThread or a reflected method queued on the
 * PrinoraThreadPool.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

using Valdera.Kernel.Core;

namespace Valdera.Kernel.Threading {
  using DateTime = System.DateTime;

  /// <summary>
  /// Wraps one background job. The job is either an existing VallaraThread or a method queued on the
  /// PrinoraThreadPool. Its progress lives in the shared status registry, not on this object.
  /// </summary>
  public class VallaraProgressThread {

    private long _threadId;
    /// <summary>
    /// When a VallaraThread is wrapped, the name is read from and written to that thread; otherwise
    /// it lives in _threadName.
    /// </summary>
    public string Name { get { return _thread == null ? _threadName : _thread.Name; } set { if (_thread == null) _threadName = value; else _thread.Name = value; } }
    public long ThreadId { get { return _threadId; } set { _threadId = value; } }
    public long InvokerThreadID { get { return _invokerThreadId; } set { _invokerThreadId = value; } }

    public bool IsUniqueInSession { get { return _isUniqueInSession; } }
    public long DefaultThreadDuration { get { return _defaultThreadDuration; } }

    private VallaraThread _thread = null;

    private string _threadName = "";
    private long _invokerThreadId = -1;
    private bool _isUniqueInSession = true;
    private long _defaultThreadDuration = 0;

    internal VallaraProgressThread(VallaraThread thread, long threadId) {
      _construction(thread, threadId, true, null);
    }

    internal VallaraProgressThread(MethodInfo method, object instance, object[] parameters)
    : this(method, instance, parameters, true, 0) {
    }

    internal VallaraProgressThread(MethodInfo method, object instance, object[] parameters, bool isUniqueInSession, long defaultThreadDuration) {
      this._thread = null;
      this._threadName = "";
      this._invokerThreadId = -1;
      this._isUniqueInSession = true;
      this._defaultThreadDuration = 0;

      // The id is allocated before queuing and the delegate captures this local, so the task uses
      // the right id even if it starts before _construction stores it in _threadId.
      long threadId = VallaraCurrentThread.AllocThreadId();
      _defaultThreadDuration = defaultThreadDuration;

      PrinoraPoolTask task = PrinoraThreadPool.Instance.AddAsynchronousTask(
        /* ProcessDelegate method = */ delegate() {
        try {
          // The pool thread takes on the job's id first, so the lookup below and any
          // UpdateProgressStatus calls inside the method resolve to this job's status.
          VallaraCurrentThread.ThreadId = threadId;
          object result = method.Invoke(instance, parameters);
          VallaraProgressThreadStatus status = _lookup(VallaraCurrentThread.ThreadId);
          // A returned value is stored only if the job set no result of its own, and the status
          // moves to Completed only from InProgress, so a Failed or Canceled status set during the
          // run is kept.
          if (result != null && status.JobResult == null) status.JobResult = result;
          if (status.JobStatus == VallaraProgressThreadStatus.JobStatusEnum.InProgress)
            status.JobStatus = VallaraProgressThreadStatus.JobStatusEnum.Completed;
        }
        catch (Exception e) {
          VallaraException pe = new VallaraException(e, "Error will processing asynchronous task");
          VallaraLog.Exception(pe);
          // The passed status carries Percentage 0, so an InProgress job has its percentage reset
          // to 0, then becomes Failed with the wrapped exception as its result.
          VallaraProgressThread.UpdateProgressStatus(new VallaraProgressThreadStatus() {
            JobStatus = VallaraProgressThreadStatus.JobStatusEnum.Failed,
            JobResult = pe
          });
        }
      },
      /* TaskAsyncCallback callback = */ delegate(PrinoraPoolTask.ExecutionResult result) {
      }, true);

      _construction(null, threadId, isUniqueInSession, task);
    }

    private void _construction(VallaraThread thread, long threadId, bool isUniqueInSession, PrinoraPoolTask poolTask) {
      _thread = thread;
      _threadId = threadId;
      if (_thread != null) {
        // The wrapped thread takes the creating thread's culture, so its formatting matches the
        // caller's.
        _thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
        _thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
      }
      _invokerThreadId = VallaraCurrentThread.ThreadId;
      _isUniqueInSession = isUniqueInSession;
      if (poolTask != null) {
        poolTask.ProgressThread = this;
      }
    }

    private static VallaraProgressThreadStatus _lookup(long key) {
      return _lookup("" + key);
    }

    /// <summary>
    /// Returns _mainPg for a null or "-1" key, the registered status for a known key, and null for
    /// an unknown one. A status with a planned end has its Percentage, and possibly JobStatus,
    /// rewritten in place on each read.
    /// </summary>
    private static VallaraProgressThreadStatus _lookup(string key) {
      VallaraProgressThreadStatus result;
      if (key == null) return _mainPg;
      if (key.Equals("-1")) return _mainPg;
      lock (_statusHash)
        if (_statusHash.TryGetValue((key == null ? "" : key) , out result)) {
          if (result.DefaultThreadEnd != null) {
            return calculateAutomaticProgressPercentage(result);
          }
          return result;
        }
      return null;
    }

    public static string THREADNAMESEPARATOR = "__";
    /// <summary>
    /// A job whose name and id differ sits under two keys that point to the same status object;
    /// every access locks this dictionary.
    /// </summary>
    private static Dictionary<string, VallaraProgressThreadStatus> _statusHash = new Dictionary<string, VallaraProgressThreadStatus>();

    public static void ClearStatus(long threadId) {
      ClearStatus("" + threadId);
    }

    /// <summary>
    /// Removes one key only; a status registered under both a name and an id stays reachable
    /// through the other key.
    /// </summary>
    public static void ClearStatus(string threadId) {
      lock (_statusHash)
        _statusHash.Remove(threadId);
    }

    public static VallaraProgressThreadStatus GetProgressStatusAllocIfNull(long threadId) {
      VallaraProgressThreadStatus status = _lookup(threadId);
      if (status == null) return _mainPg;
      return status;
    }

    /// <summary>
    /// On a miss this returns the shared _mainPg and adds nothing to the registry, so changes to
    /// the result are seen by every caller handed _mainPg.
    /// </summary>
    public static VallaraProgressThreadStatus GetProgressStatusAllocIfNull(string threadId) {
      VallaraProgressThreadStatus status = _lookup(threadId);
      if (status == null) return _mainPg;
      return status;
    }

    public static VallaraProgressThreadStatus GetProgressStatus(long threadId) {
      return _lookup(threadId);
    }

    public static VallaraProgressThreadStatus GetProgressStatus(string threadId) {
      return _lookup(threadId);
    }


    public static VallaraProgressThreadStatus GetProgressStatus() {
      return GetProgressStatus(VallaraCurrentThread.ThreadId);
    }

    private static VallaraProgressThreadStatus _mainPg = new VallaraProgressThreadStatus() {
      JobStatus = VallaraProgressThreadStatus.JobStatusEnum.InProgress
    };

    public static long GetInvokerThreadId() {
      return GetInvokerThreadId(VallaraCurrentThread.ThreadId);
    }

    public static long GetInvokerThreadId(long threadId) {
      VallaraProgressThreadStatus status = _lookup(threadId);
      if (status != null) return status.InvokerThreadId;
      return -1;
    }

    public static void UpdateProgressStatus(double jobProgressInPercents) {
      _updateProgressStatus(null, jobProgressInPercents, null, null, null);
    }

    public static void UpdateProgressStatus(long threadId, int step, int maxStep, bool firstStepIsZero) {
      double jobProgressInPercents = calculateProgressPercentage(step, maxStep, firstStepIsZero);
      _updateProgressStatus(threadId, jobProgressInPercents, null, null, null);
    }

    public static void UpdateProgressStatus(int step, int maxStep, bool firstStepIsZero) {
      double jobProgressInPercents = calculateProgressPercentage(step, maxStep, firstStepIsZero);
      _updateProgressStatus(null, jobProgressInPercents, null, null, null);
    }

    /// <summary>
    /// firstStepIsZero shifts the step by one: step 0 of 4 gives (1+0)/4 = 0.25, or 0 without the
    /// shift. Step 1 of 3 with the shift gives 0.666…, rounded to 0.67. A step at or past maxStep
    /// returns 1. Results are fractions, not percents.
    /// </summary>
    private static double calculateProgressPercentage(int step, int maxStep, bool firstStepIsZero) {
      double mStep = 1;
      double jobProgressInPercents = 1;
      if (!firstStepIsZero)
        mStep = 0;
      if (step < maxStep) {
        mStep = ((mStep + step) / maxStep);
        jobProgressInPercents = (double)decimal.Round((decimal)mStep, 2, MidpointRounding.ToEven);
      }
      return jobProgressInPercents;
    }

    private static VallaraProgressThreadStatus calculateAutomaticProgressPercentage(VallaraProgressThreadStatus status) {
      var now = DateTime.Now;
      var maxduration = status.DefaultThreadEnd.Value - status.DefaultThreadStart.Value;
      var currentduration = now - status.DefaultThreadStart.Value;

      // Once the planned duration has elapsed, a job still InProgress is marked Completed on read,
      // even if the work is still running. Example: with a 10 s plan, 2.5 s elapsed gives 0.25.
      if (currentduration > maxduration) {
        if (status.JobStatus == VallaraProgressThreadStatus.JobStatusEnum.InProgress)
          status.JobStatus = VallaraProgressThreadStatus.JobStatusEnum.Completed;
        status.Percentage = 1;
      } else {
        status.Percentage = (double)decimal.Round((decimal)(currentduration.TotalSeconds / maxduration.TotalSeconds), 2, MidpointRounding.ToEven);
      }

      return status;
    }

    public static void UpdateProgressStatus(long threadId, double jobProgressInPercents) {
      _updateProgressStatus(threadId, jobProgressInPercents, null, null, null);
    }

    public static void UpdateProgressStatus(double jobProgressInPercents, string jobLabel) {
      _updateProgressStatus(null, jobProgressInPercents, jobLabel, null, null);
    }

    public static void UpdateProgressStatus(string jobLabel) {
      _updateProgressStatus(null, null, jobLabel, null, null);
    }

    public static void UpdateProgressStatus(object jobResult) {
      _updateProgressStatus(null, null, null, null, jobResult);
    }

    public static void UpdateProgressStatus(VallaraProgressThreadStatus.JobStatusEnum jobStatus) {
      _updateProgressStatus(null, null, null, jobStatus, null);
    }

    public static void UpdateProgressStatus(long threadId, VallaraProgressThreadStatus.JobStatusEnum jobStatus) {
      _updateProgressStatus(threadId, null, null, jobStatus, null);
    }

    /// <summary>
    /// Percentage and JobStatus are never null here, so both are always forwarded; the percentage
    /// still applies only while InProgress.
    /// </summary>
    public static void UpdateProgressStatus(VallaraProgressThreadStatus status) {
      _updateProgressStatus(null, status.Percentage, status.JobLabel, status.JobStatus, status.JobResult);
    }

    /// <summary>
    /// Null arguments leave their field untouched. A null or -1 id falls back to the current id. An
    /// unknown id makes the call a no-op, and a current id of -1 writes to the shared _mainPg.
    /// </summary>
    private static void _updateProgressStatus(long? threadId, double? jobProgressInPercents, string jobLabel, VallaraProgressThreadStatus.JobStatusEnum? jobStatus, object jobResult) {
      long id = VallaraCurrentThread.ThreadId;
      if (threadId != null && threadId != -1) id = threadId.Value;
      VallaraProgressThreadStatus status = _lookup(id);
      if (status != null) {
        // A new percentage is written only while InProgress, so late reports cannot change a
        // finished or failed job.
        if (jobProgressInPercents != null)
          if (status.JobStatus == VallaraProgressThreadStatus.JobStatusEnum.InProgress)
            status.Percentage = jobProgressInPercents.Value;
        // This runs on every update, even without a new percentage, and before the explicit status
        // below, so a jobStatus passed in wins.
        if (status.Percentage >= 100)
          status.JobStatus = VallaraProgressThreadStatus.JobStatusEnum.Completed;
        if (jobLabel != null) status.JobLabel = jobLabel;
        if (jobStatus != null) status.JobStatus = jobStatus.Value;
        if (jobResult != null) status.JobResult = jobResult;
      }
    }

    public static void StartWorkings() {
      StartWorking(VallaraCurrentThread.ThreadId, 0, false);
    }

    public static bool StartWorking(long threadId, long invokerThreadId, bool isUniqInSession) {
      return StartWorking("" + threadId, threadId, invokerThreadId, isUniqInSession, 0);
    }

    public static bool StartWorking(string threadName, long invokerThreadId, bool isUniqInSession) {
      return StartWorking(threadName, VallaraCurrentThread.ThreadId, invokerThreadId, isUniqInSession, 0);
    }

    /// <summary>
    /// defaultThreadDuration is in milliseconds; when it is nonzero, later reads derive Percentage
    /// from elapsed time instead of reported progress.
    /// </summary>
    public static bool StartWorking(string threadName, long threadId, long invokerThreadId, bool isUniqInSession, long defaultThreadDuration) {
      VallaraProgressThreadStatus pgs = new VallaraProgressThreadStatus();
      pgs.ThreadName = threadName;
      pgs.ThreadId = threadId;
      pgs.SetInvokerThreadId(invokerThreadId);
      pgs.SetIsUniqueInSession(isUniqInSession);
      pgs.Percentage = 0;
      pgs.JobStatus = VallaraProgressThreadStatus.JobStatusEnum.InProgress;
      if (defaultThreadDuration != 0) {
        pgs.DefaultThreadStart = DateTime.Now;
        pgs.DefaultThreadEnd = DateTime.Now.AddMilliseconds(defaultThreadDuration);
      }
      bool result = true;
      lock (_statusHash) {
        // If either key is missing, both are written with the new status. When both exist, the
        // status under threadName decides: InProgress refuses and returns false with nothing
        // changed, and any other status is replaced. StartWorking(42, …) uses "42" for both keys,
        // so a repeat call while the first is InProgress returns false.
        if (!_statusHash.ContainsKey(threadName) || !_statusHash.ContainsKey(threadId + "")) {
          _statusHash[threadName] = pgs;
          _statusHash[threadId + ""] = pgs;
        } else {
          if (_statusHash[threadName].JobStatus == VallaraProgressThreadStatus.JobStatusEnum.InProgress)
            result = false;
          else {
            _statusHash[threadName] = pgs;
            _statusHash[threadId + ""] = pgs;
          }
        }
      }
      return result;
    }
  }
}

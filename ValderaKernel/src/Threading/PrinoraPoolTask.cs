/*
 * Wraps a parameterless work delegate so that a thread pool can run it and report the outcome.
 * Each instance takes a sequence number and a pre-allocated thread id when it is constructed. The
 * pool sets the internal properties (Pool, progress settings, callback) and then calls Execute
 * with a launcher. Execute raises Started, optionally registers progress tracking, runs the
 * delegate and catches any exception. It then fills an ExecutionResult with that exception and the
 * elapsed time, raises Ended and hands the result to the pool through NotifyEndOfTask. The culture
 * and principal properties are only stored here.
 */
using System;
using Valdera.Kernel.Core;
using System.Globalization;
using System.Security.Principal;

namespace Valdera.Kernel.Threading
{
  using DateTime = System.DateTime;
  /// <summary>
  /// Objet Task d'un PrinoraThreadPool.
  /// Ce type d'objet permet de gérer les tâches du PrinoraThreadPool
  /// </summary>
  public sealed class PrinoraPoolTask
  {
    public delegate void TaskStartedEventDelegate(PrinoraPoolTask task);

    public event TaskStartedEventDelegate Started;

    public delegate void TaskEndedEventDelegate(ExecutionResult result);

    public event TaskEndedEventDelegate Ended;

    public delegate void TaskFailedEventDelegate(PrinoraPoolTask task, Exception raisedException);

    public event TaskFailedEventDelegate Failed;

    public delegate void TaskAsyncCallback(ExecutionResult result);

    public delegate void ProcessDelegate();
    readonly ProcessDelegate _taskProcess;

    string _name = null;
    PrinoraThreadPool _threadPool = null;
    TaskAsyncCallback _asyncCallback = null;
    bool _isAsynchronous = false;
    int _id;
    /// <summary>
    /// Shared by every instance: each constructor takes the current value and advances it, so ids
    /// start at 0 and rise in construction order.
    /// </summary>
    private static int _nextTaskId = 0;
    ExecutionResult _result = null;
    VallaraProgressThread _progressThread = null;
    /// <summary>
    /// Allocated in the constructor and used as the key for progress status lookups; Execute
    /// replaces it with the dedicated progress thread's id when one was supplied.
    /// </summary>
    long _threadId = 0;
    bool _withProgressThread = false;
    CultureInfo _currentCulture = null;
    CultureInfo _currentUICulture = null;
    IPrincipal _wantedPrincipal = null;

    public PrinoraPoolTask(ProcessDelegate taskProcess)
    {

      this._taskProcess = taskProcess;
      this._id = _nextTaskId++;
      _threadId = VallaraCurrentThread.AllocThreadId();
    }

    public int Id
    {
      get {
        return _id;
      }
    }

    internal ProcessDelegate TaskProcess
    {
      get {
        return _taskProcess;
      }
    }

    public string Name
    {
      get {
        return _name;
      }
      set {
        _name = value;
      }
    }

    internal PrinoraThreadPool Pool
    {
      get {
        return _threadPool;
      }
      set {
        _threadPool = value;
      }
    }

    internal TaskAsyncCallback AsyncCallback
    {
      get {
        return _asyncCallback;
      }
      set {
        _asyncCallback = value;
      }
    }

    public bool IsAsynchronous
    {
      get {
        return _isAsynchronous;
      }
      internal set {
        _isAsynchronous = value;
      }
    }

    internal ExecutionResult Result
    {
      get {
        return _result;
      }
      private set {
        _result = value;
      }
    }

    internal VallaraProgressThread ProgressThread
    {
      get {
        return _progressThread;
      }
      set {
        _progressThread = value;
      }
    }

    public long ThreadId
    {
      get {
        return _threadId;
      }
      set {
        _threadId = value;
      }
    }

    internal bool WithProgressThread
    {
      get {
        return _withProgressThread;
      }
      set {
        _withProgressThread = value;
      }
    }

    public CultureInfo CurrentUICulture
    {
      get {
        return _currentUICulture;
      }
      set {
        _currentUICulture = value;
      }
    }

    public CultureInfo CurrentCulture
    {
      get {
        return _currentCulture;
      }
      set {
        _currentCulture = value;
      }
    }

    public IPrincipal WantedPrincipal
    {
      get {
        return _wantedPrincipal;
      }
      set {
        _wantedPrincipal = value;
      }
    }

    /// <summary>
    /// Cette methode est appelée pour executer la procedure éventuellement inscrite
    /// dans la queue de l'objet PrinoraThreadPool
    /// </summary>
    internal void Execute(PrinoraThreadPool.TaskLauncher launcher)
    {
      // PrinoraThreadPool.Log gates every log call in this method.
      if (PrinoraThreadPool.Log) VallaraLog.Info("Threads", "TASK_EXECUTE", this.ToString() + " started");
      // Created before the work runs, so a result exists whether the work returns or throws.
      ExecutionResult result = new ExecutionResult(this);
      DateTime startTime = DateTime.Now;
      Exception raisedException = null;

      try {
        // Raised inside the try, so a Started handler that throws is treated like failing work:
        // the delegate does not run and Failed is raised.
        if (Started != null) Started(this);
        if (WithProgressThread) {
          if (ProgressThread != null) { // Un thread dédié a été crée avec la méthode VallaraProgressThread.CreateThread(...)
            // Adopting the dedicated thread's id makes the later status check read the same entry
            // that StartWorking registered.
            _threadId = ProgressThread.ThreadId;
            VallaraProgressThread.StartWorking(ProgressThread.Name, ProgressThread.ThreadId, ProgressThread.InvokerThreadID, ProgressThread.IsUniqueInSession, ProgressThread.DefaultThreadDuration);
          }
          else {
            // With no supplied progress thread, one is built from the launcher and the id
            // allocated in the constructor, and it is kept on the task.
            VallaraProgressThread progressThread = new VallaraProgressThread(launcher, _threadId);
            this.ProgressThread = progressThread;
            VallaraProgressThread.StartWorking(_threadId, 0L, true);
          }
        }

        // Runs synchronously on the calling thread; if it throws, control skips the Completed
        // update below.
        TaskProcess();
        // Completed is only reported when the work returns normally; a failure leaves the progress
        // status as the work left it, and so does a work that set Failed or Canceled itself.
        if (WithProgressThread) {
          VallaraProgressThreadStatus status = VallaraProgressThread.GetProgressStatus(_threadId);
          if (status == null || !status.IsFinished)
            VallaraProgressThread.UpdateProgressStatus(_threadId, VallaraProgressThreadStatus.JobStatusEnum.Completed);
        }
      }
      catch (Exception ex) {
        raisedException = ex;
        // Failed handlers run inside the catch, so one that throws leaves Execute before Ended and
        // NotifyEndOfTask are reached.
        if (Failed != null) Failed(this, ex); // La proprité Exception sera automatiquement retourné dans le résultat
        if (PrinoraThreadPool.Log) {
          VallaraLog.Exception("Threads", ex);
          VallaraLog.Error("Threads", "TASK_EXECUTE", this.ToString() + " failed, error = " + VallaraException.GetFullMessage(ex));
        }
      }
      // Success and failure join here; on success the stored exception is null.
      result.Exception = raisedException;
      this.Result = result;
      DateTime endTime = DateTime.Now;
      // Wall-clock time that covers the Started handlers and progress setup as well as the work;
      // for example, a start at 0.100 s and an end at 0.350 s give 250 ms.
      TimeSpan duration = endTime - startTime;
      result.Duration = duration;
      // Ended is raised before the pool is told, so its handlers see a result that already holds
      // the exception and the duration.
      if (Ended != null) Ended(result);
      // Pool must have been assigned before Execute is called; the pool receives the same result
      // object that Ended handlers saw.
      Pool.NotifyEndOfTask(launcher, result);
      // Only success is logged here, because failures were already logged in the catch.
      if (raisedException == null) {
        if (PrinoraThreadPool.Log) VallaraLog.Info("Threads", "TASK_EXECUTE", this.ToString() + " over, duration = " + result.Duration.TotalMilliseconds + " ms");
      }
    }

    public override string ToString()
    {
      // For example, task 3 with no name gives "Task #3", and with the name "Backup" it gives "3 :
      // Backup".
      if (string.IsNullOrEmpty(Name)) return "Task #" + this._id;
      return this._id + " : " + Name;
    }

    /// <summary>
    /// Classe permetant de lister l'état à la fin de l'execution d'un PrinoraPoolTask
    /// </summary>
    public sealed class ExecutionResult
    {

      readonly PrinoraPoolTask _task;
      Exception _raisedException;
      TimeSpan _duration;

      /// <summary>
      /// Sets every field at once, whereas Execute uses the one-argument constructor and fills
      /// Exception and Duration afterwards.
      /// </summary>
      internal ExecutionResult(PrinoraPoolTask task, Exception raisedException, TimeSpan duration)
      {
        this._task = task;
        this._raisedException =  raisedException;
        this._duration = duration;
      }

      /// <summary>
      /// Leaves Exception null and Duration zero until Execute assigns them through the internal
      /// setters.
      /// </summary>
      internal ExecutionResult(PrinoraPoolTask task) {
        this._task = task;
      }

      public PrinoraPoolTask Task
      {
        get {
          return _task;
        }
      }

      public Exception Exception
      {
        get {
          return _raisedException;
        }
        internal set {
          _raisedException = value;
        }
      }

      public TimeSpan Duration
      {
        get {
          return _duration;
        }
        internal set {
          _duration = value;
        }
      }
    }
  }
}

/*
 * Holds the progress of one job: its status, fractional percentage, label, result, ids and an
 * optional planned time window, plus a finished test and a compact text summary. Instances are
 * shared and changed in place by the registry in VallaraProgressThread.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Valdera.Kernel.Threading {
  using DateTime = System.DateTime;
  [Serializable]
  public class VallaraProgressThreadStatus {

    public VallaraProgressThreadStatus() {
    }

    //
    // Job status
    //

    public enum JobStatusEnum {
      NotStarted,
      InProgress,
      Completed,
      Failed,
      CancelRequested,
      Canceled
    }

    [DefaultValue(JobStatusEnum.NotStarted)]
    private JobStatusEnum _jobstatus = JobStatusEnum.NotStarted;

    /// <summary>
    /// Setting Completed also forces the percentage to full (1), and this overrides any value written
    /// earlier.
    /// </summary>
    public JobStatusEnum JobStatus {
      get { return _jobstatus; }
      set {
        _jobstatus = value;
        if (JobStatus == JobStatusEnum.Completed)
          _percentage = 1;
      }
    }

    //
    // Job result
    //

    private object _jobResult = null;

    public object JobResult {
      get { return _jobResult; }
      set { _jobResult = value; }
    }

    //
    // Job Label
    //

    private string _jobLabel = null;

    public string JobLabel {
      get { return _jobLabel; }
      set { _jobLabel = value; }
    }

    //
    // Job Percentage
    //

    [DefaultValue(0d)]
    private double _percentage = 0;
    public double Percentage {
      get { return _percentage; }
      set { _percentage = value; }
    }

    //
    // Job Thread ID
    //

    private long _threadId = -1;
    [DefaultValue(null)]
    public long ThreadId {
      get { return _threadId; }
      set { _threadId = value; }
    }

    //
    // Job Thread Name
    //

    private string _threadName = null;

    [DefaultValue(null)]
    public string ThreadName {
      get { return _threadName; }
      set { _threadName = value; }
    }

    private long _invokerThreadId = -1;
    [DefaultValue(-1)]
    public long InvokerThreadId { get { return _invokerThreadId; } }
    /// <summary>
    /// Internal, so only code in this assembly, such as StartWorking, sets the invoker; elsewhere
    /// it is read-only.
    /// </summary>
    internal void SetInvokerThreadId(long invokerThreadId) {
      _invokerThreadId = invokerThreadId;
    }

    private bool _isUniqueInSession = true;
    public bool IsUniqueInSession { get { return _isUniqueInSession; } }


    private DateTime? _defaultThreadEnd = null;
    /// <summary>
    /// A non-null end makes every registry lookup recompute Percentage from the time elapsed since
    /// DefaultThreadStart, which StartWorking sets together with it.
    /// </summary>
    public DateTime? DefaultThreadEnd { get { return _defaultThreadEnd; } set { _defaultThreadEnd = value; } }

    private DateTime? _defaultThreadStart = null;
    [DefaultValue(null)]
    public DateTime? DefaultThreadStart { get { return _defaultThreadStart; } set { _defaultThreadStart = value; } }

    internal void SetIsUniqueInSession(bool isUniqueInSession) {
      _isUniqueInSession = isUniqueInSession;
    }

    /// <summary>
    /// CancelRequested does not count as finished; Completed, Failed and Canceled do.
    /// </summary>
    public bool IsFinished {
      get {
        return JobStatus == JobStatusEnum.Completed || JobStatus == JobStatusEnum.Failed || JobStatus == JobStatusEnum.Canceled;
      }
    }

    /// <summary>
    /// Percentage is stored as a fraction and written as a percent with the invariant culture, so
    /// 0.25 becomes 25 with a dot separator on any locale. ThreadName is inserted between quotes as
    /// it is.
    /// </summary>
    public string GetJsonState() {
      return "{"
          + "threadName:\"" + ThreadName + "\","
          + "finsihed:" + (IsFinished ? "true" : "false") + ","
          + "failed:" + (JobStatus == JobStatusEnum.Failed ? "true" : "false") + ","
          + "canceled:" + (JobStatus == JobStatusEnum.Canceled ? "true" : "false") + ","
          + "percentage:" + (Percentage * 100).ToString(CultureInfo.InvariantCulture)
      + "}";
    }

  }
}

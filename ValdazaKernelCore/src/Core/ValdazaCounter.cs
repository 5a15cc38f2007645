using System;
using System.Text;
using System.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.IO;
using Valdera.Kernel.Collections;


namespace Valdaza.Kernel.Core.Core
{
  /// <summary>
  /// Counters for object allocations, global events and page requests.
  /// </summary>
  [Serializable]
  public class ValdazaCounter
  {
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="counters">parent counter</param>
    public ValdazaCounter(ValdazaCounter counters)
    {
      _parentCounter = counters;
    }

    /// <summary>
    /// Set the parent counter
    /// </summary>
    /// <param name="counters">parent counter</param>
    public void setParentCounter(ValdazaCounter counters)
    {
      _parentCounter = counters;
    }

    /// <summary>
    /// Get a string representation of the statistics
    /// </summary>
    /// <param name="builder">string builder representing the state of all counters</param>
    public void CounterReport(StringBuilder builder)
    {
      // allocation
      builder.Append("\n");
      // Each section locks its own table, so another thread cannot add an entry while the report
      // is enumerating it.
      if (_allocObject != null)
      {
        lock (_allocObject.SyncRoot)
        {
          builder.Append("\n");
          builder.Append("Element Allocation:\n");
          builder.Append("-------------------\n");
          builder.Append("\n");
          ObjectCount lc;
          foreach (String key in _allocObject.Keys)
          {
            lc = (ObjectCount)_allocObject[key];
            builder.Append("Element of type " + key + " ( " + lc.Category + " ) : nb alloc : " + lc.ObjectCountAcc + "\n");
          }
          builder.Append("\n");
        }
      }
      // events
      if (_eventCount != null)
      {
        lock (_eventCount.SyncRoot)
        {
          builder.Append("\n");
          builder.Append("Global Event count:\n");
          builder.Append("--------------------\n");
          builder.Append("\n");
          EventCount le;
          foreach (String key in _eventCount.Keys)
          {
            le = (EventCount)_eventCount[key];
            builder.Append("Event " + key + " : " + le.EventCountAcc + " / " + le.EventCountCumul + "\n");
            // Reporting clears the local count of each event after printing it; only the
            // cumulative total survives. Calling this twice shows zeros the second time.
            // Allocation counts are never cleared here.
            le.Raz();
          }
          builder.Append("\n");
        }
      }
    }

    /// <summary>
    /// The entry is keyed by class name only. The category is fixed when the entry is first
    /// created, so a later call with a different category for the same class still updates the
    /// first one. A removal for a class never created starts the entry at -1.
    /// </summary>
    private void _majCount(string category, String key, int val)
    {
      lock (_allocObject.SyncRoot)
      {
        ObjectCount lo = (ObjectCount)_allocObject[key];
        if (lo == null)
        {
          lo = new ObjectCount(category);
          _allocObject[key] = lo;
        }
        lo.MajCount(val);
      }
    }

    /// <summary>
    /// An explicit category always wins. Only a null category is derived from the object's runtime
    /// type, with ValdazaResource checked before ValdazaElement.
    /// </summary>
    private string _fillCategory(string category, object obj)
    {
      if (category == null)
      {
        if (obj is Valdaza.Kernel.Core.Resource.ValdazaResource)
          category = "ValdazaResource";
        else if (obj is Valdaza.Kernel.Core.CoreElements.ValdazaElement)
          category = "ValdazaElement";
        else
          category = "GlobalObject";
      }
      return category;
    }

    /// <summary>
    /// Create structure to count the allocation of the object
    /// The key of allocation is the class of the object
    /// </summary>
    /// <param name="obj">object to create </param>
    public void CreateObject(object obj)
    {
      CreateObject(null, obj);
    }
    /// <summary>
    /// Create structure to count the allocation of the object
    /// The key of allocation is the class of the object
    /// </summary>
    /// <param name="category">category of the object (domain of interest)</param>
    /// <param name="obj">object to create </param>
    public void CreateObject(string category, object obj)
    {
      // create a hashtable to keep count of allocation
      if (_allocObject == null)
      {
        // The table is created lazily on the first allocation, so RemoveObject and the Get*
        // methods depend on at least one prior CreateObject.
        _allocObject = new Valdera.Kernel.Collections.VallaraHashtable(_lock);
      }
      string className;
      lock (_allocObject.SyncRoot)
      {
        // The short type name is the key, without the namespace, so two classes with the same name
        // in different namespaces share one entry.
        className = obj.GetType().Name;
        category = _fillCategory(category, obj);
        _majCount(category, className, 1);
      }
      // do the same for parent
      if (_parentCounter != null)
      {
        // The parent call happens outside this counter's lock, so locks of different counters are
        // never held together. It passes no category, so the parent always derives one from the
        // type, even when one was given here.
        _parentCounter.CreateObject(obj);
      }
    }

    /// <summary>
    /// Decrement allocation count for element
    /// </summary>
    /// <param name="obj">object to remove</param>
    public void RemoveObject(object obj)
    {
      RemoveObject(null, obj);
    }
    /// <summary>
    /// Decrement allocation count for element
    /// </summary>
    /// <param name="category">category of the object (domain of interest)</param>
    /// <param name="obj">object to remove</param>
    public void RemoveObject(string category, object obj)
    {
      // Removal never creates the table, so removing before any creation fails.
      if (_allocObject == null)
        throw new VallaraException("internal error");

      string className;
      lock (_allocObject.SyncRoot)
      {
        className = obj.GetType().Name;
        category = _fillCategory(category, obj);
        _majCount(category, className, - 1);
      }
      // do the same for parent
      if (_parentCounter != null)
      {
        _parentCounter.RemoveObject(obj);
      }
    }

    /// <summary>
    /// Fix the <code>SyncRoot<code> for counter after the deserialization process
    /// </summary>
    public void FixSyncRoot()
    {
      // Each table is repaired only when its SyncRoot came back null, so calling this on a live
      // counter changes nothing.
      if (_eventCount != null && _eventCount.SyncRoot == null)
      {
        _eventCount.FixSyncRoot();
      }
      if (_allocObject != null && _allocObject.SyncRoot == null)
      {
        _allocObject.FixSyncRoot();
      }
    }

    /// <summary>
    /// Gets a copy of the allocation table
    /// </summary>
    /// <returns>copy of the allocation table</returns>
    public Hashtable GetAllocation()
    {
      Hashtable lh;
      // The copy is taken under the lock, so callers can enumerate it while other threads keep
      // counting.
      lock (_allocObject.SyncRoot)
      {
        lh = (Hashtable)_allocObject.Clone();
        return lh;
      }
    }

    /// <summary>
    /// Gets an enumerator on the copy of the local allocation table
    /// </summary>
    /// <returns>enumerator on the copy of the local allocation table</returns>
    public IDictionaryEnumerator GetAllocationEnumerator()
    {
      Hashtable lh;
      IDictionaryEnumerator ld;
      // The enumerator walks the copy, not the live table.
      lock (_allocObject.SyncRoot)
      {
        lh = (Hashtable)_allocObject.Clone();
        ld = lh.GetEnumerator();
        return ld;
      }
    }
    /// <summary>
    /// Gets an enumerator on the copy of the local allocation table values
    /// </summary>
    /// <returns>enumerator on the copy of the local allocation table values</returns>
    public IEnumerator GetAllocationValueEnumerator()
    {
      Hashtable lh;
      IEnumerator ld;
      lock (_allocObject.SyncRoot)
      {
        lh = (Hashtable)_allocObject.Clone();
        ld = lh.Values.GetEnumerator();
        return ld;
      }
    }

    /// <summary>
    /// Notify the given event
    /// </summary>
    /// <param name="eventName">name of the event</param>
    public void DoGlobalEvent(string eventName)
    {
      if (_eventCount == null)
      {
        _eventCount = new Valdera.Kernel.Collections.VallaraHashtable(_lock);
      }
      lock (_eventCount.SyncRoot)
      {
        EventCount lc = (EventCount)_eventCount[eventName];
        if (lc == null)
        {
          lc = new EventCount();
          _eventCount[eventName] = lc;
        }
        lc.Inc();
      }
      // do the same for parent
      if (_parentCounter != null)
      {
        _parentCounter.DoGlobalEvent(eventName);
      }
    }
    /// <summary>
    /// Gets the event number for event named by keyName
    /// </summary>
    /// <param name="keyName">event name</param>
    /// <returns>event number</returns>
    public EventCount GetEventCount(string keyName)
    {
      // With no event seen yet, a shared zero counter is returned. Once the table exists, an
      // unknown name returns null, so callers must handle both.
      if (_eventCount == null)
        return _emptyEventCount;
      lock (_eventCount.SyncRoot)
      {
        return (EventCount)_eventCount[keyName];
      }
    }

    /// <summary>
    /// Event
    /// </summary>
    public static string EVT_LOAD_XML_FILE = "EVT_LOAD_XML_FILE";
    /// <summary>
    /// Event
    /// </summary>
    public static string EVT_LOAD_TEXT_FILE = "EVT_LOAD_TEXT_FILE";
    /// <summary>
    /// Event
    /// </summary>
    public static string EVT_PAGE_GENERATION = "EVT_PAGE_GENERATION";
    /// <summary>
    /// Event
    /// </summary>
    public static string EVT_REQUEST_PROCESSING = "EVT_REQUEST_PROCESSING";
    /// <summary>
    /// Event
    /// </summary>
    public static string EVT_CHECK_DYNIMAGE = "EVT_CHECK_DYNIMAGE";
    /// <summary>
    /// Event
    /// </summary>
    public static string EVT_CREATE_DYNIMAGE = "EVT_CREATE_DYNIMAGE";
    /// <summary>
    /// Event
    /// </summary>
    public static string EVT_DO_COMPILE_ELEMENT_MASTER = "EVT_DO_COMPILE_ELEMENT";
    /// <summary>
    /// Event
    /// </summary>
    public static string EVT_DO_COMPILE_RESOURCE_MASTER = "EVT_DO_COMPILE_RESOURCE";
    /// <summary>
    /// Event
    /// </summary>
    public static string EVT_DO_COMPILE_EXP_CACHE_HIT_MASTER = "EVT_COMPILE_EXP_CACHE_HIT";
    /// <summary>
    /// Event
    /// </summary>
    public static string EVT_DO_COMPILE_EXP_CACHE_MISS_MASTER = "EVT_COMPILE_EXP_CACHE_MISS";
    /// <summary>
    /// Event
    /// </summary>
    public static string EVT_DO_COMPILE_ELEMENT_SITE = "EVT_DO_COMPILE_ELEMENT";
    /// <summary>
    /// Event
    /// </summary>
    public static string EVT_DO_COMPILE_RESOURCE_SITE = "EVT_DO_COMPILE_RESOURCE";
    /// <summary>
    /// Event
    /// </summary>
    public static string EVT_DO_COMPILE_EXP_CACHE_HIT_SITE = "EVT_COMPILE_EXP_CACHE_HIT";
    /// <summary>
    /// Event
    /// </summary>
    public static string EVT_DO_COMPILE_EXP_CACHE_MISS_SITE = "EVT_COMPILE_EXP_CACHE_MISS";

    /// <summary>
    /// Event counter
    /// </summary>
    [Serializable]
    public class EventCount
    {
      /// <summary>
      /// Constructor
      /// </summary>
      public EventCount()
      {
        _eventCount = 0;
        _eventCountCumul = 0;
      }

      /// <summary>
      /// Increment the counter
      /// </summary>
      public void Inc()
      {
        _eventCount++;
        _eventCountCumul++;
      }
      
      /// <summary>
      /// Reset the counter, keep the cumul
      /// </summary>
      public void Raz()
      {
        _eventCount = 0;
      }
      /// <summary>
      /// Gets the local counter number
      /// </summary>
      public int EventCountAcc
      {
        get
        {
          return _eventCount;
        }
      }
      /// <summary>
      /// Gets the total counter number, not affected by Raz
      /// </summary>
      public int EventCountCumul{
        get{
          return _eventCountCumul;
        }
      }

      private int _eventCount;
      private int _eventCountCumul;
    }

    /// <summary>
    /// Allocation category
    /// </summary>
    [Serializable]
    public class ObjectCount
    {
      /// <summary>
      /// Constructor
      /// </summary>
      public ObjectCount(string category)
      {
        _category = category;
      }

      /// <summary>
      /// Increment counter
      /// </summary>
      public void Inc()
      {
        _objectCount++;
      }
      
      /// <summary>
      /// Decrement counter
      /// </summary>
      public void Dec()
      {
        _objectCount--;
      }
      
      /// <summary>
      /// Reset the counter
      /// </summary>
      public void Raz()
      {
        _objectCount = 0;
      }
      /// <summary>
      /// Gets the allocation count
      /// </summary>
      public int ObjectCountAcc
      {
        get
        {
          return _objectCount;
        }
      }

      /// <summary>
      /// Add or remove in the counter
      /// </summary>
      /// <param name="val">value to add (can be negative)</param>
      public void MajCount(int val)
      {
        _objectCount += val;
      }

      /// <summary>
      /// Gets the category of objects in this structure
      /// </summary>
      public string Category
      {
        get { 
          return _category;
        }
      }

      private int _objectCount;
      private string _category;
    }

    /// <summary>
    /// Gets requests count
    /// </summary>
    public long NumberOfRequest
    {
      get
      {
        lock (_lock)
        {
          return _requestCount;
        }
      }
    }

    /// <summary>
    /// Gets average request duration
    /// </summary>
    public int AverageRequestDuration
    {
      get
      {
        lock (_lock)
        {
          if (_requestCount == 0)
            return 0;
          // Integer division of the total duration by the request count. For example, 1000 over 3
          // requests gives 333.
          return (int)(_requestDuration / _requestCount);
        }
      }
    }

    /// <summary>
    /// Gets the average request duration since last 10 requests
    /// </summary>
    public int AverageLast10RequestDuration
    {
      get
      {
        lock (_lock)
        {
          // The window holds only the requests since the last multiple of 10. After 13 requests it
          // averages requests 11 to 13 over 3. At exactly 10, 20 and so on it returns 0, because
          // the window is about to restart.
          if ((_requestCount % 10) == 0)
            return 0;
          return (int)(_requestDuration10 / (_requestCount % 10));
        }
      }
    }

    /// <summary>
    /// Gets the average request duration since last 100 requests
    /// </summary>
    public int AverageLast100RequestDuration
    {
      get
      {
        lock (_lock)
        {
          // Same rule with a window of 100. After 250 requests the value is the sum of requests
          // 201 to 250 divided by 50.
          if ((_requestCount % 100) == 0)
            return 0;
          return (int)(_requestDuration100 / (_requestCount % 100));
        }
      }
    }

    /// <summary>
    /// Add a page request in counter
    /// </summary>
    /// <param name="duration">time to compile request</param>
    public void AddPageRequest(long duration)
    {
      lock (_lock)
      {
        // The window is reset before the new duration is added, so request 11 starts a fresh sum
        // of 10. The check uses the count from before the increment.
        if ((_requestCount % 10) == 0)
          _requestDuration10 = 0;
        if ((_requestCount % 100) == 0)
          _requestDuration100 = 0;

        _requestDuration += duration;
        _requestDuration10 += duration;
        _requestDuration100 += duration;
        _requestCount++;
      }
      // push data to parent counter
      if (_parentCounter != null)
      {
        // The parent is called after this lock is released, so each counter up the chain adds the
        // same duration once.
        _parentCounter.AddPageRequest(duration);
      }
    }

    /// <summary>
    /// Clone the object
    /// </summary>
    /// <returns>Cloned object</returns>
    public virtual object Clone()
    {
      // The clone shares the same parent, so page requests added to the clone still go to the
      // parent.
      ValdazaCounter lcounter = new ValdazaCounter(_parentCounter);
      //
      if (_eventCount != null)
        lcounter._eventCount = (VallaraHashtable)_eventCount.Clone();
      //
      if (_allocObject != null)
        lcounter._allocObject = (VallaraHashtable)_allocObject.Clone();
      //
      lcounter._requestCount = _requestCount;
      // The window sums are copied with the count, so the averages of the clone match this counter
      // at the time of copying.
      lcounter._requestDuration = _requestDuration;
      lcounter._requestDuration10 = _requestDuration10;
      lcounter._requestDuration100 = _requestDuration100;
      //
      return lcounter;
    }

    /// <summary>
    /// Reset all the event counters
    /// </summary>
    public void Raz()
    {
      if (_eventCount == null)
        return;
      lock (_eventCount.SyncRoot)
      {
        // Only local event counts are cleared. Cumulative totals, allocation counts and request
        // timings are left as they are.
        foreach (EventCount ec in _eventCount.Values)
        {
          ec.Raz();
        }
      }
    }

    private VallaraHashtable _allocObject;
    private VallaraHashtable _eventCount;
    private VallaraLock _lock = new VallaraLock();
    private long _requestDuration = 0;
    private long _requestDuration10 = 0;
    private long _requestDuration100 = 0;
    private long _requestCount = 0;
    private ValdazaCounter _parentCounter;
    private ValdazaCounter.EventCount _emptyEventCount = new ValdazaCounter.EventCount();
  }
}

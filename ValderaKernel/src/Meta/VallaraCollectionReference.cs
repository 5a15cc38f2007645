/*
 * Keeps a read-only collection alive and decides when to drop it. A collection can be cached for a
 * business object, for a query key, or for an index range. Every live reference sits in one
 * static, circular, doubly linked list headed by the sentinel _syncRoot. The list runs from least
 * to most recently added or touched, and the list and its running cost total change only under a
 * shared static lock. Adding a reference can trigger a memory check that evicts the oldest
 * entries. Patch compares recorded transaction ticks and history versions with current ones and
 * drops the collection when they differ. Dropping a reference unlinks it and may unregister it
 * from the element cache.
 */
using System;
using System.Collections.Generic;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Diagnostics;

namespace Valdera.Kernel.Meta
{
  public sealed class VallaraCollectionReference
  {
    private VallaraCollection _strongRef;
    private VallaraCollectionReference _prev;
    private VallaraCollectionReference _next;
    /// <summary>
    /// Sentinel head of the list: its _next is the oldest entry and its _prev the newest, and an
    /// empty list points back to itself. Building it runs the private constructor, which also
    /// creates _syncLock. _syncLock has no initializer of its own, so that value is kept.
    /// </summary>
    private static VallaraCollectionReference _syncRoot = new VallaraCollectionReference(); 
    private static VallaraLock _syncLock;
    private readonly int _cost;
    private static readonly long _targetSize = PrinoraCacheConfigContainer.TargetMemorySize.ByteSize;
    /// <summary>
    /// Sum of _cost over the linked entries: _add raises it and _remove lowers it once per unlink.
    /// </summary>
    private static long _totalCost;
    private VallaraBaseObject _fromBizlogObject;
    private readonly VallaraClassMap _eltClassMap;
    private long _eltTransactionTick;
    private readonly long _fromTransactionTick;
    private readonly string _queryKey;
    private readonly VallaraIndex _index;
    private object[] _lowBound;
    private object[] _highBound;
    private VallaraTimestamp _historyVersion;

    /// <summary>
    /// Time of the last memory check, in DateTime ticks, used to space out the checks done in _add.
    /// </summary>
    private static long _logTicks = System.DateTime.Now.Ticks;

    public object[] LowBound
    {
      get { return _lowBound; }
      internal set { _lowBound = value; }
    }
    public object[] HighBound
    {
      get { return _highBound; }
      internal set { _highBound = value; }
    }
    public VallaraTimestamp HistoryVersion
    {
      get { return _historyVersion; }
    }

    private VallaraCollectionReference()
    {
      _syncLock = new VallaraLock(this);
      // Create linked list with _syncRoot as component
      _prev = this;
      _next = this;

      _initHistorization();
    }

    /// <summary>
    /// Each reference is unlinked and unregistered from its cache, except those whose element class
    /// map is the given sequences map. The count and elapsed milliseconds are then logged.
    /// </summary>
    internal static void InvalidateCollectionReferences(IEnumerable<VallaraCollectionReference> collectionReferences, VallaraClassMap sequencesClassMap)
    {
      using (PrinoraLocker locker = new PrinoraLocker(_syncLock))
      {
        int count = 0;
        System.DateTime start = System.DateTime.Now;

        foreach (VallaraCollectionReference collRef in collectionReferences)
        {
          if (collRef.EltClassMap == sequencesClassMap)
            continue;
          collRef._remove(true);
          count += 1;
        }

        VallaraLog.Info("COLLECTION_REFERENCE", "Released " + count + " collectionReference in " + (System.DateTime.Now - start).TotalMilliseconds + " ms");
      }
    }

    private void _add(VallaraCollection coln)
    {
      // The cost is counted before the purge below, but this entry is not yet linked, so the purge
      // cannot evict it.
      _totalCost += _cost;

      // One DateTime tick is 100 ns, so minutes * 60 * 1000 * 10000 converts the delay to ticks; 5
      // minutes gives 3,000,000,000 ticks.
      if (System.DateTime.Now.Ticks - _logTicks >= PrinoraCacheConfigContainer.MemoryCheckSizeDelayInMinutes * 60 * 1000 * 10000L)
      {
        _logTicks = System.DateTime.Now.Ticks;
        long memoryUsedBytes = VallaraMemory.UsedMemory;
        if (!VallaraCache.IsPurging && memoryUsedBytes > _targetSize)
        {
          VallaraCore.Assert(PrinoraCacheConfigContainer.TargetReducedPercent <= 100);

          VallaraLog.Info("Mem", "COLLECTION_PURGE", "cost=" + _totalCost + ", memory=" + memoryUsedBytes / 1024 + " KB");
          // Example: total 10,000 and TargetReducedPercent 80 give a target of 8,000. Entries are
          // then evicted from the oldest end until the total is at most 8,000 or the list is
          // empty.
          long targetCost = (_totalCost * PrinoraCacheConfigContainer.TargetReducedPercent) / 100;
          while (_totalCost > targetCost && _syncRoot._next != _syncRoot)
          {
            VallaraCollectionReference collRef = _syncRoot._next;
            collRef._remove(true);
          }
          VallaraCache.WakeupPurge(true);
        }
      }

      _strongRef = coln;

      // Insert just before the sentinel, making this the newest entry.
      _next = _syncRoot;
      _prev = _syncRoot._prev;
      _prev._next = this;
      _next._prev = this;
    }

    private void _remove()
    {
      _remove(true);
    }

    private void _remove(bool unregisterInCache)
    {
      // A null _next means the entry is already unlinked, so a repeat call changes nothing and its
      // cost is not subtracted twice.
      if (_next != null)
      {
        _fromBizlogObject = null;
        _strongRef = null;
        _totalCost -= _cost;

        _next._prev = _prev;
        _prev._next = _next;
        _next = null;
        _prev = null;

        // GetCollection passes false here because it relinks the same entry at once and keeps it
        // registered with the cache.
        if (unregisterInCache)
          EltClassMap.Cache.UnregisterCollectionReference(this);
      }
    }

    internal VallaraCollectionReference(VallaraBaseObject fromBizlogObject, VallaraCollection collection, long fromTick)
    {
      fromBizlogObject.AssertBizlogLayer();
      VallaraCore.Assert(collection.IsReadOnly);

      // One is added so that an empty collection still costs 1; a 4-element collection costs 5.
      _cost = collection.Count + 1;

      _fromBizlogObject = fromBizlogObject;
      _eltClassMap = fromBizlogObject.BizlogContext.Cache.GetClassMap((VallaraBaseObject.Factory)collection.ElementDomain);
      _eltTransactionTick = _eltClassMap.TransactionTick;
      // Patch compares this tick with the source object's context tick to detect a change.
      _fromTransactionTick = fromTick;

      _initHistorization();

      using (new PrinoraLocker(_syncLock))
      {
        _add(collection);
      }

      _eltClassMap.Cache.RegisterCollectionReference(this);
    }

    private void _initHistorization()
    {
      // Only historized factories record the cache's validity time; others, and the sentinel whose
      // class map is null, get MinValue.
      if (_eltClassMap != null && _eltClassMap.Cache != null && _eltClassMap.Factory.BizlogSupportsHistorization)
        _historyVersion = _eltClassMap.Cache.HistoryValidityTime;
      else
        _historyVersion = VallaraTimestamp.MinValue;
    }

    internal VallaraCollectionReference(VallaraCache cache, VallaraCollection coln, string queryKey)
    {
      VallaraCore.Assert(coln.IsReadOnly);
      _cost = coln.Count + 1;

      _eltClassMap = cache.GetClassMap((VallaraBaseObject.Factory)coln.ElementDomain);
      _eltTransactionTick = _eltClassMap.TransactionTick;
      _fromTransactionTick = _eltTransactionTick;
      _queryKey = queryKey;
      _initHistorization();

      using (new PrinoraLocker(_syncLock))
      {
        _add(coln);
      }
      cache.RegisterCollectionReference(this);
    }

    internal VallaraCollectionReference(VallaraCache cache, VallaraCollection coln, VallaraIndex index, object[] lowBound, object[] highBound)
    {
      _cost = coln.Count + 1;
      _eltClassMap = cache.GetClassMap((VallaraBaseObject.Factory)coln.ElementDomain);
      _eltTransactionTick = _eltClassMap.TransactionTick;
      _fromTransactionTick = _eltTransactionTick;
      _index = index;
      _lowBound = lowBound;
      _highBound = highBound;
      _initHistorization();

      using (new PrinoraLocker(_syncLock))
      {
        _add(coln);
      }
      cache.RegisterCollectionReference(this);
    }

    /// <summary>
    /// Patch runs first, so a stale collection yields null. When touch is true, the entry is moved
    /// to the newest end so that purging reaches it last.
    /// </summary>
    public VallaraCollection GetCollection(bool touch)
    {
      Patch();
      if (_strongRef == null)
        return null;

      VallaraCollection coln = _strongRef;
      // Entries already at the newest end are not relinked.
      if (touch && _next != _syncRoot)
      {
        using (new PrinoraLocker(_syncLock))
        {
          // _remove clears _strongRef, which is why the collection is held in a local and handed
          // back to _add.
          _remove(false);
          _add(coln);
        }
      }
      return coln;
    }

    internal void Patch()
    {
      if (_strongRef == null)
        return;

      // Checks run in order. An abstract element factory is dropped on any class-map tick change.
      // A historized one is dropped when the validity time moved. Other index-range references are
      // kept, and the rest compare either the class-map tick or the source object's context tick.
      if (_eltClassMap.Factory.IsAbstract &&
        _eltClassMap.TransactionTick != _eltTransactionTick)
      {
        _strongRef = null;
      }
      else if (_eltClassMap.Factory.BizlogSupportsHistorization && _eltClassMap.Cache.HistoryValidityTime != _historyVersion)
      {
        _strongRef = null;
      }
      else if (_index == null)
      {
        if (_fromBizlogObject == null)
        {
          if (_eltClassMap.TransactionTick != _eltTransactionTick)
          {
            _strongRef = null;
          }
        }
        else
        {
          if (_fromBizlogObject.BizlogContext.TransactionTick != _fromTransactionTick)
          {
            _strongRef = null;
          }
        }
      }

      // A collection dropped by the checks above is also unlinked and unregistered; one already
      // null returns early.
      if (_strongRef == null)
      {
        using (new PrinoraLocker(_syncLock))
        {
          _remove(true);
        }
      }
    }

    internal long EltTransactionTick
    {
      get { return _eltTransactionTick; }
      set { _eltTransactionTick = value; }
    }

    internal VallaraCollection InnerCollection
    {
      get { return _strongRef; }
      // A non-null value replaces the collection without moving the entry or changing its cost;
      // null drops and unregisters it.
      set
      {
        VallaraCollection coln = value;
        if (coln != null)
        {
          _strongRef = coln;
        }
        else
        {
          _strongRef = null;
          using (new PrinoraLocker(_syncLock))
          {
            _remove(true);
          }
        }
      }
    }

    public VallaraClassMap EltClassMap
    {
      get { return _eltClassMap; }
    }

    public string QueryKey
    {
      get { return _queryKey; }
    }

    public bool IsDead
    {
      get { return _strongRef == null; }
    }

    internal void Release()
    {
      using (new PrinoraLocker(_syncLock))
      {
        _remove(true);
        // Needed when the entry was already unlinked, because _remove then does nothing.
        _strongRef = null;
      }
    }

  }
}

using System;
using System.Diagnostics;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Remoting;

namespace Valdera.Kernel.Meta {

  /// <summary>
  /// Contains a bounded selection of somce instances of a given class
  /// that have recently been changed (changed = attributes changed,
  /// deletion or creation). Those instances can further be identified
  /// in case they have been deleted without references.
  /// </summary>
  [DebuggerDisplay ("{_labelForDebug}")]
  public sealed class VallaraClassChangeTracker: VallaraDoubleLink {

    private readonly VallaraClassMap _classMap;
    private readonly Entry[] _entries;
    private readonly Entry _head;
    private long _tick = 0;
    internal VallaraClassChangeTracker (VallaraClassMap cmap, int size) {
      _classMap = cmap;
      _entries = new Entry[size];
      _head = new Entry (-1, 0);
    }
    /// <summary>
    /// Used for the ring head, which has no class map and no entries.
    /// </summary>
    internal VallaraClassChangeTracker() {
    }

    /// <summary>Tick at which the last change within that
    /// class was history recorded</summary>
    public long Tick {
      get {return _tick;}
    }

    public new VallaraClassChangeTracker Previous {
      get {return (VallaraClassChangeTracker) PreviousLink;}
    }
    public new VallaraClassChangeTracker Next {
      get {return (VallaraClassChangeTracker) NextLink;}
    }

    /// <summary>
    /// Marks every slot as changed at the given tick, creating the entries that do not exist yet.
    /// </summary>
    internal void TrackAllInstances (long tick) {
      for (int i = 0; i < _entries.Length; i++) {
        Entry entry = _entries [i];
        if (entry == null) {
          entry = new Entry (i, tick);
          _entries [i] = entry;
          entry.LinkAfter (_head);
        }
        entry.Tick = tick;
      }
      _tick = tick;

      // link me after the first change tracker, unless I'm already there
      _tick = tick;
      // Keeping the tracker that changed last right after the head orders the trackers by their
      // latest change.
      VallaraClassChangeTracker head = _classMap.Cache.ChangeTrackerHead;
      if ((object) head.NextLink != (object) this) {
        Unlink();
        LinkAfter (head);
      }
    }

    internal void Track (int hashCode, long tick) {
      // Several instances can share a slot, e.g. with 64 slots hash 130 and hash 2 both map to
      // slot 2, so a slot only says that some instance in it changed.
      int index = (int) (Math.Abs ((long) hashCode) % _entries.Length);
      Entry entry = _entries [index];
      if (entry != null) {
        // Moving the entry to the front keeps the ring newest first, provided ticks never decrease
        // between calls.
        entry.Unlink();
      } else {
        entry = new Entry (index, tick);
        _entries [index] = entry;
      }
      entry.LinkAfter (_head);
      entry.Tick = tick;

      _tick = tick;
      // link me after the first change tracker, unless I'm already there
      VallaraClassChangeTracker head = _classMap.Cache.ChangeTrackerHead;
      if ((object) head.NextLink != (object) this) {
        Unlink();
        LinkAfter (head);
      }
    }

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    private string _labelForDebug {
      get {
        if (_classMap == null) return "ClassChangeTracker [ROOT]";
        else return "ClassChangeTracker " +
            _classMap.Factory.Name + "(tick = " + _tick + ")";
      }
    }
    //
    /// <summary>
    /// Collect a history of object tracking for this instance.
    /// </summary>
    /// <param name="startTick">start discovering objects that are
    /// after that tick.</param>
    /// <returns>Tracking history</returns>
    public VallaraRemotingChangeInfo.ClassInfo GetChangeInfo (long startTick) {
      int count = 0;
      for (Entry entry = _head.Next; (object) entry != (object) _head; entry = entry.Next) {
        // The ring is ordered by tick, newest first, so the walk can stop at the first entry not
        // newer than startTick.
        if (entry.Tick <= startTick) break;
        count ++;
      }
      // Null means nothing in this class changed after startTick.
      if (count == 0) return null;
      string className = _classMap.Factory.Name;
      // With 200 slots and a cutoff factor of 10, more than 20 changed slots yield a result
      // without a slot list; Math.Max keeps the limit at least 1 for small tables.
      if (count > Math.Max (
            1, _entries.Length * PrinoraCacheConfigContainer.ChangeTrackerCutoffFactor / 100)) {
        return new VallaraRemotingChangeInfo.ClassInfo (className, _entries.Length, null);
      }
      // Slot indices are listed from the newest change to the oldest.
      int[] changes = new int [count];
      Entry entry1 = _head.Next;
      for (int i = 0; i < count; i ++) {
        changes [i] = entry1.Index;
        entry1 = entry1.Next;
      }
      return new VallaraRemotingChangeInfo.ClassInfo (
        className, _entries.Length, changes);
    }

    /// <summary>
    /// A tracked slot of the class, kept in a ring ordered by the tick
    /// of its latest change, most recent first.
    /// </summary>
    private sealed class Entry: VallaraDoubleLink {
      private readonly int _index;
      private long _tick;
      internal Entry (int index, long tick) {
        _index = index;
        _tick = tick;
      }
      internal long Tick {
        get {return _tick;}
        set {_tick = value;}
      }
      internal int Index {get {return _index;}}
      public new Entry Previous {
        get {return (Entry) PreviousLink;}
      }
      public new Entry Next {
        get {return (Entry) NextLink;}
      }
    }//END: Entry

  }//endof class VallaraClassChangeTracker

}//endof  namespace

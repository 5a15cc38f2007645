using System;
using System.Collections;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Collections
{
    /// <summary>
    /// An ArrayList that checks its owner thread (like VallaraHashtable), may be made read-only
    /// (every change then throws a VallaraException), and keeps elements in order when filled through AddSorted: Compare (overridable, default
    /// IComparable order) decides the place, LookupSorted finds an element by binary search.
    /// </summary>
    [Serializable]
    public class VallaraArrayList : ArrayList, IPrinoraCollectionThreadSafe
    {
        /// <summary>A shared empty, read-only list.</summary>
        public static readonly VallaraArrayList EmptyArray = _makeEmpty();

        /// <summary>An enumerator over nothing.</summary>
        public static IEnumerator EmptyEnumerator
        {
            get { return EmptyArray.GetEnumerator(); }
        }

        private static VallaraArrayList _makeEmpty()
        {
            VallaraArrayList l = new VallaraArrayList();
            l.SetReadOnly();
            l.MultiThreadAccessChecking = false;
            return l;
        }

        [NonSerialized]
        private long _threadId;
        private bool _isReadOnly;
        private object _syncRoot;
        private bool? _multiThreadAccessChecking;

        public VallaraArrayList()
        {
            _syncRoot = this;
            _threadId = VallaraCurrentThread.ThreadId;
        }

        /// <summary>A list locked through syncRoot instead of itself.</summary>
        public VallaraArrayList(object syncRoot)
            : this()
        {
            _syncRoot = syncRoot;
        }

        /// <summary>A copy of the elements of c.</summary>
        public VallaraArrayList(ICollection c)
            : base(c)
        {
            _syncRoot = this;
            _threadId = VallaraCurrentThread.ThreadId;
        }

        /// <summary>A list of the first count elements of contents.</summary>
        public VallaraArrayList(object[] contents, int count)
            : base(count)
        {
            _syncRoot = this;
            _threadId = VallaraCurrentThread.ThreadId;
            for (int i = 0; i < count; i++)
                base.Add(contents[i]);
        }

        #region Thread checking, read-only

        public long OwnerThreadId
        {
            get { return _threadId; }
        }

        public bool? MultiThreadAccessChecking
        {
            get { return _multiThreadAccessChecking; }
            set { _multiThreadAccessChecking = value; }
        }

        public override object SyncRoot
        {
            get { return _syncRoot; }
        }

        public override bool IsReadOnly
        {
            get { return _isReadOnly; }
        }

        public override bool IsFixedSize
        {
            get { return _isReadOnly; }
        }

        /// <summary>From now on every change throws.</summary>
        public void SetReadOnly()
        {
            _isReadOnly = true;
        }

        private void _checkRead()
        {
            PrinoraCollectionHelper.CheckThreading(this, _isReadOnly, false);
        }

        /// <summary>A read-only list refuses every change, whether thread checking is on or not.</summary>
        private void _checkWrite()
        {
            if (_isReadOnly)
                throw new VallaraException("attempt to modify read-only " + GetType().Name);
            PrinoraCollectionHelper.CheckThreading(this, _isReadOnly, true);
        }

        #endregion

        #region Access and modifiers

        public override object this[int index]
        {
            get
            {
                _checkRead();
                return base[index];
            }
            set
            {
                _checkWrite();
                base[index] = value;
            }
        }

        public override int Add(object value)
        {
            _checkWrite();
            return base.Add(value);
        }

        public override void AddRange(ICollection c)
        {
            _checkWrite();
            base.AddRange(c);
        }

        public override void Insert(int index, object value)
        {
            _checkWrite();
            base.Insert(index, value);
        }

        public override void InsertRange(int index, ICollection c)
        {
            _checkWrite();
            base.InsertRange(index, c);
        }

        public override void Remove(object obj)
        {
            _checkWrite();
            base.Remove(obj);
        }

        public override void RemoveAt(int index)
        {
            _checkWrite();
            base.RemoveAt(index);
        }

        public override void RemoveRange(int index, int count)
        {
            _checkWrite();
            base.RemoveRange(index, count);
        }

        public override void Clear()
        {
            _checkWrite();
            base.Clear();
        }

        public override void Sort(int index, int count, IComparer comparer)
        {
            _checkWrite();
            base.Sort(index, count, comparer);
        }

        public override bool Contains(object item)
        {
            _checkRead();
            return base.Contains(item);
        }

        public override int IndexOf(object value)
        {
            _checkRead();
            return base.IndexOf(value);
        }

        public override IEnumerator GetEnumerator()
        {
            _checkRead();
            return base.GetEnumerator();
        }

        /// <summary>Replaces the contents by the elements of c.</summary>
        public void FillFrom(ICollection c)
        {
            _checkWrite();
            base.Clear();
            if (c != null)
                base.AddRange(c);
        }

        /// <summary>Adds value unless an equal element is there already; tells whether it was added.</summary>
        public bool AddIfNew(object value)
        {
            if (Contains(value))
                return false;
            Add(value);
            return true;
        }

        /// <summary>Grows the list with nulls up to count elements.</summary>
        public void Expand(int count)
        {
            _checkWrite();
            while (base.Count < count)
                base.Add(null);
        }

        /// <summary>Drops the elements from index count on.</summary>
        public void Truncate(int count)
        {
            _checkWrite();
            if (count < base.Count)
                base.RemoveRange(count, base.Count - count);
        }

        /// <summary>The elements as an array.</summary>
        public object[] Array
        {
            get
            {
                _checkRead();
                return base.ToArray();
            }
        }

        /// <summary>The clone belongs to the calling thread, locks itself and is writable.</summary>
        public override object Clone()
        {
            _checkRead();
            return new VallaraArrayList(this);
        }

        #endregion

        #region Sorted lists

        /// <summary>
        /// The order of a sorted list: o1 is the probe (the value looked up or added) and o2 an
        /// element of the list. Defaults to the IComparable order of o1, null first.
        /// </summary>
        public virtual int Compare(object o1, object o2)
        {
            if (o1 == o2)
                return 0;
            if (o1 == null)
                return -1;
            if (o2 == null)
                return 1;
            return ((IComparable)o1).CompareTo(o2);
        }

        /// <summary>
        /// Binary search by Compare in a list kept sorted: the index of an equal element, or
        /// -(insertion point + 1) when there is none.
        /// </summary>
        public int LookupSorted(object value)
        {
            return LookupSorted(value, null);
        }

        /// <summary>The same binary search, in a list kept sorted by comparer (Compare when null).</summary>
        public int LookupSorted(object value, IComparer comparer)
        {
            _checkRead();
            int lo = 0, hi = base.Count - 1;
            while (lo <= hi)
            {
                int mid = (lo + hi) >> 1;
                int cmp = comparer == null ? Compare(value, base[mid]) : comparer.Compare(value, base[mid]);
                if (cmp == 0)
                    return mid;
                if (cmp < 0)
                    hi = mid - 1;
                else
                    lo = mid + 1;
            }
            return -(lo + 1);
        }

        /// <summary>Inserts value at its place by Compare, after equal elements; returns its index.</summary>
        public int AddSorted(object value)
        {
            _checkWrite();
            int i = LookupSorted(value);
            if (i < 0)
                i = -(i + 1);
            else
            {
                while (i < base.Count && Compare(value, base[i]) == 0)
                    i++;
            }
            base.Insert(i, value);
            return i;
        }

        /// <summary>Inserts value at its place by Compare unless an equal element is there; tells whether it was added.</summary>
        public bool AddSortedIfNew(object value)
        {
            int i = LookupSorted(value);
            if (i >= 0)
                return false;
            Insert(-(i + 1), value);
            return true;
        }

        #endregion
    }
}

using System;
using System.Collections;
using System.Text;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Helpers over object arrays: formatting, element-wise equality, hashing and ordering,
    /// binary lookup and an in-place sort that reports each swap.
    /// </summary>
    public static class VallaraArray
    {
        public static readonly object[] Empty = new object[0];

        /// <summary>Called for each swap of elements p and q the sort makes in array.</summary>
        public delegate void SwapDelegate(object[] array, int p, int q);

        // ----------------------------
        // Formatting
        // ----------------------------

        /// <summary>"[a,b,c]"; null gives "null".</summary>
        public static string Format(Array array)
        {
            return Format(array, "[", ",", "]");
        }

        public static string Format(Array array, string beg, string sep, string end)
        {
            if (array == null)
                return "null";
            return Format(array, beg, sep, end, 0, array.Length);
        }

        /// <summary>Elements start to start + count - 1 between beg and end, sep between them; nested arrays are formatted alike.</summary>
        public static string Format(Array array, string beg, string sep, string end, int start, int count)
        {
            if (array == null)
                return "null";
            StringBuilder sb = new StringBuilder(beg);
            for (int i = start; i < start + count; i++)
            {
                if (i > start)
                    sb.Append(sep);
                object o = array.GetValue(i);
                if (o == null)
                    sb.Append("null");
                else if (o is Array)
                    sb.Append(Format((Array)o));
                else
                    sb.Append(o);
            }
            return sb.Append(end).ToString();
        }

        // ----------------------------
        // Copies, equality, hashing, order
        // ----------------------------

        public static object[] Clone(object[] array)
        {
            return array == null ? null : (object[])array.Clone();
        }

        /// <summary>A new array of the count elements from start.</summary>
        public static object[] Clone(object[] array, int start, int count)
        {
            object[] res = new object[count];
            System.Array.Copy(array, start, res, 0, count);
            return res;
        }

        private static bool _valuesEqual(object o1, object o2)
        {
            if (o1 == o2)
                return true;
            if (o1 == null || o2 == null)
                return false;
            if (o1 is object[] && o2 is object[])
                return AreValuesEqual((object[])o1, (object[])o2);
            return o1.Equals(o2);
        }

        /// <summary>Same length and equal elements (Equals; nested arrays element-wise); two nulls are equal.</summary>
        public static bool AreValuesEqual(object[] a1, object[] a2)
        {
            if (a1 == a2)
                return true;
            if (a1 == null || a2 == null || a1.Length != a2.Length)
                return false;
            return AreValuesEqual(a1, a2, 0, a1.Length);
        }

        /// <summary>Equal elements in start to start + count - 1 of both arrays.</summary>
        public static bool AreValuesEqual(object[] a1, object[] a2, int start, int count)
        {
            if (a1 == a2)
                return true;
            if (a1 == null || a2 == null)
                return false;
            for (int i = start; i < start + count; i++)
                if (!_valuesEqual(a1[i], a2[i]))
                    return false;
            return true;
        }

        /// <summary>A hash of the elements, matching AreValuesEqual.</summary>
        public static int ValuesHashCode(object[] array)
        {
            return array == null ? 0 : ValuesHashCode(array, 0, array.Length);
        }

        public static int ValuesHashCode(object[] array, int start, int count)
        {
            if (array == null)
                return 0;
            int h = 17;
            for (int i = start; i < start + count; i++)
            {
                object o = array[i];
                int eh = o == null ? 0 : o is object[] ? ValuesHashCode((object[])o) : o.GetHashCode();
                h = h * 31 + eh;
            }
            return h;
        }

        /// <summary>
        /// Compares the first count1 and count2 elements in turn (null first, then IComparable
        /// order); a shorter array sorts first when it is a prefix of the other.
        /// </summary>
        public static int CompareValues(object[] a1, int count1, object[] a2, int count2)
        {
            for (int i = 0; i < count1 && i < count2; i++)
            {
                object o1 = a1[i], o2 = a2[i];
                if (o1 == o2)
                    continue;
                if (o1 == null)
                    return -1;
                if (o2 == null)
                    return 1;
                int cmp = ((IComparable)o1).CompareTo(o2);
                if (cmp != 0)
                    return cmp;
            }
            return count1.CompareTo(count2);
        }

        // ----------------------------
        // Lookup
        // ----------------------------

        /// <summary>Index of the first element of the count first equal to value (AreValuesEqual rules), or -1.</summary>
        public static int Lookup(object[] array, int count, object value)
        {
            for (int i = 0; i < count; i++)
                if (_valuesEqual(array[i], value))
                    return i;
            return -1;
        }

        /// <summary>
        /// Binary search among the count first elements, sorted for comparer, which is called as
        /// Compare(value, element). Returns the index of an equal element, or
        /// -(insertion point + 1).
        /// </summary>
        public static int Lookup(object[] array, int count, object value, IComparer comparer)
        {
            int lo = 0, hi = count - 1;
            while (lo <= hi)
            {
                int mid = (lo + hi) >> 1;
                int cmp = comparer.Compare(value, array[mid]);
                if (cmp == 0)
                    return mid;
                if (cmp < 0)
                    hi = mid - 1;
                else
                    lo = mid + 1;
            }
            return -(lo + 1);
        }

        // ----------------------------
        // Sorting
        // ----------------------------

        public static void Sort(object[] array, IComparer comparer)
        {
            Sort(array, comparer, null);
        }

        /// <summary>
        /// Sorts array in place (heap sort, not stable) and calls swap after each exchange of two
        /// elements, so a parallel array can follow the same moves.
        /// </summary>
        public static void Sort(object[] array, IComparer comparer, SwapDelegate swap)
        {
            int n = array.Length;
            for (int i = n / 2 - 1; i >= 0; i--)
                _siftDown(array, i, n, comparer, swap);
            for (int end = n - 1; end > 0; end--)
            {
                _swap(array, 0, end, swap);
                _siftDown(array, 0, end, comparer, swap);
            }
        }

        private static void _siftDown(object[] array, int root, int n, IComparer comparer, SwapDelegate swap)
        {
            for (; ; )
            {
                int child = 2 * root + 1;
                if (child >= n)
                    return;
                if (child + 1 < n && comparer.Compare(array[child], array[child + 1]) < 0)
                    child++;
                if (comparer.Compare(array[root], array[child]) >= 0)
                    return;
                _swap(array, root, child, swap);
                root = child;
            }
        }

        private static void _swap(object[] array, int p, int q, SwapDelegate swap)
        {
            object t = array[p];
            array[p] = array[q];
            array[q] = t;
            if (swap != null)
                swap(array, p, q);
        }
    }
}

/*
 * Exposes a VallaraCollection as a generic IList<T>: each typed member forwards to the base member
 * it hides, boxing arguments on the way in and casting results back to T or VallaraList<T> on the
 * way out. The NewCollection overrides make the base build derived collections as VallaraList<T>
 * with this list's ElementDomain, which lets the VallaraList<T> casts succeed. Convert and
 * MakeReadOnly instead rewrap any VallaraCollection with the domain of T. Enumeration goes through
 * a private wrapper that casts each base element to T.
 */
namespace Valdera.Kernel.Collections
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using Valdera.Kernel.Expressions;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Util;
    using Valdera.Kernel.DateTime;

    /// <summary>
    /// Typed view over VallaraCollection. Its members hide the untyped base members and cast results to
    /// T or VallaraList&lt;T&gt;, while storage, sorting and filtering stay in the base.
    /// </summary>
    [Serializable]
    public class VallaraList<T> : VallaraCollection, IList<T>
    {
        /// <summary>
        /// Forwards to the base constructor that has no readOnly argument, so the base decides that
        /// setting.
        /// </summary>
        [Obsolete("use alternate constructor with boolean readOnly parameter at the end")]
        public VallaraList(VallaraDomain eltDomain, object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues)
            : base(eltDomain, contents, sortExpressions, sortBits, restrictingValues)
        {
        }

        /// <summary>
        /// Passes every argument unchanged to the base constructor; the shorter public constructors
        /// reach this same base overload with defaults filled in.
        /// </summary>
        public VallaraList(VallaraDomain eltDomain, object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
            : base(eltDomain, contents, sortExpressions, sortBits, restrictingValues, readOnly)
        {
        }

        /// <summary>
        /// Builds an unsorted, unrestricted list: an empty sort-expression array, zero sort bits
        /// and no restricting values, with the caller's domain and read-only flag.
        /// </summary>
        public VallaraList(VallaraDomain eltDomain, object[] contents, bool readOnly)
            : base(eltDomain, contents, VallaraExpression.EmptyArray, 0, null, readOnly)
        {
        }

        /// <summary>
        /// Empty, writeable list whose element domain is looked up from T, so a caller needs no
        /// domain argument.
        /// </summary>
        public VallaraList()
            : base(VallaraDomain.ForType(typeof(T)), null, VallaraExpression.EmptyArray, 0, null, false)
        {
        }

        // used by convert
        private VallaraList(VallaraDomain eltDomain, VallaraCollection coln)
            : base(eltDomain, coln)
        {
        }

        #region IList<T> Members
        /// <summary>
        /// The getter casts the base element to T, so a stored element of another type throws
        /// InvalidCastException, and a null element throws NullReferenceException when T is a value
        /// type. The setter hands the value to the base as object, which boxes value types.
        /// </summary>
        public new T this[int index]
        {
            get
            {
                return (T)base[index];
            }
            set
            {
                base[index] = value;
            }
        }
        #endregion

        #region IEnumerable<T> Members
        public new IEnumerator<T> GetEnumerator()
        {
            // Wrapped so that foreach over VallaraList<T> yields T with no cast at the call site.
            return new EnumeratorWrapper(base.GetEnumerator());
        }
        #endregion

        #region ICollection<T> Members
        public void Insert(int index, T element)
        {
            base.Insert(index, element);
        }
        public void CopyTo(T[] array, int arrayIndex)
        {
            base.CopyTo(array, arrayIndex);
        }
        public bool Remove(T element)
        {
            base.Remove(element);
            return true;
        }
        #endregion

        public new VallaraList<T> Freeze()
        {
            // The cast holds only when the base returns a VallaraList<T>; any other VallaraCollection
            // throws InvalidCastException. The same applies to every cast to VallaraList<T> below.
            return (VallaraList<T>)(object)base.Freeze();
        }

        public new void Add(T element)
        {
            base.Add(element);
        }

        /// <summary>
        /// Uses the same cast rule as the indexer: the base result must be a T, or null with T a
        /// reference type. FirstElement, LastElement and the other single-element lookups below
        /// follow this rule too.
        /// </summary>
        public new T UniqueElement
        {
            get
            {
                return (T)base.UniqueElement;
            }
        }

        public new T FirstElement
        {
            get
            {
                return (T)base.FirstElement;
            }
        }

        public new T LastElement
        {
            get
            {
                return (T)base.LastElement;
            }
        }

        public new bool Contains(T element)
        {
            return base.Contains(element);
        }

        public new int IndexOf(T element)
        {
            return base.IndexOf(element);
        }

        public new T GetObjectAtKey(object[] key)
        {
            return (T)base.GetObjectAtKey(key);
        }

        /// <summary>
        /// The params values become the key array, so GetObjectAtValue(a, b) makes the same call as
        /// GetObjectAtKey(new object[] { a, b }).
        /// </summary>
        public new T GetObjectAtValue(params object[] values)
        {
            return (T)base.GetObjectAtKey(values);
        }

        public new T FindObjectAtKey(object[] key)
        {
            return (T)base.FindObjectAtKey(key);
        }

        /// <summary>
        /// Forwards to the base FindObjectAtKey rather than GetObjectAtKey, with the values array
        /// as the key. This mirrors FindObjectAtKey just above.
        /// </summary>
        public new T FindObjectAtValue(params object[] values)
        {
            return (T)base.FindObjectAtKey(values);
        }

        public new T LookupObject(T element)
        {
            return (T)base.LookupObject(element);
        }

        public new VallaraList<T> Sorted(VallaraExpression[] expressions, int sortBits)
        {
            return (VallaraList<T>)(object)base.Sorted(expressions, sortBits);
        }

        public new VallaraList<T> Sorted(VallaraExpression expression)
        {
            return (VallaraList<T>)(object)base.Sorted(expression);
        }

        public new VallaraList<T> Sorted(VallaraProperty prop)
        {
            return (VallaraList<T>)(object)base.Sorted(prop);
        }

        public new VallaraList<T> SortedBy(string expressionsStr)
        {
            return (VallaraList<T>)(object)base.SortedBy(expressionsStr);
        }

        public new VallaraList<T> SortedBy(IComparer comparator)
        {
            return (VallaraList<T>)(object)base.SortedBy(comparator);
        }

        public new VallaraList<T> SuchThat(VallaraExpression predicate)
        {
            return (VallaraList<T>)(object)base.SuchThat(predicate);
        }

        public new VallaraList<T> SuchThat(string predicateStr)
        {
            return (VallaraList<T>)(object)base.SuchThat(predicateStr);
        }

        public new T FirstElementSuchThat(VallaraExpression predicate)
        {
            return (T)base.FirstElementSuchThat(predicate);
        }

        public new T FirstElementSuchThat(string predicateStr)
        {
            return (T)base.FirstElementSuchThat(predicateStr);
        }

        public new VallaraList<T> DistinctOn(VallaraExpression[] expressions)
        {
            return (VallaraList<T>)(object)base.DistinctOn(expressions);
        }

        public new VallaraList<T> DistinctOn(VallaraExpression expression)
        {
            return (VallaraList<T>)(object)base.DistinctOn(expression);
        }

        public new VallaraList<T> DistinctOn(string expressionsStr)
        {
            return (VallaraList<T>)(object)base.DistinctOn(expressionsStr);
        }

        /// <summary>
        /// Accepts only IEnumerable&lt;T&gt;, so this typed overload merges sequences of T; the
        /// merge itself happens in the base.
        /// </summary>
        public new VallaraList<T> MergedWith(IEnumerable<T> enumerable)
        {
            return (VallaraList<T>)(object)base.MergedWith(enumerable);
        }

        public new VallaraList<T> ExtractRange(int index, int len)
        {
            return (VallaraList<T>)(object)base.ExtractRange(index, len);
        }

        public new VallaraList<T> MakeWriteable()
        {
            return (VallaraList<T>)(object)base.MakeWriteable();
        }

        public new VallaraList<T> MakeReadOnly()
        {
            // Converted rather than cast, so any VallaraCollection from the base is accepted and
            // rewrapped with the domain of T.
            return VallaraList<T>.Convert(base.MakeReadOnly());
        }

        public new VallaraList<T> MakeEmpty(bool sorted)
        {
            return (VallaraList<T>)(object)base.MakeEmpty(sorted);
        }

        /// <summary>
        /// Wraps coln through the private constructor with the domain derived from T rather than
        /// coln's own domain. The result is therefore typed to T whatever domain coln carried.
        /// </summary>
        public static VallaraList<T> Convert(VallaraCollection coln)
        {
            return new VallaraList<T>(VallaraDomain.ForType(typeof(T)), coln);
        }

        /// <summary>
        /// Keeps this list's ElementDomain, so collections created through these overrides are
        /// VallaraList&lt;T&gt; with the same domain, which the casts above depend on.
        /// </summary>
        protected override VallaraCollection NewCollection()
        {
            // Passes a null source collection to the private Convert constructor. It keeps
            // ElementDomain rather than looking up the domain of T.
            return new VallaraList<T>(ElementDomain, null);
        }

        /// <summary>
        /// Forwards every argument to the full constructor with this list's ElementDomain, so
        /// collections the base builds through this override keep the same domain.
        /// </summary>
        protected override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
        {
            return new VallaraList<T>(ElementDomain, contents, sortExpressions, sortBits, restrictingValues, readOnly);
        }

        /// <summary>
        /// Adapts the base's non-generic enumerator to IEnumerator&lt;T&gt;. MoveNext, Reset and
        /// the untyped Current pass straight through, and only the typed Current adds a cast.
        /// </summary>
        private class EnumeratorWrapper : IEnumerator<T>
        {
            #region constructor
            public EnumeratorWrapper(IEnumerator enumerator)
            {
                _enumerator = enumerator;
            }
            #endregion

            #region IEnumerator<T> Members
            public T Current
            {
                // Throws InvalidCastException if the base yields an element that is not a T.
                get { return (T)_enumerator.Current; }
            }
            #endregion

            #region IDisposable Members
            public void Dispose()
            {
                _enumerator.Reset();
            }
            #endregion

            #region IEnumerator Members
            object IEnumerator.Current
            {
                get { return _enumerator.Current; }
            }

            public bool MoveNext()
            {
                return _enumerator.MoveNext();
            }

            public void Reset()
            {
                _enumerator.Reset();
            }
            #endregion

            /// <summary>
            /// Holds the enumerator from base.GetEnumerator; the wrapper keeps no position of its
            /// own.
            /// </summary>
            private IEnumerator _enumerator;
        }
    }
}

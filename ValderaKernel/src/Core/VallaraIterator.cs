using System.Collections;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Base class for implementing iterators on collections.
    /// </summary>
    public abstract class VallaraIterator : VallaraObject, IEnumerator
    {
        /// <summary>
        /// Moves the current element onto the next
        /// </summary>
        /// <returns><b>true</b> if the next element exists</returns>
        public abstract bool MoveNext();
        public abstract object Current { get; }
        public abstract void Reset();
        /// <summary>
        /// Returns the current element and moves it onto the next
        /// </summary>
        /// <returns>The next object</returns>
        public object NextObject()
        {
            // Cannot tell the end of the sequence from a null element; both yield null.
            return MoveNext()
                       ? Current
                       : null;
        }

        protected VallaraIterator()
        {

        }
    }
}

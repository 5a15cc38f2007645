using System;
using System.Collections;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Collections
{
	/// <summary>
	/// Stack that records the thread that created it; every operation except Count goes through the
	/// threading check.
	/// </summary>
	public class VallaraStack : IPrinoraCollectionThreadSafe
	{
        private Stack _stack;
        private long _threadId;
        private object _syncRoot;
        private bool? _multiThreadAccessChecking;

		public VallaraStack()
		{
            _syncRoot = this;
			_stack = new Stack();
            _threadId = VallaraCurrentThread.ThreadId;
        }

        public VallaraStack(object syncRoot)
        {
            // This is overwritten at the end of the constructor, so the supplied syncRoot is the
            // one that wins.
            _syncRoot = this;
            _stack = new Stack();
            _threadId = VallaraCurrentThread.ThreadId;
            _syncRoot = syncRoot;
        }


	    private VallaraStack(Stack stack)
	    {
            _syncRoot = this;
            // Shallow copy: the new stack holds the same element references, and its owner is the
            // calling thread, not the original owner.
            _stack = (Stack)stack.Clone();
            _threadId = VallaraCurrentThread.ThreadId;
	    }

        /// <summary>
        /// Return a clone of this stack.
        /// Same element ordering.
        /// </summary>
        /// <returns> shallow clone of this stack.</returns>
        public VallaraStack Clone()
        {
            PrinoraCollectionHelper.CheckThreading(this);
            return new VallaraStack(_stack);
        }

	    /// <summary>
	    /// Put a new element on the stack.
	    /// </summary>
	    /// <param name="obj"> an element</param>
	    public void Push(object obj)
	    {
            PrinoraCollectionHelper.CheckThreading(this);
            _stack.Push(obj);
	    }

        /// <summary>
        /// Remove and return the element at the top of the stack.
        /// </summary>
        /// <returns> the element at the top of the stack</returns>
        public object Pop()
        {
            PrinoraCollectionHelper.CheckThreading(this);
            return _stack.Pop();
        }

        /// <summary>
        /// Return the element at the top of the stack without modifying this collection
        /// </summary>
        /// <returns> the element at the top of the stack</returns>
        public object Peek()
        {
            PrinoraCollectionHelper.CheckThreading(this);
            return _stack.Peek();
        }

        /// <summary>
        /// Clear this stack.
        /// </summary>
        public void Clear()
        {
            PrinoraCollectionHelper.CheckThreading(this);
            _stack.Clear();
        }

	    public int Count
	    {
	        get { return _stack.Count; }
	    }

        /// <summary>
        /// Returns the 1-based position of the given object in this collection
        /// Top of stack is position 1.
        /// </summary>
        /// <param name="obj"> object to locate in this stack, by equals.</param>
        /// <returns> index (1-based) in this stack of first location of given value.
        /// Returns -1</returns>
        public int IndexOf(object obj)
        {
            PrinoraCollectionHelper.CheckThreading(this);
            int tmpPosition = -1, i = 0;
            foreach (object aVal in _stack)
            {
                i++;
                // Elements are enumerated from the top, so the nearest match wins; a null element
                // throws here.
                if (aVal.Equals(obj))
                {
                    tmpPosition = i;
                    break;
                }
            }
            return tmpPosition;
        }

        /// <summary>
        /// Return element at given 0-based index, not removing it.
        /// Index 0 designates bottom of stack.
        /// </summary>
        public object this[int i]
        {
            get
            {
                PrinoraCollectionHelper.CheckThreading(this);
                // ToArray lists top first, so index 0 maps to the last slot, which is the bottom.
                // For example, with 3 items, i=0 reads array[2].
                return _stack.ToArray()[_stack.Count - (i + 1)];
            }
        }

        /// <summary>
        /// Get the object on which to lock stack access to this stack.
        /// </summary>
        public object SyncRoot
        {
            get { return _syncRoot; }
        }

        public long OwnerThreadId
        {
            get { return _threadId; }
        }

        /// <summary>
        /// Enable or disable multi-Threaded access checking for this collection.
        /// This flag has a tri-valued logic. May be true, false or null (the default value)
        /// When it is null, the collection relies on the global access checking settings found in <see cref="PrinoraCollectionHelper"/>.
        /// When it is true, the collection will do access checking wether the global access checking settings are
        /// true or false.
        /// When it is false, the collection will not do access checking wether the global access checking settings true is true or false.
        /// </summary>
        public bool? MultiThreadAccessChecking
        {
            get { return _multiThreadAccessChecking; }
            set { _multiThreadAccessChecking = value; }
        }
    }
}

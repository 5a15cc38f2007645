using System;
using System.Runtime.Serialization;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Collections
{
	/// <summary>
	/// Hashtable subclass whose indexer, Keys, Values, Remove, Clear, Contains and Clone first call
	/// PrinoraCollectionHelper.CheckThreading, passing the read-only flag and true for writes or
	/// false for reads.
	/// </summary>
	[Serializable]
	public class VallaraHashtable : System.Collections.Hashtable, IPrinoraCollectionThreadSafe
	{
		/// <summary>
		/// Not serialized; OnDeserialization sets it to the deserializing thread.
		/// </summary>
		[NonSerialized]
		private long _threadId;
		private bool _isReadOnly;
		private object _syncRoot;

		/// <summary>
		/// Stays null unless set by the internal constructor or the property setter.
		/// </summary>
		private bool? _multiThreadAccessChecking;
		public VallaraHashtable()
		{
			_syncRoot = this;
			_threadId = VallaraCurrentThread.ThreadId;
		}

		/// <summary>
		/// Chains through the syncRoot constructor and then the default one, so the owner thread is
		/// recorded, the lock is replaced, and only then is the checking flag set.
		/// </summary>
		internal VallaraHashtable(object syncRoot, bool checkMultiThreadAccess)
			: this(syncRoot)
		{
			_multiThreadAccessChecking = checkMultiThreadAccess;
		}

		public VallaraHashtable(object syncRoot)
			: this()
		{
			_syncRoot = syncRoot;
		}

		/// <summary>
		/// Cannot chain to this(), so it repeats the default constructor's setup after sizing the
		/// base table.
		/// </summary>
		public VallaraHashtable(int capacity)
			: base(capacity)
		{
			_syncRoot = this;
			_threadId = VallaraCurrentThread.ThreadId;
		}

		/// <summary>
		/// Only base state is restored, so the read-only and checking flags start unset; the table
		/// uses itself as lock and _threadId stays zero until OnDeserialization.
		/// </summary>
		public VallaraHashtable(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
			_syncRoot = this;
		}

		#region SyncRoot et IsReadOnly

		public override bool IsReadOnly
		{
			get
			{
				return _isReadOnly;
			}
		}

		/// <summary>
		/// Nothing in this class clears the flag again.
		/// </summary>
		public void SetReadOnly()
		{
			_isReadOnly = true;
		}

		public override object SyncRoot
		{
			get
			{
				return _syncRoot;
			}
		}

		/// <summary>
		/// Code that already fetched SyncRoot still holds the previous object.
		/// </summary>
		public void FixSyncRoot()
		{
			_syncRoot = new VallaraLock();
		}


		#endregion

		#region Access and modifiers
		
		public override object this[object key]
		{
			get
			{
                PrinoraCollectionHelper.CheckThreading(this, _isReadOnly, false);
                return base[key];
			}
			set
			{
                PrinoraCollectionHelper.CheckThreading(this, _isReadOnly, true);
				base[key] = value;
			}
		}
		#endregion

		#region Keys et Values

		public override System.Collections.ICollection Keys
		{
			get
			{
                PrinoraCollectionHelper.CheckThreading(this, _isReadOnly, false);
                return base.Keys;
			}
		}

		public override System.Collections.ICollection Values
		{
			get
			{
				PrinoraCollectionHelper.CheckThreading(this, _isReadOnly, false);
                return base.Values;
			}
		}
		#endregion

			// Ajoute un hashtable au courant.
		public void AddRange(VallaraHashtable table) 
		{
			if (table == null)
				return;
            PrinoraCollectionHelper.CheckThreading(this, _isReadOnly, true);

			// Reading table.Keys runs the check on the source table, and each write goes through
			// this indexer, so keys already present are overwritten.
			foreach (object value in table.Keys)
				this[value] = table[value];
		}

		public override object Clone()
		{
			PrinoraCollectionHelper.CheckThreading(this, _isReadOnly, false);
			// The copy comes from the default constructor, so it owns the calling thread, locks on
			// itself, is writable and has no checking flag.
			VallaraHashtable clone = new VallaraHashtable();
			foreach (object key in Keys)
				clone[key] = this[key];
			return clone;
		}

        public override void Remove(object key)
        {
            PrinoraCollectionHelper.CheckThreading(this, _isReadOnly, true);
            base.Remove(key);
        }

        public override void Clear()
        {
            PrinoraCollectionHelper.CheckThreading(this, _isReadOnly, true);
            base.Clear();
        }

        public override bool Contains(object key)
		{
            PrinoraCollectionHelper.CheckThreading(this, _isReadOnly, false);
            return base.Contains(key);
		}

		/// <summary>
		/// A missing key reads as null and is then inserted, so the result is null.
		/// </summary>
		public object Replace(object key, object item)
		{
			object old;
			old = this[key];
			this[key] = item;
			return old;
		}

		public bool IsEmpty
		{
			get
			{
				// Count is not overridden, so this property does no thread check.
				return Count == 0;
			}
		}

		public override void OnDeserialization(object sender)
		{
			// Base entries are restored first, then the calling thread becomes the owner.
			base.OnDeserialization(sender);
			_threadId = VallaraCurrentThread.ThreadId;
		}

        public long OwnerThreadId
        {
            get { return _threadId; }
        }

        public bool? MultiThreadAccessChecking
        {
            get { return _multiThreadAccessChecking; }
            set { _multiThreadAccessChecking = value; }
        }
	}
}

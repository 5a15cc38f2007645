using System.Threading;

namespace Valdera.Kernel.Core
{
	/// <summary>
	/// A lock object: taken with lock() or through a PrinoraLocker. Parent is the object it
	/// protects (a distributed one makes PrinoraLocker take the distributed lock too); LockLevel,
	/// when not 0, puts it in the per-thread order checks of PrinoraLocker.
	/// </summary>
	public sealed class VallaraLock
	{
		private readonly object _parent;
		private string _name;

		public VallaraLock() : this(null, null) { }

		public VallaraLock(string name) : this(null, name) { }

		public VallaraLock(object parent) : this(parent, null) { }

		public VallaraLock(object parent, string name)
		{
			_parent = parent;
			_name = name;
		}

		public object Parent { get { return _parent; } }

		public string Name
		{
			get { return _name ?? (_parent != null ? _parent.GetType().Name : "lock"); }
			set { _name = value; }
		}

		public int LockLevel { get; set; }

		/// <summary>The lock itself, for lock() statements.</summary>
		public object SyncRoot { get { return this; } }

		/// <summary>The distributed lock held on Parent, while one is held.</summary>
		internal object DistributedLockHandle { get; set; }

		/// <summary>True when the current thread holds this lock.</summary>
		public bool IsAcquired { get { return Monitor.IsEntered(this); } }

		/// <summary>True when the current thread holds the lock on syncRoot.</summary>
		public static bool IsSynchronized(object syncRoot)
		{
			return syncRoot != null && Monitor.IsEntered(syncRoot);
		}

		public override string ToString()
		{
			return Name;
		}
	}
}

namespace Valdera.Kernel.Meta
{
	using System;
	using Sage.Shared.Core;
	using Valdera.Kernel.Core;
	using Valdera.Kernel.Collections;

	public class VallaraLockManager
	{
		private readonly VallaraCache _cache;

		#region enums

		/// <summary>Codes for possible lock manager errors.</summary>
		[Serializable]
		public sealed class ErrorCode : VallaraEnum
		{
			private ErrorCode(int i) : base(i)
			{
			}

			// lock nesting error
			public static readonly ErrorCode InvalidNesting = new ErrorCode(1);

			// impossible situation
			public static readonly ErrorCode Impossible = new ErrorCode(2);

			// other transaction owns locks
			public static readonly ErrorCode Conflict = new ErrorCode(3);

			/// <summary>Domain for <see cref="ErrorCode"/>.</summary>
			public new static readonly VallaraEnum.Domain DefaultDomain = new Domain(typeof(ErrorCode), true);
		}

		/// <summary>Modes for object locks.</summary>
		/// <remarks>
		/// Mode determines the behavior of NEO when a BizComponent is referenced.
		/// On sight, NEO will determine whether any lock already is in effect (in the current business
		/// execution context) for the target table; if so, the locked flag from that lock is ANDed
		/// into the lock-mode value specified on the <see cref="VallaraLockManager.LockTable"/> method; the
		/// result of that AND is then applied to the target object...
		/// </remarks>
		[Serializable]
		public sealed class ModeEnum : VallaraEnum
		{
			private ModeEnum(int i) : base(i)
			{
			}

			// no locking at all (the default) (ONLY legal in Lock GetMode parameters)
			public static readonly ModeEnum None = new ModeEnum(0);

			// Disallow any data manipulation operations on the table (until unlock)
			public static readonly ModeEnum Exclusive = new ModeEnum(1);

			// Obtain read or write locks (ONLY legal in Lock SetMode parameters)
			public static readonly ModeEnum Automatic = new ModeEnum(2);

			// Set read or write locks manually; only ONE object may be locked per session
			public static readonly ModeEnum ManualSingle = new ModeEnum(3);

			// Set read or write locks manually; MULTIPLE objects may be locked per session
			public static readonly ModeEnum ManualMultiple = new ModeEnum(4);

			/// <summary>Domain for <see cref="ModeEnum"/>.</summary>
			public new static readonly VallaraEnum.Domain DefaultDomain = new Domain(typeof(ModeEnum), true);
		}

		/// <summary>Operations on object locks.</summary>
		[Serializable]
		public sealed class OperationEnum : VallaraEnum
		{
			private OperationEnum(int i) : base(i)
			{
			}


			// clear an object lock for the current session and transaction
			public static readonly OperationEnum Unlock = new OperationEnum(0);

			// set an object lock for the current session and transaction
			public static readonly OperationEnum Lock = new OperationEnum(1);

			// don't change the object lock state
			public static readonly OperationEnum NoChange = new OperationEnum(2);

			/// <summary>Domain for <see cref="OperationEnum"/>.</summary>
			public new static readonly VallaraEnum.Domain DefaultDomain = new Domain(typeof(OperationEnum), true);
		}

		#endregion

		/// <summary>Policy flags of <see cref="VallaraLockManager"/>.</summary>
		public sealed class PolicyFlag
		{
			public PolicyFlag()
			{
			}
		}

		/// <summary>Information about a lock manager error.</summary>
		public class ErrorInfo
		{
			private readonly ErrorCode _errorCode;
			private readonly Lock _lock;

			private readonly VallaraBaseObject _bizlogInstance;

			internal ErrorInfo(ErrorCode code, Lock lck, VallaraBaseObject bizlogInstance)
			{
				_errorCode = code;
				_lock = lck;
				_bizlogInstance = bizlogInstance;
			}

			internal ErrorInfo(ErrorCode code, Lock lck)
			{
				_errorCode = code;
				_lock = lck;
			}

			/// <summary>Returns the type of error.</summary>
			public ErrorCode Code => _errorCode;

			/// <summary>Returns the owner of the lock preventing creation.</summary>
			/// <remarks>
			/// Applies only when the error code is <see cref="VallaraLockManager.ErrorCode.Conflict"/>.
			/// </remarks>
			public VallaraLockOwner ConflictingOwner => (_lock == null) ? null : _lock._owner;

			/// <summary>Returns the mode of the lock preventing creation.</summary>
			/// <remarks>
			/// Applies only when the error code is <see cref="VallaraLockManager.ErrorCode.Conflict"/>.
			/// </remarks>
			public ModeEnum ConflictingMode => (_lock == null) ? null : _lock._mode;

			/// <summary>Returns the object whose lock conflicts with the requested operation.</summary>
			public VallaraBaseObject ConflictingObject => _bizlogInstance;

			/// <summary>Returns the formatted message associated with this error information.</summary>
			public string GetMessage()
			{
				return _errorCode + ": owner=" + ConflictingOwner + ", mode=" + ConflictingMode;
			}
		}

		#region Lock - internal class Lock : VallaraDoubleLink

		/// <summary>
		/// One entry in a table's circular, doubly linked lock list. The root entry, built from the
		/// class map alone, has no owner or mode and serves only as the list's head; every walk
		/// starts at root.Next and stops when it reaches the root again.
		/// </summary>
		internal sealed class Lock : VallaraDoubleLink
		{
			private readonly VallaraClassMap _classMap;
			internal readonly VallaraLockOwner _owner;
			internal VallaraBaseObject _bizlogInstance;
			internal readonly VallaraArrayList _objects;
			internal ModeEnum _mode;

			internal Lock(VallaraClassMap classMap)
			{
				_classMap = classMap;
			}

			internal Lock(Lock rootLock, VallaraLockOwner owner, ModeEnum mode)
			{
				_classMap = rootLock._classMap;
				_owner = owner;
				_mode = mode;
				// Only ManualMultiple keeps a list of records, and it uses the cache's memory sync
				// root. Other modes hold at most one record in _bizlogInstance, so _objects is
				// null for them.
				_objects = _mode == ModeEnum.ManualMultiple ? new VallaraArrayList(_classMap.Cache.MemorySyncRoot) : null;
			}

			public override string ToString()
			{
				return "object=" + _bizlogInstance.FriendlyName + ", owner = " + _owner;
			}

			internal Lock Next => (Lock) NextLink;

			internal bool IsOwnedBy(VallaraLockOwner owner) => _owner.Equals(owner);

			/// <summary>
			/// Detaches every record from this lock, setting each record's context Lock back to
			/// null, but leaves the entry linked. The table lock therefore stays in force.
			/// </summary>
			internal void Clear()
			{
				if (_mode == ModeEnum.ManualMultiple)
				{
					for (int i = 0; i < _objects.Count; ++i)
					{
						((VallaraBaseObject) _objects[i]).BizlogContext.Lock = null;
					}

					_objects.Clear();
				}
				else
				{
					if (_bizlogInstance != null)
					{
						_bizlogInstance.BizlogContext.Lock = null;
						_bizlogInstance = null;
					}
				}
			}

			internal void SetObject(VallaraBaseObject bizlogInstance)
			{
				// Every record attached here also points back to this lock through its
				// BizlogContext. Later lookups rely on that back-pointer instead of scanning the
				// list.
				if (_mode == ModeEnum.ManualMultiple)
				{
					_objects.Add(bizlogInstance);
					bizlogInstance.BizlogContext.Lock = this;
				}
				else
				{
					VallaraCore.Assert(_mode == ModeEnum.ManualSingle || _mode == ModeEnum.Automatic);
					_bizlogInstance = bizlogInstance;
					bizlogInstance.BizlogContext.Lock = this;
				}
			}

			internal void ResetObject(VallaraBaseObject bizlogInstance)
			{
				if (_mode == ModeEnum.ManualMultiple)
				{
					_objects.Remove(bizlogInstance);
					bizlogInstance.BizlogContext.Lock = null;
				}
				else
				{
					VallaraCore.Assert(_mode == ModeEnum.ManualSingle || _mode == ModeEnum.Automatic);
					_bizlogInstance = null;
					bizlogInstance.BizlogContext.Lock = null;
				}
			}

			internal bool ContainsObject(VallaraBaseObject bizlogInstance)
			{
				// This checks the single-record field first and then the ManualMultiple list. A
				// null _objects is skipped, so non-multiple modes match only _bizlogInstance.
				if (_bizlogInstance == bizlogInstance)
					return true;

				if (_objects != null && _objects.Contains(bizlogInstance))
					return true;

				return false;
			}
		}

		#endregion

		internal VallaraLockManager(VallaraCache cache)
		{
			_cache = cache;
		}

		private void _dumpLockList(VallaraBaseObject.Factory factory, string message)
		{
			// This does nothing unless lock tracing is on. It prints only entries that hold a
			// single record, so ManualMultiple and Exclusive entries are not listed.
			if (PrinoraCacheConfigContainer.TraceLocks)
			{
				Lock rootLock = _getRootLock(factory);
				VallaraLog.Debug("Locked objects " + message + " : factory=" + factory.Name + " [" + factory.TableName + "]");
				for (Lock lck = rootLock.Next; lck != rootLock; lck = lck.Next)
				{
					if (lck._bizlogInstance != null)
						VallaraLog.Debug("    " + lck);
				}
			}
		}

		private Lock _getRootLock(VallaraBaseObject.Factory factory)
		{
			// This passes true, so a root lock is created if the table has none yet. Every caller
			// therefore gets a usable list head.
			return _cache.GetClassMap(factory).GetRootLock(true);
		}

		private VallaraLock _getSyncRoot()
		{
			return _cache.MemorySyncRoot;
		}

		/// <summary>
		/// A null bizlogInstance matches any entry. The result is then this owner's table lock, if
		/// it has one.
		/// </summary>
		private static Lock _lookupLock(Lock rootLock, VallaraLockOwner owner, VallaraBaseObject bizlogInstance)
		{
			for (Lock lck = rootLock.Next; lck != rootLock; lck = lck.Next)
			{
				if (bizlogInstance != null && bizlogInstance != lck._bizlogInstance)
					continue;
				if (lck.IsOwnedBy(owner))
					return lck;
			}

			return null;
		}

		/// <summary>
		/// Grants a table lock or throws. Exclusive is only ever linked into an empty list, because
		/// any existing entry makes an Exclusive request throw. So when an Exclusive lock exists it
		/// is the only entry, and checking the first entry is enough.
		/// </summary>
		private void _syncLockTable(VallaraBaseObject.Factory factory, VallaraLockOwner owner, ModeEnum mode, bool reuse)
		{
			Lock rootLock = _getRootLock(factory);
			Lock lck = rootLock.Next;
			if (lck != rootLock)
			{
				bool thisSession = lck.IsOwnedBy(owner);
				if (lck._mode == ModeEnum.Exclusive)
				{
					if (thisSession)
					{
						// Reuse (AutoLockTable) accepts a repeat of the same mode by the same
						// owner without doing anything. Any other repeat by the same owner is
						// InvalidNesting.
						if (reuse && lck._mode == mode)
							return;
						throw new VallaraException("invalid lock nesting",
							new ErrorInfo(ErrorCode.InvalidNesting, lck));
					}
					throw new VallaraException("lock conflict",
						new ErrorInfo(ErrorCode.Conflict, lck));
				}
				// A non-exclusive lock already exists here, held by this owner or another. An
				// Exclusive request cannot be granted over it.
				if (mode == ModeEnum.Exclusive)
				{
					if (thisSession)
					{
						if (reuse && lck._mode == mode)
							return;
						throw new VallaraException("invalid lock nesting",
							new ErrorInfo(ErrorCode.InvalidNesting, lck));
					}
					throw new VallaraException("lock conflict",
						new ErrorInfo(ErrorCode.Conflict, lck));
				}
				// Several owners may share a table in the non-exclusive modes, but each owner may
				// hold only one entry per table.
				lck = _lookupLock(rootLock, owner, null);
				if (lck != null)
				{
					if (reuse && lck._mode == mode)
						return;
					throw new VallaraException("invalid lock nesting",
						new ErrorInfo(ErrorCode.InvalidNesting, lck));
				}
			}
			lck = new Lock(rootLock, owner, mode);
			// New locks are linked right after the root, so the newest lock is first in the list.
			lck.LinkAfter(rootLock);
		}

		private void _syncUnlockTable(VallaraBaseObject.Factory factory, VallaraLockOwner owner)
		{
			Lock rootLock = _getRootLock(factory);
			Lock lck = _lookupLock(rootLock, owner, null);
			if (lck == null)
				return;
			lck.Clear();
			lck.Unlink();
		}

		/// <summary>
		/// Unlike _syncUnlockTable, this leaves the owner's table lock linked and only detaches its
		/// records.
		/// </summary>
		private void _syncClearTableLocks(VallaraBaseObject.Factory factory, VallaraLockOwner owner)
		{
			Lock rootLock = _getRootLock(factory);
			Lock lck = _lookupLock(rootLock, owner, null);
			lck?.Clear();
		}

		/// <summary>
		/// Locks are recorded on the instance held in the cache when there is one. Separate copies
		/// of the same record then see the same lock state.
		/// </summary>
		private static VallaraBaseObject _getCached(VallaraBaseObject bizlogInstance)
		{
			if (bizlogInstance == null)
				return null;
			VallaraBaseObject cachedInstance = bizlogInstance.BizlogContext.CurrentInCache;
			if (cachedInstance != null)
				return cachedInstance;
			return bizlogInstance;
		}

		/// <summary>
		/// Returns the lock held by another owner when the record is taken, and null otherwise.
		/// Null also covers the case where this owner already holds the record. The owner must
		/// already hold a table lock, or this throws Impossible.
		/// </summary>
		private Lock _syncLockObject(VallaraBaseObject.Factory factory, VallaraLockOwner owner, OperationEnum lockOperation, VallaraBaseObject bizlogInstance)
		{
			bizlogInstance = _getCached(bizlogInstance);
			Lock rootLock = _getRootLock(factory);
			Lock lck = _lookupLock(rootLock, owner, null);
			if (lck == null)
				throw new VallaraException("table lock not found",
					new ErrorInfo(ErrorCode.Impossible, null));
			//...if the session has the table locked for any particular object,
			// and that object is NOT this object, unlock it to prevent multiple
			// objects from being locked at once; the effect is as if ManualSingle
			// had been the requested lock mode...
			if (lck._mode == ModeEnum.ManualSingle || lck._mode == ModeEnum.Automatic)
				lck.Clear();
			if (bizlogInstance != null)
			{
				Lock prevLock = bizlogInstance.BizlogContext.Lock;
				if (prevLock != null)
				{
					if (prevLock._owner.Equals(owner))
					{
						if (lockOperation == OperationEnum.Unlock)
							prevLock.ResetObject(bizlogInstance);
						return null;
					}
					return prevLock;
				}
				// Exclusive and None attach no record. For these modes the table-level entry is
				// the only state.
				if (lck._mode == ModeEnum.Exclusive || lck._mode == ModeEnum.None)
				{
					// ignore it
				}
				else if (lck._mode == ModeEnum.ManualMultiple || lck._mode == ModeEnum.ManualSingle)
				{
					if (lockOperation == OperationEnum.Lock)
						lck.SetObject(bizlogInstance);
					else if (lockOperation == OperationEnum.Unlock)
						lck.ResetObject(bizlogInstance);
				}
				else if (lck._mode == ModeEnum.Automatic)
				{
					// automatic mode overrides lock operation
					lck.SetObject(bizlogInstance);
				}
				else
					throw new VallaraException("bad lock mode: " + lck._mode);
			}

			return null;
		}

		/// <summary>
		/// The owner check compares only SessionId, not the whole owner. Another owner with the
		/// same session id can therefore release the record. A record with no lock, or a null
		/// record, is a no-op.
		/// </summary>
		private static void _syncUnlockObject(VallaraBaseObject.Factory factory, VallaraLockOwner owner, VallaraBaseObject bizlogInstance)
		{
			bizlogInstance = _getCached(bizlogInstance);
			Lock lck = bizlogInstance?.BizlogContext.Lock;
			if (lck == null)
				return;
			if (!lck._owner.SessionId.Equals(owner.SessionId))
			{
				throw new VallaraException("lock conflict",
					new ErrorInfo(ErrorCode.Conflict, lck));
			}
			lck.ResetObject(bizlogInstance);
		}

		/// <summary>
		/// A lock on the record decides the answer: true only when this owner holds it. Without
		/// one, a table lock counts for a specific record only when it is Exclusive. With a null
		/// record, any table lock held by this owner counts.
		/// </summary>
		private bool _syncLookupLock(VallaraBaseObject.Factory factory, VallaraLockOwner owner, VallaraBaseObject bizlogInstance)
		{
			bizlogInstance = _getCached(bizlogInstance);
			Lock lck = bizlogInstance?.BizlogContext.Lock;
			if (lck != null)
			{
				if (lck._owner.Equals(owner))
					return true;
				return false;
			}
			Lock rootLock = _getRootLock(factory);
			lck = _lookupLock(rootLock, owner, null);
			if (lck == null)
				return false;
			if (bizlogInstance != null && lck._mode != ModeEnum.Exclusive)
				return false;
			return true;
		}

		/// <summary>
		/// Returns the lock only when another owner holds the record. A null record, or one this
		/// owner holds, gives null.
		/// </summary>
		private static Lock _syncFindLock(VallaraBaseObject.Factory factory, VallaraLockOwner owner, VallaraBaseObject bizlogInstance)
		{
			bizlogInstance = _getCached(bizlogInstance);
			Lock lck = bizlogInstance?.BizlogContext.Lock;
			if (lck == null)
				return null;
			if (lck._owner.Equals(owner)) return null;
			return lck;
		}

		/// <summary>
		/// This passes false, so no root lock is created for tables never locked. Such tables
		/// return early.
		/// </summary>
		private static void _clearClassMapSessionLocks(VallaraClassMap classMap, string sessionId)
		{
			Lock rootLock = classMap.GetRootLock(false);
			if (rootLock == null)
				return; // no locks under class map
			Lock lck = rootLock.Next;
			Lock nextLock;
			for (; lck != rootLock; lck = nextLock)
			{
				// Next is saved before Unlink, because unlinking the current entry would break the
				// walk.
				nextLock = lck.Next;
				if (lck._owner.SessionId.Equals(sessionId))
				{
					lck.Clear();
					lck.Unlink();
				}
			}
		}

		private void _syncClearSessionLocks(string sessionId)
		{
			var classMaps = _cache.GetClassMaps();
			foreach (VallaraClassMap classMap in classMaps)
			{
				_clearClassMapSessionLocks(classMap, sessionId);
			}
		}

		/// <summary>
		/// Any owner counts here. An Exclusive table lock marks every record of the table as
		/// locked, even one never attached to it.
		/// </summary>
		private bool _syncIsObjectLocked(VallaraBaseObject bizlogInstance)
		{
			bizlogInstance = _getCached(bizlogInstance);
			// bizlogInstance must not be null at this point; the public caller filters null out.
			VallaraBaseObject.Factory factory = bizlogInstance.GetFactory();
			Lock rootLock = _getRootLock(factory);
			for (Lock lck = rootLock.Next; lck != rootLock; lck = lck.Next)
			{
				if (lck._mode == ModeEnum.Exclusive || lck.ContainsObject(bizlogInstance))
					return true;
			}
			return false;
		}

		/// <summary>Locks a table for the current session</summary>
		/// <param name="factory">The table object factory to be locked</param>
		/// <param name="owner">The current user context</param>
		/// <param name="mode">The lock mode to be applied for all BizComponents that refer to this table</param>
		public void LockTable(VallaraBaseObject.Factory factory, VallaraLockOwner owner, ModeEnum mode)
		{
			VallaraCore.Assert(owner != null);
			// All lock state lives under the cache's MemorySyncRoot. Every public entry point
			// takes it for the whole operation, including both trace dumps.
			using (new PrinoraLocker(_getSyncRoot()))
			{
				_dumpLockList(factory, "before LockTable");
				_syncLockTable(factory, owner, mode, false);
				_dumpLockList(factory, "after LockTable");
			}
		}

		/// <summary>Locks a table for the current session if it's not already so locked</summary>
		/// <param name="factory">The table object factory to be locked</param>
		/// <param name="owner">The current user context</param>
		/// <param name="mode">The lock mode to be applied (if the table is not already locked)</param>
		public void AutoLockTable(VallaraBaseObject.Factory factory, VallaraLockOwner owner, ModeEnum mode)
		{
			VallaraCore.Assert(owner != null);
			using (new PrinoraLocker(_getSyncRoot()))
			{
				_dumpLockList(factory, "before AutoLockTable");
				// With reuse set, repeating the same mode for the same owner is accepted silently.
				// LockTable would throw InvalidNesting instead.
				_syncLockTable(factory, owner, mode, true);
				_dumpLockList(factory, "after AutoLockTable");
			}
		}

		/// <summary>Unlocks a table for the current session</summary>
		/// <param name="factory">The table object factory to be unlocked</param>
		/// <param name="owner">The current user context</param>
		public void UnlockTable(VallaraBaseObject.Factory factory, VallaraLockOwner owner)
		{
			VallaraCore.Assert(owner != null);
			using (new PrinoraLocker(_getSyncRoot()))
			{
				_dumpLockList(factory, "before UnlockTable");
				_syncUnlockTable(factory, owner);
				_dumpLockList(factory, "after UnlockTable");
			}
		}

		/// <summary>Unlocks a table for the current session if it's not already so locked</summary>
		/// <param name="factory">The table object factory to be unlocked</param>
		/// <param name="owner">The current user context</param>
		public void AutoUnlockTable(VallaraBaseObject.Factory factory, VallaraLockOwner owner)
		{
			// This behaves exactly like UnlockTable. Unlocking a table the owner does not hold
			// does nothing.
			UnlockTable(factory, owner);
		}

		///<summary>Clears locks for a table for the current session without releasing the locks</summary>
		/// <param name="factory">The table object factory to be locked</param>
		/// <param name="owner">The current user context</param>
		/// <remarks>
		/// This is used for example when a table is locked exclusively. Physically, this takes the form of a full-range lock, and
		/// all lock attempts by other sessions fail. However, the current session may also have locked records in the table; to do
		/// full clean-up at the conclusion of table column operation, all such locks should be cleared without releasing them
		/// (in order to preserve later locks similarly assigned). This can be done by issuing ClearTableLocks for the object
		/// factory in question.
		/// </remarks>
		public void ClearTableLocks(VallaraBaseObject.Factory factory, VallaraLockOwner owner)
		{
			VallaraCore.Assert(owner != null);
			using (new PrinoraLocker(_getSyncRoot()))
			{
				_dumpLockList(factory, "before ClearTableLocks");
				_syncClearTableLocks(factory, owner);
				_dumpLockList(factory, "after ClearTableLocks");
			}
		}

		/// <summary>Tries to lock a BizComponent (VallaraBaseObject) for the current session</summary>
		/// <param name="factory">The table object factory to be locked</param>
		/// <param name="owner">The current user context</param>
		/// <param name="lockOperation">The lock opertion (if any) to be performed</param>
		/// <param name="bizlogInstance">The BizComponent to be locked</param>
		/// <returns>Whether the object could be locked</returns>
		/// <remarks>
		/// Specify BizComponent to be null to just check for a non-conflicting existing lock.
		/// </remarks>
		public bool TryLockObject(VallaraBaseObject.Factory factory, VallaraLockOwner owner, OperationEnum lockOperation, VallaraBaseObject bizlogInstance)
		{
			VallaraCore.Assert(owner != null);
			using (new PrinoraLocker(_getSyncRoot()))
			{
				_dumpLockList(factory, "before TryLockObject");
				// A null result from _syncLockObject means no other owner holds the record, so the
				// attempt succeeds.
				var outcome = _syncLockObject(factory, owner, lockOperation, bizlogInstance) == null;
				_dumpLockList(factory, "after TryLockObject");
				return outcome;
			}
		}

		/// <summary>Locks a BizComponent (VallaraBaseObject) for the current session</summary>
		/// <param name="factory">The table object factory to be locked</param>
		/// <param name="owner">The current user context</param>
		/// <param name="lockOperation">The lock opertion (if any) to be performed</param>
		/// <param name="bizlogInstance">The BizComponent to be locked</param>
		/// <remarks>
		/// Specify BizComponent to be null to just check for a non-conflicting existing lock.
		/// An exception is raised if any conflicts are detected.
		/// Otherwise the component has been locked (whether or not it was already locked).
		/// </remarks>
		public void LockObject(VallaraBaseObject.Factory factory, VallaraLockOwner owner, OperationEnum lockOperation, VallaraBaseObject bizlogInstance)
		{
			VallaraCore.Assert(owner != null);
			using (new PrinoraLocker(_getSyncRoot()))
			{
				_dumpLockList(factory, "before LockObject");
				Lock lck = _syncLockObject(factory, owner, lockOperation, bizlogInstance);
				if (lck != null)
				{
					// The conflicting record is passed to ErrorInfo so that ConflictingObject can
					// report it. The second dump is skipped when this throws.
					throw new VallaraException(
						VallaraMetaStrings.ObjectIsLocked(bizlogInstance),
						new ErrorInfo(ErrorCode.Conflict, lck, bizlogInstance));
				}
				_dumpLockList(factory, "after LockObject");
			}
		}

		/// <summary>Unlocks a BizComponent (VallaraBaseObject) for the current session if it's not already so locked</summary>
		/// <param name="factory">The table object factory to be unlocked</param>
		/// <param name="owner">The current user context</param>
		/// <param name="bizlogInstance">The BizComponent to be unlocked</param>
		/// <remarks>
		/// An exception is raised if a conflict is detected.
		/// </remarks>
		public void UnlockObject(VallaraBaseObject.Factory factory, VallaraLockOwner owner, VallaraBaseObject bizlogInstance)
		{
			VallaraCore.Assert(owner != null);
			using (new PrinoraLocker(_getSyncRoot()))
			{
				_dumpLockList(factory, "before UnlockObject");
				_syncUnlockObject(factory, owner, bizlogInstance);
				_dumpLockList(factory, "after UnlockObject");
			}
		}

		/// <summary>Lookup the lock on a table or BizComponent (VallaraBaseObject) </summary>
		/// <param name="factory">The table object factory to be checked for a lock</param>
		/// <param name="owner">The current user context</param>
		/// <param name="bizlogInstance">The BizComponent to be checked for a lock; null if just checking for a table lock</param>
		/// <returns>Whether a lock was found</returns>
		public bool LookupLock(VallaraBaseObject.Factory factory, VallaraLockOwner owner, VallaraBaseObject bizlogInstance)
		{
			VallaraCore.Assert(owner != null);
			using (new PrinoraLocker(_getSyncRoot()))
			{
				return _syncLookupLock(factory, owner, bizlogInstance);
			}
		}

		/// <summary>Throws an exception if an object could not be locked in the current session</summary>
		public void VerifyLockAllowed(VallaraBaseObject.Factory factory, VallaraLockOwner owner, VallaraBaseObject bizlogInstance)
		{
			VallaraCore.Assert(owner != null);
			using (new PrinoraLocker(_getSyncRoot()))
			{
				Lock lck = _syncFindLock(factory, owner, bizlogInstance);
				if (lck != null)
					throw new VallaraException("lock conflict",
						new ErrorInfo(ErrorCode.Conflict, lck));
			}
		}

		/// <summary>
		/// Removes and detaches every lock whose owner has this session id, across all class maps.
		/// No owner check is needed, and a session with no locks is a no-op.
		/// </summary>
		public void ClearSessionLocks(string sessionId)
		{
			using (new PrinoraLocker(_getSyncRoot()))
			{
				_syncClearSessionLocks(sessionId);
			}
		}

		public bool IsObjectLocked(VallaraBaseObject bizlogInstance)
		{
			// A null record is reported as not locked, without taking the sync root.
			if (bizlogInstance == null)
				return false;
			using (new PrinoraLocker(_getSyncRoot()))
			{
				return _syncIsObjectLocked(bizlogInstance);
			}
		}
	}
}

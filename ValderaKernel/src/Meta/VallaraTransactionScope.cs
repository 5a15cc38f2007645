using System;
using System.Collections.Generic;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;

namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// A unit of work on a main manager: while it is open (until Dispose) it is the current scope
	/// of its main manager on the creating thread. Objects created or changed meanwhile go to its
	/// builder; Commit validates and writes them, or merges them into the parent scope when the
	/// scope is nested and not isolated. Disposing without Commit drops the changes.
	/// </summary>
	public sealed class VallaraTransactionScope : IDisposable
	{
		[ThreadStatic]
		static Dictionary<VallaraMainManager, VallaraTransactionScope> _currentScopes;
		// Open scopes per main manager, all threads together.
		static readonly Dictionary<VallaraMainManager, int> _openScopeCounts = new Dictionary<VallaraMainManager, int>();

		readonly VallaraMainManager _mainManager;
		readonly VallaraTransactionScope _parentScope;
		readonly bool _isIsolated;
		readonly VallaraTransactionContext _context;
		List<VallaraCollectionReference> _partialCollectionReferences;
		static int _nextId;
		readonly int _id = System.Threading.Interlocked.Increment(ref _nextId);
		long _tick;
		bool _isLocked;
		bool _disposed;

		public VallaraTransactionScope(VallaraMainManager mainManager)
			: this(mainManager, false)
		{
		}

		/// <summary>
		/// An isolated scope commits to the store itself even when nested.
		/// </summary>
		public VallaraTransactionScope(VallaraMainManager mainManager, bool isIsolated)
			: this(mainManager, isIsolated, null)
		{
		}

		/// <summary>
		/// Opens a scope around an existing transaction context that has no scope of its own.
		/// </summary>
		internal VallaraTransactionScope(VallaraMainManager mainManager, VallaraTransactionContext context)
			: this(mainManager, false, context)
		{
		}

		VallaraTransactionScope(VallaraMainManager mainManager, bool isIsolated, VallaraTransactionContext context)
		{
			if (mainManager == null)
				throw new ArgumentNullException("mainManager");
			_mainManager = mainManager;
			_isIsolated = isIsolated;
			_parentScope = GetScope(mainManager);
			if (context != null)
			{
				_context = context;
				_context.Scope = this;
			}
			else if (_parentScope != null && !isIsolated)
				// A nested scope works on a clone of its parent's context and merges back on commit.
				_context = _parentScope._context.Clone(this);
			else
				_context = new VallaraTransactionContext(mainManager, this);

			if (_currentScopes == null)
				_currentScopes = new Dictionary<VallaraMainManager, VallaraTransactionScope>();
			_currentScopes[mainManager] = this;
			lock (_openScopeCounts)
			{
				int count;
				_openScopeCounts.TryGetValue(mainManager, out count);
				_openScopeCounts[mainManager] = count + 1;
			}
		}

		#region Current scope

		/// <summary>
		/// The innermost open scope of the main manager on this thread, or null.
		/// </summary>
		public static VallaraTransactionScope GetScope(VallaraMainManager mainManager)
		{
			VallaraTransactionScope scope;
			if (mainManager == null || _currentScopes == null || !_currentScopes.TryGetValue(mainManager, out scope))
				return null;
			return scope;
		}

		/// <summary>
		/// True while any thread has a scope open on the main manager.
		/// </summary>
		public static bool IsInvolvedInTransaction(VallaraMainManager mainManager)
		{
			lock (_openScopeCounts)
			{
				int count;
				return _openScopeCounts.TryGetValue(mainManager, out count) && count > 0;
			}
		}

		public static object UnCloneValue(object val)
		{
			return VallaraTransactionContext.UnCloneValue(val);
		}

		#endregion

		#region Properties

		public VallaraMainManager MainManager
		{
			get { return _mainManager; }
		}

		public VallaraTransactionScope ParentScope
		{
			get { return _parentScope; }
		}

		public bool IsNested
		{
			get { return _parentScope != null; }
		}

		public bool IsIsolated
		{
			get { return _isIsolated; }
		}

		/// <summary>
		/// Set once the scope has committed: it takes no more changes.
		/// </summary>
		public bool IsLocked
		{
			get { return _isLocked; }
		}

		internal VallaraTransactionContext Context
		{
			get { return _context; }
		}

		public VallaraObjectBuilder Builder
		{
			get { return _context.Builder; }
		}

		public int ModifiedObjectsCount
		{
			get { return _context.ModifiedObjectsCount; }
		}

		/// <summary>
		/// Raised on each change that may alter relation values read in this scope.
		/// </summary>
		internal long Tick
		{
			get { return _tick; }
		}

		internal void IncrementTick()
		{
			_tick++;
		}

		/// <summary>
		/// Committing the same transaction again: inserts become updates and deletes may find nothing.
		/// </summary>
		public bool TolerantRetry { get; set; }

		/// <summary>
		/// Support transaction: rows that are already there or already gone are skipped.
		/// </summary>
		public bool TolerantSkip { get; set; }

		public bool IsForRemoteOperations
		{
			get { return Builder.IsForRemoteOperations; }
		}

		public void SetForRemoteOperations()
		{
			Builder.SetForRemoteOperations();
		}

		/// <summary>
		/// Set for a client replication transaction; the stamps then come from the server.
		/// </summary>
		public IPrinoraClientTransactionHelper ClientTransactionHelper { get; set; }

		public bool IsClientTransaction
		{
			get { return ClientTransactionHelper != null; }
		}

		public VallaraTimestamp ReplicationStamp { get; set; }

		#endregion

		#region Operations

		internal VallaraBaseObject.StateEnum GetTransactionState(PrinoraContext context, VallaraBaseObject bizlogInstance)
		{
			return _context.GetTransactionState(context, bizlogInstance);
		}

		internal void UpdateFromNestedScope(VallaraTransactionScope nestedScope)
		{
			_context.UpdateFromNestedContext(nestedScope._context, nestedScope.IsIsolated);
			IncrementTick();
		}

		/// <summary>
		/// Collections of partial instances read in this scope are dropped from the cache when it ends.
		/// </summary>
		internal void RegisterCollectionReferenceWithPartialInstances(VallaraCollectionReference colRef)
		{
			if (_partialCollectionReferences == null)
				_partialCollectionReferences = new List<VallaraCollectionReference>();
			_partialCollectionReferences.Add(colRef);
		}

		/// <summary>
		/// Validates and commits; errors go to the container. Returns true when accepted.
		/// </summary>
		public bool Commit(VallaraErrorContainer errors, bool acceptWarnings)
		{
			if (_isLocked)
				throw new VallaraException("The transaction scope is locked.");
			bool accepted = _context.Commit(null, errors, acceptWarnings);
			if (accepted)
				_isLocked = true;
			return accepted;
		}

		public bool Commit(VallaraErrorContainer errors)
		{
			return Commit(errors, true);
		}

		/// <summary>
		/// Commits, throwing the errors when they are not accepted.
		/// </summary>
		public void Commit()
		{
			VallaraErrorContainer errors = new VallaraErrorContainer();
			if (!Commit(errors, true))
				throw new VallaraException(errors);
		}

		public void Dispose()
		{
			if (_disposed)
				return;
			_disposed = true;

			if (_currentScopes != null && GetScope(_mainManager) == this)
			{
				if (_parentScope != null)
					_currentScopes[_mainManager] = _parentScope;
				else
					_currentScopes.Remove(_mainManager);
			}
			lock (_openScopeCounts)
			{
				int count;
				if (_openScopeCounts.TryGetValue(_mainManager, out count))
				{
					if (count <= 1)
						_openScopeCounts.Remove(_mainManager);
					else
						_openScopeCounts[_mainManager] = count - 1;
				}
			}

			if (_partialCollectionReferences != null)
			{
				foreach (VallaraCollectionReference colRef in _partialCollectionReferences)
					colRef.Release();
				_partialCollectionReferences = null;
			}
			Builder.MappingContext.OnScopeDisposed(this);
			if (_context.Scope == this)
				_context.Scope = null;
		}

		#endregion

		public override string ToString()
		{
			return "scope#" + _id + "(" + (IsNested ? "nested" : "top") + (_isIsolated ? ", isolated" : "") + ")";
		}
	}
}

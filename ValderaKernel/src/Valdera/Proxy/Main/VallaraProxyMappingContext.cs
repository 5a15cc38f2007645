/*
 * Tracks which remote objects a proxy-side transaction builder has created, changed or deleted, so
 * they can be sent to the server in one submit. Each remote key maps to an ObjectInfo holding the
 * edited instance and its state. An ordered key list, an unordered key set and per-factory key
 * lists are kept in step, and Submit walks the ordered list in order. Add, Update, Delete and
 * CloneForEdit move keys between states. Nested contexts merge into their parent through
 * UpdateFromNestedMappingContext. PatchCollection and PatchRemoteKeys overlay pending changes on
 * query results that were loaded before those changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Remoting;

namespace Valdera.Proxy.Main
{
	[DebuggerDisplay("ProxyMappingContext #{_id}, {ModifiedObjectsCount} modifications")]
	public sealed class VallaraProxyMappingContext : VallaraBaseMappingContext
	{
		/// <summary>
		/// _id only feeds the debugger display, while the builder gets a separate nonzero id from
		/// _allocateBuilderId. All four tracking collections start empty and must change together.
		/// </summary>
		internal VallaraProxyMappingContext(PrinoraRelay relay, VallaraObjectBuilder builder) : base(builder)
		{
			_id               = _nextId++;

			_relay  = relay;
			_map    = new VallaraHashtable();
			_modifiedKeys = new VallaraArrayList();
			_unorderedModifiedKeys = new Dictionary<VallaraRemoteKey, bool>();
			_modifiedKeysByFactory = new Dictionary<VallaraBaseObject.Factory, List<VallaraRemoteKey>>();

			Builder.Id = _allocateBuilderId();
		}

		/// <summary>
		/// Assumes the parent of a proxy context is itself a proxy context; any other parent type
		/// makes this cast throw.
		/// </summary>
		internal VallaraProxyMappingContext ParentMappingContext
		{
			get
			{
				return (VallaraProxyMappingContext) base.ParentMappingContext;
			}
		}

		/// <summary>
		/// Counts the ordered key list, which Submit turns into one builder data entry per key.
		/// </summary>
		public override int ModifiedObjectsCount
		{
			get
			{
				return _modifiedKeys.Count;
			}
		}

// CreateObject 
// --------------------------------------------------

		public override VallaraTransactable CreateObject(VallaraInterface interf)
		{
			// The new instance is only initialised against this builder; it is not put in _map,
			// and is tracked only once Add is called on it.
			VallaraBaseObject.Factory factory  = _relay.FindProxyFactory(interf.Name);
			VallaraBaseObject         instance = factory.NewInstance(_relay.VallaraMainManager);

			instance.Init(_relay, null, Builder);
			return instance;
		}

		#region MemoryMgr
// LookupEditClone (PRINORA ONLY)
// ---------------------------------------------------------------

		internal override VallaraTransactable LookupEditClone(PrinoraContext context, VallaraTransactable objToClone)
		{
			// Manager and root objects are shared and returned unchanged. Any other object gets
			// the clone this context already holds for its key, or null when there is none or it
			// is Deleted or Forgotten. Unlike CloneForEdit, this never creates a clone.
			VallaraBaseObject proxyObject = ( VallaraBaseObject ) objToClone;
			if ( proxyObject.GetFactory().IsManager || proxyObject.GetFactory().IsRoot )
			{
				return proxyObject;
			}
			VallaraRemoteKey key = proxyObject.RemoteKey;
			ObjectInfo info = GetObjectInfo( key );
			if ( info == null || info.State == StateEnum.Deleted || info.State == StateEnum.Forgotten )
				return null;
			return info.Instance;
		}
// CloneForEdit 
// ---------------------------------------------------------------

		public override VallaraTransactable CloneForEdit(VallaraTransactable objToClone)
		{
			// Builds a lazily evaluated context just for this call; the using block disposes it
			// once the clone is returned.
			using(PrinoraContext context = PrinoraContext.FromLazyScopeEvaluator())
			{
				return CloneForEdit(context, objToClone);
			}
		}
		
		internal override VallaraTransactable CloneForEdit(PrinoraContext context, VallaraTransactable objToClone)
		{
			// A new object made by this same builder is already editable here, so it is returned
			// as it is. A new object from another builder falls through and is cloned by key.
			if (objToClone.IsNew)
			{
				if (objToClone.ObjectBuilder == Builder)
				{
					return objToClone;
				}
			}

			VallaraBaseObject        objectToClone = ( VallaraBaseObject ) objToClone;
			VallaraRemoteKey         key           = objectToClone.RemoteKey;
			ObjectInfo           info          = GetObjectInfo(key);

			// cloned already
			if (info != null)
			{
				if (info.State == StateEnum.Deleted || info.State == StateEnum.Forgotten)
					throw new VallaraException("invalid attempt to clone deleted object: " + key);
				return info.Instance;
			}
			else
			{
				// Borrows the object's own scope when the context has none, so the parent walk
				// below has a starting scope.
				if (!context.CanReturnScope)
					context.SetScope(objectToClone.Context.ScopeToUse);
				VallaraTransactionScope parentScope = context.Scope.ParentScope;
				info = null;
				// The walk climbs parent scopes and stops at the first isolated one. The first
				// parent context holding the key supplies the instance to clone, so the edit
				// starts from that parent's pending values rather than from the object passed in.
				while (parentScope != null)
				{
					if (parentScope.IsIsolated)
						break;
                    VallaraProxyMappingContext proxyMappingContext = (VallaraProxyMappingContext)parentScope.Context.Builder.MappingContext;
					if ((info = proxyMappingContext.GetObjectInfo(key)) != null)
					{
						// on reutilise des objets pour les versions en scope
						objectToClone = info.Instance;
						break;
					}
					parentScope   = parentScope.ParentScope;
				}
				VallaraTransactionScope currentScope = VallaraTransactionScope.GetScope(objectToClone.MainManager);
				VallaraBaseObject clone           = objectToClone.GetFactory().NewInstance(this, objectToClone);
				info                          = new ObjectInfo(key, clone, StateEnum.UpToDate);
				// Inside a scope, a clone whose key is null is returned without being recorded in
				// _map. In every other case it is stored as UpToDate.
				if(null != currentScope && null == key)
				{
				}
				else
				{
					_map[key]                     = info;
				}
				// The first object cloned or added becomes PrimaryObject. Submit returns it, and
				// reports errors against it when no better object is known.
				if (PrimaryObject == null)
					PrimaryObject = clone;
				return clone;
			}
		}
		#endregion

// AddObject 
// --------------------------------------------------

		public override void Add(VallaraTransactable obj, VallaraTransactable nextObj)
		{
			// Moves the key so it sits just before nextObj's key, so Submit sends it first.
			// Example: with list [A, B, N], Add appends K to give [A, B, N, K]; K is removed, N is
			// found at index 2, and K is inserted there to give [A, B, K, N]. nextObj must already
			// be in the list.
			Add(obj);
			if (nextObj != null)
			{
				VallaraRemoteKey key = obj.RemoteKey;
				_modifiedKeys.Remove(key);
				int index = _modifiedKeys.IndexOf(nextObj.RemoteKey);
				VallaraCore.Assert(index >= 0);
				_modifiedKeys.Insert(index, key);
			}
		}

// UpdateObject 
// --------------------------------------------------

		public override void Update(VallaraTransactable obj)
		{
			// The instance must belong to this context, or the assertion fails.
			VallaraBaseObject proxyInstance = (VallaraBaseObject) obj;
			proxyInstance.AssertProxyLayer();
			VallaraCore.Assert(proxyInstance.ProxyContext.MappingContext == this);
			VallaraRemoteKey  key = proxyInstance.RemoteKey;
			ObjectInfo    info = GetObjectInfo(key);

			if (info != null)   // 1 is already known by current ProxyMappingContext
			{
				if (proxyInstance != info.Instance)
					throw new VallaraException("cannot update object: identity was modified: " + key);
				// Only UpToDate becomes Modified. A Created object stays Created, so Submit still
				// sends a create for it.
				if (info.State == StateEnum.UpToDate)
					info.State = StateEnum.Modified;
				else if (info.State == StateEnum.Deleted || info.State == StateEnum.Forgotten)
					throw new VallaraException("cannot update deleted object: " + key);
			}
			else  // 2 is not already known by current ProxyMappingContext
			{
				// An untracked key must exist on the relay before it can be recorded as Modified.
				if (_relay.GetProxy(key, true) == null)
					throw new VallaraException("cannot update object: identity does not exist " + key);
				info = new ObjectInfo(key, proxyInstance, StateEnum.Modified);
				_map[key] = info;
			}
            // The key is appended only on its first change, so its position reflects the first
            // change made.
            if (!_unorderedModifiedKeys.ContainsKey(key))
			    _addModifiedKey(key, proxyInstance.GetFactory());
		}

// DeleteObject 
// --------------------------------------------------

		internal override void Delete(PrinoraContext context, VallaraTransactable transactable, VallaraTransactable nextTransactable, bool skipHistoryManagement)
		{
			VallaraBaseObject proxyInstance = (VallaraBaseObject) transactable;

			proxyInstance.AssertProxyLayer();
			VallaraBaseObject.ProxyContextClass proxyContext = proxyInstance.ProxyContext;

			// Clone Managed Instance of MappingContext is needed for remote staff
			if(proxyInstance.ProxyContext.MappingContext != this)
			{
				proxyInstance = (VallaraBaseObject) CloneForEdit( proxyInstance );
			}

			VallaraCore.Assert(proxyInstance.ProxyContext.MappingContext == this);
			VallaraRemoteKey key = proxyInstance.RemoteKey;
			ObjectInfo info = GetObjectInfo(key);
            bool addOrRemove = false;
            bool addDuringPrinoraBack = false;

			if (info != null) // 1 is already known by current ProxyMappingContext
			{
				if (proxyInstance != info.Instance)
					throw new VallaraException("cannot delete object: identity was modified: " + key);
				// UpToDate or Modified becomes Deleted and keeps its instance. Created becomes
				// Forgotten with a null instance, because it never reached the server and nothing
				// needs sending. A second delete throws.
				if (info.State == StateEnum.UpToDate || info.State == StateEnum.Modified)
				{
					info.Update(info.Instance, StateEnum.Deleted);
                    addDuringPrinoraBack = true;
				}
				else if (info.State == StateEnum.Created)
					info.Update(null, StateEnum.Forgotten);
				else
					throw new VallaraException("cannot delete object twice: " + key);
			}
			else              // 2 is not already known by current ProxyMappingContext
			{
				if (_relay.GetProxy(key, true) == null)
					throw new VallaraException("cannot delete object: identity does not exist " + key);
				info = new ObjectInfo(key, proxyInstance, StateEnum.Deleted);
				_map[key] = info;
				addDuringPrinoraBack = true;
			}

			// A Forgotten key is removed from the ordered list, the key set and the factory lists,
			// so Submit skips it. Its ObjectInfo stays in _map, so a later Add of the same key
			// turns it back into Created.
			if (info.State == StateEnum.Forgotten)
				addOrRemove = true;

			if (addDuringPrinoraBack && !_unorderedModifiedKeys.ContainsKey(key))
			{
				_addModifiedKey(key, proxyInstance.GetFactory());
                _map[key] = info;
            }
			else if (addOrRemove && _unorderedModifiedKeys.ContainsKey(key))
			{
                UnregisterKey<VallaraRemoteKey>(proxyInstance.GetFactory(), key, _modifiedKeys, _unorderedModifiedKeys, _modifiedKeysByFactory);
            }
		}


// Submit 
// --------------------------------------------------
		public override ICollection ModifiedObjects
		{
			// Returns the live ordered list itself, not a copy.
			get
			{
				return _modifiedKeys;
			}
		}

		public override VallaraTransactable Submit(VallaraErrorContainer errorContainer, bool acceptWarnings)
		{
			// If the primary object is still Created, its key is rebuilt with MakeRemoteKey(false)
			// and renamed in every tracking collection before any data is built.
			_fixObjInfo((VallaraBaseObject) PrimaryObject);

			List<VallaraBaseObject> deletedInstances;
			VallaraRemoteBuilderData[] data = null;
			try
			{
				// Any failure while building data goes into errorContainer and returns null
				// without calling the server. It is attributed to the exception's ExtraData object
				// when that is a VallaraBaseObject, otherwise to PrimaryObject.
				data = _getRemoteBuilderData(out deletedInstances);
			}
			catch ( VallaraException exc )
			{
				errorContainer.AddError(exc.ExtraData as VallaraBaseObject ?? PrimaryObject, (string)null, VallaraException.GetFullMessage(exc));
				return null;
			}
#pragma warning disable 618
			catch ( Exception exc )
			{
				errorContainer.AddError(PrimaryObject, (string)null, VallaraException.GetFullMessage(exc));
				return null;
			}
#pragma warning restore 618

			if ( _relay.SubmitTransaction(Builder, data, errorContainer, acceptWarnings) )
			{
				// all actions on the server succeeded -> "forget" the objects
                foreach (VallaraBaseObject instance in deletedInstances)
				{
                    VallaraBaseObject clonedFrom = instance.Context.ClonedFrom ?? instance;
					clonedFrom.ProxyContext.SetIsDeleted();
				}
				return PrimaryObject;
			}
			else
				return null;
		}

// Rollback 
// --------------------------------------------------

		internal override void OnScopeDisposed(VallaraTransactionScope scope)
		{
			base.OnScopeDisposed(scope);
			// Only the outermost scope resets the tracked instances; entries with a null instance,
			// such as Forgotten ones, are skipped.
			if (!scope.IsNested)
			{
				foreach (ObjectInfo info in _map.Values)
				{
					if (info.Instance != null)
						info.Instance.ProxyContext.ResetMappingContext();
				}
			}
		}

		protected override VallaraBaseMappingContext CreateMappingContext(VallaraObjectBuilder builder)
		{
			// Nested contexts share this context's relay.
			return new VallaraProxyMappingContext(_relay, builder);
		}

		internal override void UpdateFromNestedMappingContext(VallaraBaseMappingContext nestedMappingCtx, bool isolatedMode)
		{
			// The argument is the nested context being merged, and this is the context receiving
			// its changes. Forgotten keys are skipped because they were created and deleted inside
			// the nested context.
			VallaraProxyMappingContext parentPMC = (VallaraProxyMappingContext) nestedMappingCtx;
 	            
			foreach (VallaraRemoteKey key in parentPMC._modifiedKeys)
			{
				ObjectInfo parentInfo = (ObjectInfo) parentPMC._map[key];
				if (parentInfo.State == StateEnum.Forgotten)
					continue;
				ObjectInfo objInfo = (ObjectInfo) _map[key];
				// In isolated mode, nested creations are dropped, and so are nested deletions of
				// objects this context never tracked.
				if (isolatedMode)
				{
					if (parentInfo.State == StateEnum.Created)
					{
						continue; // child created, discard in isolated mode
					}
					if (parentInfo.State == StateEnum.Deleted && objInfo == null)
					{
						continue; // child deleted, discard in isolated mode
					}
				}

                _addModifiedKey(key, parentInfo.Instance.GetFactory());
				// For a key already tracked here, the nested values are copied in, and only a
				// Deleted state is adopted. For example, an UpToDate entry here merged with a
				// Modified nested entry gets the new values but stays UpToDate. An untracked key
				// takes over the nested ObjectInfo object itself.
				if (objInfo != null)
				{
                    // copy context value whatever the state of parent's children
                    objInfo.Instance.Context.CopyContextValues(parentInfo.Instance.Context);
					
					if (parentInfo.State == StateEnum.Deleted || parentInfo.State == StateEnum.Forgotten)
					{
						objInfo.State = parentInfo.State;
					}
				}
				else
				{
					if (PrimaryObject == null)
						PrimaryObject = parentInfo.Instance;
					_map[key] = parentPMC._map[key];
				}
			}
		}
		#region MemoryMgr
		/// <summary>
		/// Holds the tracked instance and state for one remote key. The key never changes; the
		/// instance becomes null once the object is Forgotten.
		/// </summary>
		internal class ObjectInfo
		{
			private readonly VallaraRemoteKey   _key;
			private          VallaraBaseObject  _instance;
			private          StateEnum      _state;

			internal ObjectInfo(VallaraRemoteKey key, VallaraBaseObject proxyInstance, StateEnum state)
			{
				_key          = key;
				_instance     = proxyInstance;
				_state        = state;
			}

			internal VallaraRemoteKey Key
			{
				get
				{
					return _key;
				}
			}

			internal VallaraBaseObject Instance
			{
				get
				{
					return _instance;
				}
			}

			internal StateEnum State
			{
				get
				{
					return _state;
				}
				set
				{
					_state = value;
				}
			}

			internal void Update(VallaraBaseObject proxyInstance, StateEnum state)
			{
				_instance  = proxyInstance;
				_state     = state;
			}
		}


		/// <summary>
		/// The five tracking states. The code compares against these static instances, and ToString
		/// gives the label.
		/// </summary>
		internal sealed class StateEnum : VallaraEnum
		{
			internal static readonly StateEnum UpToDate = new StateEnum(1, delegate() { return "UpToDate"; });
			internal static readonly StateEnum Created = new StateEnum(2, delegate() { return "Created"; });
			internal static readonly StateEnum Modified = new StateEnum(3, delegate() { return "Modified"; });
			internal static readonly StateEnum Deleted = new StateEnum(4, delegate() { return "Deleted"; });
			internal static readonly StateEnum Forgotten = new StateEnum(5, delegate() { return "Forgotten"; });
			
			private StateEnum(int i, VallaraStringResourceDelegate resourceDelegate)
				: base(i, resourceDelegate)
			{
			}
			
			public override String ToString()
			{
				return Label;
			}
		}
		#endregion MemoryMgr
		/// <summary>
		/// Per-process counter that supplies _id for the debugger display.
		/// </summary>
		private static int _nextId;
		private        int _id;

		private readonly PrinoraRelay               _relay;
		/// <summary>
		/// Every key in _modifiedKeys is also a key in _map. _unorderedModifiedKeys holds the same
		/// keys for fast membership tests, and _modifiedKeysByFactory groups them for patching.
		/// Keys are renamed or removed in all of these together.
		/// </summary>
		private readonly VallaraHashtable           _map; // map remote key and ObjectInfo
		private readonly VallaraArrayList           _modifiedKeys; // points in _map
        private Dictionary<VallaraRemoteKey, bool> _unorderedModifiedKeys;
        private Dictionary<VallaraBaseObject.Factory, List<VallaraRemoteKey>> _modifiedKeysByFactory;

		/// <summary>
		/// A null result means this context has never touched the key.
		/// </summary>
		internal ObjectInfo GetObjectInfo(VallaraRemoteKey key)
		{
			return (ObjectInfo) _map[key];
		}

		/// <summary>
		/// Edits an already loaded collection in place. Deleted and Forgotten instances are
		/// removed. Created and Modified instances are added when absent and when the collection
		/// accepts them. A Modified instance already present is left in place. The method returns
		/// at once when NeedsPatch reports nothing to patch.
		/// </summary>
		internal void PatchCollection(VallaraCollection coln)
		{
			VallaraBaseObject.Factory factory = (VallaraBaseObject.Factory) coln.ElementDomain;
			if (!NeedsPatch(-1, factory))
				return;

            foreach (VallaraRemoteKey key in GetReadOnlyModifiedObjectsByFactory<VallaraRemoteKey>(factory, _modifiedKeysByFactory))
			{
				ObjectInfo info = GetObjectInfo(key);
				if (!info.Instance.GetFactory().IsAssignableFrom(factory))
					continue;
				if (info.State == StateEnum.Deleted || info.State == StateEnum.Forgotten)
				{
					if (coln.Contains(info.Instance))
						coln.Remove(info.Instance);
				}
				else if (info.State == StateEnum.Created || info.State == StateEnum.Modified)
				{
					if (!coln.Contains(info.Instance))
					{
						if (coln.Accepts(info.Instance))
							coln.Add(info.Instance);
					}
				}
			}
		}
		
		/// <summary>
		/// Works on keys rather than instances. Deleted and Forgotten keys leave both the
		/// collection and remoteKeysToAdd. Created keys are queued when they match the restriction.
		/// A Modified key leaves the collection when it no longer matches, or is queued when it is
		/// absent but now matches.
		/// </summary>
		internal void PatchRemoteKeys(VallaraBaseObject.Factory factory, VallaraRemoteCollection collectionToPatch, VallaraExpression[] sortExpressions, List<VallaraRemoteKey> remoteKeysToAdd)
		{
			if (!NeedsPatch(-1, factory))
				return;
			
			List<VallaraRemoteKey> remoteKeysToRemove = new List<VallaraRemoteKey>();
			// The ArrayList copies the values, so membership tests see the collection as it was
			// before the RemoveKey calls inside the loop.
			ArrayList remote = new ArrayList(collectionToPatch.Values);

            foreach (VallaraRemoteKey key in GetReadOnlyModifiedObjectsByFactory<VallaraRemoteKey>(factory, _modifiedKeysByFactory))
			{
				ObjectInfo info = GetObjectInfo(key);
				if (!info.Instance.GetFactory().IsAssignableFrom(factory))
					continue;
				if (info.State == StateEnum.Deleted || info.State == StateEnum.Forgotten)
				{
					if (remote.Contains(key))
						collectionToPatch.RemoveKey(key);
					if (remoteKeysToAdd.Contains(key))
						remoteKeysToAdd.Remove(key);
				}
				else if (info.State == StateEnum.Created)
				{
					if (!remote.Contains(key) && !remoteKeysToAdd.Contains(key))
					{
						if (VallaraCollection.Matches(info.Instance, sortExpressions, collectionToPatch.RestrictingValues))
							remoteKeysToAdd.Add(key);
					}
				}
				else if (info.State == StateEnum.Modified)
				{
					if (remote.Contains(key))
					{
						if (!VallaraCollection.Matches(info.Instance, sortExpressions, collectionToPatch.RestrictingValues))
							remoteKeysToRemove.Add(key);
					}
					else
					{
						if (remoteKeysToAdd.Contains(key))
						{
							// do nothing
						}
						else
						{
							if (VallaraCollection.Matches(info.Instance, sortExpressions, collectionToPatch.RestrictingValues))
								remoteKeysToAdd.Add(key);
						}
					}
				}
			}
			// Removals of Modified keys are collected during the loop and applied in one batch
			// afterwards.
			if (remoteKeysToRemove.Count > 0)
				collectionToPatch.RemoveKeys(remoteKeysToRemove);
		}

		private ObjectInfo _getObjectInfoAtIndex(int i)
		{
			return GetObjectInfo((VallaraRemoteKey) _modifiedKeys[i]);
		}

		internal bool IsValid(VallaraRemoteKey key)
		{
			// An untracked key counts as valid, because this context holds no pending deletion for
			// it.
			ObjectInfo info = GetObjectInfo(key);
			if (info == null)
				return true;
			else
			{
				if (info.State == StateEnum.Deleted || info.State == StateEnum.Forgotten)
					return false;
				else
					return true;
			}
		}
		
		internal bool NeedsRefresh(VallaraRemoteKey key)
		{
			// True only for a tracked key still UpToDate. Untracked keys and keys with any pending
			// change return false.
			ObjectInfo info = GetObjectInfo(key);
			if (info == null)
				return false;
			else
			{
				if (info.State == StateEnum.UpToDate)
					return true;
				else
					return false;
			}
		}

		public void Add(VallaraTransactable obj)
		{
			VallaraBaseObject proxyInstance = (VallaraBaseObject) obj;
			proxyInstance.AssertProxyLayer();
			VallaraBaseObject.ProxyContextClass context = proxyInstance.ProxyContext;
			// Only an object owned by this context, and not a clone, may be added.
			VallaraCore.Assert(context.MappingContext == this);
			VallaraCore.Assert(context.ClonedFrom == null);
			if (PrimaryObject == null)
				PrimaryObject = proxyInstance;
			VallaraRemoteKey key;
			// Outside any scope a fresh key is built; inside a scope the object's current key is
			// used.
			if(null == VallaraTransactionScope.GetScope(proxyInstance.MainManager))
				key = context.MakeRemoteKey();
			else
			{
				key = proxyInstance.RemoteKey;
			}
			ObjectInfo info = GetObjectInfo(key);
			if (info != null)
			{
				// Adding a key that is still live throws a primary-key conflict. A Forgotten key
				// becomes Created again. A Deleted key becomes Modified, so the row that already
				// exists on the server is updated rather than recreated.
				if (info.State == StateEnum.Created || info.State == StateEnum.UpToDate || info.State == StateEnum.Modified)
					throw new VallaraException(VallaraMetaStrings.CouldNotAddObjectPKConflict(info.Instance, proxyInstance));
				if (info.State == StateEnum.Forgotten)
					info.Update(proxyInstance, StateEnum.Created);
				else if (info.State == StateEnum.Deleted)
					info.Update(proxyInstance, StateEnum.Modified);
				else
					throw new VallaraException("bad state: " + info.State);
			}
			else
			{
				// Unless the factory uses GUID keys, a non-transient key that already exists on
				// the relay is rejected.
				if(!proxyInstance.GetFactory().UseGuidAsPK)
				{
					if(!key.IsTransient && _relay.GetProxy(key, true) != null)
						throw new VallaraException("cannot add object: conflict with existing key " + key);
				}
				info = new ObjectInfo(key, proxyInstance, StateEnum.Created);
				_map[key] = info;
			}
			if (!_unorderedModifiedKeys.ContainsKey(key))
			    _addModifiedKey(key, proxyInstance.GetFactory());
		}

		internal void AutoAddUpdate(VallaraBaseObject proxyInstance, bool primKeyChanged)
		{
			// A null key is ignored. A primary-key change renames the entry only while it is
			// Created. Otherwise Update runs for a key not yet modified, or for one that is
			// tracked but still UpToDate; keys already Created, Modified or Deleted are left
			// alone, which avoids Update's throw on Deleted.
			VallaraRemoteKey key = proxyInstance.RemoteKey;
			if(key != null)
			{
				if(primKeyChanged)
					_fixObjInfo(proxyInstance);
				else
				{
		            if (!_unorderedModifiedKeys.ContainsKey(key))
						Update(proxyInstance);
					else
					{
						ObjectInfo info = GetObjectInfo(key);
						if(info.State == StateEnum.UpToDate)
							Update(proxyInstance);
					}
				}
			}
		}

		private void _addModifiedKey(VallaraRemoteKey key, VallaraBaseObject.Factory factory)
		{
            // Delegates to the base helper so the list, the key set and the factory lists change
            // together.
            base.AddModifiedKey<VallaraRemoteKey>(key, factory, _modifiedKeys, _unorderedModifiedKeys, _modifiedKeysByFactory);
		}

		private void _fixObjInfo(VallaraBaseObject proxyInstance)
		{
			_updateRemoteKey(proxyInstance.RemoteKey, proxyInstance.ProxyContext.MakeRemoteKey(false), StateEnum.Created);
		}

		/// <summary>
		/// Renames a key everywhere while keeping its index in the ordered list, so the submit
		/// order is unchanged. oldKey must be tracked and listed. A null stateFilter renames
		/// whatever the state is. The key set's Add throws if newKey is already present.
		/// </summary>
		private void _updateRemoteKey(VallaraRemoteKey oldKey, VallaraRemoteKey newKey, StateEnum stateFilter)
		{
			ObjectInfo info = GetObjectInfo(oldKey);
			if (stateFilter != null && info.State != stateFilter)
				return;

			int i = _modifiedKeys.IndexOf(oldKey);
			_map.Remove(oldKey);
			ObjectInfo newInfo = new ObjectInfo(newKey, info.Instance, info.State);
			_map[newKey] = newInfo;
			_modifiedKeys[i] = newKey;
			info.Instance.ProxyContext.FixRemoteKey(newKey);

            VallaraBaseObject.Factory factory = info.Instance.GetFactory();
            List<VallaraRemoteKey> writable = GetWritableModifiedObjectsByFactory<VallaraRemoteKey>(factory, true, _modifiedKeysByFactory);
            writable.Remove(oldKey);
            writable.Add(newKey);

            _unorderedModifiedKeys.Remove(oldKey);
            _unorderedModifiedKeys.Add(newKey, true);
		}

		internal void FixKeys(VallaraHashtable keyMap)
		{
			// keyMap maps each old key to its new key, and every entry is renamed regardless of
			// state.
			foreach (VallaraRemoteKey key in keyMap.Keys)
			{
				_updateRemoteKey(key, (VallaraRemoteKey) keyMap[key], null);
			}
		}
		
		internal void AddIfNew(VallaraRemoteKey remoteKey, VallaraBaseObject.Factory factory)
		{
			// Only records the key as modified; no ObjectInfo is created here.
			_addModifiedKey(remoteKey, factory);
		}
		
		/// <summary>
		/// UpToDate and Forgotten have no server action, so either one left in the ordered list
		/// makes Submit report an error.
		/// </summary>
		private static VallaraRemoteBuilderData.ActionEnum _stateToAction(StateEnum state)
		{
			if (state == StateEnum.Created)
				return VallaraRemoteBuilderData.ActionEnum.Create;
			else if (state == StateEnum.Modified)
				return VallaraRemoteBuilderData.ActionEnum.Update;
			else if (state == StateEnum.Deleted)
				return VallaraRemoteBuilderData.ActionEnum.Delete;
			else
				throw new VallaraException("bad state: " + state);
		}
		
		private VallaraRemoteBuilderData[] _getRemoteBuilderData(out List<VallaraBaseObject> deletedInstances)
		{
            deletedInstances = new List<VallaraBaseObject>();
			// data[i] always corresponds to _modifiedKeys[i], which preserves the submit order.
			VallaraRemoteBuilderData[] data = new VallaraRemoteBuilderData[_modifiedKeys.Count];

			for (int i = 0; i < _modifiedKeys.Count; i++)
			{
				ObjectInfo info = _getObjectInfoAtIndex(i);
				VallaraRemoteBuilderData.ActionEnum action = _stateToAction(info.State);
				if (action == VallaraRemoteBuilderData.ActionEnum.Delete)
					deletedInstances.Add(info.Instance);
				data[i] = info.Instance.ProxyContext.GetRemoteBuilderData(action);
			}

			return data;
		}
		
		internal VallaraBaseObject LookupProxy(VallaraRemoteKey remoteKey)
		{
			// Returns null for untracked keys and for Deleted or Forgotten ones, so callers fall
			// back or treat the object as gone.
			ObjectInfo info = GetObjectInfo(remoteKey);
			if (info == null)
				return null;
			else if (info.State == StateEnum.Deleted || info.State == StateEnum.Forgotten)
				return null;
			else
			{
				VallaraCore.Assert(info.Instance != null);
				return info.Instance;
			}
		}

		#region Builder ID
		// unique id per builder
		private static int _allocateBuilderId()
		{
			// The lock on the type serialises allocation across every context.
			lock(typeof(VallaraProxyMappingContext))
			{
				++_lastBuilderId;
				// Zero is skipped so no builder gets id 0. In the default unchecked context the
				// counter wraps from int.MaxValue to int.MinValue, counts up through the
				// negatives, and jumps from 0 to 1.
				if (_lastBuilderId == 0)
					++_lastBuilderId;	// zero is reserved
				return _lastBuilderId;
			}
		}
		/// <summary>
		/// Shared by every instance and changed only under the lock in _allocateBuilderId.
		/// </summary>
		private static int _lastBuilderId;
		#endregion Builder ID
	}
}

/*
 * Tracks, for an editing context, which objects were changed and which object factories those
 * changes touched, using a tick counter that grows with every modification. Clone builds a nested
 * context through the subclass's CreateMappingContext and links it to this one as its parent.
 * MarkFactoryAsModified stamps a factory and its ancestors with a fresh tick, and NeedsPatch
 * compares a caller's remembered tick against that stamp. The generic helpers keep three
 * collections in step for subclasses: an ordered key list, a dictionary used as a set, and
 * per-factory key lists.
 */
using System.Collections;
using System.Collections.Generic;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta
{
	public abstract class VallaraBaseMappingContext : IVallaraMappingContext
	{
		private readonly VallaraObjectBuilder _builder;
		private VallaraBaseObject _primaryObject;
		/// <summary>
		/// Maps each factory to the tick of the most recent modification that reached it, directly
		/// or through a subclass.
		/// </summary>
		protected Dictionary<VallaraBaseObject.Factory, long> _modifiedFactories = new Dictionary<VallaraBaseObject.Factory, long>();
		protected long _lastModificationTick = 0;

		protected VallaraBaseMappingContext(VallaraObjectBuilder builder)
		{
			_builder = builder;
		}

		internal virtual VallaraBaseMappingContext Clone(VallaraObjectBuilder builder)
		{
			var clone = CreateMappingContext(builder);
			clone.SetParentMappingContext(this);
			return clone;
		}

		protected abstract VallaraBaseMappingContext CreateMappingContext(VallaraObjectBuilder builder);

		private VallaraBaseMappingContext _parentMappingContext;
		internal VallaraBaseMappingContext ParentMappingContext
		{
			get { return _parentMappingContext; }
		}

		protected void SetParentMappingContext(VallaraBaseMappingContext parentMappingContext)
		{
			_parentMappingContext = parentMappingContext;
			// The child starts counting from the parent's tick, so its stamps come after any tick
			// already handed out by the parent instead of restarting at zero.
			_lastModificationTick = parentMappingContext._lastModificationTick;
		}

		internal abstract void UpdateFromNestedMappingContext(VallaraBaseMappingContext nestedMappingCtx, bool isolatedMode);

		protected internal VallaraObjectBuilder Builder
		{
			get
			{
				return _builder;
			}
		}

		internal virtual void OnScopeDisposed(VallaraTransactionScope scope)
		{
		}

		protected internal void MarkFactoryAsModified(VallaraBaseObject.Factory factory)
		{
			// One increment per call, so every factory in the ParentClass chain below gets the
			// same stamp.
			++_lastModificationTick;
			while (factory != null)
			{
				_modifiedFactories[factory] = _lastModificationTick;
				// Walking up ParentClass until null means a change to a subclass also marks each
				// ancestor factory as modified.
				factory = (VallaraBaseObject.Factory) factory.ParentClass;
			}
		}

		protected void ResetModifiedFactories()
		{
			_modifiedFactories.Clear();
		}

		internal bool NeedsPatch(long tick, VallaraBaseObject.Factory factory)
		{
			long factoryModifTick;
			if (_modifiedFactories.TryGetValue(factory, out factoryModifTick))
			{
				// A tick of -1 forces a patch for any recorded factory. For example, with a stored
				// stamp of 5, tick 3 gives true, tick 5 gives false, and -1 gives true. Unrecorded
				// factories always give false.
				if (factoryModifTick > tick || tick == -1)
					return true;
			}
			return false;
		}
	
		public abstract VallaraTransactable CreateObject(VallaraInterface interf);
		internal abstract VallaraTransactable LookupEditClone(PrinoraContext context, VallaraTransactable objToClone);
		internal abstract VallaraTransactable CloneForEdit(PrinoraContext context, VallaraTransactable objToClone);

		public VallaraTransactable PrimaryObject 
		{
			get { return _primaryObject; }
			internal set
			{ 
				// The cast throws InvalidCastException for any VallaraTransactable that is not a
				// VallaraBaseObject.
				_primaryObject = (VallaraBaseObject) value;
			}
		}

		public VallaraTransactable LookupEditClone(VallaraTransactable objToClone)
		{
			// The PrinoraContext built from the object's MainManager lives only for this lookup and is
			// disposed when it returns.
			using (var context = PrinoraContext.FromMainManager(((VallaraBaseObject) objToClone).MainManager))
			{
				return LookupEditClone(context, objToClone);
			}
		}
		public abstract VallaraTransactable CloneForEdit(VallaraTransactable objToClone);
		public abstract void Add(VallaraTransactable obj, VallaraTransactable nextObj);
		public abstract void Update(VallaraTransactable obj);
		internal abstract void Delete(PrinoraContext context, VallaraTransactable obj, VallaraTransactable nextObj, bool skipHistoryManagement);
		public abstract ICollection ModifiedObjects { get; }
		public abstract int ModifiedObjectsCount { get; }
		public abstract VallaraTransactable Submit(VallaraErrorContainer errors, bool acceptWarnings);


		protected void AddModifiedKey<KeyType>(KeyType newKey, VallaraBaseObject.Factory factory, VallaraArrayList orderedModifiedKeys,
				Dictionary<KeyType, bool> unorderedModifiedKeys, Dictionary<VallaraBaseObject.Factory, List<KeyType>> modifiedKeysByFactory)
		{
			// A key already present is ignored entirely, so re-adding it neither moves it in the
			// ordered list nor advances the tick.
			if (unorderedModifiedKeys.ContainsKey(newKey))
				return;
			orderedModifiedKeys.Add(newKey);
			unorderedModifiedKeys.Add(newKey, true);
			MarkFactoryAsModified(factory);
			// The key is filed only under its own factory; ancestors receive just the tick stamp
			// from MarkFactoryAsModified.
			GetWritableModifiedObjectsByFactory(factory, true, modifiedKeysByFactory).Add(newKey);

		}

		protected static IEnumerable<KeyType> GetReadOnlyModifiedObjectsByFactory<KeyType>(VallaraBaseObject.Factory factory,
				Dictionary<VallaraBaseObject.Factory, List<KeyType>> modifiedKeysByFactory)
		{
			List<KeyType> result = new List<KeyType>();
			_appendReadOnlyModifiedKeysByFactory(factory, result, modifiedKeysByFactory);
			return result;
		}
		private static void _appendReadOnlyModifiedKeysByFactory<KeyType>(VallaraBaseObject.Factory factory, List<KeyType> modifiedObjects,
				Dictionary<VallaraBaseObject.Factory, List<KeyType>> modifiedKeysByFactory)
		{
			if (modifiedKeysByFactory.TryGetValue(factory, out var keysForFactory))
				modifiedObjects.AddRange(keysForFactory);
			// Only abstract factories pull in their subclasses' keys, recursively. A concrete
			// factory returns only the keys filed directly under it.
			if (factory.IsAbstract)
			{
				foreach (VallaraBaseObject.Factory childFactory in factory.Subclasses)
					_appendReadOnlyModifiedKeysByFactory(childFactory, modifiedObjects, modifiedKeysByFactory);
			}
		}

		protected static List<KeyType> GetWritableModifiedObjectsByFactory<KeyType>(VallaraBaseObject.Factory factory,
			bool createIfNotExist, Dictionary<VallaraBaseObject.Factory, List<KeyType>> modifiedKeysByFactory)
		{
			if (!modifiedKeysByFactory.TryGetValue(factory, out var keysForFactory))
			{
				// With createIfNotExist false, the result is null rather than a new empty list,
				// and the dictionary is left unchanged.
				if (!createIfNotExist)
					return null;
				keysForFactory = new List<KeyType>();
				modifiedKeysByFactory[factory] = keysForFactory;
			}
			return keysForFactory;
		}

		protected static void UnregisterKey<KeyType>(VallaraBaseObject.Factory factory, KeyType keyToUnregister, VallaraArrayList modifiedKeys,
				Dictionary<KeyType, bool> unorderedModifiedKeys, Dictionary<VallaraBaseObject.Factory, List<KeyType>> modifiedKeysByFactory)
		{
			modifiedKeys.Remove(keyToUnregister);
			unorderedModifiedKeys.Remove(keyToUnregister);
			var keysForFactory = GetWritableModifiedObjectsByFactory(factory, false, modifiedKeysByFactory);
			if (keysForFactory != null)
			{
				keysForFactory.Remove(keyToUnregister);
				// Empty lists are dropped so a factory entry exists only while it holds keys. The
				// factory's tick in _modifiedFactories is left as it was.
				if (keysForFactory.Count == 0)
				{
					modifiedKeysByFactory.Remove(factory);
				}
			}
		}
	}
}

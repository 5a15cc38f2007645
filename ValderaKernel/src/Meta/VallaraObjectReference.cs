using System;
using ubc = Valdera.Kernel.Core;
using ubk = Valdera.Kernel;

namespace Valdera.Kernel.Meta
{
  /**
  An "object reference" is used internally by Vallara to talk about objects when they are
  not loaded themselves, but need to be treated as having a data-like relationship to some
  other thing. An object reference is basically a WeakReference that also contains the source
  cache & factory (for obtaining an object from the map).
  */

  public sealed class VallaraObjectReference : ubc.VallaraObject
  {

    readonly VallaraBaseObject.BizlogContextClass _sourceBizlogContext;
    readonly VallaraBaseObject.BizlogContextClass _targetBizlogContext;
    readonly VallaraBaseObject.Factory _targetFactory;
    readonly long _sourceTransactionTick;
    readonly long _targetTransactionTick;
    readonly ubk.DateTime.VallaraTimestamp _historyValidityTime;
    readonly VallaraProperty _relationProperty;

    internal VallaraObjectReference(
      VallaraBaseObject.BizlogContextClass sourceBizlogContext,
      VallaraBaseObject.Factory targetFactory,
      VallaraBaseObject.BizlogContextClass targetBizlogContext,
      long sourceTick, long targetTick,
      VallaraProperty relationProperty)
    {
      ubc.VallaraCore.Assert(targetFactory != null);

      _sourceBizlogContext = sourceBizlogContext;
      _targetBizlogContext = targetBizlogContext;
      _targetFactory = targetFactory;
      _sourceTransactionTick = sourceTick;
      _targetTransactionTick = targetTick;
      // The current history validity time is captured only when historization is supported.
      // Otherwise MinValue is stored, and IsValid never reads it. This dereferences the source
      // context, so a null source context throws.
      if (sourceBizlogContext.SupportsHistorization)
        _historyValidityTime = _sourceBizlogContext.Cache.HistoryValidityTime;
      else
        _historyValidityTime = ubk.DateTime.VallaraTimestamp.MinValue;

      _relationProperty = relationProperty;
    }

    /// <summary>
    /// true if the score is still valid with the object reference, false otherwise.
    /// </summary>
		/// <remarks>
		/// Mainly, this tests to be certain that the score of the source object is at least
		/// as last recorded by the object reference - which at this point, is only the inheritance
		/// tick.
		/// </remarks>
    internal bool IsValid
    {
      get {

        // Make sure our history validity time is still valid - that nothing has been changed
        // or rolled-back with respect to history. If history is invalid, we cannot check the
        // revision numbers because source of revision numbers has changed.
        if (_sourceBizlogContext.SupportsHistorization)
        {
          // Any change to the cache's history validity time, such as a rollback, invalidates the
          // reference before the ticks are compared, because the ticks would come from a different
          // history.
          if (_historyValidityTime != _sourceBizlogContext.Cache.HistoryValidityTime)
            // history information not consistent, must invalidate
            return false;
        }

        // Now check the source object - need to walk through the source object's
        // definitions, finding the class map for the relation property's factory - the
        // point being if any sub or base class has changed, we need to reload
        if (_sourceTransactionTick != _computeCurrentSourceTransactionTick())
          return false;

        // Now check the target object - just need to look at the mapping of the main factory
        if (_targetTransactionTick != _computeCurrentTargetTransactionTick())
          return false;

        // Everything after this point is valid
        return true;
      }
    }


    /// <summary>Returns the context we use for loading data</summary>
    internal VallaraBaseObject.BizlogContextClass TargetContext
    {
      get
      {
        return _targetBizlogContext;
      }
    }

    #region Helper methods

    /// <summary>
    /// Computes the current "target transaction tick" of this object. That
    /// is, it loads the class map of the target factory from the source cache
    /// and returns its current transaction tick.
    /// </summary>
    /// <returns></returns>
    private long _computeCurrentTargetTransactionTick()
    {
      // The target class map is read from the source cache, not the target context. The factory
      // must have a class map there for this call to succeed.
      VallaraClassMap classMap
        = _sourceBizlogContext.Cache.GetClassMap(_targetFactory);
      return classMap.TransactionTick;
    }

    /// <summary>
    /// Computes the current "source transaction tick" of this object. That
    /// is, it walks up the "inheritance chain" of objects of the same factory
    /// hierarchy as the "relation property"'s factory, loads the class map for each,
    /// and comparse the transaction ticks for each class map.
    /// </summary>
    /// <returns>the current transaction tick for the object at the source of the reference</returns>
    private long _computeCurrentSourceTransactionTick()
    {
      return ComputeSourceTransactionTick(_sourceBizlogContext, _relationProperty);
    }

    internal static long ComputeSourceTransactionTick(VallaraBaseObject.BizlogContextClass sourceBizlogContext, VallaraProperty relationProperty)
    {
			// Start from the source object's own transaction tick, then take the greatest
			// transaction tick of the class maps along the factory's inheritance chain.
			long compoundComputeTick = sourceBizlogContext.TransactionTick;

      VallaraBaseObject.Factory factory = sourceBizlogContext.Factory;

      // climb up the object's tree of inheritance, computing the transaction
      // tick as we go
      while (factory != null)
      {
        // no class map for this factory - no need to examine the base classes
        if (!sourceBizlogContext.Cache.HasClassMap(factory))
        {
          // A factory with no class map ends the walk, so higher base classes are never consulted
          // even if they do have maps.
          break;
        }

        VallaraClassMap classMap = sourceBizlogContext.Cache.GetClassMap(factory);
        compoundComputeTick = System.Math.Max(compoundComputeTick, classMap.TransactionTick);

        // The map of the class just visited is counted before the walk moves to its parent. The
        // root class is therefore always included when it has a map.
        factory = (VallaraBaseObject.Factory)factory.ParentClass;
        if (factory == null)
          break;

        // if the base class doesn't hold the relation property, we can stop here
        VallaraProperty parentProperty = factory.GetPropertyByName(relationProperty.Name);
        // The walk stops at the first ancestor that lacks the relation property by name. Ancestors
        // above that point cannot affect the tick.
        if (parentProperty == null)
          break;
      }

          return compoundComputeTick;
    }
    #endregion
  }
}

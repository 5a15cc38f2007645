/*
 * Tracks the objects changed within one transaction scope through its own object builder, and
 * commits them. The builder is linked back to its context when the context is built. Commit runs
 * validation passes over the modified objects when the builder uses a cache mapping context, then
 * gives every timestamped object one shared stamp. A nested, non-isolated scope then merges its
 * changes into the parent scope. Other scopes send the builder to the main manager for processing.
 * Contexts take ids from a counter shared by all instances.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Expressions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace Valdera.Kernel.Meta
{
  [DebuggerDisplay("TransactionCtx #{_id}, {ModifiedObjectsCount} modifications")]
  [Serializable]
  internal class VallaraTransactionContext
  {
    #region Fields
    readonly VallaraMainManager     _mainManager;
    VallaraTransactionScope _scope;      // Only transient scopes are allowed

    /// <summary>
    /// Shared by every context; each constructor call takes the current value and increments it, so
    /// ids run 0, 1, 2 in creation order.
    /// </summary>
    static int _nextId = 0;
    int _id;
    readonly VallaraObjectBuilder _builder;
    #endregion

    #region Constructors
    /// <summary>
    /// Every path into this constructor, including Clone, points the builder's SourceContext at the
    /// new context, so a cloned builder reports the clone as its owner.
    /// </summary>
    VallaraTransactionContext(VallaraMainManager mainManager, VallaraTransactionScope scope, VallaraObjectBuilder builder)
    {
      _id = _nextId++;
      _mainManager = mainManager;
      _builder     = builder;
      _scope       = scope;
      _builder.SourceContext = this;
    }
    #endregion

    #region Subsquent Properties
    internal VallaraTransactionScope Scope
    {
      get
      {
        return _scope;
      }
      set
      {
        _scope = value;
      }
    }
    /// <summary>
    /// Builds a context with a fresh builder for the given manager, as opposed to Clone, which
    /// reuses a copy of an existing builder.
    /// </summary>
    internal VallaraTransactionContext(VallaraMainManager mainManager, VallaraTransactionScope scope)
      : this(mainManager, scope, new VallaraObjectBuilder(mainManager)) {}

    internal VallaraMainManager MainManager
    {
      get
      {
        return _mainManager;
      }
    }

    internal VallaraObjectBuilder Builder
    {
      get
      {
        return _builder;
      }
    }
    #endregion
    #region Subsquent Methods
    internal void UpdateFromNestedContext(VallaraTransactionContext nestedContext, bool isolatedMode)
    {
      _builder.UpdateFromNestedBuilder(nestedContext.Builder, isolatedMode);
    }
    /// <summary>
    /// The clone gets a new id and the given scope, and keeps the same main manager.
    /// </summary>
    internal VallaraTransactionContext Clone(VallaraTransactionScope scope)
    {
      return new VallaraTransactionContext(_mainManager, scope, _builder.Clone(_mainManager));
    }
    /// <summary>
    /// A base object is checked before a collection; anything else, including null, is returned
    /// unchanged.
    /// </summary>
    internal static object UnCloneValue(object val)
    {
      VallaraBaseObject bo = val as VallaraBaseObject;
      if (bo != null)
        return bo.UnClone();
      VallaraCollection col = val as VallaraCollection;
      if (col != null)
        return col.UnClone();
      return val;
    }

    /// <summary>
    /// With a scoped context, the builder's edit clone is looked up. Without one, an instance owned
    /// by another builder is cloned for edit only when its context is not dirty. If no clone is
    /// found, the instance's own state is returned.
    /// </summary>
    internal VallaraBaseObject.StateEnum GetTransactionState(PrinoraContext context, VallaraBaseObject bizlogInstance)
    {
      VallaraBaseObject bo = null;
      if (context.Scope != null)
        bo = (VallaraBaseObject)_builder.LookupEditClone(context, bizlogInstance);
      else
      {
        if (!Object.ReferenceEquals(bizlogInstance.ObjectBuilder, _builder))
        {
          if (!bizlogInstance.BizlogContext.IsDirty)
            bo = (VallaraBaseObject)_builder.CloneForEdit(bizlogInstance);
        }
      }

      if (bo == null)
        bo = bizlogInstance;
      return bo.BizlogContext.TransactionState;
    }

    internal int ModifiedObjectsCount
    {
      get
      {
        return _builder.ModifiedObjectsCount;
      }
    }

    /// <summary>
    /// Warnings are accepted here, so only Error-severity entries raise the exception, which
    /// carries the container's global message.
    /// </summary>
    internal void CommitWithoutValidation()
    {
      VallaraErrorContainer errors = new VallaraErrorContainer();
      CommitWithoutValidation(errors, true);
      if(errors.GetErrorCount(VallaraError.SeverityEnum.Error) > 0)
        throw new VallaraException(errors.GlobalMessage);
    }

    internal void CommitWithoutValidation(VallaraErrorContainer errors, bool acceptWarnings)
    {
      // The perf counter only counts commits whose builder uses the cache mapping context.
      if (Builder.MappingContext is VallaraCacheMappingContext)
        VallaraCachePerfMonitor.IncrementCommittedCacheObjects(Builder.MappingContext.ModifiedObjects.Count);
      _mainManager.ProcessObjectBuilder(Builder, errors, acceptWarnings);
    }

    /// <summary>
    /// Validation and the early false return only happen with a cache mapping context; otherwise no
    /// objects are stamped and the commit goes straight to the scope decision.
    /// </summary>
    internal bool Commit(VallaraEvaluationContext evalContext, VallaraErrorContainer errors, bool acceptWarnings)
    {
      VallaraCacheMappingContext cacheMappingContext = Builder.MappingContext as VallaraCacheMappingContext;
      List<VallaraBaseObject> bocTimestampedList = new List<VallaraBaseObject>();
      if (cacheMappingContext != null)
      {
        int index = 0;
        // Validation is repeated, so that objects created or modified during a validation pass
        // are validated in the next pass.

        Dictionary<VallaraBaseObject.Factory, List<VallaraBaseObject>> factoriesGroup = cacheMappingContext.ModifiedObjectsByFactory;
        // The log names at most three factories unless the ExtraLogs debug flag is set. For
        // example, five factories give "A(2), B(1), C(4), ...".
        if (PrinoraCacheConfigContainer.ScopeLogOnCommit)
        {
          StringBuilder sb = new StringBuilder("Validation (thread=" + VallaraCurrentThread.ThreadId + ", " + Scope + ") : ");
          sb.Append(cacheMappingContext.ModifiedObjects.Count);
          sb.Append(" objects to validate from ");
          sb.Append(factoriesGroup.Count);
          sb.Append(" factories (");

          int listedFactories = 0;
          foreach (KeyValuePair<VallaraBaseObject.Factory, List<VallaraBaseObject>> kv in factoriesGroup)
          {
            if (listedFactories > 0)
              sb.Append(", ");
            sb.Append(kv.Key.Name);
            sb.Append("(");
            sb.Append(kv.Value.Count);
            sb.Append(")");
            listedFactories++;
            if ((PrinoraCacheConfigContainer.DebugAction & PrinoraCacheConfigContainer.DebugActionEnum.ExtraLogs) != 0)
              continue;
            if (listedFactories >= 3)
              break;
          }
          if (listedFactories < factoriesGroup.Count)
            sb.Append(", ...");
          sb.Append(")");
          VallaraLog.Info("SCOPE_COMMIT", sb.ToString());
        }
        // Counts the extra passes that are started, and is checked against ValidationLoopCount.
        int  currentLoopIndex        = 0;
        do
        {
          // Perform validation loop on objects, appended by the next loop
          int trackedObjCount = cacheMappingContext.ModifiedObjects.Count;
          // The index is kept across passes, so each object is validated once. If 4 objects are
          // tracked and validating them adds 2, the next pass validates only indices 4 and 5.
          while (index < trackedObjCount)
          {
            VallaraBaseObject bo = (VallaraBaseObject)cacheMappingContext.ModifiedObjectsAsList[index];
            // The object returned by TrackClientObject, not the list entry, is the one stamped and
            // validated.
            bo = cacheMappingContext.TrackClientObject(bo);
            if (bo.GetFactory().SupportsSystemTimestamps)
              bocTimestampedList.Add(bo);
            bo.Validate(evalContext, errors);
            index++;
          }

          int remainingObjCount = cacheMappingContext.ModifiedObjects.Count - trackedObjCount;
          if (remainingObjCount <= 0) break;
          VallaraLog.Info("SCOPE_COMMIT", "Validation : " + remainingObjCount + " more modifications to validate");
          currentLoopIndex++;
          // With ValidationLoopCount set to 1, only the first pass runs, and objects added during
          // it are left unvalidated.
          if (currentLoopIndex >= PrinoraCacheConfigContainer.ValidationLoopCount)
          {
            VallaraLog.Info("SCOPE_COMMIT", "Validation : max loop count reached (" + currentLoopIndex + ")");
            break;
          }
        } while (index < cacheMappingContext.ModifiedObjects.Count);

        // Returns before any stamping or store work, so a rejected validation leaves nothing
        // committed.
        if (!errors.IsAccepted(acceptWarnings))
        {
          if (String.IsNullOrEmpty(errors.GlobalMessage))
            errors.GlobalMessage = "Errors occurs during commit";
          return false;
        }
      }

      VallaraTimestamp stamp;
      // A single stamp is written to all timestamped objects, so they share one modification time.
      if (bocTimestampedList.Count>0)
      {
        stamp = VallaraBaseObject.GetNowForSystemStamps();
        foreach (VallaraBaseObject o in bocTimestampedList)
        {
          VallaraBaseObject bo = o;
          bo.Context.WriteBasicValue(bo.GetFactory().ModificationStampProperty, stamp); 
        }
      }
      bool willCommitInDb;

      try
      {
        // Isolated nested scopes and top-level scopes go to the main manager. A non-isolated
        // nested scope only merges into its parent.
        if (_scope.ParentScope != null)
        {
          // We are in a nested transaction*
          if (_scope.IsIsolated)
            willCommitInDb = true;
          // Let's simply say that an isolated scope will perform an actual commit, to physical store when ended
          else
          {
            // This is a nested trans instance : no commit to main store should be done yet. We are just merging
            // our modifications into the upper level scope. After that, we are done.
            // Note that we need to do this last in order to avoid cloning of modified objects
            willCommitInDb = false;
            _scope.ParentScope.UpdateFromNestedScope(_scope);

          }
        }
        else
          // Top level transaction : The changes go directly to the main store.
          willCommitInDb = true;

        if (willCommitInDb)
        {
          CommitWithoutValidation(errors, acceptWarnings);
        }
        else
        {
          // update current stats
          if (cacheMappingContext != null)
          {
            // Merged objects still count in the commit statistics even though nothing reaches the
            // store.
            VallaraCachePerfMonitor.IncrementCommittedCacheObjects(cacheMappingContext.ModifiedObjects.Count);
          }
        }
      }
      catch (Exception ex)
      {
        // Check if some errors have been added to the container to avoid adding multiple times the same exception message
        int currentCount = errors.ErrorCount;
        
        // We need to reset the context so it does not contain constraints not processed yet
        Builder.RunPostChecks(errors);

        // Add the main (most inner) exception full message.
        if (errors.ErrorCount == currentCount)
        {
          // The error count is taken before RunPostChecks, so the exception message is added only
          // if the post-checks added no errors. The exception is not rethrown, and the failure
          // only shows in the returned result.
          errors.AddError(VallaraException.GetFullMessage(ex));
        }

      }
      // The result covers errors from both validation and the commit itself.
      return errors.IsAccepted(acceptWarnings);
    }

    /// <summary>
    /// Expects the builder's mapping context to be a cache mapping context. Validation uses a fresh
    /// context's expression context, and warnings are not accepted.
    /// </summary>
    internal bool Precheck(VallaraErrorContainer errors)
    {
      VallaraCacheMappingContext cacheMappingContext = Builder.MappingContext as VallaraCacheMappingContext;
      using (PrinoraContext context = PrinoraContext.FromMainManager(MainManager))
      {
        // The count is read again on each iteration, so objects added during validation are
        // validated in this same loop.
        for (int index = 0; index < cacheMappingContext.ModifiedObjects.Count; index++)
        {
          VallaraBaseObject bo = (VallaraBaseObject)cacheMappingContext.ModifiedObjectsAsList[index];
          bo.Validate(context.ExpressionContext, errors);
        }
      }
      if (!errors.IsAccepted(false))
      {
        if (String.IsNullOrEmpty(errors.GlobalMessage))
          errors.GlobalMessage = "Errors durring pre-checking object constraints";
        return false;
      }
      return true;
    }

    internal void Commit(bool acceptWarnings)
    {
      VallaraErrorContainer errors = new VallaraErrorContainer();
      // Passes no evaluation context and throws with the whole error container whenever the commit
      // is not accepted.
      if (!Commit(null /*evalContext*/, errors, acceptWarnings))
        throw new VallaraException(errors);
    }

    internal void StampObjects(VallaraTimestamp stamp)
    {
      // Deleted objects are skipped and keep their previous stamp.
      foreach (VallaraBaseObject obj in _builder.MappingContext.ModifiedObjects)
      {
        if (!obj.IsDeleted)
          obj.StampObject(stamp);
      }
    }
    #endregion
  }
}

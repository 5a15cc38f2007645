using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Expressions {

  /// <summary>
  /// Represents an Index expression in the language :
  /// e.g. Employee{Serial = 'SG23874'.SubString{2,2+2}.Value}, {Title='Manager' as of Now}, etc.
  /// </summary>
  public sealed class VallaraIndexExpression : VallaraExpression {
    /// <summary>
    /// The index looked up; its uniqueness and declaring class decide both the result domain and
    /// which query path GetValue takes.
    /// </summary>
    private readonly VallaraIndex _index;
    private readonly VallaraExpression[] _args;
    private readonly VallaraDomain _domain;
		private bool _extractFirstElementFromCollection; 


    public VallaraIndexExpression (VallaraIndex index, VallaraExpression[] args) {			
      _index = index;
      _args = args;

			bool hasNulls = false;
			for (int i=0; i < _args.Length; i++) 
				if (_args[i] == null) hasNulls = true;

			// Only a unique index with every argument given yields a single object; any null
			// argument may match several rows, so the domain becomes a collection.
			if (!hasNulls && _index.IsUnique) 
				_domain = _index.DeclaringClass;
			else 
				_domain = VallaraCollection.MakeDomain (_index.DeclaringClass);
    }

    internal override System.Collections.Generic.IEnumerable<VallaraExpression> GetSubExpressions ()
    {
      return _args;
    }

    public override VallaraDomain ThisDomain {		 
      get {
        // the target domain is the first one found among the arguments
        for (int i=0; i < _args.Length; i++) {
          if (_args[i] == null) continue;
          VallaraDomain td = _args[i].ThisDomain;
          if (td != null) return td;
        }
        
        return null;
      }
    }

		internal bool ExtractFirstElementFromCollection {
			get { return _extractFirstElementFromCollection; }
			set { _extractFirstElementFromCollection = value; }
		}
      
    public VallaraIndex Index {
      get { return _index; }
    }

    public VallaraExpression[] Args {
      get { return _args; }
    }

    public override string Format (bool exact) {
      return _index.ToString() + FormatArray(_args, exact, "(", ",", ")");
    }

    internal object[] EvalArguments (PrinoraContext context, object thisObj) {
      int n = _args.Length;
      // Note: This decision to remove trailing NULLs must also be
      // reflected in VallaraIndex.ComputeRelevantFields

      // clean trailing nulls in index arguments
      while (n > 0 && _args[n-1] == null) 
        n--;
      object[] values = new object[n];
      
      for (int i=0; i < n; i++) {
        VallaraExpression arg = _args[i];
        // Each value is converted to its index form through the argument's own domain before
        // querying.
        values[i] = arg == null ? null : arg.Domain.ToSqlIndexValue(arg.GetValue(context, thisObj));
      }

      return values;
    }

    /// <summary>
    /// Evaluate the index expression in the given context with the given
    /// expression target.
    /// </summary>
    protected internal override object GetValue (PrinoraContext context, object thisObj) {

      object[] args = EvalArguments(context, thisObj);

      VallaraBaseObject thisBo = thisObj as VallaraBaseObject;
      if (thisBo != null) {
        if (_index.IsUnique) {
          // avoid DB hits when null values are passed for non-nullable index properties
          for (int i = 0; i < _index.Properties.Length; i++) {
            // After trailing nulls are removed args may be shorter than the index, so later
            // properties are not checked.
            if (i >= args.Length) break;
            if (args[i] == null && !_index.Properties[i].RawDomain.IsNullable) {
              return null;
            }
          }
            
          // The single-object lookup runs only when no trailing argument was dropped; otherwise a
          // collection query is made even on a unique index.
          if (args.Length == _args.Length)
            return _index.EvalObject(context.QueryContext.SetIndexToQuery(_index).SetValuesForIndex(args).SetRootInstance(thisBo).Context);
        } 
          
        // Collection path: the query context is configured before Query runs, so these setters
        // must come first.
        context.QueryContext.SetMainFactory(_index.DeclaringClass).SetValuesForIndex(args).SetRootInstance(thisBo).SetIndexToQuery(_index);
        // get only one element when the first element is wanted
        if (_extractFirstElementFromCollection) 
          context.QueryContext.SetMaxResultCount(1);

        VallaraCollection coll = context.QueryContext.Query();
        if (_extractFirstElementFromCollection) 
          return coll.FirstElement;

        return coll;
      }

      // Reached whenever the target is not a VallaraBaseObject, including null.
      throw VallaraCore.InternalError("bad expression target: " + thisObj);
    }

    public override VallaraDomain Domain {
      get { return _domain; }
    }
    

    public override bool PropagateOperation (VallaraOperation operation, VallaraOperationParameter parameter) {
      return ArrayPropagate(_args, operation, parameter);
    }

    /// <summary>
    /// Evaluate if index comparison is valid in given context.
    /// </summary>
    /// <param name="context">The evaluation context for this expression</param>
    /// <param name="sourceBizlogInstance">The target on which the arguments are evaluated</param>
    /// <param name="targetBizlogInstance">The instance compared with the index values</param>
    /// <returns>true if the instance matches the index values</returns>
    internal bool MatchesResult(PrinoraContext context, VallaraBaseObject sourceBizlogInstance, VallaraBaseObject targetBizlogInstance) {      

      object[] args = EvalArguments(context, sourceBizlogInstance);

      // Arguments are evaluated against the source instance but compared with the target; only a
      // result of 0 counts as a match.
      return  _index.Compare(context, args, targetBizlogInstance, _extractFirstElementFromCollection) == 0;
    }
  }
}

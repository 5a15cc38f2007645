/*
 * Defines an inclusive integer counting loop. The constructor requires the variable's domain to be
 * convertible to Int32 and adapts both bounds to that domain. GetValue evaluates the bounds once,
 * assigns each index to the variable, runs the action, and stops early on the first non-void
 * result.
 */
using System.Collections.Generic;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
  /// <summary>
  /// Indexed foreach structure sample:
  ///   @foreach i : Int32 @from 0 @to 20 action
  /// </summary>
  public sealed class VallaraIndexedForeachStatement : VallaraStatement
  {
    private readonly VallaraVariableExpression _variable;
    private readonly VallaraExpression _from;
    private readonly VallaraExpression _to;
    private readonly VallaraExpression _action;

    public VallaraVariableExpression Variable
    {
      get
      {
        return _variable;
      }
    }

    public VallaraExpression From
    {
      get
      {
        return _from;
      }
    }

    public VallaraExpression To
    {
      get
      {
        return _to;
      }
    }

    public VallaraExpression Action
    {
      get
      {
        return _action;
      }
    }

    /// <summary>
    /// Yields the bounds and then the action, skipping any that are null; the loop variable is not
    /// yielded.
    /// </summary>
    internal override IEnumerable<VallaraExpression> GetSubExpressions()
    {
      if (_from != null)
        yield return _from;

      if (_to != null)
        yield return _to;

      if (_action != null)
        yield return _action;
    }

    public VallaraIndexedForeachStatement(VallaraVariableExpression variable, VallaraExpression from, VallaraExpression to, VallaraExpression action)
    {
      _variable = variable;

      // This check must come before the bounds are adapted, since both are converted through the
      // variable's domain.
      if (!VallaraInteger.Int32Domain.IsConvertibleFrom(_variable.Domain))
        throw new VallaraException("foreach variable is not an integer");

      _from = _variable.Domain.MakeAssignableExpression(from);
      _to = _variable.Domain.MakeAssignableExpression(to);
      _action = action;
    }

    protected internal override object GetValue(PrinoraContext context, object thisObj)
    {
      // The bounds are read only once, so changes the action makes to them do not alter the
      // iteration count.
      int intFrom = VallaraInteger.Unbox(_from.GetValue(context, thisObj));
      int intTo = VallaraInteger.Unbox(_to.GetValue(context, thisObj));

      // The upper bound is inclusive, so @from 0 @to 20 runs 21 times; if from exceeds to, the
      // body never runs and VoidValue is returned.
      for (int index = intFrom; index <= intTo; index++)
      {
        _variable.SetValue(context, thisObj, VallaraInteger.Box(index));

        object value = _action.GetValue(context, thisObj);

        // A non-void value from the action ends the loop and is passed to the caller unchanged.
        if (value != (object)VoidValue)
          return value;
      }

      return VoidValue;
    }

    public override string Format(bool exact)
    {
      return
        string.Concat("@foreach ", _variable.Format(exact), " : ", _variable.Domain,
          " @from ", _from.Format(exact), " @to ", _to.Format(exact),
          " ", _action.Format(exact));
    }

    public override bool CheckAbruptCompletion()
    {
      // The loop itself reports false, because it may run zero times.
      if (_action.CheckAbruptCompletion())
        throw new VallaraException("foreach body always terminates at first iteration");

      return false;
    }

    public override bool PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter)
    {
      // The && operators stop at the first ApplyTo that returns false, so later parts are not
      // visited.
      return
        operation.ApplyTo(_variable, parameter) &&
        operation.ApplyTo(_from, parameter) &&
        operation.ApplyTo(_to, parameter) &&
        operation.ApplyTo(_action, parameter);
    }
  }
}

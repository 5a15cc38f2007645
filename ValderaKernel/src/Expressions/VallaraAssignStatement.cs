/*
 * Models an assignment statement: the source is adapted to the target's domain when constructed,
 * evaluated and stored into the target at run time, and formatted as "target := source".
 */
using System.Collections.Generic;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
  public sealed class VallaraAssignStatement : VallaraStatement
  {
    readonly VallaraExpression _target;
    readonly VallaraExpression _source;

    public VallaraAssignStatement(VallaraExpression target, VallaraExpression source)
    {
      _target = target;
      // Target's Domain is read, so target must be non-null; the stored source is whatever the
      // domain returns, not necessarily the argument.
      _source = target.Domain.MakeAssignableExpression(source);
    }

    public VallaraExpression Target {get {return _target;}}
    public VallaraExpression Source {get {return _source;}}

    internal override IEnumerable<VallaraExpression> GetSubExpressions()
    {
      if (_target != null)
      {
        yield return _target;
      }
      if (_source != null)
      {
        yield return _source;
      }
    }

    protected internal override object GetValue(PrinoraContext context, object thisObj)
    {
      // The source is evaluated before the target is written.
      object sourceValue = _source.GetValue(context, thisObj);
      _target.SetValue(context, thisObj, sourceValue);
      return VoidValue;
    }

    public override string Format(bool exact)
    {
      return _target.Format(exact) + " := " + _source.Format(exact);
    }

    public override bool PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter)
    {
      // Because && short-circuits, the source is skipped when the operation returns false for the
      // target.
      return operation.ApplyTo(_target, parameter) && operation.ApplyTo(_source, parameter);
    }
  }
}

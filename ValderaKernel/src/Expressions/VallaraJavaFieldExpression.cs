/*
 * Reads and writes a member of the object produced by the target expression, using either a
 * reflected field or a getter method. For getter-based members the matching setter is searched for
 * lazily, on the first write or IsAssignable check, and is cached once found. A null target object
 * gives null on read but throws on write.
 */
using System;
using System.Reflection;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Reflection;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;

namespace Valdera.Kernel.Expressions {

  public sealed class VallaraJavaFieldExpression : VallaraExpression {
    private readonly VallaraExpression _target;
    private readonly string _fieldName;
    private readonly VallaraDomain _domain;
    /// <summary>
    /// Only one of _field and _getMethod is set, depending on the constructor used; a null _field
    /// selects the method path everywhere below.
    /// </summary>
    private FieldInfo _field;
    private MethodInfo _getMethod, _setMethod;

    public VallaraJavaFieldExpression (VallaraExpression target, string fieldName, FieldInfo field, VallaraDomain domain) {
      _target = target;
      _fieldName = fieldName;
      _field = field;
      _domain = domain;
    }

    public VallaraJavaFieldExpression (VallaraExpression target, string fieldName, MethodInfo getMethod, VallaraDomain domain) {
      _target = target;
      _fieldName = fieldName;
      _getMethod = getMethod;
      _domain = domain;
    }

    public override VallaraDomain Domain {
      get { return _domain; }
    }
    
    internal override System.Collections.Generic.IEnumerable<VallaraExpression> GetSubExpressions () {
      if (_target != null)
        yield return _target;
    }

    public override VallaraDomain ThisDomain {
      get {
        return _target == null ? null : _target.ThisDomain;
      }
    }

    protected internal override object GetValue (PrinoraContext context, object thisObj) {
      // Evaluation needs a target expression; only a null target object short-circuits to null.
      object target = _target.GetValue(context, thisObj);
      if (target == null) return null;
      if (_field != null) 
        return VallaraReflect.EvalField(target, _field);

      return VallaraReflect.EvalMethod(target, _getMethod, VallaraArray.Empty);
    }

    /// <summary>
    /// Only valid on the getter path, since it reads _getMethod. It searches the getter's declaring
    /// type for "set", "set_" and then "Set" followed by the capitalized field name, taking one
    /// parameter of the getter's return type, and stops at the first match. A miss leaves
    /// _setMethod null, so the search runs again on the next call.
    /// </summary>
    private void _initSetMethod () {
      if (_setMethod != null) return;

      _setMethod = VallaraReflect.LookupMethod(_getMethod.DeclaringType, "set" + VallaraString.Capitalize(_fieldName), new Type[1]{_getMethod.ReturnType});
      if (_setMethod != null) return;

      _setMethod = VallaraReflect.LookupMethod(_getMethod.DeclaringType, "set_" + VallaraString.Capitalize(_fieldName), new Type[1]{_getMethod.ReturnType});
      if (_setMethod != null) return;

      _setMethod = VallaraReflect.LookupMethod(_getMethod.DeclaringType, "Set" + VallaraString.Capitalize(_fieldName), new Type[1]{_getMethod.ReturnType});
    }


    protected internal override void SetValue (PrinoraContext context, object thisObj, object val) {
      object target = _target.GetValue(context, thisObj);
      // Unlike GetValue, which returns null here, writing through a null target raises an error
      // that names the field.
      if (target == null) throw new VallaraException ("cannot assign value to null." + _fieldName);

      if (_field != null) {
        VallaraReflect.AssignField(target, _field, val);
      } else {
        _initSetMethod();
        if (_setMethod == null) 
          throw new VallaraException ("cannot assign field " + _fieldName + ": set method missing or inaccessible");
        VallaraReflect.EvalMethod(target, _setMethod, new object[] { val });
      }
    }

    public override bool IsAssignable {
      get {
        if (_field != null) {
          // Readonly (init-only) fields and const (literal) fields cannot be assigned.
          return (!_field.IsInitOnly) && (!_field.IsLiteral);
        } else {
          _initSetMethod();
          return (_setMethod != null);
        }
      }
    }

    public override string Format (bool exact) {
      return _target.Format(exact) + "." + _fieldName;
    }

    public override bool PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter) {
      return operation.ApplyTo(_target, parameter);
    }
    
    public override void AddEditConstraints(VallaraEvaluationContext evalContext, 
                                            object thisObj, 
                                            string bindingName,
                                            VallaraValidateConstraints constraints) {
      // Constraints come from this expression's own domain, with this expression passed as the
      // edited property.
      Domain.AddPropertyConstraints(evalContext, thisObj, this, bindingName, constraints);
    }

    public VallaraExpression Target {
      get { return _target; }
    }

  }
}

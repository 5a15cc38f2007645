/*
 * Builds an object at evaluation time by evaluating each argument against the same target and
 * passing the results, in order, to a reflected constructor through VallaraReflect.Instantiate.
 * Format renders it as the declaring type's full name, then ".NewInstance", then the arguments.
 */
using System.Reflection;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Reflection;

namespace Valdera.Kernel.Expressions {
  public sealed class VallaraJavaConstructorExpression : VallaraExpression {

    private readonly ConstructorInfo _constructor;
    private readonly VallaraExpression[] _args;
    private readonly VallaraDomain _domain;

    /// <summary>
    /// The result domain is supplied by the caller and is not derived from the constructor's
    /// declaring type.
    /// </summary>
    public VallaraJavaConstructorExpression (ConstructorInfo constructor, VallaraExpression[] args, VallaraDomain domain) 
    {
      _constructor = constructor;
      _args = args;
      _domain = domain;
    }

    public override VallaraDomain ThisDomain {
      // Null even when the arguments have a target domain, because they are not consulted.
      get { return null; }
    }

    public VallaraExpression[] Args {
      get { return _args; }
    }

    internal override System.Collections.Generic.IEnumerable<VallaraExpression> GetSubExpressions ()
    {
      return _args;
    }

    public override VallaraDomain Domain {
      get { return _domain; }
    }

    protected internal override object GetValue (PrinoraContext context, object thisObj) {
      object[] args = new object[_args.Length];
      for (int i = 0; i < _args.Length; i++) 
        args[i] = _args[i].GetValue(context, thisObj);

      return VallaraReflect.Instantiate(_constructor, args);
    }

    public override string Format (bool exact) {
      
      return _constructor.DeclaringType.FullName + ".NewInstance" + FormatArray(_args, exact, "(", ",", ")");
    }		

    public override bool PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter) {
			return ArrayPropagate(_args, operation, parameter);
		}
  }
}

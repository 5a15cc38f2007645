using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions {
  /// <summary>
  /// <p>
  /// An expression that evaluates to nothing and whose domain is invalid.
  /// </p>
  /// </summary>
  public class VallaraInvalidExpression : VallaraExpression {

    /// <summary>
    /// One shared instance serves as both value domain and target domain for every invalid
    /// expression.
    /// </summary>
    private static readonly VallaraInvalidDomain _invalidDomain = new VallaraInvalidDomain();

    public VallaraInvalidExpression () {
    }

    /// <summary>
    /// Creates a statement from this expression.
    /// </summary>
    public override VallaraExpression MakeStatement () {
      // The expression is its own statement, so turning it into one changes nothing.
      return this;
    }

    /// <summary>
    /// Returns this expression current value in a context.
    /// In our case, it always returns null.
    /// </summary>
    protected internal override object GetValue (PrinoraContext context, object thisObj) {
      // Evaluation has no side effect and never raises, whatever the context or target.
      return null;
    }

    /// <summary>
    /// Returns this expression's textual representation.
    /// In our case, it always returns null.
    /// </summary>
    public override string Format (bool exact) {
      // Callers formatting this expression get null, not an empty string.
      return null;
    }

    /// <summary>
    /// Return the domain of this expression's value.
    /// In our case, it always returns an invalid domain.
    /// </summary>
    public override VallaraDomain Domain {
      get { return _invalidDomain; }
    }

    /// <summary>
    /// Return the domain of this expression's target object (the domain on which
    /// the expression is to be evaluated if it was to be evaluated standalone).
    /// In our case, it always returns an invalid domain.
    /// </summary>
    public override VallaraDomain ThisDomain {
      get { return _invalidDomain; }
    }

  }

}

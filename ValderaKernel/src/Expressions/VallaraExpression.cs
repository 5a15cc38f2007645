/*
 * Abstract base for compiled expressions. Subclasses supply the domain, the value getter and the
 * formatting, and may override assignment, SQL output and sub-expressions. The public GetValue and
 * SetValue overloads wrap an evaluation context in a PrinoraContext that is disposed after the
 * call. Static helpers split AND trees, format argument arrays, check type codes and evaluate
 * predicates. The nested Descriptor exposes an expression as a PropertyDescriptor, and
 * ExpressionFormula keeps source text so Recompile can rebuild the expression.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
	[Serializable]
	public abstract class VallaraExpression : VallaraObject, VallaraOperationTarget
	{
		public static readonly VallaraExpression[] EmptyArray = new VallaraExpression[0];

		// Métodes statiques

		private static void _splitIntoAndClauses(VallaraExpression expressionToSplit, System.Collections.Generic.List<VallaraExpression> andClauses)
		{
			VallaraBinaryExpression bin = expressionToSplit as VallaraBinaryExpression;
			if (bin != null)
			{
				if (bin.Operator == VallaraOperator.AndOperator)
				{
					_splitIntoAndClauses(bin.Arg1, andClauses);
					_splitIntoAndClauses(bin.Arg2, andClauses);
					return;
				}
			}

			andClauses.Add(expressionToSplit);
		}

		// Méthodes

		protected internal abstract object GetValue(PrinoraContext context, object thisObj);

		/// <summary>
		/// A fresh list is returned each time; an expression with no top-level AND gives a one-item
		/// list.
		/// </summary>
		internal static List<VallaraExpression> SplitIntoAndClauses(VallaraExpression expressionToSplit)
		{
			List<VallaraExpression> andClauses = new List<VallaraExpression>();
			_splitIntoAndClauses(expressionToSplit, andClauses);
			return andClauses;
		}

		// Propriétés

		public abstract VallaraDomain Domain { get; }
		public abstract VallaraDomain ThisDomain { get; }

		// Méthodes

		public abstract string Format(bool exact);

		public override string ToString()
		{
			return Format(false);
		}

		internal virtual IEnumerable<VallaraExpression> GetSubExpressions()
		{
			return EmptyArray;
		}

		/// <summary>
		/// The default ignores isInitialAssign and forwards to the three-argument overload, which
		/// throws unless a subclass overrides it.
		/// </summary>
		protected internal virtual void SetValue(PrinoraContext context, object thisObj, object val, bool isInitialAssign)
		{
			SetValue(context, thisObj, val);
		}

		protected internal virtual void SetValue(PrinoraContext context, object thisObj, object val)
		{
			throw new VallaraException("invalid call to assign: " + GetType().FullName);
		}


		/// <summary>
		/// Passes a null PrinoraContext, so the subclass evaluates without any context.
		/// </summary>
		public object GetValue(object thisObj)
		{
			return GetValue((PrinoraContext)null, thisObj);
		}

		/// <summary>
		/// A new VallaraEvaluationContext is built for every call.
		/// </summary>
		public void SetValue(object thisObj, object val)
		{
			SetValue(new VallaraEvaluationContext(), thisObj, val);
		}


		public void SetValue(VallaraEvaluationContext evalContext, object thisObj, object val)
		{
			using (PrinoraContext context = PrinoraContext.FromExpressionContext(evalContext))
				SetValue(context, thisObj, val);
		}


		/// <summary>
		/// The isInitialAssign argument is passed on to the initial-assign overload.
		/// </summary>
		public void SetValue(VallaraEvaluationContext evalContext, object thisObj, object val, bool isInitialAssign)
		{
			using (PrinoraContext context = PrinoraContext.FromExpressionContext(evalContext))
				SetValue(context, thisObj, val, isInitialAssign);
		}

		public object GetValue(VallaraEvaluationContext evalContext, object thisObj)
		{
			using (PrinoraContext context = PrinoraContext.FromExpressionContext(evalContext))
				return GetValue(context, thisObj);
		}

		protected internal VallaraExpression()
		{
		}

		protected internal virtual Boolean IsNullConstant
		{
			get { return false; }
		}

		public virtual object ConstantValue
		{
			get { return null; }
		}

		public virtual VallaraExpression MakeStatement()
		{
			throw new VallaraException("invalid statement: " + this);
		}

		/// <summary>
		/// The expression is evaluated with no this-object only when its domain type is itself a
		/// VallaraDomain, so an expression that names a type returns that domain. Any other
		/// expression gives null.
		/// </summary>
		public virtual VallaraDomain TypeConstant
		{
			get
			{
				if (typeof(VallaraDomain).IsAssignableFrom(Domain.Type))
				{
					using (PrinoraContext context = PrinoraContext.FromLazyScopeEvaluator())
						return (VallaraDomain)GetValue(context, null);
				}
				else
					return null;
			}
		}

		/// <summary>
		/// A null array gives "", and null elements appear as "*". For example, [x, null] with "(",
		/// ",", ")" passes ["x", "*"] to VallaraArray.Format.
		/// </summary>
		protected internal static string FormatArray(VallaraExpression[] args, bool exact, string beg, string sep, string end)
		{
			if (args == null)
				return "";
			string[] fmtArgs = new string[args.Length];
			for (int iArg = 0; iArg < fmtArgs.Length; iArg++)
				fmtArgs[iArg] = args[iArg] == null ? "*" : args[iArg].Format(exact);
			return VallaraArray.Format(fmtArgs, beg, sep, end);
		}

		/// <summary>
		/// The domain must be the exact default boolean domain. That check throws before the try,
		/// so its error is not wrapped, but any failure during evaluation or unboxing is wrapped
		/// with the expression text.
		/// </summary>
		public bool EvalPredicate(PrinoraQueryContext queryContext, object thisObj)
		{
			if (Domain != VallaraBoolean.DefaultDomain)
				throw VallaraCore.InternalError("Invalid predicate: " + this);
			try
			{
				object objResult = GetValue(queryContext.Context, thisObj);
				return VallaraBoolean.Unbox(objResult);
			}
			catch (Exception e)
			{
				throw new VallaraException(e, "error while evalutating predicate: " + this);
			}
		}

		public virtual string ToSql(PrinoraSqlEvaluator sqlEvaluator)
		{
			throw new VallaraException("cannot convert to SQL: " + this + " class=" + GetType().FullName);
		}

		private static VallaraException _nonBooleanType(VallaraExpression arg)
		{
			return VallaraCore.InternalError("Non boolean expression: " + arg);
		}
		private static VallaraException _nonNumericType(VallaraExpression arg)
		{
			return VallaraCore.InternalError("Non numeric expression: " + arg);
		}

		/// <summary>
		/// Only type code 5 passes; any other code raises the non-boolean internal error.
		/// </summary>
		protected internal static void CheckBoolean(VallaraExpression arg, Byte type)
		{
			if (type != 5)
				throw _nonBooleanType(arg);
		}

		protected internal static void CheckBoolean(VallaraExpression arg)
		{
			if (arg.Domain.TypeCode != 5)
				throw _nonBooleanType(arg);
		}

		/// <summary>
		/// Only type codes 6, 7 and 8 pass; any other code raises the non-numeric internal error.
		/// </summary>
		protected internal static void CheckNumeric(VallaraExpression arg, Byte type)
		{
			if (type != 6
				&& type != 7
				&& type != 8)
				throw _nonNumericType(arg);
		}

		public virtual Boolean IsAssignable
		{
			get { return false; }
		}

		public virtual VallaraExpression ParentContext
		{
			get { return null; }
		}

		public string DebugString(int indent)
		{
			return this.GetType().FullName + ": " + this;
		}

		public virtual Boolean CheckAbruptCompletion()
		{
			return false;
		}

		public virtual Boolean PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter)
		{
			return true;
		}

		/// <summary>
		/// A null array counts as success. The loop stops at the first expression whose ApplyTo
		/// returns false, so later expressions are not visited.
		/// </summary>
		protected internal static Boolean ArrayPropagate(VallaraExpression[] expressions, VallaraOperation operation, VallaraOperationParameter parameter)
		{
			if (expressions == null)
				return true;
			for (int i = 0; i < expressions.Length; i++)
				if (!operation.ApplyTo(expressions[i], parameter))
					return false;
			return true;
		}

		/// <summary>
		/// The property name is the expression's text at creation. The property is read-only when
		/// the expression is not assignable, and ComponentType is null when ThisDomain is null.
		/// </summary>
		public sealed class Descriptor : PropertyDescriptor
		{
			private static readonly Attribute[] EmptyAttributes = new Attribute[0];
			private readonly VallaraExpression _expression;
			internal Descriptor(VallaraExpression expression)
				: base(expression.ToString(), EmptyAttributes)
			{
				_expression = expression;
			}

			public VallaraExpression Expression
			{
				get { return _expression; }
			}
			public override Type ComponentType
			{
				get
				{
					VallaraDomain domain = _expression.ThisDomain;
					return (domain == null) ? null : domain.Type;
				}
			}
			public override bool IsReadOnly
			{
				get { return !_expression.IsAssignable; }
			}
			public override Type PropertyType
			{
				get { return _expression.Domain.Type; }
			}
			public override bool CanResetValue(object component)
			{
				return false;
			}
			/// <summary>
			/// Reads use a lazy scope evaluator context, while SetValue and ResetValue pass a null
			/// context.
			/// </summary>
			public override object GetValue(object component)
			{
				using (PrinoraContext context = PrinoraContext.FromLazyScopeEvaluator())
					return _expression.GetValue(context, component);
			}
			/// <summary>
			/// Resetting assigns the domain's default value.
			/// </summary>
			public override void ResetValue(object component)
			{
				_expression.SetValue((PrinoraContext)null, component, _expression.Domain.DefaultValue);
			}
			public override void SetValue(object component, object val)
			{
				_expression.SetValue((PrinoraContext)null, component, val);
			}
			public override bool ShouldSerializeValue(object component)
			{
				return true;
			}
		}
		private Descriptor _propertyDescriptor;
		/// <summary>
		/// Built on first access and cached on this expression.
		/// </summary>
		public PropertyDescriptor PropertyDescriptor
		{
			get
			{
				if (_propertyDescriptor == null)
					_propertyDescriptor = new Descriptor(this);
				return _propertyDescriptor;
			}
		}

		public virtual void AddEditConstraints(VallaraEvaluationContext evalContext, object thisObj, string bindingName, VallaraValidateConstraints constraints)
		{
		}

		private string _expressionFormula = null;

		/// <summary>
		/// Without a stored formula the same instance is returned. Otherwise the formula is
		/// compiled in the given context and copied onto the result, so the result can be
		/// recompiled again.
		/// </summary>
		public virtual VallaraExpression Recompile(VallaraCompilationContext compileContext)
		{
			if (_expressionFormula == null)
				return this;
			VallaraExpression recompiledExpr = compileContext.Compile(_expressionFormula);
			recompiledExpr.ExpressionFormula = _expressionFormula;
			return recompiledExpr;
		}

		public string ExpressionFormula
		{
			get { return _expressionFormula; }
			set { _expressionFormula = value; }
		}
	}
}

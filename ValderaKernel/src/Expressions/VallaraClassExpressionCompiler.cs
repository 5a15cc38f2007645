/*
 * Compiles expression names in the context of one VallaraClass, or of a VallaraBaseWorld alone,
 * falling back to the base compiler at each step. Method calls, variable reads and property reads
 * each try class-specific resolution first, then the world's domains and factories, then the base
 * implementation. When every step fails they throw. A factory name, or a method name on a factory
 * type, compiles to an index lookup whose arguments _fixIndexArgs validates and converts in place.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Reflection;

namespace Valdera.Kernel.Expressions
{
//	%T VallaraClassExpressionCompiler
/// <summary>
/// Handles compilation of expressions within the scope of an expression
/// language.
/// 
/// This is an expression compiler implementation that allows the expression language
/// to access services from a VallaraClass or a VallaraWorld.
/// </summary>
public sealed class VallaraClassExpressionCompiler : VallaraExpressionCompiler
{
	private readonly VallaraBaseWorld	_world;
	/// <summary>
	/// Null when built from a world alone, and then every class-specific lookup below is skipped.
	/// </summary>
	private readonly VallaraClass	_class;

    public VallaraClassExpressionCompiler(VallaraClass clas)
    {
        this._world = clas.WorldObject;
        this._class = clas;
        this.EndImportedPackage();
    }

    public VallaraClassExpressionCompiler(VallaraBaseWorld world)
    {
        this._world = world;
        this.EndImportedPackage();
    }

    /// <summary>
    /// Asks the base compiler first and then the world's imported packages; returns null when
    /// neither finds the name or no world is set.
    /// </summary>
    public override Type LookupType(string name)
    {
        Type type = base.LookupType(name);
        if (type != null) return type;
		return _world == null ? null : 
			VallaraReflect.LookupType(_world.ImportedPackages, name);
    }

    protected internal override VallaraDomain GetDomainForType(Type type)
    {
		// Looks up by the type's simple Name, so a world domain with that name takes precedence
		// over the generic domain from VallaraDomain.ForType.
		VallaraDomain dom = _world == null ? null : _world.LookupDomain(type.Name);
		return dom == null ? VallaraDomain.ForType(type) : dom;
    }

	/// <summary>
	/// Checks the argument count, then replaces each non-null argument in place with its property
	/// domain's assignable form; a null stands for * and only more nulls may follow it, so [a,
	/// null, null] passes while [a, null, b] throws.
	/// </summary>
	private static void _fixIndexArgs(VallaraIndex index, VallaraExpression[] args)
	{
		VallaraProperty[] indProps = index.Properties;
		if (indProps.Length != args.Length)
			throw new VallaraException("bad number of arguments for index: expected "+indProps.Length+", got "+args.Length);
		bool star = false;
		for (int i = 0; i < args.Length; i++)
		{
			VallaraExpression arg = args[i];
			VallaraProperty indp = indProps[i];
			if (arg == null)
			{
				star = true;
			}
			else
			{
				if (star)
					throw new VallaraException("bad argument list for index: " +
						"* cannot be followed by other arguments");
				args[i] = indp.Domain.MakeAssignableExpression(arg);
			}
		}
	}

    /// <summary>
    /// Order: a method on the current class through a this expression, then a world factory whose
    /// primary-key index receives the arguments, then the base global call; an exception is raised
    /// only when all of these fail.
    /// </summary>
    public override VallaraExpression MakeGlobalMethodCall(VallaraCompilationContext compileContext, string name, VallaraExpression[] args)
    {
		VallaraExpression th;

		if (_class != null)
		{
			th = new VallaraThisExpression(_class);
			VallaraExpression meth = base.MakeMethodCall(compileContext, th, name, args);
			if (meth != null)
				return meth;
		}

		VallaraBaseObject.Factory fact = _world == null ? null : _world.LookupFactory(name);
		if (fact != null)
		{
			VallaraIndex ind = fact.PrimaryKey;
			_fixIndexArgs(ind, args);
			return new VallaraIndexExpression(ind, args);
		}

		VallaraExpression call = base.MakeGlobalMethodCall(compileContext, name, args);
		if (call != null)
            return call;

		if (_class != null)
			throw new VallaraException(name + " is neither a class name, nor a public method of " + _class.Name);
        throw new VallaraException(name + " is not a valid class name");
    }

    public override VallaraExpression MakeMethodCall(VallaraCompilationContext compileContext, VallaraExpression target, string name, VallaraExpression[] args)
    {
		VallaraDomain meta = target.TypeConstant;

		// A target whose type constant is a factory selects one of that factory's indexes by name
		// instead of a method.
		VallaraBaseObject.Factory fact = meta as VallaraBaseObject.Factory;
		if (fact != null)
		{
			VallaraIndex ind = fact.FindIndexByName(name);
			_fixIndexArgs(ind, args);
			return new VallaraIndexExpression(ind, args);
		}

        VallaraExpression call = base.MakeMethodCall(compileContext, target, name, args);
		if (call != null)
            return call;
		throw new VallaraException(name + " is not a public method of " + target.Domain);
    }

    /// <summary>
    /// Tries, in order, a property by name, a property by column name (logged as deprecated), a
    /// base property of this, a domain from the world or the compiler, and finally the base
    /// variable; a domain match yields a type expression.
    /// </summary>
    public override VallaraExpression MakeVariableGet(VallaraCompilationContext compileContext, string name)
    {
        if (_class != null)
        {
            VallaraProperty prop = _class.GetPropertyByName(name);
			if (prop != null)
                return prop.Expression;

			if (prop == null)// Until we really switch to propertyName we want to support column names
			{
				prop = _class.GetPropertyByColName(name);
				if (prop != null)
				{
					VallaraLog.Warning("DEPRECATED","MakeVariableGet return a property using a columnName : " + name);
					return prop.Expression;
				}
			}

            VallaraExpression th = new VallaraThisExpression(_class);
            VallaraExpression expr = base.MakePropertyGet(compileContext, th, name);
            if (expr != null)
                return expr;
        }
        VallaraDomain dom = _world == null ? null : _world.LookupDomain(name);
		if (dom == null)
			dom = LookupDomain(name);
		if (dom != null)
            return new VallaraTypeExpression(dom);
        VallaraExpression expr2 = base.MakeVariableGet(compileContext, name);
		if (expr2 != null)
            return expr2;
		throw new VallaraException(name + " is undefined in this context");
    }

    public override VallaraExpression MakePropertyGet(VallaraCompilationContext compileContext, VallaraExpression target, string name)
    {
        // A property of a VallaraClass target becomes a composition that evaluates the target and
        // then reads the property from that value.
        if (target.Domain is VallaraClass)
        {
            VallaraClass targetClass = (VallaraClass)(target.Domain);
            VallaraProperty prop = targetClass.GetPropertyByName(name);
            if (prop != null)
                return new VallaraCompositionExpression(target, prop.Expression);
        }
        VallaraExpression expr = base.MakePropertyGet(compileContext, target, name);
		if (expr != null)
            return expr;
		throw new VallaraException(name + " is not a public property of " + target.Domain.Name);
    }
}
}

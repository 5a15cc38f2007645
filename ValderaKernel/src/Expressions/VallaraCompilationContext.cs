/*
 * Holds the mutable state of one compilation: a chain of nested scopes, the last valid parse
 * position, and the list of errors found. A lenient flag decides whether errors only accumulate or
 * also abort compilation.
 */
using System;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Expressions
{
//	%T VallaraCompilationContext
public class VallaraCompilationContext : VallaraObject
{
	private VallaraScope _scope = new VallaraScope();
	private bool _lenientMode;
	private readonly Collections.VallaraArrayList _compilationErrors = new Collections.VallaraArrayList();
	private VallaraParsePosition _lastValidPosition;

	public VallaraCompilationContext()
	{}

	public VallaraParsePosition LastValidPosition
	{
		// Stores a new VallaraParsePosition built from the value, not the instance that was passed
		// in.
		set {_lastValidPosition = new VallaraParsePosition(value);}
		get {return _lastValidPosition;}
	}

	public VallaraScope Scope
	{
		get {return _scope;}
	}

	public bool IsLenientMode
	{
		set {_lenientMode = value;}
		get {return _lenientMode;}
	}

	public Collections.VallaraArrayList CompilationErrors {get {return _compilationErrors;}}

	protected internal void AddError(string message)
	{
		AddError(null, message);
	}

	protected internal void AddError(string message, VallaraParsePosition position)
	{
		AddError(null, message, position);
	}

	protected internal void AddError(Exception ex, string message)
	{
		AddError(ex, message, _lastValidPosition);
	}

	/// <summary>
	/// Every error is recorded, but outside lenient mode the first one also throws, so callers get
	/// either an exception or a filled CompilationErrors list.
	/// </summary>
	protected internal void AddError(Exception ex, string message, VallaraParsePosition position)
	{
		_compilationErrors.Add(new VallaraCompilationError(ex, message, position));
		if (!_lenientMode)
			throw new VallaraException(ex,message);
	}

	public virtual object ResolveName(string name)
	{
		return null;
	}

	public void PushScope(bool isMethod)
	{
		// Each new scope links to the current one, and PopScope returns to it through Parent, so
		// pushes and pops must pair.
		_scope = new VallaraScope(_scope, isMethod);
	}

	public virtual void PopScope()
	{
		_scope = _scope.Parent;
	}

	public virtual VallaraExpression Compile(string expression)
	{
		throw new VallaraException("NIY");
	}
}
}

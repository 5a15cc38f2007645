/*
 * Gives evaluation a value stack split into frames by a base offset, plus optional global lookup
 * through a registry. Without a registry, GetGlobalValue returns null.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Expressions
{
//	%T VallaraEvaluationContext
public class VallaraEvaluationContext : VallaraObject
{
	private VallaraGlobalVariableRegistry _registry;

	private int _methodOffset = 0;
	private readonly VallaraArrayList _stack = new VallaraArrayList();

	public VallaraEvaluationContext()
	{}

	public VallaraEvaluationContext(VallaraGlobalVariableRegistry registry)
	{
		_registry = registry;
	}

	internal object GetStackValue(int offset)
	{
		return _stack[_methodOffset + offset];
	}

	public void SetStackValue(int offset, object val)
	{
		if (_methodOffset + offset >= _stack.Count)
			_stack.Expand(_methodOffset + offset + 1);
		_stack[_methodOffset + offset] = val;
	}

	/// <summary>
	/// Returns the old base for CloseStackFrame to restore. With 3 items and base 0, the new base
	/// is 3, SetStackValue(1, x) writes index 4, and CloseStackFrame(0) truncates back to 3 items.
	/// </summary>
	public int OpenStackFrame()
	{
		int retval = _methodOffset;
		_methodOffset = _stack.Count;
		return retval;
	}

	public void CloseStackFrame(int offset)
	{
		_stack.Truncate(_methodOffset);
		_methodOffset = offset;
	}

	public virtual object GetGlobalValue(string name)
	{
		if (_registry != null)
			return _registry.GetGlobalValue(name);
		return null;
	}
}
}

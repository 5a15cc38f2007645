/*
 * Exposes the bound object, plus its read-only state and its prompt text, both evaluated through a
 * context.
 */
using Valdaza.Kernel.Core.Compiler;


namespace Valdaza.Kernel.Core.Binding
{
    public interface ValdazaBindingObject
    {
        bool GetReadOnly(ProgEvalContext evalCtx);

        object BindingObject { get; }

		string GetPrompt(ProgEvalContext evalCtx);
	}
}

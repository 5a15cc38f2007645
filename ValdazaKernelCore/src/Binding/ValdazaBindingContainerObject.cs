/*
 * Adds container-level settings to a bound object: a default action, a name or id, an optional
 * validate mode and a no-field flag.
 */
using Valdaza.Kernel.Core.Compiler;
using SharedCore = Sage.Shared.Core;

namespace Valdaza.Kernel.Core.Binding
{
    public interface ValdazaBindingContainerObject : ValdazaBindingObject
    {
        string GetDefaultAction(ProgEvalContext evalCtx);

        string GetNameOrId(ProgEvalContext evalCtx);

        ValdazaValidateModeEnum? GetValidateMode();

        bool GetNoValdazaField();
    }
}

/*
 * Declares what an element that can trigger an action must supply: destination, name, script,
 * modes, confirm text, target, URL and async flags, condition and parent resources. Getters taking
 * a ProgEvalContext can vary per evaluation; GetIsAsync, GetSimplifyUrl, GetAsyncPage and
 * GetUseSecurityProvider get no context.
 */
namespace Valdaza.Kernel.Core.CoreInterface
{
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Core.CoreEnums;
    using Valdaza.Kernel.Core.Resource;

    /// <summary>
    /// Element that can trigger an action.
    /// </summary>
    public interface ValdazaActionSource
    {
        string GetDestination(ProgEvalContext evalCtx);
        string GetNameOrId(ProgEvalContext evalCtx);
        string GetActionResult(ProgEvalContext evalCtx);
        string GetActionScript(ProgEvalContext evalCtx);

        /// <summary>
        /// Both modes are nullable, so null stays distinct from every member, including IndexMode
        /// None.
        /// </summary>
        ValdazaActionModeEnum? ActionMode { get; }
        ValdazaIndexModeEnum? IndexMode { get; }

        string GetConfirmAlert(ProgEvalContext evalCtx);
        string GetOnClick(ProgEvalContext evalCtx);
        string GetTarget(ProgEvalContext evalCtx);
        bool GetIsAsync();
        bool GetSimplifyUrl();
        string GetAsyncPage();
        bool GetDefaultEnterKey(ProgEvalContext evalCtx);
        bool GetActionCondition(ProgEvalContext evalCtx);
        bool GetUseSecurityProvider();

        ValdazaResource ParentResource { get; }
        ValdazaResource ParentRootResource { get; }
    }
}

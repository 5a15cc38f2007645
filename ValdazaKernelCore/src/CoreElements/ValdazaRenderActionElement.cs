/*
 * Abstract base element that stores the action settings of a rendered element and evaluates them
 * at render time: navigation, click and change handlers, the action text, confirmation alert,
 * target, ajax settings and drag and drop. The string settings follow a three-step order. A setter
 * parses the value, CompileExpression replaces each parsed value with a compiled one, and the Get
 * methods evaluate whichever form is stored against a ProgEvalContext. GetActionResult combines
 * Action with DesignTimeAction, and GetAjaxTargetOrDefault falls back to a virtual default. The
 * nested Factory declares the serialized property descriptors, reports the class as abstract and
 * refuses to create instances itself.
 */
using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.CoreInterface;
using Sage.Shared.Core;
using Valdera.Kernel.Domains;
using Valdera.Desktop.Design;
using Valdaza.Kernel.Core.Compiler;
using Valdera.Kernel.Expressions;
using Resources = Valdaza.Kernel.Core.Render.RenderLocalizedStringsBase;
using System.Web;
using System.Drawing.Design;
using System.ComponentModel;
using Valdaza.Kernel.Core.CoreEnums;
using System.Web.UI;

namespace Valdaza.Kernel.Core.CoreElements
{
    /// <summary>
    /// The class is abstract, and its Factory throws from CreateObject, so concrete elements come
    /// from subclasses that have their own factory.
    /// </summary>
    public abstract class ValdazaRenderActionElement : ValdazaRenderElement, ValdazaActionSource
    {

        /// <summary>
        /// No field is set here, so every setting starts as null and the defaults in the Get
        /// methods apply until a value is assigned.
        /// </summary>
        public ValdazaRenderActionElement(Factory factory, object parent) : base(factory, parent) { }

        /// <summary>
        /// Holds the result of ValdazaElement.Parse until CompileExpression replaces it with the
        /// compiled form.
        /// </summary>
        private object _destination;

        /// <summary>
        /// The string properties backed by an object field share one pattern. The setter stores the
        /// parsed form from ValdazaElement.Parse, the getter shows it again via Format, and the
        /// runtime value comes from the matching Get method evaluated against a ProgEvalContext.
        /// </summary>
        [Category("Scripting")]
        public string Destination
        {
            get { return Format(_destination); }
            set
            {
                // Every assignment parses again. Setting a value after compilation leaves an
                // uncompiled value in the field until CompileExpression runs again.
                _destination = ValdazaElement.Parse(value);
            }
        }

        public string GetDestination(ProgEvalContext evalCtx)
        {
            // GetStringValue is handed the stored object as it is, so it receives the parsed form
            // before compilation and the compiled form after it.
            return GetStringValue(_destination, evalCtx);
        }

        /// <summary>
        /// Parsed on assignment and included in both CompileExpression and
        /// PropagateOperationToExpression.
        /// </summary>
        private object _onClick;

        [Category("Scripting")]
        public string OnClick
        {
            get { return Format(_onClick); }
            set
            {
                _onClick = ValdazaElement.Parse(value);
            }
        }

        public string GetOnClick(ProgEvalContext evalCtx)
        {
            return GetStringValue(_onClick, evalCtx);
        }


        /// <summary>
        /// The raw action. GetActionResult reads it through GetAction and may replace or suppress
        /// it.
        /// </summary>
        private object _action;

        [Category("Scripting")]
        public string Action
        {
            get { return Format(_action); }
            set { _action = ValdazaElement.Parse(value); }
        }

        /// <summary>
        /// Returns the evaluated action as written. Design-time substitution and the "DoNothing()"
        /// check only happen in GetActionResult.
        /// </summary>
        public string GetAction(ProgEvalContext evalCtx)
        {
            return GetStringValue(_action, evalCtx);
        }

        /// <summary>
        /// Parsed, compiled and evaluated the same way as the other string-backed fields.
        /// </summary>
        private object _actionScript;

        [Category("Scripting")]
        public string ActionScript
        {
            get { return Format(_actionScript); }
            set
            {
                _actionScript = ValdazaElement.Parse(value);
            }
        }

        public string GetActionScript(ProgEvalContext evalCtx)
        {
            return GetStringValue(_actionScript, evalCtx);
        }


        /// <summary>
        /// Parsed, compiled and evaluated the same way as the other string-backed fields.
        /// </summary>
        private object _confirmAlert;

        [Category("Scripting")]
        public string ConfirmAlert
        {
            get { return Format(_confirmAlert); }
            set
            {
                _confirmAlert = ValdazaElement.Parse(value);
            }
        }

        public string GetConfirmAlert(ProgEvalContext evalCtx)
        {
            return GetStringValue(_confirmAlert, evalCtx);
        }

        /// <summary>
        /// A plain nullable enum, not an expression, so it is never parsed or compiled, and null
        /// stays distinguishable from every enum member.
        /// </summary>
        private ValdazaActionModeEnum? _actionMode = null;

        [Category("Scripting")]
        [TypeConverter(typeof(VallaraNullEnumConverter))]
        public ValdazaActionModeEnum? ActionMode
        {
            get { return _actionMode; }
            set { _actionMode = value; }
        }

        /// <summary>
        /// Takes no ProgEvalContext because there is nothing to evaluate. Unlike GetIndexMode, it
        /// passes null through.
        /// </summary>
        public ValdazaActionModeEnum? GetActionMode()
        {
            return _actionMode;
        }

        /// <summary>
        /// Null here means unset. GetIndexMode reads that as Follow.
        /// </summary>
        private ValdazaIndexModeEnum? _indexMode = null;

        [Category("Scripting")]
        [TypeConverter(typeof(VallaraNullEnumConverter))]
        public ValdazaIndexModeEnum? IndexMode
        {
            get { return _indexMode; }
            set { _indexMode = value; }
        }

        /// <summary>
        /// An unset index mode is read as Follow, while the IndexMode property itself
        /// still returns null. ActionMode has no such default, and GetActionMode can return null.
        /// </summary>
        public ValdazaIndexModeEnum? GetIndexMode()
        {
            if (!_indexMode.HasValue)
                return ValdazaIndexModeEnum.Follow;
            return _indexMode;
        }

        /// <summary>
        /// Parsed, compiled and evaluated the same way as the other string-backed fields.
        /// </summary>
        private object _target;

        [Category("Scripting")]
        public string Target
        {
            get { return Format(_target); }
            set
            {
                _target = ValdazaElement.Parse(value);
            }
        }

        public string GetTarget(ProgEvalContext evalCtx)
        {
            return GetStringValue(_target, evalCtx);
        }

        /// <summary>
        /// Stored under the attribute name "onchange_action" by the factory. It is otherwise
        /// handled like the other string-backed fields.
        /// </summary>
        private object _onChangeAction;

        [Category("Scripting")]
        public string OnChangeAction
        {
            get { return Format(_onChangeAction); }
            set
            {
                _onChangeAction = ValdazaElement.Parse(value);
            }
        }

        public string GetOnChangeAction(ProgEvalContext evalCtx)
        {
            return GetStringValue(_onChangeAction, evalCtx);
        }

        /// <summary>
        /// Parsed and compiled like the string fields, but read through GetBooleanValue instead of
        /// GetStringValue.
        /// </summary>
        private object _actionCondition;

        [Category("Scripting"), TypeConverter(typeof(VallaraBooleanConverter))]
        public string ActionCondition
        {
            get { return Format(_actionCondition); }
            set { _actionCondition = ValdazaElement.Parse(value); }
        }

        /// <summary>
        /// The result is true when nothing was assigned, so an element without a condition acts as
        /// if the condition held. Otherwise the stored expression is evaluated as a boolean.
        /// </summary>
        public bool GetActionCondition(ProgEvalContext evalCtx)
        {
            // The test is on the stored object itself, parsed or compiled, not on an evaluated
            // result.
            if (_actionCondition == null)
                return true;
            return GetBooleanValue(_actionCondition, evalCtx);
        }

        /// <summary>
        /// Only consulted by GetActionResult, and only when the rendering context is in design
        /// mode.
        /// </summary>
        private object _designTimeAction;

        [Category("Scripting")]
        public string DesignTimeAction
        {
            get { return Format(_designTimeAction); }
            set
            {
                _designTimeAction = ValdazaElement.Parse(value);
            }
        }

        public string GetDesignTimeAction(ProgEvalContext evalCtx)
        {
            return GetStringValue(_designTimeAction, evalCtx);
        }

        /// <summary>
        /// IsAsync, SimplifyUrl, UseSecurityProvider and RegisterDrag are kept as raw objects, not
        /// parsed expressions, so they are never compiled or reached by propagated operations.
        /// Their getters read them with VallaraBoolean.Unbox and substitute a default when the value is
        /// null.
        /// </summary>
        private object _isAsync;

        /// <summary>
        /// Defines if it is an asynchronous or synchronous call
        /// </summary>
        [Category("Scripting"), TypeConverter(typeof(VallaraBooleanConverter))]
        public object IsAsync
        {
            // Returns whatever object was assigned, with no parsing or formatting, unlike the
            // string-backed properties.
            get { return _isAsync; }
            set { _isAsync = value; }
        }


        /// <summary>
        /// Unset means false, so actions are synchronous unless IsAsync is given.
        /// </summary>
        public bool GetIsAsync()
        {
            if (_isAsync == null)
                return false;
            return VallaraBoolean.Unbox(_isAsync);
        }

        /// <summary>
        /// Raw flag. Unlike the other raw flags, an unset value reads as true.
        /// </summary>
        private object _simplifyUrl;

        /// <summary>
        /// Browsable(false) hides the property from the designer's property grid, though it can
        /// still be set in code.
        /// </summary>
        [Browsable(false), Category("Scripting"), TypeConverter(typeof(VallaraBooleanConverter))]
        public object SimplifyUrl
        {
            get { return _simplifyUrl; }
            set { _simplifyUrl = value; }
        }

        /// <summary>
        /// Unset returns true. For example, a null _simplifyUrl gives true, while an assigned false
        /// value gives whatever VallaraBoolean.Unbox makes of it.
        /// </summary>
        public bool GetSimplifyUrl()
        {
            if (_simplifyUrl == null)
                return true;
            return VallaraBoolean.Unbox(_simplifyUrl);
        }

        /// <summary>
        /// A plain string that is neither parsed nor compiled, so it cannot hold an evaluated
        /// expression.
        /// </summary>
        private string _asyncPage;

        /// <summary>
        /// Defines the page which will be synchronously called and displayed until the asynchronous page is entirely complete
        /// </summary>
        [Category("Scripting")]
        public string AsyncPage
        {
            get { return _asyncPage; }
            set { _asyncPage = value; }
        }

        /// <summary>
        /// Null falls back to the "VallaraWaitPage" page. An empty string is not null, so it is
        /// returned as is.
        /// </summary>
        public string GetAsyncPage()
        {
            if (_asyncPage == null)
                return "VallaraWaitPage";
            return _asyncPage;
        }

        /// <summary>
        /// Parsed and compiled like the other string-backed fields, even though it is hidden from
        /// the property grid.
        /// </summary>
        private object _ajaxTarget;

        /// <summary>
        /// Ajax creates an extra tag in its content. This property indicates in which object the extra tag should be rendered.
        /// </summary>
        [Browsable(false)]
        public string AjaxTarget
        {
            get { return Format(_ajaxTarget); }
            set
            {
                _ajaxTarget = ValdazaElement.Parse(value);
            }
        }

        /// <summary>
        /// Can return null. GetAjaxTargetOrDefault is the caller that supplies a fallback.
        /// </summary>
        public string GetAjaxTarget(ProgEvalContext evalCtx)
        {
            return GetStringValue(_ajaxTarget, evalCtx);
        }

        /// <summary>
        /// A plain string, returned verbatim by GetAjaxAction with no evaluation and no default.
        /// </summary>
        private string _ajaxAction;

        /// <summary>
        /// The method behavior when the doPostBack is raised.
        /// </summary>
        [Browsable(false)]
        public string AjaxAction
        {
            get { return _ajaxAction; }
            set { _ajaxAction = value; }
        }

        public string GetAjaxAction()
        {
            return _ajaxAction;
        }

        /// <summary>
        /// Raw flag, read by GetUseSecurityProvider. Unset means false.
        /// </summary>
        private object _useSecurityProvider;

        /// <summary>
        /// A flag set to true when you wish to use a security provider (Edit control, etc.)
        /// </summary>
        [Browsable(false)]
        public object UseSecurityProvider
        {
            get { return _useSecurityProvider; }
            set { _useSecurityProvider = value; }
        }

        /// <summary>
        /// Unset returns false. Otherwise the stored object is unboxed with VallaraBoolean.Unbox.
        /// </summary>
        public bool GetUseSecurityProvider()
        {
            if (_useSecurityProvider == null)
                return false;
            return VallaraBoolean.Unbox(_useSecurityProvider);
        }

        /// <summary>
        /// Raw flag, read by GetRegisterDrag. Unset means false.
        /// </summary>
        private object _registerDrag = null;

        /// <summary>
        /// A flag set to true when you wish to register the action element in the current drop manager
        /// </summary>
        public object RegisterDrag {
            get { return _registerDrag; }
            set { _registerDrag = value; }
        }

        /// <summary>
        /// Unset returns false, so the element takes part in drag registration only when the flag
        /// is explicitly given.
        /// </summary>
        public bool GetRegisterDrag()
        {
            if (_registerDrag == null)
                return false;
            return VallaraBoolean.Unbox(_registerDrag);
        }

        /// <summary>
        /// Parsed and compiled like the other string-backed fields.
        /// </summary>
        private object _onDropAction;

        /// <summary>
        /// The value for on Drop action (overriden by Drag element's OnDropAction if given)
        /// </summary>
        public string OnDropAction
        {
            get { return Format(_onDropAction); }
            set
            {
                _onDropAction = ValdazaElement.Parse(value);
            }
        }
        public string GetOnDropAction(ProgEvalContext evalCtx)
        {
            return GetStringValue(_onDropAction, evalCtx);
        }

        /// <summary>
        /// Parsed and compiled like the other string-backed fields.
        /// </summary>
        private object _dropTarget;

        /// <summary>
        /// The value for Drop target  (overriden by Drag element's DropTarget if given)
        /// </summary>
        public string DropTarget
        {
            get { return Format(_dropTarget); }
            set
            {
                _dropTarget = ValdazaElement.Parse(value);
            }
        }
        public string GetDropTarget(ProgEvalContext evalCtx)
        {
            return GetStringValue(_dropTarget, evalCtx);
        }

        #region Overrides

        /// <summary>
        /// Every expression-backed field listed here must also appear in
        /// PropagateOperationToExpression, and a new one has to be added to both. The fields are
        /// replaced in place, so after this runs they hold compiled values rather than parsed ones.
        /// The "ValdazaRenderActionElement@name" keys label each field for the compiler.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            // The base class compiles its own fields first, and then this class replaces each of
            // its expression-backed fields with the value Compile returns.
            base.CompileExpression(compileContext);
            _destination = Compile("ValdazaRenderActionElement@destination", _destination, compileContext);
            _onClick = Compile("ValdazaRenderActionElement@onClick", _onClick, compileContext);
            _action = Compile("ValdazaRenderActionElement@action", _action, compileContext);
            _actionScript = Compile("ValdazaRenderActionElement@actionScript", _actionScript, compileContext);
            _confirmAlert = Compile("ValdazaRenderActionElement@confirmAlert", _confirmAlert, compileContext);
            _target = Compile("ValdazaRenderActionElement@target", _target, compileContext);
            _onChangeAction = Compile("ValdazaRenderActionElement@onChangeAction", _onChangeAction, compileContext);
            // The condition goes through the same Compile call as the string fields. The boolean
            // reading only happens at evaluation time in GetActionCondition.
            _actionCondition = Compile("ValdazaRenderActionElement@actionCondition", _actionCondition, compileContext);
            _designTimeAction = Compile("ValdazaRenderActionElement@designTimeAction", _designTimeAction, compileContext);
            _ajaxTarget = Compile("ValdazaRenderActionElement@ajaxTarget", _ajaxTarget, compileContext);
            _onDropAction = Compile("ValdazaRenderActionElement@onDropAction", _onDropAction, compileContext);
            _dropTarget = Compile("ValdazaRenderActionElement@dropTarget", _dropTarget, compileContext);
        }

        /// <summary>
        /// The checks are chained with &amp;&amp;, so the first false result stops the chain. For
        /// example, if the operation fails on _target, the fields from _onChangeAction through
        /// _dropTarget are never visited and false is returned. If the base call fails, none of
        /// this class's fields are touched.
        /// </summary>
        public override bool PropagateOperationToExpression(VallaraOperation operation, VallaraOperationParameter parameter)
        {
            bool ok = true;
            ok = ok && base.PropagateOperationToExpression(operation, parameter);
            // Each field goes through GetExpression before ApplyTo, whether it currently holds a
            // parsed or a compiled value.
            ok = ok && operation.ApplyTo(GetExpression(_destination), parameter);
            ok = ok && operation.ApplyTo(GetExpression(_onClick), parameter);
            ok = ok && operation.ApplyTo(GetExpression(_action), parameter);
            ok = ok && operation.ApplyTo(GetExpression(_actionScript), parameter);
            ok = ok && operation.ApplyTo(GetExpression(_confirmAlert), parameter);
            ok = ok && operation.ApplyTo(GetExpression(_target), parameter);
            ok = ok && operation.ApplyTo(GetExpression(_onChangeAction), parameter);
            ok = ok && operation.ApplyTo(GetExpression(_actionCondition), parameter);
            ok = ok && operation.ApplyTo(GetExpression(_designTimeAction), parameter);
            ok = ok && operation.ApplyTo(GetExpression(_ajaxTarget), parameter);
            ok = ok && operation.ApplyTo(GetExpression(_onDropAction), parameter);
            ok = ok && operation.ApplyTo(GetExpression(_dropTarget), parameter);
            return ok;
        }

        #endregion

        /// <summary>
        /// Worked cases: an action of "Submit()" outside design mode gives "Submit()". In design
        /// mode with a design-time action of "Preview()", it gives "Preview()". An empty or null
        /// design-time action leaves "Submit()".
        /// </summary>
        public string GetActionResult(ProgEvalContext evalCtx)
        {
            string result = GetAction(evalCtx);
            // Dereferences evalCtx.RenderingContext, so the evaluation context must carry a
            // rendering context.
            if (evalCtx.RenderingContext.IsDesignMode())
            {
                string designTimeAction = GetDesignTimeAction(evalCtx);
                if (!string.IsNullOrEmpty(designTimeAction))
                {
                    result = designTimeAction;
                }
            }
            if (result != null)
            {
                // This runs after the design-time substitution, so a design-time action of
                // "DoNothing()" also yields null. The comparison is exact and case-sensitive, so
                // "donothing()" or " DoNothing()" is kept.
                if (result.Equals("DoNothing()"))
                {
                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Only null triggers the fallback. An ajax target that evaluates to an empty string is
        /// returned as it is.
        /// </summary>
        public string GetAjaxTargetOrDefault(ProgEvalContext evalCtx)
        {
            string ajaxTarget = GetAjaxTarget(evalCtx);
            if (ajaxTarget != null)
                return ajaxTarget;
            return GetDefaultAjaxTarget(evalCtx);
        }

        /// <summary>
        /// Virtual, so subclasses can pick another default. This implementation uses the element's
        /// name or id.
        /// </summary>
        public virtual string GetDefaultAjaxTarget(ProgEvalContext evalCtx)
        {
            return GetNameOrId(evalCtx);
        }


        #region factory

        /// <summary>
        /// Shared descriptor for this class, created with empty tag name and tag prefix.
        /// </summary>
        public static Factory FACTORY = new Factory("ValdazaRenderActionElement", "", "", typeof(ValdazaRenderActionElement));

        [GlobalizedObject("Valdaza.Kernel.Core.Render.RenderLocalizedStringsBase")]
        public new class Factory : ValdazaRenderElement.Factory
        {
            /// <summary>
            /// Only the properties given ValdazaExpressionModeEnum.Maybe match fields that are
            /// compiled and propagated. isAsync, simplifyUrl, asyncPage, ajaxAction,
            /// useSecurityProvider and registerDrag are declared without it, and their fields are
            /// stored raw.
            /// </summary>
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
                : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                // The second name is the attribute name, which differs for a few properties, such
                // as "onclick", "action_script", "confirm_alert" and "onchange_action". The
                // expression properties may hold an expression.
                DestinationProperty = new VallaraValdazaProperty(this,
                    "destination", "destination", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);

                OnClickProperty = new VallaraValdazaProperty(this,
                    "onClick", "onclick", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);

                ActionProperty = new VallaraValdazaProperty(this,
                    "action", "action", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);

                ActionScriptProperty = new VallaraValdazaProperty(this,
                    "actionScript", "action_script", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);

                ConfirmAlertProperty = new VallaraValdazaProperty(this,
                    "confirmAlert", "confirm_alert", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);

                // The domain is built from the C# enum type, which matches the nullable enum
                // stored in _actionMode.
                ActionModeProperty = new VallaraValdazaProperty(this,
                    "actionMode", "actionMode", VallaraCSharpEnum.Domain.MakeDomain(typeof(ValdazaActionModeEnum), true));

                IndexModeProperty = new VallaraValdazaProperty(this,
                    "indexMode", "indexMode", VallaraCSharpEnum.Domain.MakeDomain(typeof(ValdazaIndexModeEnum), true));

                TargetProperty = new VallaraValdazaProperty(this,
                    "target", "target", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);

                OnChangeActionProperty = new VallaraValdazaProperty(this,
                    "onChangeAction", "onchange_action", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);

                // Declared with the string domain and expression mode, although GetActionCondition
                // evaluates the value as a boolean.
                ActionConditionProperty = new VallaraValdazaProperty(this,
                    "actionCondition", "actionCondition", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);

                DesignTimeActionProperty = new VallaraValdazaProperty(this,
                    "designTimeAction", "designTimeAction", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);

                // A boolean domain with no expression mode, which matches the raw object kept in
                // _isAsync.
                IsAsyncProperty = new VallaraValdazaProperty(this,
                    "isAsync", "isAsync", VallaraBoolean.DefaultDomain);

                SimplifyUrlProperty = new VallaraValdazaProperty(this,
                    "simplifyUrl", "simplifyUrl", VallaraBoolean.DefaultDomain);

                AsyncPageProperty = new VallaraValdazaProperty(this,
                    "asyncPage", "asyncPage", VallaraString.DefaultDomain);

                AjaxTargetProperty = new VallaraValdazaProperty(this,
                    "ajaxTarget", "ajaxTarget", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);

                AjaxActionProperty = new VallaraValdazaProperty(this,
                    "ajaxAction", "ajaxAction", VallaraString.DefaultDomain);

                UseSecurityProviderProperty = new VallaraValdazaProperty(this,
                    "useSecurityProvider", "useSecurityProvider", VallaraBoolean.DefaultDomain);

                RegisterDragProperty = new VallaraValdazaProperty(this,
                    "registerDrag", "registerDrag", VallaraBoolean.DefaultDomain);

                OnDropActionProperty = new VallaraValdazaProperty(this,
                    "onDropAction", "onDropAction", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);

                DropTargetProperty = new VallaraValdazaProperty(this,
                    "dropTarget", "dropTarget", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
            }

            /// <summary>
            /// The descriptors are assigned once in the constructor and cannot be replaced
            /// afterwards.
            /// </summary>
            public readonly VallaraValdazaProperty DestinationProperty;

            public readonly VallaraValdazaProperty OnClickProperty;

            public readonly VallaraValdazaProperty ActionProperty;

            public readonly VallaraValdazaProperty ActionScriptProperty;

            public readonly VallaraValdazaProperty ConfirmAlertProperty;

            public readonly VallaraValdazaProperty ActionModeProperty;

            public readonly VallaraValdazaProperty IndexModeProperty;

            public readonly VallaraValdazaProperty TargetProperty;

            public readonly VallaraValdazaProperty OnChangeActionProperty;

            public readonly VallaraValdazaProperty ActionConditionProperty;

            public readonly VallaraValdazaProperty DesignTimeActionProperty;

            public readonly VallaraValdazaProperty IsAsyncProperty;

            public readonly VallaraValdazaProperty SimplifyUrlProperty;

            public readonly VallaraValdazaProperty AsyncPageProperty;

            public readonly VallaraValdazaProperty AjaxTargetProperty;

            public readonly VallaraValdazaProperty AjaxActionProperty;

            public readonly VallaraValdazaProperty UseSecurityProviderProperty;

            public readonly VallaraValdazaProperty RegisterDragProperty;

            public readonly VallaraValdazaProperty OnDropActionProperty;

            public readonly VallaraValdazaProperty DropTargetProperty;


            #region VallaraClass Override

            /// <summary>
            /// Reports the class as abstract, which agrees with CreateObject refusing to build an
            /// instance.
            /// </summary>
            public override bool IsAbstract
            {
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// Reports false, so edit support is off for this class through its factory.
            /// </summary>
            public override bool IsEditEnabled
            {
                get
                {
                    return false;
                }
            }

            #endregion

            #region ValdazaMutableElement.Factory Override

            /// <summary>
            /// Always throws, so this factory never produces an object. Instances come only through
            /// factories that override this method.
            /// </summary>
            public override VallaraSerializableObject CreateObject(Object parent)
            {
                throw new VallaraException(" class");
            }

            #endregion

        }

        #endregion

    }
}

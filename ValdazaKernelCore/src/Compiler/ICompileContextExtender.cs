namespace Valdaza.Kernel.Core.Compiler {
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Runtime.CompilerServices;
    using Valdaza.Kernel.Core.CoreEnums;
    using Valdaza.Kernel.Core.CoreElements;

	using Valdaza.Kernel.Core.Operation;
	using Valdera.Kernel.Expressions;
	using Sage.Shared.Core;

	/// <summary>
    /// Extension of the Compile Context.
    /// Ths class is used to compile expressions in different manner:
    /// - can add namespace variables
    /// - can compile with different dictionnary/namespace root node.
    /// Only one ICompileContextExtender can be used in addition to the standard 
    /// ProgCompileContext.
    /// </summary>
    public interface ICompileContextExtender
    {
        /// <summary>
        /// Initialization of the ICompileContextExtender. Allow defining specific 
        /// namespace/domain variables. 
        /// </summary>
        void Init(ProgCompileContext pCtx);

        /// <summary>
        /// Resolve specific name using the current namespace on current context.
        /// </summary>
        VallaraExpression ResolveName(ProgCompileContext pCtx, string name);

        /// <summary>
        /// Resolve specific global method call using the current namespace on 
        /// current context.
        /// </summary>
        VallaraExpression MakeGlobalMethodCall(VallaraCompilationContext compileContext, string methodName, VallaraExpression[] args);

        /// <summary>
        /// Resolve specific method call on a target using the current namespace on 
        /// current context.
        /// </summary>
        VallaraExpression MakeMethodCall(VallaraCompilationContext compileContext, VallaraExpression target, string name, VallaraExpression[] args);

        /// <summary>
        /// Resolve specific property access on a target using the current namespace on 
        /// current context.
        /// </summary>
        VallaraExpression MakePropertyGet(VallaraCompilationContext compileContext, VallaraExpression target, string name);

		/// <summary>
		///  Compile the not-yet-compiled sub-expressions in this context. Generally
		/// this is a dictionary or menu.
		/// </summary>
		/// <param name="compileContext">the compilation context</param> 
		void CompileSubExpressions(ProgCompileContext compileContext);

        /// <summary>
        /// Allos allocation of ValdazaOperation in ExccuteAction
        /// </summary>
        /// <param name="pCtx">the compilation context</param>
        ValdazaBaseOperation AllocOperation(ProgCompileContext pCtx, string operationName, object parameter);
    }

    /// <summary>
    /// Standardized interface for references to resolvable names. These include dictionaries,
    /// cascading style sheets and menus.
    /// </summary>
    public interface IResolve
    {
		/// <summary>
		/// The name under which this extender is registered 
		/// </summary>
		string Key { get; }

        /// <summary>
        /// Resolve specific name using the current namespace on current context.
        /// </summary>
        VallaraExpression ResolveName(string name);

        /// <summary>
        /// Init the properties correctly from the ValdazaEvalContext
        /// and update the ValdazaCompileContext if needed.
        /// </summary>
        void SubInitProperties(ProgEvalContext evalContext);

		/// <summary>
		///  Compile the not-yet-compiled sub-expressions in this context. Generally
		/// this is a dictionary or menu.
		/// </summary>
		/// <param name="compileContext">the compilation context</param> 
		void CompileSubExpressions(ProgCompileContext compileContext);

		/// <summary>
		/// The name of the resolvable.
		/// </summary>
		string Name { get; }
    }

    /// <summary>
    /// Each member is stored as its name string rather than its number, so renaming a member or its
    /// EnumMemberSqlValue breaks values already saved.
    /// </summary>
    [EnumSqlType(typeof(string))]
    public enum ValdazaCompletionModeEnum : byte
    {
        /// <summary>
        /// No closing "
        /// </summary>
        [EnumMemberSqlValue("TagPrefix")]
        TagPrefix,

        /// <summary>
        /// Close with a "
        /// </summary>
        [EnumMemberSqlValue("TagSuffix")]
        TagSuffix,

        /// <summary>
        /// Don't close with a " (attribute)
        /// </summary>
        [EnumMemberSqlValue("TagAttribute")]
        TagAttribute,
    }
}

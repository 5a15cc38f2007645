namespace Valdaza.Kernel.Core.Variable {
	using Valdera.Kernel.Meta;
	using Valdaza.Kernel.Core.Server;
    using Valdaza.Kernel.Core.Compiler;
	
	/// <summary>
	/// Summary description for ValdazaVariableContext.
	/// </summary>
    /// <remarks>
    /// This interface is to manage variable context. All called method are called by master wizard
    /// management. It is not up to user to set or get session variable.
    /// </remarks>
    public interface IVariableContext
    {
        /// <summary>
        /// Initialize the variable if scope is not null
        /// </summary>
        /// <param name="evalContext">Context (at least session object for Session scoped variable</param>
        /// <param name="scope">new Scope</param>
        void InitVar(ProgEvalContext evalContext, ValdazaVariableScopeEnum? scope);

        /// <summary>
        /// A key that identify the context (for instance this.key + cookie category for cookies)
        /// </summary>
        string VarContextKey { get;}
    }
}

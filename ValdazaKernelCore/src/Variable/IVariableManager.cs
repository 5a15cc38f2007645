namespace Valdaza.Kernel.Core.Variable {
	using System;
	using Valdera.Kernel.Meta;
	using Valdaza.Kernel.Core.Server;
    using Valdera.Kernel.Expressions;
    using Valdaza.Kernel.Core.Compiler;
	
	/// <summary>
	/// Summary description for ValdazaVariableManager.
	/// </summary>
    /// <remarks>
    /// This is the variable manager. The default one is ValdazaProgContext.DefaultVariableManager (
    /// shared between instance). But the ValdazaSite site object provides a a variable manager that represent 
    /// the behavior of the website for different users.
    /// </remarks>
    public interface IVariableManager
    {
        /// <summary>
        /// Clear all variable marked as Thread, Individual Session and Individual identity.
        /// </summary>
        void Reset();

        /// <summary>
        /// Get current eval context and update cookie variable
        /// </summary>
        void UpdateThread();

        /// <summary>
        /// Retrieve the variable value
        /// </summary>
        /// <param name="varContext">Context object</param>
        /// <param name="key">Key of the variable</param>
        /// <param name="type">Type to retrieve the variable value</param>
        /// <returns>var value</returns>
        object GetVar(ProgEvalContext evalContext, IVariableContext varContext, string key, VallaraDomain type);

        /// <summary>
        /// Set the variable value
        /// </summary>
        /// <param name="varContext">Context object</param>
        /// <param name="key">of the variable</param>
        /// <param name="val">var value</param>
        /// <param name="isInitialAssign">If var value is initialized (true if var did not exist before)</param>
        /// <param name="type">Type to retrieve the variable value</param>
        void SetVar(ProgEvalContext evalContext, IVariableContext varContext, string key, object val, 
            bool isInitialAssign, VallaraDomain type);

        /// <summary>
        /// Use to mark context that the variable initializer has to be called (after page reload
        /// or scope modification)
        /// </summary>
        /// <param name="varContext">Context object</param>
        void ResetInitializer(IVariableContext varContext);
    }
}

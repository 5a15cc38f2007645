/*
 * Maps a short action name in a URL onto a standard action. The base class returns the fixed
 * standard action and leaves the parameters unchanged. Subclasses can override these virtual
 * methods to choose the action from the parameters or to rewrite them.
 */
namespace Valdaza.Kernel.Core.Server {
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Xml;
	using Valdera.Kernel.Http;
	using Valdera.Kernel.Collections;
	
	using Valdaza.Kernel.Core.CoreElements;
	using Valdaza.Kernel.Core.Render;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Core.Connector;


	public class ValdazaRedirector
    {
        string _standardAction;
        string _simplifyAction;
		public ValdazaRedirector(string standardAction, string simplifyAction)
		{
            _standardAction = standardAction;
            _simplifyAction = simplifyAction;
		}

        /// <summary>
        /// The base version ignores paramsTab.
        /// </summary>
        public virtual string GetStandardAction(VallaraArrayList paramsTab)
		{
            return _standardAction;
		}

        public virtual string SimplifyAction
        {
            get
            {
                return _simplifyAction;
            }
        }

        /// <summary>
        /// This does nothing here; it is a hook for subclasses.
        /// </summary>
        public virtual void SimplifyParam(ValdazaSite site, VallaraArrayList paramsTab, ref string thisKey, bool limitByCode)
		{
		}

        public virtual void ExtendParam(ValdazaSite site, VallaraArrayList paramsTab, ref string thisKey)
		{
		}

        /// <summary>
        /// Wraps a value in single quotes unless it is already quoted, so "abc" becomes "'abc'" and
        /// "'abc'" is returned unchanged.
        /// </summary>
        protected string QuoteIfNeed(string src)
        {
            if (src.StartsWith("'") && src.EndsWith("'"))
                return src;
            else
                return "'" + src + "'";
        }
	}
}

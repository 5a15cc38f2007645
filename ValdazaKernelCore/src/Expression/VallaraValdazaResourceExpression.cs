/*
 * Wraps a named, typed resource reference as an expression whose value is looked up when it is
 * evaluated. The constructor normalizes the name and type through ValdazaElement.MakeString and
 * takes the domain from a CLR type. GetValue reads the compile context and session from the
 * evaluation context, fetches the resource by type and name, and returns the session's current
 * variant of it. The expression is read-only, so SetValue throws.
 */
using System;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Render;

namespace Valdaza.Kernel.Core.Expression
{
    public class VallaraValdazaResourceExpression : VallaraValdazaExpression
    {
        //
        // member variables
        //
        private string          _resourceName;
        private string          _resourceType;
        private VallaraDomain       _domain;

        //
        // constructeur
        //
        public VallaraValdazaResourceExpression (string resourceName, string resourceType, Type tp)
        {
            _resourceName     = ValdazaElement.MakeString(resourceName);
            _resourceType     = ValdazaElement.MakeString(resourceType);
            _domain           = VallaraDomain.ForType(tp);
        }

        /// <summary>
        /// Ignores the exact flag and prints only the resource name, without its type.
        /// </summary>
        public override string  Format(bool exact)  { return (_resourceName); }

        public override VallaraDomain Domain { get { return _domain; }}

        public object GetCompileValue(ProgCompileContext compileCx)
        {
            // Returns the base resource with no session variant applied, unlike GetValue.
            return compileCx.GetResource(_resourceType, _resourceName);
        }

        protected internal override Object  GetValue(PrinoraContext context, Object thisObj)
        {
            // Casts the expression context to ProgEvalContext, so any other context type makes
            // this throw InvalidCastException.
            ProgEvalContext ctx = (ProgEvalContext)context.ExpressionContext;
            ProgCompileContext compileCx = ctx.CompileContext;
            ValdazaSession session = ctx.Session;

            ValdazaResource     ressource   = compileCx.GetResource(_resourceType, _resourceName);

            ValdazaResource     variant     = (ValdazaResource)
                ValdazaSession.GetCurrentVariant(session, ressource);

            return variant;
        }

        public override bool IsAssignable { get { return false; }}
            
        /// <summary>
        /// Reached only against IsAssignable; any assignment fails with the internal-error message.
        /// </summary>
        protected internal override void  SetValue(PrinoraContext context, Object thisObj, Object val, bool isInitialAssign)
        {
            throw new VallaraException(EngineLocalizedStringsBase.ERR_INTERNAL_ERROR);
        }

        public   string  ResourceType       { get { return (_resourceType); }}
        public   string  ResourceName       { get { return (_resourceName);}}
    }
}

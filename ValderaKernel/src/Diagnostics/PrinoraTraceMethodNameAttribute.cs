using System;
using System.Security.Cryptography;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Diagnostics;

using Prinora = Valdera;

namespace Valdera.Kernel.Diagnostics
{
    /// <summary>
    /// One per target, inherited by subclasses. When the mode is ArgumentValue, arg is read as an
    /// argument index.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field
        | AttributeTargets.Method | AttributeTargets.Constructor,
        AllowMultiple = false, Inherited = true)]
    public class PrinoraTraceMethodNameAttribute : PrinoraTraceParamAttribute
    {
        #region OBJECT LIFECYCLE
        /// <summary>Creates a new instance of PrinoraTraceMethodNameAttribute.</summary>
        /// <param name="paramType"></param>
        /// <param name="arg">
        /// If TraceParamMode is set to 'ArgumentValue', parameter is used as an index specifying an argument value.</param>
        public PrinoraTraceMethodNameAttribute(PrinoraTraceParamTypeEnum paramType, string arg)
            : base(paramType, arg)
        {
        }
        #endregion
    }
}

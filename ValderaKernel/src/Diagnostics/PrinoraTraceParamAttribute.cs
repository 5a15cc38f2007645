/*
 * Defines an attribute for methods that takes a trace parameter type, optionally with a string
 * argument.
 */
using System;

namespace Valdera.Kernel.Diagnostics
{
    #region AttributeUsageAttribute Annotations

    /// <summary>
    /// AllowMultiple lets a single method carry several of these attributes at once.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class PrinoraTraceParamAttribute : Attribute
    {
        public PrinoraTraceParamAttribute(PrinoraTraceParamTypeEnum paramType) { }

        public PrinoraTraceParamAttribute(PrinoraTraceParamTypeEnum paramType, string arg) { }
    }

    #endregion AttributeUsageAttribute Annotations
}

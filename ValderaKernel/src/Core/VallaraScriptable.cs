using System;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Marks the classes whose members scripts and expressions may reach.
    /// </summary>
    public interface VallaraScriptable
    {
    }

    /// <summary>
    /// Marks a class (or member) as reachable from scripts, like the VallaraScriptable interface.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = true)]
    public sealed class VallaraScriptableAttribute : Attribute
    {
    }
}

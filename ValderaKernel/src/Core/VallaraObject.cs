namespace Valdera.Kernel.Core
{
    using System;

    /// <summary>
    /// All Valdera classes, primitive or not, extend <see cref="VallaraObject"/>.
    /// </summary>
    /// <remarks>
    /// Enables serialization of any class.
    /// </remarks>
    [Serializable]
    public abstract class VallaraObject
    {
        /// <summary>
        /// Placeholder for null values in collections.
        /// </summary>
        public static readonly object NullPlaceholder = new object();
        /// <summary>
        /// Shared cached typeof(object) for type comparisons.
        /// </summary>
        public static readonly Type ObjectType = typeof(object);

        /// <summary>
        /// Public so any subclass can be instantiated through a parameterless call.
        /// </summary>
        public VallaraObject()
        {

        }
    }
}

using System;

namespace Sage.Shared.Core
{
    /// <summary>
    /// Specifies table that contains globalized strings for this object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=true, Inherited=true)]
    public sealed class GlobalizedObjectAttribute : Attribute
    {
        /// <summary>
        /// AllowMultiple=true and Inherited=true mean a class can carry several tables, including
        /// tables declared on its base classes.
        /// </summary>
        private string _resourceTable;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="resourceTable">The table containing the globalized strings for this object.</param>
        public GlobalizedObjectAttribute(string resourceTable)
        {
            // The table name is stored without any check, so null or empty names are accepted.
            _resourceTable = resourceTable;
        }

        /// <summary>
        /// The table containing the globalized strings for this object.
        /// </summary>
        public string Table { get { return _resourceTable; } }
    }
}

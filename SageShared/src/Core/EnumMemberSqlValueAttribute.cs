using System;

namespace Sage.Shared.Core
{
    /// <summary>
    /// Specifies the logical enum value to put in the database.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple=false, Inherited=false)]
    public sealed class EnumMemberSqlValueAttribute : Attribute
    {
        /// <summary>
        /// Any object may be stored; it must fit the column type given by EnumSqlTypeAttribute on
        /// the enum, which nothing here checks.
        /// </summary>
        private object _sqlValue;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sqlValue">The logical enum value.</param>
        public EnumMemberSqlValueAttribute(object sqlValue)
        {
            // Null is accepted and stored as the member's database value.
            _sqlValue = sqlValue;
        }

        /// <summary>
        /// Returns the logical enum value.
        /// </summary>
        public object SqlValue { get { return _sqlValue; } }
    }
}

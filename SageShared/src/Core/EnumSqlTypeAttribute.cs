using System;

namespace Sage.Shared.Core
{
    /// <summary>
    /// Specifies the data type for the enum column at the database level.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, AllowMultiple=false, Inherited=false)]
    public sealed class EnumSqlTypeAttribute : Attribute
    {
        /// <summary>
        /// Only the Type is recorded; nothing here checks that the type suits a database column.
        /// </summary>
        private Type _sqlType;
        /// <summary>
        /// Zero, the default, means no length was specified; the value has meaning only when
        /// SqlType is string.
        /// </summary>
        private int _stringLength;
        /// <summary>
        /// Null, the default, means the enum type's own ResourceManager property supplies the
        /// descriptions.
        /// </summary>
        private Type _resourceManagerHolder;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sqlType">The .NET type that is used to store the value at the database level.</param>
        public EnumSqlTypeAttribute(Type sqlType)
        {
            // A null sqlType is accepted and stored as it is.
            _sqlType = sqlType;
        }

        /// <summary>
        /// The .NET type that is used to store the value at the database level.
        /// </summary>
        public Type SqlType { get { return _sqlType; } }

        /// <summary>
        /// If the SqlType is a string, you can specify a maximum length.
        /// </summary>
        public int StringLength
        {
            get { return _stringLength; }
            set { _stringLength = value; }
        }

        /// <summary>
        /// Gets or sets the type of the object containing the ResourceManager instance for this enum, if any.
        /// The default is to use the type's ResourceManager property.
        /// </summary>
        public Type ResourceManagerHolder
        {
            get { return _resourceManagerHolder; }
            set { _resourceManagerHolder = value; }
        }
    }
}

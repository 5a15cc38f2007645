using System;

namespace Sage.Shared.Core
{
    /// <summary>
    /// Customizes the position of an enum member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple=false, Inherited=false)]
    public sealed class EnumMemberPositionAttribute : Attribute
    {
        /// <summary>
        /// Stored as given, with no range check, so negative values and values shared by several
        /// members are accepted.
        /// </summary>
        private int _position;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="position">The forced position.</param>
        public EnumMemberPositionAttribute(int position)
        {
            // Applied per enum field; Inherited=false and AllowMultiple=false give each member at
            // most one position.
            _position = position;
        }

        /// <summary>
        /// Returns the forced position.
        /// </summary>
        public int Position { get { return _position; } }
    }
}

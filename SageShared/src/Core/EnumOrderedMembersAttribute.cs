using System;

namespace Sage.Shared.Core
{
    /// <summary>
    /// Specifies that an enum's member order is important, and we should
    /// keep its enum member order as defined in the source code.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, AllowMultiple=false, Inherited=false)]
    public sealed class EnumOrderedMembersAttribute : Attribute
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public EnumOrderedMembersAttribute()
            : this(true)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="membersAreOrdered">True to specify that the members are ordered, or false to let
        /// the default ordering override this attribute.</param>
        public EnumOrderedMembersAttribute(bool membersAreOrdered)
        {
            // False lets the default ordering apply, which makes the attribute behave as if it
            // were absent.
            _membersAreOrdered = membersAreOrdered;
        }

        /// <summary>
        /// Gets whether or not we should preserve source code order instead of alpha ordering the enums.
        /// </summary>
        public bool MembersAreOrdered { get { return _membersAreOrdered; } }

        /// <summary>
        /// The parameterless constructor sets this to true, so a bare [EnumOrderedMembers] keeps
        /// declaration order.
        /// </summary>
        private bool _membersAreOrdered;
    }
}

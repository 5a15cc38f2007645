using System;

namespace Sage.Shared.Core
{
    /// <summary>
    /// Specifies the level of backwards-compatibility between different builds
    /// of the same assembly (for example, between one build and the next)
    /// within a channel.
    /// </summary>
    /// <remarks>
    /// Applications should use this attribute when they have breaking
    /// frameworks/apis but only during internal builds, and they should
    /// avoid breaking changes prior to releasing on the new platform.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple=false)]
    public sealed class AssemblyCompatibilityLevelAttribute : Attribute
    {
        /// <summary>
        /// Specifies backwards-compatibility levels.
        /// </summary>
        public enum Levels : int
        {
            /// <summary>
            /// No backwards-compatibility is guaranteed.
            /// </summary>
            None = 0,

            /// <summary>
            /// Changes to the major version number break backwards-compatibility
            /// within a channel.
            /// </summary>
            Major = 1,

            /// <summary>
            /// Changes to the minor version number break backwards-compatibility
            /// within a channel.
            /// </summary>
            Minor = 2,

            /// <summary>
            /// Changes to the revision number break backwards-compatibility
            /// within a channel.
            /// </summary>
            Revision = 3,

            /// <summary>
            /// Changes to the build number break backwards-compatibility
            /// within a channel.
            /// </summary>
            Build = 4,
        }

        /// <summary>
        /// Build is only the field's starting value; the sole constructor always overwrites it, so
        /// an applied attribute never keeps this default by accident.
        /// </summary>
        private Levels _level = Levels.Build;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="level">The compatibility level.</param>
        public AssemblyCompatibilityLevelAttribute(Levels level)
        {
            // Any Levels value is stored as given; None means no backwards-compatibility is
            // guaranteed, and a higher level means smaller version changes break compatibility.
            _level = level;
        }

        /// <summary>
        /// Gets the backwards-compatiblity level for the assembly.
        /// </summary>
        public Levels Level { get { return _level; } }
    }
}
